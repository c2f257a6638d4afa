/*
 * Drives a start/stop harvest logging screen that is always in one of three states: production,
 * stoppage or inactive. IniciaProducao, IniciaParada and FinalizaApontamento move between these
 * states, and each closes the running record through the services before it opens the next one.
 * Init either reloads an open record from storage or takes the scheduled operation, equipment and
 * shift passed as JSON, then fills the four selection lists. The view gives the callbacks, the
 * alert dialog and the hour-meter reading, and binds to visibility flags computed from
 * StatusAtual. The transitions read Horimetro.Value, so they need a reading; IsHorimetroValido
 * checks that reading against the current record.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Service;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using MoreLinq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ApontamentoStartStopViewModel : MvxViewModel
    {
		/// <summary>
		/// Callbacks set by the view to drive its stopwatch. The transitions invoke them without a
		/// null check, so they must be assigned before IniciaProducao, IniciaParada or
		/// FinalizaApontamento runs.
		/// </summary>
		public Action IniciaCronometroTrabalhoNormalAction { get; set; }
		public Action<long> RecarregaCronometroTrabalhoNormalAction { get; set; }
		public Action<long> RecarregaCronometroParadaAction { get; set; }
		public Action IniciaCronometroPausaAction { get; set; }
		public Action FinalizaCronometroAction { get; set; }
		/// <summary>
		/// Hour-meter reading typed for the next transition. Every transition stores it on a record
		/// and then resets it to null.
		/// </summary>
		public decimal? Horimetro { get; set; }
		public IDialogAlerta DialogAlerta { get; set; }
		/// <summary>
		/// Filled by IsHorimetroValido with the lower bound it compared against, so the view can
		/// show the minimum accepted reading.
		/// </summary>
		public decimal? HorimetroMinimo { get; set; }
		/// <summary>
		/// Elapsed milliseconds of a record reopened by the Recarrega methods. It stays null for a
		/// session started on this screen.
		/// </summary>
		public long? TempoDecorridoMilisegundos { get; set; }
		public Action FechaDialogSelecaoAction { get; set; }

		private BoletimColheitaService _boletimColheitaService;
		private BoletimParadaService _boletimParadaService;
		private ProdutoAnteriorService _produtoAnteriorService;

		/// <summary>
		/// The values StatusAtual can hold. Every visibility flag and transition branches on them.
		/// </summary>
		public const int StatusProducao = 1;
		public const int StatusParada = 2;
		public const int StatusInativo = 3;

		private string _filtroPesquisa;

		private IList<Produto> _listaProdutos;
		private Produto _produtoSelecionado;

		private IList<ProdutoAnterior> _listaProdutoAnterior;
		private ProdutoAnterior _produtoAnteriorSelecionado;

		private IList<OperacaoAnterior> _listaOperacoesAnteriores;
		private OperacaoAnterior _operacaoAnteriorSelecionada;

		private IList<FornecedorAnterior> _listaFornecedorAnterior;
		private FornecedorAnterior _fornecedorAnteriorSelecionado;

		/// <summary>
		/// Each list getter filters on this value, so the setter raises change for all four lists
		/// as well as for itself.
		/// </summary>
		public string FiltroPesquisa
		{
			get { return _filtroPesquisa; }
			set
			{
				_filtroPesquisa = value;
				RaisePropertyChanged(() => FiltroPesquisa);
				RaisePropertyChanged(() => ListaOperacoesAnteriores);
				RaisePropertyChanged(() => ListaProdutoAnterior);
				RaisePropertyChanged(() => ListaProdutos);
				RaisePropertyChanged(() => ListaFornecedorAnterior);
			}
		}

		/// <summary>
		/// Returns the backing list as is when the filter is blank, otherwise a new filtered list.
		/// The setter always stores the unfiltered list, and the visibility and validation checks
		/// read the backing field, so their counts ignore the filter.
		/// </summary>
		public IList<Produto> ListaProdutos
		{
			get
			{
				if (string.IsNullOrWhiteSpace(FiltroPesquisa))
				{
					return _listaProdutos;
				}

				// Descriptions and the filter are both uppercased before the match.
				return _listaProdutos.Where(produto => produto.Descricao.ToUpper().Contains(FiltroPesquisa.ToUpper())).ToList();
			}
			set
			{
				_listaProdutos = value;
				RaisePropertyChanged(() => ListaProdutos);
				RaisePropertyChanged(() => IsProdutoVisivel);
			}
		}

		public Produto ProdutoSelecionado
		{
			get
			{
				return _produtoSelecionado;
			}
			set
			{
				_produtoSelecionado = value;
				RaisePropertyChanged(() => ProdutoSelecionado);
			}
		}

		/// <summary>
		/// Loaded again by the FornecedorAnteriorSelecionado setter each time the supplier changes.
		/// </summary>
		public IList<ProdutoAnterior> ListaProdutoAnterior
		{
			get
			{
				if (string.IsNullOrWhiteSpace(FiltroPesquisa))
				{
					return _listaProdutoAnterior;
				}

				return _listaProdutoAnterior.Where(produto => produto.Descricao.ToUpper().Contains(FiltroPesquisa.ToUpper())).ToList();
			}
			set
			{
				_listaProdutoAnterior = value;
				RaisePropertyChanged(() => ListaProdutoAnterior);
				RaisePropertyChanged(() => IsProdutoAnteriorVisivel);
			}
		}

		public ProdutoAnterior ProdutoAnteriorSelecionado
		{
			get
			{
				return _produtoAnteriorSelecionado;
			}
			set
			{
				_produtoAnteriorSelecionado = value;
				RaisePropertyChanged(() => ProdutoAnteriorSelecionado);
			}
		}

		public IList<OperacaoAnterior> ListaOperacoesAnteriores
		{
			get
			{
				if (string.IsNullOrWhiteSpace(FiltroPesquisa))
				{
					return _listaOperacoesAnteriores;
				}

				return _listaOperacoesAnteriores.Where(operacao => operacao.Descricao.ToUpper().Contains(FiltroPesquisa.ToUpper())).ToList();
			}
			set
			{
				_listaOperacoesAnteriores = value;
				RaisePropertyChanged(() => ListaOperacoesAnteriores);
				RaisePropertyChanged(() => IsOperacaoAnteriorVisivel);
			}
		}

		public OperacaoAnterior OperacaoAnteriorSelecionada
		{
			get
			{
				return _operacaoAnteriorSelecionada;
			}
			set
			{
				_operacaoAnteriorSelecionada = value;
				RaisePropertyChanged(() => OperacaoAnteriorSelecionada);
			}
		}

		public IList<FornecedorAnterior> ListaFornecedorAnterior
		{
			get
			{
				if (string.IsNullOrWhiteSpace(FiltroPesquisa))
				{
					return _listaFornecedorAnterior;
				}

				return _listaFornecedorAnterior.Where(fornecedor => fornecedor.Descricao.ToUpper().Contains(FiltroPesquisa.ToUpper())).ToList();
			}
			set
			{
				_listaFornecedorAnterior = value;
				RaisePropertyChanged(() => ListaFornecedorAnterior);
				RaisePropertyChanged(() => IsFornecedorAnteriorVisivel);
			}
		}

		/// <summary>
		/// Choosing a supplier narrows the previous products. The setter reads value.Codigo and
		/// OperacaoProgramada.Codigo, so neither may be null here.
		/// </summary>
		public FornecedorAnterior FornecedorAnteriorSelecionado
		{
			get
			{
				return _fornecedorAnteriorSelecionado;
			}
			set
			{
				_fornecedorAnteriorSelecionado = value;
				RaisePropertyChanged(() => FornecedorAnteriorSelecionado);

				// Assigning through the property raises ListaProdutoAnterior and
				// IsProdutoAnteriorVisivel, and the check below reads the fresh unfiltered field.
				ListaProdutoAnterior = _produtoAnteriorService.Listar(OperacaoProgramada.Codigo, value.Codigo);
				// A previous product that the new supplier does not offer is no longer a choice.
				if (ProdutoAnteriorSelecionado != null && (_listaProdutoAnterior == null || !_listaProdutoAnterior.Any(produto => produto.Codigo == ProdutoAnteriorSelecionado.Codigo)))
				{
					ProdutoAnteriorSelecionado = null;
				}

				// When exactly one previous product remains it is picked automatically, in line
				// with Init's single-item rule.
				if (ListaProdutoAnterior != null && ListaProdutoAnterior.Count == 1)
				{
					ProdutoAnteriorSelecionado = ListaProdutoAnterior[0];
				}
			}
		}

		private decimal? _tempoTotalParada;
		public decimal? TempoTotalParada
		{
			get
			{
				return _tempoTotalParada;
			}
			set
			{
				_tempoTotalParada = value;
				RaisePropertyChanged(() => TempoTotalParada);
			}
		}

		private decimal? _tempoTotalProducao;
		public decimal? TempoTotalProducao
		{
			get
			{
				return _tempoTotalProducao;
			}
			set
			{
				_tempoTotalProducao = value;
				RaisePropertyChanged(() => TempoTotalProducao);
			}
		}

		private BoletimParada _boletimParadaAtual;
		/// <summary>
		/// Raises only IsBotaoInsumosVisivel, because that flag depends on this record's stop type.
		/// </summary>
		public BoletimParada BoletimParadaAtual
		{
			get
			{
				return _boletimParadaAtual;
			}
			set
			{
				_boletimParadaAtual = value;
				RaisePropertyChanged(() => IsBotaoInsumosVisivel);
			}
		}

		private BoletimColheita _boletim;
		public BoletimColheita BoletimColheita
		{
			get
			{
				return _boletim;
			}
			set
			{
				_boletim = value;
				RaisePropertyChanged(() => BoletimColheita);
			}
		}

		private OperacaoProgramada _operacaoProgramada;
		public OperacaoProgramada OperacaoProgramada
		{
			get
			{
				return _operacaoProgramada;
			}
			set
			{
				_operacaoProgramada = value;
				RaisePropertyChanged(() => OperacaoProgramada);
			}
		}

		private int _statusAtual;
		/// <summary>
		/// Raises change for every property, because all the visibility flags and button states are
		/// computed from the status.
		/// </summary>
		public int StatusAtual
		{
			get
			{
				return _statusAtual;
			}
			set
			{
				_statusAtual = value;
				this.RaiseAllPropertiesChanged();                
			}
		}

		private FrenteOperacao _frenteOperacao;
		public FrenteOperacao FrenteOperacao
		{
			get
			{
				return _frenteOperacao;
			}
			set
			{
				_frenteOperacao = value;
				RaisePropertyChanged(() => FrenteOperacao);
			}
		}

		private Equipamento _equipamento;
		public Equipamento Equipamento
		{
			get
			{
				return _equipamento;
			}
			set
			{
				_equipamento = value;
				RaisePropertyChanged(() => Equipamento);
			}
		}

		private string _atividade;
		public string AtividadeAtual
		{
			get
			{
				return _atividade;
			}
			set
			{
				_atividade = value;
				RaisePropertyChanged(() => AtividadeAtual);
			}
		}

		private Turno _turno;
		public Turno Turno
		{
			get
			{
				return _turno;
			}
			set
			{
				_turno = value;
				RaisePropertyChanged(() => Turno);
			}
		}

		#region Visibilidade
		/// <summary>
		/// All flags below are computed on read; StatusAtual's setter refreshes them together.
		/// </summary>
		public bool IsCronometroVisivel
		{
			get
			{
				return StatusAtual != StatusInativo;
			}
		}
		public bool IsQuantidadeProducaoVisivel
		{
			get
			{
				return StatusAtual == StatusProducao;
			}
		}
		public bool IsBotaoAdicionarVisivel
		{
			get
			{
				return StatusAtual.Equals(StatusProducao);
			}
		}
		/// <summary>
		/// Play is disabled during production, so IniciaProducao never starts a second record over
		/// an unclosed production record.
		/// </summary>
		public bool IsBotaoPlayHabilitado
		{
			get
			{
				return StatusAtual != StatusProducao;
			}
		}

		public bool IsBotaoPauseHabilitado
		{
			get
			{
				return StatusAtual != StatusParada;
			}
		}

		public bool IsBotaoStopHabilitado
		{
			get
			{
				return StatusAtual != StatusInativo;
			}
		}

		public bool IsEquipamentoVisivel
		{

			get
			{
				return StatusAtual != StatusInativo;
			}
		}

		/// <summary>
		/// A selection list is shown only in production and only with more than one item, because a
		/// single item is already picked in Init.
		/// </summary>
		public bool IsProdutoVisivel
		{
			get
			{
				return _listaProdutos != null && _listaProdutos.Count > 1 && StatusAtual == StatusProducao;
			}
		}

		public bool IsOperacaoAnteriorVisivel
		{
			get
			{
				return _listaOperacoesAnteriores != null && _listaOperacoesAnteriores.Count > 1 && StatusAtual == StatusProducao;
			}
		}

		public bool IsProdutoAnteriorVisivel
		{
			get
			{
				return _listaProdutoAnterior != null && _listaProdutoAnterior.Count > 1 && StatusAtual == StatusProducao;
			}
		}

		public bool IsFornecedorAnteriorVisivel
		{
			get
			{
				return _listaFornecedorAnterior != null && _listaFornecedorAnterior.Count > 1 && StatusAtual == StatusProducao;
			}
		}

		/// <summary>
		/// True only while stopped on a stop type whose FlagAdicionarInsumo equals "S". Any other
		/// value or a null flag hides the button.
		/// </summary>
		public bool IsBotaoInsumosVisivel
		{
			get
			{
				if (StatusAtual == StatusParada && BoletimParadaAtual != null && BoletimParadaAtual.ObjParada.FlagAdicionarInsumo != null && BoletimParadaAtual.ObjParada.FlagAdicionarInsumo.Equals("S")) 
				{
					return true;
				}

				return false;
			}
		}
		#endregion

		#region Commands
		private IMvxCommand _addClickCommand;
		/// <summary>
		/// Commands are created on first read and reused afterwards.
		/// </summary>
		public IMvxCommand AddClickCommand
		{
			get
			{
				if (_addClickCommand == null)
				{
					_addClickCommand = new MvxCommand(ExecuteAddClickCommand);
				}

				return _addClickCommand;
			}
		}

		private IMvxCommand _insumosClickCommand;
		public IMvxCommand InsumosClickCommand
		{
			get
			{
				if (_insumosClickCommand == null)
				{
					_insumosClickCommand = new MvxCommand(ExecuteInsumosClickCommand);
				}

				return _insumosClickCommand;
			}
		}

		private MvxCommand<Produto> _produtoClickCommand;
		public MvxCommand<Produto> ProdutoClickCommand
		{
			get
			{
				if (_produtoClickCommand == null)
				{
					_produtoClickCommand = new MvxCommand<Produto>(ExecuteProdutoClickCommand);
				}

				return _produtoClickCommand;
			}
		}

		private MvxCommand<OperacaoAnterior> _operacaoAnteriorClickCommand;
		public MvxCommand<OperacaoAnterior> OperacaoAnteriorClickCommand
		{
			get
			{
				if (_operacaoAnteriorClickCommand == null)
				{
					_operacaoAnteriorClickCommand = new MvxCommand<OperacaoAnterior>(ExecuteOperacaoAnteriorClickCommand);
				}

				return _operacaoAnteriorClickCommand;
			}
		}

		private MvxCommand<FornecedorAnterior> _fornecedorAnteriorClickCommand;
		public MvxCommand<FornecedorAnterior> FornecedorAnteriorClickCommand
		{
			get
			{
				if (_fornecedorAnteriorClickCommand == null)
				{
					_fornecedorAnteriorClickCommand = new MvxCommand<FornecedorAnterior>(ExecuteFornecedorAnteriorClickCommand);
				}

				return _fornecedorAnteriorClickCommand;
			}
		}

		private MvxCommand<ProdutoAnterior> _produtoAnteriorClickCommand;
		public MvxCommand<ProdutoAnterior> ProdutoAnteriorClickCommand
		{
			get
			{
				if (_produtoAnteriorClickCommand == null)
				{
					_produtoAnteriorClickCommand = new MvxCommand<ProdutoAnterior>(ExecuteProdutoAnteriorClickCommand);
				}

				return _produtoAnteriorClickCommand;
			}
		}
		#endregion

		/// <summary>
		/// Starts inactive and loads today's totals, so the summary shows before Init runs.
		/// </summary>
		public ApontamentoStartStopViewModel()
		{
			this.StatusAtual = StatusInativo;
			_boletimColheitaService = new BoletimColheitaService();
			_boletimParadaService = new BoletimParadaService();
			_produtoAnteriorService = new ProdutoAnteriorService();
			TempoDecorridoMilisegundos = null;

			AtualizaSumario();
		}

		/// <summary>
		/// Navigation parameters. The objects travel as JSON strings, and
		/// IsCarregaApontamentoAberto chooses between reopening a stored record and using those
		/// strings.
		/// </summary>
		public class ParametrosNavegacao
		{
			public bool IsCarregaApontamentoAberto { get; set; }

			public string OperacaoProgramadaJson { get; set; }

			public string EquipamentoJson { get; set; }

			public string TurnoJson { get; set; }
		}

		/// <summary>
		/// A null parameter object leaves the view model inactive and empty. Otherwise
		/// OperacaoProgramada and Equipamento must be set by one of the branches, since the lookups
		/// after them use both.
		/// </summary>
		public void Init(ParametrosNavegacao parametros)
		{
			if (parametros != null)
			{
				if (parametros.IsCarregaApontamentoAberto)
				{
					// Reloads the open record and resolves its stored codes into the operation,
					// shift and equipment objects the transitions need.
					BoletimColheita = _boletimColheitaService.GetApontamentoAberto();

					var equipamentoService = new EquipamentoService();
					var turnoService = new TurnoService();
					var operacaoProgramadaService = new OperacaoProgramadaService();

					OperacaoProgramada = operacaoProgramadaService.BuscaPorCodigo(BoletimColheita.CodigoOperacaoProgramadaCol);
					Turno = turnoService.BuscaPorCodigo(BoletimColheita.CodigoTurno);
					Equipamento = equipamentoService.BuscaPorCodigo(BoletimColheita.CodigoAssocEquipamento);

					BoletimColheita.ObjEquipamento = Equipamento;

					// The open stoppage is taken from the first item of the record's stoppage
					// list. The list is then cleared, so the stoppage lives only in
					// BoletimParadaAtual.
					if (BoletimColheita.ListaBoletinsParada != null && BoletimColheita.ListaBoletinsParada.Count > 0)
					{
						BoletimParadaAtual = BoletimColheita.ListaBoletinsParada[0];
						BoletimColheita.ListaBoletinsParada = null;

						var paradaService = new ParadaService();
						var parada = paradaService.BuscaPorCodigo(BoletimParadaAtual.CodigoAssocParada);

						BoletimParadaAtual.ObjParada = parada;
						BoletimParadaAtual.ObjEquipamento = Equipamento;

						// Sets status and elapsed time from the stoppage's start, so the view can
						// resume its stoppage stopwatch.
						RecarregaParadaAberta();
					}
					else
					{
						RecarregaApontamentoProducaoAberto();
					}

					AtualizaSumario();
				}
				else
				{
					// With no operation JSON, these three properties keep their current values.
					if (!string.IsNullOrWhiteSpace(parametros.OperacaoProgramadaJson))
					{
						var jsonConverter = Mvx.Resolve<IMvxJsonConverter>();
						OperacaoProgramada = jsonConverter.DeserializeObject<OperacaoProgramada>(parametros.OperacaoProgramadaJson);
						Equipamento = jsonConverter.DeserializeObject<Equipamento>(parametros.EquipamentoJson);
						Turno = jsonConverter.DeserializeObject<Turno>(parametros.TurnoJson);
					}
				}

				var frenteOperacaoService = new FrenteOperacaoService();
				var produtoService = new ProdutoService();
				var produtoAnteriorService = new ProdutoAnteriorService();
				var operacaoAnteriorService = new OperacaoAnteriorService();
				var fornecedorAnteriorService = new FornecedorAnteriorService();

				FrenteOperacao = frenteOperacaoService.BuscaPorCodigo(Equipamento.CodigoFrenteOperacao);
				// This lookup and the ones after it run in both branches. Each list with exactly
				// one item gets that item selected.
				ListaOperacoesAnteriores = operacaoAnteriorService.ListaPorOperacaoProgramada(OperacaoProgramada.Codigo);

				if (ListaOperacoesAnteriores != null && ListaOperacoesAnteriores.Count == 1)
				{
					OperacaoAnteriorSelecionada = ListaOperacoesAnteriores[0];
				}


				ListaProdutos = produtoService.Listar(OperacaoProgramada.Codigo);

				if (ListaProdutos != null && ListaProdutos.Count == 1)
				{
					ProdutoSelecionado = ListaProdutos[0];
				}

				ListaFornecedorAnterior = fornecedorAnteriorService.ListaPorOperacaoProgramada(OperacaoProgramada.Codigo);

				if (ListaFornecedorAnterior != null && ListaFornecedorAnterior.Count == 1)
				{
					// This assignment also loads the previous products for that supplier through
					// the property setter.
					FornecedorAnteriorSelecionado = ListaFornecedorAnterior[0];
				}
			}
		}

		/// <summary>
		/// Returns true and shows nothing when every required choice is made. Otherwise it gathers
		/// one line per missing choice, shows them in a single alert and returns false. A fake
		/// production record, the one created when a stoppage starts from inactive, skips all
		/// checks.
		/// </summary>
		public bool IsProducaoValida()
		{
			if(_boletimColheitaService.IsProducaoFalsa(BoletimColheita))
			{
				return true;
			}

			StringBuilder mensagemErro = new StringBuilder();

			// A choice is required only when the list, unfiltered, has more than one item. Single
			// items are picked in Init, and a code already stored on the record also counts, such
			// as one loaded from an open record.
			if (_listaProdutos != null && _listaProdutos.Count > 1 && ProdutoSelecionado == null)
			{
				if (BoletimColheita.CodigoProduto == null)
				{
					mensagemErro.Append(AppResource.mensagemSelecioneProduto);
					mensagemErro.Append("\n");
				}
			}

			if (_listaOperacoesAnteriores != null && _listaOperacoesAnteriores.Count > 1 && OperacaoAnteriorSelecionada == null)
			{
				if (BoletimColheita.CodigoOperacaoAnterior == null)
				{
					mensagemErro.Append("- ");
					mensagemErro.Append(AppResource.mensagemSelecioneOperacaoAnterior);
					mensagemErro.Append("\n");
				}
			}

			if (_listaFornecedorAnterior != null && _listaFornecedorAnterior.Count > 1 && FornecedorAnteriorSelecionado == null)
			{
				if (BoletimColheita.CodigoFornecedorAnterior == null)
				{
					mensagemErro.Append("- ");
					mensagemErro.Append(AppResource.mensagemSelecioneFornecedorAnterior);
					mensagemErro.Append("\n");
				}
			}

			if (_listaProdutoAnterior != null && _listaProdutoAnterior.Count > 1 && ProdutoAnteriorSelecionado == null)
			{
				if (BoletimColheita.CodigoProdutoAnterior == null)
				{
					mensagemErro.Append("- ");
					mensagemErro.Append(AppResource.mensagemSelecioneProdutoAnteriror);
					mensagemErro.Append("\n");
				}
			}

			// The builder stays empty when nothing is missing, and then no dialog opens.
			if (!string.IsNullOrWhiteSpace(mensagemErro.ToString()))
			{
				DialogAlerta.Abre(AppResource.tituloErro, mensagemErro.ToString());
				return false;
			}

			return true;
		}

		/// <summary>
		/// Elapsed time is measured from the record's start to now. For example, a start at
		/// 10:00:00 read at 10:01:30 gives 90000. DataHoraIniOperacao must hold a value.
		/// </summary>
		public void RecarregaApontamentoProducaoAberto()
		{
			DateTime dataAtual = DateTime.Now;
			var diferenca = dataAtual.Subtract(BoletimColheita.DataHoraIniOperacao.Value);
			var milissegundosDecorridos = diferenca.TotalMilliseconds;

			StatusAtual = StatusProducao;
			Horimetro = null;
			AtividadeAtual = OperacaoProgramada.ToString();

			TempoDecorridoMilisegundos = Convert.ToInt64(milissegundosDecorridos);
		}

		public void RecarregaParadaAberta()
		{
			DateTime dataAtual = DateTime.Now;
			var diferenca = dataAtual.Subtract(BoletimParadaAtual.DataHoraIniOperacao.Value);
			var milissegundosDecorridos = diferenca.TotalMilliseconds;

			// The activity is set before the status, because the status setter raises every
			// property and so also refreshes this label.
			AtividadeAtual = BoletimParadaAtual.ObjParada.ToString();
			StatusAtual = StatusParada;
			Horimetro = null;
			TempoDecorridoMilisegundos = Convert.ToInt64(milissegundosDecorridos);
		}

		public void ValidaInicioApontamento()
		{
			_boletimColheitaService.ValidaInicioApontamento(Turno, Equipamento);
		}

		/// <summary>
		/// Both totals are recalculated for the current day. Each transition calls this after it
		/// closes a record, so the summary includes that record.
		/// </summary>
		private void AtualizaSumario()
		{
			TempoTotalProducao = _boletimColheitaService.CalculaTempoTotalProducaoStartStopDoDia(DateTime.Now);
			TempoTotalParada = _boletimColheitaService.CalculaTempoTotalParadaStartStopDoDia(DateTime.Now);
		}

		/// <summary>
		/// Inactive always passes. In production the reading must be at least the record's start
		/// reading. In a stoppage it must be at least the stoppage's end reading, or its start
		/// reading when no end is stored. A null on either side fails, because a lifted comparison
		/// with null is false. Example: start 1250.5 and typed 1249 gives false, with
		/// HorimetroMinimo at 1250.5.
		/// </summary>
		public bool IsHorimetroValido()
		{
			if (StatusAtual == StatusInativo)
			{
				return true;
			}

			if (StatusAtual == StatusProducao)
			{
				HorimetroMinimo = BoletimColheita.NumHorimetroIni;
				return Horimetro >= BoletimColheita.NumHorimetroIni && Horimetro != null && BoletimColheita.NumHorimetroIni != null;
			}

			if (BoletimParadaAtual.NumHorimetroFim != null)
			{
				HorimetroMinimo = BoletimParadaAtual.NumHorimetroFim;
				return Horimetro >= BoletimParadaAtual.NumHorimetroFim && Horimetro != null && BoletimParadaAtual.NumHorimetroFim != null;
			}
			else
			{
				HorimetroMinimo = BoletimParadaAtual.NumHorimetroIni;
				return Horimetro >= BoletimParadaAtual.NumHorimetroIni && Horimetro != null && BoletimParadaAtual.NumHorimetroIni != null;

			}

		}

		/// <summary>
		/// Only non-null selections are copied. A code already on the record, such as one loaded
		/// with an open record, is kept when nothing is selected.
		/// </summary>
		private void PreencheBoletimProducao()
		{
			if (ProdutoSelecionado != null)
			{
				BoletimColheita.CodigoProduto = ProdutoSelecionado.Codigo;
			}

			if (OperacaoAnteriorSelecionada != null)
			{
				BoletimColheita.CodigoOperacaoAnterior = OperacaoAnteriorSelecionada.Codigo;
			}

			if (FornecedorAnteriorSelecionado != null)
			{
				BoletimColheita.CodigoFornecedorAnterior = FornecedorAnteriorSelecionado.Codigo;
			}

			if (ProdutoAnteriorSelecionado != null)
			{
				BoletimColheita.CodigoProdutoAnterior = ProdutoAnteriorSelecionado.Codigo;
			}
		}

        /// <summary>
        /// From a stoppage, it closes the stoppage and its parent record with the typed reading,
        /// then opens a new production record starting at that same reading. From inactive it only
        /// opens the record.
        /// </summary>
        public void IniciaProducao()
        {
			if(StatusAtual == StatusParada)
			{
                _boletimParadaService.FinalizaParada(BoletimParadaAtual, Horimetro.Value);
				_boletimColheitaService.FinalizaProducao(BoletimColheita, OperacaoProgramada);
                AtualizaSumario();
			}

            BoletimColheita = _boletimColheitaService
				.IniciaProducao(OperacaoProgramada, Turno, Equipamento, Horimetro.Value, FrenteOperacao);

            StatusAtual = StatusProducao;
            Horimetro = null;
			AtividadeAtual = OperacaoProgramada.ToString();

			IniciaCronometroTrabalhoNormalAction.Invoke();
		}

        /// <summary>
        /// Opens a stoppage under BoletimColheita, using the typed reading as its start. What
        /// happens first depends on the status: from inactive a fake production record is created
        /// as the parent; from production the record gets its end reading and selections and is
        /// saved but not finalized; from a stoppage the previous stoppage is closed.
        /// </summary>
        public void IniciaParada(int codigoAssocParada)
        {
			if (StatusAtual == StatusInativo)
			{
				// The stoppage needs a parent record even when no production ran; IsProducaoValida
				// recognises this record and skips its checks.
				BoletimColheita = _boletimColheitaService.IniciaProducaoFalsa(OperacaoProgramada, Turno, Equipamento, FrenteOperacao);
			}
			else if (StatusAtual == StatusProducao)
			{
				BoletimColheita.NumHorimetroFim = Horimetro;
				PreencheBoletimProducao();
                _boletimColheitaService.Salvar(BoletimColheita);

				AtualizaSumario();
			}
			else
			{
                _boletimParadaService.FinalizaParada(BoletimParadaAtual, Horimetro.Value);
				AtualizaSumario();
			}

            // Runs after the branch above, so BoletimColheita is never null here. The new
            // stoppage's ObjParada supplies the activity label.
            BoletimParadaAtual = _boletimParadaService.IniciaParada(BoletimColheita, codigoAssocParada, Horimetro.Value);
            AtividadeAtual = BoletimParadaAtual.ObjParada.ToString();
			StatusAtual = StatusParada;
			Horimetro = null;
			IniciaCronometroPausaAction();
		}

		/// <summary>
		/// Closes whatever is open with the typed reading, marks the record by the user's role,
		/// finalizes it, and resets the screen to inactive with today's totals refreshed.
		/// </summary>
		public void FinalizaApontamento()
		{
			if (StatusAtual == StatusParada)
			{
                _boletimParadaService.FinalizaParada(BoletimParadaAtual, Horimetro.Value);
            } else
			{
				BoletimColheita.NumHorimetroFim = Horimetro;
				PreencheBoletimProducao();
            }

			// "L" when the logged-in user is a leader, otherwise "O".
			if(SessaoUsuario<Usuario>.Usuario.IsLider)
			{
				BoletimColheita.TipBoletim = "L";
			}
			else
			{
				BoletimColheita.TipBoletim = "O";
			}

			_boletimColheitaService.FinalizaProducao(BoletimColheita, OperacaoProgramada);
			// The status is set before the stopwatch callback, so the view's flags are already
			// inactive when it stops the timer.
			StatusAtual = StatusInativo;
			
			FinalizaCronometroAction();

			AtividadeAtual = null;
			Horimetro = null;
			HorimetroMinimo = null;
			// The record is cleared only after finalizing, because FinalizaProducao still reads
			// it.
			BoletimColheita = null;

			AtualizaSumario();
		}

		/// <summary>
		/// Leaving is blocked while a record is open. Once inactive, the screen closes and the
		/// scheduled operations screen opens.
		/// </summary>
		public void OnBackPressed()
		{
			if(StatusAtual != StatusInativo)
			{
				DialogAlerta.Abre(AppResource.tituloAtencao.ToUpper(), AppResource.mensagemErroApontamentoAndamento);
				
			} else
			{
				Close(this);
				ShowViewModel<OperacoesProgramadasViewModel>();
			}
		}

		private void ExecuteInsumosClickCommand()
		{
			// The current stoppage is handed to the inputs screen as JSON, so that screen gets its
			// own copy and not this object.
			var boletimParadaJson = Mvx.Resolve<IMvxJsonConverter>().SerializeObject(BoletimParadaAtual);
			
			var parametros = new InsumoStartStopViewModel.Parametros
			{
				BoletimParadaJson = boletimParadaJson
			};

			ShowViewModel<InsumoStartStopViewModel>(parametros);
		}

		private void ExecuteAddClickCommand()
		{
			// Raises BoletimColheita because the counter sits on the nested record, which does not
			// notify the view by itself.
			BoletimColheita.QtdProducao = BoletimColheita.QtdProducao + 1;
			RaisePropertyChanged(() => BoletimColheita);
		}

		/// <summary>
		/// Each selection command stores the chosen item and then closes the picker dialog if the
		/// view has set that callback.
		/// </summary>
		private void ExecuteProdutoClickCommand(Produto produto)
		{
			ProdutoSelecionado = produto;

			if (FechaDialogSelecaoAction != null)
			{
				FechaDialogSelecaoAction();
			}
		}

		private void ExecuteOperacaoAnteriorClickCommand(OperacaoAnterior operacaoAnterior)
		{
			OperacaoAnteriorSelecionada = operacaoAnterior;

			if (FechaDialogSelecaoAction != null)
			{
				FechaDialogSelecaoAction();
			}
		}

		/// <summary>
		/// Going through the property also reloads and possibly clears or auto-picks the previous
		/// product.
		/// </summary>
		private void ExecuteFornecedorAnteriorClickCommand(FornecedorAnterior fornecedorAnterior)
		{
			FornecedorAnteriorSelecionado = fornecedorAnterior;

			if (FechaDialogSelecaoAction != null)
			{
				FechaDialogSelecaoAction();
			}
		}

		private void ExecuteProdutoAnteriorClickCommand(ProdutoAnterior produtoAnterior)
		{
			ProdutoAnteriorSelecionado = produtoAnterior;

			if (FechaDialogSelecaoAction != null)
			{
				FechaDialogSelecaoAction();
			}
		}
	}
}

/*
 * Edits one manual harvest report entry, a BoletimColheita, through searchable selectors and time
 * fields whose choices are copied straight into the report, after which the parent tab view model
 * refreshes its summary. Shared state comes from static members of ApontamentoManualTabViewModel:
 * the programmed operation, the report being edited and one-shot fixed shift and equipment
 * choices. Setters cascade, so a new front or date reloads operators and grouped equipment, and a
 * new time or shift recomputes the duration. PreenchePagina loads everything on a worker thread
 * and needs Carregamento and ViewModelPai set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;
using MvvmCross.Core.ViewModels;
using Dratevik.MobileFramework.Core.Util;
using System.Collections.ObjectModel;
using MvvmCross.Plugins.Messenger;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;


namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    /// <summary>
    /// Almost every setter writes into Boletim, so Boletim must be assigned before any selection or
    /// time is set. The time and hour-meter setters also call ViewModelPai with no null check.
    /// </summary>
    public class ApontamentoManualEditViewModel : MvxViewModel
    {
        #region Atributo

        /// <summary>
        /// Each service field is created in the constructor and used only from this class; the view
        /// model owns them.
        /// </summary>
        private BoletimColheitaService _boletimColheitaService;
        private EquipamentoService _equipamentoService;
        private FuncionarioService _funcionarioService;
        private ProdutoAnteriorService _produtoAntService;
        /// <summary>
        /// Backing lists hold the full unfiltered data; the public list properties apply the
        /// matching filter text on every read.
        /// </summary>
        private IList<Produto> _produtos;
        private IList<OperacaoAnterior> _operacoesAnt;
        private IList<FornecedorAnterior> _fornecedoresAnt;
        private IList<ProdutoAnterior> _produtosAnt;
        private ProdutoService _produtoService;
        private FrenteOperacaoService _frenteOperacaoService;
        private OperacaoAnteriorService _operacaoAnterioService;
        private FornecedorAnteriorService _fornecedorAnteriorService;

        private string _horaInicio;
        private string _horaFim;
        private string _quantidadeDuracao;
        private String _filtroOperacaoAnterior;
        private Decimal? _horimetroInicio;
        private Decimal? _horimetroFim;
        private String _filtroFornecedorAnterior;
        private String _filtroProdutoAnterior;
        private String _filtroProduto;
        private String _filtroTurno;
        private String _filtroFrenteOperacao;
        private String _filtroOperador;
        private String _filtroEquipamento;
        private OperacaoProgramada _operacaoProgramada;
        private IList<Turno> _turnos;
        private Turno _selectedTurno;
        private IList<FrenteOperacao> _frenteOperacoes;
        private FrenteOperacao _selectedFrenteOperacao;
        /// <summary>
        /// Grouped equipment as loaded for the selected front and date, before the operation filter
        /// and the text filter are applied in the getter.
        /// </summary>
        private IList<AgrupamentoEquipamento> _listaEquipamentosAgrupados;
        private Equipamento _selectedEquipamento;
        /// <summary>
        /// Last equipment actually applied. Its family is compared with a new choice to detect a
        /// change of family.
        /// </summary>
        private Equipamento _previousSelectedEquipamento;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// The subscription token is kept in a field because the MvvmCross messenger holds
        /// subscribers weakly by default; dropping the token would end the subscription.
        /// </summary>
        private MvxSubscriptionToken _token;


        /// <summary>
        /// False until one equipment has been applied, and set back to false by OnResetListMessage.
        /// This lets an accepted reply bypass the family check.
        /// </summary>
        private bool auxSetEquip;

        private IList<Funcionario> _operadores;

        private Funcionario _selectedOperador;

        private Produto _selectedProduto;

        private OperacaoAnterior _selectedOperacaoAnt;

        private FornecedorAnterior _selectedFornecedorAnt;

        private ProdutoAnterior _selectedProdutoAnt;

        private BoletimColheita _boletim;

        #endregion

        #region Propriedade

        public ICarregamento Carregamento { get; set; }

        public Action FechaDialogSelecaoAction { get; set; }

        public ApontamentoManualTabViewModel ViewModelPai { get; set; }

        /// <summary>
        /// Reads and writes the report's date directly, with no backing field, so the value always
        /// matches the report.
        /// </summary>
        public DateTime? DataOperacao
        {
            get { return Boletim.DataOperacao; }
            set
            {
                Boletim.DataOperacao = value;

                //Ao alterar a data da operação a lista de operadores deve ser recarregada para buscar os funcionários ativos a partir
                //da data informada no detalhe manual.
                if (SelectedFrenteOperacao != null && value.HasValue)
                {
                    // The operator list depends on both front and date, because only employees
                    // active on that date are returned.
                    Operadores = _funcionarioService.ListaPorCodigoFrenteOperacao(SelectedFrenteOperacao.Codigo, value.Value);
                    // A previous operator who is absent from the new list is dropped. Contains
                    // uses the Funcionario equality, and Operadores here is the filtered view.
                    if (Operadores == null || !Operadores.Contains(SelectedOperador))
                    {
                        SelectedOperador = null;
                    }
                }

                //Ao alterar a data da operação deve-se atualizar a lista de equipamentos para a operação informada no seletor.
                if (SelectedFrenteOperacao != null && value.HasValue && IsMecanizado)
                {
                    // Assigning the list runs its setter, which may auto-select or re-select the
                    // report's equipment.
                    ListaEquipamentosAgrupados = _equipamentoService.ListaAgrupadosPorFamilia(SelectedFrenteOperacao.Codigo, (DateTime)DataOperacao);
                }

                RaisePropertyChanged(() => DataOperacao);
            }
        }

        public string HoraInicio
        {
            get
            {
                return _horaInicio;
            }

            set
            {
                // The raw text is kept even when invalid, so the field shows what was typed. Only
                // a valid time updates the report.
                _horaInicio = value;

                if (Validacao.IsHorarioValido(_horaInicio))
                {
                    TimeSpan horaInicio = TimeSpan.Parse(_horaInicio);

                    if (Boletim.DataOperacao.HasValue)
                    {
                        // Only the time of day is taken from the text. The date comes from the
                        // operation date, so "07:30" becomes the operation date at 07:30, or today
                        // at 07:30 when no date is set.
                        Boletim.DataHoraIniOperacao = Boletim.DataOperacao.Value.Date + horaInicio;
                    }
                    else
                    {
                        Boletim.DataHoraIniOperacao = DateTime.Now.Date + horaInicio;
                    }

                    // Duration is recomputed only after the report holds the new start time, since
                    // SetHorasTrabalhadas reads it from the report.
                    SetHorasTrabalhadas();
                    ViewModelPai.AtualizaSumario();
                }

                RaisePropertyChanged(() => HoraInicio);
            }
        }

        public string HoraFim
        {
            get
            {
                return _horaFim;
            }

            set
            {
                _horaFim = value;

                if (Validacao.IsHorarioValido(_horaFim))
                {
                    TimeSpan horaFim = TimeSpan.Parse(_horaFim);

                    if (Boletim.DataOperacao.HasValue)
                    {
                        // Same rule as the start time: the end time is placed on the operation
                        // date, or on today. Crossing midnight is handled later by
                        // SetHorasTrabalhadas.
                        Boletim.DataHoraFimOperacao = Boletim.DataOperacao.Value.Date + horaFim;
                    }
                    else
                    {
                        Boletim.DataHoraFimOperacao = DateTime.Now.Date + horaFim;
                    }

                    SetHorasTrabalhadas();
                    ViewModelPai.AtualizaSumario();
                }

                RaisePropertyChanged(() => HoraFim);
            }
        }

        public string QuantidadeDuracao
        {
            get
            {
                return _quantidadeDuracao;
            }

            set
            {
                _quantidadeDuracao = value;

                // An invalid text leaves the report's duration unchanged.
                if (Validacao.IsHorarioValido(_quantidadeDuracao))
                {
                    TimeSpan qtdHoras = TimeSpan.Parse(_quantidadeDuracao);
                    // The text is turned into decimal hours rounded to three places, so "01:30"
                    // gives 1.500 and "00:20" gives 0.333.
                    Boletim.QtdDuracao = System.Math.Round(Convert.ToDecimal(qtdHoras.TotalHours), 3);

                    ViewModelPai.AtualizaSumario();
                }

                RaisePropertyChanged(() => QuantidadeDuracao);
            }
        }

        public string FiltroOperacaoAnterior
        {
            get
            {
                return _filtroOperacaoAnterior;
            }

            set
            {
                // Raising the list property as well makes bound views read the list getter again,
                // which applies the new filter. Every filter property below follows this pattern.
                _filtroOperacaoAnterior = value;
                RaisePropertyChanged(() => FiltroOperacaoAnterior);
                RaisePropertyChanged(() => OperacoesAnt);
            }
        }

        public Decimal? HorimetroInicio
        {
            get
            {
                return _horimetroInicio;
            }

            set
            {
                _horimetroInicio = value;
                // The hour-meter value is mirrored into the report so the parent summary sees it
                // at once.
                Boletim.NumHorimetroIni = value;

                ViewModelPai.AtualizaSumario();
                RaisePropertyChanged(() => HorimetroInicio);
            }
        }

        public Decimal? HorimetroFim
        {
            get
            {
                return _horimetroFim;
            }

            set
            {
                _horimetroFim = value;
                Boletim.NumHorimetroFim = value;

                ViewModelPai.AtualizaSumario();
                RaisePropertyChanged(() => HorimetroFim);
            }
        }

        public String FiltroFornecedorAnterior
        {
            get
            {
                return _filtroFornecedorAnterior;
            }
            set
            {
                _filtroFornecedorAnterior = value;
                RaisePropertyChanged(() => FiltroFornecedorAnterior);
                RaisePropertyChanged(() => FornecedoresAnt);
            }
        }

        public String FiltroProdutoAnterior
        {
            get
            {
                return _filtroProdutoAnterior;
            }
            set
            {
                _filtroProdutoAnterior = value;
                RaisePropertyChanged(() => FiltroProdutoAnterior);
                RaisePropertyChanged(() => ProdutosAnt);
            }
        }

        public String FiltroProduto
        {
            get
            {
                return _filtroProduto;
            }
            set
            {
                _filtroProduto = value;
                RaisePropertyChanged(() => FiltroProduto);
                RaisePropertyChanged(() => Produtos);
            }
        }

        public String FiltroTurno
        {
            get
            {
                return _filtroTurno;
            }
            set
            {
                _filtroTurno = value;
                RaisePropertyChanged(() => FiltroTurno);
                RaisePropertyChanged(() => Turnos);
            }
        }

        public String FiltroFrenteOperacao
        {
            get
            {
                return _filtroFrenteOperacao;
            }
            set
            {
                _filtroFrenteOperacao = value;
                RaisePropertyChanged(() => FiltroFrenteOperacao);
                RaisePropertyChanged(() => FrenteOperacoes);
            }
        }

        public String FiltroOperador
        {
            get
            {
                return _filtroOperador;
            }
            set
            {
                _filtroOperador = value;
                RaisePropertyChanged(() => FiltroOperador);
                RaisePropertyChanged(() => Operadores);
            }
        }

        public String FiltroEquipamento
        {
            get
            {
                return _filtroEquipamento;
            }
            set
            {
                _filtroEquipamento = value;
                RaisePropertyChanged(() => FiltroEquipamento);
                RaisePropertyChanged(() => ListaEquipamentosAgrupados);
            }
        }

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

        public IList<Turno> Turnos
        {
            get
            {
                // A null or blank filter returns the backing list itself, not a copy. Any other
                // filter returns a new list matched case-insensitively on Descricao.
                if (String.IsNullOrWhiteSpace(FiltroTurno))
                {
                    return _turnos;
                }

                return _turnos.Where(turno => turno.Descricao.ToLower().Contains(FiltroTurno.ToLower())).ToList();
            }

            set
            {
                _turnos = value;
                RaisePropertyChanged(() => Turnos);
            }
        }

        public Turno SelectedTurno
        {
            get
            { return _selectedTurno; }
            set
            {
                _selectedTurno = value;
                // The shift's start and end are copied in whole, date included. The HoraInicio and
                // HoraFim setters below then move them onto the operation date.
                Boletim.ObjTurno = value;
                Boletim.DataHoraIniOperacao = _selectedTurno.HoraInicio.Value;
                Boletim.DataHoraFimOperacao = _selectedTurno.HoraFim.Value;
                // This first recomputation uses the shift times as copied. Setting HoraInicio and
                // HoraFim below recomputes the duration again and refreshes the parent summary.
                SetHorasTrabalhadas();

                if (Boletim.DataHoraIniOperacao.HasValue)
                    HoraInicio = Boletim.DataHoraIniOperacao.Value.ToString("HH:mm");
                
                if (Boletim.DataHoraFimOperacao.HasValue)
                    HoraFim = Boletim.DataHoraFimOperacao.Value.ToString("HH:mm");

                RaisePropertyChanged(() => Boletim);
                RaisePropertyChanged(() => SelectedTurno);
            }
        }

        public IList<FrenteOperacao> FrenteOperacoes
        {
            get
            {
                if (String.IsNullOrWhiteSpace(FiltroFrenteOperacao))
                {
                    return _frenteOperacoes;
                }

                return _frenteOperacoes.Where(f => f.Descricao.ToLower().Contains(FiltroFrenteOperacao.ToLower())).ToList();
            }

            set
            {
                _frenteOperacoes = value;
                RaisePropertyChanged(() => FrenteOperacoes);
            }
        }

        public FrenteOperacao SelectedFrenteOperacao
        {
            get
            {
                return _selectedFrenteOperacao;
            }

            set
            {
                _selectedFrenteOperacao = value;
                Boletim.ObjFrenteOperacao = value;

                RaisePropertyChanged(() => SelectedFrenteOperacao);
                // The two time-rule flags read the selected front, so bindings on them must
                // refresh when the front changes.
                RaisePropertyChanged(() => IsTipHoraTrabalhada);
                RaisePropertyChanged(() => IsTipRelogio);

                if (ViewModelPai != null)
                {
                    ViewModelPai.AtualizaSumario();
                }
                
                // The duration depends on the front, because the "R" rule subtracts stop
                // durations.
                SetHorasTrabalhadas();

                if (Boletim.DataOperacao.HasValue)
                {
                    // A new front always drops the chosen operator when a date is set. This is
                    // stricter than the date setter, which keeps an operator still found in the
                    // list.
                    Operadores = _funcionarioService.ListaPorCodigoFrenteOperacao(value.Codigo, (DateTime)Boletim.DataOperacao);
                    SelectedOperador = null;
                }

                if (value != null)
                {
                    if (DataOperacao.HasValue && IsMecanizado)
                        ListaEquipamentosAgrupados = _equipamentoService.ListaAgrupadosPorFamilia(value.Codigo, (DateTime)DataOperacao);
                }
            }
        }

        public IList<AgrupamentoEquipamento> ListaEquipamentosAgrupados
        {
            get
            {
                // Before the first load the getter returns a new empty list, so bindings never see
                // null.
                if (_listaEquipamentosAgrupados != null)
                {
                    // The loaded groups are first narrowed by the programmed operation's code, and
                    // the text filter is applied only to that result.
                    var listaEquipamentos = _equipamentoService.FiltrarEquipamentosParametro(_listaEquipamentosAgrupados, _operacaoProgramada.Codigo);

                    if (!String.IsNullOrWhiteSpace(FiltroEquipamento))
                    {
                        return _equipamentoService.FiltraEquipamentosAgrupados(listaEquipamentos, FiltroEquipamento);
                    }
                    else
                    {
                        return listaEquipamentos;
                    }
                }
                else
                {
                    return new List<AgrupamentoEquipamento>();
                }
            }
            set
            {
                _listaEquipamentosAgrupados = value;
                RaisePropertyChanged(() => ListaEquipamentosAgrupados);

                // A report without equipment gets one selected automatically only when the
                // filtered list has exactly one group holding exactly one item. For example [[A]]
                // selects A, while [[A, B]] or [[A], [B]] leaves the choice open.
                if (Boletim?.CodigoEquipamento == null)
                {
                    if (ListaEquipamentosAgrupados != null && ListaEquipamentosAgrupados.Count > 0)
                    {
                        if (ListaEquipamentosAgrupados.Count == 1 && ListaEquipamentosAgrupados[0].Count == 1)
                        {
                            SelectedEquipamento= ListaEquipamentosAgrupados[0][0];
                        }
                    }
                }
                else
                {
                    if (ListaEquipamentosAgrupados != null && ListaEquipamentosAgrupados.Count > 0)
                    {
                        // Groups are flattened and matched on the report's equipment code.
                        // FirstOrDefault gives null when it is absent, and that null goes through
                        // the equipment setter.
                        SelectedEquipamento = ListaEquipamentosAgrupados.SelectMany(a => a).FirstOrDefault(e => e.CodigoEquipamento == Boletim.CodigoEquipamento);
                    }
                }
            }
        }

        public Equipamento SelectedEquipamento
        {
            get
            {
                return _selectedEquipamento;
            }

            set
            {
                // The family comparison runs only after one equipment has already been set here,
                // which is tracked by auxSetEquip. Changing to another family while the report has
                // stops is not applied here: a ResetListMessage is published and the selection
                // waits for the reply. A null value (the report's equipment missing from a reloaded
                // list) clears the report's equipment, through the same check.
                if (_previousSelectedEquipamento != null && _previousSelectedEquipamento.CodigoFamiliaEquipamento != value?.CodigoFamiliaEquipamento
                    && auxSetEquip)
                {
                    if (ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada.Count > 0)
                    {
                        var resetListMessage = new ResetListMessage(this, true, value);
                        _messenger.Publish(resetListMessage);
                        return;
                    }
                }

                _selectedEquipamento = value;
                Boletim.ObjEquipamento = value;
                Boletim.CodigoEquipamento = value?.CodigoEquipamento;
                // The applied value becomes the reference for the next family comparison, even
                // when it is null.
                _previousSelectedEquipamento = value;

                RaisePropertyChanged(() => SelectedEquipamento);
                // Set only after a change has been applied. The first assignment after
                // construction or after a reply is therefore never checked.
                auxSetEquip = true;
            }
        }

        /// <summary>
        /// Handles every ResetListMessage on the messenger. Only a message with ResetList false is
        /// acted on; any other leaves the selection unchanged.
        /// </summary>
        private void OnResetListMessage(ResetListMessage resetListMessage)
        {
            if (!resetListMessage.ResetList)
            {
                // Clearing the flag makes the equipment setter skip the family check, so the
                // equipment carried by the reply is applied even though its family differs.
                auxSetEquip = false;
                SelectedEquipamento = resetListMessage.Equip;
            }
        }

        public IList<Funcionario> Operadores
        {
            get
            {
                if (String.IsNullOrWhiteSpace(FiltroOperador))
                {
                    return _operadores;
                }

                return _operadores.Where(operador => operador.Nome.ToLower().Contains(FiltroOperador.ToLower())).ToList();
            }

            set
            {
                // The new list is stored first, because the check below reads it through the
                // filtered getter. With a filter active, an operator outside the filter is also
                // dropped.
                _operadores = value;

                if (this.SelectedOperador != null &&
                    !this.Operadores.Contains(this.SelectedOperador))
                    this.SelectedOperador = null;
                RaisePropertyChanged(() => Operadores);
            }
        }

        public Funcionario SelectedOperador
        {
            get
            {
                return _selectedOperador;
            }

            set
            {
                _selectedOperador = value;
                // A null operator clears only the view model's choice. The report keeps whatever
                // operator code it already had.
                if (value != null)
                    Boletim.CodigoFuncionarioOperador = value.Codigo;

                RaisePropertyChanged(() => SelectedOperador);
            }
        }

        public IList<Produto> Produtos
        {
            get
            {
                if (String.IsNullOrWhiteSpace(FiltroProduto))
                {
                    return _produtos;
                }

                // Products match on description, case-insensitively, or on the code's text. For
                // example, the filter "12" matches code 312.
                return _produtos.Where(produto => 
                    produto.Descricao.ToLower().Contains(FiltroProduto.ToLower()) || 
                    produto.Codigo.ToString().Contains(FiltroProduto)).ToList();
            }

            set
            {
                _produtos = value;
                RaisePropertyChanged(() => Produtos);
                // Visibility depends on the list size, so it is raised whenever the list is
                // replaced.
                RaisePropertyChanged(() => IsProdutoVisivel);
            }
        }

        public Produto SelectedProduto
        {
            get
            {
                return _selectedProduto;
            }

            set
            {
                _selectedProduto = value;
                // The report stores only the product code, not the object.
                Boletim.CodigoProduto = value.Codigo;
                RaisePropertyChanged(() => SelectedProduto);
            }
        }

        public IList<OperacaoAnterior> OperacoesAnt
        {
            get
            {
                if (String.IsNullOrWhiteSpace(FiltroOperacaoAnterior))
                {
                    return _operacoesAnt;
                }

                return _operacoesAnt.Where(o => o.Descricao.ToLower().Contains(FiltroOperacaoAnterior.ToLower())).ToList();
            }

            set
            {
                _operacoesAnt = value;
                RaisePropertyChanged(() => OperacoesAnt);
                RaisePropertyChanged(() => IsVisibleOperacaoAnterior);
            }
        }

        public OperacaoAnterior SelectedOperacaoAnt
        {
            get
            {
                return _selectedOperacaoAnt;
            }

            set
            {
                _selectedOperacaoAnt = value;
                Boletim.CodigoOperacaoAnterior = value.Codigo;
                RaisePropertyChanged(() => SelectedOperacaoAnt);
            }
        }

        public IList<FornecedorAnterior> FornecedoresAnt
        {
            get
            {
                if (String.IsNullOrWhiteSpace(FiltroFornecedorAnterior))
                {
                    return _fornecedoresAnt;
                }

                return _fornecedoresAnt.Where(f => f.Descricao.ToLower().Contains(FiltroFornecedorAnterior.ToLower())).ToList();
            }

            set
            {
                _fornecedoresAnt = value;
                RaisePropertyChanged(() => FornecedoresAnt);
                RaisePropertyChanged(() => IsVisibleFornAnterior);
            }
        }

        public FornecedorAnterior SelectedFornecedorAnt
        {
            get
            {
                return _selectedFornecedorAnt;
            }

            set
            {
                _selectedFornecedorAnt = value;
                // A supplier change loads the previous products for this operation and supplier.
                // The product list depends on both values.
                Boletim.CodigoFornecedorAnterior = value.Codigo;
                RaisePropertyChanged(() => SelectedFornecedorAnt);

                ProdutosAnt = _produtoAntService.Listar(_operacaoProgramada.Codigo, value.Codigo);
                RaisePropertyChanged(() => IsVisibleProdutoAnterior);
            }
        }

        public IList<ProdutoAnterior> ProdutosAnt
        {
            get
            {
                // This list alone tests with IsNullOrEmpty, so a whitespace-only filter is matched
                // as text instead of showing everything.
                if (String.IsNullOrEmpty(FiltroProdutoAnterior))
                {
                    return _produtosAnt;
                }

                return _produtosAnt.Where(p => p.Descricao.ToLower().Contains(FiltroProdutoAnterior.ToLower())).ToList();
            }

            set
            {
                _produtosAnt = value;
                RaisePropertyChanged(() => ProdutosAnt);
                RaisePropertyChanged(() => IsVisibleProdutoAnterior);
            }
        }

        public ProdutoAnterior SelectedProdutoAnt
        {
            get
            {
                return _selectedProdutoAnt;
            }

            set
            {
                _selectedProdutoAnt = value;
                Boletim.CodigoProdutoAnterior = value.Codigo;
                RaisePropertyChanged(() => SelectedProdutoAnt);
            }
        }


        public BoletimColheita Boletim
        {
            get
            {
                return _boletim;
            }

            set
            {
                _boletim = value;

                // ViewModelPai may still be null when the report is first assigned, hence the
                // null-conditional call.
                ViewModelPai?.AtualizaSumario();
                RaisePropertyChanged(() => Boletim);
            }
        }

        public Boolean IsMecanizado
        {
            get
            {
                // Mechanized and manual are read from the same flag; a value that is neither Sim
                // nor Nao makes both false.
                return _operacaoProgramada.FlagMecanizado.Equals(SimNaoType.Sim);
            }
        }

        public Boolean IsManual
        {
            get
            {
                return _operacaoProgramada.FlagMecanizado.Equals(SimNaoType.Nao);
            }
        }

        public Boolean IsTipRelogio
        {
            get
            {
                // Reads the selected front directly, so it requires a front to be selected.
                return _selectedFrenteOperacao.TipRegraCalculoDuracao.Equals("R");
            }
        }

        public Boolean IsTipHoraTrabalhada
        {
            get
            {
                return _selectedFrenteOperacao.TipRegraCalculoDuracao.Equals("T");
            }
        }

        public bool IsTipAtividadeArvoreViagem
        {
            get
            {
                return _operacaoProgramada.TipAtividade.Equals("A") || _operacaoProgramada.TipAtividade.Equals("V");
            }
        }

        public bool IsTipAtividadeVolume
        {
            get
            {
                // "I" and "E" are also the codes that enable ExibeCampoProducao, so the production
                // field appears only for part of the volume activities.
                return _operacaoProgramada.TipAtividade.Equals("M") || _operacaoProgramada.TipAtividade.Equals("I") || _operacaoProgramada.TipAtividade.Equals("E");
            }
        }

        public Boolean IsVisibleProdutoAnterior
        {
            get
            {
                // Each previous-data selector and the product selector is shown only with more
                // than one option. A single option is auto-selected by PreenchePagina instead.
                return ProdutosAnt != null && ProdutosAnt.Count > 1;
            }
        }

        public Boolean IsVisibleFornAnterior
        {
            get
            {
                return FornecedoresAnt != null && FornecedoresAnt.Count > 1;
            }
        }

        public Boolean IsVisibleOperacaoAnterior
        {
            get
            {
                return OperacoesAnt != null && OperacoesAnt.Count > 1;
            }
        }

        public Boolean IsProdutoVisivel
        {
            get
            {
                return Produtos != null && Produtos.Count > 1;
            }
        }

        public Boolean ExibeCampoProducao
        {
            get
            {
                // Checks for null first, unlike the other activity-type properties.
                return _operacaoProgramada.TipAtividade != null && (_operacaoProgramada.TipAtividade.Equals("I") || _operacaoProgramada.TipAtividade.Equals("E"));
            }
        }

        public Boolean HasFlagApontaTora
        {
            get
            {
                return _operacaoProgramada.FlagApontaToras != null && _operacaoProgramada.FlagApontaToras.Equals("S");
            }
        }

        #endregion

        #region Comando

        private MvxCommand<Turno> _turnoClickCommand;

        public MvxCommand<Turno> TurnoClickCommand
        {
            get
            {
                // Each command is created on first read and then cached, so the same instance is
                // returned every time. Every handler sets the selection and then closes the
                // selection dialog when an action is set.
                this._turnoClickCommand = this._turnoClickCommand ?? (new MvxCommand<Turno>(this.ExecuteTurnoClickCommand));
                return this._turnoClickCommand;
            }
        }

        private MvxCommand<FrenteOperacao> _frenteOperacaoClickCommand;

        public MvxCommand<FrenteOperacao> FrenteOperacaoClickCommand
        {
            get
            {
                this._frenteOperacaoClickCommand = this._frenteOperacaoClickCommand ?? (new MvxCommand<FrenteOperacao>(this.ExecuteFrenteOperacaoClickCommand));
                return this._frenteOperacaoClickCommand;
            }
        }

        private MvxCommand<Funcionario> _operadorClickCommand;

        public MvxCommand<Funcionario> OperadorClickCommand
        {
            get
            {
                this._operadorClickCommand = this._operadorClickCommand ?? (new MvxCommand<Funcionario>(this.ExecuteOperadorClickCommand));
                return this._operadorClickCommand;
            }
        }

        private MvxCommand<Produto> _produtoClickCommand;

        public MvxCommand<Produto> ProdutoClickCommand
        {
            get
            {
                this._produtoClickCommand = this._produtoClickCommand ?? (new MvxCommand<Produto>(this.ExecuteProdutoClickCommand));
                return this._produtoClickCommand;
            }
        }

        private MvxCommand<ProdutoAnterior> _produtoAnteriorClickCommand;

        public MvxCommand<ProdutoAnterior> ProdutoAnteriorClickCommand
        {
            get
            {
                this._produtoAnteriorClickCommand = this._produtoAnteriorClickCommand ?? (new MvxCommand<ProdutoAnterior>(this.ExecuteProdutoAnteriorClickCommand));
                return this._produtoAnteriorClickCommand;
            }
        }

        private MvxCommand<FornecedorAnterior> _fornecedorAnteriorClickCommand;

        public MvxCommand<FornecedorAnterior> FornecedorAnteriorClickCommand
        {
            get
            {
                this._fornecedorAnteriorClickCommand = this._fornecedorAnteriorClickCommand ?? (new MvxCommand<FornecedorAnterior>(this.ExecuteFornecedorAnteriorClickCommand));
                return this._fornecedorAnteriorClickCommand;
            }
        }

        private MvxCommand<OperacaoAnterior> _operacaoAnteriorClickCommand;

        public MvxCommand<OperacaoAnterior> OperacaoAnteriorClickCommand
        {
            get
            {
                this._operacaoAnteriorClickCommand = this._operacaoAnteriorClickCommand ?? (new MvxCommand<OperacaoAnterior>(this.ExecuteOperacaoAnteriorClickCommand));
                return this._operacaoAnteriorClickCommand;
            }
        }

        private MvxCommand<Equipamento> _equipamentoClickCommand;

        public MvxCommand<Equipamento> EquipamentoClickCommand
        {
            get
            {
                this._equipamentoClickCommand = this._equipamentoClickCommand ?? (new MvxCommand<Equipamento>(this.ExecuteEquipamentoClickCommand));
                return this._equipamentoClickCommand;
            }
        }

        #endregion

        public ApontamentoManualEditViewModel(IMvxMessenger messenger)
        {
            // The programmed operation is read once, from static state, when the view model is
            // built. It must already be set on ApontamentoManualTabViewModel.
            OperacaoProgramada = ApontamentoManualTabViewModel.OperacaoProgramada;
            _produtoAntService = new ProdutoAnteriorService();
            _equipamentoService = new EquipamentoService();
            _funcionarioService = new FuncionarioService();
            _boletimColheitaService = new BoletimColheitaService();
            _frenteOperacaoService = new FrenteOperacaoService();
            _operacaoAnterioService = new OperacaoAnteriorService();
            _produtoService = new ProdutoService();
            _fornecedorAnteriorService = new FornecedorAnteriorService();

            _messenger = messenger;
            // Messages published by this view model reach this handler too.
            _token = _messenger.Subscribe<ResetListMessage>(OnResetListMessage);
        }

        public void SetHorasTrabalhadas()
        {
            // Nothing is computed until the report has both times and a front is selected.
            if (Boletim.DataHoraIniOperacao != null && Boletim.DataHoraFimOperacao != null 
                && SelectedFrenteOperacao != null)
            {
                // Both times go onto the same day so only the time of day is compared. An end
                // before the start means the period crosses midnight: 22:00 to 06:00 moves the end
                // one day ahead and gives 8 hours.
                DateTime inicio = DateTime.Now.Date + Boletim.DataHoraIniOperacao.Value.TimeOfDay;
                DateTime fim = DateTime.Now.Date + Boletim.DataHoraFimOperacao.Value.TimeOfDay;

                if (fim.CompareTo(inicio) < 0)
                {
                    fim = fim.AddDays(1);
                    // The rolled-over end is written back to the report, with its date one day
                    // after the operation date (today's date when there is none), as the start's.
                    Boletim.DataHoraFimOperacao = (Boletim.DataOperacao ?? DateTime.Now).Date.AddDays(1) + Boletim.DataHoraFimOperacao.Value.TimeOfDay;
                }

                decimal qtdHoras = CalculadoraTempo.CalculaQuantidadeDeHorasTotais(inicio, fim);

                ObservableCollection<BoletimParada> boletinsParada = ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada;

                if (IsTipRelogio)
                {
                    // Under the "R" rule, every stop in the shared report's stop list is
                    // subtracted. For example, 8 hours minus stops of 0.5 and 1.25 gives 6.25
                    // hours, shown as "06:15".
                    foreach (BoletimParada boletimParada in boletinsParada)
                    {
                        qtdHoras -= (decimal)boletimParada.QtdDuracao;
                    }
                }

                if (qtdHoras > 0)
                {
                    // The "hh" format shows only the hours part of the span, so a total of 25
                    // hours would read "01:00".
                    TimeSpan total = TimeSpan.FromHours(Convert.ToDouble(qtdHoras));
                    // Assigning the text goes through the QuantidadeDuracao setter, which also
                    // writes the rounded decimal duration into the report.
                    QuantidadeDuracao = total.ToString(@"hh\:mm");
                }
                else
                {
                    // A zero or negative result, for example when stops exceed the period, is
                    // shown as "00:00".
                    QuantidadeDuracao = "00:00";
                }

                RaisePropertyChanged(() => Boletim);
            }
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. The loading indicator is started
        /// here and stopped after the background work, whether it succeeds or fails.
        /// </summary>
        public async void PreenchePagina()
        {
            Carregamento.Inicia(AppResource.mensagemCarregando);
            Action carregaDados = () =>
            {
                // The report must be assigned first, because every setter that follows writes into
                // it.
                Boletim = ApontamentoManualTabViewModel.BoletimApontamento;

                // Adding 0.00M gives the value a scale of two decimal places: 5 becomes 5.00. A
                // null hour-meter value stays null.
                HorimetroInicio = Boletim.NumHorimetroIni + 0.00M;
                HorimetroFim = Boletim.NumHorimetroFim + 0.00M;

                Produtos = _produtoService.Listar(OperacaoProgramada.Codigo);

                if (Boletim.DataOperacao.HasValue)
                {
                    DataOperacao = Boletim.DataOperacao;
                }

                if (Boletim.CodigoProduto != null)
                {
                    // A stored product code uses First, so a code missing from the list throws and
                    // ends the load through the catch below.
                    SelectedProduto = Produtos.Where(produto => produto.Codigo == Boletim.CodigoProduto.Value).First();
                }
                else if (Produtos != null && Produtos.Count == 1)
                {
                    SelectedProduto = Produtos[0];
                }

                FrenteOperacoes = _frenteOperacaoService.Listar(OperacaoProgramada.CodigoFornecedor);
                if (Boletim.CodigoFrenteOperacao != null)
                {
                    // Single throws when the stored front is absent or appears more than once.
                    // Selecting the front also loads operators and equipment when a date is
                    // already set.
                    SelectedFrenteOperacao = FrenteOperacoes.Where(frenteOperacao => frenteOperacao.Codigo == Boletim.CodigoFrenteOperacao).Single();
                }
                else if (FrenteOperacoes != null && FrenteOperacoes.Count > 0)
                {
                    SelectedFrenteOperacao = FrenteOperacoes[0];
                }

                OperacoesAnt = _operacaoAnterioService.ListaPorOperacaoProgramada(_operacaoProgramada.Codigo);
                if (Boletim.CodigoOperacaoAnterior != null)
                {
                    SelectedOperacaoAnt = OperacoesAnt.Where(operacao => operacao.Codigo == Boletim.CodigoOperacaoAnterior).First();
                }
                else if (OperacoesAnt != null && OperacoesAnt.Count == 1)
                {
                    SelectedOperacaoAnt = OperacoesAnt[0];
                }

                FornecedoresAnt = _fornecedorAnteriorService.ListaPorOperacaoProgramada(_operacaoProgramada.Codigo);
                if (Boletim.CodigoFornecedorAnterior != null)
                {
                    SelectedFornecedorAnt = FornecedoresAnt.Where(fornecedor => fornecedor.Codigo == Boletim.CodigoFornecedorAnterior).First();
                }
                else if (FornecedoresAnt != null && FornecedoresAnt.Count == 1)
                {
                    SelectedFornecedorAnt = FornecedoresAnt[0];
                }

                // The previous product list is reloaded for the selected supplier before matching,
                // so that a stored product is found in the right list.
                if (Boletim.CodigoProdutoAnterior != null)
                {
                    ProdutosAnt = _produtoAntService.Listar(OperacaoProgramada.Codigo, SelectedFornecedorAnt.Codigo);
                    SelectedProdutoAnt = ProdutosAnt.Where(produto => produto.Codigo == Boletim.CodigoProdutoAnterior).First();
                }

                RaisePropertyChanged(() => IsVisibleProdutoAnterior);

                TurnoService turnoService = new TurnoService();
                Turnos = turnoService.Listar(OperacaoProgramada.CodigoFornecedor);
                if (Boletim.CodigoTurno != null)
                {
                    // SelectedTurno overwrites the report's start and end with the shift times.
                    // The stored times are saved here and restored afterwards, so an existing
                    // entry keeps its own times.
                    DateTime? horaIni = Boletim.DataHoraIniOperacao;
                    DateTime? horaFim = Boletim.DataHoraFimOperacao;

                    if (Turnos != null && Turnos.Count > 0)
                    {
                        SelectedTurno = Turnos.Where(t => t.Codigo == Boletim.CodigoTurno).First();
                    }

                    Boletim.DataHoraIniOperacao = horaIni;
                    Boletim.DataHoraFimOperacao = horaFim;
                }
                else if (ApontamentoManualTabViewModel.TurnoFixado != null && Turnos != null && Turnos.Count > 0)
                {
                    SelectedTurno = Turnos.Where(p => p.Codigo.Equals(ApontamentoManualTabViewModel.TurnoFixado.Codigo)).First();

                    // The fixed shift is used once and then cleared, so later loads fall back to
                    // the report's shift or the first one.
                    ApontamentoManualTabViewModel.TurnoFixado = null;
                }
                else if (Turnos != null && Turnos.Count > 0)
                {
                    SelectedTurno = Turnos[0];
                }

                if (Boletim.Codigo != null && Boletim.CodigoTurno != null)
                {
                    // For a saved report with a shift, the computed duration is replaced by the
                    // stored one. For example, 2.5 hours shows as "02:30", and a missing or zero
                    // value shows as "00:00".
                    var duracao = _boletimColheitaService.BuscaQuantidadeDuracao((int)Boletim.Codigo);
                    SetHorasTrabalhadas();

                    if (duracao != null && duracao > 0)
                    {
                        QuantidadeDuracao = TimeSpan.FromHours(Convert.ToDouble(duracao)).ToString(@"hh\:mm");
                    }
                    else
                    {
                        QuantidadeDuracao = "00:00";
                    }
                }
                else
                {
                    SetHorasTrabalhadas();
                }

                if (Boletim.CodigoFuncionarioOperador != null)
                {
                    // FirstOrDefault leaves the choice empty when the stored operator is not in
                    // the list for the current front and date. The report keeps its code.
                    SelectedOperador = Operadores.Where(funcionario => funcionario.Codigo == Boletim.CodigoFuncionarioOperador).FirstOrDefault();
                }

                if (!this.DataOperacao.HasValue)
                {
                    // Defaulting the date runs the date setter, which loads operators and, for
                    // mechanized operations, equipment when a front is selected.
                    DataOperacao = DateTime.Now.Date;
                }

                if (IsMecanizado)
                {
                    if (Boletim.Codigo != null && Boletim.CodigoEquipamento != null)
                    {
                        // A saved report's equipment is matched on the front association code, not
                        // the equipment code. First throws when it is absent.
                        SelectedEquipamento = ListaEquipamentosAgrupados.SelectMany(listaEquipamentos => listaEquipamentos, (listaEquipamentos, equipamento) => new { listaEquipamentos, equipamento })
                                                                        .Where(a => a.equipamento.CodigoAssocEquipFrenteOper == Boletim.CodigoAssocEquipamento)
                                                                        .Select(a => a.equipamento).First();
                    }
                    else if (ApontamentoManualTabViewModel.EquipamentoFixado != null)
                    {
                        // The front of the fixed equipment is selected first, because that reloads
                        // the equipment list in which the equipment is then looked up.
                        SelectedFrenteOperacao = FrenteOperacoes.Where(p => p.Codigo.Equals(ApontamentoManualTabViewModel.EquipamentoFixado.CodigoFrenteOperacao)).First();
                        SelectedEquipamento = ListaEquipamentosAgrupados.SelectMany(listaEquipamentos => listaEquipamentos, (listaEquipamentos, equipamento) => new { listaEquipamentos, equipamento })
                                                                        .Where(a => a.equipamento.CodigoAssocEquipFrenteOper == ApontamentoManualTabViewModel.EquipamentoFixado.CodigoAssocEquipFrenteOper)
                                                                        .Select(a => a.equipamento).First();

                        // The fixed equipment is used once and then cleared.
                        ApontamentoManualTabViewModel.EquipamentoFixado = null;
                    }
                }

                if (Boletim.DataHoraIniOperacao != null && IsTipRelogio)
                {
                    // Under the "R" rule the restored times are written back through the time
                    // setters. TimeOfDay.ToString gives text such as "07:30:00", and the setters
                    // place it on the operation date and recompute the duration.
                    HoraInicio = Boletim.DataHoraIniOperacao.Value.TimeOfDay.ToString();
                }

                if (Boletim.DataHoraFimOperacao != null && IsTipRelogio)
                {
                    HoraFim = Boletim.DataHoraFimOperacao.Value.TimeOfDay.ToString();
                }
            };

            // A step that fails, e.g. a stored code missing from its list, shows its message and
            // ends the load.
            try
            {
                await Task.Run(carregaDados);
            }
            catch (Exception ex)
            {
                // The error text is shown in the parent's alert dialog. The steps completed before
                // the failure remain in effect.
                ViewModelPai.DialogAlerta.Abre(AppResource.tituloErro, ex.Message);
            }

            Carregamento.Finaliza();
        }

        private void ExecuteTurnoClickCommand(Turno turno)
        {
            SelectedTurno = turno;
            // The summary is refreshed here, and the other handlers leave that to the setters they
            // call.
            ViewModelPai?.AtualizaSumario();
            FechaDialogSelecaoAction?.Invoke();
        }

        private void ExecuteFrenteOperacaoClickCommand(FrenteOperacao frenteOperacao)
        {
            SelectedFrenteOperacao = frenteOperacao;
            FechaDialogSelecaoAction?.Invoke();
        }

        private void ExecuteOperadorClickCommand(Funcionario funcionario)
        {
            SelectedOperador = funcionario;
            FechaDialogSelecaoAction?.Invoke();
        }

        private void ExecuteProdutoClickCommand(Produto produto)
        {
            SelectedProduto = produto;
            FechaDialogSelecaoAction?.Invoke();
        }

        private void ExecuteProdutoAnteriorClickCommand(ProdutoAnterior produtoAnterior)
        {
            SelectedProdutoAnt = produtoAnterior;
            FechaDialogSelecaoAction?.Invoke();
        }

        private void ExecuteFornecedorAnteriorClickCommand(FornecedorAnterior fornecedorAnterior)
        {
            SelectedFornecedorAnt = fornecedorAnterior;
            FechaDialogSelecaoAction?.Invoke();
        }

        private void ExecuteOperacaoAnteriorClickCommand(OperacaoAnterior operacaoAnterior)
        {
            SelectedOperacaoAnt = operacaoAnterior;
            FechaDialogSelecaoAction?.Invoke();
        }

        private void ExecuteEquipamentoClickCommand(Equipamento equipamento)
        {
            // The selection goes through the equipment setter, so a family change while stops
            // exist publishes a ResetListMessage instead of applying at once. The dialog is closed
            // either way.
            SelectedEquipamento = equipamento;
            FechaDialogSelecaoAction?.Invoke();
        }
    }
}

/*
 * Backs a screen that edits one BoletimColheita after Init rebuilds it from JSON. The programmed
 * operation, equipment and work front are looked up by the report's codes, the four pick lists are
 * loaded for that operation, and earlier choices are restored. Each selection setter writes its
 * item's Codigo straight into Boletim, so Boletim is the shared state that every setter and the
 * save path depend on, and it must be set first. FiltroPesquisa narrows all four lists at once by
 * description. Saving checks that every list offering more than one choice has a selection and
 * that a production quantity is given, then stores the report on a background task and closes.
 */
using System;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using Dratevik.ApontamentoColheita.Core.Resources;
using System.Threading.Tasks;
using Dratevik.MobileFramework.Core.Util;
using System.Linq;
using System.Text;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    /// <summary>
    /// Init must run before bindings are used, since nearly every getter and setter here reads
    /// Boletim or OperacaoProgramada.
    /// </summary>
    public class ApontamentoStartStopEditViewModel : MvxViewModel
    {
        #region Services

        /// <summary>
        /// Each service is created with new in the constructor, one set per view model instance.
        /// </summary>
        BoletimColheitaService _boletimColheitaService;
        OperacaoProgramadaService _operacaoProgramdaService;
        FornecedorAnteriorService _fornecedorAnteriorService;
        ProdutoService _produtoService;
        ProdutoAnteriorService _produtoAnteriorService;
        OperacaoAnteriorService _operacaoAnteriorService;
        FrenteOperacaoService _frenteOperacaoService;
        EquipamentoService _equipamentoService;

        #endregion

        #region Campos

        Equipamento _equipamento;
        string _filtroPesquisa;
        OperacaoProgramada _operacaoProgramada;
        FrenteOperacao _frenteOperacao;
        BoletimColheita _boletim;
        Produto _produtoSelecionado;
        /// <summary>
        /// The list fields hold the unfiltered lists. The public list getters return filtered
        /// copies, while the visibility flags and the save checks read these fields directly.
        /// </summary>
        IList<Produto> _listaProdutos;
        ProdutoAnterior _produtoAnteriorSelecionado;
        IList<ProdutoAnterior> _listaProdutoAnterior;
        FornecedorAnterior _fornecedorAnteriorSelecionado;
        IList<FornecedorAnterior> _listaFornecedorAnterior;
        OperacaoAnterior _operacaoAnteriorSelecionada;
        IList<OperacaoAnterior> _listaOperacoesAnteriores;

        #endregion

        /// <summary>
        /// Set from outside and invoked after each click command stores a choice; it may be null,
        /// since every call uses ?.Invoke.
        /// </summary>
        public Action FechaDialogSelecaoAction { get; set; }

        public Action ExibeToastSucesso { get; set; }

        /// <summary>
        /// Must be set before SalvarCommand runs, because ExecuteSalvarCommand calls Inicia and
        /// Finaliza on it directly.
        /// </summary>
        public ICarregamento Carregamento { get; set; }

        public Equipamento Equipamento
        {
            get { return _equipamento; }
            set
            {
                _equipamento = value;
                RaisePropertyChanged(() => Equipamento);
            }
        }

        /// <summary>
        /// Also raises change notices for the four list properties, because their getters compute
        /// the filtered list from this value on every read.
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
        /// Operação Programada do boletim de colheita.
        /// </summary>
        /// <value>The operacao programada.</value>
        public OperacaoProgramada OperacaoProgramada
        {
            get { return _operacaoProgramada; }
            set
            {
                _operacaoProgramada = value;
                RaisePropertyChanged(() => OperacaoProgramada);
            }
        }

        /// <summary>
        /// Looked up in Init from Boletim.CodigoFrenteOperacao; assigning it does not write
        /// anything back to Boletim.
        /// </summary>
        public FrenteOperacao FrenteOperacao
        {
            get { return _frenteOperacao; }
            set
            {
                _frenteOperacao = value;
                RaisePropertyChanged(() => FrenteOperacao);
            }
        }

        public BoletimColheita Boletim
        {
            get { return _boletim; }
            set { _boletim = value; RaisePropertyChanged(() => Boletim); }
        }

        /// <summary>
        /// Boletim must be set before a non-null value is assigned. A null value clears only the
        /// selection and leaves Boletim.CodigoProduto holding its previous code.
        /// </summary>
        public Produto ProdutoSelecionado
        {
            get { return _produtoSelecionado; }
            set
            {
                _produtoSelecionado = value;
                if (value != null)
                {
                    Boletim.CodigoProduto = value.Codigo;
                }
                RaisePropertyChanged(() => ProdutoSelecionado);
            }
        }

        /// <summary>
        /// Filtering builds a new list with ToList and never changes the stored list, so clearing
        /// the filter brings every item back.
        /// </summary>
        public IList<Produto> ListaProdutos
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FiltroPesquisa))
                {
                    return _listaProdutos;
                }

                // Both the description and the filter text are upper-cased, so "cana" and "CANA"
                // both match "Cana de açúcar".
                return _listaProdutos.Where(produto => produto.Descricao.ToUpper().Contains(FiltroPesquisa.ToUpper())).ToList();
            }
            set
            {

                _listaProdutos = value;
                RaisePropertyChanged(() => ListaProdutos);
                // IsProdutoVisivel depends on this list's count, so it must be re-read whenever
                // the list is replaced.
                RaisePropertyChanged(() => IsProdutoVisivel);
            }
        }

        /// <summary>
        /// Follows the same rule as ProdutoSelecionado: a null value leaves
        /// Boletim.CodigoProdutoAnterior untouched.
        /// </summary>
        public ProdutoAnterior ProdutoAnteriorSelecionado
        {
            get { return _produtoAnteriorSelecionado; }
            set
            {
                _produtoAnteriorSelecionado = value;
                if (value != null)
                {
                    Boletim.CodigoProdutoAnterior = value.Codigo;
                }
                RaisePropertyChanged(() => ProdutoAnteriorSelecionado);
            }
        }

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

        /// <summary>
        /// Inside this setter, the code is written to Boletim and the change is raised before the
        /// dependent previous-product list is reloaded.
        /// </summary>
        public FornecedorAnterior FornecedorAnteriorSelecionado
        {
            get { return _fornecedorAnteriorSelecionado; }
            set
            {
                _fornecedorAnteriorSelecionado = value;
                if (value != null)
                {
                    Boletim.CodigoFornecedorAnterior = value.Codigo;
                }

                RaisePropertyChanged(() => FornecedorAnteriorSelecionado);

                // Selecting a previous supplier reloads the previous-product list for the
                // programmed operation and that supplier, so OperacaoProgramada must already be
                // set. With no supplier the list is left as it is.
                if (value == null)
                {
                    return;
                }
                // This is the only place ListaProdutoAnterior is assigned, so with no supplier
                // chosen that list stays null and its picker stays hidden.
                ListaProdutoAnterior = _produtoAnteriorService.Listar(OperacaoProgramada.Codigo, value.Codigo);
                // A previous product that the new supplier does not offer is no longer a choice.
                if (ProdutoAnteriorSelecionado != null && (_listaProdutoAnterior == null || !_listaProdutoAnterior.Any(produto => produto.Codigo == ProdutoAnteriorSelecionado.Codigo)))
                {
                    ProdutoAnteriorSelecionado = null;
                    // Needed because assigning null on the line above does not touch the code
                    // already stored in Boletim.
                    Boletim.CodigoProdutoAnterior = null;
                }
                // Example: if supplier 7 lists only product 12, then 12 is selected and written to
                // Boletim; with two or more products the user must pick one.
                if (ListaProdutoAnterior != null && ListaProdutoAnterior.Count == 1)
                {
                    ProdutoAnteriorSelecionado = ListaProdutoAnterior[0];
                }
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
        /// Unlike the supplier setter, choosing a previous operation reloads nothing.
        /// </summary>
        public OperacaoAnterior OperacaoAnteriorSelecionada
        {
            get { return _operacaoAnteriorSelecionada; }
            set
            {
                _operacaoAnteriorSelecionada = value;
                if (value != null)
                {
                    Boletim.CodigoOperacaoAnterior = value.Codigo;
                }

                RaisePropertyChanged(() => OperacaoAnteriorSelecionada);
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

        #region Visibilidade de Componentes

        /// <summary>
        /// A picker shows only when there is a real choice. A list with one item gets it picked
        /// automatically when nothing is selected, and a null or empty list stays hidden. Example:
        /// 3 products shows the picker, while 1 or 0 hides it.
        /// </summary>
        public bool IsProdutoVisivel
        {
            get
            {
                return _listaProdutos != null && _listaProdutos.Count > 1;
            }
        }

        public bool IsOperacaoAnteriorVisivel
        {
            get
            {
                return _listaOperacoesAnteriores != null && _listaOperacoesAnteriores.Count > 1;
            }
        }

        public bool IsProdutoAnteriorVisivel
        {
            get
            {
                return _listaProdutoAnterior != null && _listaProdutoAnterior.Count > 1;
            }
        }

        public bool IsFornecedorAnteriorVisivel
        {
            get
            {
                return _listaFornecedorAnterior != null && _listaFornecedorAnterior.Count > 1;
            }
        }


        /// <summary>
        /// False once Boletim.FoiEnviadoParaOServidor is true, so editing is turned off for a
        /// report already sent. It reads Boletim, so Init must have set it.
        /// </summary>
        public bool IsEdicaoHabilidata
        {
            get
            {
                return !Boletim.FoiEnviadoParaOServidor;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on its first read and then cached, so bindings always receive
        /// the same instance.
        /// </summary>
        IMvxCommand _salvarCommand;
        public IMvxCommand SalvarCommand
        {
            get
            {
                if (_salvarCommand == null)
                {
                    _salvarCommand = new MvxCommand(ExecuteSalvarCommand);
                }
                return _salvarCommand;
            }

        }

        MvxCommand<Produto> _produtoClickCommand;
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

        MvxCommand<OperacaoAnterior> _operacaoAnteriorClickCommand;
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

        MvxCommand<FornecedorAnterior> _fornecedorAnteriorClickCommand;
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

        MvxCommand<ProdutoAnterior> _produtoAnteriorClickCommand;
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

        #region Construtor

        public ApontamentoStartStopEditViewModel()
        {
            _boletimColheitaService = new BoletimColheitaService();
            _fornecedorAnteriorService = new FornecedorAnteriorService();
            _frenteOperacaoService = new FrenteOperacaoService();
            _operacaoAnteriorService = new OperacaoAnteriorService();
            _operacaoProgramdaService = new OperacaoProgramadaService();
            _produtoAnteriorService = new ProdutoAnteriorService();
            _produtoService = new ProdutoService();
            _equipamentoService = new EquipamentoService();
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Does nothing when parametros is null or its BoletimJson is blank, which leaves Boletim
        /// and every list unset.
        /// </summary>
        public void Init(Parametros parametros)
        {
            if (parametros != null && !string.IsNullOrWhiteSpace(parametros.BoletimJson))
            {
                Boletim = Mvx.Resolve<IMvxJsonConverter>().DeserializeObject<BoletimColheita>(parametros.BoletimJson);

                // Every lookup below uses OperacaoProgramada.Codigo, so this assignment must come
                // first.
                OperacaoProgramada = _operacaoProgramdaService.BuscaPorCodigo(Boletim.CodigoOperacaoProgramadaCol);


                Equipamento = _equipamentoService.BuscaPorCodigo(Boletim.CodigoAssocEquipamento);
                // Attaches the looked-up Equipamento object to the report itself.
                Boletim.ObjEquipamento = Equipamento;

                // Saved codes are restored first so that the single-option auto-selection below
                // does not overwrite a choice already in the report. The previous choices' tables
                // have no key, so each code is looked up in the lists of the operation (and
                // supplier); a code not found there restores nothing.
                if (Boletim.CodigoProdutoAnterior != null)
                {
                    // With no saved supplier code, GetValueOrDefault passes 0 as the supplier to
                    // Listar.
                    ProdutoAnteriorSelecionado = _produtoAnteriorService.Listar(OperacaoProgramada.Codigo, Boletim.CodigoFornecedorAnterior.GetValueOrDefault()).FirstOrDefault(produto => produto.Codigo == Boletim.CodigoProdutoAnterior);
                }
                // The product is fetched directly by its code, not searched in the operation's
                // product list.
                if (Boletim.CodigoProduto != null)
                {
                    ProdutoSelecionado = _produtoService.BuscaPorCodigo(Boletim.CodigoProduto);
                }
                if (Boletim.CodigoOperacaoAnterior != null)
                {
                    OperacaoAnteriorSelecionada = _operacaoAnteriorService.ListaPorOperacaoProgramada(OperacaoProgramada.Codigo).FirstOrDefault(operacao => operacao.Codigo == Boletim.CodigoOperacaoAnterior);
                }
                // Runs after the previous-product restore. The supplier setter then reloads the
                // previous-product list for that supplier and drops the restored product if that
                // supplier does not list it.
                if (Boletim.CodigoFornecedorAnterior != null)
                {
                    FornecedorAnteriorSelecionado = _fornecedorAnteriorService.ListaPorOperacaoProgramada(OperacaoProgramada.Codigo).FirstOrDefault(fornecedor => fornecedor.Codigo == Boletim.CodigoFornecedorAnterior);

                }
                FrenteOperacao = _frenteOperacaoService.BuscaPorCodigo(Boletim.CodigoFrenteOperacao);

                // Lists are assigned after the restores, and each auto-selection runs only when
                // nothing was restored. Example: with one supplier in the list and no saved
                // supplier code, that supplier is selected, and its setter then loads its previous
                // products.
                ListaFornecedorAnterior = _fornecedorAnteriorService.ListaPorOperacaoProgramada(OperacaoProgramada.Codigo);
                if (FornecedorAnteriorSelecionado == null && ListaFornecedorAnterior != null && ListaFornecedorAnterior.Count == 1)
                {
                    FornecedorAnteriorSelecionado = ListaFornecedorAnterior[0];
                }
                ListaOperacoesAnteriores = _operacaoAnteriorService.ListaPorOperacaoProgramada(OperacaoProgramada.Codigo);
                if (OperacaoAnteriorSelecionada == null && ListaOperacoesAnteriores != null && ListaOperacoesAnteriores.Count == 1)
                {
                    OperacaoAnteriorSelecionada = ListaOperacoesAnteriores[0];
                }
                ListaProdutos = _produtoService.Listar(OperacaoProgramada.Codigo);
                if (ProdutoSelecionado == null && ListaProdutos != null && ListaProdutos.Count == 1)
                {
                    ProdutoSelecionado = ListaProdutos[0];

                }
            }
        }

        #endregion

        #region Execução de Commands

        /// <summary>
        /// Declared async void so it can serve as the command handler. The checks run first and
        /// stop the save with a dialog when anything is missing. The loader is finished, the toast
        /// shown and the view model closed only after the background save completes.
        /// </summary>
        async void ExecuteSalvarCommand()
        {
            if (!CanExecuteSalvarCommand())
            {
                return;
            }
            Carregamento.Inicia(AppResource.mensagemSalvandoApontamento);
            // If Salvar throws, the exception comes out of this await and the steps after it do
            // not run.
            await Task.Run(() =>
            {
                _boletimColheitaService.Salvar(Boletim, OperacaoProgramada);
            });
            Carregamento.Finaliza();
            ExibeToastSucesso?.Invoke();
            Close(this);
        }

        /// <summary>
        /// Runs when the user taps save, before saving; a failing check opens an alert dialog.
        /// </summary>
        bool CanExecuteSalvarCommand()
        {
            // Each failed check appends one line of the form "- message\n", and an empty result
            // means every check passed. Example: no product picked among 3 and a QtdProducao of 0
            // give two lines.
            var listaMensagensValidacao = new StringBuilder();
            // These checks read the unfiltered fields, as the visibility flags do, so a search
            // that narrows a list does not drop the "select" message.
            if (_listaProdutos != null && _listaProdutos.Count > 1 && ProdutoSelecionado == null)
            {
                listaMensagensValidacao.Append("- ");
                listaMensagensValidacao.Append(AppResource.mensagemSelecioneProduto);
                listaMensagensValidacao.Append("\n");
            }
            if (_listaProdutoAnterior != null && _listaProdutoAnterior.Count > 1 && ProdutoAnteriorSelecionado == null)
            {
                listaMensagensValidacao.Append("- ");
                listaMensagensValidacao.Append(AppResource.mensagemSelecioneProdutoAnteriror);
                listaMensagensValidacao.Append("\n");
            }
            if (_listaFornecedorAnterior != null && _listaFornecedorAnterior.Count > 1 && FornecedorAnteriorSelecionado == null)
            {
                listaMensagensValidacao.Append("- ");
                listaMensagensValidacao.Append(AppResource.mensagemSelecioneFornecedorAnterior);
                listaMensagensValidacao.Append("\n");
            }
            if (_listaOperacoesAnteriores != null && _listaOperacoesAnteriores.Count > 1 && OperacaoAnteriorSelecionada == null)
            {
                listaMensagensValidacao.Append("- ");
                listaMensagensValidacao.Append(AppResource.mensagemSelecioneOperacaoAnterior);
                listaMensagensValidacao.Append("\n");
            }
            // Null, zero and negative quantities all fail. TipAtividade "V" selects
            // mensagemErroQuantidadeViagensInvalido, and any other value selects
            // mensagemErroQuantidadeArvoreInvalido.
            if (Boletim.QtdProducao == null || Boletim.QtdProducao <= 0)
            {
                listaMensagensValidacao.Append("- ");
                if (OperacaoProgramada.TipAtividade.Equals("V"))
                {
                    listaMensagensValidacao.Append(AppResource.mensagemErroQuantidadeViagensInvalido);
                }
                else
                {
                    listaMensagensValidacao.Append(AppResource.mensagemErroQuantidadeArvoreInvalido);
                }
                listaMensagensValidacao.Append("\n");
            }

            string listaMensagensString = listaMensagensValidacao.ToString();

            if (!string.IsNullOrWhiteSpace(listaMensagensString))
            {
                // All messages go out together in one alert titled with the upper-cased
                // tituloAviso, and returning false cancels the save.
                Mvx.Resolve<IDialogAlerta>().Abre(AppResource.tituloAviso.ToUpper(), listaMensagensString);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Each click command stores the tapped item through its property setter, so the item's
        /// code reaches Boletim, and a supplier also reloads the previous-product list. The command
        /// then closes the selection dialog.
        /// </summary>
        void ExecuteProdutoClickCommand(Produto produto)
        {
            ProdutoSelecionado = produto;
            FechaDialogSelecaoAction?.Invoke();
        }

        void ExecuteOperacaoAnteriorClickCommand(OperacaoAnterior operacaoAnterior)
        {
            OperacaoAnteriorSelecionada = operacaoAnterior;
            FechaDialogSelecaoAction?.Invoke();
        }

        void ExecuteFornecedorAnteriorClickCommand(FornecedorAnterior fornecedorAnterior)
        {
            FornecedorAnteriorSelecionado = fornecedorAnterior;
            FechaDialogSelecaoAction?.Invoke();
        }

        void ExecuteProdutoAnteriorClickCommand(ProdutoAnterior produtoAnterior)
        {
            ProdutoAnteriorSelecionado = produtoAnterior;
            FechaDialogSelecaoAction?.Invoke();
        }

        #endregion

        #region Subclasses

        /// <summary>
        /// Navigation parameter that carries the whole report serialized as JSON; Init deserializes
        /// it with the registered IMvxJsonConverter.
        /// </summary>
        public class Parametros
        {
            public string BoletimJson { get; set; }
        }



        #endregion
    }
}

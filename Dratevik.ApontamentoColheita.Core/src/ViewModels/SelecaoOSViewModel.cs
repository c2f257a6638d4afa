/*
 * Drives the service-order selection screen. PreenchePagina loads every order through
 * OrdemServicoService on a worker task, and FiltroPesquisa narrows that list into
 * OrdensServicoFiltradas for display. The download command checks that downloading is allowed and
 * that orders are selected. It then either downloads them from the server or, without
 * connectivity, hands off to a Bluetooth action supplied by the view. Carregamento and the three
 * Action properties are not set by the constructor and must be assigned before these paths run,
 * and all failures surface through DialogErro.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

using Plugin.Connectivity;
using Version.Plugin;

using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Core.Views.Dialogs;

using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.ApontamentoColheita.Core.Resources;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class SelecaoOSViewModel : MvxViewModel, IViewModelPesquisa
    {
        /// <summary>
        /// Loading indicator used by the load and download paths; in the try blocks it is called
        /// directly, so it must be assigned before they run.
        /// </summary>
        public ICarregamento Carregamento { get; set; }
        public IDialogErro DialogErro { get; set; }

        /// <summary>
        /// Called by ReloadCommand instead of PreenchePagina when there is no connectivity.
        /// </summary>
        public Action PreenchePaginaViaBluetoothAction { get; set; }
        /// <summary>
        /// Awaited by the download command when there is no connectivity, before it navigates to
        /// OperacoesProgramadasViewModel.
        /// </summary>
        public Func<Task> BaixaBancoDeDadosViaBluetoothAction { get; set; }

        public OrdemServicoService Service { get; set; }

        /// <summary>
        /// Invoked after a successful online download; the offline path navigates with
        /// ShowViewModel instead.
        /// </summary>
        public Action RedirecionaParaOperacoesProgramadas { get; set; }

        /// <summary>
        /// Each PreenchePagina call builds a fresh source and token, and the token is handed to
        /// Task.Run, which only skips the work if cancellation comes before the task starts.
        /// </summary>
        private CancellationToken _tokenCancelamentoConexao;
        private CancellationTokenSource _tokenSourceCancelamentoConexao;
        private IList<OrdemServico> _todasOrdensServico;
        /// <summary>
        /// Fills the filtered list only while it is null, which is why PreenchePagina nulls both
        /// lists first. An active search text is not re-applied here, so the filtered list is the
        /// full list until FiltroPesquisa is set again. During PreenchePagina this setter runs on
        /// the Task.Run worker.
        /// </summary>
        public IList<OrdemServico> TodasOrdensServico
        {
            get
            {
                return _todasOrdensServico;
            }
            set
            {
                _todasOrdensServico = value;
                if (OrdensServicoFiltradas == null)
                {
                    OrdensServicoFiltradas = _todasOrdensServico;
                }
            }
        }
        private bool _isRefreshing;
        /// <summary>
        /// Set true by ReloadCommand, and cleared either in PreenchePagina's finally block or right
        /// after the Bluetooth fill.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        private string _filtroPesquisa;
        /// <summary>
        /// Blank text restores the full list itself, while any other text builds a new list. For
        /// example, "23" matches code 1234 and any order whose reference date falls on the 23rd.
        /// </summary>
        public string FiltroPesquisa
        {
            get
            {
                return _filtroPesquisa;
            }
            set
            {
                _filtroPesquisa = value;
                if (String.IsNullOrWhiteSpace(_filtroPesquisa))
                {
                    OrdensServicoFiltradas = TodasOrdensServico;
                }
                else
                {
                    // Text fields are matched case-insensitively, while code, supplier and the "dd
                    // MMMM" date text are matched as typed; an order missing one of them matches on
                    // the rest. While the full list is not loaded there is nothing to filter.
                    OrdensServicoFiltradas = TodasOrdensServico?
                        .Where(ordemServico => ordemServico.Descricao?.ToLower().Contains(_filtroPesquisa.ToLower()) == true
                           || ordemServico.Contrato?.ToLower().Contains(_filtroPesquisa.ToLower()) == true
                           || ordemServico.Codigo.ToString().Contains(_filtroPesquisa)
                           || ordemServico.Fornecedor?.Contains(_filtroPesquisa) == true
                           || (ordemServico.DataReferencia.HasValue && ordemServico.DataReferencia.Value.ToString("dd MMMM").Contains(_filtroPesquisa)))
                        .ToList();
                }
                RaisePropertyChanged(() => FiltroPesquisa);
                RaisePropertyChanged(() => OrdensServicoFiltradas);
            }
        }

        private IList<OrdemServico> _ordensServicoFiltradas;
        public IList<OrdemServico> OrdensServicoFiltradas
        {
            get
            {
                return _ordensServicoFiltradas;
            }
            set
            {
                _ordensServicoFiltradas = value;
                RaisePropertyChanged(() => OrdensServicoFiltradas);
            }
        }

        #region Commands

        private MvxCommand _downloadClickCommand;
        /// <summary>
        /// Created once on first access and reused afterwards.
        /// </summary>
        public MvxCommand DownloadClickCommand
        {
            get
            {
                _downloadClickCommand = _downloadClickCommand
                    ?? new MvxCommand(ExecuteDownloadClickCommand);
                return _downloadClickCommand;
            }
        }

        /// <summary>
        /// async void with nothing awaiting it, so every failure must be caught here. A
        /// WebException shows the server-connection message, and any other exception shows its own
        /// message text.
        /// </summary>
        private async void ExecuteDownloadClickCommand()
        {
            try
            {
                // The check shows its own dialog whenever it refuses, so this path stays silent on
                // false.
                if (IsDownloadHabilitado())
                {
                    var ordensServicoSelecionadas = TodasOrdensServico
                                                    .Where(os => os.IsSelecionada)
                                                    .ToList();

                    if (CrossConnectivity.Current.IsConnected)
                    {
                        Carregamento.Inicia(AppResource.tituloAguarde, AppResource.mensagemBaixandoOSs);
                        // BaixaOrdensServico runs on a worker so the loading dialog stays
                        // responsive, and its exceptions resurface at this await.
                        await Task.Run(() => {
                            Service.BaixaOrdensServico(ordensServicoSelecionadas);
                        });
                        Carregamento.Finaliza();
                        RedirecionaParaOperacoesProgramadas.Invoke();
                    }

                    else
                    {
                        await BaixaBancoDeDadosViaBluetoothAction();
                        ShowViewModel<OperacoesProgramadasViewModel>();
                    }
                }
            }
            catch (WebException)
            {
                DialogErro.Abre(AppResource.mensagemFalhaConexaoServidor);
            }
            catch (Exception e)
            {
                DialogErro.Abre(e.Message);
            }
            finally
            {
                // Closes the loading indicator on every outcome; the null check covers an
                // unassigned Carregamento.
                Carregamento?.Finaliza();
            }
        }

        private IMvxCommand _reloadCommand;
        public IMvxCommand ReloadCommand
        {
            get
            {
                _reloadCommand = _reloadCommand
                                ?? new MvxCommand(() =>
                                {
                                    // PreenchePagina is async void and is not awaited; it drops
                                    // the refresh flag itself once the list has loaded.
                                    IsRefreshing = true;

                                    if (CrossConnectivity.Current.IsConnected)
                                    {
                                        PreenchePagina();
                                    }
                                    else
                                    {
                                        // The Bluetooth fill is a plain Action, so the flag is
                                        // cleared as soon as it returns.
                                        PreenchePaginaViaBluetoothAction();
                                        IsRefreshing = false;
                                    }
                                });
                return _reloadCommand;
            }
        }

        #endregion

        /// <summary>
        /// Only the service and the dialog are set here, the dialog resolved from the MvvmCross IoC
        /// container.
        /// </summary>
        public SelecaoOSViewModel()
        {
            Service = new OrdemServicoService();
            DialogErro = Mvx.Resolve<IDialogErro>();
        }

        /// <summary>
        /// async void and not awaited by ReloadCommand. Errors are told apart by matching text in
        /// the exception message, and the finally block always clears the loading indicator and the
        /// refresh flag.
        /// </summary>
        public async void PreenchePagina()
        {
            try
            {
                InicializaTokenCancelamento();

                // Both lists are nulled first so that the TodasOrdensServico setter refills the
                // filtered list; otherwise a reload would keep showing the previous filtered list.
                TodasOrdensServico = null;
                OrdensServicoFiltradas = null;
                Carregamento.Inicia(AppResource.mensagemCarregando, false);
                await Task.Run(() => { TodasOrdensServico = Service.Listar(); }, _tokenCancelamentoConexao);

            }
            catch (WebException)
            {
                DialogErro.Abre(AppResource.mensagemFalhaConexaoServidor);
            }
            catch (Exception e)
            {
                // Server alert keys in the message mean the device has no device group or is not
                // released, and both map to the same not-registered message.
                if (e.Message.Contains("#sys.alert.dispositivo.sem.grupo.dispositivo") || e.Message.Contains("sys.alert.dispositivo.nao.liberado"))
                {
                    DialogErro.Abre(AppResource.mensagemErroDispositivoNaoEstaCadastrado);
                }
                else if (e.Message.Contains("Internal Server Error") || e.Message.Contains("500"))
                {
                    StringBuilder mensagem = new StringBuilder();
                    mensagem.Append("- ");
                    mensagem.Append(AppResource.mensagemServidorIndisponivel);

                    if (e.Message.Contains("500"))
                    {
                        mensagem.Append("\n\n");
                        mensagem.Append("- ");
                        mensagem.Append(AppResource.tituloCodigoErro);
                        mensagem.Append(": 500.");
                    }

                    DialogErro.Abre(AppResource.tituloAviso, mensagem.ToString());
                }
                else
                {
                    DialogErro.Abre(e.Message);
                }
            }
            finally
            {
                Carregamento?.Finaliza();
                IsRefreshing = false;
            }
        }


        /// <summary>
        /// Replaces the source and token on every call, so each load gets a token of its own.
        /// </summary>
        private void InicializaTokenCancelamento()
        {
            _tokenSourceCancelamentoConexao = new CancellationTokenSource();
            _tokenCancelamentoConexao = _tokenSourceCancelamentoConexao.Token;
        }

        /// <summary>
        /// Returns true only when the service allows downloading and at least one loaded order is
        /// selected, and every false result shows a dialog first. The service check comes first, so
        /// the pending-upload message wins over the selection message. A null or empty order list
        /// falls through to the final select-one message.
        /// </summary>
        private bool IsDownloadHabilitado()
        {
            if (!Service.IsDownloadHabilitado())
            {
                DialogErro.Abre(AppResource.mensagemFacaUploadBoletins);
                return false;
            }
            else if (TodasOrdensServico != null && TodasOrdensServico.Count > 0)
            {
                var ordensServicoSelecionadas = TodasOrdensServico
                                                .Where(o => o.IsSelecionada)
                                                .ToList();

                if (ordensServicoSelecionadas == null || ordensServicoSelecionadas.Count == 0)
                {
                    DialogErro.Abre(AppResource.mensagemSelecioneUmaOS);
                    return false;
                }
                else
                {
                    return true;
                }
            }

            DialogErro.Abre(AppResource.mensagemSelecioneUmaOS);
            return false;
        }

        /// <summary>
        /// Loads synchronously on the calling thread, unlike PreenchePagina, and through the setter
        /// it leaves a non-null filtered list unchanged.
        /// </summary>
        private void AtualizaOrdensServico()
        {
            TodasOrdensServico = Service.Listar();
        }
    }
}

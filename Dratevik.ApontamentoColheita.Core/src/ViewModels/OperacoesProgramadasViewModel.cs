/*
 * Backs a screen that lists scheduled operations grouped by a chosen criterion, with optional
 * talhão, equipment, shift and free-text filters layered on top. PreenchePagina groups the
 * operations through OperacaoProgramadaService, sorts them by Agrupador and stores the result as
 * the unfiltered list. The OperacoesProgramadasAgrupadas getter then re-applies the active filters
 * on every read, and each filter setter raises change notification so bound views read the list
 * again. Tapping an operation serializes it, together with the selected equipment and shift, to
 * JSON and navigates to manual entry for leaders or to start/stop entry for other users. Picking a
 * grouping closes the chooser dialog and reloads the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class OperacoesProgramadasViewModel : MvxViewModel, IViewModelPesquisa
    {
        #region Privates variables

        private OperacaoProgramadaService _service;
        /// <summary>
        /// Last result of PreenchePagina: the full grouping for the selected criterion, sorted by
        /// Agrupador. It persists between calls, so when the local-operations preference is false,
        /// the previous grouping (or null) is shown again.
        /// </summary>
        private IList<AgrupamentoOperacoesProgramadas> _todasOperacoesAgrupadas;
        private string _filtroPesquisa;
        private bool _isBotaoFixarTurnoVisivel;
        /// <summary>
        /// Unfiltered backing list for OperacoesProgramadasAgrupadas. The filters never write to
        /// it; only the property setter does.
        /// </summary>
        private IList<AgrupamentoOperacoesProgramadas> _operacoesProgramadasAgrupadas;
        /// <summary>
        /// Nullable so that PreenchePagina can detect a missing selection; the constructor starts
        /// it at OrdemServico. The equipment filter reads its Value, so it must hold a value
        /// whenever FiltroEquipamento is set.
        /// </summary>
        private AgrupamentoOperacaoType? _filtroAgrupamentoSelecionado;
        private Talhao _filtroTalhao;
        private Equipamento _filtroEquipamento;
        private Turno _filtroTurno;
        private IMvxCommand _removeFiltroTalhaoCommand;
        private IMvxCommand _removeFiltroEquipamentoCommand;
        private IMvxCommand _removeFiltroTurnoCommand;
        private MvxCommand<OperacaoProgramada> _talhaoClickCommand;
        private MvxCommand<AgrupamentoOperacaoType> _filtroAgrupamentoClickCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Invoked, when assigned, by the grouping click command before the reload starts.
        /// </summary>
        public Action FecharDialogAgrupadoresAction { get; set; }
        /// <summary>
        /// Invoked by PreenchePagina only when the resulting list is null or empty and the grouping
        /// is OrdemServico.
        /// </summary>
        public Action ExibeToastAgrupamento { get; set; }

        public ICarregamento Carregamento { get; set; }

        public string FiltroPesquisa
        {
            get { return _filtroPesquisa; }
            // No change is raised for the search text itself; only the list is re-notified, so its
            // getter re-runs the text filter with the new value.
            set
            {
                _filtroPesquisa = value;
                RaisePropertyChanged(() => OperacoesProgramadasAgrupadas);
            }
        }
        public bool IsBotaoFixarTurnoVisivel
        {
            get { return _isBotaoFixarTurnoVisivel; }
            set
            {
                _isBotaoFixarTurnoVisivel = value;
                RaisePropertyChanged(() => IsBotaoFixarTurnoVisivel);
            }
        }
        public IList<AgrupamentoOperacoesProgramadas> OperacoesProgramadasAgrupadas
        {
            // Filters are applied each time the property is read: talhão first, then equipment,
            // then free text, then shift. The stored list is never changed by them, so clearing a filter
            // restores the fuller list on the next read.
            get
            {
                var listaOperacoesAgrupadas = _operacoesProgramadasAgrupadas;

                if (FiltroTalhao != null)
                {
                    // The talhão step narrows the stored list directly, and its output feeds every
                    // later step.
                    listaOperacoesAgrupadas = _service.FiltraAgrupamentosPorTalhao(listaOperacoesAgrupadas, FiltroTalhao);
                }
                if (FiltroEquipamento != null)
                {
                    // Unlike the other steps, the equipment lookup does not receive the list built
                    // so far. It regroups by the selected criterion, and the result is intersected
                    // below by Agrupador.
                    var listaFiltradaPorEquipamento = _service.FiltraAgrupamentosPorEquipamento(
                                                                FiltroAgrupamentoSelecionado.Value,
                                                                FiltroEquipamento);
                    // Only equipment-filtered groups whose Agrupador also appears in the list so
                    // far (the talhão result, when that filter is active) are kept, so a talhão
                    // step that produced nothing leaves nothing. Only when there was no list to
                    // start from does the equipment result replace it outright.
                    if (listaOperacoesAgrupadas != null)
                    {
                        listaOperacoesAgrupadas =
                            listaFiltradaPorEquipamento.Where(x => listaOperacoesAgrupadas.Any(y => y.Agrupador == x.Agrupador)).ToList();
                    }
                    else
                    {
                        listaOperacoesAgrupadas = listaFiltradaPorEquipamento;
                    }
                }
                if (!string.IsNullOrWhiteSpace(FiltroPesquisa))
                {
                    var listaFiltradaPorPesquisa = _service.FiltraAgrupamentosPorPesquisaUsuario(
                        listaOperacoesAgrupadas,
                        FiltroPesquisa
                    );

                    // Groups are kept only when their Agrupador is in the list passed to the
                    // service, and an empty or null input list lets the search result through
                    // unchanged.
                    if (listaOperacoesAgrupadas?.Count > 0)
                    {
                        listaOperacoesAgrupadas =
                            listaFiltradaPorPesquisa.Where(x => listaOperacoesAgrupadas.Any(y => y.Agrupador == x.Agrupador)).ToList();
                    }
                    else
                    {
                        listaOperacoesAgrupadas = listaFiltradaPorPesquisa;
                    }
                }
                // The shift filter runs last on whatever survived. For example, if talhão keeps
                // groups A and B and equipment yields B and C, only B remains; the text search
                // keeps B only if it matches, and the shift filter receives that result.
                if (FiltroTurno != null)
                {
                    listaOperacoesAgrupadas = _service.FiltraAgrupamentosPorTurno(listaOperacoesAgrupadas, FiltroTurno);
                }

                return listaOperacoesAgrupadas;
            }
            set
            {
                // Null may be stored. With no filters active, the getter then returns null, and
                // the talhão and shift filters receive null as their input.
                _operacoesProgramadasAgrupadas = value;
                RaisePropertyChanged(() => OperacoesProgramadasAgrupadas);
            }
        }
        public IEnumerable<AgrupamentoOperacaoType> FiltrosAgrupamento
        {
            get
            {
                // Starts with every value of the enum, in declared order.
                var filtros = new List<AgrupamentoOperacaoType>(
                    Enum.GetValues(typeof(AgrupamentoOperacaoType)).Cast<AgrupamentoOperacaoType>());

                // Grouping by Responsavel is offered only when the session user is a leader.
                if (!SessaoUsuario<Usuario>.Usuario.IsLider)
                {
                    filtros.Remove(AgrupamentoOperacaoType.Responsavel);
                }

                return filtros;
            }
        }
        public AgrupamentoOperacaoType? FiltroAgrupamentoSelecionado
        {
            get
            {
                return _filtroAgrupamentoSelecionado;
            }
            set
            {
                _filtroAgrupamentoSelecionado = value;
                RaisePropertyChanged(() => FiltroAgrupamentoSelecionado);
            }
        }
        public Talhao FiltroTalhao
        {
            get
            {
                return _filtroTalhao;
            }
            set
            {
                _filtroTalhao = value;
                RaisePropertyChanged(() => FiltroTalhao);
                RaisePropertyChanged(() => IsFiltroTalhaoVisivel);
                RaisePropertyChanged(() => IsRegiaoFiltroVisivel);
                // Changing any of the three filters re-notifies the list and the visibility flags
                // that depend on it.
                RaisePropertyChanged(() => OperacoesProgramadasAgrupadas);
            }
        }
        public Equipamento FiltroEquipamento
        {
            get
            {
                return _filtroEquipamento;
            }
            set
            {
                _filtroEquipamento = value;
                RaisePropertyChanged(() => FiltroEquipamento);
                RaisePropertyChanged(() => IsFiltroEquipamentoVisivel);
                RaisePropertyChanged(() => IsRegiaoFiltroVisivel);
                RaisePropertyChanged(() => OperacoesProgramadasAgrupadas);
            }
        }
        public Turno FiltroTurno
        {
            get
            {
                return _filtroTurno;
            }
            set
            {
                _filtroTurno = value;
                RaisePropertyChanged(() => FiltroTurno);
                RaisePropertyChanged(() => IsFiltroTurnoVisivel);
                RaisePropertyChanged(() => IsRegiaoFiltroVisivel);
                RaisePropertyChanged(() => OperacoesProgramadasAgrupadas);
            }
        }
        public bool IsFiltroTalhaoVisivel => FiltroTalhao != null;
        public bool IsFiltroEquipamentoVisivel => FiltroEquipamento != null;
        public bool IsFiltroTurnoVisivel => FiltroTurno != null;
        public bool IsRegiaoFiltroVisivel => IsFiltroEquipamentoVisivel || IsFiltroTalhaoVisivel || IsFiltroTurnoVisivel;

        #endregion

        #region Commands

        public IMvxCommand RemoveFiltroTalhaoCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance; the other command properties follow the same pattern.
                if (_removeFiltroTalhaoCommand == null)
                {
                    _removeFiltroTalhaoCommand = new MvxCommand(ExecuteRemoveFiltroTalhaoCommand);
                }
                return _removeFiltroTalhaoCommand;
            }
        }
        public IMvxCommand RemoveFiltroEquipamentoCommand
        {
            get
            {
                if (_removeFiltroEquipamentoCommand == null)
                {
                    _removeFiltroEquipamentoCommand = new MvxCommand(ExecuteRemoveFiltroEquipamentoCommand);
                }
                return _removeFiltroEquipamentoCommand;
            }
        }
        public IMvxCommand RemoveFiltroTurnoCommand
        {
            get
            {
                if (_removeFiltroTurnoCommand == null)
                {
                    _removeFiltroTurnoCommand = new MvxCommand(ExecuteRemoveFiltroTurnoCommand);
                }
                return _removeFiltroTurnoCommand;
            }
        }
        public MvxCommand<OperacaoProgramada> TalhaoClickCommand
        {
            get
            {
                if (_talhaoClickCommand == null)
                {
                    _talhaoClickCommand = new MvxCommand<OperacaoProgramada>(ExecuteTalhaoClickCommand);
                }
                return _talhaoClickCommand;
            }
        }
        public MvxCommand<AgrupamentoOperacaoType> FiltroAgrupamentoClickCommand
        {
            get
            {
                if (_filtroAgrupamentoClickCommand == null)
                {
                    _filtroAgrupamentoClickCommand = new MvxCommand<AgrupamentoOperacaoType>(ExecuteFiltroAgrupamentoClickCommand);
                }
                return _filtroAgrupamentoClickCommand;
            }
        }

        #endregion

        #region Constructors

        public OperacoesProgramadasViewModel()
        {
            // The default grouping is set before the service exists. This is harmless because the
            // setter only raises notification and never touches the service.
            FiltroAgrupamentoSelecionado = AgrupamentoOperacaoType.OrdemServico;
            _service = new OperacaoProgramadaService();
        }

        #endregion

        #region Methods

        public async Task PreenchePagina()
        {
            // Restores the default when the selection has been cleared, since Agrupa below takes
            // its Value.
            if (FiltroAgrupamentoSelecionado == null)
            {
                FiltroAgrupamentoSelecionado = AgrupamentoOperacaoType.OrdemServico;
            }

            var controlePreferencias = Mvx.Resolve<IControlePreferencias>();
            // Grouping runs only when the preference flag says local operations exist. Otherwise
            // nothing is regrouped, and the previous _todasOperacoesAgrupadas is reused as is.
            if (controlePreferencias.GetInformacaoBooleana(ConstantesColheita.ExisteOperacoesLocaisKey))
            {
                // Grouping and sorting run on a thread-pool thread; the list is published to the
                // property only after the await completes.
                await Task.Run(() =>
                {
                    _todasOperacoesAgrupadas = _service.Agrupa(FiltroAgrupamentoSelecionado.Value);
                    if (_todasOperacoesAgrupadas != null)
                    {
                        _todasOperacoesAgrupadas = _todasOperacoesAgrupadas.OrderBy(a => a.Agrupador).ToList();
                    }
                });
            }

            // Goes through the setter, which replaces the unfiltered list and notifies. The check
            // below reads the filtered getter, so active filters count: a filter that empties the
            // list also triggers the toast.
            OperacoesProgramadasAgrupadas = _todasOperacoesAgrupadas;
            if (OperacoesProgramadasAgrupadas == null || OperacoesProgramadasAgrupadas.Count == 0)
            {
                if (FiltroAgrupamentoSelecionado == AgrupamentoOperacaoType.OrdemServico)
                {
                    ExibeToastAgrupamento?.Invoke();
                }
            }
        }

        /// <summary>
        /// Leaders go to manual entry unless the operation is marked as concluded. Other users must
        /// first pick an equipment and a shift; each missing one stops the command with its own
        /// alert, and equipment is checked first.
        /// </summary>
        private void ExecuteTalhaoClickCommand(OperacaoProgramada operacaoProgramada)
        {
            IMvxJsonConverter jsonConverter = Mvx.Resolve<IMvxJsonConverter>();

            string operacaoProgramadaJson = jsonConverter.SerializeObject(operacaoProgramada);
            var usuario = SessaoUsuario<Usuario>.Usuario;

            var dialogAlerta = Mvx.Resolve<IDialogAlerta>();
            if (usuario.IsLider)
            {
                // Only blank text or N, after trimming, counts as not concluded. For example, " N
                // " opens manual entry, while any other text such as "X" shows the concluded
                // alert.
                if (string.IsNullOrWhiteSpace(operacaoProgramada.FlagCtoOperacao) ||
                    (!string.IsNullOrWhiteSpace(operacaoProgramada.FlagCtoOperacao) && operacaoProgramada.FlagCtoOperacao.Trim().Equals("N")))
                {
                    // Leaders are not required to pick equipment or shift, so the current filter
                    // values are serialized whatever they hold, null included.
                    var parametros = new ApontamentoManualTabViewModel.Parametros
                    {
                        OperacaoProgramadaJson = operacaoProgramadaJson,
                        EquipamentoJson = jsonConverter.SerializeObject(FiltroEquipamento),
                        TurnoJson = jsonConverter.SerializeObject(FiltroTurno)
                    };

                    ShowViewModel<ApontamentoManualTabViewModel>(parametros);
                }
                else
                {
                    dialogAlerta.Abre(AppResource.tituloAviso.ToUpper(), AppResource.mensagemOperacaoConcluida);
                }
            }
            else
            {
                if (FiltroEquipamento == null)
                {
                    dialogAlerta.Abre(AppResource.tituloAviso.ToUpper(),
                        AppResource.mensagemSelecioneUmEquipamento);
                    return;
                }
                if (FiltroTurno == null)
                {
                    dialogAlerta.Abre(AppResource.tituloAviso.ToUpper(),
                        AppResource.mensagemSelecioneUmTurno);
                    return;
                }

                // Both filters are known to be set here because the checks above return early
                // otherwise.
                var parametros = new ApontamentoStartStopViewModel.ParametrosNavegacao()
                {
                    OperacaoProgramadaJson = operacaoProgramadaJson,
                    EquipamentoJson = jsonConverter.SerializeObject(FiltroEquipamento),
                    TurnoJson = jsonConverter.SerializeObject(FiltroTurno)
                };

                ShowViewModel<ApontamentoStartStopViewModel>(parametros);
            }
        }
        /// <summary>
        /// The selection is stored before the reload so PreenchePagina groups by the new criterion.
        /// The dialog close callback runs first, before the await.
        /// </summary>
        private async void ExecuteFiltroAgrupamentoClickCommand(AgrupamentoOperacaoType filtro)
        {
            FiltroAgrupamentoSelecionado = filtro;
            FecharDialogAgrupadoresAction?.Invoke();

            await PreenchePagina();
        }
        private void ExecuteRemoveFiltroTalhaoCommand()
        {
            // Setting the filter to null runs its setter, which re-notifies the list and makes
            // IsRegiaoFiltroVisivel false when no other filter remains; the two removals below
            // work the same way.
            FiltroTalhao = null;
        }
        private void ExecuteRemoveFiltroEquipamentoCommand()
        {
            FiltroEquipamento = null;
        }
        private void ExecuteRemoveFiltroTurnoCommand()
        {
            FiltroTurno = null;
        }

        #endregion
    }
}

/*
 * Holds the form state for recording one manual harvest entry (boletim) against a programmed
 * operation, and saves, deletes or resends it. Init fills shared static state either from JSON for
 * a new entry or by loading a saved entry with its stops and inputs from services. Saving
 * validates the shared BoletimApontamento, derives its duration from the time mode of the edit
 * view model in TabApontamentoViewModel, stamps the entry type and passes it to
 * BoletimColheitaService on a background task. AtualizaSumario recomputes the stop and production
 * totals shown in the summary. Carregamento and TabApontamentoViewModel are never assigned in this
 * class, so they must be set before the commands or the summary run.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Plugin.Connectivity;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ApontamentoManualTabViewModel : MvxViewModel
    {
        /// <summary>
        /// Both services are created once in the constructor and used by the save, delete, resend,
        /// summary and edit-loading paths.
        /// </summary>
        BoletimColheitaService _boletimColheitaService;
        OperacaoProgramadaService _operacaoProgramadaService;


        /// <summary>
        /// These four fields are static, so every instance of this class shares them; the
        /// constructor replaces only BoletimApontamento, while the other three keep whatever the
        /// last Init wrote.
        /// </summary>
        public static Equipamento EquipamentoFixado;
        public static Turno TurnoFixado;
        public static BoletimColheita BoletimApontamento;
        public static OperacaoProgramada OperacaoProgramada;
        /// <summary>
        /// Holds the instance copy of the programmed operation that Init assigns through Operacao.
        /// </summary>
        private OperacaoProgramada _operacao;
        private decimal? _tempoTotalParada;
        private decimal? _tempoTotalProducao;

        /// <summary>
        /// Invoked only after a save that leaves the entry with a Codigo, just before the view
        /// model closes; when unset, the save closes silently.
        /// </summary>
        public Action ExibeMensagemSucessoAction { get; set; }

        public bool IsEdicao { get; set; }
        public ICarregamento Carregamento { get; set; }
        public IDialogAlerta DialogAlerta { get; set; }
        public ApontamentoManualEditViewModel TabApontamentoViewModel { get; set; }
        public IDialogSucessoAndroid DialogOk { get; set; }

        public bool IsTempoParadaVisivel
        {
            get
            {
                // Reads Operacao, which is assigned only inside the parameter branch of Init.
                return Operacao.FlagMecanizado.Equals(SimNaoType.Sim);
            }
        }
        public OperacaoProgramada Operacao
        {
            get { return _operacao; }
            set
            {
                _operacao = value;
                // Raises change notification so views bound to the operation refresh.
                RaisePropertyChanged(() => Operacao);
            }
        }

        /// <summary>
        /// Set by AtualizaSumario; null means the entry currently has no stops.
        /// </summary>
        public decimal? TempoTotalParada
        {
            get { return _tempoTotalParada; }
            set
            {
                _tempoTotalParada = value;
                RaisePropertyChanged(() => TempoTotalParada);
            }
        }

        /// <summary>
        /// Set by CalculaTempoTotalProducao according to the active time mode.
        /// </summary>
        public decimal? TempoTotalProducao
        {
            get { return _tempoTotalProducao; }
            set
            {
                _tempoTotalProducao = value;
                RaisePropertyChanged(() => TempoTotalProducao);
            }
        }

        private IMvxCommand _salvarCommand;
        public IMvxCommand SalvarCommand
        {
            get
            {
                // Validation runs when the save is tapped, at the start of the save handler below,
                // so it only goes on for a record that passed IsApontamentoValido.
                _salvarCommand = _salvarCommand ?? new MvxCommand(ExecuteSalvarCommand);
                return _salvarCommand;
            }
        }

        /// <summary>
        /// Every new instance starts from a blank entry with an empty stop list, replacing any
        /// entry left in the static field by an earlier instance; the dialogs come from the
        /// MvvmCross IoC container.
        /// </summary>
        public ApontamentoManualTabViewModel()
        {
            _boletimColheitaService = new BoletimColheitaService();
            _operacaoProgramadaService = new OperacaoProgramadaService();
            ApontamentoManualTabViewModel.BoletimApontamento = new BoletimColheita();
            ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada = new ObservableCollection<BoletimParada>();
            this.DialogAlerta = Mvx.Resolve<IDialogAlerta>();
            this.DialogOk = Mvx.Resolve<IDialogSucessoAndroid>();
        }

        /// <summary>
        /// Called with the navigation parameters; a null parameter skips all loading, and IsEdicao
        /// is then derived from the blank entry built by the constructor.
        /// </summary>
        public void Init(Parametros objParametro)
        {
            if (objParametro != null)
            {
                IMvxJsonConverter serialize = Mvx.Resolve<IMvxJsonConverter>();

                // An empty or whitespace BoletimColheitaJson selects the new-entry path, which
                // reads the other three JSON strings; otherwise only the entry JSON is read.
                if (string.IsNullOrWhiteSpace(objParametro.BoletimColheitaJson))
                {
                    ApontamentoManualTabViewModel.OperacaoProgramada = serialize.DeserializeObject<OperacaoProgramada>(objParametro.OperacaoProgramadaJson);
                    // Attaches the operation to the blank entry, so the static OperacaoProgramada
                    // and BoletimApontamento.OperacaoProgramada are the same object on this path.
                    ApontamentoManualTabViewModel.BoletimApontamento.OperacaoProgramada = ApontamentoManualTabViewModel.OperacaoProgramada;
                    ApontamentoManualTabViewModel.EquipamentoFixado = serialize.DeserializeObject<Equipamento>(objParametro.EquipamentoJson);
                    ApontamentoManualTabViewModel.TurnoFixado = serialize.DeserializeObject<Turno>(objParametro.TurnoJson);
                }
                else
                {
                    // The deserialized entry replaces the blank one; its operation is then
                    // reloaded by code from the service, and the static OperacaoProgramada is
                    // pointed at that same object.
                    ApontamentoManualTabViewModel.BoletimApontamento = serialize.DeserializeObject<BoletimColheita>(objParametro.BoletimColheitaJson);
                    ApontamentoManualTabViewModel.BoletimApontamento.OperacaoProgramada = _operacaoProgramadaService.BuscaPorCodigo(ApontamentoManualTabViewModel.BoletimApontamento.CodigoOperacaoProgramadaCol);
                    ApontamentoManualTabViewModel.OperacaoProgramada = ApontamentoManualTabViewModel.BoletimApontamento.OperacaoProgramada;
                    var boletimParadaService = new BoletimParadaService();
                    // Uses Codigo.Value, so the saved entry is expected to carry its code; the
                    // stops are fetched from storage by it.
                    var lista = boletimParadaService.ListaPorCodigoBoletimColheita(ApontamentoManualTabViewModel.BoletimApontamento.Codigo.Value);
                    // When no stops are found, the stop list from the deserialized entry is left
                    // as it came.
                    if (lista != null && lista.Count > 0)
                    {
                        var boletimInsumoService = new BoletimInsumoService();
                        var paradaService = new ParadaService();
                        foreach (var boletimParada in lista)
                        {
                            // Each stop gets its stop definition and, only when some exist, its
                            // input records, so a stop without inputs keeps its original input
                            // list.
                            var parada = paradaService.BuscaPorCodigo(boletimParada.CodigoAssocParada);
                            boletimParada.ObjParada = parada;
                            var boletinsInsumo = boletimInsumoService.ListaBoletinsPorBoletimParada(boletimParada.Codigo.Value);
                            if (boletinsInsumo != null && boletinsInsumo.Count > 0)
                            {
                                boletimParada.ListaBoletinsInsumo = new ObservableCollection<BoletimInsumo>(boletinsInsumo);
                            }
                        }
                        // Swaps in the enriched stops as a new observable collection for the bound
                        // views.
                        ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada = new ObservableCollection<BoletimParada>(lista);
                    }
                    // An entry already sent to the server only triggers a warning; loading still
                    // completes and Operacao is still set below.
                    if (ApontamentoManualTabViewModel.BoletimApontamento.FoiEnviadoParaOServidor)
                    {
                        DialogAlerta.Abre(AppResource.tituloAtencao.ToUpper(), AppResource.mensagemEdicaoDesabilitadaDevidoUpload);
                    }
                }

                // Runs on both paths, exposing the shared operation through the bindable property.
                Operacao = ApontamentoManualTabViewModel.OperacaoProgramada;
            }
            // A new entry has no Codigo yet, so IsEdicao is false for it and true once the loaded
            // entry carries a code.
            this.IsEdicao = ApontamentoManualTabViewModel.BoletimApontamento.Codigo.HasValue;
        }
       

        /// <summary>
        /// Navigation payload of JSON strings; BoletimColheitaJson decides between the new-entry
        /// and edit paths in Init.
        /// </summary>
        public class Parametros
        {
            public String OperacaoProgramadaJson { get; set; }
            public String EquipamentoJson { get; set; }
            public String TurnoJson { get; set; }
            public String BoletimColheitaJson { get; set; }
        }


        /// <summary>
        /// Async void command handler: after validation it shows the loading indicator, computes
        /// duration and type on a worker thread, saves, and closes only when the entry received a
        /// Codigo; any exception from parsing or the service stops the loading indicator and shows
        /// its message.
        /// </summary>
        private async void ExecuteSalvarCommand()
        {
            if (!IsApontamentoValido())
                return;
            Carregamento.Inicia(AppResource.mensagemSalvandoApontamento);
            try
            {
                await Task.Run(() =>
                {
                    if (TabApontamentoViewModel.IsTipRelogio)
                    {
                        // Validation has already checked both strings with
                        // Validacao.IsHorarioValido and required DataOperacao, which this parse
                        // and the .Value below rely on; for example "07:30" and "16:00" become
                        // 07:30 and 16:00 added to the operation date.
                        TimeSpan horaInicio = TimeSpan.Parse(TabApontamentoViewModel.HoraInicio);
                        TimeSpan horaFim = TimeSpan.Parse(TabApontamentoViewModel.HoraFim);
                        BoletimApontamento.DataHoraIniOperacao = BoletimApontamento.DataOperacao.Value.Add(horaInicio);
                        BoletimApontamento.DataHoraFimOperacao = BoletimApontamento.DataOperacao.Value.Add(horaFim);
                        BoletimApontamento.QtdDuracao = CalculadoraTempo.CalculaQuantidadeDeHorasTotais(BoletimApontamento.DataHoraIniOperacao.Value, BoletimApontamento.DataHoraFimOperacao.Value);
                    }
                    else if (TabApontamentoViewModel.IsTipHoraTrabalhada)
                    {
                        // For example "01:20" parses to 1.3333 hours and is stored as 1.333 after
                        // rounding to three decimals.
                        TimeSpan tempoDuracao = TimeSpan.Parse(TabApontamentoViewModel.QuantidadeDuracao);
                        BoletimApontamento.QtdDuracao = Math.Round(Convert.ToDecimal(tempoDuracao.TotalHours), 3);
                    }
                    else
                    {
                        // Hour-meter mode: for example 1250.5 − 1242.0 gives 8.5; if either
                        // reading is null, the lifted subtraction yields null.
                        BoletimApontamento.QtdDuracao = BoletimApontamento.NumHorimetroFim - BoletimApontamento.NumHorimetroIni;
                    }
                    // Entry type is "L" when the session user is a leader and "O" otherwise.
                    if (SessaoUsuario<Usuario>.Usuario.IsLider)
                    {
                        BoletimApontamento.TipBoletim = "L";
                    }
                    else
                    {
                        BoletimApontamento.TipBoletim = "O";
                    }
                    // Passes the shared operation separately from the entry; both normally
                    // reference the same object after Init.
                    _boletimColheitaService.SalvaApontamentoManual(BoletimApontamento, ApontamentoManualTabViewModel.OperacaoProgramada);
                });
                // Runs only after the background work finishes without throwing; exceptions go to
                // the catch, which also stops the indicator.
                Carregamento.Finaliza();
                // If the service left Codigo null, the screen stays open with no message.
                if (BoletimApontamento.Codigo != null)
                {
                    if (ExibeMensagemSucessoAction != null)
                    {
                        this.ExibeMensagemSucessoAction();
                    }
                    this.Close(this);
                }
            }
            catch (Exception ex)
            {
                Carregamento.Finaliza();
                this.DialogAlerta.Abre(AppResource.tituloErro, ex.Message);
            }
        }

        /// <summary>
        /// Collects every failing rule into one message instead of stopping at the first, so the
        /// user sees all missing fields at once. Several rules depend on the selected front's
        /// TipRegraCalculoDuracao: "R" requires start and end times, and "H" with a mechanized
        /// operation requires both hour-meter readings.
        /// </summary>
        private bool IsApontamentoValido()
        {
            StringBuilder msg = new StringBuilder();
            if (!BoletimApontamento.DataOperacao.HasValue)
            {
                msg.Append(AppResource.mensagemSelecioneData);
                msg.Append("\n");
            }

            if (!BoletimApontamento.CodigoTurno.HasValue)
            {
                msg.Append(AppResource.mensagemSelecioneTurno + "\n");
            }

            if (!BoletimApontamento.CodigoFrenteOperacao.HasValue)
            {
                msg.Append(AppResource.mensagemSelecioneFrente + "\n");
            }

            // Equipment is required only for mechanized operations.
            if (!BoletimApontamento.CodigoEquipamento.HasValue && OperacaoProgramada.FlagMecanizado.Equals(SimNaoType.Sim))
            {
                msg.Append(AppResource.mensagemSelecioneEquipamento + "\n");
            }

            if (BoletimApontamento.ObjFrenteOperacao.TipRegraCalculoDuracao.Equals("R") && !BoletimApontamento.DataHoraIniOperacao.HasValue)
            {
                msg.Append(AppResource.mensagemPreenchaHoraInicio + "\n");
            }

            if (BoletimApontamento.ObjFrenteOperacao.TipRegraCalculoDuracao.Equals("R") && !BoletimApontamento.DataHoraFimOperacao.HasValue)
            {
                msg.Append(AppResource.mensagemPreenchaHoraFim + "\n");
            }

            if (OperacaoProgramada.FlagMecanizado.Equals(SimNaoType.Sim) && BoletimApontamento.ObjFrenteOperacao.TipRegraCalculoDuracao.Equals("H") && !BoletimApontamento.NumHorimetroIni.HasValue)
            {
                msg.Append(AppResource.mensagemPreenchaHorimetroInicio + "\n");
            }

            if (OperacaoProgramada.FlagMecanizado.Equals(SimNaoType.Sim) && BoletimApontamento.ObjFrenteOperacao.TipRegraCalculoDuracao.Equals("H") && !BoletimApontamento.NumHorimetroFim.HasValue)
            {
                msg.Append(AppResource.mensagemPreenchaHorimetroFim + "\n");
            }

            if (BoletimApontamento.ObjFrenteOperacao.FlagOperadorObrigatorio.Equals("S") && !BoletimApontamento.CodigoFuncionarioOperador.HasValue)
            {
                msg.Append(AppResource.mensagemSelecioneOperador + "\n");
            }

            if (!BoletimApontamento.CodigoProduto.HasValue)
            {
                msg.Append(AppResource.mensagemSelecioneProduto + "\n");
            }

			// Non-mechanized operations require the number of resources instead of equipment.
			if (OperacaoProgramada.FlagMecanizado.Equals(SimNaoType.Nao) && !BoletimApontamento.NroRecursos.HasValue)
            {
                msg.Append(AppResource.mensagemPreenchaNumeroRecursos + "\n");
            }

            // The equipment is valid from its start date through its end date, both inclusive.
            if (BoletimApontamento.ObjEquipamento != null && BoletimApontamento.DataOperacao.HasValue &&
				(BoletimApontamento.DataOperacao.Value.Date.CompareTo(BoletimApontamento.ObjEquipamento.DataInicio.Value) < 0 ||
                                        (BoletimApontamento.ObjEquipamento.DataFim != null &&
				BoletimApontamento.DataOperacao.Value.Date.CompareTo(BoletimApontamento.ObjEquipamento.DataFim.Value) > 0)))
            {
                msg.Append(AppResource.mensagemErroPeriodoEquipamentoInvalido + "\n");
            }

            // Reads the entry's own operation reference, which Init made the same object as the
            // static OperacaoProgramada used by the checks above.
            if (BoletimApontamento.OperacaoProgramada.FlagMecanizado.Equals(SimNaoType.Sim))
            {
                // A comparison with a null reading is false, so this fires only when both readings
                // exist and the end is lower, e.g. 100 then 95.
                if (BoletimApontamento.NumHorimetroFim < BoletimApontamento.NumHorimetroIni)
                {
                    msg.Append(" - ");
                    msg.Append(AppResource.mensagemHorimetroFimMenorQueInicio);
                    msg.Append("\n");
                }
            }

            // A null DataOperacao compares false here; today's date passes and any later date
            // fails.
            if (BoletimApontamento.DataOperacao > DateTime.Now.Date)
            {
                msg.AppendLine("- " + AppResource.mensagemDataOperacaoMaiorAtual);
            }

            // A previous supplier, product or operation must be chosen only when the edit view
            // model offers more than one option; with zero or one option nothing is required.
            if (TabApontamentoViewModel.FornecedoresAnt != null && TabApontamentoViewModel.FornecedoresAnt.Count > 1)
            {
                if (!BoletimApontamento.CodigoFornecedorAnterior.HasValue)
                {
                    msg.Append(" - ");
                    msg.Append(AppResource.mensagemSelecioneFornecedorAnterior);
                    msg.Append("\n");
                }
            }

            if (TabApontamentoViewModel.ProdutosAnt != null && TabApontamentoViewModel.ProdutosAnt.Count > 1)
            {
                if (!BoletimApontamento.CodigoProdutoAnterior.HasValue)
                {
                    msg.Append(" - ");
                    msg.Append(AppResource.mensagemSelecioneProdutoAnteriror);
                    msg.Append("\n");
                }
            }

            if (TabApontamentoViewModel.OperacoesAnt != null && TabApontamentoViewModel.OperacoesAnt.Count > 1)
            {
                if (!BoletimApontamento.CodigoOperacaoAnterior.HasValue)
                {
                    msg.Append(" - ");
                    msg.Append(AppResource.mensagemSelecioneOperacaoAnterior);
                    msg.Append("\n");
                }
            }

            // These checks guard the TimeSpan.Parse calls in the save handler; only the fields of
            // the active time mode are checked.
            if (TabApontamentoViewModel.IsTipRelogio)
            {
                if (!Validacao.IsHorarioValido(TabApontamentoViewModel.HoraInicio))
                {
                    msg.Append(" - ");
                    msg.Append(AppResource.mensagemInformeHoraInicioValido);
                    msg.Append("\n");
                }

                if (!Validacao.IsHorarioValido(TabApontamentoViewModel.HoraFim))
                {
                    msg.Append(" - ");
                    msg.Append(AppResource.mensagemInformeHoraFimValido);
                    msg.Append("\n");
                }
            }
            else if (TabApontamentoViewModel.IsTipHoraTrabalhada && !Validacao.IsHorarioValido(TabApontamentoViewModel.QuantidadeDuracao))
            {
                msg.Append(" - ");
                msg.Append(AppResource.mensagemInformeQuantidadeHorasValido);
                msg.Append("\n");
            }

            // An empty message means valid; an invalid record opens the alert.
            string txtMsg = msg.ToString();
            if (string.IsNullOrWhiteSpace(txtMsg))
            {
                return true;
            }
            else
            {
                DialogAlerta.Abre(AppResource.tituloCamposObrigatorios, txtMsg);
                return false;
            }
        }

        /// <summary>
        /// Stops can be added without equipment for non-mechanized operations; for mechanized ones
        /// an alert is shown and false returned until equipment is chosen.
        /// </summary>
        bool CanAddParada()
        {
            if (BoletimApontamento.CodigoEquipamento == null)
            {
                if (OperacaoProgramada.FlagMecanizado.Equals(SimNaoType.Sim))
                {
                    DialogAlerta.Abre(AppResource.tituloCamposObrigatorios, AppResource.mensagemSelecioneEquipamento);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the shared entry on a worker thread and closes the view model; there is no
        /// confirmation step here.
        /// </summary>
        private async void ExecuteExcluirCommand()
        {
            this.Carregamento.Inicia(AppResource.mensagemExcluindoApontamento);
            await Task.Run(() =>
            {
                this._boletimColheitaService.Remover(ApontamentoManualTabViewModel.BoletimApontamento);
            });
            this.Carregamento.Finaliza();
            this.Close(this);
        }

        private IMvxCommand _excluirCommand;
        public IMvxCommand ExcluirCommand
        {
            get
            {
                _excluirCommand = _excluirCommand ?? new MvxCommand(ExecuteExcluirCommand);
                return _excluirCommand;
            }
        }

        private MvxCommand _clickCommand;
        public MvxCommand ClickCommand
        {
            get
            {
                _clickCommand = _clickCommand ?? new MvxCommand(ExecuteClickCommand);
                return _clickCommand;
            }
        }
        /// <summary>
        /// Opens the stop/input screen directly, without the CanAddParada check used by
        /// ParadaInsumoBtnClick.
        /// </summary>
        private void ExecuteClickCommand()
        {
            ShowViewModel<ParadaInsumoViewModel>();
        }

        /// <summary>
        /// viewPager is dynamic, so SetCurrentItem(1, false) is bound at runtime: it moves to the
        /// second page without smooth scrolling, and the stop/input screen is shown only when
        /// CanAddParada allows it.
        /// </summary>
        public void ParadaInsumoBtnClick(dynamic viewPager)
        {
            if (this.CanAddParada())
            {
                viewPager.SetCurrentItem(1, false);
                this.ShowViewModel<ParadaInsumoViewModel>();
            }
        }

        private IMvxCommand _reenviarBoletimCommand;
        public IMvxCommand ReenviarBoletimCommand
        {
            get
            {
                _reenviarBoletimCommand = _reenviarBoletimCommand ?? new MvxCommand(ExecuteReenviarBoletimCommand);
                return _reenviarBoletimCommand;
            }
        }
        /// <summary>
        /// On a failed resend the alert is shown; the loading indicator stops on both paths.
        /// </summary>
        private async void ExecuteReenviarBoletimCommand()
        {
            this.Carregamento.Inicia(AppResource.mensagemCarregando);
            try
            {
                await Task.Run(() =>
                {
                    // The resend runs off the UI thread, and the success dialog opens only if it
                    // returns without throwing.
                    this._boletimColheitaService.FazReenvioDoBoletim(ApontamentoManualTabViewModel.BoletimApontamento);
                });
                this.DialogOk.Abre("OK", AppResource.mensagemApontamentoEnviado);
            }
            catch (Exception)
            {
                // Any exception is shown as a server connection failure, without the exception's
                // own message.
                this.DialogAlerta.Abre(AppResource.tituloAtencao, AppResource.mensagemFalhaConexaoServidor);
            }
            this.Carregamento.Finaliza();
        }
        
        public void AtualizaSumario()
        {
            // The stop total is recalculated when stops exist and cleared when none are left.
            if (ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada != null && ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada.Count > 0)
            {
                // The stops are copied into a plain List before being passed to the service.
                TempoTotalParada = _boletimColheitaService.CalculaTempoTotalParada(new List<BoletimParada>(ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada));
            }
            else
            {
                TempoTotalParada = null;
            }
            // Production is recomputed only when the edit view model exists and a front is
            // selected; otherwise TempoTotalProducao keeps its last value.
            if (TabApontamentoViewModel != null && TabApontamentoViewModel.SelectedFrenteOperacao != null)
            {
                CalculaTempoTotalProducao();
            }
        }

        /// <summary>
        /// Reads the edit view model's Boletim rather than the static entry. Clock mode needs both
        /// times: with a calculator result of 10 hours and a stop total of 1.5, production is 8.5.
        /// If clock mode is active but either time is missing, the first condition fails and the
        /// hour-meter branch runs.
        /// </summary>
        private void CalculaTempoTotalProducao()
        {
            if (TabApontamentoViewModel.IsTipRelogio && TabApontamentoViewModel.Boletim.DataHoraIniOperacao != null && TabApontamentoViewModel.Boletim.DataHoraFimOperacao != null)
            {
                TempoTotalProducao = CalculadoraTempo.CalculaQuantidadeDeHorasTotais(TabApontamentoViewModel.Boletim.DataHoraIniOperacao.Value, TabApontamentoViewModel.Boletim.DataHoraFimOperacao.Value);
                
                if (TempoTotalParada != null) 
                    TempoTotalProducao = TempoTotalProducao - TempoTotalParada;

            }
            else if (TabApontamentoViewModel.IsTipHoraTrabalhada)
            {
                // Worked-hours mode uses the stored duration as is, without subtracting stops.
                TempoTotalProducao = TabApontamentoViewModel.Boletim.QtdDuracao;
            }
            else
            {
                // Hour-meter mode gives the reading difference, or null when either reading is
                // null.
                TempoTotalProducao = (TabApontamentoViewModel.Boletim.NumHorimetroFim - TabApontamentoViewModel.Boletim.NumHorimetroIni);
            }
        }
    }
}

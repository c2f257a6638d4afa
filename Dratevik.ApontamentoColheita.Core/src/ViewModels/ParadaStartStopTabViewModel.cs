/*
 * Edits a start/stop stop record. Init deserializes the record from navigation JSON, then uses the
 * harvest report it points to to load the scheduled operation, operation front and equipment. Add
 * opens the input editor for the stop chosen in TabParadaViewModel and the operation's unit. Save
 * copies the stop and any inputs from the two tabs onto the record, passes it to
 * BoletimParadaService and closes. Both tab view models must be assigned from outside before the
 * commands run, and editing is enabled only while the record has not been sent to the server.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ParadaStartStopTabViewModel : MvxViewModel
    {
        #region Fields
		//Service Operacao Programada
        private OperacaoProgramadaService _operacaoProgramadaService;
        //Service Frente Operacao
        private FrenteOperacaoService _frenteOperacaoService;
        //Service para equipamento
        private EquipamentoService _equipamentoService;
        //Service de Boletin de colheita
        private BoletimColheitaService _boletimColheitaService;
        //Service para Boletim de Parada
        private BoletimParadaService _boletimParadaService;
        private IMvxCommand _adicionarClickCommand;
        //Commando usado para salvar
        private IMvxCommand _salvarClickCommand;
        #endregion
        #region Constructors

        public ParadaStartStopTabViewModel()
        {
            _operacaoProgramadaService = new OperacaoProgramadaService();
            _boletimColheitaService = new BoletimColheitaService();
            _equipamentoService = new EquipamentoService();
            _frenteOperacaoService = new FrenteOperacaoService();
            _boletimParadaService = new BoletimParadaService();
        }

        #endregion

        #region Properties

        /// <summary>
        /// This is assigned from outside; both the add and save commands dereference it.
        /// </summary>
        public ParadaStartStopEditViewModel TabParadaViewModel { get; set; }

        public ListaInsumosStartStopViewModel TabInsumosViewModel { get; set; }

        public BoletimParada BoletimParada { get; private set; }

        public OperacaoProgramada OperacaoProgramada { get; private set; }

        public FrenteOperacao FrenteOperacao { get; private set; }

        public Equipamento Equipamento { get; private set; }

        /// <summary>
        /// This reads BoletimParada, so it is meaningful only after Init has run.
        /// </summary>
        public bool IsEdicaoHabilitada => !BoletimParada.FoiEnviadoParaOServidor;


       
        #endregion


        #region Parametros de Navegacao

        public class ParametrosNavegacao
        {
            public string BoletimParadaJson { get; set; }
        }
        #endregion

        #region Commandos

        public IMvxCommand AdicionarClickCommand
        {
            get
            {
                if (_adicionarClickCommand == null)
                {
                    _adicionarClickCommand = new MvxCommand(ExecuteAdicionarClickCommand);
                }
                return _adicionarClickCommand;
            }

        }

        public IMvxCommand SalvarClickCommand
        {
            get
            {
                if (_salvarClickCommand == null)
                {
                    _salvarClickCommand = new MvxCommand(ExecuteSalvarClickCommand);
                }
                return _salvarClickCommand;
            }

        }

        #endregion

        #region Commandos

		void ExecuteAdicionarClickCommand()
        {


			// A stop must already be selected on the stop tab, and Init must have loaded
			// OperacaoProgramada, or these lines throw.
			var codigoParada = TabParadaViewModel.ParadaSelecionada.CodigoParada.ToString();
			var codigoUnidade = OperacaoProgramada.CodigoUnidade.ToString();

			var parametros = new BoletimInsumoStartStopEditViewModel.ParametrosInicializacao{ CodigoParada = codigoParada, CodigoUnidade = codigoUnidade};
			ShowViewModel<BoletimInsumoStartStopEditViewModel>(parametros);
        }

        void ExecuteSalvarClickCommand()
        {
            // An empty or missing input list leaves the record's own list, which a record read
            // from the database does not carry, so removing every input on the tab clears them.
            if (TabInsumosViewModel != null && TabInsumosViewModel.BoletinsInsumo != null && TabInsumosViewModel.BoletinsInsumo.Count > 0)
            {
                this.BoletimParada.ListaBoletinsInsumo = this.TabInsumosViewModel.BoletinsInsumo;
            }
            // The selected stop is written even when the tab has none, which would leave ObjParada
            // null.
            this.BoletimParada.ObjParada = this.TabParadaViewModel.ParadaSelecionada;
            _boletimParadaService.SalvaAlteracoesBoletimStartStop(BoletimParada);
            // Close runs only after the service returns; if saving throws, the view stays open.
            Close(this);
        }

        #endregion

        #region Metodos


        public void Init(ParametrosNavegacao parametrosNavergacao)
        {
            // BoletimParadaJson must hold a record. Every lookup below is chained through the
            // harvest report it names.
            BoletimParada = Mvx.Resolve<IMvxJsonConverter>()
                       .DeserializeObject<BoletimParada>(parametrosNavergacao.BoletimParadaJson);
           
            var boletimColheita = _boletimColheitaService.BuscaPorCodigo(BoletimParada.CodigoBoletimColheitaOperacao);
            // The operation, front and equipment are all found through codes on the harvest
            // report, not on the stop record. The report must exist for any of these lines to
            // succeed.
            OperacaoProgramada = _operacaoProgramadaService.BuscaPorCodigo(boletimColheita.CodigoOperacaoProgramadaCol);
            FrenteOperacao = _frenteOperacaoService.BuscaPorCodigo(boletimColheita.CodigoFrenteOperacao);
            Equipamento = _equipamentoService.BuscaPorCodigo(boletimColheita.CodigoAssocEquipamento);
        }
        

        #endregion
    }
}

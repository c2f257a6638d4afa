/*
 * Holds the stop record shared by the stop tab and the input tab of a manual stop edit. Init
 * either deserializes the record and its list position from navigation parameters or starts a new
 * empty record. InsumoBtnClick opens the input editor for the stop chosen on that record.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Dratevik.ApontamentoColheita.Core.Service;
using MvvmCross.Platform.Core;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ParadaInsumoViewModel : MvxViewModel
    {

        #region Fields

        private ParadaService _paradaService;

        #endregion

        #region Construtores


        public ParadaInsumoViewModel()
        {

            _paradaService = new ParadaService();

        }

        #endregion

        #region Propriedades

        public BoletimParada BoletimParada { get; set; }

        /// <summary>
        /// This stays null for a new record, since it is parsed only when record JSON is supplied.
        /// </summary>
        public int? PosicaoBoletimParada { get; set; }

        //Propriedade que esta ligada com o viewModel que tem a lista de insumo
        public BoletimInsumoManualViewModel TabInsumoViewModel { get; set; }

        public BoletimParadaManualEditViewModel TabParadaViewModel { get; set; }

        #endregion


        public class ParametrosIncializacao
        {

            public string PosicaoBoletimParada { get; set; }
            public string BoletimParadaJson { get; set; }
        }


        #region Commandos

        public void Close()
        {
            Close(this);
        }

        public void InsumoBtnClick()
        {
            // ObjParada must already be chosen, or this line throws; the stop code travels to the
            // input editor as a string.
            var parametros = new BoletimInsumoManualEditViewModel.ParametrosInicializacao { CodigoParada = BoletimParada.ObjParada.CodigoParada.ToString() };
            ShowViewModel<BoletimInsumoManualEditViewModel>(parametros);
        }

        #endregion


        #region Propriedades

        public void Init(ParametrosIncializacao parametrosInicializacao)
        {
            if (!string.IsNullOrWhiteSpace(parametrosInicializacao.BoletimParadaJson))
            {
                // Whenever record JSON is present, int.Parse throws if the position is missing or
                // not a number.
                PosicaoBoletimParada = int.Parse(parametrosInicializacao.PosicaoBoletimParada);
                BoletimParada = Mvx.Resolve<IMvxJsonConverter>().DeserializeObject<BoletimParada>(parametrosInicializacao.BoletimParadaJson);
            }
            else
            {
                // With no JSON, an empty record is created, leaving ObjParada unset until a stop
                // is chosen.
                this.BoletimParada = new BoletimParada();
            }

        }

        #endregion
    }

}

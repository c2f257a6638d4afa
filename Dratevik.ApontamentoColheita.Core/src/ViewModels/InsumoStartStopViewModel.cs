/*
 * Lists the BoletimInsumo records of a BoletimParada that arrives as JSON in Init. The records
 * come from BoletimInsumoService and are filtered in memory. The add and item-tap commands both
 * open InsumoStartStopEditViewModel with the parada's JSON, and the tap also sends the item's
 * JSON. Init must run before PreenchePagina, which reads BoletimParada.Codigo. No message
 * subscription exists here, so the list changes only when PreenchePagina runs again.
 */
namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
    using Dratevik.ApontamentoColheita.Core.Service;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using MvvmCross.Platform.Platform;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class InsumoStartStopViewModel : MvxViewModel
    {
        private BoletimInsumoService _service;
        private ObservableCollection<BoletimInsumo> _listaBoletinsInsumo;

        public BoletimParada BoletimParada { get; set; }

        public ObservableCollection<BoletimInsumo> ListaBoletinsInsumo
        {
            get { return _listaBoletinsInsumo; }
            set
            {
                _listaBoletinsInsumo = value;

                RaisePropertyChanged(() => ListaBoletinsInsumo);
            }
        }

        #region Commands
        IMvxCommand _adicionarClickCommand;
        MvxCommand<BoletimInsumo> _boletimInsumoClickCommand;

        public IMvxCommand AdicionarClickCommand
        {
            get
            {
                _adicionarClickCommand = _adicionarClickCommand ?? new MvxCommand(ExecuteAdicionarClickCommand);
                return _adicionarClickCommand;
            }
        }

        public MvxCommand<BoletimInsumo> BoletimInsumoClickCommand
        {
            get
            {
                _boletimInsumoClickCommand = _boletimInsumoClickCommand ?? new MvxCommand<BoletimInsumo>(ExecuteBoletimInsumoClickCommand);
                return _boletimInsumoClickCommand;
            }
        }
        #endregion

        #region Construtores
        public InsumoStartStopViewModel()
        {
            _service = new BoletimInsumoService();
        }

        /// <summary>
        /// A null parametros or a blank BoletimParadaJson leaves BoletimParada as it was, unset
        /// unless its public setter was used.
        /// </summary>
        public void Init(Parametros parametros)
        {
            if (parametros != null)
            {
                if (!string.IsNullOrWhiteSpace(parametros.BoletimParadaJson))
                {
                    IMvxJsonConverter mvxJsonConverter = Mvx.Resolve<IMvxJsonConverter>();
                    this.BoletimParada = mvxJsonConverter.DeserializeObject<BoletimParada>(parametros.BoletimParadaJson);
                }
            }
        }

        public void PreenchePagina()
        {
            // All records are fetched and then filtered. For example, a Codigo of 15 keeps only
            // records whose CodigoBoletimColheita is 15. A new collection replaces the old one,
            // which raises the change for binding.
            ListaBoletinsInsumo = new ObservableCollection<BoletimInsumo>(_service.Listar().Where(b => b.CodigoBoletimColheita == BoletimParada.Codigo));
        }
        #endregion

        #region Métodos Commands
        /// <summary>
        /// Only the parada JSON is sent, so BoletimInsumoJson stays unset, unlike the item tap.
        /// </summary>
        private void ExecuteAdicionarClickCommand()
        {
            var boletimParadaJson = Mvx.Resolve<IMvxJsonConverter>().SerializeObject(this.BoletimParada);

            var parametros = new InsumoStartStopEditViewModel.Parametros
            {
                BoletimParadaJson = boletimParadaJson
            };

            this.ShowViewModel<InsumoStartStopEditViewModel>(parametros);
        }

        /// <summary>
        /// Both objects are sent as serialized copies, so the editor never holds the list's own
        /// instances.
        /// </summary>
        private void ExecuteBoletimInsumoClickCommand(BoletimInsumo boletimInsumo)
        {
            var boletimParadaJson = Mvx.Resolve<IMvxJsonConverter>().SerializeObject(this.BoletimParada);
            var boletimInsumoJson = Mvx.Resolve<IMvxJsonConverter>().SerializeObject(boletimInsumo);

            var parametros = new InsumoStartStopEditViewModel.Parametros
            {
                BoletimParadaJson = boletimParadaJson,
                BoletimInsumoJson = boletimInsumoJson
            };

            ShowViewModel<InsumoStartStopEditViewModel>(parametros);
        }
        #endregion

        #region Parametros
        /// <summary>
        /// Carries the parada as JSON, because Init deserializes it from this string.
        /// </summary>
        public class Parametros
        {
            public string BoletimParadaJson { get; set; }
        }
        #endregion
    }
}

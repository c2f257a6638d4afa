/*
 * Shows the BoletimInsumo list of the parent ViewModelPai's BoletimParada. Tapping an item opens
 * BoletimInsumoManualEditViewModel for it, and the InsumoEditMessage that editor publishes on save
 * is applied back to the list. ViewModelPai must be set before PreencherPagina or any tap. When
 * the parent's list has items, BoletinsInsumo is that same collection, so changes from messages
 * reach the parent. Otherwise a new collection is used that is not assigned back to ViewModelPai.
 */
namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using MvvmCross.Platform.Platform;
    using MvvmCross.Plugins.Messenger;
    using System.Collections.ObjectModel;

    public class BoletimInsumoManualViewModel : MvxViewModel
    {
        #region [ Variaveis ]

        /// <summary>
        /// Kept in a field because the MvvmCross messenger holds subscriptions weakly by default,
        /// and the subscription lasts only as long as its token is referenced.
        /// </summary>
        readonly MvxSubscriptionToken _messageSubscriptionToken;
        ObservableCollection<BoletimInsumo> _boletimInsumo;

        #endregion

        #region [ Propriedades ]

        public ParadaInsumoViewModel ViewModelPai { get; set; }

        public ObservableCollection<BoletimInsumo> BoletinsInsumo
        {
            get
            {
                return _boletimInsumo;
            }
            set
            {
                _boletimInsumo = value;
                RaisePropertyChanged(() => BoletinsInsumo);
            }
        }

        #endregion

        #region [ Construtores ]

        public BoletimInsumoManualViewModel(IMvxMessenger messenger)
        {
            _messageSubscriptionToken = messenger.Subscribe<ParametrosNavegacao.InsumoEditMessage>(OnInsumoEditViewModelClose);
        }

        #endregion

        #region [ Métodos ]

        public void PreencherPagina()
        {
            if (ViewModelPai.BoletimParada.ListaBoletinsInsumo != null && ViewModelPai.BoletimParada.ListaBoletinsInsumo.Count > 0)
            {
                // The parent's collection is shared here, not copied.
                BoletinsInsumo = ViewModelPai.BoletimParada.ListaBoletinsInsumo;
            }
            else
            {
                BoletinsInsumo = new ObservableCollection<BoletimInsumo>();
            }
        }

        private void OnInsumoEditViewModelClose(ParametrosNavegacao.InsumoEditMessage mensagemParametros)
        {
            // A null position means a new record, which is appended. Otherwise the item at that
            // index is replaced. For example, tapping the third item sends "2", and the reply
            // replaces BoletinsInsumo[2].
            if (mensagemParametros.PosicaoBoletimNaLista == null)
            {
                BoletinsInsumo.Add(mensagemParametros.BoletimInsumo);
            }
            else
            {
                BoletinsInsumo[mensagemParametros.PosicaoBoletimNaLista.Value] = mensagemParametros.BoletimInsumo;
            }
        }
        #endregion

        #region Commands
        MvxCommand<BoletimInsumo> _boletimInsumoClickCommand;
        public MvxCommand<BoletimInsumo> BoletimInsumoClickCommand
        {
            get
            {
                _boletimInsumoClickCommand = _boletimInsumoClickCommand ?? new MvxCommand<BoletimInsumo>(ExecuteBoletimInsumoClickCommand);
                return _boletimInsumoClickCommand;
            }
        }

        private void ExecuteBoletimInsumoClickCommand(BoletimInsumo boletimInsumo)
        {
            // The index is taken now and travels through the editor as a string. It comes back in
            // the message so the edited copy lands in the same slot.
            int posicaoBoletimNaLista = BoletinsInsumo.IndexOf(boletimInsumo);
            var parametrosInicializacao = new BoletimInsumoManualEditViewModel.ParametrosInicializacao
            {
                CodigoParada = ViewModelPai.BoletimParada.ObjParada.CodigoParada.ToString(),
                BoletimInsumoJson = Mvx.Resolve<IMvxJsonConverter>().SerializeObject(boletimInsumo),
                PosicaoBoletimNaLista = posicaoBoletimNaLista.ToString()
            };

            ShowViewModel<BoletimInsumoManualEditViewModel>(parametrosInicializacao);
        }
        #endregion
    }
}

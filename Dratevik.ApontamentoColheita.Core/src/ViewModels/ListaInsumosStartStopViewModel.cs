/*
 * Shows the input records of the stoppage record held by the parent tab view model and keeps them
 * in step with the edit screen. PreencherPagina loads them from the service by the parent record's
 * code, so ViewModelPai must be set first. A click, only when the parent allows editing, opens
 * BoletimInsumoStartStopEditViewModel with the record as JSON and its index. An InsumoEditMessage
 * from that screen then adds or replaces the entry.
 */
using System;
using System.Collections.ObjectModel;

using MvvmCross.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels.ParametrosNavegacao;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.Messenger;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ListaInsumosStartStopViewModel : MvxViewModel
    {
		/// <summary>
		/// The token is kept in a field so the messenger subscription stays alive as long as this
		/// view model does.
		/// </summary>
		private readonly MvxSubscriptionToken _messageSubscriptionToken;
        private BoletimInsumoService _boletimInsumoService;
        public ParadaStartStopTabViewModel ViewModelPai { get; set; }

        private ObservableCollection<BoletimInsumo> _boletimInsumo;		
		public ObservableCollection<BoletimInsumo> BoletinsInsumo
        {
            get { return _boletimInsumo; }
            set
            {
                _boletimInsumo = value;
                RaisePropertyChanged(() => BoletinsInsumo);
            }
        }

        private MvxCommand<BoletimInsumo> _boletimInsumoClickCommand;
        public MvxCommand<BoletimInsumo> BoletimInsumoClickCommand
        {
            get
            {
                if (_boletimInsumoClickCommand == null)
                {
                    _boletimInsumoClickCommand = new MvxCommand<BoletimInsumo>(ExecuteBoletimInsumoClickCommand);
                }
                return _boletimInsumoClickCommand;
            }
        }

		public ListaInsumosStartStopViewModel(IMvxMessenger messenger)
        {
			_messageSubscriptionToken = messenger.Subscribe<InsumoEditMessage>(OnInsumoEditViewModelClose);
            _boletimInsumoService = new BoletimInsumoService();
        }


		/// <summary>
		/// With no position the record is appended. With a position it replaces that slot: editing
		/// the third item sends 2, and BoletinsInsumo[2] takes the new record.
		/// </summary>
		private void OnInsumoEditViewModelClose(InsumoEditMessage mensagemParametros)
		{
			if (!mensagemParametros.PosicaoBoletimNaLista.HasValue)
			{
				BoletinsInsumo.Add(mensagemParametros.BoletimInsumo);
			}
			else
			{
				BoletinsInsumo[mensagemParametros.PosicaoBoletimNaLista.Value] = mensagemParametros.BoletimInsumo;
			}
		}
		
		public void PreencherPagina()
        {
            // Codigo.Value throws if the parent record has no code yet.
            BoletinsInsumo = new ObservableCollection<BoletimInsumo>(_boletimInsumoService.ListaBoletinsPorBoletimParada(ViewModelPai.BoletimParada.Codigo.Value));
        }

        private void ExecuteBoletimInsumoClickCommand(BoletimInsumo boletimInsumo)
        {
			// Clicks are ignored while the parent has editing disabled.
			if (ViewModelPai.IsEdicaoHabilitada)
			{
				// The index is the slot that the returning message will replace.
				int posicaoBoletimInsumo = BoletinsInsumo.IndexOf(boletimInsumo);
				var parametros = new BoletimInsumoStartStopEditViewModel.ParametrosInicializacao();
				parametros.CodigoParada = ViewModelPai.BoletimParada.ObjParada.CodigoParada.ToString();
				// The record travels as JSON, so the edit screen works on a copy and the list item
				// changes only when the message arrives.
				parametros.BoletimInsumoJson = Mvx.Resolve<IMvxJsonConverter>().SerializeObject(boletimInsumo);
				parametros.PosicaoBoletimNaLista = posicaoBoletimInsumo.ToString();
				ShowViewModel<BoletimInsumoStartStopEditViewModel>(parametros);
			}
        }
    }
}

/*
 * Shows the stop reports held in the static ListaBoletinsParada of
 * ApontamentoManualTabViewModel.BoletimApontamento. Tapping one opens ParadaInsumoViewModel and
 * passes it the tapped item as JSON plus its index in the list, both as strings.
 */
using MvvmCross.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using System.Collections.ObjectModel;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
	public class BoletimParadaManualViewModel : MvxViewModel
	{
		public ApontamentoManualTabViewModel ViewModelPai { get; set; }

		ObservableCollection<BoletimParada> _boletinsParada;
		public ObservableCollection<BoletimParada> BoletinsParada
		{
			get { return _boletinsParada; }
			set
			{
				_boletinsParada = value;
				// The parent's summary is refreshed only once ViewModelPai is set. The
				// constructor's assignment runs while ViewModelPai is still null, so that first
				// set skips the refresh.
				ViewModelPai?.AtualizaSumario();
				RaisePropertyChanged(() => BoletinsParada);
			}
		}

		public BoletimParadaManualViewModel()
		{
			BoletinsParada = ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada;
		}

		MvxCommand<BoletimParada> _boletimParadaClickCommand;
		public MvxCommand<BoletimParada> BoletimParadaClickCommand
		{
			get
			{
				return _boletimParadaClickCommand ??
				(_boletimParadaClickCommand = new MvxCommand<BoletimParada>(ExecuteBoletimParadaClickCommand));
			}
		}

		void ExecuteBoletimParadaClickCommand(BoletimParada boletimParada)
		{
			var jsonConverter = Mvx.Resolve<IMvxJsonConverter>();
			var json = jsonConverter.SerializeObject(boletimParada);
			// IndexOf returns -1 when the tapped item is not in the list, and that value is passed
			// on as the string "-1".
			var posicaoBoletim = BoletinsParada.IndexOf(boletimParada);

			var parametro = new ParadaInsumoViewModel.ParametrosIncializacao()
			{
				BoletimParadaJson = json,
				PosicaoBoletimParada = posicaoBoletim.ToString()
			};

            ShowViewModel<ParadaInsumoViewModel>(parametro);
        }
	}
}

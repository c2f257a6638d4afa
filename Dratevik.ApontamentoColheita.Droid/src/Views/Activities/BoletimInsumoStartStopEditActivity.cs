using System;
using Android.App;
using Android.Content.PM;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using MvvmCross.Core.ViewModels;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// A supply of a start/stop stop, handed back to the stop's supplies tab when saved.
    /// </summary>
    [Activity(Label = "@string/aba_insumos", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BoletimInsumoStartStopEditActivity : BaseInsumoEditActivity<BoletimInsumoStartStopEditViewModel>
    {
        protected override string FiltroPesquisaMateriais => nameof(BoletimInsumoStartStopEditViewModel.FiltroPesquisaMaterial);

        protected override IMvxCommand SalvarCommand => ViewModel.SalvarCommand;

        protected override void DefineFechamentoDialogMateriais(Action fecha)
        {
            ViewModel.FecharDialogSelecaoMaterial = fecha;
        }
    }
}

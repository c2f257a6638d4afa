/*
 * Records which view model type was last requested through ShowViewModelAndroid, then asks
 * MvvmCross to show it.
 */
using MvvmCross.Core.ViewModels;
using System;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class MenuViewModel : MvxViewModel
    {
        public Type CurrentViewModelType { get; set; }

        public void ShowViewModelAndroid(Type viewModel)
        {
            CurrentViewModelType = viewModel;
            base.ShowViewModel(viewModel);
        }
    }
}

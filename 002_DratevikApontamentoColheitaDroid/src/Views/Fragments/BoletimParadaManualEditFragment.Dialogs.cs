using System;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    public partial class BoletimParadaManualEditFragment
    {
        #region [ Dialogs ]

        /// <summary>
        /// Opens the grouped stoppage list with its search box; the view model closes it once a
        /// stoppage is chosen, and the search is cleared however it closes.
        /// </summary>
        private void EditTextParada_Click(object sender, EventArgs e)
        {
            var dialogView = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_selecao_agrupada, null);

            var lista = dialogView.FindViewById<MvxExpandableListView>(Resource.Id.list_dialog_selecao_agrupada);
            lista.SetAdapter(new ListaParadaAdapter(Activity, BindingContext as IMvxAndroidBindingContext));
            var textBusca = dialogView.FindViewById<Android.Support.V7.Widget.SearchView>(Resource.Id.searchview_dialog_selecao);

            var builder = new Android.App.AlertDialog.Builder(Activity);
            builder.SetView(dialogView);
            var dialog = builder.Show();

            dialog.DismissEvent += (s, args) =>
            {
                ViewModel.FiltroPesquisa = string.Empty;
            };

            ViewModel.FechaDialogSelecaoAction = () =>
            {
                dialog.Dismiss();
            };

            this.CreateBinding(lista).For(l => l.ItemsSource).To<BoletimParadaManualEditViewModel>(vm => vm.ListaParadasAgrupadas).Apply();
            this.CreateBinding(lista).For(l => l.ItemClick).To<BoletimParadaManualEditViewModel>(vm => vm.ParadaClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<BoletimParadaManualEditViewModel>(vm => vm.FiltroPesquisa).Apply();
        }

        #endregion
    }
}

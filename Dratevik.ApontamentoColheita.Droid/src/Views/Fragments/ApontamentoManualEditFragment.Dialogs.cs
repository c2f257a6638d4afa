using System;
using Android.Views;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    public partial class ApontamentoManualEditFragment
    {
        #region [ Dialogs ]

        /// <summary>
        /// Shows the dialog with a simple list and a search box, and gives back its view; the
        /// caller sets the title and binds the list and the search.
        /// </summary>
        private View AbreDialogListaSimplesSelecao(Action limpaFiltro)
        {
            var dialogView = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_selecao, null);

            var lista = dialogView.FindViewById<MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            lista.Adapter = new ListaSimplesSelecaoAdapter(BindingContext as IMvxAndroidBindingContext);

            AbreDialogSelecao(dialogView, limpaFiltro);
            return dialogView;
        }

        /// <summary>
        /// Same as AbreDialogListaSimplesSelecao, with the list grouped.
        /// </summary>
        private View AbreDialogListaAgrupadaSelecao(Action limpaFiltro)
        {
            var dialogView = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_selecao_agrupada, null);

            var lista = dialogView.FindViewById<MvxExpandableListView>(Resource.Id.list_dialog_selecao_agrupada);
            lista.SetAdapter(new ListaAgrupadaSelecaoAdapter(Activity, BindingContext as IMvxAndroidBindingContext));

            AbreDialogSelecao(dialogView, limpaFiltro);
            return dialogView;
        }

        private void AbreDialogSelecao(View dialogView, Action limpaFiltro)
        {
            var builder = new Android.App.AlertDialog.Builder(Activity);
            builder.SetView(dialogView);
            var dialog = builder.Show();

            // The search typed in the dialog is cleared however the dialog closes.
            dialog.DismissEvent += (sender, args) =>
            {
                limpaFiltro();
            };

            // The view model closes the dialog once an item is chosen.
            ViewModel.FechaDialogSelecaoAction = () =>
            {
                dialog.Dismiss();
            };
        }

        #endregion
    }
}

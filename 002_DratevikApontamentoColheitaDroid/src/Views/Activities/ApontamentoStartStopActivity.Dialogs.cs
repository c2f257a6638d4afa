using Android.App;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    public partial class ApontamentoStartStopActivity
    {
        #region [ Dialogs ]

        /// <summary>
        /// Shows the selection list dialog; the caller sets its title and binds the list. The view
        /// model closes it through FechaDialogSelecaoAction when an item is chosen.
        /// </summary>
        private AlertDialog AbreDialogListaSelecao()
        {
            var builder = new AlertDialog.Builder(this);
            var dialogView = LayoutInflater.Inflate(Resource.Layout.dialog_lista_selecao, null);

            var recyclerView = dialogView.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
            recyclerView.Adapter = new ListaSimplesSelecaoAdapter(BindingContext as IMvxAndroidBindingContext);

            builder.SetView(dialogView);
            var dialog = builder.Show();

            ViewModel.FechaDialogSelecaoAction = () =>
            {
                dialog.Dismiss();
            };

            return dialog;
        }

        #endregion
    }
}

using Android.App;
using Dratevik.ApontamentoColheita.Droid.Util;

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
            var dialog = DialogSelecaoBuild.AbreDialogListaSelecao(this);

            ViewModel.FechaDialogSelecaoAction = () =>
            {
                dialog.Dismiss();
            };

            return dialog;
        }

        #endregion
    }
}

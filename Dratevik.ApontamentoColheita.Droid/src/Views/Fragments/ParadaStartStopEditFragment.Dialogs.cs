using System;
using Dratevik.ApontamentoColheita.Droid.Util;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    public partial class ParadaStartStopEditFragment
    {
        #region [ Dialogs ]

        /// <summary>
        /// Opens the grouped stoppage list with its search box; the view model closes it once a
        /// stoppage is chosen, and the search is cleared however it closes.
        /// </summary>
        private void EditTextParada_Click(object sender, EventArgs e)
        {
            var dialog = DialogSelecaoBuild.AbreDialogListaParadas(this, limpaFiltro: () => { ViewModel.FiltroPesquisa = string.Empty; });

            ViewModel.FechaDialogSelecaoAction = () =>
            {
                dialog.Dismiss();
            };
        }

        #endregion
    }
}

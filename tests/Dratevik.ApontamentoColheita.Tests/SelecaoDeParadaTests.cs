/*
 * Runs one end-to-end UI flow through the stop picker: log in, open the first scheduled operation,
 * reach the stop tab, then open the grouped selection dialog. It checks that typing into the
 * dialog's search view narrows the groups through the view model's filter. It then checks that
 * choosing an entry sets the selected stop, closes the dialog and resets the filter. Each step
 * waits on the view state the previous one produces, so the order cannot change.
 */
using System.Linq;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Widget;
using Dratevik.ApontamentoColheita.Droid;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using MvvmCross.Binding.Droid.Views;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>The grouped stop picker of the manual log's stop tab (BoletimParadaManualEditFragment).</summary>
    public class SelecaoDeParadaTests : IClassFixture<CampoFixture>
    {
        /// <summary>
        /// xUnit passes one fixture instance to every test in this class, so its state is shared
        /// across them.
        /// </summary>
        private readonly CampoFixture _campo;

        public SelecaoDeParadaTests(CampoFixture campo)
        {
            _campo = campo;
        }

        [Fact]
        public void PesquisaFiltraOsGruposEAEscolhaFechaODialogoELimpaAPesquisa()
        {
            _campo.IniciaNoLogin();
            CampoFixture.Entra("ana", "1234");
            // Waits for two groups, which sets up the later check that the unfiltered picker also
            // shows two groups.
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any(f => f.ViewModel.OperacoesProgramadasAgrupadas?.Count == 2));
            Aplicativo.Fragmento<OperacoesProgramadasFragment>().View.FindViewById<MvxExpandableListView>(Resource.Id.list).PerformChildClick(0, 0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoManualTabActivity);
            var edicao = Aplicativo.Fragmento<ApontamentoManualEditFragment>();
            // Waits for the equipment to load before pressing the floating button that opens the
            // stop tab.
            CampoFixture.Espera(() => edicao.ViewModel.SelectedEquipamento != null);
            AndroidHost.TopActivity.FindViewById<FloatingActionButton>(Resource.Id.fab).PerformClick();
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<BoletimParadaManualEditFragment>().Any());
            var parada = Aplicativo.Fragmento<BoletimParadaManualEditFragment>();

            parada.View.FindViewById<AppCompatEditText>(Resource.Id.edt_parada_select_pesquisa).PerformClick();
            var dialogo = AndroidHost.TopDialog;
            var lista = dialogo.FindViewById<MvxExpandableListView>(Resource.Id.list_dialog_selecao_agrupada);
            Assert.Equal(2, lista.ItemsSource.Cast<object>().Count());
            // Searching "Manut" should leave one group, whose first child is "Manutenção".
            dialogo.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao).Query = "Manut";
            Assert.Equal("Manut", parada.ViewModel.FiltroPesquisa);
            Assert.Single(lista.ItemsSource.Cast<object>());

            // Picking group 0, child 0 of the filtered list must both select the stop and dismiss
            // the dialog.
            lista.PerformChildClick(0, 0);
            Assert.Equal("Manutenção", parada.ViewModel.SelectedParada.DescricaoParada);
            Assert.DoesNotContain(dialogo, AndroidHost.ShowingDialogs);
            Assert.Equal(string.Empty, parada.ViewModel.FiltroPesquisa);
        }
    }
}

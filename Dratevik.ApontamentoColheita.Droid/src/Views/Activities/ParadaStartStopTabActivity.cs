using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// One stop of a start/stop record: the stop tab, and the supplies tab while the chosen stop
    /// takes supplies (the stop tab calls AddInsumo / RemoverInsumo).
    /// </summary>
    [Activity(Label = "@string/titulo_parada", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ParadaStartStopTabActivity : BaseParadaTabActivity<ParadaStartStopTabViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_parada_start_stop_tab);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            // The FAB is in the layout before the stop tab looks it up.
            FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo).Click += (sender, args) =>
            {
                ViewModel.AdicionarClickCommand.Execute(null);
            };

            PreparaAbas(typeof(ParadaStartStopEditFragment), typeof(ParadaStartStopEditViewModel), typeof(ListaInsumosStartStopFragment), typeof(ListaInsumosStartStopViewModel));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // A stop already sent is only looked at.
            if (ViewModel.IsEdicaoHabilitada)
            {
                MenuInflater.Inflate(Resource.Menu.edicao_menu, menu);
                menu.FindItem(Resource.Id.menu_excluir).SetVisible(false);
                menu.FindItem(Resource.Id.menu_reenviar).SetVisible(false);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_salvar)
            {
                ViewModel.SalvarClickCommand.Execute(null);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// The supplies of the stop under way on the start/stop screen: a tap edits one, the button
    /// adds one and a swipe removes one once confirmed.
    /// </summary>
    [Activity(Label = "@string/aba_insumos", ScreenOrientation = ScreenOrientation.Portrait)]
    public class InsumoStartStopActivity : MvxAppCompatActivity<InsumoStartStopViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_insumo_start_stop);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo).Click += (sender, args) =>
            {
                ViewModel.AdicionarClickCommand.Execute(null);
            };

            var recyclerView = FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_insumos_start_stop_recycler);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            var adapter = new BoletimInsumoAdapter(BindingContext as IMvxAndroidBindingContext);
            recyclerView.Adapter = adapter;
            new ItemTouchHelper(new RemocaoItemTouchHelperCallback(adapter, ViewModel)).AttachToRecyclerView(recyclerView);
        }

        /// <summary>
        /// The edit screen saves straight to the database, so the list is read again on return.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.PreenchePagina();
        }
    }
}

/*
 * Lists the view model's BoletinsInsumo inside the tab host ParadaInsumoActivity and links this
 * tab's view model with the host's. OnCreateView inflates the bound layout, wires the parent and
 * child view models both ways and fills the page. It then sets up the RecyclerView, attaching
 * touch gestures to rows only while the shared BoletimApontamento has not been sent to the server.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Plugins.Visibility;
using Android.Support.V7.Widget.Helper;
using Android.Support.V7.Widget;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [Register("dratevik.apontamentocolheita.droid.views.fragments.BoletimInsumoManualFragment")]
    public class BoletimInsumoManualFragment : MvxFragment<BoletimInsumoManualViewModel>
    {
        /// <summary>
        /// Null when the inflated layout has no view with the recycler id; all list setup below is
        /// then skipped.
        /// </summary>
        public MvxRecyclerView recyclerView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_lista_insumos_start_stop, null);
            // The cast throws InvalidCastException if any other activity hosts this fragment.
            var activity = (ParadaInsumoActivity) this.Activity;
            base.ViewModel.ViewModelPai = activity.ViewModel;
            // Both directions are set: this view model reaches the host through ViewModelPai, and
            // the host keeps this tab in TabInsumoViewModel.
            activity.ViewModel.TabInsumoViewModel = base.ViewModel;
            recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_insumos_start_stop_recycler);

            // Runs before the touch callback below captures ViewModel.BoletinsInsumo, so the
            // callback gets whatever collection this call leaves in place.
            base.ViewModel.PreencherPagina();

            if (recyclerView != null)
            {
                // Tells the RecyclerView that item changes don't alter its own size, so it can
                // skip a full re-layout on each change.
                recyclerView.HasFixedSize = true;
                var layoutManager = new LinearLayoutManager(Activity);
                recyclerView.SetLayoutManager(layoutManager);
                var adapter = new BoletimInsumoAdapter(BindingContext as IMvxAndroidBindingContext);
                recyclerView.Adapter = adapter;

                // BoletimApontamento is read statically from ApontamentoManualTabViewModel. Once
                // FoiEnviadoParaOServidor is true, no ItemTouchHelper is attached and rows take no
                // drag or swipe gestures.
                if(!ApontamentoManualTabViewModel.BoletimApontamento.FoiEnviadoParaOServidor)
                {
                    // The callback receives the adapter and the same collection instance the view
                    // model holds; the activity argument used by the parada list is null here.
                    ItemTouchHelper.Callback callback = new SimpleItemTouchHelperCallback<BoletimInsumo>(recyclerView.GetAdapter(), base.ViewModel.BoletinsInsumo, null);
                    ItemTouchHelper touchHelper = new ItemTouchHelper(callback);
                    touchHelper.AttachToRecyclerView(recyclerView);
                    recyclerView.SetItemAnimator(new DefaultItemAnimator());
                }
            }
            return view;
        }
    }
}

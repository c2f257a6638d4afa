/*
 * Lists the insumo entries of a start/stop tab inside ParadaStartStopTabActivity, set up like the
 * manual insumo list but controlled by the host's edit flag. OnCreateView inflates the bound
 * layout, links this view model and the host's both ways and fills the page. It then configures
 * the RecyclerView and attaches touch gestures only when IsEdicaoHabilitada is true.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Plugins.Visibility;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Android.Support.V7.Widget.Helper;
using Android.Support.V7.Widget;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [Register("dratevik.apontamentocolheita.droid.views.fragments.ListaInsumosStartStopFragment")]
    public class ListaInsumosStartStopFragment : MvxFragment<ListaInsumosStartStopViewModel>
    {
        #region [ATRIBUTOS]

        /// <summary>
        /// Null when the layout lacks the recycler id; all list setup is then skipped.
        /// </summary>
        private MvxRecyclerView _recyclerView;

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_lista_insumos_start_stop, null);
            // Throws InvalidCastException under any other host activity.
            var activity = (ParadaStartStopTabActivity) this.Activity;
            base.ViewModel.ViewModelPai = activity.ViewModel;
            // The host view model keeps this tab in TabInsumosViewModel, while this view model
            // reaches the host through ViewModelPai.
            activity.ViewModel.TabInsumosViewModel = base.ViewModel;
            _recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_insumos_start_stop_recycler);  

            // Runs before the touch callback captures ViewModel.BoletinsInsumo, so the callback
            // gets the collection this call leaves in place.
            base.ViewModel.PreencherPagina();

            if (_recyclerView != null)
            {
                _recyclerView.HasFixedSize = true;
                var layoutManager = new LinearLayoutManager(Activity);
                _recyclerView.SetLayoutManager(layoutManager);
                var adapter = new BoletimInsumoAdapter(BindingContext as IMvxAndroidBindingContext);
                _recyclerView.Adapter = adapter;

                // Read once at view creation. A later change of IsEdicaoHabilitada attaches or
                // removes no helper until the view is created again.
                if(activity.ViewModel.IsEdicaoHabilitada)
                {
                    // Gets the adapter and the view model's collection, with no activity.
                    ItemTouchHelper.Callback callback = new SimpleItemTouchHelperCallback<Core.Modelo.POCO.BoletimInsumo>(_recyclerView.GetAdapter(), base.ViewModel.BoletinsInsumo, null);
                    ItemTouchHelper touchHelper = new ItemTouchHelper(callback);
                    touchHelper.AttachToRecyclerView(_recyclerView);
                    _recyclerView.SetItemAnimator(new DefaultItemAnimator());
                }
            }

            return view;
        }
    }
}

/*
 * Lists the view model's start/stop data for a chosen date under MainActivity, with an
 * options-menu item that opens a date picker. OnCreate sets the title and enables the menu, and
 * OnCreateView binds the layout and adapter. OnResume and a date choice both call PreenchePagina,
 * so the list follows the view model's DataSelecionada.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;


namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [MvxFragment(typeof(MainViewModel), ApontamentoColheita.Droid.Resource.Id.content_frame, addToBackStack: true)]
    [Register("dratevik.apontamentocolheita.droid.views.fragments.ConsultaApontamentoStartStopFragment")]
    public class ConsultaApontamentoStartStopFragment : MvxFragment<ConsultaApontamentoStartStopViewModel>
    {
        public override void OnStart() {
            var mainActivity = (MainActivity) this.Activity;
            // Sets FragmentAtual first so that the menu rebuild InvalidateOptionsMenu triggers
            // already sees this fragment.
            mainActivity.FragmentAtual = this;
            mainActivity.InvalidateOptionsMenu();
            base.OnStart();
        }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            var activity = (MvxCachingFragmentCompatActivity) this.Activity;
            // Done in OnCreate, so it runs once per fragment instance and not on each view
            // re-creation.
            activity.SupportActionBar.Title = this.GetString(Resource.String.consulta_apontamento_start_stop);
            // Without this flag, Android never calls this fragment's OnCreateOptionsMenu and
            // OnOptionsItemSelected.
            base.HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            // Adds this fragment's items to the activity's menu next to the activity's own items.
            inflater.Inflate(ApontamentoColheita.Droid.Resource.Menu.consulta_apontamento_start_stop_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                case Resource.Id.menu_start_stop_consulta_main_filtro_data:
                    var currentDate = DateTime.Now;
                    // The picker always opens on today's date, not on the date chosen last.
                    var datePickerDialog = new Android.App.DatePickerDialog(this.Activity, OnDateSelected, currentDate.Year, currentDate.Month - 1, currentDate.Day); // android returns months from 0 to 11 so we need to pass it the month -1
                    datePickerDialog.Show();
                    // Returning true marks the item as handled so it is not passed on.
                    return true;
                default:
                    // Other items fall through to the base Fragment, which returns false for items
                    // it doesn't handle.
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void OnDateSelected(object sender, Android.App.DatePickerDialog.DateSetEventArgs e) {
            // Stored first so that the PreenchePagina call right after runs with the new date.
            ViewModel.DataSelecionada = e.Date; //DateTime value
            ViewModel.PreenchePagina();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_consulta_apontamento_start_stop, null);
            // A new loading indicator tied to the current activity on each view creation.
            this.ViewModel.Carregamento = new CarregamentoAndroid(this.Activity);
            var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_consulta_apontamento_start_stop_recycler);
            // Uses the fragment's binding context, so the rows bind against this fragment's view
            // model.
            var adapter = new ConsultaStartStopAdapter(BindingContext as IMvxAndroidBindingContext);
            recyclerView.Adapter = adapter;
            return view;
        }

        public override void OnResume() {
            base.OnResume();
            // Refreshes on every resume, so returning to this screen reloads the list for the
            // stored date.
            ViewModel.PreenchePagina();
        }
    }
}

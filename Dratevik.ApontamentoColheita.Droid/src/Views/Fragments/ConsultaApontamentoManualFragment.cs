/*
 * Shows ConsultaApontamentoManualViewModel's data in an expandable list under MainActivity and
 * lets the user pick a grouping filter from a dialog. The fragment creates its own view model in
 * both constructors, registers itself as MainActivity's current fragment on start and refills the
 * page on every resume. Tapping the date field opens a dialog whose list is bound to the view
 * model's filter items and click command. The view model can close that dialog through
 * FechaDialogAgrupamentoAction.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.Core;
using Android.Opengl;
using Android.Views.Animations;
using Dratevik.MobileFramework.Droid.Util;
using Android.Support.V7.Widget;
using Android.Locations;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    /// <summary>
    /// MvvmCross shows this fragment for MainViewModel in content_frame and adds it to the back
    /// stack, so Back returns to the previous fragment.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), ApontamentoColheita.Droid.Resource.Id.content_frame, addToBackStack: true)]
    [Register("dratevik.apontamentocolheita.droid.views.fragments.ConsultaApontamentoManualFragment")]
    public class ConsultaApontamentoManualFragment : MvxFragment<ConsultaApontamentoManualViewModel>
    {
        private View _view;

        public ConsultaApontamentoManualFragment() : base() {
            // Created directly, so ViewModel is set even when the fragment is built without
            // MvvmCross navigation.
            this.ViewModel = new ConsultaApontamentoManualViewModel();

        }

        /// <summary>
        /// Xamarin uses this constructor when it makes a managed wrapper for an existing Java
        /// object; it creates a view model the same way as the default constructor.
        /// </summary>
        public ConsultaApontamentoManualFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {
            this.ViewModel = new ConsultaApontamentoManualViewModel();
        }

        public override void OnStart() {
            var mainActivity = (MainActivity)this.Activity;
            // Set before InvalidateOptionsMenu, which makes Android run the activity's menu
            // callbacks again, so those calls already find this fragment in FragmentAtual.
            mainActivity.FragmentAtual = this;
            mainActivity.InvalidateOptionsMenu();
            base.OnStart();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            _view = this.BindingInflate(Resource.Layout.fragment_consulta_apontamento_manual, null);
            string titulo = this.Tag;
            var activity = (MvxCachingFragmentCompatActivity)this.Activity;
            // Runs on each view creation, so the title is set again when the fragment returns from
            // the back stack.
            activity.SupportActionBar.Title = this.GetString(Resource.String.consulta_apontamento_manual);
            var exView = _view.FindViewById<MvxExpandableListView>(Resource.Id.mvxelv_consulta_manual_layout);
            // The adapter takes the activity itself and the activity's binding context rather than
            // the fragment's.
            var adapter = new ConsultaManualAdapter(activity, activity.BindingContext as IMvxAndroidBindingContext);
            exView.SetAdapter(adapter);
            // Replaced on each view creation so the loading indicator belongs to the current
            // activity.
            this.ViewModel.Carregamento = new CarregamentoAndroid(Activity);
            var edtDataGemba = _view.FindViewById<AppCompatEditText>(Resource.Id.edt_consulta_apontamento_manual_layout_data_gemba);
            // Each click builds and shows a new filter dialog.
            edtDataGemba.Click += (sender, args) =>
            {
                AbreDialogFiltrosAgrupamento();
            }; 

            return _view;
        }

        public override void OnResume() {
            base.OnResume();
            // Runs on every resume, including a return from another screen, so the list reloads
            // each time.
            ViewModel.PreenchePagina();
        }

        private void AbreDialogFiltrosAgrupamento() {
            var activity = (MvxCachingFragmentCompatActivity)this.Activity;
            var builder = new Android.App.AlertDialog.Builder(activity);
            // Inflated with a null parent because the AlertDialog supplies the container.
            var dialogView = activity.LayoutInflater.Inflate(Resource.Layout.dialog_lista_simples_selecao, null);
            Button btnFechar = dialogView.FindViewById<Button>(Resource.Id.tv_dialog_lista_simples_selecao_sair);
            TextView lblTitulo = dialogView.FindViewById<TextView>(Resource.Id.tv_dialog_lista_simples_selecao_titulo);
            var btnClickFiltro = dialogView.FindViewById<Button>(Resource.Id.btn_dialog_lista_simples_selecao_filtrar);
            var recyclerView = dialogView.FindViewById<MvxRecyclerView>(Resource.Id.mvxrc_dialog_lista_simples_selecao);
            ListaSimplesSelecaoAdapter adapter = new ListaSimplesSelecaoAdapter(activity.BindingContext as IMvxAndroidBindingContext);
            recyclerView.Adapter = adapter;
            builder.SetView(dialogView);
            Android.App.AlertDialog dialog = builder.Show();
            // Read through the dialog after Show; it gets the uppercased grupo_colhedor string as
            // its title.
            TextView tv = dialog.FindViewById<TextView>(Resource.Id.tv_dialog_lista_simples_selecao_titulo);
            tv.Text = this.GetText(Resource.String.grupo_colhedor).ToUpper();
            // The bindings are made on the fragment's binding context with this view model as the
            // source. The dialog list shows FiltrosAgrupamento, and tapping an item runs
            // FiltroAgrupamentoClickCommand.
            this.CreateBinding(recyclerView).For("ItemsSource").To((ConsultaApontamentoManualViewModel vm) => vm.FiltrosAgrupamento).Apply();
            this.CreateBinding(recyclerView).For("ItemClick").To((ConsultaApontamentoManualViewModel vm) => vm.FiltroAgrupamentoClickCommand).Apply();
            btnFechar.Click += (s, e) =>
            {
                dialog.Dismiss();
            };
            btnFechar.Visibility = ViewStates.Visible;
            // Overwritten each time a dialog opens, so the view model can dismiss only the most
            // recently opened dialog.
            ViewModel.FechaDialogAgrupamentoAction = () =>
            {
                dialog.Dismiss();
            };
        }
    }
}

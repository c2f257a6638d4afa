/*
 * Sets up a field picker. The toolbar arrow goes back, the expandable list is bound through
 * FiltroTalhaoAdapter, and the grouping button opens a dialog tied to the view model by property
 * names. Finish then sends the chosen field back to the caller.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Field filter of the scheduled operations, started for a result; answers the chosen field in
    /// "CodigoTalhaoKey", "ProjetoKey" and "RegiaoKey", or no data when closed without a choice.
    /// </summary>
    [Activity(Label = "@string/titulo_filtro_talhao", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FiltroTalhaoActivity : MvxAppCompatActivity<FiltroTalhaoViewModel>
    {
        /// <summary>
        /// Being async void, OnCreate returns to Android at the await, so the screen shows and the
        /// list fills while PreenchePagina is still running.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_filtro_talhao);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            var lista = FindViewById<MvxExpandableListView>(Resource.Id.list);
            lista.SetAdapter(new FiltroTalhaoAdapter(this, BindingContext as IMvxAndroidBindingContext));

            FindViewById<Button>(Resource.Id.btn_agrupamento).Click += (sender, args) =>
            {
                AbreDialogFiltrosAgrupamento();
            };

            // Assigned before PreenchePagina is awaited, so the view model has the loading
            // indicator from the start of the load.
            ViewModel.Carregamento = new CarregamentoAndroid(this);
            await ViewModel.PreenchePagina();
        }

        /// <summary>
        /// Lists the groupings; the view model closes the dialog through FecharDialogAgrupadoresAction.
        /// </summary>
        private void AbreDialogFiltrosAgrupamento()
        {
            var dialog = DialogSelecaoBuild.AbreDialogFiltroAgrupamento(this, Resource.Layout.dialog_agrupamento_talhao, Resource.String.filtro_agrupamento_label, "FiltrosAgrupamento", "FiltroAgrupamentoClickCommand");
            // Each time the dialog opens, this action is replaced, so it only ever dismisses the
            // most recent dialog.
            ViewModel.FecharDialogAgrupadoresAction = () =>
            {
                dialog.Dismiss();
            };
        }

        /// <summary>
        /// The view model closes this screen when a field is chosen.
        /// </summary>
        public override void Finish()
        {
            var talhao = ViewModel.TalhaoSelecionado;
            // Back and the toolbar arrow also end here; with no field chosen, no result is set, so
            // the caller gets Canceled with no data.
            if (talhao != null)
            {
                var resultado = new Intent();
                resultado.PutExtra("CodigoTalhaoKey", talhao.Codigo);
                resultado.PutExtra("ProjetoKey", talhao.Projeto);
                resultado.PutExtra("RegiaoKey", talhao.Regiao);
                SetResult(Result.Ok, resultado);
            }

            // The result is set before base.Finish, because Android passes it to the caller when
            // the activity finishes.
            base.Finish();
        }
    }
}

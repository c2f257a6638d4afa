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
    /// Equipment filter of the scheduled operations, by operating front, started for a result;
    /// answers the chosen equipment's association code in "CodigoAssociassaoFrenteOperacao", or
    /// no data when closed without a choice.
    /// </summary>
    [Activity(Label = "@string/titulo_filtro_equipamento", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FiltroEquipamentoActivity : MvxAppCompatActivity<FiltroEquipamentoViewModel>
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_filtro_equipamento);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            var lista = FindViewById<MvxExpandableListView>(Resource.Id.list);
            lista.SetAdapter(new FiltroEquipamentoAdapter(this, BindingContext as IMvxAndroidBindingContext));

            FindViewById<Button>(Resource.Id.btn_agrupamento).Click += (sender, args) =>
            {
                AbreDialogFiltrosFrente();
            };

            ViewModel.Carregamento = new CarregamentoAndroid(this);
            await ViewModel.PreenchePagina();
        }

        /// <summary>
        /// Lists the user's operating fronts; the view model closes the dialog through
        /// FecharDialogAgrupadorAction.
        /// </summary>
        private void AbreDialogFiltrosFrente()
        {
            var dialog = DialogSelecaoBuild.AbreDialogFiltroAgrupamento(this, Resource.Layout.dialog_filtro_frente, Resource.String.frente_operacao_label, "FiltrosFrente", "FiltroFrenteClickCommand");
            ViewModel.FecharDialogAgrupadorAction = () =>
            {
                dialog.Dismiss();
            };
        }

        /// <summary>
        /// The view model closes this screen when an equipment is chosen.
        /// </summary>
        public override void Finish()
        {
            if (ViewModel.EquipamentoSelecionado != null)
            {
                var resultado = new Intent();
                resultado.PutExtra("CodigoAssociassaoFrenteOperacao", ViewModel.EquipamentoSelecionado.CodigoAssocEquipFrenteOper);
                SetResult(Result.Ok, resultado);
            }

            base.Finish();
        }
    }
}

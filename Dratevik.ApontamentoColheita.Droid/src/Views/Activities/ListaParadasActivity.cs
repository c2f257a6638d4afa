using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.ApontamentoColheita.Droid.Views.Dialogs;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Stop reason picker of the start/stop record. Started for a result with the equipment's
    /// family in "codigoFamiliaEquipamento"; answers "CodigoParadaKey" (the stop's association
    /// code) and "CodigoMaterialKey", or no data when closed without a choice.
    /// </summary>
    [Activity(Label = "@string/titulo_lista_paradas", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ListaParadasActivity : MvxAppCompatActivity<ListaParadaViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_lista_paradas);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            var lista = FindViewById<MvxExpandableListView>(Resource.Id.list);
            lista.SetAdapter(new ListaParadaAdapter(this, BindingContext as IMvxAndroidBindingContext));

            ViewModel.PreenchePagina(Intent.GetIntExtra("codigoFamiliaEquipamento", 0));
        }

        /// <summary>
        /// Back leaves without a stop, also after a stop whose material was not chosen.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.ParadaSelecionada = null;
            base.OnBackPressed();
        }

        /// <summary>
        /// The view model closes this screen when a stop is chosen. A stop that has materials asks
        /// for one first; ListaMaterialDialog sets it and finishes again.
        /// </summary>
        public override void Finish()
        {
            var parada = ViewModel.ParadaSelecionada;
            if (parada != null)
            {
                if (ViewModel.MaterialSelecionado == null && new MaterialService().Listar(parada.CodigoParada).Count > 0)
                {
                    new ListaMaterialDialog(this, parada.CodigoParada).Show(SupportFragmentManager, "ListaMaterialDialog");
                    return;
                }

                var resultado = new Intent();
                resultado.PutExtra("CodigoParadaKey", parada.CodigoAssocParadaFamiliaEquip);
                if (ViewModel.MaterialSelecionado != null)
                {
                    resultado.PutExtra("CodigoMaterialKey", ViewModel.MaterialSelecionado.CodigoMaterial);
                }
                SetResult(Result.Ok, resultado);
            }

            base.Finish();
        }
    }
}

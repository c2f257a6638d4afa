using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Shift filter of the scheduled operations, started for a result; answers the chosen shift's
    /// code in "CodigoKey", or no data when closed without a choice.
    /// </summary>
    [Activity(Label = "@string/titulo_filtro_turno", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FiltroTurnoActivity : MvxAppCompatActivity<FiltroTurnoViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_filtro_turno);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            var lista = FindViewById<MvxListView>(Resource.Id.list);
            lista.Adapter = new FiltroTurnoAdapter(this, BindingContext as IMvxAndroidBindingContext);

            ViewModel.Carregamento = new CarregamentoAndroid(this);
            ViewModel.PreenchePagina();
        }

        /// <summary>
        /// The view model closes this screen when a shift is chosen.
        /// </summary>
        public override void Finish()
        {
            if (ViewModel.TurnoSelecionado != null)
            {
                var resultado = new Intent();
                resultado.PutExtra("CodigoKey", ViewModel.TurnoSelecionado.Codigo);
                SetResult(Result.Ok, resultado);
            }

            base.Finish();
        }
    }
}

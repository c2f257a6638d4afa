using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Droid.Support.V7.AppCompat;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Settings screen: the fields are bound to ViewModel.Configuracao; a validated setting leads
    /// to the login screen, leaving nothing behind it.
    /// </summary>
    [Activity(Label = "@string/titulo_configuracoes", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConfiguracoesActivity : MvxAppCompatActivity<ConfiguracoesViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_configuracoes);

            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));

            // ValidarCommand uses the loading indicator without a null check.
            ViewModel.Carregamento = new CarregamentoAndroid(this);
            ViewModel.RedirecionaParaLogin = () =>
            {
                // ClearTask drops whatever was behind (the login or main screen of the old
                // setting), so the new login is the only screen left.
                var intent = new Intent(this, typeof(BaseLoginActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
                Finish();
            };
        }
    }
}

using Android.App;
using Android.Content.PM;
using MvvmCross.Droid.Views;

namespace Dratevik.ApontamentoColheita.Droid
{
    /// <summary>
    /// The launcher: runs Setup, whose AppStart then opens the settings or the login screen.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : MvxSplashScreenActivity
    {
    }
}

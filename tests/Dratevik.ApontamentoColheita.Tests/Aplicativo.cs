using System;
using System.IO;
using System.Linq;
using Android.App;
using Dratevik.ApontamentoColheita.Droid;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>
    /// Starts the app as the example does: a data folder (XDG_CONFIG_HOME), then the Application
    /// and the MainLauncher activity on the Android stand-in (SplashScreen, Setup, AppStart).
    ///   var pasta = Aplicativo.Inicia();          fresh data folder: the settings screen comes up
    ///   Aplicativo.ArmazenaConfiguracao(url);     stores settings through the app's own store
    ///   Aplicativo.Inicia(pasta);                 starts again on the same data: the login screen
    ///   Aplicativo.IniciaNoLogin(url);            the three above in one: the login screen of a set-up device
    ///   Aplicativo.Tela&lt;T&gt;() (the activity in front, checked to be a T), Aplicativo.ViewModel&lt;T&gt;(), Aplicativo.Fragmento&lt;T&gt;()
    /// Each Inicia forgets the previous run's screens and dialogs (AndroidHost.Reset); the rest of
    /// the device (views, dialogs, Back) is worked through AndroidHost and the views.
    /// </summary>
    public static class Aplicativo
    {
        public static string Inicia(string pasta = null)
        {
            AndroidHost.Reset();
            pasta = pasta ?? Path.Combine(Path.GetTempPath(), "dratevik-app-" + Guid.NewGuid().ToString("N"));
            AndroidHost.UseDataFolder(pasta);
            AndroidHost.Start(typeof(SplashScreen).Assembly);
            AndroidHost.WaitFor(() => !(AndroidHost.TopActivity is SplashScreen));
            return pasta;
        }

        public static void ArmazenaConfiguracao(string urlHub = "http://127.0.0.1:1")
        {
            Mvx.Resolve<IArmazenamentoConfiguracao>().SalvaConfiguracao(new Configuracao
            {
                NomeDispositivo = "COLETOR-01",
                UrlHub = urlHub,
                CodigoEmpresa = 1,
                TimeoutHub = 30
            });
        }

        public static string IniciaNoLogin(string urlHub = "http://127.0.0.1:1")
        {
            var pasta = Inicia();
            ArmazenaConfiguracao(urlHub);
            return Inicia(pasta);
        }

        public static T Tela<T>() where T : Activity => Assert.IsType<T>(AndroidHost.TopActivity);

        public static T ViewModel<T>() where T : class => Assert.IsType<T>(((IMvxView)AndroidHost.TopActivity).ViewModel);

        public static T Fragmento<T>() where T : class => AndroidHost.VisibleFragments.OfType<T>().Single();
    }
}

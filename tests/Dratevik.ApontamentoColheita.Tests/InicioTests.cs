/*
 * Drives the Android app through a test host (Aplicativo, AndroidHost) and checks how it starts. A
 * first start lands on the configuration screen, and a start with a stored configuration lands on
 * login. The login card flips between the form and the app information. Each test starts the app
 * itself, then reads back the visible activity, view model or fragment.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using MvvmCross.Core.Views;
using Version.Plugin;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>J1 and J4: the start (SplashScreen, Setup, AppStart) and the login card.</summary>
    public class InicioTests
    {
        [Fact]
        public void J1_PrimeiroInicioMostraConfiguracoesEComConfiguracaoMostraLogin()
        {
            // Keeps the folder of this first start so the second start below can reuse it.
            var pasta = Aplicativo.Inicia();

            Aplicativo.Tela<ConfiguracoesActivity>();
            var configuracoes = Aplicativo.ViewModel<ConfiguracoesViewModel>();
            Assert.IsType<CarregamentoAndroid>(configuracoes.Carregamento);
            Assert.IsType<DialogAlertaAndroid>(configuracoes.DialogAlerta);
            // The screen's one alert opened twice: closing the second runs no action of the first.
            var fechamentos = 0;
            configuracoes.DialogAlerta.Abre("1", () => fechamentos++);
            ((AlertDialog)AndroidHost.TopDialog).PressButton(DialogButtonType.Positive);
            configuracoes.DialogAlerta.Abre("2");
            ((AlertDialog)AndroidHost.TopDialog).PressButton(DialogButtonType.Positive);
            // Only the first press may have run the counter; 2 here would mean the first action
            // stayed attached to the screen's shared alert.
            Assert.Equal(1, fechamentos);
            // The configuration view model must expose the way back to login, which the last test
            // calls.
            Assert.NotNull(configuracoes.RedirecionaParaLogin);

            // Stores a configuration, then restarts over the same folder, so the app now finds it
            // and skips the configuration screen.
            Aplicativo.ArmazenaConfiguracao();
            Aplicativo.Inicia(pasta);

            Aplicativo.Tela<BaseLoginActivity>();
            Aplicativo.ViewModel<BaseLoginViewModel>();
            // The login form is a fragment inside BaseLoginActivity, with its own LoginViewModel.
            var login = Aplicativo.Fragmento<LoginFragment>();
            Assert.IsType<LoginViewModel>(login.ViewModel);
        }

        [Fact]
        public void J4_CartaoDoLoginMostraVersaoDoApp()
        {
            Aplicativo.IniciaNoLogin();

            // The menu icon on the login form flips the card to the information side.
            Aplicativo.Fragmento<LoginFragment>().View.FindViewById<ImageView>(Resource.Id.but_login_menu).PerformClick();

            var informacoes = Aplicativo.Fragmento<InformacoesAppFragment>();
            var versao = informacoes.View.FindViewById<TextView>(Resource.Id.txt_versao).Text;
            // The version line joins the resource title and the installed version with one space.
            Assert.Equal($"{AppResource.tituloVersao} {CrossVersion.Current.Version}", versao);
            // After the flip no login fragment is visible.
            Assert.Empty(AndroidHost.VisibleFragments.OfType<LoginFragment>());

            // The menu button on the information side turns the card back.
            informacoes.View.FindViewById<ImageView>(Resource.Id.imgv_informacoes_app_menu).PerformClick();
            // Finding the login fragment again is the check that the card turned back.
            Aplicativo.Fragmento<LoginFragment>();
        }

        [Fact]
        public void Configuracoes_AbertaPeloLoginMostraOGuardadoEVoltaAUmLoginSo()
        {
            // Starts already past configuration, with this hub address stored.
            Aplicativo.IniciaNoLogin("http://127.0.0.1:9");
            Aplicativo.Fragmento<LoginFragment>().View.FindViewById<ImageView>(Resource.Id.but_login_engrenagem).PerformClick();

            var configuracoes = Aplicativo.Tela<ConfiguracoesActivity>();
            // The field shows the stored address.
            Assert.Equal("http://127.0.0.1:9", configuracoes.FindViewById<EditText>(Resource.Id.edt_url_hub).Text);
            configuracoes.ViewModel.RedirecionaParaLogin();

            // Returning to login must not stack a second login activity on the first.
            Assert.IsType<BaseLoginActivity>(Assert.Single(AndroidHost.Activities));
        }
    }
}

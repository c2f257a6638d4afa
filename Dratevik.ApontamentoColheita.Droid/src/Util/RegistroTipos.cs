/*
 * Registers the Android implementations of the core service, dialog and storage interfaces in the
 * MvvmCross container, so it must run before any of them is resolved.
 */
namespace Dratevik.ApontamentoColheita.Droid.Util
{
    using Dratevik.ApontamentoColheita.Core.Dao;
    using Dratevik.ApontamentoColheita.Core.Service;
    using Dratevik.ApontamentoColheita.Droid.Dao;
    using Dratevik.ApontamentoColheita.Droid.Service;
    using Dratevik.MobileFramework.Core.Util;
    using Dratevik.MobileFramework.Core.Views.Dialogs;
    using Dratevik.MobileFramework.Droid.Util;
    using Dratevik.MobileFramework.Droid.Views.Dialogs;
    using global::MvvmCross.Platform;

    public class RegistroTipos
    {
        public static void Registra()
        {
            // RegisterType builds a new instance on each resolve.
            Mvx.RegisterType<IHubService, HubAndroidService>();
            Mvx.RegisterType<ICriptografia, CriptografiaAndroid>();
            Mvx.RegisterType<IArmazenamentoConfiguracao, ArmazenamentoConfiguracaoAndroid>();
            Mvx.RegisterType<IControleArquivoBancoApontamentos, ControleArquivoBancoApontamentos>();
            Mvx.RegisterType<IDialogConfirmacao, DialogConfirmacaoAndroid>();
            Mvx.RegisterType<IDialogAlerta, DialogAlertaAndroid>();
            Mvx.RegisterType<IDialogErro, DialogErroAndroid>();
            Mvx.RegisterType<IDialogSucessoAndroid, DialogSucessoAndroid>();
            // Preferences are one shared instance under the name ColheitaPreferences;
            // ServidorBluetoothActivity reads the base64 SQLite database from it.
            Mvx.RegisterSingleton<IControlePreferencias>(new ControlePreferenciasAndroid("ColheitaPreferences"));
            // This is not a container entry: the OS database file control gets its Android
            // implementation through a static singleton property.
            ControleArquivoBancoOS.Instance.ControleNativo = new ControleArquivoBancoOSAndroid();
        }
    }
}

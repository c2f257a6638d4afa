/*
 * Opens the system application details screen for this app by starting an intent whose data is a
 * package URI built from the context's package name.
 */
namespace Dratevik.ApontamentoColheita.Droid.Util
{
    using Android.App;
    using Android.Content.PM;
    using Android.Net;
    using Android.Content;
    using Java.Security;
    using Java.IO;

    public class UtilAndroid
    {
        public static void AbreTelaConfiguracoesDaAplicacao(Android.Content.Context context)
        {
            Intent intent = new Intent();
            intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
            // FromParts with the package scheme builds package:<name>, the form the details screen
            // expects.
            Uri uri = Uri.FromParts("package", context.PackageName, null);
            intent.SetData(uri);
            context.StartActivity(intent);
        }
    }
}

/*
 * Broadcast receiver for locale changes. It sets ControleIdioma.IdiomaAtual from the device's new
 * default locale string, converted with GetEnumValue.
 */
using Android.App;
using Android.Content;
using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.MobileFramework.Droid.Util
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new string[] { Intent.ActionLocaleChanged })]
    public class MudancaIdiomaChangeReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            ControleIdioma.IdiomaAtual = Java.Util.Locale.Default.ToString().GetEnumValue();
        }
    }
}

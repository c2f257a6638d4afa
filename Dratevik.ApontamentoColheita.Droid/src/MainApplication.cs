using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;
using Plugin.CurrentActivity;

namespace Dratevik.ApontamentoColheita.Droid
{
    /// <summary>
    /// Takes the device's language at the start, as MudancaIdiomaChangeReceiver does on each change, and
    /// points CrossCurrentActivity, which the dialogs and adapters read, at the activity being built or in front.
    /// </summary>
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr referencia, JniHandleOwnership posse) : base(referencia, posse) { }

        public override void OnCreate()
        {
            base.OnCreate();
            ControleIdioma.IdiomaAtual = Java.Util.Locale.Default.ToString().GetEnumValue();
            RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStarted(Activity activity) { }
        public void OnActivityPaused(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityDestroyed(Activity activity) { }
    }
}

// Stand-in only (no Android counterpart): Android.App.AndroidHost, the host API a run (test, example) uses
// to play Android's part on this machine.
//
//   AndroidHost.UseDataFolder(string path)            gives the app its data folder: sets XDG_CONFIG_HOME, so
//                                                      Environment.GetFolderPath(SpecialFolder.ApplicationData) = path
//   AndroidHost.Start(Assembly app) : Application     starts the app as Android does: ResourceIdManager.UpdateIdValues(),
//                                                      creates the [Application] class (OnCreate), launches the
//                                                      [Activity(MainLauncher = true)] activity (OnCreate, OnStart, OnResume)
//   AndroidHost.Launch(Type activity, Intent = null)  launches one activity as the launcher would
//   AndroidHost.Reset()                               forgets activities, dialogs, receivers (a fresh device)
//   AndroidHost.TopActivity : Activity                the activity in front;  Activities: the stack, bottom to top
//   AndroidHost.VisibleFragments : IList<Fragment>   fragments of the top activity that are shown
//   AndroidHost.Dialogs : IList<Dialog>               every dialog shown, in order;  ShowingDialogs: those still on screen
//   AndroidHost.TopDialog : Dialog                    the last dialog still on screen (AlertDialog: PressButton(DialogButtonType.Positive))
//   AndroidHost.Intents : IList<Intent>               every intent started (explicit and implicit, e.g. the ACTION_VIEW /
//                                                      INSTALL_PACKAGE install request)
//   AndroidHost.ImplicitResult : Func<Intent, Result> answer for implicit StartActivityForResult (default: Ok for the
//                                                      Bluetooth enable/discoverable requests, which it grants, else Canceled)
//   AndroidHost.Back()                                as the user presses Back: cancels the top cancelable dialog, else
//                                                      the top activity's OnBackPressed
//   AndroidHost.SendBroadcast(Intent)                 delivers to registered receivers and to the [BroadcastReceiver]
//                                                      classes whose [IntentFilter] names the action
//   AndroidHost.WaitFor(Func<bool> condition, int timeoutMs = 15000) : bool   waits (polling) until the condition holds,
//                                                      then lets the UI work in flight finish
// Threads: lifecycle calls, view model PropertyChanged (the Mvx main-thread dispatcher) and the user actions below run
// one at a time under one lock, as on Android's UI thread; StartActivity/Finish asked inside a lifecycle call wait
// until that call returns. Bluetooth: see Android.Bluetooth (Bluetooth.cs).
// Views are worked through the views themselves: activity.FindViewById<T>(id).PerformClick(), editText.Text = "...",
// listView.PerformItemClick(n), MvxRecyclerView.PerformItemClick(n), activity.SelectOptionsItem(id),
// NavigationView.SelectItem(id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Android.App
{
    public static class AndroidHost
    {
        static readonly object _trava = new object();
        static readonly List<Activity> _pilha = new List<Activity>();
        static readonly List<Dialog> _dialogos = new List<Dialog>();
        static readonly List<Intent> _intents = new List<Intent>();
        static readonly List<(Context ctx, BroadcastReceiver r, IntentFilter f)> _receptores = new List<(Context, BroadcastReceiver, IntentFilter)>();
        static readonly Queue<Action> _fila = new Queue<Action>();
        static int _profundidade;

        public static Func<Intent, Result> ImplicitResult { get; set; }

        public static void UseDataFolder(string path)
        {
            Directory.CreateDirectory(path);
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", path);
        }

        public static Application Start(Assembly app)
        {
            Android.Content.Res.AndroidResources.ApplicationAssembly = app;
            Android.Runtime.ResourceIdManager.UpdateIdValues();
            var tipos = app.GetTypes();
            var tipoApp = tipos.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Application aplicacao;
            if (tipoApp != null)
            {
                var ctor = tipoApp.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
                aplicacao = ctor != null ? (Application)ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }) : (Application)Activator.CreateInstance(tipoApp, true);
            }
            else aplicacao = new Application();
            Application.Current = aplicacao;
            aplicacao.OnCreate();
            var launcher = tipos.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + app.GetName().Name);
            Launch(launcher);
            return aplicacao;
        }

        public static Activity Launch(Type activity, Intent intent = null)
        {
            StartActivity(Application.Context, intent ?? new Intent(Application.Context, activity) { Action = Intent.ActionMain }, -1);
            return TopActivity;
        }

        public static void Reset()
        {
            lock (_trava)
            {
                foreach (var a in Activities) try { a.IsFinishing = true; a.PerformDestroy(); } catch { }
                lock (_trava) _pilha.Clear();
                _dialogos.Clear(); _intents.Clear(); _receptores.Clear(); _fila.Clear();
                _profundidade = 0;
                ImplicitResult = null;
                Android.Bluetooth.BluetoothAdapter.ResetState();
                Application.Current = null;
            }
        }

        /// <summary>Reading it waits while an activity is being started or finished on another thread (as the UI thread would).</summary>
        public static Activity TopActivity { get { lock (_trava) return _pilha.LastOrDefault(); } }
        public static IList<Activity> Activities { get { lock (_trava) return _pilha.ToList(); } }
        public static IList<Fragment> VisibleFragments => TopActivity?.Fragments.Active().Where(f => f.IsVisible || f is Android.Support.V4.App.DialogFragment).ToList() ?? new List<Fragment>();
        public static IList<Dialog> Dialogs { get { lock (_dialogos) return _dialogos.ToList(); } }
        public static IList<Dialog> ShowingDialogs => Dialogs.Where(d => d.IsShowing).ToList();
        /// <summary>The last dialog on screen that belongs to the top activity (or to no activity).</summary>
        public static Dialog TopDialog => ShowingDialogs.LastOrDefault(d => !(d.Context is Activity a) || a == TopActivity);
        public static IList<Intent> Intents { get { lock (_dialogos) return _intents.ToList(); } }

        internal static void Record(object o)
        {
            lock (_dialogos)
            {
                if (o is Dialog d) { _dialogos.Remove(d); _dialogos.Add(d); }
            }
        }

        public static void Back()
        {
            var d = TopDialog;
            if (d != null) { if (d.Cancelable) d.Cancel(); return; }
            var df = TopActivity?.Fragments.Active().OfType<Android.Support.V4.App.DialogFragment>().LastOrDefault();
            if (df != null) { if (df.Cancelable) df.Dismiss(); return; }
            var a = TopActivity;
            if (a != null) Run(() => a.OnBackPressed());
        }

        /// <summary>Polls CONDITION; once it holds, lets the UI work in flight (bindings, lists, lifecycle) finish before returning true.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var fim = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow >= fim) return false;
                Thread.Sleep(20);
            }
            Thread.Sleep(50);
            lock (_trava) return true;
        }

        /// <summary>Runs a user action (click, typing, menu pick...) as on the UI thread: one at a time with the lifecycle and the bindings.</summary>
        internal static T OnUi<T>(Func<T> acao) { lock (_trava) return acao(); }
        internal static void OnUi(Action acao) { lock (_trava) acao(); }

        /// <summary>The "UI thread": view model PropertyChanged (hence bindings) runs under the same lock as the lifecycle (registered by MvxAndroidSetup).</summary>
        internal class UiDispatcher : MvvmCross.Platform.Core.IMvxMainThreadDispatcher
        {
            public bool RequestMainThreadAction(Action action) { lock (_trava) action(); return true; }
        }

        /// <summary>Runs one piece of the "main loop": work asked for inside a lifecycle call (start, finish) waits until it returns, as Android's message queue does.</summary>
        static void Run(Action acao)
        {
            lock (_trava)
            {
                if (_profundidade > 0) { _fila.Enqueue(acao); return; }
                _profundidade++;
                try { acao(); }
                finally { _profundidade--; }
                while (_profundidade == 0 && _fila.Count > 0)
                {
                    var proxima = _fila.Dequeue();
                    _profundidade++;
                    try { proxima(); } finally { _profundidade--; }
                }
            }
        }

        internal static void StartActivity(Context from, Intent intent, int requestCode, Fragment fragment = null)
        {
            lock (_dialogos) _intents.Add(intent);
            var chamador = from as Activity;
            if (intent.Component == null)
            {
                if (requestCode < 0) { Implicit(intent); return; }
                Run(() => chamador?.DeliverResult(fragment, requestCode, Implicit(intent), null));
                return;
            }
            Run(() =>
            {
                var anterior = TopActivity;
                var nova = (Activity)Activator.CreateInstance(intent.Component);
                nova.Intent = intent;
                var rotulo = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
                if (rotulo != null) try { nova.Title = Android.Content.Res.AndroidResources.ResolveReference(rotulo); } catch (Android.Content.Res.Resources.NotFoundException) { nova.Title = rotulo; }
                nova.Caller = requestCode >= 0 ? chamador : null;
                nova.CallerFragment = fragment;
                nova.RequestCode = requestCode;
                if (anterior != null && anterior.State == Activity.Estado.Retomado) anterior.PerformPause();
                lock (_trava) _pilha.Add(nova);
                nova.PerformCreate(null);
                if (nova.IsFinishing) { Destroy(nova); ResumeTop(); if (TopActivity != null && TopActivity.State != Activity.Estado.Retomado) TopActivity.PerformResume(); return; }
                nova.PerformStart();
                nova.PerformResume();
                if ((intent.Flags & ActivityFlags.ClearTask) != 0)
                    foreach (var outra in Activities.Where(x => x != nova)) { outra.IsFinishing = true; Destroy(outra); }
                if (anterior != null && Activities.Contains(anterior))
                {
                    if (anterior.State == Activity.Estado.Pausado) anterior.PerformStop();
                    var noHistory = anterior.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || (anterior.Intent?.Flags & ActivityFlags.NoHistory) != 0;
                    if (noHistory) Destroy(anterior);
                }
            });
        }

        static Result Implicit(Intent intent)
        {
            if (ImplicitResult != null) return ImplicitResult(intent);
            var bt = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            if (intent.Action == Android.Bluetooth.BluetoothAdapter.ActionRequestEnable) { bt.Enabled = true; return Result.Ok; }
            if (intent.Action == Android.Bluetooth.BluetoothAdapter.ActionRequestDiscoverable) { bt.Enabled = true; bt.ScanModeAtual = Android.Bluetooth.ScanMode.ConnectableDiscoverable; return Result.Ok; }
            return Result.Canceled;
        }

        internal static void Finish(Activity a)
        {
            if (a.IsFinishing) return;
            a.IsFinishing = true;
            if (a.State == Activity.Estado.Criando) return;
            Run(() =>
            {
                bool topo = TopActivity == a;
                Destroy(a);
                if (topo) ResumeTop();
                if (a.Caller != null && a.RequestCode >= 0 && !a.Caller.IsDestroyed)
                    a.Caller.DeliverResult(a.CallerFragment, a.RequestCode, a.ResultCode, a.ResultData);
                if (topo && TopActivity != null && TopActivity.State != Activity.Estado.Retomado) TopActivity.PerformResume();
            });
        }

        static void Destroy(Activity a)
        {
            if (a.State == Activity.Estado.Retomado) a.PerformPause();
            if (a.State == Activity.Estado.Pausado || a.State == Activity.Estado.Iniciado) a.PerformStop();
            lock (_trava) _pilha.Remove(a);
            if (a.State != Activity.Estado.Destruido) a.PerformDestroy();
            lock (_trava) _receptores.RemoveAll(r => r.ctx == a);
            foreach (var d in Dialogs.Where(d => d.Context == a && d.IsShowing)) d.Hide();
        }

        static void ResumeTop()
        {
            var topo = TopActivity;
            if (topo != null && topo.State == Activity.Estado.Parado) topo.PerformStart();
        }

        internal static void RegisterReceiver(Context c, BroadcastReceiver r, IntentFilter f) { lock (_trava) _receptores.Add((c, r, f)); }
        internal static void UnregisterReceiver(BroadcastReceiver r)
        {
            lock (_trava)
            {
                if (_receptores.RemoveAll(x => x.r == r) == 0) throw new Java.Lang.Exception("Receiver not registered: " + r);
            }
        }

        public static void SendBroadcast(Intent intent)
        {
            List<(Context ctx, BroadcastReceiver r, IntentFilter f)> alvos;
            lock (_trava) alvos = _receptores.Where(x => x.f.HasAction(intent.Action)).ToList();
            foreach (var (ctx, r, _) in alvos) r.OnReceive(ctx, intent);
            foreach (var a in Android.Content.Res.AndroidResources.ResourceAssemblies())
            {
                Type[] tipos;
                try { tipos = a.GetTypes(); } catch (ReflectionTypeLoadException e) { tipos = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in tipos.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                                                   && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
                    ((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(Application.Context, intent);
            }
        }
    }
}

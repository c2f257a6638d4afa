// Stand-in for Mono.Android's Android.App: Application, Activity, the framework Fragment and its
// FragmentManager, Dialog/AlertDialog/ProgressDialog/DatePickerDialog/TimePickerDialog, the manifest
// attributes. Activities and fragments run the lifecycle Android runs (see AndroidHost for who drives it);
// dialogs record what they show and let a run press their buttons (AlertDialog.GetButton(which).PerformClick(),
// PressButton).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }
    public enum DialogButtonType { Positive = -1, Negative = -2 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Name { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class UsesPermissionAttribute : Attribute { public UsesPermissionAttribute(string name) { } }

    public class Application : ContextWrapper
    {
        static Application _atual;
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        /// <summary>The running application (a plain one until AndroidHost starts the app's [Application] class).</summary>
        public static Context Context { get { lock (typeof(Application)) return _atual ??= new Application(); } }
        internal static Application Current { get => (Application)Context; set { lock (typeof(Application)) _atual = value; } }
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Remove(callback);
        internal void Notify(Action<IActivityLifecycleCallbacks> a) { foreach (var c in _callbacks.ToList()) a(c); }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum Estado { Novo, Criando, Criado, Iniciado, Retomado, Pausado, Parado, Destruido }
        internal Estado State = Estado.Novo;
        internal Activity Caller;
        internal Fragment CallerFragment;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly FragmentHost Fragments;
        View _conteudo;
        Window _janela;
        Menu _menu;

        public Activity() { Fragments = new FragmentHost(this); }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public Intent Intent { get; set; }
        public Application Application => Application.Current;
        public Window Window => _janela ??= new JanelaPadrao();
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        /// <summary>
        /// Each read builds a new manager over the same fragments, while Android returns one
        /// instance, so reference comparisons between managers differ.
        /// </summary>
        public virtual FragmentManager FragmentManager => new FragmentManager(Fragments);
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed => State == Estado.Destruido;
        public string Title { get; set; }
        public void SetTitle(int titleId) => Title = GetText(titleId);
        /// <summary>Stand-in: the options menu built by OnCreateOptionsMenu (null before the activity is shown).</summary>
        public IMenu OptionsMenu => _menu;

        // As Android: the Application's lifecycle callbacks are told from inside the base OnCreate/OnStart/OnResume/... calls.
        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Current.Notify(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() => Application.Current.Notify(c => c.OnActivityStarted(this));
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => Application.Current.Notify(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Current.Notify(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Current.Notify(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Current.Notify(c => c.OnActivityDestroyed(this));
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed()
        {
            if (Fragments.PopBackStack()) return;
            Finish();
        }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        /// <summary>
        /// Rebuilds the menu at once, while Android only schedules a rebuild. Outside Iniciado to
        /// Retomado it only drops the menu, and the next resume builds it again; Pausado, Parado
        /// and Destruido sort after Retomado, so they count as outside.
        /// </summary>
        public virtual void InvalidateOptionsMenu() { if (State >= Estado.Iniciado && State <= Estado.Retomado) BuildMenu(); else _menu = null; }

        internal void BuildMenu()
        {
            var menu = new Menu { Context = this };
            OnCreateOptionsMenu(menu);
            // Unlike Android, hidden fragments still add their items here. Fragments never get
            // OnPrepareOptionsMenu; only the activity's runs below.
            foreach (var f in Fragments.Active().Where(f => f.HasOptionsMenu)) f.OnCreateOptionsMenu(menu, MenuInflater);
            OnPrepareOptionsMenu(menu);
            _menu = menu;
        }

        /// <summary>Stand-in: as the user picks item ID of the options menu (or Android.Resource.Id.Home): the activity first, then its fragments.</summary>
        public bool SelectOptionsItem(int id) => AndroidHost.OnUi(() =>
        {
            var item = _menu?.FindItem(id) ?? new MenuItem { ItemId = id };
            if (OnOptionsItemSelected(item)) return true;
            foreach (var f in Fragments.Active().Where(f => f.HasOptionsMenu)) if (f.OnOptionsItemSelected(item)) return true;
            return false;
        });

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) { _conteudo = view; }
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => _conteudo?.FindViewById(id);

        public override void StartActivity(Intent intent) => AndroidHost.StartActivity(this, intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartActivity(this, intent, requestCode);
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);
        public void SetResult(Result resultCode) { ResultCode = resultCode; ResultData = null; }
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        public virtual void Finish() => AndroidHost.Finish(this);

        /// <summary>
        /// OnPostCreate runs here, straight after OnCreate and the fragments' OnActivityCreated,
        /// and so before OnStart; Android calls it after OnStart.
        /// </summary>
        internal void PerformCreate(Bundle b) { State = Estado.Criando; OnCreate(b); State = Estado.Criado; Fragments.DispatchActivityCreated(); OnPostCreate(b); }
        internal void PerformStart() { if (State == Estado.Parado) OnRestart(); OnStart(); State = Estado.Iniciado; Fragments.MoveTo(Fragment.Estado.Iniciado); }
        internal void PerformResume() { OnResume(); State = Estado.Retomado; Fragments.MoveTo(Fragment.Estado.Retomado); if (_menu == null) BuildMenu(); }
        internal void PerformPause() { Fragments.MoveTo(Fragment.Estado.Iniciado); OnPause(); State = Estado.Pausado; }
        internal void PerformStop() { Fragments.MoveTo(Fragment.Estado.Criado); OnStop(); State = Estado.Parado; }
        internal void PerformDestroy() { Fragments.DestroyAll(); OnDestroy(); State = Estado.Destruido; }
        internal void PerformNewIntent(Intent i) => OnNewIntent(i);
        internal void DeliverResult(Fragment f, int requestCode, Result result, Intent data)
        {
            if (f is Android.Support.V4.App.Fragment sf) sf.OnActivityResult(requestCode, (int)result, data);
            else if (f != null) f.OnActivityResult(requestCode, result, data);
            else OnActivityResult(requestCode, result, data);
        }
        public override string ToString() => GetType().Name;
    }

    /// <summary>The framework fragment; the support Fragment derives from it here, so one FragmentHost runs both.</summary>
    public class Fragment : Java.Lang.Object
    {
        internal enum Estado { Novo, Criado, ViewCriada, AtividadeCriada, Iniciado, Retomado }
        internal Estado State = Estado.Novo;
        internal int ContainerId;
        internal FragmentHost Host;
        Activity _activity;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Activity is never cleared, even after OnDetach, while Android returns null once the
        /// fragment is detached.
        /// </summary>
        public Activity Activity => _activity;
        internal void Attach(Activity a) => _activity = a;
        public Context Context => _activity;
        public View View { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        /// <summary>
        /// A fragment removed in a back-stack transaction keeps its Host, so IsAdded stays true
        /// until it is destroyed; Android reports false as soon as it is removed.
        /// </summary>
        public bool IsAdded => _activity != null && Host != null;
        public bool IsVisible => IsAdded && !IsHidden && View != null;
        public bool IsHidden { get; internal set; }
        public bool HasOptionsMenu { get; set; }
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
        public FragmentManager FragmentManager => Host == null ? null : new FragmentManager(Host);
        public string GetText(int resId) => Resources.GetString(resId);
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => string.Format(Resources.GetString(resId), formatArgs);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void StartActivity(Intent intent) => AndroidHost.StartActivity(_activity, intent, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartActivity(_activity, intent, requestCode, this);
        public override string ToString() => GetType().Name;
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentHost Host;
        internal FragmentManager(FragmentHost host) { Host = host; }
        public virtual FragmentTransaction BeginTransaction() => new FragmentTransaction(Host);
        public virtual Fragment FindFragmentByTag(string tag) => Host.ByTag(tag);
        public int BackStackEntryCount => Host.BackStackCount;
        /// <summary>
        /// Pops at once, while Android's PopBackStack only queues the pop for the main thread.
        /// </summary>
        public virtual void PopBackStack() => Host.PopBackStack();
        public IList<Fragment> Fragments => Host.Active().ToList();
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal readonly FragmentHost Host;
        internal readonly List<(char op, int container, Fragment fragment, string tag)> Ops = new List<(char, int, Fragment, string)>();
        internal bool BackStack;
        internal FragmentTransaction(FragmentHost host) { Host = host; }
        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment) => Op('a', containerViewId, fragment, null);
        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op('a', containerViewId, fragment, tag);
        public virtual FragmentTransaction Add(Fragment fragment, string tag) => Op('a', 0, fragment, tag);
        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op('r', containerViewId, fragment, null);
        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op('r', containerViewId, fragment, tag);
        public virtual FragmentTransaction Remove(Fragment fragment) => Op('x', 0, fragment, null);
        public virtual FragmentTransaction Show(Fragment fragment) => Op('s', 0, fragment, null);
        public virtual FragmentTransaction Hide(Fragment fragment) => Op('h', 0, fragment, null);
        /// <summary>
        /// The name is dropped, while Android keeps it to identify the back-stack entry.
        /// </summary>
        public virtual FragmentTransaction AddToBackStack(string name) { BackStack = true; return this; }
        /// <summary>
        /// Runs the operations at once and returns 0. Android's Commit runs them later on the main
        /// thread and returns the back-stack entry id, or a negative number when the transaction is
        /// not on the back stack.
        /// </summary>
        public virtual int Commit() { Host.Execute(this); return 0; }
        public virtual int CommitAllowingStateLoss() => Commit();
        internal FragmentTransaction Op(char op, int c, Fragment f, string tag) { Ops.Add((op, c, f, tag)); return this; }
    }

    /// <summary>The fragments of one activity (framework and support alike): adds, replaces, back stack, lifecycle.</summary>
    class FragmentHost
    {
        readonly Activity _activity;
        readonly List<Fragment> _ativos = new List<Fragment>();
        readonly List<List<(char op, Fragment f)>> _pilha = new List<List<(char, Fragment)>>();
        public FragmentHost(Activity a) { _activity = a; }

        public IEnumerable<Fragment> Active() => _ativos.ToList();
        public int BackStackCount => _pilha.Count;
        /// <summary>
        /// A null tag matches the last fragment without a tag, where Android returns null.
        /// Fragments removed onto the back stack are not found, while Android still finds them.
        /// </summary>
        public Fragment ByTag(string tag) => _ativos.LastOrDefault(f => f.Tag == tag);

        public void Execute(FragmentTransaction t)
        {
            var feitos = new List<(char, Fragment)>();
            foreach (var (op, c, f, tag) in t.Ops)
            {
                switch (op)
                {
                    // Adding a fragment that is already active lists it twice here, where Android
                    // throws IllegalStateException.
                    case 'a': f.Tag = tag ?? f.Tag; f.ContainerId = c; Add(f); feitos.Add(('a', f)); break;
                    case 'r':
                        foreach (var velho in _ativos.Where(x => x.ContainerId == c).ToList()) { Remove(velho, t.BackStack); feitos.Add(('x', velho)); }
                        f.Tag = tag ?? f.Tag; f.ContainerId = c; Add(f); feitos.Add(('a', f)); break;
                    case 'x': Remove(f, t.BackStack); feitos.Add(('x', f)); break;
                    // Show and Hide call OnHiddenChanged even when nothing changes, while Android
                    // calls it only on a change. They are also not recorded for the back stack, so
                    // a pop does not undo them as it does on Android.
                    case 's': f.IsHidden = false; if (f.View != null) f.View.Visibility = ViewStates.Visible; f.OnHiddenChanged(false); break;
                    case 'h': f.IsHidden = true; if (f.View != null) f.View.Visibility = ViewStates.Gone; f.OnHiddenChanged(true); break;
                }
            }
            if (t.BackStack) _pilha.Add(feitos);
            if (_activity.State >= Activity.Estado.Iniciado) _activity.InvalidateOptionsMenu();
        }

        public bool PopBackStack()
        {
            if (_pilha.Count == 0) return false;
            var ultimo = _pilha[_pilha.Count - 1];
            _pilha.RemoveAt(_pilha.Count - 1);
            for (int i = ultimo.Count - 1; i >= 0; i--)
            {
                var (op, f) = ultimo[i];
                if (op == 'a') Remove(f, false); else Add(f);
            }
            _activity.InvalidateOptionsMenu();
            return true;
        }

        void Add(Fragment f)
        {
            f.Host = this;
            f.Attach(_activity);
            _ativos.Add(f);
            if (f.State == Fragment.Estado.Novo) { f.OnAttach(_activity); f.OnCreate(null); f.State = Fragment.Estado.Criado; }
            CreateView(f);
            if (_activity.State >= Activity.Estado.Criado) ActivityCreated(f);
            Bring(f, Alvo());
        }

        void CreateView(Fragment f)
        {
            if (f is Android.Support.V4.App.DialogFragment df) { df.CreateDialog(); }
            // When the activity has no view with ContainerId, the fragment's view is left
            // unattached, where Android throws IllegalArgumentException.
            var container = f.ContainerId == 0 ? null : _activity.FindViewById<ViewGroup>(f.ContainerId);
            var v = f.OnCreateView(_activity.LayoutInflater, container, null);
            f.View = v;
            if (v != null)
            {
                if (f is Android.Support.V4.App.DialogFragment d2) d2.Dialog?.SetContentView(v);
                else container?.AddView(v);
                f.OnViewCreated(v, null);
            }
            f.State = Fragment.Estado.ViewCriada;
        }

        void ActivityCreated(Fragment f)
        {
            if (f.State != Fragment.Estado.ViewCriada) return;
            f.OnActivityCreated(null);
            f.State = Fragment.Estado.AtividadeCriada;
        }

        public void DispatchActivityCreated() { foreach (var f in _ativos.ToList()) ActivityCreated(f); }

        Fragment.Estado Alvo() => _activity.State == Activity.Estado.Retomado ? Fragment.Estado.Retomado
            : _activity.State == Activity.Estado.Iniciado || _activity.State == Activity.Estado.Pausado ? Fragment.Estado.Iniciado : Fragment.Estado.AtividadeCriada;

        public void MoveTo(Fragment.Estado alvo) { foreach (var f in _ativos.ToList()) Bring(f, alvo); }

        void Bring(Fragment f, Fragment.Estado alvo)
        {
            if (f.State < Fragment.Estado.AtividadeCriada) return;
            if (alvo >= Fragment.Estado.Iniciado && f.State < Fragment.Estado.Iniciado) { f.OnStart(); f.State = Fragment.Estado.Iniciado; if (f is Android.Support.V4.App.DialogFragment df) df.Dialog?.Show(); }
            if (alvo >= Fragment.Estado.Retomado && f.State < Fragment.Estado.Retomado) { f.OnResume(); f.State = Fragment.Estado.Retomado; }
            if (alvo < Fragment.Estado.Retomado && f.State == Fragment.Estado.Retomado) { f.OnPause(); f.State = Fragment.Estado.Iniciado; }
            // A DialogFragment's dialog stays showing when the fragment stops, while Android's
            // DialogFragment hides it in OnStop.
            if (alvo < Fragment.Estado.Iniciado && f.State == Fragment.Estado.Iniciado) { f.OnStop(); f.State = Fragment.Estado.AtividadeCriada; }
        }

        void Remove(Fragment f, bool guardado)
        {
            if (!_ativos.Remove(f)) return;
            Bring(f, Fragment.Estado.AtividadeCriada);
            if (f.View != null)
            {
                f.OnDestroyView();
                f.View.Parent?.RemoveView(f.View);
                f.View = null;
            }
            if (f is Android.Support.V4.App.DialogFragment df) df.Dialog?.Dismiss();
            f.State = Fragment.Estado.Criado;
            if (!guardado) { f.OnDestroy(); f.OnDetach(); f.State = Fragment.Estado.Novo; f.Host = null; }
        }

        public void RemoveFragment(Fragment f) => Remove(f, false);
        public void DestroyAll() { foreach (var f in _ativos.ToList()) Remove(f, false); }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        View _conteudo;
        public Dialog(Context context) { Context = context; }
        public Dialog(Context context, int themeResId) : this(context) { }
        public Context Context { get; }
        public Window Window { get; } = new JanelaPadrao();
        /// <summary>Stand-in: what the dialog shows and whether it is on screen.</summary>
        public string Title { get; protected set; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        /// <summary>Shows the dialog and records it in AndroidHost.Dialogs.</summary>
        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            AndroidHost.Record(this);
        }
        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        public virtual void Hide() => IsShowing = false;
        /// <summary>
        /// CancelEvent fires on every call here, while Android sends its cancel message only once
        /// until the dialog is shown again.
        /// </summary>
        public virtual void Cancel() { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
        public virtual void SetTitle(string title) => Title = title;
        public virtual void SetTitle(int titleId) => Title = Context.GetText(titleId);
        public virtual void SetCancelable(bool flag) => Cancelable = flag;
        public virtual void SetContentView(View view) => _conteudo = view;
        public virtual void SetContentView(int layoutResID) => _conteudo = LayoutInflater.From(Context).Inflate(layoutResID, null);
        public virtual T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public virtual View FindViewById(int id) => _conteudo?.FindViewById(id);
        public override string ToString() => GetType().Name + " \"" + Title + "\"";
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, (string texto, EventHandler<DialogClickEventArgs> acao, Button botao)> _botoes = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>, Button)>();
        protected AlertDialog(Context context) : base(context) { }
        public string Message { get; private set; }
        public IList<string> Items { get; private set; } = new List<string>();
        /// <summary>
        /// The items handler is stored but nothing calls it, so no item can be chosen. On Android,
        /// tapping an item calls it and closes the dialog.
        /// </summary>
        EventHandler<DialogClickEventArgs> _acaoItens;

        public virtual void SetMessage(string message) => Message = message;
        public void SetView(View view) => SetContentView(view);
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => _botoes[whichButton] = (text, handler, null);
        internal void SetItems(IList<string> items, EventHandler<DialogClickEventArgs> handler) { Items = items; _acaoItens = handler; }

        /// <summary>The button WHICH (DialogButtonType value) as a Button: PerformClick runs its handler and closes the dialog. Null when the dialog has none.</summary>
        public Button GetButton(int whichButton)
        {
            // Works before the dialog has been shown, while Android's GetButton returns null until
            // the dialog's views exist.
            if (!_botoes.TryGetValue(whichButton, out var b)) return null;
            if (b.botao == null)
            {
                var botao = new Button(Context) { Text = b.texto };
                botao.Click += (s, e) => { b.acao?.Invoke(this, new DialogClickEventArgs(whichButton)); Dismiss(); };
                _botoes[whichButton] = (b.texto, b.acao, botao);
                return botao;
            }
            return b.botao;
        }
        /// <summary>Stand-in: as the user presses that button.</summary>
        public void PressButton(DialogButtonType which)
        {
            var b = GetButton((int)which) ?? throw new InvalidOperationException(this + " has no " + which + " button");
            b.PerformClick();
        }
        public override string ToString() => base.ToString() + (Message != null ? ": " + Message : "");

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _titulo, _mensagem;
            View _view;
            bool _cancelavel = true;
            readonly List<(int, string, EventHandler<DialogClickEventArgs>)> _botoes = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            string[] _itens;
            EventHandler<DialogClickEventArgs> _acaoItens;

            public Builder(Context context) { _context = context; }
            public Builder(Context context, int themeResId) : this(context) { }
            public virtual Builder SetTitle(string title) { _titulo = title; return this; }
            public virtual Builder SetTitle(int titleId) { _titulo = _context.GetText(titleId); return this; }
            public virtual Builder SetMessage(string message) { _mensagem = message; return this; }
            public virtual Builder SetMessage(int messageId) { _mensagem = _context.GetText(messageId); return this; }
            public virtual Builder SetView(View view) { _view = view; return this; }
            public virtual Builder SetView(int layoutResId) { _view = LayoutInflater.From(_context).Inflate(layoutResId, null); return this; }
            public virtual Builder SetCancelable(bool cancelable) { _cancelavel = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _botoes.Add(((int)DialogButtonType.Positive, text, handler)); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.GetText(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _botoes.Add(((int)DialogButtonType.Negative, text, handler)); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.GetText(textId), handler);
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _itens = items; _acaoItens = handler; return this; }

            public virtual AlertDialog Create()
            {
                var d = new AlertDialog(_context);
                d.SetTitle(_titulo);
                d.SetMessage(_mensagem);
                if (_view != null) d.SetView(_view);
                d.SetCancelable(_cancelavel);
                foreach (var (w, t, h) in _botoes) d.SetButton(w, t, h);
                if (_itens != null) d.SetItems(_itens, _acaoItens);
                return d;
            }
            public virtual AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context) { }
        /// <summary>
        /// Progress takes any value, also through IncrementProgressBy, while Android's progress bar
        /// keeps it within 0 to Max. The style and number format setters below do nothing.
        /// </summary>
        public virtual int Progress { get; set; }
        public virtual int Max { get; set; } = 100;
        public virtual void SetProgressStyle(ProgressDialogStyle style) { }
        public virtual void IncrementProgressBy(int diff) => Progress += diff;
        public virtual void SetProgressNumberFormat(string format) { }
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var d = new ProgressDialog(context); d.SetTitle(title); d.SetMessage(message); d.Show(); return d;
        }
    }

    /// <summary>A run presses Positive, which calls the handler with the dialog's date.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context) { DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth) };
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(DatePicker.DateTime)));
            SetButton((int)DialogButtonType.Negative, "Cancelar", (s, e) => Cancel());
        }
        public DatePicker DatePicker { get; }
        /// <summary>
        /// Only Date and Year are given here; Mono.Android's arguments also carry MonthOfYear and
        /// DayOfMonth.
        /// </summary>
        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
            public int Year => Date.Year;
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        /// <summary>
        /// Positive always reports the hour and minute given to the constructor, since nothing here
        /// can change them, and is24HourView is ignored.
        /// </summary>
        int _h, _m;
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            _h = hourOfDay; _m = minute;
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(_h, _m)));
            SetButton((int)DialogButtonType.Negative, "Cancelar", (s, e) => Cancel());
        }
        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}

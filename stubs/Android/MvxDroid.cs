// Stand-in for MvvmCross 4's Android layer (MvvmCross.Droid.Views, .Platform, .Shared.Attributes,
// .Shared.Presenter, .Support.V4, .Support.V7.AppCompat, .Support.V7.RecyclerView, .FullFragging.Fragments,
// MvvmCross.Platform.Droid.Platform): the Mvx activities and fragments (ViewModel = their binding
// context's DataContext, loaded from the presenter's request or, when started by a plain Intent, from the
// view model type they are declared for), the setup, the splash screen, and the presenter: a view model
// shown goes to the activity declared for it, or to the [MvxFragment] fragment declared for it inside its
// host activity's container (the host is started first when it is not in front); Close finishes the
// activity or pops/removes the fragment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        object DataContext { get; set; }
    }

    public interface IMvxAndroidViewPresenter : IMvxViewPresenter { }

    /// <summary>What the Mvx activities share: the binding context, loading the view model, showing pending fragments.</summary>
    static class MvxActivityHelper
    {
        internal const string ChaveRequest = "MvxLaunchData";
        internal const string ChaveFragment = "MvxFragmentRequest";
        static readonly Dictionary<string, object> _pendentes = new Dictionary<string, object>();

        /// <summary>
        /// The launch request is kept in this process-wide dictionary and only its GUID key goes
        /// into the Intent extra, unlike MvvmCross, which serializes the request into the extra
        /// itself. Retira removes the entry, so a key can be read only once. If an activity is
        /// re-created from the same Intent, OnCreate finds nothing and loads a new view model for
        /// the declared type, without the original request's parameters.
        /// </summary>
        internal static string Guarda(object o) { var k = Guid.NewGuid().ToString(); lock (_pendentes) _pendentes[k] = o; return k; }
        internal static object Retira(string k) { if (k == null) return null; lock (_pendentes) { _pendentes.TryGetValue(k, out var o); _pendentes.Remove(k); return o; } }

        internal static Type ViewModelTypeOf(Type view)
        {
            for (var t = view; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericArguments().Length == 1 && typeof(IMvxViewModel).IsAssignableFrom(t.GetGenericArguments()[0])) return t.GetGenericArguments()[0];
            return null;
        }

        internal static IMvxViewModel Load(MvxViewModelRequest request)
        {
            var loader = Mvx.TryResolve<IMvxViewModelLoader>(out var l) ? l : new MvxViewModelLoader();
            return loader.LoadViewModel(request);
        }

        internal static void OnCreate(IMvxAndroidView view, Activity a)
        {
            if (view.ViewModel != null) return;
            var pedido = Retira(a.Intent?.GetStringExtra(ChaveRequest));
            if (pedido is IMvxViewModel pronto) { view.ViewModel = pronto; return; }
            var tipo = (pedido as MvxViewModelRequest)?.ViewModelType ?? ViewModelTypeOf(a.GetType());
            if (tipo != null && !tipo.IsAbstract) view.ViewModel = Load(pedido as MvxViewModelRequest ?? new MvxViewModelRequest(tipo));
        }

        internal static void OnPostCreate(Activity a)
        {
            if (Retira(a.Intent?.GetStringExtra(ChaveFragment)) is MvxViewModelRequest r && Mvx.TryResolve<IMvxViewPresenter>(out var p)) p.Show(r);
        }
    }

    public class MvxActivity : Activity, IMvxAndroidView
    {
        protected MvxActivity() { BindingContext = new MvxAndroidBindingContext(this, this); }
        protected MvxActivity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
        public IMvxViewModel ViewModel { get => DataContext as IMvxViewModel; set { DataContext = value; OnViewModelSet(); } }
        protected virtual void OnViewModelSet() { }
        protected override void OnCreate(Bundle bundle) { base.OnCreate(bundle); MvxActivityHelper.OnCreate(this, this); }
        protected override void OnPostCreate(Bundle savedInstanceState) { base.OnPostCreate(savedInstanceState); MvxActivityHelper.OnPostCreate(this); }
        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));
    }

    public abstract class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    /// <summary>The launcher: runs the app's Setup (the MvxAndroidSetup subclass of its assembly) on create, then IMvxAppStart.Start() once resumed.</summary>
    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        readonly int _layout;
        bool _iniciado;
        protected MvxSplashScreenActivity(int resourceId = 0) { _layout = resourceId; }
        protected override void OnCreate(Bundle bundle)
        {
            // The Setup type is found by scanning this activity's assembly, and all of its
            // initialization runs synchronously on the UI thread before base.OnCreate. This is
            // unlike MvvmCross, which runs the secondary initialization off the UI thread and
            // calls InitializationComplete once it finishes. Here InitializationComplete runs on
            // the first OnResume.
            var tipo = GetType().Assembly.GetTypes().FirstOrDefault(t => typeof(MvvmCross.Droid.Platform.MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidOperationException("No MvxAndroidSetup subclass in " + GetType().Assembly.GetName().Name);
            var setup = (MvvmCross.Droid.Platform.MvxAndroidSetup)Activator.CreateInstance(tipo, ApplicationContext);
            setup.Initialize();
            base.OnCreate(bundle);
            if (_layout != 0) SetContentView(_layout);
        }
        protected override void OnResume()
        {
            base.OnResume();
            if (_iniciado) return;
            _iniciado = true;
            InitializationComplete();
        }
        public virtual void InitializationComplete() => Mvx.Resolve<IMvxAppStart>().Start();
    }

    /// <summary>Shows each view model in the activity whose ViewModel type it is (the views of the given assemblies).</summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        protected readonly List<Assembly> AndroidViewAssemblies;
        public MvxAndroidViewPresenter() : this(null) { }
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = (androidViewAssemblies ?? new Assembly[0]).ToList();
            if (AndroidViewAssemblies.Count == 0 && Android.Content.Res.AndroidResources.ApplicationAssembly != null) AndroidViewAssemblies.Add(Android.Content.Res.AndroidResources.ApplicationAssembly);
        }
        protected IEnumerable<Type> ViewTypes => AndroidViewAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition);
        protected Activity Activity => AndroidHost.TopActivity;

        public virtual void Show(MvxViewModelRequest request)
        {
            var tipo = ViewTypes.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && MvxActivityHelper.ViewModelTypeOf(t) == request.ViewModelType)
                ?? throw new MvvmCross.Platform.Exceptions.MvxException("View not found for " + request.ViewModelType);
            Show(new Intent(Application.Context, tipo).PutExtra(MvxActivityHelper.ChaveRequest, MvxActivityHelper.Guarda(request)));
        }

        protected virtual void Show(Intent intent) => (Activity ?? Application.Context).StartActivity(intent);

        public virtual void Close(IMvxViewModel viewModel)
        {
            // Any open activity whose ViewModel matches is finished, newest first, unlike
            // MvvmCross, whose presenter finishes only the top activity and only when its view
            // model is the one being closed. When no activity matches, the first matching
            // fragment, newest activity first, is handled and the method returns.
            var a = AndroidHost.Activities.LastOrDefault(x => (x as IMvxAndroidView)?.ViewModel == viewModel);
            if (a != null) { a.Finish(); return; }
            foreach (var act in AndroidHost.Activities.Reverse())
                foreach (var f in act.Fragments.Active().Where(f => (f as IMvxAndroidView)?.ViewModel == viewModel || MvxFragmentHelper.ViewModelOf(f) == viewModel))
                {
                    if (f is Android.Support.V4.App.DialogFragment d) d.Dismiss();
                    else if (f.GetType().GetCustomAttribute<MvvmCross.Droid.Shared.Attributes.MvxFragmentAttribute>() == null)
                        Console.WriteLine("Mvx: ignoring Close of " + viewModel.GetType().Name + ": its fragment " + f.GetType().Name + " is not shown by the presenter");
                    else if (act.Fragments.BackStackCount > 0) act.Fragments.PopBackStack();
                    else act.Fragments.RemoveFragment(f);
                    return;
                }
        }
    }

    static class MvxFragmentHelper
    {
        internal static IMvxViewModel ViewModelOf(Fragment f) => f switch
        {
            MvvmCross.Droid.Support.V4.MvxFragment s => s.ViewModel,
            MvvmCross.Droid.Support.V4.MvxDialogFragment d => d.ViewModel,
            MvvmCross.Droid.FullFragging.Fragments.MvxFragment ff => ff.ViewModel,
            _ => null,
        };
    }
}

namespace MvvmCross.Droid.Shared.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentAttribute : Attribute
    {
        public MvxFragmentAttribute(Type parentActivityViewModelType, int fragmentContentId, bool addToBackStack = false)
        { ParentActivityViewModelType = parentActivityViewModelType; FragmentContentId = fragmentContentId; AddToBackStack = addToBackStack; }
        public Type ParentActivityViewModelType { get; }
        public int FragmentContentId { get; }
        public bool AddToBackStack { get; }
    }
}

namespace MvvmCross.Droid.Shared.Presenter
{
    using MvvmCross.Droid.Shared.Attributes;
    using MvvmCross.Droid.Views;

    /// <summary>
    /// View models whose view is an [MvxFragment] fragment go into the container of their host activity
    /// (tag: the view model's full name; back stack as declared); the host activity is started first when
    /// it is not in front. Other view models go to their activity.
    /// </summary>
    public class MvxFragmentsPresenter : MvxAndroidViewPresenter
    {
        public MvxFragmentsPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies) { }

        public override void Show(MvxViewModelRequest request)
        {
            var fragmento = ViewTypes.FirstOrDefault(t => typeof(Fragment).IsAssignableFrom(t) && t.GetCustomAttribute<MvxFragmentAttribute>() != null
                                                          && MvxActivityHelper.ViewModelTypeOf(t) == request.ViewModelType);
            if (fragmento == null) { base.Show(request); return; }
            var attr = fragmento.GetCustomAttribute<MvxFragmentAttribute>();
            var host = AndroidHost.TopActivity;
            if (host == null || (host as IMvxAndroidView)?.ViewModel?.GetType() != attr.ParentActivityViewModelType)
            {
                var hostView = ViewTypes.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && MvxActivityHelper.ViewModelTypeOf(t) == attr.ParentActivityViewModelType)
                    ?? throw new MvvmCross.Platform.Exceptions.MvxException("Host activity not found for " + attr.ParentActivityViewModelType);
                Show(new Intent(Application.Context, hostView)
                    .PutExtra(MvxActivityHelper.ChaveRequest, MvxActivityHelper.Guarda(new MvxViewModelRequest(attr.ParentActivityViewModelType)))
                    .PutExtra(MvxActivityHelper.ChaveFragment, MvxActivityHelper.Guarda(request)));
                return;
            }
            ShowFragment(host, fragmento, attr, request);
        }

        void ShowFragment(Activity host, Type tipo, MvxFragmentAttribute attr, MvxViewModelRequest request)
        {
            var fragmento = (Fragment)Activator.CreateInstance(tipo);
            var vm = MvxActivityHelper.Load(request);
            switch (fragmento)
            {
                case MvvmCross.Droid.Support.V4.MvxFragment s: s.ViewModel = vm; break;
                case MvvmCross.Droid.FullFragging.Fragments.MvxFragment ff: ff.ViewModel = vm; break;
                case MvvmCross.Droid.Support.V4.MvxDialogFragment d: d.ViewModel = vm; break;
            }
            var t = new FragmentTransaction(host.Fragments).Replace(attr.FragmentContentId, fragmento, request.ViewModelType.FullName);
            if (attr.AddToBackStack) t.AddToBackStack(request.ViewModelType.FullName);
            t.Commit();
        }
    }
}

namespace MvvmCross.Droid.Platform
{
    using MvvmCross.Droid.Views;

    /// <summary>
    /// Initialize(): a fresh IoC container (with the UI-thread dispatcher), InitializeFirstChance, the presenter (CreateViewPresenter, registered
    /// as IMvxViewPresenter and IMvxAndroidViewPresenter), IMvxAndroidCurrentTopActivity, the bootstraps of
    /// GetBootstrapOwningAssemblies (plugins), CreateApp + Initialize, InitializeLastChance.
    /// </summary>
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext) { ApplicationContext = applicationContext; }
        public Context ApplicationContext { get; }
        public IMvxApplication App { get; private set; }

        public virtual void Initialize() { InitializePrimary(); InitializeSecondary(); }

        public virtual void InitializePrimary()
        {
            MvvmCross.Platform.IoC.MvxSimpleIoCContainer.Initialize();
            Mvx.RegisterSingleton<MvvmCross.Platform.Droid.Platform.IMvxAndroidCurrentTopActivity>(new MvvmCross.Platform.Droid.Platform.MvxAndroidCurrentTopActivity());
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            Mvx.RegisterSingleton<MvvmCross.Platform.Core.IMvxMainThreadDispatcher>(new AndroidHost.UiDispatcher());
            InitializeFirstChance();
        }

        public virtual void InitializeSecondary()
        {
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            if (!Mvx.CanResolve<IMvxAndroidViewPresenter>()) Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            var runner = new MvvmCross.Core.MvxBootstrapRunner();
            foreach (var a in GetBootstrapOwningAssemblies().Distinct()) runner.Run(a);
            App = CreateApp();
            Mvx.RegisterSingleton<IMvxApplication>(App);
            App.Initialize();
            InitializeLastChance();
        }

        protected abstract IMvxApplication CreateApp();
        protected virtual void InitializeFirstChance() { }
        protected virtual void InitializeLastChance() { }
        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);
        protected virtual IEnumerable<Assembly> GetViewAssemblies() => new[] { GetType().Assembly };
        protected virtual IEnumerable<Assembly> GetBootstrapOwningAssemblies() => GetViewAssemblies();
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => GetViewAssemblies().Concat(new[] { typeof(MvxAndroidSetup).Assembly });
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity { Activity Activity { get; } }

    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => AndroidHost.TopActivity;
    }
}

namespace MvvmCross.Droid.Support.V4
{
    using MvvmCross.Droid.Views;

    /// <summary>ViewModel = the binding context's DataContext; when none is set by OnCreate, it is loaded for the declared view model type.</summary>
    public class MvxFragment : Android.Support.V4.App.Fragment, IMvxAndroidView
    {
        protected MvxFragment() { BindingContext = new MvxAndroidBindingContext(null, this); }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { BindingContext = new MvxAndroidBindingContext(null, this); }
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
        public virtual IMvxViewModel ViewModel { get => DataContext as IMvxViewModel; set { DataContext = value; OnViewModelSet(); } }
        public virtual void OnViewModelSet() { }
        public LayoutInflater LayoutInflater => base.Activity?.LayoutInflater;
        public View BindingInflate(int resourceId, ViewGroup viewGroup) => ((IMvxAndroidBindingContext)BindingContext).BindingInflate(resourceId, viewGroup);
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var tipo = MvxActivityHelper.ViewModelTypeOf(GetType());
            if (ViewModel == null && tipo != null) ViewModel = MvxActivityHelper.Load(new MvxViewModelRequest(tipo));
        }
    }

    public abstract class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        protected MvxFragment() { }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    public class MvxDialogFragment : Android.Support.V4.App.DialogFragment, IMvxAndroidView
    {
        protected MvxDialogFragment() { BindingContext = new MvxAndroidBindingContext(null, this); }
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
        public virtual IMvxViewModel ViewModel { get => DataContext as IMvxViewModel; set { DataContext = value; OnViewModelSet(); } }
        public virtual void OnViewModelSet() { }
        public LayoutInflater LayoutInflater => base.Activity?.LayoutInflater;
        public View BindingInflate(int resourceId, ViewGroup viewGroup) => ((IMvxAndroidBindingContext)BindingContext).BindingInflate(resourceId, viewGroup);
    }

    public abstract class MvxDialogFragment<TViewModel> : MvxDialogFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    /// <summary>Pages built from FragmentInfo: each fragment gets a view model loaded for its type (with the parameters).</summary>
    public class MvxFragmentPagerAdapter : Android.Support.V4.App.FragmentPagerAdapter
    {
        readonly Context _context;
        public MvxFragmentPagerAdapter(Context context, Android.Support.V4.App.FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments) : base(fragmentManager)
        { _context = context; Fragments = fragments; }
        public IEnumerable<FragmentInfo> Fragments { get; }
        public override int Count => Fragments.Count();
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            var info = Fragments.ElementAt(position);
            if (info.CachedFragment != null) return info.CachedFragment;
            var f = (Android.Support.V4.App.Fragment)Activator.CreateInstance(info.FragmentType);
            if (info.ViewModelType != null)
            {
                var vm = MvxActivityHelper.Load(new MvxViewModelRequest(info.ViewModelType, MvxViewModelRequest.ToSimplePropertyDictionary(info.ParameterValuesObject)));
                if (f is MvxFragment mf) mf.ViewModel = vm;
            }
            return info.CachedFragment = f;
        }
        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(Fragments.ElementAt(position).Title);

        public class FragmentInfo
        {
            public FragmentInfo(string title, Type fragmentType, Type viewModelType, object parameterValuesObject = null)
            { Title = title; FragmentType = fragmentType; ViewModelType = viewModelType; ParameterValuesObject = parameterValuesObject; }
            public FragmentInfo(string title, string tag, Type fragmentType, Type viewModelType, object parameterValuesObject = null) : this(title, fragmentType, viewModelType, parameterValuesObject) { Tag = tag; }
            public string Title { get; }
            public string Tag { get; }
            public Type FragmentType { get; }
            public Type ViewModelType { get; }
            public object ParameterValuesObject { get; }
            public Android.Support.V4.App.Fragment CachedFragment { get; set; }
        }
    }

    public class MvxSwipeRefreshLayout : Android.Support.V4.Widget.SwipeRefreshLayout
    {
        public MvxSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Refresh += (s, e) => { if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null); };
        }
        public ICommand RefreshCommand { get; set; }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    using MvvmCross.Droid.Views;

    public class MvxAppCompatActivity : Android.Support.V7.App.AppCompatActivity, IMvxAndroidView
    {
        protected MvxAppCompatActivity() { BindingContext = new MvxAndroidBindingContext(this, this); }
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
        public IMvxViewModel ViewModel { get => DataContext as IMvxViewModel; set { DataContext = value; OnViewModelSet(); } }
        protected virtual void OnViewModelSet() { }
        protected override void OnCreate(Bundle bundle) { base.OnCreate(bundle); MvxActivityHelper.OnCreate(this, this); }
        protected override void OnPostCreate(Bundle savedInstanceState) { base.OnPostCreate(savedInstanceState); MvxActivityHelper.OnPostCreate(this); }
        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));
    }

    public abstract class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    /// <summary>Here a kind of MvxAppCompatActivity (the app casts between them).</summary>
    public class MvxFragmentCompatActivity : MvxAppCompatActivity { }

    public abstract class MvxFragmentCompatActivity<TViewModel> : MvxFragmentCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    public class MvxCachingFragmentCompatActivity : MvxFragmentCompatActivity { }

    public abstract class MvxCachingFragmentCompatActivity<TViewModel> : MvxCachingFragmentCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    using Android.Support.V7.Widget;
    using MvvmCross.Binding.Droid.Views;

    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
        ICommand ItemClick { get; set; }
        ICommand ItemLongClick { get; set; }
        object GetItem(int viewPosition);
    }

    /// <summary>A row: the template bound to the item; tapping the row runs the adapter's ItemClick with the item.</summary>
    public class MvxRecyclerViewHolder : RecyclerView.ViewHolder, IMvxBindingContextOwner, IMvxDataConsumer
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
            itemView.Click += (s, e) => { if (Click?.CanExecute(DataContext) == true) Click.Execute(DataContext); };
            itemView.LongClick += (s, e) => { if (LongClick?.CanExecute(DataContext) == true) LongClick.Execute(DataContext); };
        }
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
        public ICommand Click { get; set; }
        public ICommand LongClick { get; set; }
    }

    public class MvxRecyclerAdapter : RecyclerView.Adapter, IMvxRecyclerAdapter
    {
        IEnumerable _itens;
        public MvxRecyclerAdapter() : this(null) { }
        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext) { BindingContext = bindingContext; }
        protected IMvxAndroidBindingContext BindingContext { get; }
        public virtual int ItemTemplateId { get; set; }
        public ICommand ItemClick { get; set; }
        public ICommand ItemLongClick { get; set; }
        public virtual IEnumerable ItemsSource
        {
            get => _itens;
            set
            {
                if (_itens is INotifyCollectionChanged velho) velho.CollectionChanged -= Mudou;
                _itens = value;
                if (_itens is INotifyCollectionChanged novo) novo.CollectionChanged += Mudou;
                NotifyDataSetChanged();
            }
        }
        /// <summary>
        /// Every collection change rebinds all rows through NotifyDataSetChanged, unlike
        /// MvvmCross's recycler adapter, which notifies only the inserted, removed, moved or
        /// replaced range.
        /// </summary>
        void Mudou(object s, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
        public override int ItemCount => _itens?.Cast<object>().Count() ?? 0;
        public virtual object GetItem(int viewPosition) => _itens?.Cast<object>().ElementAtOrDefault(viewPosition);
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var contexto = new MvxAndroidBindingContext(parent.Context, BindingContext?.LayoutInflaterHolder);
            var view = contexto.BindingInflate(ItemTemplateId, parent, false);
            return new MvxRecyclerViewHolder(view, contexto) { Click = ItemClick, LongClick = ItemLongClick };
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var h = (MvxRecyclerViewHolder)holder;
            h.DataContext = GetItem(position);
            h.Click = ItemClick; h.LongClick = ItemLongClick;
        }
    }

    /// <summary>Keeps ItemsSource, template and ItemClick when the app gives it its own adapter; a run taps row n with PerformItemClick(n).</summary>
    public class MvxRecyclerView : Android.Support.V7.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetLayoutManager(new LinearLayoutManager(context));
            Adapter = new MvxRecyclerAdapter { ItemTemplateId = Android.Views.LayoutInflaterBinding.TemplateId(attrs, "MvxItemTemplate") ?? 0 };
        }
        public new IMvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as IMvxRecyclerAdapter;
            set
            {
                var velho = Adapter;
                if (velho != null && value != null)
                {
                    if (value.ItemTemplateId == 0) value.ItemTemplateId = velho.ItemTemplateId;
                    value.ItemClick ??= velho.ItemClick;
                    value.ItemLongClick ??= velho.ItemLongClick;
                    if (value.ItemsSource == null && velho.ItemsSource != null) { SetAdapter((Adapter)value); value.ItemsSource = velho.ItemsSource; return; }
                }
                SetAdapter((Adapter)value);
            }
        }
        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter.ItemTemplateId; set => Adapter.ItemTemplateId = value; }
        public ICommand ItemClick { get => Adapter?.ItemClick; set { Adapter.ItemClick = value; Rows(); } }
        public ICommand ItemLongClick { get => Adapter?.ItemLongClick; set { Adapter.ItemLongClick = value; Rows(); } }
        public sealed override void SetLayoutManager(LayoutManager layout) => base.SetLayoutManager(layout);
        public void PerformItemClick(int position) => FindViewHolderForAdapterPosition(position)?.ItemView.PerformClick();
    }
}

namespace MvvmCross.Droid.FullFragging.Fragments
{
    using MvvmCross.Droid.Views;

    public class MvxFragment : Android.App.Fragment, IMvxAndroidView
    {
        protected MvxFragment() { BindingContext = new MvxAndroidBindingContext(null, this); }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { BindingContext = new MvxAndroidBindingContext(null, this); }
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
        public virtual IMvxViewModel ViewModel { get => DataContext as IMvxViewModel; set { DataContext = value; OnViewModelSet(); } }
        public virtual void OnViewModelSet() { }
        public LayoutInflater LayoutInflater => Activity?.LayoutInflater;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var tipo = MvxActivityHelper.ViewModelTypeOf(GetType());
            if (ViewModel == null && tipo != null) ViewModel = MvxActivityHelper.Load(new MvxViewModelRequest(tipo));
        }
    }

    public abstract class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        protected MvxFragment() { }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }
}

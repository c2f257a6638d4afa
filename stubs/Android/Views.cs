// Stand-in for Mono.Android's Android.Views and Android.Widget: the views the two Android parts use. Views keep what
// is set on them and raise their events when a run performs them (PerformClick,
// ListView.PerformItemClick, setting Text/Checked). FindViewById searches the view tree. LayoutInflater
// builds the tree from the app's layout XML (see LayoutBuilder at the end of this file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;

namespace Android
{
    public static class Resource
    {
        public static class Id { public const int Home = 16908332; public const int Content = 16908290; public const int List = 16908298; }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, DrawsSystemBarBackgrounds = -2147483648, TranslucentStatus = 67108864, Fullscreen = 1024 }
    [Flags] public enum SoftInput { AdjustNothing = 48, AdjustResize = 16, AdjustPan = 32, StateHidden = 2, StateAlwaysHidden = 3 }
    public enum MotionEventActions { Down = 0, Up = 1, Cancel = 3 }
    [Flags] public enum GravityFlags { Start = 8388611, End = 8388613, Center = 17, Left = 3, Right = 5 }
    [Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, CollapseActionView = 8 }

    public class ContextThemeWrapper : ContextWrapper { }

    public abstract class InputEvent : Java.Lang.Object { }

    public sealed class MotionEvent : InputEvent
    {
        float _x, _y;
        public MotionEventActions Action { get; set; }
        /// <summary>
        /// Nothing sets the coordinates, so GetX and GetY always return 0. On a device they give
        /// the touch position.
        /// </summary>
        public float GetX() => _x;
        public float GetY() => _y;
    }

    public abstract class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public virtual void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public virtual void SetStatusBarColor(Color color) { }
    }
    class JanelaPadrao : Window { }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; internal set; }
        public Resources Resources => Context?.Resources ?? Resources.Instance;
        /// <summary>
        /// An unset Id is 0 here, not View.NO_ID (-1). As a result, FindViewById(0) returns the
        /// first view whose Id was never set, where Android returns null for NO_ID.
        /// </summary>
        public virtual int Id { get; set; }
        public object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual Drawable Background { get; set; }
        /// <summary>
        /// No layout pass runs, so sizes, edges and paddings are always 0. On a device they are the
        /// laid-out pixel values.
        /// </summary>
        public int Width => 0;
        public int Height => 0;
        public int Top => 0;
        public int Bottom => 0;
        public int Left => 0;
        public int Right => 0;
        public int PaddingTop => 0;
        public int PaddingBottom => 0;
        /// <summary>The XML attributes this view was inflated with (local names, e.g. "MvxBind", "id").</summary>
        internal Dictionary<string, string> XmlAttributes { get; set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>As the user taps the view: raises Click (returns false when no one handles it).</summary>
        public virtual bool PerformClick() => Android.App.AndroidHost.OnUi(() => { if (Click == null) return false; Click(this, EventArgs.Empty); return true; });
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
        /// <summary>This view and every view below it, in layout order.</summary>
        public virtual IEnumerable<View> Descendants() { yield return this; }

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public virtual void SetBackgroundDrawable(Drawable d) => Background = d;
        public virtual void SetBackgroundResource(int resid) => Background = new GradientDrawable { ResourceId = resid };
        public void Invalidate() { }
        /// <summary>
        /// The action runs at once on the caller's thread. View.post queues it on the UI thread's
        /// message queue to run later.
        /// </summary>
        public bool Post(Action action) { action(); return true; }

        public class LongClickEventArgs : EventArgs { public LongClickEventArgs(bool handled) { Handled = handled; } public bool Handled { get; set; } }
        public override string ToString() => GetType().Name + (Id != 0 ? "#" + (AndroidResources.NameOf("Id", Id) ?? Id.ToString()) : "");
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> _filhos = new List<View>();
        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => _filhos.Count;
        public View GetChildAt(int index) => index >= 0 && index < _filhos.Count ? _filhos[index] : null;
        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            // A child that already has a parent is silently moved here. Android throws
            // IllegalStateException ("The specified child already has a parent").
            child.Parent?.RemoveView(child);
            child.Parent = this;
            if (index < 0 || index > _filhos.Count) _filhos.Add(child); else _filhos.Insert(index, child);
        }
        public virtual void RemoveView(View view) { if (_filhos.Remove(view)) view.Parent = null; }
        public virtual void RemoveAllViews() { foreach (var f in _filhos) f.Parent = null; _filhos.Clear(); }
        /// <summary>Removes the rows of a list, ending the bindings of their templates.</summary>
        internal void ReleaseRows()
        {
            foreach (var f in _filhos) (f as MvvmCross.Binding.BindingContext.IMvxBindingContextOwner)?.BindingContext?.ClearAllBindings();
            RemoveAllViews();
        }
        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var f in _filhos.ToList()) { var v = f.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }
        public override IEnumerable<View> Descendants() { yield return this; foreach (var f in _filhos.ToList()) foreach (var d in f.Descendants()) yield return d; }
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        public virtual Context Context { get; protected set; }
        public static LayoutInflater From(Context context) => new Inflador(context);
        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => LayoutBuilder.Inflate(Context, resource, root, attachToRoot, null);
        class Inflador : LayoutInflater { public Inflador(Context c) { Context = c; } }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsEnabled { get; }
        View ActionView { get; }
        ISubMenu SubMenu { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(string title);
        void Clear();
    }

    public interface ISubMenu : IMenu { }

    /// <summary>A menu (options menu, NavigationView menu, submenu): keeps its items.</summary>
    public class Menu : Java.Lang.Object, ISubMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        internal Context Context;
        public IMenuItem GetItem(int index) => Items[index];
        public IMenuItem FindItem(int id)
        {
            foreach (var i in Items) { if (i.ItemId == id) return i; if (i.SubMenu?.FindItem(id) is IMenuItem s) return s; }
            return null;
        }
        /// <summary>
        /// The order argument is ignored and items are appended. Android's Menu places each item by
        /// its order.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem { ItemId = itemId, GroupId = groupId, TitleFormatted = title }; Items.Add(i); return i; }
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public void Clear() => Items.Clear();
        public override string ToString() => string.Join(", ", Items.Select(i => i.TitleFormatted));
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; internal set; }
        public int GroupId { get; internal set; }
        public string TitleFormatted { get; internal set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public View ActionView { get; internal set; }
        public ISubMenu SubMenu { get; internal set; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
        public IMenuItem SetTitle(int title) { TitleFormatted = AndroidResources.String(title); return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public override string ToString() => TitleFormatted;
    }

    /// <summary>Reads "menu/NAME.xml": item id, title, visible, checkable, actionViewClass, submenus.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;
        public MenuInflater(Context context) { _context = context; }
        public virtual void Inflate(int menuRes, IMenu menu)
        {
            var nome = AndroidResources.NameOf("Menu", menuRes) ?? throw new Resources.NotFoundException("Menu resource ID #0x" + menuRes.ToString("x"));
            var xml = AndroidResources.Xml("menu/" + nome + ".xml") ?? throw new Resources.NotFoundException("menu/" + nome + ".xml");
            Preenche((Menu)menu, xml.Root);
        }
        void Preenche(Menu menu, XElement e)
        {
            foreach (var filho in e.Elements())
            {
                // Groups are flattened, and their id and attributes (checkableBehavior, visible,
                // enabled) are not applied. Items therefore keep GroupId 0, where Android's
                // MenuInflater gives each item its group's id.
                if (filho.Name.LocalName == "group") { Preenche(menu, filho); continue; }
                if (filho.Name.LocalName != "item") continue;
                var a = LayoutBuilder.Attributes(filho);
                var item = new MenuItem { ItemId = a.TryGetValue("id", out var id) ? LayoutBuilder.ResolveId(id) : 0, TitleFormatted = a.TryGetValue("title", out var t) ? AndroidResources.ResolveReference(t) : null };
                if (a.TryGetValue("visible", out var vis)) item.SetVisible(vis == "true");
                if (a.TryGetValue("checkable", out var chk)) item.SetCheckable(chk == "true");
                if (a.TryGetValue("actionViewClass", out var avc)) item.ActionView = LayoutBuilder.CreateView(avc, _context, null);
                var sub = filho.Elements().FirstOrDefault(x => x.Name.LocalName == "menu");
                if (sub != null) { var sm = new Menu(); Preenche(sm, sub); item.SubMenu = sm; }
                menu.Items.Add(item);
            }
        }
    }

    /// <summary>
    /// Builds view trees from "layout/NAME.xml": element name → view type (full name, Java package of a
    /// known library, else simple name; unknown → LinearLayout), android:id from the app's Resource.Id,
    /// @string texts, visibility/enabled/checked/hint, &lt;include&gt;, &lt;merge&gt;. MvxBind and the
    /// other res-auto attributes are kept on the view (XmlAttributes) for the binding engine.
    /// </summary>
    static class LayoutBuilder
    {
        static Dictionary<string, Type> _tipos;
        internal static void Reset() { lock (typeof(LayoutBuilder)) _tipos = null; }
        static readonly Dictionary<string, string> _pacotes = new Dictionary<string, string>
        {
            ["com.github.clans.fab."] = "Clans.Fab.",
        };
        static int _proximoId = 0x7f7f0000;
        static readonly Dictionary<string, int> _idsGerados = new Dictionary<string, int>();

        internal static View Inflate(Context context, int layoutId, ViewGroup root, bool attach, object bindingContext)
        {
            var nome = AndroidResources.NameOf("Layout", layoutId) ?? throw new Resources.NotFoundException("Layout resource ID #0x" + layoutId.ToString("x"));
            var xml = AndroidResources.Xml("layout/" + nome + ".xml") ?? throw new Resources.NotFoundException("layout/" + nome + ".xml");
            var criadas = new List<View>();
            View resultado;
            if (xml.Root.Name.LocalName == "merge")
            {
                // The merge children are added to root even when attachToRoot is false, and a null
                // root throws NullReferenceException. Android's LayoutInflater throws
                // InflateException in both of these cases.
                foreach (var e in xml.Root.Elements()) root.AddView(Build(e, context, criadas));
                resultado = root;
            }
            else
            {
                resultado = Build(xml.Root, context, criadas);
                if (root != null && attach) { root.AddView(resultado); resultado = root; }
            }
            if (bindingContext != null) MvvmCross.Binding.Droid.BindingEngine.BindViews(criadas, bindingContext);
            return resultado;
        }

        internal static Dictionary<string, string> Attributes(XElement e)
            => e.Attributes().Where(a => !a.IsNamespaceDeclaration).GroupBy(a => a.Name.LocalName).ToDictionary(g => g.Key, g => g.First().Value);

        internal static int ResolveId(string valor)
        {
            var nome = valor.Substring(valor.IndexOf('/') + 1);
            // Only home and list keep their own ids here; any other @android:id name becomes the
            // content id. Android gives each framework id its own value.
            if (valor.StartsWith("@android:id/")) return nome == "home" ? Android.Resource.Id.Home : nome == "list" ? Android.Resource.Id.List : Android.Resource.Id.Content;
            var id = AndroidResources.IdOf("Id", nome);
            if (id.HasValue) return id.Value;
            lock (_idsGerados) { if (!_idsGerados.TryGetValue(nome, out var g)) _idsGerados[nome] = g = _proximoId++; return g; }
        }

        static View Build(XElement e, Context context, List<View> criadas)
        {
            var a = Attributes(e);
            if (e.Name.LocalName == "include")
            {
                var incluida = AndroidResources.IdOf("Layout", a["layout"].Substring(a["layout"].IndexOf('/') + 1)).Value;
                var nome = AndroidResources.NameOf("Layout", incluida);
                // If the included layout's root is merge, that element is built as an unknown
                // view, which becomes a LinearLayout. Android instead inserts the merge children
                // directly into the parent.
                var v = Build(AndroidResources.Xml("layout/" + nome + ".xml").Root, context, criadas);
                // Only the id of the include tag is applied. Android also applies the include
                // tag's visibility and layout_* attributes to the included root.
                if (a.TryGetValue("id", out var idInc)) v.Id = ResolveId(idInc);
                return v;
            }
            var view = CreateView(e.Name.LocalName, context, new AttributeSet(a));
            view.XmlAttributes = a;
            if (a.TryGetValue("id", out var id)) view.Id = ResolveId(id);
            if (a.TryGetValue("visibility", out var vis)) view.Visibility = vis == "gone" ? Android.Views.ViewStates.Gone : vis == "invisible" ? Android.Views.ViewStates.Invisible : Android.Views.ViewStates.Visible;
            if (a.TryGetValue("enabled", out var en)) view.Enabled = en != "false";
            // Only @drawable backgrounds are read. Colour values and @color references are
            // ignored, unlike Android.
            if (a.TryGetValue("background", out var fundo) && fundo.StartsWith("@drawable/")) view.SetBackgroundResource(AndroidResources.IdOf("Drawable", fundo.Substring(10)) ?? 0);
            if (view is Android.Widget.TextView tv)
            {
                if (a.TryGetValue("text", out var texto)) tv.Text = AndroidResources.ResolveReference(texto);
                if (a.TryGetValue("hint", out var hint)) tv.Hint = AndroidResources.ResolveReference(hint);
                if (a.TryGetValue("inputType", out var it)) tv.InputTypeName = it;
            }
            if (view is Android.Widget.CompoundButton cb && a.TryGetValue("checked", out var ch)) cb.Checked = ch == "true";
            if (view is Android.Widget.ProgressBar pb && a.TryGetValue("max", out var max) && int.TryParse(max, out var m)) pb.Max = m;
            if (view is Android.Support.Design.Widget.TextInputLayout til && a.TryGetValue("hint", out var h2)) til.Hint = AndroidResources.ResolveReference(h2);
            if (view is Android.Support.Design.Widget.NavigationView nv && a.TryGetValue("menu", out var menu))
                new MenuInflater(context).Inflate(AndroidResources.IdOf("Menu", menu.Substring(menu.IndexOf('/') + 1)).Value, nv.Menu);
            criadas.Add(view);
            if (view is ViewGroup grupo)
                foreach (var filho in e.Elements()) grupo.AddView(Build(filho, context, criadas));
            return view;
        }

        internal static View CreateView(string elemento, Context context, IAttributeSet atributos)
        {
            var tipo = TypeOf(elemento);
            var ctor2 = tipo.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = ctor2 != null ? (View)ctor2.Invoke(new object[] { context, atributos })
                : (View)Activator.CreateInstance(tipo, context);
            view.Context = context;
            return view;
        }

        static Type TypeOf(string elemento)
        {
            lock (typeof(LayoutBuilder))
            {
                if (_tipos == null)
                {
                    _tipos = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                    var assemblies = new List<Assembly> { typeof(View).Assembly };
                    assemblies.AddRange(AndroidResources.ResourceAssemblies());
                    foreach (var t in assemblies.Distinct().SelectMany(x => { try { return x.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(y => y != null).ToArray(); } })
                                 .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                    {
                        _tipos[t.FullName] = t;
                        // Simple names: Android.Widget / Android.Views win over other namespaces.
                        if (!_tipos.ContainsKey(t.Name) || t.Namespace == "Android.Widget" || t.Namespace == "Android.Views") _tipos[t.Name] = t;
                    }
                }
            }
            var nome = elemento;
            foreach (var p in _pacotes) if (nome.StartsWith(p.Key, StringComparison.OrdinalIgnoreCase)) nome = p.Value + nome.Substring(p.Key.Length);
            if (_tipos.TryGetValue(nome, out var tipo)) return tipo;
            var simples = nome.Substring(nome.LastIndexOf('.') + 1);
            // An unknown element falls back to LinearLayout. Android's LayoutInflater throws
            // InflateException for a class it cannot find.
            return _tipos.TryGetValue(simples, out tipo) ? tipo : typeof(Android.Widget.LinearLayout);
        }

        class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly Dictionary<string, string> _a;
            public AttributeSet(Dictionary<string, string> a) { _a = a; }
            /// <summary>
            /// The namespace is ignored, so android:x and app:x are the same key here. Attributes
            /// keeps the first such attribute in document order, whereas a real AttributeSet
            /// matches the namespace too.
            /// </summary>
            public string GetAttributeValue(string namespaceUri, string name) => _a.TryGetValue(name, out var v) ? v : null;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }
    public enum Orientation { Horizontal = 0 }

    public class TextView : View
    {
        string _text = "";
        readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>Setting it raises BeforeTextChanged/AfterTextChanged and the text watchers, as typing does.</summary>
        public string Text
        {
            get => _text;
            set => Android.App.AndroidHost.OnUi(() => SetTexto(value));
        }

        void SetTexto(string value)
        {
            var novo = value ?? "";
            // Setting equal text raises nothing here. Android's TextView.setText calls the text
            // watchers and change events even when the text is unchanged.
            if (novo == _text) return;
            var antigo = _text;
            var s = new Java.Lang.String(antigo);
            foreach (var w in _watchers.ToList()) w.BeforeTextChanged(s, 0, antigo.Length, novo.Length);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(antigo, 0, antigo.Length, novo.Length));
            _text = novo;
            var n = new Java.Lang.String(novo);
            foreach (var w in _watchers.ToList()) w.OnTextChanged(n, 0, antigo.Length, novo.Length);
            var ed = new Editable(_text);
            foreach (var w in _watchers.ToList()) w.AfterTextChanged(ed);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(ed));
        }
        public void SetText(int resid) => Text = AndroidResources.String(resid);
        public void SetText(string text, BufferType type) => Text = text;
        public string Hint { get; set; }
        public string Error { get; set; }
        internal string InputTypeName { get; set; }
        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);
        public virtual void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public int CompoundPaddingLeft => 0;
        public int CompoundPaddingRight => 0;
        public override string ToString() => base.ToString() + " \"" + _text + "\"";
        public enum BufferType { Normal, Editable }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// The cursor is not tracked, and no range check is made. Android's EditText throws
        /// IndexOutOfBoundsException for an index past the text.
        /// </summary>
        public void SetSelection(int index) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        bool _checked;
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public virtual bool Checked
        {
            get => _checked;
            set => Android.App.AndroidHost.OnUi(() => { if (_checked == value) return; _checked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); });
        }
        public virtual void Toggle() => Checked = !Checked;
        /// <summary>Tapping a check box toggles it, then raises Click.</summary>
        public override bool PerformClick() => Android.App.AndroidHost.OnUi(() => { Toggle(); base.PerformClick(); return true; });
        public class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; } public bool IsChecked { get; } }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Drawable { get; private set; }
        public virtual void SetImageResource(int resId) => Drawable = new GradientDrawable { ResourceId = resId };
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Chronometer : TextView
    {
        public Chronometer(Context context) : base(context) { }
        public Chronometer(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public long Base { get; set; }
        public bool Running { get; private set; }
        public void Start() => Running = true;
        /// <summary>
        /// Only the Running flag changes; the text never ticks. Android's Chronometer rewrites its
        /// text every second from Base.
        /// </summary>
        public void Stop() => Running = false;
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Progress is not clamped. Android's ProgressBar keeps it between 0 and Max.
        /// </summary>
        public virtual int Progress { get; set; }
        public virtual int Max { get; set; } = 100;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DateTime DateTime { get; set; } = DateTime.Today;
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }
    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public class ItemSelectedEventArgs : ItemClickEventArgs { public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { } }
    }

    /// <summary>Shows one child view per adapter row (rebuilt when the adapter changes); a run clicks row n with PerformItemClick(n).</summary>
    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T _adapter;
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter velho) velho.Changed -= Rows;
                _adapter = value;
                if (_adapter is BaseAdapter novo) novo.Changed += Rows;
                Rows();
            }
        }
        /// <summary>Rebuilds the rows from the adapter (GetView of each position).</summary>
        protected internal virtual void Rows()
        {
            ReleaseRows();
            if (_adapter == null) return;
            // Every row is built at once and convertView is always null. ListView and Spinner
            // build only the rows shown and pass recycled views back as convertView.
            for (int i = 0; i < _adapter.Count; i++) AddView(_adapter.GetView(i, null, this));
        }
        public int Count => _adapter?.Count ?? 0;
        public bool PerformItemClick(View view, int position, long id) => Android.App.AndroidHost.OnUi(() =>
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        });
        /// <summary>Stand-in: as the user taps row POSITION (false when the list has no such row).</summary>
        public bool PerformItemClick(int position) => position >= 0 && position < Count && PerformItemClick(GetChildAt(position), position, position);
        public void SetSelection(int position) { ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, position)); }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override IListAdapter Adapter { get => base.Adapter; set => base.Adapter = value; }
    }

    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Groups are child views, each followed by its children's views (all groups expanded).</summary>
    public class ExpandableListView : ListView
    {
        IExpandableListAdapter _ea;
        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ChildClickEventArgs> ChildClick;
        public IExpandableListAdapter ExpandableListAdapter => _ea;
        public virtual void SetAdapter(IExpandableListAdapter adapter)
        {
            if (_ea is BaseAdapter velho) velho.Changed -= Rows;
            _ea = adapter;
            if (_ea is BaseAdapter novo) novo.Changed += Rows;
            Rows();
        }
        protected internal override void Rows()
        {
            if (_ea == null) { base.Rows(); return; }
            ReleaseRows();
            for (int g = 0; g < _ea.GroupCount; g++)
            {
                AddView(_ea.GetGroupView(g, true, null, this));
                int n = _ea.GetChildrenCount(g);
                for (int c = 0; c < n; c++) AddView(_ea.GetChildView(g, c, c == n - 1, null, this));
            }
        }
        /// <summary>The view of child c of group g.</summary>
        public View GetChildView(int groupPosition, int childPosition)
        {
            int i = 0;
            for (int g = 0; g < groupPosition; g++) i += 1 + _ea.GetChildrenCount(g);
            return GetChildAt(i + 1 + childPosition);
        }
        /// <summary>Stand-in: as the user taps child CHILDPOSITION of group GROUPPOSITION.</summary>
        public virtual bool PerformChildClick(int groupPosition, int childPosition) => Android.App.AndroidHost.OnUi(() =>
        {
            var args = new ChildClickEventArgs(this, GetChildView(groupPosition, childPosition), groupPosition, childPosition, 0);
            ChildClick?.Invoke(this, args);
            return args.Handled;
        });
        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id) : this(parent, clickedView, groupPosition, childPosition, id) { Handled = handled; }
            public ChildClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id) { Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; }
            public bool Handled { get; set; } public ExpandableListView Parent { get; } public View ClickedView { get; } public int GroupPosition { get; } public int ChildPosition { get; } public long Id { get; }
        }
    }

    public class Toast : Java.Lang.Object
    {
        public string Text { get; private set; }
        public ToastLength Duration { get; private set; }
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { Text = AndroidResources.String(resId), Duration = duration };
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text, Duration = duration };
        /// <summary>Shows nothing: the stand-in has no screen.</summary>
        public virtual void Show() { }
        public override string ToString() => "Toast \"" + Text + "\"";
    }
}

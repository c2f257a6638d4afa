// Stand-in for Mono.Android's Android.Content (+ .PM, .Res), Android.OS, Android.Net, Android.Provider,
// Android.Util, Android.Graphics (+ .Drawables), Android.Text and a few imported-only namespaces: the
// members the two Android parts call. Resources (strings, colors, layouts, menus) are read from the XML embedded in
// the app assemblies ("values/strings.xml", "layout/NAME.xml", ...); ids are named through the app's
// Resource class (the assembly attribute ResourceDesignerAttribute(IsApplication = true)).
// SharedPreferences persist one XML file per name under "<ApplicationData>/shared_prefs/".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Stands in for Android's Context and related types, reading resources from XML embedded in
    /// the app assemblies through reflection on its Resource classes, keeping preferences in XML
    /// files under ApplicationData, and handing activities and broadcasts to AndroidHost.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public virtual Resources Resources => Resources.Instance;
        public string GetText(int resId) => Resources.GetString(resId);
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => string.Format(Resources.GetString(resId), formatArgs);
        public virtual string PackageName => AndroidResources.PackageName;
        public virtual PackageManager PackageManager { get; } = new PackageManager();
        public virtual Context ApplicationContext => Application.Context;
        public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(this, intent, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// The mode argument is ignored; every name maps to one shared file-backed instance.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
        /// <summary>
        /// Always returns null, whereas Android returns the current sticky intent that matches the
        /// filter, if there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { AndroidHost.RegisterReceiver(this, receiver, filter); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => AndroidHost.UnregisterReceiver(receiver);
        public virtual void SendBroadcast(Intent intent) => AndroidHost.SendBroadcast(intent);
    }

    public class ContextWrapper : Context { }

    public enum FileCreationMode { Private = 0, Append = 32768 }

    [Flags]
    public enum ActivityFlags { NoHistory = 1073741824, NewTask = 268435456, ClearTask = 32768, GrantReadUriPermission = 1 }

    public interface IDialogInterface : Android.Runtime.IJavaObject { void Cancel(); void Dismiss(); }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionLocaleChanged = "android.intent.action.LOCALE_CHANGED";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string ActionMain = "android.intent.action.MAIN";

        public Intent() { }
        public Intent(string action) { Action = action; }
        /// <summary>
        /// The context is ignored and only the class is kept, whereas Android builds a
        /// ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }
        /// <summary>
        /// The copy leaves Type unset, whereas Android's copy constructor also copies the MIME
        /// type.
        /// </summary>
        public Intent(Intent o) { Action = o.Action; Component = o.Component; Data = o.Data; Flags = o.Flags; Extras.PutAll(o.Extras); }

        public virtual string Action { get; set; }
        /// <summary>The activity class this intent names (explicit intent).</summary>
        public Type Component { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public virtual Intent SetAction(string action) { Action = action; return this; }
        /// <summary>
        /// Leaves Type as it is, whereas Android's setData clears any type set earlier.
        /// </summary>
        public virtual Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public string Type { get; set; }
        public virtual Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public virtual Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public virtual Intent PutExtra(string name, long value) { Extras.Put(name, value); return this; }
        public virtual Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public virtual Intent PutExtra(string name, double value) { Extras.Put(name, value); return this; }
        public virtual Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public virtual Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public virtual Intent PutExtra(string name, IParcelable value) { Extras.Put(name, value); return this; }
        public virtual int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public virtual string GetStringExtra(string name) => Extras.GetString(name);
        public virtual IParcelable GetParcelableExtra(string name) => Extras.Get<IParcelable>(name, null);
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { _actions.Add(action); }
        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public string Name { get; set; }
    }

    public abstract class ContentProvider : Java.Lang.Object { }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool GetBoolean(string key, bool defValue);
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool Contains(string key);
        IDictionary<string, object> All { get; }
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>One preferences file per name: "&lt;ApplicationData&gt;/shared_prefs/NAME.xml", in Android's own format.</summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> _abertas = new Dictionary<string, SharedPreferences>();
        readonly string _arquivo;
        readonly Dictionary<string, object> _valores = new Dictionary<string, object>();

        public static SharedPreferences Get(string name)
        {
            var pasta = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "shared_prefs");
            var arquivo = Path.Combine(pasta, name + ".xml");
            lock (_abertas)
            {
                if (!_abertas.TryGetValue(arquivo, out var p)) _abertas[arquivo] = p = new SharedPreferences(arquivo);
                return p;
            }
        }

        SharedPreferences(string arquivo)
        {
            _arquivo = arquivo;
            if (!File.Exists(arquivo)) return;
            foreach (var e in XDocument.Load(arquivo).Root.Elements())
            {
                var nome = (string)e.Attribute("name");
                var valor = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": _valores[nome] = e.Value; break;
                    case "boolean": _valores[nome] = bool.Parse(valor); break;
                    case "int": _valores[nome] = int.Parse(valor, CultureInfo.InvariantCulture); break;
                    case "long": _valores[nome] = long.Parse(valor, CultureInfo.InvariantCulture); break;
                    case "float": _valores[nome] = float.Parse(valor, CultureInfo.InvariantCulture); break;
                }
            }
        }

        /// <summary>
        /// A stored value of another type gives the default here, whereas Android's getters throw
        /// ClassCastException.
        /// </summary>
        T Get<T>(string key, T def) { lock (_valores) return _valores.TryGetValue(key, out var v) && v is T t ? t : def; }
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public bool Contains(string key) { lock (_valores) return _valores.ContainsKey(key); }
        public IDictionary<string, object> All { get { lock (_valores) return new Dictionary<string, object>(_valores); } }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Grava(bool limpa, Dictionary<string, object> mudancas)
        {
            lock (_valores)
            {
                if (limpa) _valores.Clear();
                foreach (var m in mudancas)
                    if (m.Value == null) _valores.Remove(m.Key); else _valores[m.Key] = m.Value;
                var raiz = new XElement("map", _valores.Select(kv => kv.Value is string s
                    ? new XElement("string", new XAttribute("name", kv.Key), s)
                    : new XElement(kv.Value is bool ? "boolean" : kv.Value is int ? "int" : kv.Value is long ? "long" : "float",
                        new XAttribute("name", kv.Key), new XAttribute("value", Convert.ToString(kv.Value, CultureInfo.InvariantCulture).ToLowerInvariant()))));
                Directory.CreateDirectory(Path.GetDirectoryName(_arquivo));
                new XDocument(raiz).Save(_arquivo);
            }
        }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _p;
            Dictionary<string, object> _mudancas = new Dictionary<string, object>();
            bool _limpa;
            public Editor(SharedPreferences p) { _p = p; }
            ISharedPreferencesEditor Put(string k, object v) { _mudancas[k] = v; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public ISharedPreferencesEditor Clear() { _limpa = true; return this; }
            /// <summary>
            /// Writes the file synchronously and returns true; a failed write throws here, whereas
            /// Android returns false.
            /// </summary>
            public bool Commit() { _p.Grava(_limpa, _mudancas); _mudancas = new Dictionary<string, object>(); _limpa = false; return true; }
            /// <summary>
            /// Android's apply writes in the background; here it is the same synchronous write as
            /// Commit.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    [Flags] public enum PackageInfoFlags { Activities = 1 }
    public enum ScreenOrientation { Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's version: versionName/versionCode of the app's AndroidManifest.xml, else its assembly version.</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
            => new PackageInfo { PackageName = packageName, VersionName = AndroidResources.VersionName, VersionCode = AndroidResources.VersionCode };
    }
}

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        /// <summary>
        /// Density stays fixed at 1, whereas on Android it comes from the device's screen.
        /// </summary>
        public virtual Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { Density = 1f };
        public virtual string GetString(int id) => AndroidResources.String(id);
        public virtual string GetText(int id) => AndroidResources.String(id);
        public virtual int GetColor(int id) => AndroidResources.Color(id);
        /// <summary>
        /// Any id, including one with no drawable resource, gives an empty GradientDrawable that
        /// carries only the id, whereas Android loads the resource or throws NotFoundException.
        /// </summary>
        public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.GradientDrawable { ResourceId = id };
        public virtual Configuration Configuration { get; } = new Configuration();
    }

    public class Configuration : Java.Lang.Object { public Java.Util.Locale Locale => Java.Util.Locale.Default; }

    /// <summary>
    /// Reads the app's resources: names of ids through the Resource classes (assembly attribute
    /// ResourceDesignerAttribute, the IsApplication one first), texts and colors from the embedded
    /// "values/*.xml", layouts/menus from "layout/NAME.xml" / "menu/NAME.xml".
    /// </summary>
    static class AndroidResources
    {
        static Assembly _app;
        static Dictionary<string, string> _strings, _colors;
        static readonly object _trava = new object();

        internal static Assembly ApplicationAssembly
        {
            get
            {
                if (_app == null)
                {
                    _app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>()?.IsApplication == true);
                    if (_app != null) Android.Runtime.ResourceIdManager.UpdateIdValues();
                }
                return _app;
            }
            set { lock (_trava) { _app = value; _strings = null; _colors = null; } Android.Views.LayoutBuilder.Reset(); }
        }

        internal static Type ApplicationResourceType
        {
            get { var a = ApplicationAssembly; var at = a?.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>(); return at == null ? null : a.GetType(at.FullName); }
        }

        /// <summary>Assemblies with resources: the app first, then the libraries it references, then any other loaded one.</summary>
        internal static List<Assembly> ResourceAssemblies()
        {
            var lista = new List<Assembly>();
            var app = ApplicationAssembly;
            if (app != null)
            {
                lista.Add(app);
                foreach (var r in app.GetReferencedAssemblies())
                    try { lista.Add(Assembly.Load(r)); } catch { }
            }
            lista.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            return lista.Distinct().Where(a => a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>() != null).ToList();
        }

        static IEnumerable<Type> ResourceClasses(string kind)
        {
            foreach (var a in ResourceAssemblies())
            {
                var t = a.GetType(a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>().FullName);
                var n = t?.GetNestedType(kind);
                if (n != null) yield return n;
            }
        }

        /// <summary>Name of the resource of that kind ("String", "Layout", "Id", "Menu", "Color") and id.</summary>
        internal static string NameOf(string kind, int id)
        {
            foreach (var c in ResourceClasses(kind))
                foreach (var f in c.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (f.FieldType == typeof(int) && (int)f.GetValue(null) == id) return f.Name;
            return null;
        }

        internal static int? IdOf(string kind, string name)
        {
            foreach (var c in ResourceClasses(kind))
            {
                var f = c.GetField(name, BindingFlags.Public | BindingFlags.Static);
                if (f != null) return (int)f.GetValue(null);
            }
            return null;
        }

        /// <summary>Embedded resource "LOGICALNAME" (e.g. "layout/menu.xml") of the first assembly that has it.</summary>
        internal static XDocument Xml(string logicalName)
        {
            foreach (var a in ResourceAssemblies())
            {
                using var s = a.GetManifestResourceStream(logicalName);
                if (s != null) return XDocument.Load(s);
            }
            return null;
        }

        static Dictionary<string, string> Values(string element)
        {
            var d = new Dictionary<string, string>();
            foreach (var a in ResourceAssemblies().AsEnumerable().Reverse())
                foreach (var nome in a.GetManifestResourceNames().Where(n => n.StartsWith("values/") && n.EndsWith(".xml")))
                {
                    using var s = a.GetManifestResourceStream(nome);
                    foreach (var e in XDocument.Load(s).Root.Elements(element))
                        d[(string)e.Attribute("name")] = Unescape(e.Value);
                }
            return d;
        }

        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");

        internal static string String(int id)
        {
            var nome = NameOf("String", id) ?? throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            return StringByName(nome);
        }

        internal static string StringByName(string nome)
        {
            lock (_trava) _strings ??= Values("string");
            if (_strings.TryGetValue(nome, out var s)) return ResolveReference(s);
            throw new Android.Content.Res.Resources.NotFoundException("String resource " + nome);
        }

        /// <summary>"@string/x" → that text; anything else as is.</summary>
        internal static string ResolveReference(string valor)
        {
            if (valor != null && valor.StartsWith("@string/")) return StringByName(valor.Substring(8));
            return valor;
        }

        internal static int Color(int id)
        {
            var nome = NameOf("Color", id);
            lock (_trava) _colors ??= Values("color");
            if (nome != null && _colors.TryGetValue(nome, out var c))
            {
                while (c.StartsWith("@color/") && _colors.TryGetValue(c.Substring(7), out var c2)) c = c2;
                try { return Android.Graphics.Color.ParseColor(c.Trim()); } catch (ArgumentException) { }
            }
            // An unknown id or an unparsable value gives this fixed color, whereas Android's
            // getColor throws Resources.NotFoundException.
            return unchecked((int)0xFF808080);
        }

        static XDocument Manifest()
        {
            var a = ApplicationAssembly;
            using var s = a?.GetManifestResourceStream("AndroidManifest.xml");
            return s == null ? null : XDocument.Load(s);
        }

        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        internal static string PackageName => (string)Manifest()?.Root.Attribute("package") ?? ApplicationAssembly?.GetName().Name.ToLowerInvariant() ?? "app";
        internal static string VersionName => (string)Manifest()?.Root.Attribute(AndroidNs + "versionName") ?? ApplicationAssembly?.GetName().Version?.ToString(3) ?? "1.0";
        internal static int VersionCode => int.TryParse((string)Manifest()?.Root.Attribute(AndroidNs + "versionCode"), out var v) ? v : 1;
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }
    }
}

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject { }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _v = new Dictionary<string, object>();
        public Bundle() { }
        internal void Put(string k, object v) => _v[k] = v;
        internal T Get<T>(string k, T def) => _v.TryGetValue(k, out var v) && v is T t ? t : def;
        public bool ContainsKey(string key) => _v.ContainsKey(key);
        public void PutAll(Bundle b) { foreach (var kv in b._v) _v[kv.Key] = kv.Value; }
        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public object Get(string key) => _v.TryGetValue(key, out var v) ? v : null;
    }

    public enum BuildVersionCodes { JellyBean = 16, Lollipop = 21, M = 23, N = 24, O = 26, P = 28 }

    public class Build : Java.Lang.Object
    {
        public static string Serial => "STANDIN" + System.Environment.MachineName.ToUpperInvariant();
        public class VERSION : Java.Lang.Object
        {
            /// <summary>The Android version the stand-in plays (Nougat, API 24).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.N;
            public static string Release => "7.0";
        }
    }

    public class Environment : Java.Lang.Object
    {
        public static string DirectoryDownloads => "Download";
        /// <summary>"&lt;ApplicationData&gt;/external": the device's shared storage.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get { var d = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "external"); Directory.CreateDirectory(d); return new Java.IO.File(d); }
        }
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var d = Path.Combine(ExternalStorageDirectory.Path, type); Directory.CreateDirectory(d); return new Java.IO.File(d);
        }
    }

    public class SystemClock : Java.Lang.Object
    {
        static readonly System.Diagnostics.Stopwatch _relogio = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>
        /// Counts from the first use of this class in the process, whereas Android counts from
        /// device boot.
        /// </summary>
        public static long ElapsedRealtime() => _relogio.ElapsedMilliseconds;
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public abstract string Path { get; }
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);
        public static Uri FromParts(string scheme, string ssp, string fragment) => new StringUri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));

        class StringUri : Uri
        {
            readonly string _s;
            public StringUri(string s) { _s = s; }
            public override string Path => System.Uri.TryCreate(_s, UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : _s;
            public override string ToString() => _s;
        }
    }
}

namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Util
{
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(int r, int g, int b) : this(255, r, g, b) { }
        public Color(int a, int r, int g, int b) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte B => (byte)_argb;
        public static implicit operator int(Color c) => c._argb;
        public static Color ParseColor(string colorString)
        {
            // Only 6 or 8 hex digits are accepted, and a missing '#' is tolerated. Android also
            // accepts color names such as "red", and it treats a string without '#' as a name.
            var s = colorString.TrimStart('#');
            if (s.Length != 6 && s.Length != 8) throw new ArgumentException("Unknown color " + colorString);
            var v = uint.Parse(s, NumberStyles.HexNumber);
            if (s.Length == 6) v |= 0xFF000000;
            return new Color(unchecked((int)v));
        }
        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public class Paint : Java.Lang.Object { public Color Color { get; set; } }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Enum
        {
            public static Mode SrcIn { get; } = new Mode();
        }
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left, Top, Right, Bottom;
        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class RectF : Java.Lang.Object
    {
        /// <summary>
        /// The coordinates are dropped, whereas Android's RectF stores them in its fields.
        /// </summary>
        public RectF(float left, float top, float right, float bottom) { }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// Keeps only the size, ignoring the config and holding no pixels.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap { Width = width, Height = height };
        public sealed class Config : Java.Lang.Enum
        {
            public static Config Argb8888 { get; } = new Config();
        }
    }

    /// <summary>Draws nothing: the stand-in has no screen.</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas() { }
        public Canvas(Bitmap bitmap) { Width = bitmap.Width; Height = bitmap.Height; }
        public virtual int Width { get; }
        public virtual int Height { get; }
        public virtual void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public virtual void DrawRect(RectF rect, Paint paint) { }
        public virtual void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A placeholder image: keeps bounds (and the resource id it came from), draws nothing.</summary>
    public abstract class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public Rect Bounds { get; set; } = new Rect();
        public virtual Drawable Mutate() => this;
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public virtual void Draw(Canvas canvas) { }
        /// <summary>
        /// The filter is ignored, whereas Android tints the drawing with it.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        /// <summary>
        /// The stroke is ignored, whereas Android's GradientDrawable draws an outline of that width
        /// and color.
        /// </summary>
        public virtual void SetStroke(int width, Color color) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}

namespace Android.Text
{
    public interface INoCopySpan : Android.Runtime.IJavaObject { }
    public interface IEditable : Java.Lang.ICharSequence { }

    public interface ITextWatcher : INoCopySpan
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    [Flags] public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagDecimal = 8192, TextVariationPassword = 128 }

    class Editable : Java.Lang.Object, IEditable
    {
        readonly string _s;
        public Editable(string s) { _s = s ?? ""; }
        public int Length() => _s.Length;
        public IEnumerator<char> GetEnumerator() => _s.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _s.GetEnumerator();
        public override string ToString() => _s;
    }
}

// Namespaces the app imports without calling anything of them.
namespace Android.Telephony { public class TelephonyManager : Java.Lang.Object { } }
namespace Android.Opengl { public class GLES20 : Java.Lang.Object { } }
namespace Android.Locations { public class LocationManager : Java.Lang.Object { } }
namespace Android.Views.Animations { public abstract class Animation : Java.Lang.Object { } }

// Stand-in for MvvmCross 4's binding layer on Android (MvvmCross.Binding.BindingContext,
// MvvmCross.Binding.Droid.BindingContext, MvvmCross.Binding.Droid.Views) and the Visibility plugin
// (MvvmCross.Plugins.Visibility): a small binding engine. Bindings come from layout XML
// (local:MvxBind="Target Path, Converter=Name, ConverterParameter=x, Mode=TwoWay; ...") and from the fluent
// API (CreateBinding(view).For(...).To(...).Apply(), CreateBindingSet). Source = the
// binding context's DataContext (the view model, or the item for list templates), followed through
// INotifyPropertyChanged along the path. Targets: Click/LongClick (ICommand, Enabled follows CanExecute),
// Visibility/Visible/Hidden, Text (two-way on EditText), Checked (two-way), Query (two-way on SearchView),
// any other property of the view by name (ItemsSource, ItemClick, Enabled, Refreshing, ...), or an event of
// the view that runs an ICommand. Converters are found by class name less "ValueConverter"/"Converter"
// among IMvxValueConverter classes of the loaded assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer { object DataContext { get; set; } }

    public interface IMvxBindingContext : IMvxDataConsumer
    {
        event EventHandler DataContextChanged;
        void RegisterBinding(object target, IDisposable binding);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner { IMvxBindingContext BindingContext { get; set; } }

    public class MvxBindingContext : IMvxBindingContext
    {
        object _dataContext;
        readonly List<(object target, IDisposable binding)> _bindings = new List<(object, IDisposable)>();
        public MvxBindingContext(object dataContext = null) { _dataContext = dataContext; }
        public event EventHandler DataContextChanged;
        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var b in _bindings.ToList()) (b.binding as MvvmCross.Binding.Droid.Vinculo)?.SetSource(value);
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public void RegisterBinding(object target, IDisposable binding)
        {
            _bindings.Add((target, binding));
            (binding as MvvmCross.Binding.Droid.Vinculo)?.SetSource(_dataContext);
        }
        public void ClearAllBindings() { foreach (var b in _bindings) b.binding.Dispose(); _bindings.Clear(); }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner contextOwner, TTarget target) where TTarget : class
            => new MvxFluentBindingDescription<TTarget>(contextOwner, target);
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget contextOwner) where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(contextOwner);
        public static void ClearAllBindings(this IMvxBindingContextOwner owner) => owner.BindingContext?.ClearAllBindings();
    }

    public class MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        protected readonly IMvxBindingContextOwner Owner;
        protected readonly TTarget Target;
        protected string TargetName, SourcePath, ConverterName;
        protected IMvxValueConverter Converter;
        protected object ConverterParameter, Fallback;
        protected MvxBindingMode BindingMode;
        protected MvxBaseFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) { Owner = owner; Target = target; }
        public void Apply()
        {
            var conv = Converter ?? (ConverterName == null ? null : MvvmCross.Binding.Droid.BindingEngine.FindConverter(ConverterName));
            var b = new MvvmCross.Binding.Droid.Vinculo(Target, TargetName ?? MvvmCross.Binding.Droid.BindingEngine.DefaultTarget(Target), SourcePath, conv, ConverterParameter, BindingMode, Fallback);
            Owner.BindingContext.RegisterBinding(Target, b);
        }
        /// <summary>
        /// Only a chain of member accesses, after an optional conversion such as boxing, becomes
        /// the dotted path, and the walk stops at anything else. So x =&gt; x.Items[0].Name gives
        /// just "Name", because the indexer call ends the walk and Items is dropped, while
        /// MvvmCross's expression parser also accepts indexers. Example: v =&gt; v.Foo.Bar gives
        /// "Foo.Bar".
        /// </summary>
        internal static string Path(LambdaExpression e)
        {
            var partes = new List<string>();
            var corpo = e.Body is UnaryExpression u ? u.Operand : e.Body;
            while (corpo is MemberExpression m) { partes.Insert(0, m.Member.Name); corpo = m.Expression; }
            return string.Join(".", partes);
        }
    }

    public class MvxFluentBindingDescription<TTarget> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) : base(owner, target) { }
        public MvxFluentBindingDescription<TTarget> For(string targetPropertyName) { TargetName = targetPropertyName; return this; }
        public MvxFluentBindingDescription<TTarget> For(Expression<Func<TTarget, object>> targetPropertyPath) { TargetName = Path(targetPropertyPath); return this; }
        public MvxFluentBindingDescription<TTarget> To(string sourcePropertyPath) { SourcePath = sourcePropertyPath; return this; }
        public MvxFluentBindingDescription<TTarget> To<TSource>(Expression<Func<TSource, object>> sourceProperty) { SourcePath = Path(sourceProperty); return this; }
        public MvxFluentBindingDescription<TTarget> Mode(MvxBindingMode mode) { BindingMode = mode; return this; }
        public MvxFluentBindingDescription<TTarget> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget> OneTime() => Mode(MvxBindingMode.OneTime);
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) : base(owner, target) { }
        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) { SourcePath = Path(sourceProperty); return this; }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget _owner;
        readonly List<Action> _aplicar = new List<Action>();
        public MvxFluentBindingDescriptionSet(TOwningTarget owner) { _owner = owner; }
        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var d = new MvxFluentBindingDescription<TChildTarget, TSource>(_owner, childTarget);
            _aplicar.Add(d.Apply);
            return d;
        }
        public void Apply() { foreach (var a in _aplicar) a(); _aplicar.Clear(); }
    }
}

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxLayoutInflaterHolder { LayoutInflater LayoutInflater { get; } }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    /// <summary>Inflates layouts and binds their MvxBind attributes against this context's DataContext.</summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        readonly Context _context;
        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null) : base(source)
        { _context = droidContext; LayoutInflaterHolder = layoutInflaterHolder; }
        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        Context Contexto => LayoutInflaterHolder?.LayoutInflater?.Context ?? _context ?? Android.App.Application.Context;
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => LayoutBuilderBridge.Inflate(Contexto, resourceId, viewGroup, attachToRoot, this);
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup);
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup, attachToRoot);
    }

    static class LayoutBuilderBridge
    {
        internal static View Inflate(Context c, int id, ViewGroup g, bool attach, object bc) => Android.Views.LayoutInflaterBinding.Inflate(c, id, g, attach, bc);
    }
}

namespace Android.Views
{
    static class LayoutInflaterBinding
    {
        internal static View Inflate(Android.Content.Context c, int id, ViewGroup g, bool attach, object bc) => LayoutBuilder.Inflate(c, id, g, attach, bc);
        internal static int? TemplateId(IAttributeSet attrs, string name)
        {
            var v = attrs?.GetAttributeValue(null, name);
            return v == null ? (int?)null : Android.Content.Res.AndroidResources.IdOf("Layout", v.Substring(v.IndexOf('/') + 1));
        }
    }
}

namespace MvvmCross.Binding.Droid
{
    /// <summary>One binding: source path on the DataContext → target property/event of the view (and back when two-way).</summary>
    class Vinculo : IDisposable
    {
        readonly object _alvo;
        readonly string _alvoNome, _caminho;
        readonly IMvxValueConverter _conversor;
        readonly object _parametro, _reserva;
        readonly MvxBindingMode _modo;
        object _fonte;
        readonly List<(INotifyPropertyChanged npc, PropertyChangedEventHandler h)> _assinaturas = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        ICommand _comando;
        bool _escutandoAlvo, _atualizando;
        EventHandler _podeExecutar;

        public Vinculo(object alvo, string alvoNome, string caminho, IMvxValueConverter conversor, object parametro, MvxBindingMode modo, object reserva)
        {
            _alvo = alvo; _alvoNome = alvoNome; _caminho = (caminho ?? "").Trim(); _conversor = conversor; _parametro = parametro; _reserva = reserva;
            _modo = modo != MvxBindingMode.Default ? modo : BindingEngine.IsTwoWayDefault(alvo, alvoNome) ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;
        }

        /// <summary>
        /// The path is split only on dots, so a step such as Items[0] is looked up as a property
        /// with that whole name and reads as null, while MvvmCross source paths accept indexers.
        /// </summary>
        string[] Partes => _caminho == "" || _caminho == "." ? new string[0] : _caminho.Split('.');

        public void SetSource(object fonte)
        {
            Desassina();
            _fonte = fonte;
            if (_modo != MvxBindingMode.OneTime && _modo != MvxBindingMode.OneWayToSource) Assina();
            if (_modo == MvxBindingMode.TwoWay || _modo == MvxBindingMode.OneWayToSource) EscutaAlvo();
            if (_modo != MvxBindingMode.OneWayToSource) AtualizaAlvo();
        }

        void Assina()
        {
            object atual = _fonte;
            foreach (var parte in Partes)
            {
                if (atual is INotifyPropertyChanged npc)
                {
                    var nome = parte;
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nome) { Desassina(); Assina(); AtualizaAlvo(); }
                    };
                    npc.PropertyChanged += h;
                    _assinaturas.Add((npc, h));
                }
                atual = atual == null ? null : Ler(atual, parte);
            }
        }

        void Desassina() { foreach (var (npc, h) in _assinaturas) npc.PropertyChanged -= h; _assinaturas.Clear(); }

        // A getter that throws reads as null (MvvmCross logs such a binding and goes on).
        static object Ler(object o, string nome)
        {
            var p = o.GetType().GetProperty(nome, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (p != null)
            {
                try { return p.GetIndexParameters().Length == 0 ? p.GetValue(o) : null; }
                catch (TargetInvocationException e) { Console.WriteLine($"MvxBind: {o.GetType().Name}.{nome} threw {e.InnerException?.GetType().Name}"); return null; }
            }
            var f = o.GetType().GetField(nome, BindingFlags.Public | BindingFlags.Instance);
            return f?.GetValue(o);
        }

        object ValorFonte()
        {
            object atual = _fonte;
            foreach (var parte in Partes) { if (atual == null) return _reserva; atual = Ler(atual, parte); }
            return atual;
        }

        void AtualizaAlvo()
        {
            if (_atualizando) return;
            _atualizando = true;
            try
            {
                var valor = ValorFonte();
                if (_conversor != null) valor = _conversor.Convert(valor, BindingEngine.TargetType(_alvo, _alvoNome), _parametro, CultureInfo.CurrentUICulture);
                Aplica(valor);
            }
            // As MvvmCross: a converter or target that throws leaves the view as it was, and the binding is logged.
            catch (Exception e) { Console.WriteLine($"MvxBind: {_alvoNome} {_caminho} on {_alvo}: {e.GetType().Name}: {e.Message}"); }
            finally { _atualizando = false; }
        }

        void Aplica(object valor)
        {
            var view = _alvo as View;
            switch (_alvoNome)
            {
                case "Click" when view != null:
                case "LongClick" when view != null:
                    DefineComando(valor as ICommand);
                    return;
                case "Visibility" when view != null:
                    view.Visibility = valor is ViewStates vs ? vs : BindingEngine.IsTrue(valor) ? ViewStates.Visible : ViewStates.Gone;
                    return;
                case "Visible" when view != null:
                    view.Visibility = BindingEngine.IsTrue(valor) ? ViewStates.Visible : ViewStates.Gone;
                    return;
                case "Hidden" when view != null:
                    view.Visibility = BindingEngine.IsTrue(valor) ? ViewStates.Gone : ViewStates.Visible;
                    return;
                case "Text" when _alvo is TextView tv:
                    tv.Text = valor is IFormattable fm ? fm.ToString(null, CultureInfo.CurrentCulture) : valor?.ToString() ?? "";
                    return;
            }
            var prop = _alvo.GetType().GetProperty(_alvoNome, BindingFlags.Public | BindingFlags.Instance);
            if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
            {
                prop.SetValue(_alvo, BindingEngine.ChangeType(valor, prop.PropertyType));
                return;
            }
            var evento = _alvo.GetType().GetEvent(_alvoNome, BindingFlags.Public | BindingFlags.Instance);
            if (evento != null) { DefineComando(valor as ICommand); return; }
            Console.WriteLine($"MvxBind: no target '{_alvoNome}' on {_alvo.GetType().Name}");
        }

        // Click/LongClick and other events run the bound command; the view's Enabled follows CanExecute.
        void DefineComando(ICommand comando)
        {
            if (_comando == null && comando != null)
            {
                var evento = _alvo.GetType().GetEvent(_alvoNome, BindingFlags.Public | BindingFlags.Instance);
                var invoke = evento.EventHandlerType.GetMethod("Invoke");
                var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                var corpo = Expression.Call(Expression.Constant(this), typeof(Vinculo).GetMethod(nameof(Executa), BindingFlags.NonPublic | BindingFlags.Instance));
                evento.AddEventHandler(_alvo, Expression.Lambda(evento.EventHandlerType, corpo, ps).Compile());
            }
            if (_comando != null && _podeExecutar != null) _comando.CanExecuteChanged -= _podeExecutar;
            _comando = comando;
            if (_comando != null && _alvo is View v && (_alvoNome == "Click"))
            {
                _podeExecutar = (s, e) => v.Enabled = _comando.CanExecute(_parametro);
                _comando.CanExecuteChanged += _podeExecutar;
                v.Enabled = _comando.CanExecute(_parametro);
            }
        }

        void Executa()
        {
            var c = _comando;
            if (c != null && c.CanExecute(_parametro)) c.Execute(_parametro);
        }

        void EscutaAlvo()
        {
            if (_escutandoAlvo) return;
            _escutandoAlvo = true;
            switch (_alvo)
            {
                case Android.Support.V7.Widget.SearchView sv when _alvoNome == "Query": sv.QueryTextChange += (s, e) => AtualizaFonte(sv.Query); break;
                case TextView tv when _alvoNome == "Text": tv.AfterTextChanged += (s, e) => AtualizaFonte(tv.Text); break;
                case CompoundButton cb when _alvoNome == "Checked": cb.CheckedChange += (s, e) => AtualizaFonte(cb.Checked); break;
                case Android.Support.V4.Widget.SwipeRefreshLayout sr when _alvoNome == "Refreshing": sr.Refresh += (s, e) => AtualizaFonte(sr.Refreshing); break;
                case MvvmCross.Binding.Droid.Views.MvxSpinner sp when _alvoNome == "SelectedItem": sp.SelectedItemChanged += (s, e) => AtualizaFonte(sp.SelectedItem); break;
                case MvvmCross.Binding.Droid.Views.MvxListView lv when _alvoNome == "SelectedItem": lv.SelectedItemChanged += (s, e) => AtualizaFonte(lv.SelectedItem); break;
            }
        }

        void AtualizaFonte(object valorAlvo)
        {
            if (_atualizando || _fonte == null) return;
            var partes = Partes;
            if (partes.Length == 0) return;
            object dono = _fonte;
            for (int i = 0; i < partes.Length - 1; i++) { dono = Ler(dono, partes[i]); if (dono == null) return; }
            var prop = dono.GetType().GetProperty(partes[partes.Length - 1], BindingFlags.Public | BindingFlags.Instance);
            if (prop == null || !prop.CanWrite) return;
            object valor = valorAlvo;
            if (_conversor != null)
            {
                try { valor = _conversor.ConvertBack(valorAlvo, prop.PropertyType, _parametro, CultureInfo.CurrentUICulture); }
                catch (NotImplementedException) { return; }
            }
            _atualizando = true;
            try { prop.SetValue(dono, BindingEngine.ChangeType(valor, prop.PropertyType)); }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { }
            finally { _atualizando = false; }
        }

        public void Dispose() { Desassina(); _fonte = null; }
    }

    static class BindingEngine
    {
        static readonly Dictionary<string, IMvxValueConverter> _conversores = new Dictionary<string, IMvxValueConverter>(StringComparer.Ordinal);
        static readonly HashSet<Assembly> _lidas = new HashSet<Assembly>();

        /// <summary>Creates the MvxBind bindings of the views just inflated, in the given binding context.</summary>
        internal static void BindViews(IEnumerable<View> views, object bindingContext)
        {
            var contexto = (IMvxBindingContext)bindingContext;
            foreach (var v in views)
            {
                if (v.XmlAttributes == null || !v.XmlAttributes.TryGetValue("MvxBind", out var texto)) continue;
                foreach (var d in Parse(texto))
                    contexto.RegisterBinding(v, new Vinculo(v, d.alvo, d.caminho, d.conversor == null ? null : FindConverter(d.conversor), d.parametro, d.modo, d.reserva));
            }
        }

        static IEnumerable<(string alvo, string caminho, string conversor, object parametro, MvxBindingMode modo, object reserva)> Parse(string texto)
        {
            foreach (var parte in texto.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var espaco = parte.IndexOf(' ');
                var alvo = espaco < 0 ? parte : parte.Substring(0, espaco);
                var resto = espaco < 0 ? "" : parte.Substring(espaco + 1);
                // Commas are split without regard to quotes or parentheses. So
                // ConverterParameter='a,b' gives the parameter "a", and the piece b' is dropped
                // because it has no '=' and is not first. Nested converter expressions are not
                // understood either, unlike MvvmCross's parser, which keeps quoted text whole.
                var itens = resto.Split(',').Select(x => x.Trim()).ToList();
                string caminho = itens.Count > 0 && !itens[0].Contains('=') ? itens[0] : "";
                string conversor = null; object parametro = null, reserva = null; var modo = MvxBindingMode.Default;
                foreach (var kv in itens.Where(x => x.Contains('=')))
                {
                    var i = kv.IndexOf('=');
                    var chave = kv.Substring(0, i).Trim();
                    // Every value stays a string, with surrounding quotes stripped:
                    // ConverterParameter=1 reaches the converter as "1" and FallbackValue=true as
                    // "true", where MvvmCross reads unquoted numbers and booleans as typed values.
                    var valor = kv.Substring(i + 1).Trim().Trim('\'', '"');
                    switch (chave)
                    {
                        case "Converter": conversor = valor; break;
                        case "ConverterParameter": parametro = valor; break;
                        case "FallbackValue": reserva = valor; break;
                        case "Mode": modo = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), valor); break;
                    }
                }
                yield return (alvo, caminho, conversor, parametro, modo, reserva);
            }
        }

        internal static IMvxValueConverter FindConverter(string nome)
        {
            lock (_conversores)
            {
                if (_conversores.TryGetValue(nome, out var c)) return c;
                // Converters are found by scanning each non-dynamic loaded assembly not yet
                // scanned, on the first lookup and again on each miss, so one in an assembly
                // loaded later is still found. MvvmCross instead registers converters from the
                // assemblies its setup names. When two classes reduce to the same name, the first
                // one found keeps it.
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !_lidas.Contains(a)))
                {
                    _lidas.Add(a);
                    Type[] tipos;
                    try { tipos = a.GetTypes(); } catch (ReflectionTypeLoadException e) { tipos = e.Types.Where(t => t != null).ToArray(); } catch { continue; }
                    foreach (var t in tipos.Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null))
                    {
                        var n = t.Name.EndsWith("ValueConverter") ? t.Name.Substring(0, t.Name.Length - 14) : t.Name.EndsWith("Converter") ? t.Name.Substring(0, t.Name.Length - 9) : t.Name;
                        if (n.StartsWith("Mvx") && t.Namespace == "MvvmCross.Plugins.Visibility") n = n.Substring(3);
                        if (!_conversores.ContainsKey(n)) _conversores[n] = (IMvxValueConverter)Activator.CreateInstance(t);
                    }
                }
                if (_conversores.TryGetValue(nome, out c)) return c;
            }
            Console.WriteLine("MvxBind: no converter " + nome);
            return null;
        }

        internal static string DefaultTarget(object alvo) => alvo is TextView ? "Text" : alvo is CompoundButton ? "Checked" : "Text";

        internal static bool IsTwoWayDefault(object alvo, string nome) =>
            (alvo is EditText && nome == "Text") || (alvo is CompoundButton && nome == "Checked") || (alvo is Android.Support.V7.Widget.SearchView && nome == "Query")
            || nome == "SelectedItem" || (alvo is Android.Support.V4.Widget.SwipeRefreshLayout && nome == "Refreshing");

        internal static Type TargetType(object alvo, string nome) =>
            nome == "Visibility" || nome == "Visible" || nome == "Hidden" ? typeof(ViewStates)
            : alvo.GetType().GetProperty(nome, BindingFlags.Public | BindingFlags.Instance)?.PropertyType ?? typeof(object);

        internal static bool IsTrue(object v) => v switch
        {
            null => false,
            bool b => b,
            int i => i > 0,
            long l => l > 0,
            double d => d > 0,
            string s => s.Length > 0,
            _ => true,
        };

        internal static object ChangeType(object valor, Type tipo)
        {
            if (valor == null) return tipo.IsValueType && Nullable.GetUnderlyingType(tipo) == null ? Activator.CreateInstance(tipo) : null;
            if (tipo.IsInstanceOfType(valor)) return valor;
            if (tipo == typeof(string)) return valor.ToString();
            var t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (valor is string s && s.Length == 0 && t != typeof(string)) return tipo == t ? Activator.CreateInstance(t) : null;
            if (t.IsEnum) return valor is string es ? Enum.Parse(t, es) : Enum.ToObject(t, valor);
            return Convert.ChangeType(valor, t, CultureInfo.CurrentCulture);
        }
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
    {
        int ItemTemplateId { get; set; }
        IEnumerable ItemsSource { get; set; }
        object GetRawItem(int position);
    }

    /// <summary>A row: the template inflated with its own binding context whose DataContext is the item.</summary>
    public class MvxListItemView : FrameLayout, IMvxBindingContextOwner, IMvxDataConsumer
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder holder, object dataContext, int templateId) : base(context)
        {
            BindingContext = new MvxAndroidBindingContext(context, holder, dataContext);
            TemplateId = templateId;
            if (templateId != 0) ((IMvxAndroidBindingContext)BindingContext).BindingInflate(templateId, this, true);
        }
        public IMvxBindingContext BindingContext { get; set; }
        public int TemplateId { get; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }

    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        IEnumerable _itens;
        public MvxAdapter(Context context) : this(context, null) { }
        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext) { Context = context; BindingContext = bindingContext; }
        protected Context Context { get; }
        protected IMvxAndroidBindingContext BindingContext { get; }
        public virtual int ItemTemplateId { get; set; }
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
        void Mudou(object s, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
        internal List<object> Lista => _itens?.Cast<object>().ToList() ?? new List<object>();
        public override int Count => Lista.Count;
        public virtual object GetRawItem(int position) { var l = Lista; return position >= 0 && position < l.Count ? l[position] : null; }
        /// <summary>
        /// GetItem always gives null in this stub, where MvvmCross's MvxAdapter wraps the raw item
        /// in a Java object. Code that wants the item must call GetRawItem.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => GetBindableView(convertView, GetRawItem(position), ItemTemplateId);
        protected virtual View GetBindableView(View convertView, object dataContext, int templateId)
        {
            if (convertView is MvxListItemView v && v.TemplateId == templateId) { v.DataContext = dataContext; return v; }
            return new MvxListItemView(Context, BindingContext?.LayoutInflaterHolder, dataContext, templateId);
        }
    }

    public class MvxExpandableListAdapter : MvxAdapter, IExpandableListAdapter
    {
        public MvxExpandableListAdapter(Context context) : base(context) { }
        public MvxExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }
        public int GroupTemplateId { get; set; }
        public int GroupCount => Count;
        IEnumerable Grupo(int g) => GetRawItem(g) as IEnumerable;
        public int GetChildrenCount(int groupPosition) => Grupo(groupPosition)?.Cast<object>().Count() ?? 0;
        public object GetRawItem(int groupPosition, int position) => Grupo(groupPosition)?.Cast<object>().ElementAtOrDefault(position);
        public virtual View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent) => GetBindableView(convertView, GetRawItem(groupPosition), GroupTemplateId);
        public virtual View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) => GetBindableView(convertView, GetRawItem(groupPosition, childPosition), ItemTemplateId);
    }

    /// <summary>ItemClick runs with the clicked item (PerformItemClick(n)); the adapter keeps ItemsSource and the template when replaced.</summary>
    public class MvxListView : ListView
    {
        object _selecionado;
        public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }
        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {
            adapter.ItemTemplateId = LayoutInflaterBinding.TemplateId(attrs, "MvxItemTemplate") ?? 0;
            Adapter = adapter;
            base.ItemClick += (s, e) =>
            {
                var item = Adapter?.GetRawItem(e.Position);
                SelectedItem = item;
                if (ItemClick != null && ItemClick.CanExecute(item)) ItemClick.Execute(item);
            };
            base.ItemLongClick += (s, e) => { var item = Adapter?.GetRawItem(e.Position); if (ItemLongClick?.CanExecute(item) == true) ItemLongClick.Execute(item); };
        }
        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set
            {
                var velho = Adapter;
                if (velho != null && value != null)
                {
                    if (value.ItemTemplateId == 0) value.ItemTemplateId = velho.ItemTemplateId;
                    if (value.ItemsSource == null) value.ItemsSource = velho.ItemsSource;
                }
                base.Adapter = value;
            }
        }
        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter.ItemTemplateId; set => Adapter.ItemTemplateId = value; }
        public new ICommand ItemClick { get; set; }
        public new ICommand ItemLongClick { get; set; }
        public event EventHandler SelectedItemChanged;
        public object SelectedItem { get => _selecionado; set { _selecionado = value; SelectedItemChanged?.Invoke(this, EventArgs.Empty); } }
    }

    public class MvxSpinner : Spinner
    {
        object _selecionado;
        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var a = new MvxAdapter(context) { ItemTemplateId = LayoutInflaterBinding.TemplateId(attrs, "MvxItemTemplate") ?? 0 };
            base.Adapter = a;
            ItemSelected += (s, e) => SelectedItem = a.GetRawItem(e.Position);
        }
        public IEnumerable ItemsSource { get => ((MvxAdapter)base.Adapter).ItemsSource; set => ((MvxAdapter)base.Adapter).ItemsSource = value; }
        public event EventHandler SelectedItemChanged;
        public object SelectedItem { get => _selecionado; set { if (Equals(_selecionado, value)) return; _selecionado = value; SelectedItemChanged?.Invoke(this, EventArgs.Empty); } }
    }

    /// <summary>All groups expanded; a run clicks child c of group g with PerformChildClick(g, c), which runs ItemClick with that child.</summary>
    public class MvxExpandableListView : ExpandableListView
    {
        public MvxExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetAdapter(new MvxExpandableListAdapter(context)
            {
                ItemTemplateId = LayoutInflaterBinding.TemplateId(attrs, "MvxItemTemplate") ?? 0,
                GroupTemplateId = LayoutInflaterBinding.TemplateId(attrs, "MvxGroupItemTemplate") ?? 0,
            });
            ChildClick += (s, e) =>
            {
                var item = ThisAdapter?.GetRawItem(e.GroupPosition, e.ChildPosition);
                if (ItemClick != null && ItemClick.CanExecute(item)) { ItemClick.Execute(item); e.Handled = true; }
            };
        }
        public MvxExpandableListAdapter ThisAdapter => ExpandableListAdapter as MvxExpandableListAdapter;
        public override void SetAdapter(IExpandableListAdapter adapter)
        {
            var velho = ThisAdapter;
            if (velho != null && adapter is MvxExpandableListAdapter novo)
            {
                if (novo.ItemTemplateId == 0) novo.ItemTemplateId = velho.ItemTemplateId;
                if (novo.GroupTemplateId == 0) novo.GroupTemplateId = velho.GroupTemplateId;
                if (novo.ItemsSource == null && velho.ItemsSource != null) { base.SetAdapter(adapter); novo.ItemsSource = velho.ItemsSource; return; }
            }
            base.SetAdapter(adapter);
        }
        public virtual IEnumerable ItemsSource { get => ThisAdapter?.ItemsSource; set => ThisAdapter.ItemsSource = value; }
        public new ICommand ItemClick { get; set; }
    }
}

namespace MvvmCross.Plugins.Visibility
{
    /// <summary>true / non-null / non-empty / positive → Visible, else Gone (returns the Android ViewStates directly).</summary>
    public class MvxVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => MvvmCross.Binding.Droid.BindingEngine.IsTrue(value) ? ViewStates.Visible : ViewStates.Gone;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class MvxInvertedVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => MvvmCross.Binding.Droid.BindingEngine.IsTrue(value) ? ViewStates.Gone : ViewStates.Visible;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class PluginLoader : MvvmCross.Platform.Plugins.IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        /// <summary>
        /// EnsureLoaded does nothing here, unlike the plugin's loader, which loads the plugin
        /// through MvvmCross's plugin manager. The two visibility converters are found instead by
        /// FindConverter's assembly scan as "Visibility" and "InvertedVisibility": the
        /// "ValueConverter" suffix is cut, then the "Mvx" prefix is dropped for this namespace.
        /// </summary>
        public void EnsureLoaded() { }
    }
}

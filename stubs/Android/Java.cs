// Stand-in for Mono.Android's Java.* bindings and Android.Runtime (Xamarin.Android interop): the
// members the two Android parts call. Java objects are plain .NET objects here; Java exceptions are .NET exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Marks the generated Resource class of an assembly (Resource.designer.cs).</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    /// <summary>As Xamarin does at start: the application's Resource.UpdateIdValues() copies its ids into the libraries' Resource fields.</summary>
    public static class ResourceIdManager
    {
        static bool _feito;
        public static void UpdateIdValues()
        {
            if (_feito) return;
            var tipo = Android.Content.Res.AndroidResources.ApplicationResourceType;
            var metodo = tipo?.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (metodo != null) { _feito = true; metodo.Invoke(null, null); }
        }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>
        /// Handle is always IntPtr.Zero in this stub, while in Xamarin.Android it is the JNI
        /// reference of the peer Java object, non-zero while that object is alive.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        protected virtual void JavaFinalize() { }
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// Dispose does nothing here, while Xamarin.Android releases the JNI reference.
        /// Dispose(true) still reaches overrides, so a subclass's own cleanup runs.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(string s) => s == null ? null : new String(s);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _s;
        public String(string s) { _s = s ?? ""; }
        public override string ToString() => _s;
        public int Length() => _s.Length;
        public IEnumerator<char> GetEnumerator() => _s.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _s.GetEnumerator();
    }

    public interface ICharSequence : Android.Runtime.IJavaObject, IEnumerable<char>
    {
        int Length();
    }

    public abstract class Enum : Object { }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception { public RuntimeException(string message) : base(message) { } }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public static string Separator => "/";
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public override string ToString() => Path;
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid _guid;
        UUID(Guid guid) { _guid = guid; }
        /// <summary>
        /// Guid.Parse throws FormatException on a bad string, where Java's UUID.fromString throws
        /// IllegalArgumentException. It also accepts braced or undashed forms that Java rejects.
        /// </summary>
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
        public override string ToString() => _guid.ToString();
        public override bool Equals(object obj) => obj is UUID u && u._guid == _guid;
        public override int GetHashCode() => _guid.GetHashCode();
    }

    public sealed class Locale : Java.Lang.Object
    {
        readonly string _nome;
        Locale(string nome) { _nome = nome; }
        /// <summary>The device language, from this machine's current culture ("pt_BR", "en_US").</summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_'));
        public override string ToString() => _nome;
    }
}

namespace Java.Security
{
    /// <summary>Imported by the app, nothing of it is called.</summary>
    public abstract class MessageDigest : Java.Lang.Object { }
}

// Stand-in for Xam.Plugin.Version (Version.Plugin): Version is the app's version name, read from
// android:versionName of the AndroidManifest.xml that a loaded app assembly embeds; without one, the
// version of the entry assembly.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Version.Plugin.Abstractions;

namespace Version.Plugin.Abstractions
{
    public interface IVersion
    {
        string Version { get; }
    }
}

namespace Version.Plugin
{
    public class VersionImplementation : IVersion
    {
        public string Version
        {
            get
            {
                XNamespace android = "http://schemas.android.com/apk/res/android";
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                {
                    if (!assembly.GetManifestResourceNames().Contains("AndroidManifest.xml"))
                        continue;
                    using (var stream = assembly.GetManifestResourceStream("AndroidManifest.xml"))
                    {
                        var versionName = (string)XDocument.Load(stream).Root.Attribute(android + "versionName");
                        if (versionName != null)
                            return versionName;
                    }
                }
                var entry = Assembly.GetEntryAssembly();
                // This gives null when there is no entry assembly; on Android the plugin reads
                // versionName from the installed package's PackageInfo instead.
                return entry == null ? null : entry.GetName().Version.ToString();
            }
        }
    }

    public static class CrossVersion
    {
        private static readonly IVersion Implementation = new VersionImplementation();

        public static IVersion Current
        {
            get { return Implementation; }
        }
    }
}

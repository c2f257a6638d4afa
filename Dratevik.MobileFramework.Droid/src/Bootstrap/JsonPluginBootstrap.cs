/*
 * Empty subclass that makes MvvmCross bootstrap load the Json plugin.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Json;

namespace Dratevik.MobileFramework.Droid.Bootstrap
{
    public class JsonPluginBootstrap
        : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}

// Stand-in for MvvmCross 4 (MvvmCross.Platform.Plugins): plugin loaders and the bootstrap action
// that loads one (the framework's JsonPluginBootstrap derives from MvxPluginBootstrapAction<PluginLoader>).
namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public class MvxPluginBootstrapAction<TPlugin> : IMvxBootstrapAction
        where TPlugin : IMvxPluginLoader, new()
    {
        public virtual void Run()
        {
            new TPlugin().EnsureLoaded();
        }
    }
}

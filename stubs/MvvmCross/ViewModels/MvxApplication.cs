// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): the app object and its start. RegisterAppStart
// registers the IMvxAppStart as a singleton in Mvx; the platform calls Initialize(), then
// Mvx.Resolve<IMvxAppStart>().Start().
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton<IMvxAppStart>(appStart);
        }
    }
}

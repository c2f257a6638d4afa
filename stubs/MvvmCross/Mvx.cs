// Stand-in for MvvmCross 4 (MvvmCross.Platform.Mvx): the static service locator / IoC entry point.
//
// How this replacement is wired at start-up (what the platform layer, e.g. the Android stand-in's
// Setup/presenter, does):
//   1. Registrations: Mvx.RegisterType / RegisterSingleton / ConstructAndRegisterSingleton.
//      MvxSimpleIoCContainer.Initialize() starts over with an empty container (tests, a new run).
//   2. Plugins: new MvvmCross.Core.MvxBootstrapRunner().Run(assembly) runs every IMvxBootstrapAction
//      of the app (e.g. the framework's JsonPluginBootstrap), or call PluginLoader.Instance.EnsureLoaded()
//      of MvvmCross.Plugins.Json / MvvmCross.Plugins.Messenger directly.
//   3. Presenter: Mvx.RegisterSingleton<MvvmCross.Core.Views.IMvxViewPresenter>(presenter).
//      MvxNavigatingObject.ShowViewModel(...) builds a MvxViewModelRequest (ViewModelType +
//      ParameterValues) and calls presenter.Show(request); Close(vm) calls presenter.Close(vm).
//      The presenter builds the view model with
//      new MvvmCross.Core.ViewModels.MvxViewModelLoader().LoadViewModel(request)
//      (IoC construction, Init(...) by convention from ParameterValues, then Start()).
//   4. Optional: register MvvmCross.Platform.Core.IMvxMainThreadDispatcher to have
//      PropertyChanged raised through it (on the "UI thread").
//   5. App: create the MvxApplication (e.g. CoreApplication), call Initialize(), then
//      Mvx.Resolve<IMvxAppStart>().Start() (RegisterAppStart registers the app start there).
using System;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        public static TService Resolve<TService>() where TService : class
        {
            return MvxSimpleIoCContainer.Instance.Resolve<TService>();
        }

        public static bool CanResolve<TService>() where TService : class
        {
            return MvxSimpleIoCContainer.Instance.CanResolve(typeof(TService));
        }

        public static bool TryResolve<TService>(out TService service) where TService : class
        {
            if (CanResolve<TService>())
            {
                service = Resolve<TService>();
                return true;
            }
            service = null;
            return false;
        }

        public static void RegisterType<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            MvxSimpleIoCContainer.Instance.RegisterType(typeof(TInterface), typeof(TType));
        }

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton(typeof(TInterface), service);
        }

        public static TInterface ConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            var instance = (TInterface)IocConstruct(typeof(TType));
            RegisterSingleton<TInterface>(instance);
            return instance;
        }

        public static object IocConstruct(Type type)
        {
            return MvxSimpleIoCContainer.Instance.IoCConstruct(type);
        }
    }
}

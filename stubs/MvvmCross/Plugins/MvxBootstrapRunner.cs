// Stand-in for MvvmCross 4 (the setup step that runs the app's bootstrap classes): creates and runs
// every concrete IMvxBootstrapAction found in an assembly (e.g. the framework's JsonPluginBootstrap).
using System;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Core
{
    public class MvxBootstrapRunner
    {
        public virtual void Run(Assembly assembly)
        {
            var actions = assembly.GetTypes()
                .Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
                            && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in actions)
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
        }
    }
}

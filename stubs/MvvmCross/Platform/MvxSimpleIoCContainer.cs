// Stand-in for MvvmCross 4 (MvvmCross.Platform.IoC.MvxSimpleIoCContainer): the container behind Mvx.
// Registrations are types (a new instance per Resolve) and singletons (one given instance);
// constructors are injected with registered services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Platform.IoC
{
    public class MvxSimpleIoCContainer
    {
        private static MvxSimpleIoCContainer _instance;
        private static readonly object InstanceLock = new object();

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public static MvxSimpleIoCContainer Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    return _instance ?? (_instance = new MvxSimpleIoCContainer());
                }
            }
        }

        /// <summary>Starts over with an empty container.</summary>
        public static MvxSimpleIoCContainer Initialize()
        {
            lock (InstanceLock)
            {
                // Each call here replaces the container, dropping every registration; the
                // library's Initialize keeps and returns a container that already exists.
                _instance = new MvxSimpleIoCContainer();
                return _instance;
            }
        }

        public bool CanResolve(Type serviceType)
        {
            lock (_lock)
            {
                return _resolvers.ContainsKey(serviceType);
            }
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type serviceType)
        {
            Func<object> resolver;
            lock (_lock)
            {
                if (!_resolvers.TryGetValue(serviceType, out resolver))
                    throw new MvxIoCResolveException("Failed to resolve type {0}", serviceType.FullName);
            }
            return resolver();
        }

        public void RegisterType(Type interfaceType, Type implementationType)
        {
            Set(interfaceType, () => IoCConstruct(implementationType));
        }

        public void RegisterSingleton(Type interfaceType, object service)
        {
            Set(interfaceType, () => service);
        }

        private void Set(Type interfaceType, Func<object> resolver)
        {
            lock (_lock)
            {
                _resolvers[interfaceType] = resolver;
            }
        }

        /// <summary>
        /// Builds the type with its public constructor that has the most parameters all of which are
        /// registered services.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                if (!parameters.All(p => CanResolve(p.ParameterType)))
                    continue;
                var arguments = parameters.Select(p => Resolve(p.ParameterType)).ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException exception)
                {
                    throw new MvxIoCResolveException(exception.InnerException, "Failed to construct {0}", type.FullName);
                }
            }
            throw new MvxIoCResolveException("No constructor of {0} can be satisfied by the registered services", type.FullName);
        }
    }
}

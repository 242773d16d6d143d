// Stand-in for MvvmCross 4.x IoC (MvvmCross.Platform.IoC): a simple container with constructor injection,
// and the CreatableTypes().EndingWith().AsInterfaces().RegisterAsLazySingleton() registration chain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace MvvmCross.Platform.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve(Type type);
        bool TryResolve(Type type, out object resolved);
        object Resolve(Type type);
        void RegisterType(Type interfaceType, Func<object> constructor);
        void RegisterSingleton(Type interfaceType, object instance);
        void RegisterSingleton(Type interfaceType, Func<object> constructor);
        object IoCConstruct(Type type);
    }

    public class MvxSimpleIoCContainer : IMvxIoCProvider
    {
        readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public static IMvxIoCProvider Instance { get; private set; }

        /// <summary>Starts a new, empty container and makes it the current one.</summary>
        public static IMvxIoCProvider Initialize()
        {
            Instance = new MvxSimpleIoCContainer();
            return Instance;
        }

        public bool CanResolve(Type type)
        {
            lock (_resolvers)
                return _resolvers.ContainsKey(type);
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_resolvers)
                _resolvers.TryGetValue(type, out resolver);
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public object Resolve(Type type)
        {
            // An unregistered type throws InvalidOperationException in this stub, while
            // MvvmCross's container throws its own MvxIoCResolveException. Code that catches only
            // that exception type will miss this failure, and the same applies to a constructor
            // parameter that IoCConstruct cannot resolve.
            if (!TryResolve(type, out var resolved))
                throw new InvalidOperationException("No implementation registered for " + type.FullName);
            return resolved;
        }

        public void RegisterType(Type interfaceType, Func<object> constructor)
        {
            lock (_resolvers)
                _resolvers[interfaceType] = constructor;
        }

        public void RegisterSingleton(Type interfaceType, object instance)
        {
            RegisterType(interfaceType, () => instance);
        }

        public void RegisterSingleton(Type interfaceType, Func<object> constructor)
        {
            var lazy = new Lazy<object>(constructor, LazyThreadSafetyMode.ExecutionAndPublication);
            RegisterType(interfaceType, () => lazy.Value);
        }

        /// <summary>Uses the public constructor with the most parameters, each resolved from the container.</summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException("No public constructor on " + type.FullName);
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    /// <summary>A type and the service types it is registered under.</summary>
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> ExceptionSafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Concrete, non-generic classes with a public constructor.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.ExceptionSafeGetTypes()
                           .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any());
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
        {
            return types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        /// <summary>One instance per type, built on first resolve through any of its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementationType = pair.ImplementationType;
                var instance = new Lazy<object>(() => Mvx.IocConstruct(implementationType), LazyThreadSafetyMode.ExecutionAndPublication);
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.Ioc.RegisterType(serviceType, () => instance.Value);
            }
        }
    }
}

// Stand-in for MvvmCross 4.x: the static IoC entry point Mvx (MvvmCross.Platform).
using System;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform
{
    /// <summary>Static access to the current IoC container (created on first use).</summary>
    public static class Mvx
    {
        internal static IMvxIoCProvider Ioc
        {
            get { return MvxSimpleIoCContainer.Instance ?? MvxSimpleIoCContainer.Initialize(); }
        }

        /// <summary>Throws when nothing is registered for T.</summary>
        public static T Resolve<T>() where T : class
        {
            return (T)Ioc.Resolve(typeof(T));
        }

        public static bool CanResolve<T>() where T : class
        {
            return Ioc.CanResolve(typeof(T));
        }

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = Ioc.TryResolve(typeof(T), out var value);
            resolved = value as T;
            return ok;
        }

        /// <summary>Each resolve constructs a new TType, its constructor arguments resolved from the container.</summary>
        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            Ioc.RegisterType(typeof(TInterface), () => Ioc.IoCConstruct(typeof(TType)));
        }

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Ioc.RegisterType(typeof(TInterface), () => constructor());
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Ioc.RegisterSingleton(typeof(TInterface), instance);
        }

        /// <summary>The constructor runs once, on the first resolve.</summary>
        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Ioc.RegisterSingleton(typeof(TInterface), () => constructor());
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)Ioc.IoCConstruct(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return Ioc.IoCConstruct(type);
        }
    }
}

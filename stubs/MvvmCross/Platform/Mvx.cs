// Stand-in for MvvmCross 5's MvvmCross.Platform.Mvx: the static front of the IoC container and the trace.
using System;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        public static bool CanResolve<TService>() where TService : class
        {
            return MvxIoCContainer.Instance.CanResolve(typeof(TService));
        }

        public static TService Resolve<TService>() where TService : class
        {
            return (TService)MvxIoCContainer.Instance.Resolve(typeof(TService));
        }

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class
        {
            MvxIoCContainer.Instance.RegisterSingleton(typeof(TInterface), service);
        }

        public static void RegisterSingleton<TInterface>(Func<TInterface> serviceConstructor) where TInterface : class
        {
            MvxIoCContainer.Instance.RegisterLazySingleton(typeof(TInterface), () => serviceConstructor());
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            MvxIoCContainer.Instance.RegisterLazySingleton(typeof(TInterface), () => MvxIoCContainer.Instance.IocConstruct(typeof(TType)));
        }

        public static void ConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            MvxIoCContainer.Instance.RegisterSingleton(typeof(TInterface), MvxIoCContainer.Instance.IocConstruct(typeof(TType)));
        }

        public static void RegisterType<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            MvxIoCContainer.Instance.RegisterType(typeof(TInterface), typeof(TType));
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)MvxIoCContainer.Instance.IocConstruct(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return MvxIoCContainer.Instance.IocConstruct(type);
        }

        public static void Trace(string format, params object[] args)
        {
            // Writes straight to the debug output in this stub, unlike MvvmCross, which sends it
            // through the registered trace.
            System.Diagnostics.Debug.WriteLine(args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}

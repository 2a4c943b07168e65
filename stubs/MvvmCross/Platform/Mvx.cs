// Stand-in for MvvmCross 5 (MvvmCross.Platform): the static Mvx entry point to the IoC container
// (MvxSimpleIoCContainer.Instance) and to the trace (the IMvxTrace registered in that container;
// without one, trace output is dropped).
using System;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private const string DefaultTag = "mvx";

        private static MvxSimpleIoCContainer Container => MvxSimpleIoCContainer.Instance;

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class
        {
            Container.RegisterSingleton(typeof(TInterface), service);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : TInterface
        {
            Container.RegisterLazySingleton(typeof(TInterface), () => Container.IocConstruct(typeof(TType)));
        }

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Container.RegisterLazySingleton(typeof(TInterface), () => constructor());
        }

        public static void RegisterType<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            Container.RegisterType(typeof(TInterface), () => Container.IocConstruct(typeof(TType)));
        }

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Container.RegisterType(typeof(TInterface), () => constructor());
        }

        public static TService Resolve<TService>() where TService : class
        {
            return (TService)Container.Resolve(typeof(TService));
        }

        public static T IocConstruct<T>()
        {
            return (T)Container.IocConstruct(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return Container.IocConstruct(type);
        }

        public static void Trace(string format, params object[] args)
        {
            Write(MvxTraceLevel.Diagnostic, DefaultTag, format, args);
        }

        public static void Trace(MvxTraceLevel level, string format, params object[] args)
        {
            Write(level, DefaultTag, format, args);
        }

        public static void Warning(string format, params object[] args)
        {
            Write(MvxTraceLevel.Warning, DefaultTag, format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write(MvxTraceLevel.Error, DefaultTag, format, args);
        }

        public static void TaggedTrace(string tag, string message, params object[] args)
        {
            Write(MvxTraceLevel.Diagnostic, tag, message, args);
        }

        private static void Write(MvxTraceLevel level, string tag, string message, object[] args)
        {
            if (!Container.CanResolve(typeof(IMvxTrace)))
                return;
            var trace = Container.Resolve(typeof(IMvxTrace)) as IMvxTrace;
            trace?.Trace(level, tag, message, args);
        }
    }
}

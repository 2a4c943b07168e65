// Stand-in for MvvmCross 5 (MvvmCross.Platform.IoC): the IoC container behind the static Mvx class
// and the registration convention CreatableTypes().EndingWith(..).AsInterfaces().RegisterAsLazySingleton().
// For the platform setup: MvxSimpleIoCContainer.Initialize() makes a fresh, empty container the
// current one (call it first; later calls drop every earlier registration).
// Rules: a later registration of a type replaces the earlier one; singletons hand out one object;
// lazy singletons build theirs on the first resolve; types registered with RegisterType build a new
// object (or call their factory) on every resolve; constructor injection resolves every parameter
// of the public constructor from the container. Resolving an unregistered type throws
// MvxIoCResolveException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.IoC
{
    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message)
        {
        }

        public MvxIoCResolveException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class MvxSimpleIoCContainer
    {
        private static MvxSimpleIoCContainer _instance = new MvxSimpleIoCContainer();

        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public static MvxSimpleIoCContainer Instance => _instance;

        public static MvxSimpleIoCContainer Initialize()
        {
            _instance = new MvxSimpleIoCContainer();
            return _instance;
        }

        public void RegisterSingleton(Type type, object instance)
        {
            Set(type, () => instance);
        }

        public void RegisterLazySingleton(Type type, Func<object> factory)
        {
            Set(type, new LazyInstance(type, factory).Get);
        }

        /// <summary>One lazily constructed instance of the implementation type under each service type.</summary>
        public void RegisterLazySingleton(IEnumerable<Type> serviceTypes, Type implementationType)
        {
            Func<object> resolver = new LazyInstance(implementationType, () => IocConstruct(implementationType)).Get;
            foreach (var serviceType in serviceTypes)
                Set(serviceType, resolver);
        }

        public void RegisterType(Type type, Func<object> factory)
        {
            Set(type, factory);
        }

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _resolvers.ContainsKey(type);
        }

        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_lock)
            {
                if (!_resolvers.TryGetValue(type, out resolver))
                    throw new MvxIoCResolveException("Failed to resolve type " + type.FullName);
            }
            // The resolver runs outside the lock: it may resolve further types.
            return resolver();
        }

        public object IocConstruct(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToList();
            if (constructors.Count == 0)
                throw new MvxIoCResolveException("No public constructor on type " + type.FullName);

            // The constructor with the most parameters that the container can all fill is taken.
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                              ?? constructors[0];
            var arguments = constructor.GetParameters().Select(p => ResolveParameter(type, p)).ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                throw new MvxIoCResolveException("Failed to construct " + type.FullName, e.InnerException);
            }
        }

        private object ResolveParameter(Type type, ParameterInfo parameter)
        {
            if (CanResolve(parameter.ParameterType))
                return Resolve(parameter.ParameterType);
            if (parameter.HasDefaultValue)
                return parameter.DefaultValue;
            throw new MvxIoCResolveException(string.Format("Failed to resolve parameter {0} of type {1} when constructing {2}",
                parameter.Name, parameter.ParameterType.FullName, type.FullName));
        }

        private void Set(Type type, Func<object> resolver)
        {
            lock (_lock)
                _resolvers[type] = resolver;
        }

        private class LazyInstance
        {
            private readonly Type _type;
            private Func<object> _factory;
            private object _instance;
            private bool _created;
            private bool _creating;

            public LazyInstance(Type type, Func<object> factory)
            {
                _type = type;
                _factory = factory;
            }

            public object Get()
            {
                lock (this)
                {
                    if (_created)
                        return _instance;
                    if (_creating)
                        throw new MvxIoCResolveException("Circular dependency while constructing " + _type.FullName);
                    _creating = true;
                    try
                    {
                        _instance = _factory();
                        _created = true;
                        _factory = null;
                    }
                    finally
                    {
                        _creating = false;
                    }
                    return _instance;
                }
            }
        }
    }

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
        /// <summary>Non-abstract classes of the assembly that have a public instance constructor.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .Where(t => t.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        /// <summary>
        /// One lazily built instance per implementation type, registered under each of its service types.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var container = MvxSimpleIoCContainer.Instance;
            foreach (var pair in pairs)
            {
                container.RegisterLazySingleton(pair.ServiceTypes, pair.ImplementationType);
            }
        }
    }
}

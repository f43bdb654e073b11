// Stand-in for MvvmCross 5's IoC container (MvxSimpleIoCContainer): types, singletons, lazy singletons
// and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Platform.IoC
{
    public class MvxIoCContainer
    {
        public static MvxIoCContainer Instance { get; private set; } = new MvxIoCContainer();

        /// <summary>
        /// Starts over with an empty container (a new app start).
        /// </summary>
        public static MvxIoCContainer Initialize()
        {
            // Replaces the container on every call, unlike MvvmCross, whose Initialize returns the
            // existing container when there is one.
            Instance = new MvxIoCContainer();
            return Instance;
        }

        readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        readonly object _lock = new object();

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
                    throw new MvxException("Failed to resolve type " + type.FullName);
            }
            return resolver();
        }

        public void RegisterSingleton(Type type, object instance)
        {
            lock (_lock)
                _resolvers[type] = () => instance;
        }

        public void RegisterLazySingleton(Type type, Func<object> constructor)
        {
            var lazy = new Lazy<object>(constructor, true);
            lock (_lock)
                _resolvers[type] = () => lazy.Value;
        }

        public void RegisterType(Type type, Type implementation)
        {
            lock (_lock)
                _resolvers[type] = () => IocConstruct(implementation);
        }

        /// <summary>
        /// Builds the type through the public constructor with the most parameters that can all be resolved.
        /// </summary>
        public object IocConstruct(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                if (!parameters.All(p => CanResolve(p.ParameterType)))
                    continue;
                var values = parameters.Select(p => Resolve(p.ParameterType)).ToArray();
                try
                {
                    return constructor.Invoke(values);
                }
                catch (TargetInvocationException ex)
                {
                    throw new MvxException(ex.InnerException, "Failed to construct " + type.FullName + ": " + ex.InnerException.Message);
                }
            }
            throw new MvxException("Failed to construct " + type.FullName + ": no constructor whose parameters can all be resolved");
        }
    }
}

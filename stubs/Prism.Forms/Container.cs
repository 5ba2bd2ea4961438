// Stand-in for Prism.Core's Prism.Ioc and for the DryIoc container behind Prism.DryIoc.Forms:
// not the real libraries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>
    /// Lets the platform head add its own services to the container before the app's.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type);

        /// <summary>
        /// Resolves with the given instances standing for their types, here and in every
        /// dependency created for this call.
        /// </summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry Register<T>();

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry RegisterInstance<T>(T instance);

        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton<T>();

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;

        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;

        bool IsRegistered<T>();

        bool IsRegistered(Type type);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }

    public static class IContainerProviderExtensions
    {
        public static bool IsRegistered<T>(this IContainerProvider container)
        {
            return container is IContainerRegistry registry && registry.IsRegistered<T>();
        }
    }

    /// <summary>
    /// The container the running app built; view model autowiring resolves from it. Before an
    /// app sets one, a container with only Prism's own services is made on first use.
    /// </summary>
    public static class ContainerLocator
    {
        static IContainerExtension _current;
        static readonly object _sync = new object();

        public static IContainerExtension Container => Current;

        internal static global::DryIoc.Container Current
        {
            get
            {
                lock (_sync)
                {
                    if (_current == null)
                    {
                        var container = new global::DryIoc.Container();
                        global::DryIoc.Container.RegisterPrismTypes(container);
                        _current = container;
                    }
                    return (global::DryIoc.Container)_current;
                }
            }
        }

        public static void SetContainerExtension(IContainerExtension container)
        {
            if (!(container is global::DryIoc.Container))
            {
                throw new ArgumentException("The Prism stand-in works with its own DryIoc.Container only", nameof(container));
            }
            lock (_sync)
            {
                _current = container;
            }
        }
    }

    public class ContainerResolutionException : Exception
    {
        public ContainerResolutionException(Type serviceType, string message, Exception innerException = null)
            : base(message, innerException)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }
}

namespace DryIoc
{
    /// <summary>
    /// Constructor-injection container: the public constructor with the most parameters that can
    /// all be resolved wins (a parameter with a default value may keep it). Registrations are
    /// transient unless registered as singleton or instance; unregistered concrete classes
    /// resolve as transient. Also keeps the pages registered for navigation and their view models.
    /// </summary>
    public class Container : IContainerExtension
    {
        enum Lifetime
        {
            Transient,
            Singleton,
            Instance
        }

        sealed class Registration
        {
            public Type Implementation;
            public Lifetime Lifetime;
            public object Instance;
            public bool Created;
        }

        readonly object _sync = new object();
        readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>(StringComparer.Ordinal);
        readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        /// <summary>
        /// Prism's own services: the container itself, a navigation service and a dialog service
        /// that follow the page on screen (a view model gets ones bound to its page instead).
        /// </summary>
        public static void RegisterPrismTypes(Container container)
        {
            // Only these five services are registered here. Prism's application also registers
            // others, such as IEventAggregator and IDeviceService, so in this stub resolving an
            // interface like those throws ContainerResolutionException unless the app registers it
            // itself.
            container.RegisterInstance<IContainerExtension>(container);
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IContainerRegistry>(container);
            container.Register<INavigationService, PageNavigationService>();
            container.Register<IPageDialogService, PageDialogService>();
        }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            return Add(typeof(TFrom), new Registration { Implementation = typeof(TTo), Lifetime = Lifetime.Transient });
        }

        public IContainerRegistry Register<T>()
        {
            return Add(typeof(T), new Registration { Implementation = typeof(T), Lifetime = Lifetime.Transient });
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            return Add(from, new Registration { Implementation = to, Lifetime = Lifetime.Transient });
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            return RegisterInstance(typeof(T), instance);
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            return Add(type, new Registration { Implementation = instance?.GetType() ?? type, Lifetime = Lifetime.Instance, Instance = instance, Created = true });
        }

        public IContainerRegistry RegisterSingleton<T>()
        {
            return Add(typeof(T), new Registration { Implementation = typeof(T), Lifetime = Lifetime.Singleton });
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            return Add(typeof(TFrom), new Registration { Implementation = typeof(TTo), Lifetime = Lifetime.Singleton });
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            return Add(from, new Registration { Implementation = to, Lifetime = Lifetime.Singleton });
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            lock (_sync)
            {
                _pages[name ?? typeof(TView).Name] = typeof(TView);
            }
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page
        {
            lock (_sync)
            {
                _pages[name ?? typeof(TView).Name] = typeof(TView);
                _viewModels[typeof(TView)] = typeof(TViewModel);
            }
            return this;
        }

        public bool IsRegistered<T>()
        {
            return IsRegistered(typeof(T));
        }

        public bool IsRegistered(Type type)
        {
            lock (_sync)
            {
                return _registrations.ContainsKey(type);
            }
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            return Resolve(type, new (Type Type, object Instance)[0]);
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            var overrides = new Dictionary<Type, object>();
            foreach (var (overrideType, instance) in parameters)
            {
                overrides[overrideType] = instance;
            }
            return Resolve(type, overrides, new List<Type>());
        }

        /// <summary>
        /// The page type registered for navigation under the name, or null.
        /// </summary>
        public Type GetPageType(string name)
        {
            lock (_sync)
            {
                return name != null && _pages.TryGetValue(name, out var type) ? type : null;
            }
        }

        /// <summary>
        /// The view model registered for the view with RegisterForNavigation&lt;TView, TViewModel&gt;, or null.
        /// </summary>
        public Type GetViewModelType(Type viewType)
        {
            lock (_sync)
            {
                return _viewModels.TryGetValue(viewType, out var type) ? type : null;
            }
        }

        /// <summary>
        /// Makes a page: its parameterless constructor when it has one, else constructor injection.
        /// </summary>
        public object CreateView(Type viewType)
        {
            var parameterless = viewType.GetConstructor(Type.EmptyTypes);
            if (parameterless != null)
            {
                return Invoke(viewType, parameterless, new object[0]);
            }
            return Create(viewType, new Dictionary<Type, object>(), new List<Type>());
        }

        IContainerRegistry Add(Type service, Registration registration)
        {
            if (registration.Lifetime != Lifetime.Instance && (registration.Implementation.IsAbstract || registration.Implementation.IsInterface))
            {
                throw new ArgumentException("Cannot register " + Name(service) + " to " + Name(registration.Implementation) + ": that type cannot be created");
            }
            lock (_sync)
            {
                _registrations[service] = registration;
            }
            return this;
        }

        Registration Find(Type type)
        {
            lock (_sync)
            {
                return _registrations.TryGetValue(type, out var registration) ? registration : null;
            }
        }

        object Resolve(Type type, Dictionary<Type, object> overrides, List<Type> path)
        {
            if (overrides.TryGetValue(type, out var given))
            {
                return given;
            }
            var registration = Find(type);
            if (registration != null)
            {
                switch (registration.Lifetime)
                {
                    case Lifetime.Instance:
                        return registration.Instance;
                    case Lifetime.Singleton:
                        lock (registration)
                        {
                            if (!registration.Created)
                            {
                                registration.Instance = Create(registration.Implementation, new Dictionary<Type, object>(), path);
                                registration.Created = true;
                            }
                            return registration.Instance;
                        }
                    default:
                        return Create(registration.Implementation, overrides, path);
                }
            }
            if (IsCreatable(type))
            {
                return Create(type, overrides, path);
            }
            throw new ContainerResolutionException(type, "Cannot resolve " + Chain(path, type) + ": " + Name(type) + " is not registered");
        }

        object Create(Type type, Dictionary<Type, object> overrides, List<Type> path)
        {
            if (path.Contains(type))
            {
                throw new ContainerResolutionException(type, "Cannot resolve " + Chain(path, type) + ": the constructors depend on each other in a circle");
            }
            path.Add(type);
            try
            {
                var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
                if (constructors.Count == 0)
                {
                    throw new ContainerResolutionException(type, "Cannot resolve " + Chain(path, null) + ": " + Name(type) + " has no public constructor");
                }
                foreach (var constructor in constructors)
                {
                    var parameters = constructor.GetParameters();
                    if (parameters.All(p => p.HasDefaultValue || CanResolve(p.ParameterType, overrides, new HashSet<Type>(path))))
                    {
                        var arguments = new object[parameters.Length];
                        for (int i = 0; i < parameters.Length; i++)
                        {
                            var parameter = parameters[i];
                            arguments[i] = CanResolve(parameter.ParameterType, overrides, new HashSet<Type>(path))
                                ? Resolve(parameter.ParameterType, overrides, path)
                                : parameter.DefaultValue;
                        }
                        return Invoke(type, constructor, arguments);
                    }
                }
                var largest = constructors[0].GetParameters();
                var missing = largest.First(p => !p.HasDefaultValue && !CanResolve(p.ParameterType, overrides, new HashSet<Type>(path)));
                var chain = new List<Type>(path);
                var reason = Why(missing.ParameterType, overrides, chain);
                throw new ContainerResolutionException(missing.ParameterType,
                    "Cannot resolve " + Chain(chain, null) + ": " + reason + " (needed by parameter '" + missing.Name + "' of " + Name(type) + ")");
            }
            finally
            {
                path.RemoveAt(path.Count - 1);
            }
        }

        static object Invoke(Type type, ConstructorInfo constructor, object[] arguments)
        {
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException ex)
            {
                var inner = ex.InnerException ?? ex;
                throw new ContainerResolutionException(type, "The constructor of " + Name(type) + " threw " + inner.GetType().Name + ": " + inner.Message, inner);
            }
        }

        bool CanResolve(Type type, Dictionary<Type, object> overrides, HashSet<Type> visiting)
        {
            if (overrides.ContainsKey(type) || Find(type) != null)
            {
                return true;
            }
            if (!IsCreatable(type) || !visiting.Add(type))
            {
                return false;
            }
            try
            {
                return type.GetConstructors().Any(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, overrides, visiting)));
            }
            finally
            {
                visiting.Remove(type);
            }
        }

        /// <summary>
        /// Follows an unresolvable dependency down to the type that is missing, adding each step
        /// to the chain.
        /// </summary>
        string Why(Type type, Dictionary<Type, object> overrides, List<Type> chain)
        {
            var circular = chain.Contains(type);
            chain.Add(type);
            if (!IsCreatable(type))
            {
                return Name(type) + " is not registered";
            }
            if (circular)
            {
                return Name(type) + " depends on itself";
            }
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var visiting = new HashSet<Type>(chain);
            var missing = constructor.GetParameters().FirstOrDefault(p => !p.HasDefaultValue && !CanResolve(p.ParameterType, overrides, visiting));
            if (missing == null)
            {
                return Name(type) + " cannot be created";
            }
            return Why(missing.ParameterType, overrides, chain);
        }

        static bool IsCreatable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray && type.GetConstructors().Length > 0;
        }

        static string Chain(List<Type> path, Type last)
        {
            var names = path.Select(Name).ToList();
            if (last != null)
            {
                names.Add(Name(last));
            }
            return string.Join(" -> ", names);
        }

        static string Name(Type type)
        {
            if (!type.IsGenericType)
            {
                return type.FullName ?? type.Name;
            }
            var name = type.GetGenericTypeDefinition().FullName;
            name = name.Substring(0, name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(Name)) + ">";
        }
    }
}

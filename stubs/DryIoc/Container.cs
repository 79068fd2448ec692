// Stand-in for the DryIoc package, which no registry here serves: a small container with only the
// members that CalteTor and its plug-ins call. It builds each implementation through its public
// constructor, resolving every parameter from the registrations, and keeps one instance per
// singleton registration.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc
{
    public interface IReuse
    {
    }

    public static class Reuse
    {
        public static readonly IReuse Singleton = new SingletonReuse();

        sealed class SingletonReuse : IReuse
        {
        }
    }

    public interface IResolver
    {
        TService Resolve<TService>();
    }

    public class Container : IResolver
    {
        sealed class Registration
        {
            public Type Implementation;
            public IReuse Reuse;
            public object Instance;
        }

        readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();

        public void Register<TService, TImplementation>(IReuse reuse) where TImplementation : TService
        {
            // Registering a service again replaces its registration here, whereas DryIoc by
            // default appends it, and resolving that service then fails with several defaults.
            lock (_registrations)
                _registrations[typeof(TService)] = new Registration { Implementation = typeof(TImplementation), Reuse = reuse };
        }

        public void Register<TService>(IReuse reuse)
        {
            Register<TService, TService>(reuse);
        }

        public TService Resolve<TService>()
        {
            lock (_registrations)
                return (TService)Resolve(typeof(TService));
        }

        object Resolve(Type service)
        {
            Registration registration;
            if (!_registrations.TryGetValue(service, out registration))
                throw new InvalidOperationException("Unable to resolve " + service.FullName + ": it is not registered.");
            if (registration.Instance != null)
                return registration.Instance;

            // The constructor with the most parameters is chosen here, whereas DryIoc by default
            // requires a single public constructor.
            var constructor = registration.Implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException("Unable to resolve " + service.FullName + ": " + registration.Implementation.FullName + " has no public constructor.");
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            if (registration.Reuse == Reuse.Singleton)
                registration.Instance = instance;
            return instance;
        }
    }
}

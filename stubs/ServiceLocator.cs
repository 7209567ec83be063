// Stand-in for the label API's service locator, which cannot be had here: it finds and creates the
// implementations of an interface in the assemblies it knows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DYMO.CrossPlatform.Common.ServiceLocator
{
    public class ServiceLocator
    {
        public static ServiceLocator Instance { get; } = new ServiceLocator();

        /// <summary>
        /// Knows its own assembly from the start, so the discovery agents are found before any
        /// assembly is added.
        /// </summary>
        private readonly List<Assembly> _assemblies = new List<Assembly> { typeof(ServiceLocator).Assembly };

        public void AddAssemblyToLocator(string assemblyName)
        {
            Assembly assembly = Assembly.Load(assemblyName);
            if (!_assemblies.Contains(assembly))
                _assemblies.Add(assembly);
        }

        public IEnumerable<Lazy<T>> CreateMany<T>()
        {
            return Implementations<T>().Select(t => new Lazy<T>(() => (T)Activator.CreateInstance(t))).ToList();
        }

        public T CreateTypeFromInterface<T>()
        {
            return (T)Activator.CreateInstance(Implementations<T>().First());
        }

        private IEnumerable<Type> Implementations<T>()
        {
            return _assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
        }
    }
}

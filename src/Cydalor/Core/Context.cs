using System;
using System.Collections.Generic;
using Cydalor.Core.Event;

namespace Cydalor.Core
{
    /// <summary>
    /// Holds the app's event dispatcher and its services, one service per type.
    /// </summary>
    public class Context
    {
        private static Context instance;

        private EventDispatcher eventDispatcher = new EventDispatcher();
        private Dictionary<Type, CoreBehaviour> services = new Dictionary<Type, CoreBehaviour>();

        public static Context Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Context();
                }
                return instance;
            }
        }

        public EventDispatcher GetEventDispatcher()
        {
            return eventDispatcher;
        }

        /// <summary>
        /// The enabled service of type T, or null when none is registered.
        /// </summary>
        public T GetService<T>() where T : CoreBehaviour
        {
            CoreBehaviour service;
            if (services.TryGetValue(typeof(T), out service) && service != null)
            {
                return service as T;
            }
            return null;
        }

        public void RegisterService(Type type, CoreBehaviour service)
        {
            services[type] = service;
        }

        /// <summary>
        /// Removes the service of that type only when it is the one registered.
        /// </summary>
        public void UnregisterService(Type type, CoreBehaviour service)
        {
            CoreBehaviour registered;
            if (services.TryGetValue(type, out registered) && ReferenceEquals(registered, service))
            {
                services.Remove(type);
            }
        }
    }
}

using System;

namespace IoC
{
    /// <summary>
    /// The program's service locator: bindings are made at start-up and looked up by type.
    /// </summary>
    public static class DI
    {
        private static NinjectDependencyInjection _container;

        public static void Create(NinjectDependencyInjection container)
        {
            _container = container;
        }

        public static void AddBinding(Type service, Type implementation, bool singleton)
        {
            _container.AddBinding(service, implementation, singleton);
        }

        public static T Get<T>()
        {
            return _container.Get<T>();
        }
    }
}

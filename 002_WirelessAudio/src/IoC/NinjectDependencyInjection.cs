/*
 * Wraps one Ninject kernel: each binding maps a service type to an implementation, and Get
 * resolves through the kernel.
 */
using System;
using Ninject;

namespace IoC
{
    /// <summary>
    /// The container behind DI: a Ninject kernel.
    /// </summary>
    public class NinjectDependencyInjection
    {
        private readonly StandardKernel _kernel = new StandardKernel();

        public void AddBinding(Type service, Type implementation, bool singleton)
        {
            var binding = _kernel.Bind(service).To(implementation);
            // Without InSingletonScope, Ninject's default transient scope builds a new instance on
            // each Get.
            if (singleton) binding.InSingletonScope();
        }

        public T Get<T>()
        {
            return _kernel.Get<T>();
        }
    }
}

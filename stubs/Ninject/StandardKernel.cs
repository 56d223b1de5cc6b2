// Stand-in for Ninject (no package registry serves it): bindings go to a
// Microsoft.Extensions.DependencyInjection service collection.

using System;
using Microsoft.Extensions.DependencyInjection;

namespace Ninject
{
    public class StandardKernel : IKernel, IContext
    {
        private readonly IServiceCollection _services = new ServiceCollection();
        private IServiceProvider _provider;

        public BindingBuilder<T> Bind<T>() => new BindingBuilder<T>(this);

        internal void Add(ServiceDescriptor descriptor)
        {
            _services.Add(descriptor);
            _provider = null;
        }

        /// <summary>
        /// A class with no binding of its own is built from the bound services, as Ninject's
        /// implicit self-binding does.
        /// </summary>
        public T Get<T>()
        {
            var provider = _provider ?? (_provider = _services.BuildServiceProvider());
            return (T)(provider.GetService(typeof(T)) ?? ActivatorUtilities.CreateInstance(provider, typeof(T)));
        }
    }
}

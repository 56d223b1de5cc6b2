// Stand-in for Ninject (no package registry serves it): the binding syntax the plug-in calls.

using System;
using Microsoft.Extensions.DependencyInjection;

namespace Ninject
{
    public class BindingBuilder<T>
    {
        private readonly StandardKernel _kernel;

        internal BindingBuilder(StandardKernel kernel)
        {
            _kernel = kernel;
        }

        public BindingBuilder<T> To<TImplementation>() where TImplementation : T
        {
            _kernel.Add(ServiceDescriptor.Transient(typeof(T), typeof(TImplementation)));
            return this;
        }

        public BindingBuilder<T> ToMethod(Func<IContext, T> method)
        {
            _kernel.Add(ServiceDescriptor.Transient(typeof(T), provider => method(_kernel)));
            return this;
        }

        /// <summary>
        /// Every binding is transient already.
        /// </summary>
        public BindingBuilder<T> InTransientScope() => this;
    }
}

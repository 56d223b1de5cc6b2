// Stand-in for Ninject (no package registry serves it): only the members the plug-in calls.

namespace Ninject
{
    public interface IKernel
    {
        BindingBuilder<T> Bind<T>();

        T Get<T>();
    }

    /// <summary>
    /// What a ToMethod callback is handed; the plug-in's callbacks read nothing from it.
    /// </summary>
    public interface IContext
    {
    }
}

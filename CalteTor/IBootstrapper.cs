using DryIoc;

namespace CalteTor
{
    /// <summary>
    /// A plug-in's entry point: the application hands it the container to register its parts in.
    /// </summary>
    public interface IBootstrapper
    {
        void Bootstrap(Container container);
    }
}

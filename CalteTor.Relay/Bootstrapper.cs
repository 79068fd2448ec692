/*
 * Registers the relay module with the DryIoc container: RelayManager as the single module
 * controller, plus one shared config view model and view.
 */
using DryIoc;
using System.Waf.Applications;

namespace CalteTor.Relay
{
    public class Bootstrapper : IBootstrapper
    {
        public void Bootstrap(Container container)
        {
            container.Register<IModuleController, RelayManager>(Reuse.Singleton);
            container.Register<RelayConfigViewModel>(Reuse.Singleton);
            container.Register<IRelayConfigView, RelayConfig>(Reuse.Singleton);
        }
    }
}

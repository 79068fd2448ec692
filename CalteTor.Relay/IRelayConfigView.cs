/*
 * Marker interface for the relay configuration view; it adds nothing to the WAF IView contract.
 */
using System.Waf.Applications;

namespace CalteTor.Relay
{
    public interface IRelayConfigView : IView
    {
    }
}

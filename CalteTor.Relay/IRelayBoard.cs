/*
 * Serial relay board contract: open a named port, set relay bits, shut down.
 */
namespace CalteTor.Relay
{
    public interface IRelayBoard
    {
        void SetPort(int status);
        void Open(string name);
        void Shutdown();
    }
}

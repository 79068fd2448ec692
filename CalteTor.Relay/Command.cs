/*
 * Command bytes placed first in each ConradBoard frame; ConradBoard.SetPort sends SetPort.
 */
namespace CalteTor.Relay
{
    public enum Command
    {
        NoOperation = 0,
        Setup = 1,
        GetPort = 2,
        SetPort = 3,
        GetOption = 4,
        SetOption = 5,
        SetSingle = 6,
        DelSingle = 7,
        Toggle = 8
    }
}

namespace CalteTor.Core
{
    public class HeatInfo
    {
        public HeatState state;
    }

    /// <summary>
    /// Base of what the narrator announces; the type tells the event.
    /// </summary>
    public class NarrationInfo
    {
    }
}

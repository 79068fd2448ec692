/*
 * A narration type with no data of its own; its type alone tells it apart from a plain
 * NarrationInfo.
 */
namespace CalteTor.Narrator
{
    public class FastestLap : Core.NarrationInfo
    {
    }
}

using System;

namespace CalteTor
{
    /// <summary>
    /// The race core's events, raised on whatever thread the core runs them on.
    /// </summary>
    public interface ICore
    {
        event Action<Core.HeatInfo> OnHeatInfo_AnyThread;
        event Action<EverTime, EverTime, EverTime> OnHeatTime_AnyThread;
        event Action<Core.NarrationInfo> OnNarration_AnyThread;
    }

    public enum HeatState
    {
        HEAT_INFO,
        RACE_START_TEST,
        RACE_START_PREPARE,
        RACE_START,
        RACE_RUNNING,
        RACE_LAST_LAP,
        RACE_STOP,
    }
}

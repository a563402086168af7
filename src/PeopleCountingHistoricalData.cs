using System;
using VideoOS.Platform;

namespace DHPeopleCounting
{
    /// <summary>
    /// The search panel's last settings, saved by Close and restored by the next Init, for as
    /// long as the client runs.
    /// </summary>
    public static class PeopleCountingHistoricalData
    {
        public static Item selectedItem;
        public static DateTime startDateTime;
        public static DateTime endDateTime;
        public static int ruleType;
        public static int reportType;
        public static int residenceTime;
    }
}

// Stand-in for the GameAnalytics SDK: progression events are recorded in memory, nothing is sent.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete
    }

    public static class GameAnalytics
    {
        private static readonly List<string> events = new List<string>();


        /// <summary>
        /// An empty body here, whereas the GameAnalytics SDK starts its session when this is
        /// called.
        /// </summary>
        public static void Initialize()
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Record(status + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score)
        {
            Record(status + " " + progression01 + " score " + score);
        }

        private static void Record(string text)
        {
            events.Add(text);
            Console.Error.WriteLine("[analytics] " + text);
        }
    }
}

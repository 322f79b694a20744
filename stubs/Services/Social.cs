// Stand-in for Unity's Social API backed by Google Play Games: a local player who is always signed in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the best score per leaderboard and the highest progress per achievement; the boards, when opened,
    /// write what they hold to standard error. Reports need no sign-in and always answer true.
    /// </summary>
    public static class Social
    {
        private static readonly ILocalUser user = new LocalUser();
        private static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        private static readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!bestScores.TryGetValue(board, out best) || score > best)
            {
                bestScores[board] = score;
            }
            Console.Error.WriteLine("[social] score " + score + " reported to " + board);
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            double kept;
            if (!achievementProgress.TryGetValue(achievementId, out kept) || progress > kept)
            {
                achievementProgress[achievementId] = progress;
            }
            Console.Error.WriteLine("[social] progress " + Percent(progress) + " reported to " + achievementId);
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            string held = bestScores.Count == 0
                ? "no scores"
                : string.Join(", ", bestScores.Select(b => b.Key + " best " + b.Value));
            Console.Error.WriteLine("[social] leaderboard opened: " + held);
        }

        public static void ShowAchievementsUI()
        {
            string held = achievementProgress.Count == 0
                ? "no progress"
                : string.Join(", ", achievementProgress.Select(a => a.Key + " " + Percent(a.Value) + "%"));
            Console.Error.WriteLine("[social] achievements opened: " + held);
        }

        private static string Percent(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private sealed class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        /// <summary>Signs the local player in; always answers true.</summary>
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
    }
}

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform
    {
        private PlayGamesPlatform()
        {
        }

        /// <summary>Nothing to switch: Social already answers as this platform.</summary>
        public static void Activate()
        {
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>Only makes the namespace exist for the callers' using directive.</summary>
    internal static class NamespaceAnchor
    {
    }
}

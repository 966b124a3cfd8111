// Stand-in for VoxelBusters Native Plugins (game-services sign-in, leaderboards, achievements,
// sharing): no platform service or share app is reached. The local user signs in on a later frame
// while Application.internetReachability is reachable; reported scores (best per leaderboard) and
// achievement progress are kept in memory and answered from there; the leaderboard and
// achievements screens and the share sheet are written to the log with their content. All
// callbacks come on later frames.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eLeaderboardTimeScope
    {
        ALL_TIME
    }

    public enum eShareOptions
    {
        MESSAGE,
        MAIL,
        FB,
        TWITTER,
        WHATSAPP,
        COPY_TO_PASTEBOARD
    }

    public enum eShareResult
    {
        CLOSED
    }

    public static class NPBinding
    {
        static NPBinding()
        {
            Engine.Resetting += Reset;
            Reset();
        }

        public static GameServices GameServices { get; private set; }

        public static NativeUI UI { get; private set; }

        public static Sharing Sharing { get; private set; }

        private static void Reset()
        {
            GameServices = new GameServices();
            UI = new NativeUI();
            Sharing = new Sharing();
        }

        internal static void Log(string text)
        {
            Debug.Log("[VoxelBusters] " + text);
        }

        internal static string Format(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }

    // The project's settings, filled in by the player. Configuration, not run state, so an engine
    // reset keeps them (Engine.Start resets just before the first scene reads them).
    public static class NPSettings
    {
        private static readonly GameServicesSettings gameServicesSettings = new GameServicesSettings();

        public static GameServicesSettings GameServicesSettings
        {
            get { return gameServicesSettings; }
        }
    }

    public class GameServicesSettings
    {
        private LeaderboardMetadata[] leaderboards = new LeaderboardMetadata[0];

        public LeaderboardMetadata[] LeaderboardMetadataCollection
        {
            get { return leaderboards; }
            set { leaderboards = value ?? new LeaderboardMetadata[0]; }
        }
    }

    public class LeaderboardMetadata
    {
        public string GlobalID { get; set; }
    }

    public class LocalUser
    {
        private const string Identifier = "local-player";
        internal const string Name = "Player";

        internal LocalUser()
        {
        }

        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
            NPBinding.Log("sign-in requested");
            Engine.Later(() =>
            {
                string error = null;
                if (reachable)
                {
                    IsAuthenticated = true;
                }
                else
                {
                    error = "Sign-in failed: the internet is not reachable.";
                }
                NPBinding.Log("sign-in " + (error ?? "succeeded: " + this));
                if (onCompletion != null)
                {
                    onCompletion(error == null, error);
                }
            });
        }

        public override string ToString()
        {
            return "[LocalUser: Identifier=" + Identifier + ", Name=" + Name + ", IsAuthenticated=" + IsAuthenticated + "]";
        }
    }

    public class Achievement
    {
        internal Achievement(string globalIdentifier, double percentageCompleted)
        {
            GlobalIdentifier = globalIdentifier;
            PercentageCompleted = percentageCompleted;
        }

        public string GlobalIdentifier { get; private set; }

        public double PercentageCompleted { get; private set; }

        public override string ToString()
        {
            return "[Achievement: GlobalIdentifier=" + GlobalIdentifier + ", PercentageCompleted=" + NPBinding.Format(PercentageCompleted) + "]";
        }
    }

    public class AchievementDescription
    {
        internal AchievementDescription(string globalIdentifier)
        {
            GlobalIdentifier = globalIdentifier;
        }

        public string GlobalIdentifier { get; private set; }

        public override string ToString()
        {
            return "[AchievementDescription: GlobalIdentifier=" + GlobalIdentifier + ", Steps=1]";
        }
    }

    public class GameServices
    {
        private readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        private readonly List<string> created = new List<string>();

        internal GameServices()
        {
            LocalUser = new LocalUser();
            ReportedScores = new ReadOnlyDictionary<string, long>(scores);
            ReportedProgress = new ReadOnlyDictionary<string, double>(progress);
        }

        public LocalUser LocalUser { get; private set; }

        // Best score reported per leaderboard global id.
        public IReadOnlyDictionary<string, long> ReportedScores { get; private set; }

        // Best progress reported per achievement global id.
        public IReadOnlyDictionary<string, double> ReportedProgress { get; private set; }

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            long best;
            string entries = globalID != null && scores.TryGetValue(globalID, out best)
                ? "1. " + LocalUser.Name + " " + best
                : "no scores";
            NPBinding.Log("leaderboard " + globalID + " (" + timeScope + "): " + entries);
            Engine.Later(() =>
            {
                if (onCompletion != null)
                {
                    onCompletion(null);
                }
            });
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            string error = null;
            if (!LocalUser.IsAuthenticated)
            {
                error = "The local user is not signed in.";
            }
            else if (!NPSettings.GameServicesSettings.LeaderboardMetadataCollection.Any(m => m != null && m.GlobalID == globalID))
            {
                error = "No leaderboard with global id \"" + globalID + "\" in the settings.";
            }
            else
            {
                long best;
                if (!scores.TryGetValue(globalID, out best) || score > best)
                {
                    scores[globalID] = score;
                }
            }
            NPBinding.Log("report score " + score + " to " + globalID + ": " + (error ?? "ok"));
            Answer(onCompletion, error);
        }

        public Achievement CreateAchievementWithGlobalID(string globalID)
        {
            if (globalID != null && !created.Contains(globalID))
            {
                created.Add(globalID);
            }
            return new Achievement(globalID, 0);
        }

        /// <summary>
        /// Every id answers one step here, with globalID ignored, while the plugin answers with the
        /// step count set for that achievement.
        /// </summary>
        public int GetNoOfStepsForCompletingAchievement(string globalID)
        {
            return 1;
        }

        public void LoadAchievementDescriptions(Action<AchievementDescription[], string> onCompletion)
        {
            AchievementDescription[] descriptions = created.Select(id => new AchievementDescription(id)).ToArray();
            Engine.Later(() =>
            {
                if (onCompletion != null)
                {
                    onCompletion(descriptions, null);
                }
            });
        }

        public void LoadAchievements(Action<Achievement[], string> onCompletion)
        {
            Achievement[] achievements = progress.Select(p => new Achievement(p.Key, p.Value)).ToArray();
            Engine.Later(() =>
            {
                if (onCompletion != null)
                {
                    onCompletion(achievements, null);
                }
            });
        }

        public void ReportProgressWithGlobalID(string globalID, double percentage, Action<bool, string> onCompletion)
        {
            string error = null;
            if (!LocalUser.IsAuthenticated)
            {
                error = "The local user is not signed in.";
            }
            else if (string.IsNullOrEmpty(globalID))
            {
                error = "No achievement global id given.";
            }
            else
            {
                double best;
                if (!progress.TryGetValue(globalID, out best) || percentage > best)
                {
                    progress[globalID] = percentage;
                }
            }
            NPBinding.Log("report progress " + NPBinding.Format(percentage) + " of " + globalID + ": " + (error ?? "ok"));
            Answer(onCompletion, error);
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            string entries = progress.Count == 0
                ? "none reported"
                : string.Join(", ", progress.Select(p => p.Key + " " + NPBinding.Format(p.Value)));
            NPBinding.Log("achievements: " + entries);
            Engine.Later(() =>
            {
                if (onCompletion != null)
                {
                    onCompletion(null);
                }
            });
        }

        private static void Answer(Action<bool, string> onCompletion, string error)
        {
            Engine.Later(() =>
            {
                if (onCompletion != null)
                {
                    onCompletion(error == null, error);
                }
            });
        }
    }

    public class NativeUI
    {
        internal NativeUI()
        {
        }

        // Where a popover (the share sheet on a tablet) would point.
        public void SetPopoverPointAtLastTouchPosition()
        {
            Vector3 point = Input.mousePosition;
            NPBinding.Log(string.Format(CultureInfo.InvariantCulture, "popover point ({0}, {1})", point.x, point.y));
        }
    }

    public interface IShareView
    {
        string Text { get; }
    }

    public class ShareSheet : IShareView
    {
        private eShareOptions[] excluded = new eShareOptions[0];

        public string Text { get; set; }

        public string URL { get; set; }

        public eShareOptions[] ExcludedShareOptions
        {
            get { return excluded; }
            set { excluded = value ?? new eShareOptions[0]; }
        }

        internal bool ScreenShotAttached { get; private set; }

        // No renderer here: the sheet only records that the screen goes with it.
        public void AttachScreenShot()
        {
            ScreenShotAttached = true;
        }
    }

    public class SocialShareSheet : IShareView
    {
        public string Text { get; set; }
    }

    public class Sharing
    {
        internal Sharing()
        {
        }

        public void ShowView(IShareView view, Action<eShareResult> onCompletion)
        {
            string content = "text=\"" + (view == null ? null : (view.Text ?? "").Replace("\n", "\\n")) + "\"";
            ShareSheet sheet = view as ShareSheet;
            if (sheet != null)
            {
                content += " url=" + sheet.URL
                    + " screenshot=" + (sheet.ScreenShotAttached ? "attached" : "none")
                    + " excluded=" + (sheet.ExcludedShareOptions.Length == 0 ? "none" : string.Join(",", sheet.ExcludedShareOptions));
            }
            NPBinding.Log("share sheet shown: " + content);
            Engine.Later(() =>
            {
                if (onCompletion != null)
                {
                    onCompletion(eShareResult.CLOSED);
                }
            });
        }

        // No Facebook app on this machine.
        public bool IsFBShareServiceAvailable()
        {
            return false;
        }
    }
}

// Stand-in for the Google Mobile Ads SDK (AdMob): no ads are shown and nothing goes over the
// network. A load is answered on a later frame (loaded while Application.internetReachability is
// reachable, failed otherwise); a shown ad raises its events one frame apart; a banner only keeps
// its shown/hidden state. Every call and every event raised is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            /// <summary>
            /// The built request carries no keywords, test devices or extras, unlike the SDK's
            /// builder, and each LoadAd in this stub ignores the request it is given.
            /// </summary>
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }

    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    // What the three kinds of ad share: unit id, load state, events on later frames, the log.
    internal sealed class AdUnit
    {
        private readonly string kind;
        private int requests;

        public AdUnit(string kind, string unitId)
        {
            this.kind = kind;
            UnitId = unitId;
        }

        public string UnitId;
        public bool Loaded;
        public bool Destroyed;

        public void Log(string text)
        {
            Debug.Log("[GoogleMobileAds] " + kind + " " + UnitId + " " + text);
        }

        // Answers on the next frame through the sender's events as they are subscribed then; a
        // newer request or a Destroy in between silences this one.
        public void Load(object sender, Func<EventHandler<EventArgs>> loaded, Func<EventHandler<AdFailedToLoadEventArgs>> failed)
        {
            int request = ++requests;
            bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
            Loaded = false;
            Log("load requested");
            Engine.Later(() =>
            {
                if (Destroyed || request != requests)
                {
                    return;
                }
                if (reachable)
                {
                    Loaded = true;
                    Raise(loaded(), sender, "OnAdLoaded", EventArgs.Empty);
                }
                else
                {
                    string message = "Network Error: the internet is not reachable";
                    Raise(failed(), sender, "OnAdFailedToLoad: " + message, new AdFailedToLoadEventArgs { Message = message });
                }
            });
        }

        // Runs each step on its own frame, the first on the next one; a Destroy stops the rest.
        public void Steps(List<Action> steps)
        {
            RunFrom(steps, 0);
        }

        private void RunFrom(List<Action> steps, int index)
        {
            if (index == steps.Count)
            {
                return;
            }
            Engine.Later(() =>
            {
                if (Destroyed)
                {
                    return;
                }
                RunFrom(steps, index + 1);
                steps[index]();
            });
        }

        public void Raise<T>(EventHandler<T> handler, object sender, string name, T args)
        {
            Log(name);
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        public void Destroy()
        {
            Destroyed = true;
            Loaded = false;
            Log("destroyed");
        }
    }

    public class BannerView
    {
        private readonly AdUnit unit;

        public BannerView(string adUnitId, AdSize adSize, AdPosition adPosition)
            : this(adUnitId, adSize, adPosition.ToString())
        {
        }

        public BannerView(string adUnitId, AdSize adSize, int x, int y)
            : this(adUnitId, adSize, "at (" + x + ", " + y + ")")
        {
        }

        private BannerView(string adUnitId, AdSize adSize, string place)
        {
            unit = new AdUnit("banner", adUnitId);
            // A new banner is on screen (showing its ad once loaded) until hidden.
            IsShown = true;
            unit.Log("created " + adSize.Width + "x" + adSize.Height + " " + place);
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        // Raised on taps only, which never come here.
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            // The request is ignored here: only Application.internetReachability decides between
            // loaded and failed, whereas the SDK sends the request to the ad network, which can
            // also fail it for lack of an ad.
            unit.Load(this, () => OnAdLoaded, () => OnAdFailedToLoad);
        }

        public void Show()
        {
            SetShown(true);
        }

        public void Hide()
        {
            SetShown(false);
        }

        private void SetShown(bool shown)
        {
            if (unit.Destroyed)
            {
                unit.Log((shown ? "show" : "hide") + " ignored: destroyed");
                return;
            }
            IsShown = shown;
            unit.Log(shown ? "shown" : "hidden");
        }

        public void Destroy()
        {
            IsShown = false;
            unit.Destroy();
        }
    }

    public class InterstitialAd
    {
        private readonly AdUnit unit;

        public InterstitialAd(string adUnitId)
        {
            unit = new AdUnit("interstitial", adUnitId);
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// Never raised in this stub, since no taps happen; in the SDK it comes when a tap on the
        /// ad takes the user out of the app.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            unit.Load(this, () => OnAdLoaded, () => OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return unit.Loaded;
        }

        public void Show()
        {
            if (!unit.Loaded)
            {
                unit.Log("show ignored: no ad loaded");
                return;
            }
            // An ad is shown once; the next show needs a new load.
            unit.Loaded = false;
            unit.Log("shown");
            // In this stub OnAdClosed follows OnAdOpening one frame later with no user in between;
            // in the SDK it comes only when the user dismisses the full-screen ad.
            unit.Steps(new List<Action>
            {
                () => unit.Raise(OnAdOpening, this, "OnAdOpening", EventArgs.Empty),
                () => unit.Raise(OnAdClosed, this, "OnAdClosed", EventArgs.Empty)
            });
        }

        public void Destroy()
        {
            unit.Destroy();
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private static Reward configuredReward;

        private readonly AdUnit unit = new AdUnit("rewarded video", null);

        static RewardBasedVideoAd()
        {
            Engine.Resetting += () =>
            {
                if (instance != null)
                {
                    instance.unit.Destroyed = true;
                }
                // The configured reward is the ad console's setting, not run state: it stays.
                instance = null;
            };
        }

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        // The reward every ad unit gives, as set in the ad console; unset (or a null type), none
        // is given.
        public static void ConfigureReward(string type, double amount)
        {
            configuredReward = type == null ? null : new Reward { Type = type, Amount = amount };
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            unit.UnitId = adUnitId;
            unit.Load(this, () => OnAdLoaded, () => OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return unit.Loaded;
        }

        public void Show()
        {
            if (!unit.Loaded)
            {
                unit.Log("show ignored: no ad loaded");
                return;
            }
            unit.Loaded = false;
            Reward reward = configuredReward;
            unit.Log(reward == null ? "shown (no reward configured)" : "shown");
            List<Action> steps = new List<Action>
            {
                () => unit.Raise(OnAdOpening, this, "OnAdOpening", EventArgs.Empty),
                () => unit.Raise(OnAdStarted, this, "OnAdStarted", EventArgs.Empty)
            };
            if (reward != null)
            {
                steps.Add(() => unit.Raise(OnAdRewarded, this,
                    "OnAdRewarded: " + reward.Amount + " " + reward.Type,
                    new Reward { Type = reward.Type, Amount = reward.Amount }));
            }
            steps.Add(() => unit.Raise(OnAdClosed, this, "OnAdClosed", EventArgs.Empty));
            unit.Steps(steps);
        }
    }
}

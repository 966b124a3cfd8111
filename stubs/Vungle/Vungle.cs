// Stand-in for the Vungle ads SDK: no video is played and nothing goes over the network. init,
// loadAd and playAd are logged and answered through the SDK's static events on later frames: an
// ad becomes playable while Application.internetReachability is reachable, and playing it starts
// and finishes it as a completed view. As the SDK does, the first placement given to init is
// auto-cached: loaded by itself after init and again after each play.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs
{
    public bool WasCallToActionClicked { get; set; }

    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    private static readonly HashSet<string> placements = new HashSet<string>();
    private static readonly HashSet<string> playable = new HashSet<string>();
    private static bool initialized;
    private static string autoCached;

    static Vungle()
    {
        Engine.Resetting += () =>
        {
            placements.Clear();
            playable.Clear();
            initialized = false;
            autoCached = null;
            onInitializeEvent = null;
            adPlayableEvent = null;
            onAdStartedEvent = null;
            onAdFinishedEvent = null;
            onLogEvent = null;
        };
    }

    public static event Action onInitializeEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string> onLogEvent;

    public static void init(string appId, string[] placementIds)
    {
        string[] ids = placementIds ?? new string[0];
        Log("init " + appId + " with placements " + string.Join(", ", ids));
        Engine.Later(() =>
        {
            initialized = true;
            placements.UnionWith(ids);
            Log("onInitializeEvent");
            if (onInitializeEvent != null)
            {
                onInitializeEvent();
            }
            if (ids.Length > 0 && autoCached == null)
            {
                autoCached = ids[0];
                loadAd(autoCached);
            }
        });
    }

    public static void loadAd(string placementId)
    {
        bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
        Log("loadAd " + placementId);
        Engine.Later(() =>
        {
            if (!initialized || !placements.Contains(placementId))
            {
                RaiseLog("loadAd " + placementId + ": " + (initialized ? "unknown placement" : "SDK not initialized"));
                return;
            }
            if (reachable)
            {
                playable.Add(placementId);
            }
            else
            {
                playable.Remove(placementId);
            }
            Log("adPlayableEvent " + placementId + " " + reachable);
            if (adPlayableEvent != null)
            {
                adPlayableEvent(placementId, reachable);
            }
        });
    }

    public static void playAd(string placementId)
    {
        Log("playAd " + placementId);
        // A playable ad is used up by playing it.
        if (!playable.Remove(placementId))
        {
            Engine.Later(() => RaiseLog("playAd " + placementId + ": no playable ad; load one first"));
            return;
        }
        Engine.Later(() =>
        {
            Log("onAdStartedEvent " + placementId);
            Engine.Later(() =>
            {
                Log("onAdFinishedEvent " + placementId);
                if (onAdFinishedEvent != null)
                {
                    onAdFinishedEvent(placementId, new AdFinishedEventArgs { IsCompletedView = true });
                }
                if (placementId == autoCached)
                {
                    loadAd(placementId);
                }
            });
            if (onAdStartedEvent != null)
            {
                onAdStartedEvent(placementId);
            }
        });
    }

    private static void RaiseLog(string text)
    {
        Log("onLogEvent " + text);
        if (onLogEvent != null)
        {
            onLogEvent(text);
        }
    }

    private static void Log(string text)
    {
        Debug.Log("[Vungle] " + text);
    }
}

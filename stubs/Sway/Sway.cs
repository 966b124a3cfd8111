// Stand-in for the Sway analytics client: nothing is sent over the network. Each event that would
// be sent is written to the log as one line ("[Sway] name k=v k=v ...") and kept in Sway.Sent.
// Timed events keep their start time (Time.realtimeSinceStartup) and params until their end sends
// them with a "duration" in seconds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Sway
{
    // An event as it would have been sent.
    public sealed class SentEvent
    {
        internal SentEvent(string name, Dictionary<string, string> parameters, string userId)
        {
            Name = name;
            Params = new ReadOnlyDictionary<string, string>(parameters);
            UserId = userId;
        }

        public string Name { get; private set; }

        public IReadOnlyDictionary<string, string> Params { get; private set; }

        public string UserId { get; private set; }
    }

    private sealed class TimedEvent
    {
        public float Start;
        public Dictionary<string, string> Params;
    }

    private static readonly List<SentEvent> sent = new List<SentEvent>();
    private static readonly Dictionary<string, TimedEvent> open = new Dictionary<string, TimedEvent>();
    private static string userId;

    static Sway()
    {
        Sent = sent.AsReadOnly();
        Engine.Resetting += () =>
        {
            sent.Clear();
            open.Clear();
            userId = null;
        };
    }

    public static IReadOnlyList<SentEvent> Sent { get; private set; }

    public static void setUserID(string id)
    {
        userId = id;
    }

    public static void trackEvent(string name, Dictionary<string, string> param)
    {
        Send(name, Merge(new Dictionary<string, string>(), param));
    }

    public static void trackTimedEventBegin(string name, Dictionary<string, string> param, bool restart)
    {
        if (open.ContainsKey(name) && !restart)
        {
            return;
        }
        open[name] = new TimedEvent
        {
            Start = Time.realtimeSinceStartup,
            Params = Merge(new Dictionary<string, string>(), param)
        };
    }

    public static void trackTimedEventAppend(string name, Dictionary<string, string> param)
    {
        TimedEvent timed;
        if (open.TryGetValue(name, out timed))
        {
            Merge(timed.Params, param);
        }
    }

    public static void trackTimedEventEnd(string name, Dictionary<string, string> param)
    {
        TimedEvent timed;
        if (!open.TryGetValue(name, out timed))
        {
            Send(name, Merge(new Dictionary<string, string>(), param));
            return;
        }
        open.Remove(name);
        Dictionary<string, string> all = Merge(timed.Params, param);
        float duration = Time.realtimeSinceStartup - timed.Start;
        all["duration"] = duration.ToString("0.###", CultureInfo.InvariantCulture);
        Send(name, all);
    }

    // Copies param into target (later values win) and returns target.
    private static Dictionary<string, string> Merge(Dictionary<string, string> target, Dictionary<string, string> param)
    {
        if (param != null)
        {
            foreach (KeyValuePair<string, string> pair in param)
            {
                target[pair.Key] = pair.Value;
            }
        }
        return target;
    }

    private static void Send(string name, Dictionary<string, string> parameters)
    {
        sent.Add(new SentEvent(name, parameters, userId));
        Debug.Log("[Sway] " + name + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)));
    }
}

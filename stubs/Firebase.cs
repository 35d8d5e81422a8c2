// Stand-in for Firebase Remote Config (a server) and Firebase Analytics: the defaults are all the server holds; analytics events are logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, object> defaults = new Dictionary<string, object>();
        static ConfigInfo info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        internal static void ResetState()
        {
            defaults = new Dictionary<string, object>();
            info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };
        }

        public static ConfigInfo Info { get { return info; } }

        public static void SetDefaults(IDictionary<string, object> defaultsMap)
        {
            defaults = new Dictionary<string, object>(defaultsMap);
            Debug.Log("[RemoteConfig] defaults set: " + string.Join(", ", defaults.Keys));
        }

        /// <summary>
        /// Completes on the next frame with Success, as a fetch over the network completes after the caller has moved
        /// on.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // cacheExpiration is ignored here and the fetch never fails or throttles, whereas the
            // Firebase fetch can fail and may reuse a cached result newer than cacheExpiration.
            TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
            Debug.Log("[RemoteConfig] fetch started");
            PlayerLoop.NextFrame(() =>
            {
                info.LastFetchStatus = LastFetchStatus.Success;
                info.FetchTime = DateTime.Now;
                source.SetResult(true);
            });
            return source.Task;
        }

        public static bool ActivateFetched()
        {
            // This returns true even when nothing was fetched, whereas Firebase returns false when
            // no fetched config is waiting to be activated.
            Debug.Log("[RemoteConfig] fetched values activated");
            return true;
        }

        /// <summary>The default for the key, or "" for a key that has none.</summary>
        public static ConfigValue GetValue(string key)
        {
            object value;
            string text = defaults.TryGetValue(key, out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
            return new ConfigValue { StringValue = text };
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;

        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, Parameter[] parameters)
        {
            Debug.Log("[Analytics] " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
        }
    }
}

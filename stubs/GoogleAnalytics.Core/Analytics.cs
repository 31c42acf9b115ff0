// Stand-in for the Google Analytics SDK for Windows (GoogleAnalytics.Core), holding only what
// NorvaVan's gaTracker uses. A tracker builds each hit as the Measurement Protocol names its fields
// and hands it to GAServiceManager, which takes the hits and sends nothing: dispatching drops them.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GoogleAnalytics.Core
{
    /// <summary>
    /// A width and a height in pixels.
    /// </summary>
    public struct Dimensions
    {
        public Dimensions(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public override string ToString()
        {
            return Width.ToString(CultureInfo.InvariantCulture) + "x" + Height.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// What every hit tells of the client: its ID, screen, browser and language.
    /// </summary>
    public class PlatformInfoProvider
    {
        public string AnonymousClientId { get; set; }

        public Dimensions? ScreenResolution { get; set; }

        public Dimensions? ViewPortResolution { get; set; }

        public string UserAgent { get; set; }

        public string UserLanguage { get; set; }
    }

    /// <summary>
    /// Makes one tracker per property ID; opting the app out stops every tracker's hits.
    /// </summary>
    public class TrackerManager
    {
        private readonly PlatformInfoProvider m_platformInfo;
        private readonly Dictionary<string, Tracker> m_trackers = new Dictionary<string, Tracker>();

        public TrackerManager(PlatformInfoProvider platformInfoProvider)
        {
            m_platformInfo = platformInfoProvider;
        }

        public bool AppOptOut { get; set; }

        public Tracker GetTracker(string propertyId)
        {
            Tracker tracker;
            if (!m_trackers.TryGetValue(propertyId, out tracker))
            {
                tracker = new Tracker(propertyId, m_platformInfo, this);
                m_trackers.Add(propertyId, tracker);
            }
            return tracker;
        }
    }

    /// <summary>
    /// Builds the hits of one property. Custom dimensions and metrics and the session flags go with
    /// the next hit only.
    /// </summary>
    public class Tracker
    {
        private readonly string m_propertyId;
        private readonly PlatformInfoProvider m_platformInfo;
        private readonly TrackerManager m_manager;
        private readonly Dictionary<string, string> m_nextHitFields = new Dictionary<string, string>();

        internal Tracker(string propertyId, PlatformInfoProvider platformInfo, TrackerManager manager)
        {
            m_propertyId = propertyId;
            m_platformInfo = platformInfo;
            m_manager = manager;
        }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public string UserId { get; set; }

        public bool IsAnonymizeIpEnabled { get; set; }

        public string CampaignMedium { get; set; }

        public string CampaignSource { get; set; }

        public void SetCustomDimension(int index, string value)
        {
            m_nextHitFields["cd" + index.ToString(CultureInfo.InvariantCulture)] = value;
        }

        public void SetCustomMetric(int index, long value)
        {
            m_nextHitFields["cm" + index.ToString(CultureInfo.InvariantCulture)] = value.ToString(CultureInfo.InvariantCulture);
        }

        public void SetStartSession(bool value)
        {
            setSessionControl(value, "start");
        }

        public void SetEndSession(bool value)
        {
            setSessionControl(value, "end");
        }

        public void SendView(string screenName)
        {
            send("screenview", new Dictionary<string, string> { { "cd", screenName } });
        }

        public void SendEvent(string category, string action, string label, long value)
        {
            send("event", new Dictionary<string, string>
            {
                { "ec", category }, { "ea", action }, { "el", label }, { "ev", value.ToString(CultureInfo.InvariantCulture) }
            });
        }

        public void SendException(string description, bool isFatal)
        {
            send("exception", new Dictionary<string, string> { { "exd", description }, { "exf", isFatal ? "1" : "0" } });
        }

        public void SendTiming(TimeSpan time, string category, string variable, string label)
        {
            send("timing", new Dictionary<string, string>
            {
                { "utc", category }, { "utv", variable }, { "utl", label },
                { "utt", ((long)time.TotalMilliseconds).ToString(CultureInfo.InvariantCulture) }
            });
        }

        private void setSessionControl(bool value, string control)
        {
            if (value)
            {
                m_nextHitFields["sc"] = control;
            }
            else if (m_nextHitFields.ContainsKey("sc") && m_nextHitFields["sc"] == control)
            {
                m_nextHitFields.Remove("sc");
            }
        }

        private void send(string hitType, Dictionary<string, string> hitFields)
        {
            Dictionary<string, string> hit = new Dictionary<string, string>
            {
                { "v", "1" }, { "tid", m_propertyId }, { "t", hitType }, { "cid", m_platformInfo.AnonymousClientId },
                { "uid", UserId }, { "an", AppName }, { "av", AppVersion }, { "cm", CampaignMedium }, { "cs", CampaignSource },
                { "ua", m_platformInfo.UserAgent }, { "ul", m_platformInfo.UserLanguage }
            };
            if (IsAnonymizeIpEnabled)
            {
                hit["aip"] = "1";
            }
            if (m_platformInfo.ScreenResolution.HasValue)
            {
                hit["sr"] = m_platformInfo.ScreenResolution.Value.ToString();
            }
            if (m_platformInfo.ViewPortResolution.HasValue)
            {
                hit["vp"] = m_platformInfo.ViewPortResolution.Value.ToString();
            }
            foreach (KeyValuePair<string, string> field in m_nextHitFields)
            {
                hit[field.Key] = field.Value;
            }
            m_nextHitFields.Clear();
            foreach (KeyValuePair<string, string> field in hitFields)
            {
                hit[field.Key] = field.Value;
            }

            // An opted-out app makes no hits at all.
            if (!m_manager.AppOptOut)
            {
                GAServiceManager.Current.SendHit(hit);
            }
        }
    }

    /// <summary>
    /// The queue between the trackers and the service. A negative DispatchPeriod holds the hits
    /// until Dispatch is called; otherwise each hit is dispatched as it comes. Dispatching sends
    /// nothing here: the hits are dropped.
    /// </summary>
    public class GAServiceManager
    {
        private static readonly GAServiceManager s_current = new GAServiceManager();
        private readonly Queue<IDictionary<string, string>> m_hits = new Queue<IDictionary<string, string>>();
        private readonly object m_lock = new object();

        public static GAServiceManager Current
        {
            get { return s_current; }
        }

        public TimeSpan DispatchPeriod { get; set; }

        public void Dispatch()
        {
            lock (m_lock)
            {
                m_hits.Clear();
            }
        }

        internal void SendHit(IDictionary<string, string> hit)
        {
            lock (m_lock)
            {
                m_hits.Enqueue(hit);
            }
            if (DispatchPeriod >= TimeSpan.Zero)
            {
                Dispatch();
            }
        }
    }
}

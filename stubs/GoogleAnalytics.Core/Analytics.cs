// Stand-in for the Google Analytics SDK for Windows (GoogleAnalytics.Core), holding only what
// NorvaVan's gaTracker uses. It is a plain stand-in for the analytics service: a tracker takes
// each hit and sends nothing.
using System;
using System.Collections.Generic;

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
    /// Makes one tracker per property ID.
    /// </summary>
    public class TrackerManager
    {
        private readonly Dictionary<string, Tracker> m_trackers = new Dictionary<string, Tracker>();

        public TrackerManager(PlatformInfoProvider platformInfoProvider)
        {
        }

        public bool AppOptOut { get; set; }

        public Tracker GetTracker(string propertyId)
        {
            Tracker tracker;
            if (!m_trackers.TryGetValue(propertyId, out tracker))
            {
                tracker = new Tracker();
                m_trackers.Add(propertyId, tracker);
            }
            return tracker;
        }
    }

    /// <summary>
    /// Takes the hits of one property; none is sent.
    /// </summary>
    public class Tracker
    {
        internal Tracker()
        {
        }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public string UserId { get; set; }

        public bool IsAnonymizeIpEnabled { get; set; }

        public string CampaignMedium { get; set; }

        public string CampaignSource { get; set; }

        public void SetCustomDimension(int index, string value)
        {
        }

        public void SetCustomMetric(int index, long value)
        {
        }

        public void SetStartSession(bool value)
        {
        }

        public void SetEndSession(bool value)
        {
        }

        public void SendView(string screenName)
        {
        }

        public void SendEvent(string category, string action, string label, long value)
        {
        }

        public void SendException(string description, bool isFatal)
        {
        }

        public void SendTiming(TimeSpan time, string category, string variable, string label)
        {
        }
    }

    /// <summary>
    /// The dispatch of the hits to the service, which sends nothing here.
    /// </summary>
    public class GAServiceManager
    {
        private static readonly GAServiceManager s_current = new GAServiceManager();

        public static GAServiceManager Current
        {
            get { return s_current; }
        }

        public TimeSpan DispatchPeriod { get; set; }

        public void Dispatch()
        {
        }
    }
}

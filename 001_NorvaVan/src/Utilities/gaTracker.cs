using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using NorvaVan.Properties;
using NorvaVanUtilities;
using NorvaVanUtilities.util;

using GoogleAnalytics.Core;
using System.Threading.Tasks;
using System.Diagnostics;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// Wraps one Google Analytics tracker for the app. Every send goes through mTracker, so the
    /// constructor must finish before any other member is used.
    /// </summary>
    public class gaTracker
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static Settings UserSettings = NorvaVan.App.GetSettings();
        //Google Analytics 
        TrackerManager mTrackerManager = null;
        Tracker mTracker = null;
        string mClientID = null;      // ClientID is a locally persisted guid
        private bool session_active = false;
        private DateTime sessionStartTime;


        /// <summary>
        /// Dictionary to be used with GoogleAnalytics CustomDimensions.
        /// The keys must match registry values names in order for their corresponding CustomDimensions values to populate correctly
        /// </summary>
        private Dictionary<string, custom_dimension> customDimensionDictionary = new Dictionary<string, custom_dimension>()
        {
            {registry_keys_hpsp.country.ToString(), custom_dimension.Country },
            {registry_keys_hpsp.language.ToString(), custom_dimension.Language },
            {registry_keys_hpsp.productname.ToString(), custom_dimension.ProductName },
            {registry_keys_hpsp.release.ToString(), custom_dimension.Release },
            {registry_keys_hpsp.hardwaretype.ToString(), custom_dimension.HardwareType },
            {registry_keys_hpsp.segment.ToString(), custom_dimension.Segment }
        };

        public gaTracker(touch_point tp)
        {

            // The client ID is created once and saved in user settings so later runs report under
            // the same ID. A new GUID is made only when the stored value is exactly empty.
            mClientID = UserSettings.UserID;
            if (mClientID == String.Empty)
            {
                mClientID = System.Guid.NewGuid().ToString();
                UserSettings.UserID = mClientID;
                UserSettings.Save();
            }

            // Setup the manager
            if (mTrackerManager == null)
            {
                // The manager has to exist before setupTrackr runs, because the tracker is
                // obtained from it.
                setupTrackManager();
            }

            // Create the tracker
            if (mTracker == null)
            {
                setupTrackr(tp);
            }


        }

        /// <summary>
        /// Allows for manual dispatching - can manually call Dispatch whenever needed
        /// </summary>
        public void manualDispatch()
        {
            // A negative period turns periodic dispatch off, so hits wait until dispatch() is
            // called.
            GAServiceManager.Current.DispatchPeriod = TimeSpan.FromSeconds(-1);
        }

        /// <summary>
        /// Manually call GoogleAnalytics.Core.GAServiceManager.Current.Dispatch()
        /// </summary>
        public void dispatch()
        {
            GAServiceManager.Current.Dispatch();
        }
        /// <summary>
        /// Let the GAServiceManager dispatch at default rates
        /// </summary>
        public void automaticDispatch()
        {
            // A zero period hands timing back to the library's default automatic dispatch.
            GAServiceManager.Current.DispatchPeriod = TimeSpan.FromSeconds(0);
        }

        /// <summary>
        /// Sets the current trackers OptOut value
        /// </summary>
        /// <param name="optOut">Boolean value whether the app should opt out of Google Analytics</param>
        public void setOptOut(bool optOut)
        {
            mTrackerManager.AppOptOut = optOut;
        }

        /// <summary>
        /// utility to track the current screen so that other events that get tracked know which screen they are assocaited with.
        /// We need to be able to update this in multiple ways
        /// 1) called everytime you send a window open event with the name of the window
        /// 2) sync it with the hideout in case a window openning event doesn't happen first (certain dialoigs can timeout)
        /// 3) called with the result from desian
        /// </summary>
        public string current_screen { get; set; }

        /// <summary>
        /// Sets up TrackerManager
        /// </summary>
        private void setupTrackManager()
        {
            // WorkArea is the desktop minus the taskbar and is reported as the viewport. The
            // screen resolution is the full primary monitor bounds.
            Rect r = SystemParameters.WorkArea;
            Dimensions ScreenResolution = new Dimensions(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            Dimensions ViewPortResolution = new Dimensions((int)r.Width, (int)r.Height);
            string os = Environment.OSVersion.ToString();

            mTrackerManager = new TrackerManager(new PlatformInfoProvider()
            {
                AnonymousClientId = mClientID,
                ScreenResolution = ScreenResolution,
                UserAgent = "Mozilla/5.0 " + os + "Windows NT (compatible; MSIE 10.0; 64-bit; Trident/6.0;)",
                UserLanguage = "en-US",
                ViewPortResolution = ViewPortResolution
            });
        }

        /// <summary>
        /// Setups and save the tracker created using the TrackerManager
        /// </summary>
        private void setupTrackr(touch_point tp)

        {
            mTracker = mTrackerManager.GetTracker("UA-XXXXXXXX-X");
            mTracker.AppName = "com.hp.mss.hpsp";
            mTracker.AppVersion = AssemblyInfoUtil.Version;
            mTracker.UserId = mClientID;
            // The IP anonymize flag is sent with every hit from this tracker.
            mTracker.IsAnonymizeIpEnabled = true;
            mTracker.CampaignMedium = "website";
            // The touch point that created this tracker is reported as the campaign source on
            // every hit.
            mTracker.CampaignSource = tp.ToString();
        }

        /// <summary>
        /// Call to manually kick off the session tracking.
        /// This will create a new google analytics session that sets sessionID.
        /// the custom dimensions are defined as session level 
        /// </summary>
        public async void StartSession()
        {
            // A second call while a session is open is ignored, so only one start hit is sent per
            // session.
            if(session_active)
            {
                return;
            }
            session_active = true;
            
            // The start time is recorded before the awaits so that EndSession can measure the
            // duration even if it runs before the sends finish.
            sessionStartTime = DateTime.Now;
            
            // These calls go to GlideClipboard.Tracker(), not to this instance. Each step is
            // awaited before the next so the order holds: start flag, then session dimensions,
            // then the start event.
            await Task.Run(() => GlideClipboard.Tracker().setUpSession());
            await Task.Run(() => GlideClipboard.Tracker().sendCustomDimensionsForSession());
            // once these are set, we can't change them within the session, must wait for new session
            await Task.Run(() => GlideClipboard.Tracker().sendSessionStarted());
        }

        //End and save session if its time
        public void EndSession()
        {
            // Calling this without an open session does nothing, so no timing hit with a stale
            // start time is sent.
            if (!session_active)
            {
                return;
            }
            session_active = false;
            TimeSpan duration = DateTime.Now - sessionStartTime;
            // The duration is sent before the end flag so the timing hit still belongs to the
            // session being closed.
            GlideClipboard.Tracker().sendSessionTime(duration);
            GlideClipboard.Tracker().setEndSession();

            
        }

        /// <summary>
        /// a version of WindowViewed to save strongly typing the screen
        /// </summary>
        /// <param name="screen"></param>
        public void windowViewed(screens screen)
        {
            // The screen is also set by the string overload, so this assignment is repeated.
            current_screen = screen.ToString();
            windowViewed(screen.ToString());
        }

        /// <summary>
        /// Tracks the view of a given window / dialog / page (conceptually) in the app. 
        /// this should given arount the navigation event that starts the flow of the new page
        /// and concludes on a button click event.
        /// </summary>
        /// <param name="windowName">Window Name</param>
        public void windowViewed(string windowName)
        {
            // current_screen is set before sending, so later button and legal events are labelled
            // with this window.
            current_screen = windowName;
            
            m_log.Debug(" window opened - " + windowName);
            mTracker.SendView(windowName);
        }


        /// <summary>
        /// standard user exception sent by the workflow as the applicaiton progresses.
        /// the error codes are also displayed in the pop up for the users to refer to 
        /// and support because they aren't supposed to see the messaging we display normally.
        /// </summary>
        /// <param name="exception"></param>
        public void sendException(GlideClipboard.error_codes exception, bool fatal = false)
        {
            mTracker.SendException(exception.ToString(), fatal);
        }

        public void sendCustomMetric(custom_metrics metric, int value)
        {
            mTracker.SetCustomMetric((int)metric, value);
        }

        /// <summary>
        /// sends the hpsa and release version information as custom dimensions.
        /// these are only updated at the start of the session
        /// </summary>
        public void sendCustomDimensionsForSession()
        {
            // Each dictionary key is a registry value name. A value that is missing or unreadable
            // is sent as "un-initialized" instead of being skipped.
            foreach (KeyValuePair<string, custom_dimension> entry in customDimensionDictionary)
            {
                sendCustomDimension(entry.Value, getValueFromRegistry(entry.Key));
            }
        }

        /// <summary>
        /// helper function that pulls values from the registry, but doesn't know which key it needs to find
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private string getValueFromRegistry(string key)
        {
            object value = null;
            try
            {
                // An empty machine name opens the local machine's HKLM through the remote API.
                using (RegistryKey localKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ""))
                using (RegistryKey localSubKey = localKey.OpenSubKey("SOFTWARE\\Velvito-Calmelix\\HPSPDashboard"))
                {
                    if (localSubKey != null)  // 32 bit system with 32 AND 64 bit orbit installed
                        value = localSubKey.GetValue(key);
                }
              

                // The cast to string throws if the value is not a string. That exception is caught
                // below and the fallback is returned.
                if (value != null)
                    return (string)value;
            }
            catch (Exception ex)
            {
                m_log.Error("Error getting System Info from register: " + ex.Message);
            }

            // This is also returned when the subkey does not exist.
            return "un-initialized";
        }

        /// <summary>
        /// handles the work of enumerating the custom dimension enum value and then calling the analytics library
        /// </summary>
        /// <param name="dimension"></param>
        /// <param name="value"></param>
        private void sendCustomDimension(custom_dimension dimension, string value)
        {

            int dimensionEnumValue = (int)dimension;
            // The enum's integer value is used as the dimension index, so the order of the enum
            // members must match the dimension slots.
            mTracker.SetCustomDimension(dimensionEnumValue, value);
        }

        public void SendGetHPSA_Badge(bool blocking)
        {
            // The update flag dimension is set before the event so it is attached to that hit.
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);

            sendEvent(gv.baz(18499), gv.baz(18501), gv.baz(18527), 0);
        }

        public void sendGesture(clip_gesture g)
        {
            sendCustomDimension(custom_dimension.Gesture, g.ToString());
        }

        public void SendGetHPSA_Clicked(bool blocking)
        {
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);
            sendEvent(gv.baz(18499), gv.baz(18536), gv.baz(18527), 0);
        }

        private void sendEvent(string category, string action, string label, long v)
        {
            mTracker.SendEvent(category, action, label, v);
        }


        private void sendUiEvent(string action, string label)
        {
            string category = gv.baz(18553);
            sendEvent(category, action, label, 0);
        }

        public void sendUserActionException(user_exception_actions action, GlideClipboard.error_codes code)
        {
            string category = gv.baz(18549);
            string label = code.ToString();
            if (code == GlideClipboard.error_codes.FoldersNotAllowed)
            {
                label = gv.baz(18590);
            }
            sendEvent(category, action.ToString(), label, 0);
        }
        public void sendClearUserActionException(GlideClipboard.error_codes code)
        {
            string category = gv.baz(18549);
            string action = gv.baz(18606);
            string label = code.ToString();
            if (code == GlideClipboard.error_codes.FoldersNotAllowed)
            {
                label = gv.baz(18590);
            }
            sendEvent(category, action, label, 0);
        }

        public void sendSessionStarted()
        {
           
            string category = gv.baz(18619);
            sendEvent(category, gv.baz(18611), DateTime.Now.ToString(), 0);
        }

        /// <summary>
        /// sends a unpair event to google analytics including the name of the device that was unpaired.
        /// </summary>
        /// <param name="name">name of the unpaired device</param>
        public void sendUnpair(string name)
        {

            string category = gv.baz(18635);
            string action = gv.baz(18629);
            sendEvent(category, action, name, -1);
        }

     
        public void sendNotification(notification n)
        {
            string category = gv.baz(18646);
            string action = gv.baz(18659);
            sendEvent(category, n.ToString(), action, 1);
        }

        /// <summary>
        /// sends an event when the user clicks the dismiss button on the HPSA prompt
        /// </summary>
        /// <param name="blocking">whether the update is blocking</param>
        public void sendHPSA_DismissClicked(bool blocking)
        {
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);
            sendEvent(gv.baz(18499), gv.baz(18698), gv.baz(18527), 0);
        }

        /// <summary>
        /// sends an event when the user clicks the dismiss button on the None_HPSA prompt
        /// </summary>
        /// <param name="blocking">whether the update is blocking</param>
        public void sendUpdate_DismissClicked(bool blocking)
        {
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);
            sendEvent(gv.baz(18499), gv.baz(18698), gv.baz(18693), 0);
        }

        public void sendHPSA_ReInstall(bool blocking, bool success)
        {
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            string action = success ? gv.baz(18747) : gv.baz(18708);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);

            sendEvent(gv.baz(18499), action, gv.baz(18527), 0);
        }

        public void sendOOBE_Updateretry(bool blocking)
        {
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);
            sendEvent(gv.baz(18499), gv.baz(18767), gv.baz(18693), 0);
        }
        public void sendUpdateBadge(bool blocking)
        {
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);
            sendEvent(gv.baz(18499), gv.baz(18783), gv.baz(18693), 0);
        }

        public void sendUpdateClicked(bool blocking)
        {
            string flag = blocking ? gv.baz(18506) : gv.baz(18494);
            sendCustomDimension(custom_dimension.UpdateFlag, flag);
            sendEvent(gv.baz(18499), gv.baz(18769), gv.baz(18693), 0);
        }

        /// <summary>
        /// sends a pair event to google analytics with the name of the device paired with orbit
        /// </summary>
        /// <param name="name">name of device paired</param>
        public void sendPairedDevices(string name)
        {

            string category = gv.baz(18635);
            string action = gv.baz(18810);
            sendEvent(category, action, name, 1);
        }

        public void sendSettingsClicked(settings_action action, settings_access access)
        {
            sendEvent(gv.baz(18813), action.ToString(), access.ToString(), 0);
        }

        public void sendPairClicked(settings_access access)
        {
            sendEvent(gv.baz(18813), gv.baz(18805), access.ToString(), 0);
        }

        /// <summary>
        /// handles sending the internet check for tracking
        /// </summary>
        /// <param name="hasInternet">has internet</param>
        public void sendInternetCheck(bool hasInternet)
        {
            string category = gv.baz(18822);
            string action = gv.baz(18838);
            string label = hasInternet ? gv.baz(18855) : gv.baz(18848);
            // The bool is also sent as the numeric event value, 1 for true and 0 for false, so the
            // results can be summed.
            sendEvent(category, action, label, Convert.ToInt16(hasInternet));
        }

        /// <summary>
        /// handles sending a download check for tracking
        /// </summary>
        /// <param name="hasDownload">has the download completed</param>
        public void sendDownloadCheck(bool hasDownload)
        {
            string category = gv.baz(18822);
            string action = gv.baz(18875);
            string label = hasDownload ? gv.baz(18855) : gv.baz(18848);
            sendEvent(category, action, label, Convert.ToInt16(hasDownload));
        }

        /// <summary>
        /// handles sending a embargo check for tracking
        /// </summary>
        /// <param name="isEmbargo">embargo state</param>
        public void sendEmbargoCheck(bool isEmbargo)
        {
            string category = gv.baz(18822);
            string action = gv.baz(18892);
            string label = isEmbargo ? gv.baz(18855) : gv.baz(18848);
            sendEvent(category, action, label, Convert.ToInt16(isEmbargo));
        }

        /// <summary>
        /// handles sending a user attempt to update with NON HPSA
        /// </summary>
        /// <param name="isForced">whether the update is forced</param>
        public void sendNoHPSA(bool isForced)
        {
            string category = gv.baz(18902);
            string action = gv.baz(18921);
            string label = isForced ? gv.baz(18506) : gv.baz(18494);
            sendEvent(category, action, label, 0);
        }
        
        public void sendBlockingUpdate(bool isForced)
        {
            string category = gv.baz(18822);
            string action = gv.baz(18938);
            string label = isForced ? gv.baz(18855) : gv.baz(18848);
            sendEvent(category, action, label, Convert.ToInt16(isForced));
        }

        public void sendUpdateCheck(bool isAvailable)
        {
            string category = gv.baz(18822);
            string action = gv.baz(18958);
            string label = isAvailable ? gv.baz(18855) : gv.baz(18848);
            sendEvent(category, action, label, Convert.ToInt16(isAvailable));
        }

        /// <summary>
        /// handles sending a hpsa installed check for tracking
        /// </summary>
        /// <param name="isInstalled">is hpsa installed</param>
        public void sendHPSAInstalled(bool isInstalled)
        {
            string category = gv.baz(18822);
            string action = gv.baz(18963);
            string label = isInstalled ? gv.baz(18855) : gv.baz(18848);
            sendEvent(category, action, label, Convert.ToInt16(isInstalled));
            if (!isInstalled)
            {
                // A missing installation is also reported as a non-fatal exception, as well as the
                // event.
                sendException(GlideClipboard.error_codes.DORDALIOUninstalled);
            }
        }


        /// <summary>
        /// handles sending a check if HPSA needs an update for tracking
        /// </summary>
        /// <param name="isAvailable">is an update available</param>
        public void sendHPSAUpdateAvailable(bool isAvailable)
        {
            string category = gv.baz(18822);
            string action = gv.baz(18982);
            string label = isAvailable ? gv.baz(18855) : gv.baz(18848);
            sendEvent(category, action, label, Convert.ToInt16(isAvailable));
        }

        /// <summary>
        /// handles sending enable discover
        /// </summary>
        /// <param name="success">whether enabling discovery succeeded</param>
        /// <param name="screen">the screen the request came from</param>
        public void sendEnableDiscovery(bool success, screens screen)
        {
            string category = gv.baz(19017);
            string label = success ? gv.baz(19036) : gv.baz(19035);
            sendEvent(category, button_action.DiscoveryEnabled.ToString(), label, 0);
        }


        public void sendUpdateClick(bool isForced)
        {
            string category = gv.baz(18902);
            string label = isForced ? gv.baz(19066) : gv.baz(19028);
            sendEvent(category, gv.baz(19074), label, 0);
        }

        /// <summary>
        /// sends that the updater's analysis has finished, in the update events' category
        /// </summary>
        public void analysisComplete()
        {
            sendEvent(gv.baz(18499), "AnalysisComplete", string.Empty, 0);
        }

        /// <summary>
        /// sends the update button's click as a button click on the current screen
        /// </summary>
        public void userClickUpdate()
        {
            sendButtonClick(button_action.UpdateNowClicked);
        }

        /// <summary>
        /// sends that the storage-full notice moved on to its clear confirmation
        /// </summary>
        public void diskFullDialogDisplayed()
        {
            sendUserActionException(user_exception_actions.ClearCanvas, GlideClipboard.error_codes.NotEnoughSpace);
        }

        /// <summary>
        /// checks whether a network connection is up, sends the result as the internet check and
        /// returns it
        /// </summary>
        public bool isUserConnectedToInternet()
        {
            bool hasInternet = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            sendInternetCheck(hasInternet);
            return hasInternet;
        }

        /// <summary>
        /// sends the update badge event when the periodic check has found an update
        /// </summary>
        public void updateBadge()
        {
            sendEvent(gv.baz(18499), gv.baz(18783), gv.baz(18693), 0);
        }

        /// <summary>
        /// sends the information about the results of Canvas Sync
        /// </summary>
        /// <param name="t_json">the clip result information being sent</param>
        public void sendCanvasSync(NorvaVanUtilities.ClipTransferInfoJson t_json)
        {
            string category = gv.baz(19100);
            string action = gv.baz(19115);
            string label = t_json.success ? gv.baz(19036) : gv.baz(19131);

            // Canvas sync is always reported as coming from mobile and as mobile to mobile.
            sendCustomDimension(custom_dimension.SourceDeviceCatagory, "mobile");
            sendCustomDimension(custom_dimension.MobileToMobile, "TRUE");
            sendEvent(category, action, label, 0);

            if (!t_json.success)
            {
                // On failure only the failure reason is sent as an exception, and no timing is
                // recorded.
                mTracker.SendException(t_json.failureReason, false);
                return;
            }

            // transferTime is in milliseconds and is split into seconds and a remainder. For
            // example, 2350 becomes 2 s and 350 ms. The cast to int limits the range.
            int seconds = (int)(t_json.transferTime / 1000);
            int milliseconds = (int)(t_json.transferTime - (seconds * 1000));
            TimeSpan _time = new TimeSpan(0, 0, 0, seconds, milliseconds);
            mTracker.SendTiming(_time, gv.baz(19100), gv.baz(19145), gv.baz(19166));
        }

        public void sendLegalRead(legal_action action)
        {
            string category = gv.baz(19165);
            // current_screen is null until a window has been viewed; the event then goes without
            // a label.
            sendEvent(category, action.ToString(), current_screen, 0);
        }

        public void sendDownloadClick(downloadClick type)
        {
            string category = gv.baz(19157);
            string action = type.ToString();
            string label = gv.baz(19170);
            sendEvent(category, action, label, 0);
        }

        public void sendButtonClick(button_action action)
        {
            string category = gv.baz(19017);
            sendEvent(category, action.ToString(), current_screen, 0);
        }

        public void sendButtonClick(button_action action, screens screen)
        {
            string category = gv.baz(19017);
            sendEvent(category, action.ToString(), screen.ToString(), 0);
        }

        public void sendFeatureUse(features f, deviceType source, deviceType target)
        {
            string action = f.ToString();
            string label = "Source:" + source.ToString() + ";Target:" + target.ToString();
            sendFeatureUse(action,label);
        }

        private void sendFeatureUse(string action, string label)
        {
            string category = gv.baz(19215);
            sendEvent(category, action, label, 0);
        }

        // sendClipFileUse is called after user attempts to move files. if size is 0, its attempted
        // else if its less than 0, its a failed transfer
        // else its a success
        // we need the separate success and fail counts to track gesture accurancy.
        public void sendClipFileUse(clip_type type, clip_action action, int size, string fileType = "")
        {
            // The gesture dimension is set before the event so this clip hit carries it.
            sendCustomDimension(custom_dimension.Gesture, action.ToString());
            string category = gv.baz(19226);

            string label = type.ToString();
            // fileType defaults to "", which means no prefix is added to the label.
            if (fileType != "")
            {
                label = fileType + gv.baz(19222) + label;
            }

            sendEvent(category, action.ToString(), label, size);
            
        }

        public void sendClipFileBatch (clip_action action, int size)
        {
            sendCustomDimension(custom_dimension.Gesture, action.ToString());
            string category = gv.baz(19226);
            sendEvent(category, action.ToString(), gv.baz(19220), size);
        }

        public void sendClipboardUse(clip_type type, clip_action action)
        {
            sendCustomDimension(custom_dimension.Gesture, action.ToString());
            string category = gv.baz(19226);
            string label = type.ToString();
            sendEvent(category, action.ToString(), label, 0);
        }

        public void sendOperateContent(clip_type type, clip_operate action, string fileType = "")
        {
            string category = gv.baz(19246);
            string label = type.ToString();
            if (fileType != "")
            {
                label = fileType + gv.baz(19222) + label;
            }
            sendEvent(category, action.ToString(), label, 0);
        }

        public void sendOperateContent(clip_type type, clip_operate action, string fileType, string fileSize)
        {
            string category = gv.baz(19246);
            string label = type.ToString();
            if (fileType != "")
            {
                label = fileType + gv.baz(19222) + label;
            }
            long size = 0;
            try
            {
                // A size that cannot be parsed, including null, is sent as 0 instead of failing
                // the event.
                size = Convert.ToInt64(fileSize);
            }
            catch
            {

            }
            sendEvent(category, action.ToString(), label, size);
        }

        /// <summary>
        /// The value is compared with the lower-case enum name, and the comparison is
        /// case-sensitive.
        /// </summary>
        private bool isFile(string type)
        {
            //files and cliphtml clips get the file label for their copys
            return (type.Equals(clip_type.File.ToString().ToLower()));
           
        }

        private bool isUrl(string type)
        {
            return (type.Equals(clip_type.Url.ToString().ToLower()));
        }

        private bool isEmail(string type)
        {
            return (type.Equals(clip_type.Email.ToString().ToLower()));
        }

        private bool isPhone(string type)
        {
            return (type.Equals(clip_type.Phone.ToString().ToLower()));
        }

        private bool isText(string type)
        {
            // text/clip html gets the text label
            return (type.Equals(clip_type.Text.ToString().ToLower()));
        }


        public void sendTopMost(bool value)
        {
            // The setting is saved to disk before the analytics event is sent.
            UserSettings.AlwaysOnTop = value;
            UserSettings.Save();

            string action = gv.baz(19257);
            string label = value.ToString();

            sendUiEvent(action, label);
        }

        public void sendMinimizeOnIdle(bool value)
        {
            UserSettings.MinimizeOnIdle = value;
            UserSettings.Save();

            string action = gv.baz(19272);
            string label = value.ToString();

            sendUiEvent(action, label);
        }

        private void setEndSession()
        {
            mTracker.SetEndSession(true);
        }

        private void setUpSession()
        {
            mTracker.SetStartSession(true);
        }

        public void sendSessionTime(TimeSpan tspan)
        {
            mTracker.SendTiming(tspan, gv.baz(19282), gv.baz(19285), gv.baz(19166));
        }

        public void sendTurtleTime(TimeSpan tspan)
        {
            mTracker.SendTiming(tspan, gv.baz(19282), gv.baz(19322), gv.baz(19166));
        }

        public void sendHiddenTime(TimeSpan tspan)
        {
            mTracker.SendTiming(tspan, gv.baz(19282), gv.baz(19338), gv.baz(19166));
        }
    }
}

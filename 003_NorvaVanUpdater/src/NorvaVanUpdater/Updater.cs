/*
 * Wraps an update API object to check for, apply and analyse updates. Update and hasUpdates both
 * look up pending updates by title and overwrite the shared updates list. RunAnalaysis starts an
 * analysis and then a timer that polls the API every 5000 ms. When the API reports the analysis is
 * no longer running, the timer stops, a static completion flag is set and RunAnalaysisComplete is
 * raised.
 */
using HP.SupportAssistant;
using NorvaVanUtilities;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Timers;

namespace NorvaVanUpdater
{
    public class Updater : IUpdater
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private AppUpdates mUpdateAPI;
        private List<HPSAUpdate> updates;
        /// <summary>
        /// Static, so it is shared by every instance; it is cleared when a run starts and set when
        /// polling sees that run finish.
        /// </summary>
        private static bool analysis_run = false;


        private System.Timers.Timer refreshTimer;

        public Updater()
        {
            m_log.Debug("Starting Updater");

            if (mUpdateAPI == null)
            {
                m_log.Debug("Instantiating mUpdateAPI");
                try
                {
                    mUpdateAPI = new AppUpdates();
                }
                catch (FileNotFoundException e)
                {
                    m_log.Error("File not found: " + e.Message);
                    // Returning here leaves both the API object and the timer unset.
                    return;
                }
                
                try
                {
                    refreshTimer = new System.Timers.Timer();
                    refreshTimer.Elapsed += new ElapsedEventHandler(RefreshTimer_Elapsed);
                    refreshTimer.Interval = 5000;
                }
                catch (Exception ex)
                {
                    m_log.Debug(ex.Message + ex.StackTrace);
                }
                
            }
            else
            {
                m_log.Debug("Reusing mUpdateAPI");
            }

            
           
        }

        /// <summary>
        /// Stops polling once the API reports no analysis running, then reports completion.
        /// </summary>
        void RefreshTimer_Elapsed(object sender, EventArgs e)
        {
            if (!mUpdateAPI.IsAnalysisRunning())
            {
                refreshTimer.Stop();
                OnRunAnalaysisComplete(EventArgs.Empty);
            }
           
        }

        #region IUpdater Members
        
        

        

        public event EventHandler RunAnalaysisComplete;

       

        /// <summary>
        /// Looks up pending updates for the titles, collects their ids and applies them all in one
        /// call. Any exception, including an empty titles array failing at titles[0], is logged and
        /// turned into false.
        /// </summary>
        public bool Update(string[] titles)
        {
            try
            {
                m_log.Debug("Starting Update: " + titles[0]);
               
                 updates = mUpdateAPI.GetUpdatesList(titles, null);
                
                var updateIds = new List<string>();

                foreach (var tupdate in updates)
                {

                    updateIds.Add(tupdate.UpdateId);
                 
                }

                // Finding no matching updates returns false, as a failure would.
                if (updateIds.Count < 1)
                    return false;

                var success = mUpdateAPI.ApplyUpdates(updateIds.ToArray());
                if (!success)
                    m_log.Error("Failed to update " + titles[0] + ", please see the log at C:\\ProgramData\\MellaDor\\HPAppHelp\\Log for more details.");

               return success;
               
            }
            catch (Exception e)
            {
                m_log.Error(e.Message);
                return false;
            }
       }
       /// <summary>
       /// Unlike Update, exceptions from the lookup are not caught here and reach the caller.
       /// </summary>
       public bool hasUpdates(string[] titles)
       {
            // Each call queries for the titles passed, so updates applied since are not counted.
            updates = mUpdateAPI.GetUpdatesList(titles, null);
            
            m_log.Debug("hasUpdates: " + updates.Count);
            return updates.Count > 0 ? true : false;
        }

        /// <summary>
        /// Stays false until a run started by RunAnalaysis is seen finishing, by this or any other
        /// instance.
        /// </summary>
        public bool hasAnalysisRun()
        {
            return analysis_run;
        }

      

        public bool RunAnalaysis(int level)
        {
            m_log.Debug("Running Analyis with level: " + level);
            // Cleared before starting, so a result left from an earlier run is not reported while
            // this one is in progress.
            analysis_run = false;
            try
            {
                // The timer starts only once the analysis has started, so a failed start raises
                // no completion event.
                if (!mUpdateAPI.RunAnalysis(null, level))
                    return false;
                refreshTimer.Start();
                return true;
              
            }
            catch (Exception e)
            {
                m_log.Error(e.Message);
                return false;
            }

        }

        protected virtual void OnRunAnalaysisComplete(EventArgs e)
        {
            analysis_run = true;
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = RunAnalaysisComplete;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Always false for this implementation.
        /// </summary>
        public bool isDummy()
        {
            return false;
        }
        #endregion
    }
}

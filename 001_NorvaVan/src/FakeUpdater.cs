/*
 * Decides which IUpdater the application uses. initUpdater starts from a FakeUpdaterClass and
 * keeps it unless a service check passes, two assemblies are in the GAC and the updater DLL in the
 * current directory passes CryptUtil's public-key check. When all three pass, the first exported
 * IUpdater type in that DLL is created instead. FakeUpdaterClass reports that updates exist, and
 * it completes an analysis 20 seconds after RunAnalaysis by raising RunAnalaysisComplete from its
 * timer.
 */
using NorvaVanUtilities;
using System;
using System.Reflection;
using System.Windows.Threading;
using LR = NorvaVan.App;

namespace NorvaVan
{
    class FakeUpdater
    {
        private static log4net.ILog m_log = log4net.LogManager.GetLogger("NorvaVan.Utilities.FakeUpdater");

        // When we load the updater dll, we check if the public
        // key of the loaded dll matches that of the NorvaVan.exe.
        // This is a security check so that malicious DLLs will not
        // be loaded. The FakeUpdater class is used instead if this
        // updater dll is not found.
        public static IUpdater initUpdater()
        {
            // Created before any check, so every early return, the catch and the final return hand
            // back this same object, with the GAC result recorded on it once that test has run.
            IUpdater retUpdater = new FakeUpdaterClass();
            if (!LR.L_Resource.isHPSA_ServiceRunning())
            {
                return retUpdater;
            }
            m_log.Debug("FakeUpdater.initUpdater():Loading HPUpdater.dll.");
            try
            {
                string dll_file_path = System.IO.Path.Combine(System.Environment.CurrentDirectory, "HPUpdater.dll");
                bool isHPSAInstalled = Utilities.GacUtil.IsAssemblyInGAC("System.Web.Extensions")
                                       && Utilities.GacUtil.IsAssemblyInGAC("Newtonsoft.Json");
                ((FakeUpdaterClass)retUpdater).isHPSAInstalled = isHPSAInstalled;
                if (!isHPSAInstalled)
                {
                    m_log.Debug("FakeUpdater.initUpdater(): Not using fake Updater because the HPSA.exe isn't installed.");
                    return retUpdater;
                }
                if (!NorvaVanUtilities.CryptUtil.CheckIfFileHasSamePublicKey(dll_file_path))
                {
                    m_log.Debug("FakeUpdater.initUpdater(): NOT using fake Updater because fake updator is NOT signed.");
                    return retUpdater;
                }
                Assembly provider = Assembly.LoadFrom(dll_file_path);
                foreach (Type type in provider.GetExportedTypes())
                {
                    // Types are scanned in GetExportedTypes order, and only the first that
                    // implements IUpdater is tried. CreateInstance uses its parameterless
                    // constructor, and a null from the as-cast returns the fallback rather than
                    // moving on to the next type.
                    if (null != type && type.GetInterface(typeof(IUpdater).FullName) != null)
                    {
                        IUpdater rU = provider.CreateInstance(type.FullName) as IUpdater;
                        return (rU == null) ? retUpdater : rU;
                    }
                }

            }
            catch (System.IO.FileNotFoundException fe)
            {
                // Only a missing file is caught here; other exceptions from loading or reflection
                // propagate to the caller.
                m_log.Error("FakeUpdater:initUpdater():Unable to load HPUpdater.dll. " + fe.Message);
            }
            return retUpdater;
        }

        public class FakeUpdaterClass : IUpdater
        {
            /// <summary>
            /// Static, so after any instance finishes an analysis, hasAnalysisRun returns true on
            /// every instance for the rest of the process.
            /// </summary>
            private static bool analysis_run = false;
            public bool isHPSAInstalled = false;
            public event EventHandler RunAnalaysisComplete;
            /// <summary>
            /// A DispatcherTimer ticks on the dispatcher of the thread that created it, so the
            /// completion event runs on the thread that constructed this object.
            /// </summary>
            private DispatcherTimer refreshTimer = new DispatcherTimer();

            public FakeUpdaterClass()
            {
                refreshTimer.Tick += refreshTimerTick;
                refreshTimer.Interval = new TimeSpan(0, 0, 20);
            }

            private void refreshTimerTick(object sender, EventArgs e)
            {
                // Stopping the timer first means each RunAnalaysis start produces a single
                // completion event.
                refreshTimer.Stop();
                OnRunAnalaysisComplete(EventArgs.Empty);
            }

            public bool hasAnalysisRun()
            {
                return analysis_run;
            }

            public bool hasUpdates(string[] titles)
            {
                return true; //temporary fake to show updates
            }

            public bool isDummy()
            {
                return true;
            }

            public bool RunAnalaysis(int v)
            {
                refreshTimer.Start();
                return true;
            }

            public bool Update(string[] titles)
            {
                System.Threading.Thread.Sleep(10000); // just to make the fake update pause
                return false; // returning false indicates no reboot is needed
            }
            protected virtual void OnRunAnalaysisComplete(EventArgs e)
            {
                analysis_run = true;
                var temp = RunAnalaysisComplete;
                if (temp != null)
                {
                    temp(this, e);
                }
            }
        }

    }
}

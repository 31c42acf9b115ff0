using log4net;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Diagnostics;
using System.IO;

namespace NorvaVanUtilities
{
    /// <summary>
    /// Scheduler class to schedule tasks.
    /// Uses the Microsoft Taskscheduler functions.
    /// </summary>
    public class Scheduler
    {
        private static ILog m_log = LogManager.GetLogger(typeof(NorvaVanUtilities.Scheduler));

        private static void ScheduleTask(string taskName, string user, Trigger trigger, string command, string args, string taskDescription, bool networkNeeded = true)
        {
            // The working directory of the task is the folder that contains the executable.
            string currPath = Path.GetDirectoryName(command);
            Microsoft.Win32.TaskScheduler.Action action = new ExecAction(command, args, currPath);
            ScheduleTask(taskName, user, trigger, action, taskDescription, networkNeeded);
        }

        private static void ScheduleTask(string taskName, string user, Trigger trigger,
            Microsoft.Win32.TaskScheduler.Action action, string taskDescription, bool runOnlyIfOnline = true)
        {
            using (TaskService ts = new TaskService())
            {
                try
                {
                    m_log.Debug("Entering Scheduler.ScheduleTask");
                    var td = ts.NewTask();
                    td.RegistrationInfo.Description = taskDescription;
                    td.RegistrationInfo.Author = "IXVEVO, Inc";

                    var t = td.Settings;
                    td.Settings.StartWhenAvailable = true;
                    td.Settings.DisallowStartIfOnBatteries = false;
                    // Once the end boundary passes, the task is deleted almost right away, making
                    // it one-off.
                    td.Settings.DeleteExpiredTaskAfter = TimeSpan.FromSeconds(1);
                    td.Settings.RunOnlyIfNetworkAvailable = runOnlyIfOnline;

                    td.Triggers.Add(trigger);
                    td.Actions.Add(action);

                    m_log.Debug("Scheduler.ScheduleTask registering");
                    // An InteractiveToken logon runs only while the given user is logged on, so no
                    // password is passed.
                    var task = ts.RootFolder.RegisterTaskDefinition(taskName, td, TaskCreation.CreateOrUpdate, user, null, TaskLogonType.InteractiveToken, null);
                    m_log.Debug("Scheduler.ScheduleTask done.");
                }
                catch (Exception e)
                {
                    // Errors are logged and passed on, so callers know the task was not registered.
                    m_log.Error("Exception in Scheduler.ScheduleTask: " + e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Method to schedule an exe to run ten seconds from now
        /// </summary>
        /// <param name="name">Name of the task</param>
        /// <param name="user">User the task runs as</param>
        /// <param name="pathToExecutable">Full path of the exe</param>
        /// <param name="paramsToExecutable">Arguments for the exe</param>
        /// <param name="description">Description of the task</param>
        public static void runASAP(string name, string user, string pathToExecutable, string paramsToExecutable = null,
            string description = "IXVEVO Glide task")
        {
            TimeTrigger trigger = new TimeTrigger();
            // The ten second lead gives registration time to finish before the start boundary;
            // StartWhenAvailable still runs it if the start is missed.
            trigger.StartBoundary = DateTime.Now + TimeSpan.FromSeconds(10);
            trigger.EndBoundary = DateTime.Now + TimeSpan.FromDays(365);
            // Passes false so the task runs even without a network.
            ScheduleTask(name, user, trigger, pathToExecutable, paramsToExecutable, description, false);
        }
    }
}

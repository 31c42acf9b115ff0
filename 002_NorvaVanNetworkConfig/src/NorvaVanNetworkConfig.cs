/*
 * Runs as a command-line entry point with two modes. When the first argument is "explorer", the
 * rest are passed either to a newly started hpoa.exe, if no NorvaVan or OrbitClient process is
 * running, or through the pipe utility as a file list. Otherwise each argument in turn goes to
 * SetNetworkProfileToPrivate.
 */
using NorvaVanUtilities;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;

class ProfileLauncher
{
    private static log4net.ILog m_log = log4net.LogManager.GetLogger(typeof(ProfileLauncher));
    static void Main(string[] args)
    {
        // With no arguments nothing is logged or done, and argsToString relies on this check
        // because it reads args[0] without testing the length.
        if (args.Length == 0)
        {
            return;
        }
        m_log.Debug("Args received: " + argsToString(args));
        if(args[0] == "explorer")
        {
            ForwardArguments(args);
            return;
        }
        NetworkListManagerWrapper nwxMgrWrapper = new NetworkListManagerWrapper();
        // One wrapper instance handles all arguments, in the order given.
        for (int i = 0; i < args.Length; ++i)
        {

            nwxMgrWrapper.SetNetworkProfileToPrivate(args[i]);
        }
    }

    private static string argsToString(string[] args)
    {
        // return all args in string form
        String cmdStr = args[0];
        // For ["a","b","c"] the result is "a, b:, c:", because the first argument gets no suffix
        // and each later one gets a leading comma and a trailing colon.
        for (int cnt = 1; cnt < args.Length; ++cnt)
        {
            cmdStr = cmdStr + ", " + args[cnt] + ":";
        }
        return cmdStr;
    }
    public static void ForwardArguments(string[] args)
    {
        try
        {
            // File.Exists resolves this relative name against the current working directory.
            var orbitApp = "hpoa.exe";
            bool isMojo = (System.Diagnostics.Process.GetProcessesByName("NorvaVan").Length > 0) ? true : false;
            bool isOrbitClient = (System.Diagnostics.Process.GetProcessesByName("OrbitClient").Length > 0) ? true : false;

            // if mojo or orbit client not open then start Mojo/rcp
            if (!isMojo && !isOrbitClient && File.Exists(orbitApp))
            {
                // The launched app receives the same arguments, "explorer" still first, each quoted.
                System.Diagnostics.Process.Start(orbitApp, "\"" + String.Join("\" \"", args) + "\"");
                return;
            }
            // remove "explorer" first element in args
            string[] filteredFileList = new string[args.Length - 1];
            // Main only calls this method when args[0] is "explorer", so the length is at least
            // one and the copied list may be empty.
            Array.Copy(args, 1, filteredFileList, 0, args.Length-1);

            // otherwise send msg
            GlidepipeConnectionUtil.sendExplorerMsgToPipeServer(new SendToGlideJson() { filesToAdd = filteredFileList });
        }
        catch (Exception e)
        {
            // Any failure in the process checks, the launch or the pipe send stops here, so Main
            // sees no exception.
            m_log.Debug("Error Message: " + e.Message);
        }
    }
}

namespace NorvaVanNetworkConfig
{
    public class Util
    {
        /* String constants */
        public static String GetExecutableName()
        {
            return "NorvaVanNetworkConfig.exe";
        }
    }
}

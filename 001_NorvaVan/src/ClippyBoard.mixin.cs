/*
 * Partial members of the window class that turn server and pairing events into awaited work: a
 * canvas-sync activity is deserialized and handed to the clipboard tracker, three pairing handlers
 * all forward to remotePair, and a post step finishes registration before refreshing devices.
 * Service start-up is guarded by the mInitializingService flag.
 */
using System;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Threading;
using System.Net.Http;

using NorvaVan.Dialogs;
using NorvaVan.Properties;
using NorvaVan.Server;
using NorvaVan.Utilities;
using NorvaVan.VisualElements;

using NorvaVanUtilities;


using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using CustomWindowLib;
using System.Windows.Shell;
using System.IO.Pipes;
using Microsoft.Win32;

using Newtonsoft.Json;

namespace NorvaVan
{
    namespace Dialogs
    {
     
    }

    namespace VisualElements
    {
       
    }

    namespace Utilities
    {
      
        
    }

    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        async private Task processCanvasSync(GlideActivity glideActivity)
        {
            // Deserialization and sending run on a thread-pool task, so the caller awaits without
            // doing this work on its own thread.
            await Task.Run(() =>
            {
                ClipTransferInfoJson clipTransferInfoJson = JsonConvert.DeserializeObject<ClipTransferInfoJson>(glideActivity.featureJSON);
                GlideClipboard.Tracker().sendCanvasSync(clipTransferInfoJson);
            });
        }

        async private Task remotePair_()
        {
            // remotePair_, OnRemotePairRequested and OnPairedDevicesRefresh have identical bodies
            // that simply await remotePair.
            await remotePair();
        }

        async private Task OnRemotePairRequested()
        {
            await remotePair();
        }

        async private Task OnPairedDevicesRefresh()
        {
            await remotePair();
        }

        async private Task OnPost()
        {
            //finish the registration process.
            await processPairCall(PairCall.Post);
            // Runs only after the Post pair call has completed; paired state is updated next, and
            // the device list is fetched last.
            finishRegistration();
            updatePairedState();

            //update
            await m_ServerConnection.getDevices();
        }

        async private Task Server_OnInitializeServiceServers()
        {
            // A call arriving while start-up is still running returns at once and does nothing.
            if (!mInitializingService)
            {
                mInitializingService = true;
                try
                {
                    //start the server
                    await m_ServerConnection.startServer();

                    //update
                    await m_ServerConnection.getDevices();

                    //update
                    await m_ServerConnection.getClips();
                }
                finally
                {
                    // Cleared once server start, device fetch and clip fetch have all returned or one has thrown.
                    mInitializingService = false;
                }
            }
        }

        async private Task ProcessPairRequest()
        {
            // Forwards to handlePairRequest and completes when it does.
            await handlePairRequest();
        }
    }
}

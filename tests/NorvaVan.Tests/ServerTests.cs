/*
 * Feeds JSON pipe messages to GlideActivityHandler.parseGlideActivityJson and checks the kind in
 * type and the payload, for an activity, a server event and a send-to message. The last test hooks
 * the static GeoMapping.L_NetPoller's ConnectivityRead event and triggers one reading.
 */
using Newtonsoft.Json;
using NorvaVan.Server;
using NorvaVanUtilities;
using System;
using System.Net.NetworkInformation;
using Xunit;

namespace NorvaVan.Tests
{
    /// <summary>
    /// Messages on the program's pipe as GlideActivityHandler reads them for ServerConnection, and
    /// the network reading the board hears. ServerConnection itself is not built here: its
    /// constructor takes the user's SID from WindowsIdentity.User, which Mono does not give.
    /// </summary>
    public class ServerTests
    {
        [Fact]
        public void ActivityGivesItsKindAndItsPayload()
        {
            // featureJSON is itself a JSON document carried as an escaped string; the parser keeps
            // it as text, and the test decodes it a second time.
            GlideActivity activity = GlideActivityHandler.parseGlideActivityJson(
                "{\"type\":" + GlideActivity.CANVAS_SYNC + ",\"featureJSON\":\"{\\\"success\\\":false,\\\"failureReason\\\":\\\"timeout\\\",\\\"transferTime\\\":2350}\"}");

            Assert.Equal(GlideActivity.CANVAS_SYNC, activity.type);
            ClipTransferInfoJson info = JsonConvert.DeserializeObject<ClipTransferInfoJson>(activity.featureJSON);
            Assert.False(info.success);
            Assert.Equal("timeout", info.failureReason);
            Assert.Equal(2350, info.transferTime);
        }

        [Fact]
        public void ServerEventCodeIsTheKind()
        {
            // A message that holds only a type leaves featureJSON null.
            GlideActivity activity = GlideActivityHandler.parseGlideActivityJson("{\"type\":" + ServerEvent.REFRESH_HUB_STATUS + "}");

            Assert.Equal(ServerEvent.REFRESH_HUB_STATUS, activity.type);
            Assert.Null(activity.featureJSON);
        }

        [Fact]
        public void ExplorerSendToBringsItsFiles()
        {
            // What NorvaVanNetworkConfig writes to the pipe.
            string message = JsonConvert.SerializeObject(new SendToGlideJson { filesToAdd = new[] { "notes.txt", "photo.png" } });

            GlideActivity activity = GlideActivityHandler.parseGlideActivityJson(message);

            Assert.Equal(new[] { "notes.txt", "photo.png" }, activity.filesToAdd);
            Assert.Equal(0, activity.type);
        }

        [Fact]
        public void NullMessageGivesNoActivity()
        {
            // Null input gives null instead of throwing.
            Assert.Null(GlideActivityHandler.parseGlideActivityJson(null));
        }

        [Fact]
        public void ConnectivityReadingReachesItsListener()
        {
            NetworkConectivityChangedArgs heard = null;
            EventHandler listener = (sender, e) => heard = (NetworkConectivityChangedArgs)e;
            GeoMapping.L_NetPoller.ConnectivityRead += listener;
            try
            {
                // The assertion below relies on the event having fired before readConnectivity
                // returns.
                GeoMapping.L_NetPoller.readConnectivity();
            }
            finally
            {
                // Removed in finally so the static poller keeps no listener from this test.
                GeoMapping.L_NetPoller.ConnectivityRead -= listener;
            }

            Assert.Equal(NetworkInterface.GetIsNetworkAvailable(), heard.Connected);
        }
    }
}

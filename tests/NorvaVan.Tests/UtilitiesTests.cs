/*
 * Tests NistTimeServer against a LocalServer, ProcessUtil against shell scripts in a
 * TempWorkplace, and NetworkListManagerWrapper on the real network list. Each class joins the
 * collection that runs alone, because these tests change static URLs, the current folder or
 * XDG_DATA_HOME.
 */
using Microsoft.WindowsAPICodePack.Net;
using NorvaVanUtilities;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace NorvaVan.Tests
{
    [Collection(TempWorkplace.Collection)]
    public class NistTimeServerTests
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Points the time service at a server on a free port of 127.0.0.1 that gives this one answer.
        private static async Task<double> DeltaFrom(HttpStatusCode status, string body)
        {
            // Constants.NistTimeAPI is static, so it is saved here and put back in finally.
            string savedApi = Constants.NistTimeAPI;
            using (var server = new LocalServer(status, body))
            {
                try
                {
                    Constants.NistTimeAPI = server.Url + "/api/time";
                    return await NistTimeServer.getTimeDelta();
                }
                finally
                {
                    Constants.NistTimeAPI = savedApi;
                }
            }
        }

        private static string MillisecondsSince1970(DateTime utc)
        {
            // Whole milliseconds since 1970 UTC, written as text for the answer body.
            return ((long)(utc - UnixEpoch).TotalMilliseconds).ToString();
        }

        [Fact]
        public async Task DeltaIsHowFarTheServersClockIsAhead()
        {
            // The server claims a time one hour ahead, so the delta is about 3600 s. The time
            // between building the body and getTimeDelta reading the clock can only lower it,
            // hence the range 3590 to 3600.
            double delta = await DeltaFrom(HttpStatusCode.OK, "{\"currentTime\":" + MillisecondsSince1970(DateTime.UtcNow.AddHours(1)) + "}");
            Assert.InRange(delta, 3590, 3600);
        }

        [Fact]
        public async Task AnswerOtherThanOkGivesNoServerTime()
        {
            // A 2xx other than 200 is not read: the server time stays DateTime.MinValue.
            double delta = await DeltaFrom(HttpStatusCode.Accepted, MillisecondsSince1970(DateTime.UtcNow));
            // The delta was computed against DateTime.MinValue at an earlier moment than these
            // bounds, so it lies between them: the later now lowers the lower bound, and 60 s of
            // slack covers the gap.
            Assert.InRange(delta, (DateTime.MinValue - DateTime.UtcNow).TotalSeconds, (DateTime.MinValue - DateTime.UtcNow).TotalSeconds + 60);
            // An error status throws to the caller, which logs it.
            await Assert.ThrowsAsync<WebException>(() => DeltaFrom(HttpStatusCode.InternalServerError, "error"));
        }
    }

    [Collection(TempWorkplace.Collection)]
    public class ProcessUtilTests
    {
        [Fact]
        public async Task ProgramInTheWorkingFolderThatSucceedsGivesTrue()
        {
            using (var place = new TempWorkplace())
            {
                // The script exits with 3 unless its first argument is exactly a b, so success
                // needs the quoted text to arrive as one argument.
                place.Script("check.sh", "[ \"$1\" = \"a b\" ] || exit 3");
                Assert.True(await ProcessUtil.StartProcessFromCurrentWorkingDir("check.sh", "\"a b\"", true));
            }
        }

        [Fact]
        public async Task ProgramThatFailsOrIsMissingGivesFalse()
        {
            using (var place = new TempWorkplace())
            {
                place.Script("check.sh", "[ \"$1\" = \"a b\" ] || exit 3");
                Assert.False(await ProcessUtil.StartProcessFromCurrentWorkingDir("check.sh", "other", true));
                // A missing program gives false instead of throwing.
                Assert.False(await ProcessUtil.StartProcessFromCurrentWorkingDir("missing.sh", "\"a b\"", true));
            }
        }
    }

    [Collection(TempWorkplace.Collection)]
    public class NetworkListManagerWrapperTests
    {
        [Fact]
        public void NetworkSetToPrivateIsNoLongerPublic()
        {
            using (new TempWorkplace())
            {
                // Needs at least one connection.
                string name = NetworkListManager.GetNetworkConnections().First().Network.Name;
                var wrapper = new NetworkListManagerWrapper();
                Assert.True(wrapper.IsNetworkTypePublic(name));
                Assert.True(wrapper.SetNetworkProfileToPrivate(name));
                // A new wrapper reads the change back, not the one that wrote it.
                Assert.False(new NetworkListManagerWrapper().IsNetworkTypePublic(name));
            }
        }

        [Fact]
        public void UnknownOrNullNetworkGivesFalseAndChangesNothing()
        {
            using (new TempWorkplace())
            {
                var wrapper = new NetworkListManagerWrapper();
                Assert.False(wrapper.IsNetworkTypePublic(null));
                Assert.False(wrapper.IsNetworkTypePublic("no-such-network"));
                Assert.False(wrapper.SetNetworkProfileToPrivate(null));
                Assert.False(wrapper.SetNetworkProfileToPrivate("no-such-network"));
                // None of the failed calls turned any network private.
                Assert.All(NetworkListManager.GetNetworkConnections(), conn => Assert.True(wrapper.IsNetworkTypePublic(conn.Network.Name)));
            }
        }
    }
}

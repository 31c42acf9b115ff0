using Newtonsoft.Json.Linq;
using NorvaVan.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace NorvaVan.Tests
{
    /// <summary>
    /// The device list the board keeps against the server's, and the pair call's JSON.
    /// </summary>
    public class DevicesTests
    {
        private static PairedInfo Phone(string id)
        {
            return new PairedInfo { device_id = id, friendly_name = "phone " + id, device_type = "android" };
        }

        [Fact]
        public async Task SyncReportsTheDevicesTheServerAddedAndRemoved()
        {
            var manager = new DeviceManager();
            var first = await manager.SyncDeviceList(new List<PairedInfo> { Phone("A"), Phone("B") });
            Assert.Equal(new[] { "A", "B" }, first.added.Select(d => d.device_id));
            Assert.Empty(first.removed);

            var second = await manager.SyncDeviceList(new List<PairedInfo> { Phone("B"), Phone("C") });
            Assert.Equal(new[] { "C" }, second.added.Select(d => d.device_id));
            Assert.Equal(new[] { "A" }, second.removed.Select(d => d.device_id));
            Assert.False(await manager.HasDevice("A"));
            Assert.True(await manager.HasDevice("C"));
        }

        [Fact]
        public void PairAnswerGivesThisPcItsDeviceIdAndPairingCode()
        {
            var settings = new NorvaVan.Properties.Settings();
            var result = new PairCallResult { resultObj = "{\"device_id\":\"D1\",\"code\":\"4711\"}" };

            Assert.True(result.TakeAnswer(settings));
            Assert.Equal("D1", settings.DeviceID);
            Assert.Equal("4711", settings.PairCode);
        }

        [Theory]
        [InlineData("{\"authorization\":\"x\"}")]
        [InlineData("not json")]
        [InlineData(null)]
        public void PairAnswerWithoutThemChangesNothing(string answer)
        {
            var settings = new NorvaVan.Properties.Settings { DeviceID = "D0", PairCode = "1234" };

            Assert.False(new PairCallResult { resultObj = answer }.TakeAnswer(settings));
            Assert.Equal("D0", settings.DeviceID);
            Assert.Equal("1234", settings.PairCode);
        }

        [Fact]
        public void PairCallJsonCarriesItsTypeAndThisPcsDetails()
        {
            var info = new PairInfo
            {
                pairing_code = "1234",
                device_type = Constants.MY_DEVICE_TYPE,
                mac_address = "001A2B3C4D5E",
                friendly_name = "DESK",
                pipe = "pipe",
                pair_mode = false,
                type = PairCall.Post
            };

            JObject json = JObject.Parse(JsonHelper.Serialize(info));

            Assert.Equal((int)PairCall.Post, (int)json["type"]);
            Assert.Equal("hpc", (string)json["device_type"]);
            Assert.Equal("001A2B3C4D5E", (string)json["mac_address"]);
            Assert.Equal("DESK", (string)json["friendly_name"]);
            Assert.False((bool)json["pair_mode"]);
        }
    }
}

using NorvaVan.Utilities;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace NorvaVan.Tests
{
    /// <summary>
    /// The rules GlideClipboard and UrlUtil apply to text clips, and the clip JSON the server sends.
    /// </summary>
    public class ClipRulesTests
    {
        [Fact]
        public void TextIsTakenForAnEmailOrALinkByItsShape()
        {
            Assert.True(GlideClipboard.IsEmail("someone@example.org"));
            Assert.False(GlideClipboard.IsEmail("some..one@example.org"));
            Assert.False(GlideClipboard.IsEmail("no address here"));

            Assert.True(UrlUtil.isUrl("https://example.org/page"));
            Assert.True(UrlUtil.isUrl("ftp://example.org/file"));
            Assert.False(UrlUtil.isUrl("https://example.org/a page"));
            Assert.False(UrlUtil.isUrl("example.org"));
        }

        [Fact]
        public void LongTextIsCutToTheTextLimit()
        {
            string text = new string('x', Constants.MAX_TEXT_LIMIT + 200);
            Assert.Equal(Constants.MAX_TEXT_LIMIT, GlideClipboard.Truncate(text).Length);
            Assert.Equal("short", GlideClipboard.Truncate("short"));
            Assert.Null(GlideClipboard.Truncate(null));
        }

        [Fact]
        public void ServerClipsReadIntoClipsThatCompareById()
        {
            var clips = Newtonsoft.Json.JsonConvert.DeserializeObject<Clips>(
                "{\"clips\":[{\"clip_id\":\"c1\",\"time_stamp\":30.5,\"device_name\":\"phone\",\"index\":2," +
                "\"attributes\":{\"type\":\"text\",\"data\":\"hello\"}},{\"clip_id\":\"c1\",\"time_stamp\":10}]}");

            Clip first = clips.clips.First();
            Assert.Equal(30.5, first.time_stamp);
            Assert.Equal(2, first.index);
            Assert.Equal("hello", first.attributes["data"]);
            Assert.Null(first.fileLocation);
            Assert.True(first.Equals(clips.clips.Last()));
        }
    }
}

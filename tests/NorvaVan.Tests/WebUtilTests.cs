using NorvaVan.Utilities;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace NorvaVan.Tests
{
    /// <summary>
    /// An HTTP server on a free port of 127.0.0.1 that answers one request with the given status
    /// and body, and keeps what it was asked.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();

        public string Url { get; }
        public string Method { get; private set; }
        public string Path { get; private set; }
        public string Body { get; private set; }
        public string ContentType { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public Task Answered { get; }

        /// <summary>
        /// With answer false the request is read but never answered, so the client runs into its
        /// timeout.
        /// </summary>
        public LocalServer(HttpStatusCode status, string body, bool answer = true)
        {
            // The probe's port 0 lets the system pick a free port, and the listener then takes
            // that port under the prefix built from Url.
            int port = FreePort();
            Url = "http://127.0.0.1:" + port;
            m_listener.Prefixes.Add(Url + "/");
            m_listener.Start();
            // A single GetContextAsync, so exactly one request is served. The request is recorded
            // before the response is written, so once a client call has its answer the properties
            // are filled. Answered completes after the response is closed, or right after
            // recording when answer is false.
            Answered = m_listener.GetContextAsync().ContinueWith(t =>
            {
                // If the listener closes before any request arrives, Result throws inside the
                // continuation and Answered ends faulted, with no one observing it.
                var context = t.Result;
                Method = context.Request.HttpMethod;
                Path = context.Request.Url.AbsolutePath;
                ContentType = context.Request.ContentType;
                // Copied so the headers stay readable after the context is closed.
                Headers = new NameValueCollection(context.Request.Headers);
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    Body = reader.ReadToEnd();
                }
                // No response: the connection stays open until Dispose closes the listener.
                if (!answer)
                {
                    return;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = (int)status;
                // The length is set before writing, so the client knows where the body ends.
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Stopping the probe frees the port, so it can be listened on, or used as an address
            // where nothing listens.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }

    [Collection(TempWorkplace.Collection)]
    public class WebUtilTests
    {
        [Fact]
        public void DownloadReadsTheJsonAnswer()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, "{\"clips\":[{\"clip_id\":\"c1\",\"time_stamp\":12.0}]}"))
            {
                // A plain GET, with the answer decoded from its JSON body.
                Clips clips = WebUtil.DownloadType<Clips>(server.Url + "/api/1/clip/dev1");

                Assert.Equal("GET", server.Method);
                Assert.Equal("/api/1/clip/dev1", server.Path);
                Assert.Equal("c1", Assert.Single(clips.clips).clip_id);
            }
        }

        [Fact]
        public void DownloadGivesNullForAnErrorStatusOrNoAnswer()
        {
            using (var server = new LocalServer(HttpStatusCode.InternalServerError, "{\"clips\":[]}"))
            {
                // A 500 answer gives null even though its body is valid JSON.
                Assert.Null(WebUtil.DownloadType<Clips>(server.Url + "/x"));
            }
            // The update check reads nothing from a port where no server listens.
            Assert.Null(WebUtil.DownloadType<UpdateJson>("http://127.0.0.1:" + LocalServer.FreePort() + "/update.json", false));
        }

        [Fact]
        public void PostSendsJsonAndReadsTheAnswer()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, "{\"failed\":[{\"clip_id\":\"c2\",\"reason\":\"quota\"}]}"))
            {
                HttpStatusCode code;
                // Null goes in as the second argument and the bytes as the body; code receives the
                // status, which the tests check both on success and on error.
                var answer = WebUtil.PostData<ClipResponseArray>(server.Url + "/clip/dev1", null, Encoding.UTF8.GetBytes("{\"clips\":[]}"), out code, true);

                Assert.Equal(HttpStatusCode.OK, code);
                Assert.Equal("POST", server.Method);
                Assert.Equal("{\"clips\":[]}", server.Body);
                // StartsWith, because the content type may carry a charset.
                Assert.StartsWith("application/json", server.ContentType);
                Assert.Equal("quota", Assert.Single(answer.failed).reason);
            }
        }

        [Fact]
        public void PostGivesNullAndTheStatusOfAnError()
        {
            using (var server = new LocalServer(HttpStatusCode.BadRequest, "{\"failed\":[]}"))
            {
                HttpStatusCode code;
                Assert.Null(WebUtil.PostData<ClipResponseArray>(server.Url + "/clip/dev1", null, new byte[] { 123, 125 }, out code, true));
                Assert.Equal(HttpStatusCode.BadRequest, code);
            }
        }

        [Fact]
        public void PostThatGetsNoAnswerWithinTheWebTimeoutGivesNull()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, "{}", answer: false))
            {
                // A half-second timeout; the server never answers, so the post ends in that
                // timeout.
                WebUtil.SetWebTimeout(500);
                try
                {
                    HttpStatusCode code;
                    Assert.Null(WebUtil.PostData<ClipResponseArray>(server.Url + "/clip/dev1", null, new byte[] { 123, 125 }, out code, true));
                    // Status 0: no answer came, so no status was read.
                    Assert.Equal((HttpStatusCode)0, code);
                }
                finally
                {
                    // Restored in finally; the collection keeps other tests from running while the
                    // timeout is short.
                    WebUtil.SetWebTimeout(100000);
                }
            }
        }

        [Fact]
        public void DeleteGivesTheStatusAndSendsTheHeaders()
        {
            var headers = new WebHeaderCollection();
            headers.Add("Time-Stamp", "1700000000");
            using (var server = new LocalServer(HttpStatusCode.OK, ""))
            {
                // The given headers go out with the DELETE request.
                Assert.Equal(HttpStatusCode.OK, WebUtil.DeleteData(server.Url + "/clip/dev1/c1", headers));
                Assert.Equal("DELETE", server.Method);
                Assert.Equal("1700000000", server.Headers["Time-Stamp"]);
            }
            using (var server = new LocalServer(HttpStatusCode.NotFound, ""))
            {
                // An error status comes back as the result, not as an exception.
                Assert.Equal(HttpStatusCode.NotFound, WebUtil.DeleteData(server.Url + "/clip/dev1/c1", headers));
            }
            // With no answer at all the exception goes to the caller, which counts it as a failure.
            Assert.Throws<WebException>(() => WebUtil.DeleteData("http://127.0.0.1:" + LocalServer.FreePort() + "/clip", headers));
        }

        [Theory]
        [InlineData(".mp3", "music")]
        [InlineData(".mp4", "video")]
        [InlineData(".png", "image")]
        [InlineData(".nosuchtype", "application")]
        public void DataTypeComesFromTheMimeType(string extension, string dtype)
        {
            // GetMimeType maps the extension and GetDType reduces that to a data type; an
            // extension with no known type ends as application.
            Assert.Equal(dtype, WebUtil.GetDType(WebUtil.GetMimeType(extension)));
        }

        [Fact]
        public void BaseUrlDropsTheQuery()
        {
            // Both the query ?v=2 and the fragment #top are dropped.
            Assert.Equal("https://sync.example/api/1/glide", WebUtil.getBaseUrl("https://sync.example/api/1/glide?v=2#top", null));
        }
    }

    [Collection(TempWorkplace.Collection)]
    public class GlideClipboardTests
    {
        /// <summary>
        /// The static URL is set for the call and restored in finally, even when the job throws.
        /// </summary>
        private static T WithClipUrl<T>(string url, Func<T> job)
        {
            string saved = Constants.CLIP_POST_URL;
            Constants.CLIP_POST_URL = url;
            try
            {
                return job();
            }
            finally
            {
                Constants.CLIP_POST_URL = saved;
            }
        }

        [Fact]
        public void DeleteOneClipAsksTheServerForThatClip()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, ""))
            {
                // The clip URL becomes base/device/clip, here /api/1/clip/dev1/c1, sent as DELETE
                // with a Time-Stamp header.
                Assert.True(WithClipUrl(server.Url + "/api/1/clip", () => GlideClipboard.deleteClip("dev1", "c1")));
                Assert.Equal("DELETE", server.Method);
                Assert.Equal("/api/1/clip/dev1/c1", server.Path);
                Assert.NotNull(server.Headers["Time-Stamp"]);
            }
        }

        [Fact]
        public void ClearAllAsksTheServerForAllClips()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, ""))
            {
                // Clearing uses all in place of a clip id.
                Assert.True(WithClipUrl(server.Url + "/api/1/clip", () => GlideClipboard.clearClips("dev1")));
                Assert.Equal("/api/1/clip/dev1/all", server.Path);
            }
        }

        [Fact]
        public void DeleteOrClearThatFailsGivesFalse()
        {
            using (var server = new LocalServer(HttpStatusCode.NotFound, ""))
            {
                Assert.False(WithClipUrl(server.Url + "/api/1/clip", () => GlideClipboard.deleteClip("dev1", "c1")));
            }
            // Nothing listens: the WebException is caught and counts as a failure.
            Assert.False(WithClipUrl("http://127.0.0.1:" + LocalServer.FreePort() + "/api/1/clip", () => GlideClipboard.clearClips("dev1")));
        }

        [Fact]
        public void PostOfClipsGivesTrueOnlyForAnAnswerWithNoFailures()
        {
            // Each case holds a status, a body and the expected result: only a 200 with no failed
            // entries gives true, while a failed entry or a 500 gives false.
            foreach (var answer in new[] { Tuple.Create(HttpStatusCode.OK, "{}", true), Tuple.Create(HttpStatusCode.OK, "{\"failed\":[{}]}", false),
                Tuple.Create(HttpStatusCode.InternalServerError, "{}", false) })
            {
                using (var server = new LocalServer(answer.Item1, answer.Item2))
                {
                    Assert.Equal(answer.Item3, WithClipUrl(server.Url + "/api/1/clip", () => GlideClipboard.dropClipSync(new Clips(), "dev1")));
                    // The post goes to base/device whatever the answer.
                    Assert.Equal("/api/1/clip/dev1", server.Path);
                }
            }
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Core.Tracing.GA4;
using GoogleTracing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CoreTracingGA4.Tests
{
    /// <summary>
    /// A local collect endpoint; GA4_COLLECT_URL points the library at it before its first event.
    /// </summary>
    public class CollectListener : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public CollectListener()
        {
            // Port 0 makes the system choose a free port, and the probe is stopped so that the
            // HttpListener can take that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://localhost:" + port + "/mp/collect/";
            _listener.Prefixes.Add(address);
            _listener.Start();
            // IClassFixture builds this once before the class's first test, so every event these
            // tests send arrives here.
            Environment.SetEnvironmentVariable("GA4_COLLECT_URL", address);
        }

        /// <summary>
        /// The next posted event's query string and JSON body.
        /// </summary>
        public Tuple<string, JObject> NextPost()
        {
            Task<HttpListenerContext> next = _listener.GetContextAsync();
            // If no event arrives, the test fails after 15 seconds instead of blocking forever.
            Assert.True(next.Wait(TimeSpan.FromSeconds(15)), "no event reached the listener");
            HttpListenerContext context = next.Result;
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            // 204 is No Content, so the reply needs no body.
            context.Response.StatusCode = 204;
            context.Response.Close();
            return Tuple.Create(context.Request.Url.Query, JObject.Parse(body));
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// The tests share one listener and the GA4Service singleton, so trace parameters, language and
    /// key set in one test carry into the next; each test sets the values it asserts.
    /// </summary>
    public class GA4ServiceTests : IClassFixture<CollectListener>
    {
        private readonly CollectListener _collect;

        public GA4ServiceTests(CollectListener collect)
        {
            _collect = collect;
        }

        [Fact]
        public void Tracing_PostsEventStampedWithTheTraceParameters()
        {
            GA4Service service = GA4Service.Instance;
            service.SetTraceParameter("2.0", "phoneclean_win", "CPU-1234");
            service.Language = "ja-JP";
            service.RegsiterKey = "KEY-1";

            // Spaces in the event name become underscores in the posted name, so "Open File" is
            // posted as Open_File.
            GA4Service.Tracing("Open File", "Click", "toolbar");

            Tuple<string, JObject> post = _collect.NextPost();
            Assert.Contains("measurement_id=", post.Item1);
            JObject json = post.Item2;
            // client_id is a fixed value, while the per-machine id set as the third trace
            // parameter goes into user_id.
            Assert.Equal("pc_Windwos", (string)json["client_id"]);
            Assert.Equal("CPU-1234", (string)json["user_id"]);
            JToken ev = json["events"][0];
            Assert.Equal("Open_File", (string)ev["name"]);
            JToken par = ev["params"];
            Assert.Equal("Click", (string)par["ea"]);
            Assert.Equal("toolbar", (string)par["el"]);
            // The culture ja-JP is sent as the short code jp.
            Assert.Equal("jp", (string)par["lang"]);
            Assert.Equal("phoneclean_win", (string)par["soft_productversion"]);
            Assert.Equal("2.0", (string)par["soft_trackversion"]);
            Assert.Equal(service.OSVersion, (string)par["soft_os_version"]);
            Assert.StartsWith("Windows", service.OSVersion);
            Assert.Equal("KEY-1", (string)par["soft_registration_code"]);
            Assert.Null(par["engagement_time_msec"]);
        }

        [Fact]
        public void Tracing_WithoutKeyOrKnownLanguage_SendsEmptyCodeAndEnglish()
        {
            GA4Service service = GA4Service.Instance;
            service.Language = "it-IT";
            service.RegsiterKey = "";

            GA4Service.Tracing("Scan", "Start", "0");

            JToken par = _collect.NextPost().Item2["events"][0]["params"];
            // A language with no mapping falls back to en, and an empty key is sent as an empty
            // string rather than left out.
            Assert.Equal("en", (string)par["lang"]);
            Assert.Equal("", (string)par["soft_registration_code"]);
        }

        [Fact]
        public void GoogleTracingCall_HandsTheEventOnToGA4()
        {
            GA4Service.Instance.SetTraceParameter("2.0", "phoneclean_win", "CPU-1234");

            // The older tracing call must reach GA4 with the category as the event name, the
            // action as ea and the text as el.
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.WindowMenu, ActionEnum.CloseApplication, "Close PhoneClean for Windows");

            JToken ev = _collect.NextPost().Item2["events"][0];
            Assert.Equal("WindowMenu", (string)ev["name"]);
            Assert.Equal("CloseApplication", (string)ev["params"]["ea"]);
            Assert.Equal("Close PhoneClean for Windows", (string)ev["params"]["el"]);
            Assert.Equal("phoneclean_win", (string)ev["params"]["soft_productversion"]);
        }
    }
}

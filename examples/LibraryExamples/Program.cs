using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using BugReport.Tool;
using Core.Tracing.GA4;

namespace LibraryExamples
{
    class Program
    {
        static void Main()
        {
            // Core.Tracing.GA4: point the collect address at a local listener, stamp and send one event.
            string collect = "http://localhost:8791/mp/collect/";
            Environment.SetEnvironmentVariable("GA4_COLLECT_URL", collect);
            using (HttpListener listener = new HttpListener())
            {
                // The same string is both the listener prefix and the event address, so it must
                // keep its trailing slash, which HttpListener requires of a prefix.
                listener.Prefixes.Add(collect);
                // The listener is started before the event is sent, so the request has somewhere
                // to arrive.
                listener.Start();
                Task<HttpListenerContext> next = listener.GetContextAsync();

                GA4Service.Instance.SetTraceParameter("2.0", "phoneclean_win", "CPU-1234");
                GA4Service.Instance.Language = "de-DE";
                GA4Service.Tracing("Open Window", "Click", "Toolbox");

                // This waits up to 15 seconds; on return, leaving the using block closes the
                // listener.
                if (!next.Wait(TimeSpan.FromSeconds(15)))
                {
                    Console.WriteLine("No event arrived.");
                    return;
                }
                HttpListenerContext context = next.Result;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    Console.WriteLine("GA4 event arrived at " + context.Request.Url + ":");
                    Console.WriteLine(reader.ReadToEnd());
                }
                // Closing the response answers the sender, which would otherwise be left waiting.
                context.Response.Close();
            }

            // BugReport.Tool: the per-user data folder, created if missing.
            Console.WriteLine("BugReport data folder: " + Tools.GetAPPDATAPath());
        }
    }
}

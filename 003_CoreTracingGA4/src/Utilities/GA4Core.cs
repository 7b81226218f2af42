/*
 * Serializes GA payloads to JSON and POSTs them to the GA4 collect address. The single instance
 * loads Newtonsoft.Json from bytes embedded in this assembly, then calls
 * JsonConvert.SerializeObject through reflection. CommitGA serializes and sends, dropping any
 * exception, while CommitToGA4 logs network failures as trace warnings. The address and its query
 * string are fixed once the instance exists.
 */
using Core.Tracing.GA4.Model;
using System;
using System.Configuration;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Reflection;

namespace Core.Tracing.GA4.Utilities
{
    class GA4Core
    {

        private static GA4Core _instance;
        private Assembly _json = null;

        internal static GA4Core Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GA4Core();
                }
                return _instance;
            }
        }

        /// <summary>
        /// A field initializer runs before the constructor body, so the address is resolved only
        /// once per instance. Changing the variable or setting later has no effect.
        /// </summary>
        String url = String.Format("{0}?measurement_id={1}&api_secret={2}", GetCollectAddress(), GA4Service._measurementId, GA4Service._appKey);

        /// <summary>
        /// The collect address: the GA4_COLLECT_URL environment variable, else the GA4CollectUrl setting
        /// of the program's config, else the GA4 endpoint.
        /// </summary>
        static String GetCollectAddress()
        {
            String address = Environment.GetEnvironmentVariable("GA4_COLLECT_URL");
            if (String.IsNullOrEmpty(address))
            {
                address = ConfigurationManager.AppSettings["GA4CollectUrl"];
            }
            return String.IsNullOrEmpty(address) ? "https://www.google-analytics.com/mp/collect" : address;
        }

        private GA4Core()
        {
            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the assembly's simple name plus
            // ".Resources.Dll.Newtonsoft.Json.dll", so the DLL must be embedded under that path.
            System.IO.Stream file =
                thisExe.GetManifestResourceStream(thisExe.GetName().Name + ".Resources.Dll.Newtonsoft.Json.dll");

            byte[] assemblyData;
            using (System.IO.BinaryReader reader = new BinaryReader(file))
            {
                // Reads the whole DLL in one call, with the stream length cast to int.
                assemblyData = reader.ReadBytes((int)file.Length);
            }

            // Loading from bytes means no Newtonsoft.Json file has to sit beside the program.
            _json = System.Reflection.Assembly.Load(assemblyData);
        }

        /// <summary>
        /// Every exception, including those from serialization, is swallowed here, so the
        /// background task that calls this never faults.
        /// </summary>
        internal void CommitGA(GA model)
        {
            try
            {
                string postContent = SerializeObject(model);
                CommitToGA4( postContent);
            }
            catch (Exception)
            {
            }
        }


        private string SerializeObject(object obj)
        {
            // An empty result makes CommitToGA4 send nothing.
            if(_json == null)
            {
                return String.Empty;
            }
            Type type = _json.GetType("Newtonsoft.Json.JsonConvert");
            MethodInfo method = type.GetMethod("SerializeObject", new Type[] { typeof(object) });
            // SerializeObject is static, so the target passed to Invoke is ignored.
            object result = method.Invoke(_json, new object[] { obj });
            return result?.ToString();
        }


        private void CommitToGA4(String postData)
        {
            // Empty JSON means there is nothing to send, so no request is made.
            if (String.IsNullOrEmpty(postData))
            {
                return;
            }
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.Method = "POST";
            req.ContentType = "application/json";
            try
            {
                byte[] data = null;
                if (!String.IsNullOrEmpty(postData))
                {
                    data = Encoding.UTF8.GetBytes(postData);
                }

                if (data != null && data.Length > 0)
                {
                    using (Stream reqStream = req.GetRequestStream())
                    {
                        reqStream.Write(data, 0, data.Length);
                    }
                }

                // For error statuses GetResponse throws WebException, which lands in the catch
                // below.
                HttpWebResponse rsp = req.GetResponse() as HttpWebResponse;
                string charset = rsp.CharacterSet;
                //读取服务器端返回的消息
                Encoding encod = Encoding.UTF8;

                if (!String.IsNullOrEmpty(charset))
                {
                    encod = Encoding.GetEncoding(charset);
                }

                // The body is read only for these success codes, and only to drain the response;
                // its content is thrown away.
                if (rsp.StatusCode == HttpStatusCode.OK ||
                    rsp.StatusCode == HttpStatusCode.Created ||
                    rsp.StatusCode == HttpStatusCode.NoContent ||
                    rsp.StatusCode == HttpStatusCode.Accepted ||
                    rsp.StatusCode == HttpStatusCode.PartialContent)
                {

                    using (Stream stream = rsp.GetResponseStream())
                    {
                        using (StreamReader resStream = new StreamReader(stream, encod))
                        {
                            resStream.ReadToEnd();
                        }
                    }
                }
                if (rsp != null)
                {
                    rsp.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures surface only as trace warnings; nothing is retried or returned.
                Trace.TraceWarning(String.Format("Commit GA4 Warning:{0}", ex));
            }
        }
    }
}

// Stand-in for the maker's online licence service (the calrivio_validationPort SOAP service, not available).
// It listens on this machine and answers every operation of the contract with the refusal code "001"
// (the code is not valid), in the SOAP 1.1 reply a basicHttpBinding client reads.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace VerifyOnlineService
{
    public class RefusingLicenceService : IDisposable
    {
        public const string DefaultAddress = "http://localhost:8790/verifyonline/";
        public const string RefusedCode = "001";
        private const string ContractNamespace = "http://tempuri.org/";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener _listener = new HttpListener();

        public RefusingLicenceService(string address = DefaultAddress)
        {
            _listener.Prefixes.Add(address.EndsWith("/") ? address : address + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("VerifyOnlineService: " + ex.Message);
                    context.Response.Abort();
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            XDocument request;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                request = XDocument.Parse(reader.ReadToEnd());
            }
            XElement call = request.Root.Element(Soap + "Body").Elements().First();
            string operation = call.Name.LocalName;
            Console.WriteLine("VerifyOnlineService: " + operation + " refused with " + RefusedCode);
            XNamespace ns = ContractNamespace;
            XDocument reply = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XElement(Soap + "Body", new XElement(ns + (operation + "Response"), new XElement(ns + (operation + "Result"), RefusedCode)))));
            byte[] body = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// Serves until Enter is pressed, at the address given as first argument or DefaultAddress.
        /// </summary>
        public static void Main(string[] args)
        {
            using (RefusingLicenceService service = new RefusingLicenceService(args.Length > 0 ? args[0] : DefaultAddress))
            {
                service.Start();
                Console.WriteLine("Licence service stand-in (refuses every call) at " + (args.Length > 0 ? args[0] : DefaultAddress) + "; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}

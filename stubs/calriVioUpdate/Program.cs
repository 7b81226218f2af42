// Stand-in for the maker's update helper program calriVioUpdate.exe (not available), which
// AutoUpdate (PhoneCleanUI, PhoneCleanLite) starts from its own folder. On the named pipe
// "DownLoadFile" it answers "ready" to "ready", downloads the <URI> of a request
// (<plist><FilePath>..</FilePath><URI>..</URI></plist>) to its <FilePath> and answers how that
// went, and ends on "quit". One message a connection, framed as in stubs/NamePipe: a 4-byte
// little-endian length, then UTF-8 text.
using System;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace calriVioUpdate
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            while (true)
            {
                using (NamedPipeServerStream pipe = new NamedPipeServerStream("DownLoadFile", PipeDirection.InOut))
                {
                    pipe.WaitForConnection();
                    string message = Read(pipe);
                    if (message == null || message == "quit")
                    {
                        return 0;
                    }
                    Write(pipe, message == "ready" ? "ready" : Download(message));
                    // The client closes its end once it has read the answer.
                    pipe.ReadByte();
                }
            }
        }

        /// <summary>
        /// The answers AutoUpdate reads: Success, BadRequest, NoNetwork, NetworkNotAllowAccess,
        /// ServerRespondError or Failed.
        /// </summary>
        private static string Download(string request)
        {
            string filePath, uri;
            try
            {
                XElement root = XDocument.Parse(request).Root;
                filePath = root.Element("FilePath").Value;
                uri = root.Element("URI").Value;
            }
            catch (Exception)
            {
                return "BadRequest";
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(uri, filePath);
                }
                return "Success";
            }
            catch (WebException e)
            {
                switch (e.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure: return "NoNetwork";
                    case WebExceptionStatus.ConnectFailure: return "NetworkNotAllowAccess";
                    case WebExceptionStatus.ProtocolError: return "ServerRespondError";
                    default: return "Failed";
                }
            }
            catch (Exception)
            {
                return "Failed";
            }
        }

        private static string Read(Stream pipe)
        {
            byte[] length = ReadBytes(pipe, 4);
            byte[] data = length == null ? null : ReadBytes(pipe, BitConverter.ToInt32(length, 0));
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        private static byte[] ReadBytes(Stream pipe, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = pipe.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    return null;
                }
                offset += read;
            }
            return buffer;
        }

        private static void Write(Stream pipe, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            pipe.Write(BitConverter.GetBytes(data.Length), 0, 4);
            pipe.Write(data, 0, data.Length);
            pipe.Flush();
        }
    }
}

/*
 * Groups a web request, its read stream, buffer and memory stream.
 */
using System.Net;
using System.IO;

namespace PhoneClean.View.Controls.GifControl
{
    public class WebReadState
    {
        public WebRequest webRequest;
        public MemoryStream memoryStream;
        public Stream readStream;
        public byte[] buffer;
    }
}

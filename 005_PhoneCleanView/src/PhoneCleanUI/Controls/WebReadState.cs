/*
 * Groups a WebRequest with the streams and byte buffer used to read it.
 */
using System.Net;
using System.IO;

namespace PhoneCleanUI.Controls
{
   public class WebReadState
    {
        public WebRequest webRequest;
        public MemoryStream memoryStream;
        public Stream readStream;
        public byte[] buffer;
    }
}

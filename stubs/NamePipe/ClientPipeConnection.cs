// Stand-in for NamePipe.ClientPipeConnection of the maker's NamePipe library (not available):
// the client end of a named pipe over System.IO.Pipes. A message is a 4-byte little-endian length
// followed by that many bytes of UTF-8 text.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace NamePipe
{
    public class ClientPipeConnection : IInterProcessConnection
    {
        private const int ConnectTimeout = 5000;
        private readonly string _pipeName;
        private readonly string _serverName;
        private NamedPipeClientStream _stream;

        public ClientPipeConnection(string pipeName, string serverName)
        {
            _pipeName = pipeName;
            _serverName = serverName;
        }

        public void Connect()
        {
            Close();
            _stream = new NamedPipeClientStream(_serverName, _pipeName, PipeDirection.InOut);
            _stream.Connect(ConnectTimeout);
        }

        public void Write(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            _stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
            _stream.Write(data, 0, data.Length);
            _stream.Flush();
        }

        public string Read()
        {
            int length = BitConverter.ToInt32(ReadBytes(4), 0);
            return Encoding.UTF8.GetString(ReadBytes(length));
        }

        private byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = _stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new EndOfStreamException("Pipe " + _pipeName + " closed.");
                }
                offset += read;
            }
            return buffer;
        }

        public void Close()
        {
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}

// Stand-in for the phone library's file stream: reads a file of the device (folder) as a Stream.
using System.IO;

namespace IPhoneConnector
{
    public class IPhoneFile : Stream
    {
        private readonly FileStream _stream;

        /// <summary>0 when the file is open, -1 when it could not be opened.</summary>
        public int _openState;

        public IPhoneFile(IPhone phone, string path, OpenMode mode)
        {
            try
            {
                _stream = new FileStream(phone.ToLocal(path), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _openState = 0;
            }
            catch (IOException)
            {
                _openState = -1;
            }
        }

        public override bool CanRead
        {
            get { return _stream != null; }
        }

        public override bool CanSeek
        {
            get { return _stream != null; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { return _stream == null ? 0 : _stream.Length; }
        }

        public override long Position
        {
            get { return _stream == null ? 0 : _stream.Position; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream == null ? 0 : _stream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream == null ? 0 : _stream.Seek(offset, origin);
        }

        public override void Flush()
        {
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _stream != null)
                _stream.Dispose();
            base.Dispose(disposing);
        }
    }
}

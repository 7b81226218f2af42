// Stand-in for the media library's error of a device without room for a transfer.
using System;

namespace ImobiePodLib.Exceptions
{
    public class OutOfDiskSpaceException : Exception
    {
        public OutOfDiskSpaceException(string message, params string[] parms)
            : base(message)
        {
            this.Parms = parms;
        }

        public string[] Parms { get; private set; }
    }
}

using ByteVector = TagLib.ByteVector;

namespace PhoneClean.Utilities.MediaTool
{
    /// <summary>
    /// Header of one MP4 box: its header length, the whole box length, its type and, for "uuid"
    /// boxes, the extended type.
    /// </summary>
    public class BoxHeader
    {
        public uint headerSize;
        public ulong frameSize;
        public ByteVector frameType;
        public ByteVector extendedType;
    }
}

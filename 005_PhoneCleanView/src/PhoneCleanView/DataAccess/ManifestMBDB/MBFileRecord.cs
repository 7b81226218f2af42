namespace PhoneCleanView.DataAccess.ManifestMBDB
{
    /// <summary>
    /// One file of a device backup as its manifest lists it: domain, path on the device, the
    /// backup file name (key) and, in Manifest.mbdb, the stored length and hash.
    /// </summary>
    public class MBFileRecord
    {
        public string Domain { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// The backup file name: SHA-1 of "Domain-Path" in hex.
        /// </summary>
        public string key { get; set; }

        public string LinkTarget { get; set; }

        public byte[] DataHash { get; set; }

        public byte[] EncryptionKey { get; set; }

        public ushort Mode { get; set; }

        public ulong Inode { get; set; }

        public uint UserId { get; set; }

        public uint GroupId { get; set; }

        public uint LastModified { get; set; }

        public uint LastAccessed { get; set; }

        public uint Created { get; set; }

        public long FileLength { get; set; }

        public byte Flag { get; set; }

        public byte[][] Properties { get; set; }
    }
}

// Stand-in for the backup-manifest record of the mbdbdump library: one file of a phone backup (its
// domain, path and the key under which the backup stores it).
namespace mbdbdump
{
    public class MBFileRecord
    {
        public string Domain { get; set; }
        public string Path { get; set; }
        public string key { get; set; }
        public long FileLength { get; set; }
        public int Mode { get; set; }
    }
}

// Stand-in for DllRegSvrLibrary.Model.KeyState of the maker's licence client library (not available):
// what a key check found. A new KeyState is not valid.
namespace DllRegSvrLibrary.Model
{
    public class KeyState
    {
        public bool Valid { get; set; }

        public int Activiate { get; set; }

        public int License { get; set; }

        public int Quota { get; set; }

        public int Duration { get; set; }

        public int Versiolimitation { get; set; }

        public int Version1 { get; set; }

        public int Version2 { get; set; }

        public int Version3 { get; set; }

        public int Timelimitation { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }
    }
}

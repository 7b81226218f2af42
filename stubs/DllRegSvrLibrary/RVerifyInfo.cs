// Stand-in for DllRegSvrLibrary.Register.RVerifyInfo of the maker's licence client library (not available):
// the product identity sent with licence requests.
namespace DllRegSvrLibrary.Register
{
    public class RVerifyInfo
    {
        private static readonly RVerifyInfo _instence = new RVerifyInfo();

        public static RVerifyInfo GetInstence()
        {
            return _instence;
        }

        public string ProductVersion { get; set; }

        public string ProgramAppName { get; set; }

        public string PCUserName { get; set; }

        public char[][] KeyID { get; set; }
    }
}

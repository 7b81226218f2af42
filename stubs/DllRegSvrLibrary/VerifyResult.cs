// Stand-in for DllRegSvrLibrary.Register.VerifyResult of the maker's licence client library (not available).
namespace DllRegSvrLibrary.Register
{
    public class VerifyResult
    {
        /// <summary>
        /// Result code of the licence server ("000" accepted; the stand-in never gives it).
        /// </summary>
        public string Result { get; set; }

        public string RegCode { get; set; }
    }
}

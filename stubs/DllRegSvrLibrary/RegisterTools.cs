// Stand-in for DllRegSvrLibrary.Register.RegisterTools of the maker's licence client library (not available).
// The key format is the maker's and can't be had: CheckRegKey finds no key valid.
using System.Net.NetworkInformation;
using DllRegSvrLibrary.Model;

namespace DllRegSvrLibrary.Register
{
    public class RegisterTools
    {
        private static readonly RegisterTools _instence = new RegisterTools();

        public static RegisterTools GetInstence()
        {
            return _instence;
        }

        public KeyState CheckRegKey(string regKey)
        {
            return new KeyState { Valid = false };
        }

        public bool VerifyInternetConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}

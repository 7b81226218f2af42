/*
 * Reports whether Windows sees an Internet connection, by calling InternetGetConnectedState from
 * wininet.dll through a lazily created shared instance.
 */
using System;
using System.Runtime.InteropServices;

namespace PhoneCleanUI.Utilities
{
    public class VerifyInternet
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        #region Instence
        private static VerifyInternet _instence;
        public static VerifyInternet CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new VerifyInternet();
                return _instence;
            }
            return _instence;
        }
        #endregion

        public bool IsConnected()
        {
            bool isConn = false;
            int des;
            try
            {
                // The connection-type flags returned through the out parameter are discarded. Any
                // exception from the native call, such as a library that cannot be loaded, is
                // reported as not connected.
                isConn = InternetGetConnectedState(out des, 0);
            }
            catch (Exception)
            {
                isConn = false;
            }
            return isConn;
        }
    }
}

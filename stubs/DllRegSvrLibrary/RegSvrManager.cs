// Stand-in for DllRegSvrLibrary.RegSvrManager of the maker's licence client library (not available).
// The licence server it talked to can't be had: Register and Verify always answer with a refusal.
using System;
using DllRegSvrLibrary.Register;

namespace DllRegSvrLibrary
{
    public class RegSvrManager
    {
        /// <summary>
        /// Result code of a refused key ("001": the code is not valid), as the callers' switch reads it.
        /// </summary>
        public const string RefusedCode = "001";

        private static readonly object _lock = new object();
        private static RegSvrManager _instence;
        private Action<string, string> _writeLog;

        public static RegSvrManager GetInstence(Action<string, string> writeLog = null)
        {
            lock (_lock)
            {
                if (_instence == null)
                {
                    _instence = new RegSvrManager();
                }
                if (writeLog != null)
                {
                    _instence._writeLog = writeLog;
                }
                return _instence;
            }
        }

        public void Init(Action<string, string> writeLog)
        {
            _writeLog = writeLog;
        }

        public VerifyResult Register(string code, bool isOnline, bool isTrial)
        {
            return Refuse("Register");
        }

        public VerifyResult Verify(string code, bool isOnline)
        {
            return Refuse("Verify");
        }

        private VerifyResult Refuse(string call)
        {
            _writeLog?.Invoke(String.Format("RegSvrManager {0}: licence server not available, refused ({1}).", call, RefusedCode), "Info");
            return new VerifyResult { Result = RefusedCode };
        }
    }
}

/*
 * Checks the stored PhoneClean licence. CreateInstence builds one shared RegisterManager under a
 * lock and runs Init once. Init routes RegSvrManager log messages into LogMessager, gives
 * RegisterCFManager the ConfigReg.plist path in the register folder, and fills RVerifyInfo with
 * the program name, the Windows user name and a key chosen by the affiliate flag. Verify reads the
 * encrypted licence, decrypts it, passes it to RegSvrManager.Verify and maps the returned code to
 * an integer, where only 0 counts as registered.
 */
using System;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using System.IO;
using DllRegSvrLibrary;
using DllRegSvrLibrary.Register;
using PhoneCleanView.Utilities.AESManager;

namespace PhoneCleanDaemon
{
    public class RegisterManager
    {
        private static object _objLock = new object();
        private static RegisterManager _instence = null;

        public string ResultMessage { get; set; } = "";

        /// <summary>
        /// The null check and the creation share one lock, so Init runs exactly once even if
        /// several threads call at the same time. Init also runs inside the lock, so no caller
        /// receives the instance before it is set up.
        /// </summary>
        public static RegisterManager CreateInstence()
        {
            lock (_objLock)
            {
                if (RegisterManager._instence == null)
                {
                    RegisterManager._instence = new RegisterManager();
                    RegisterManager._instence.Init();
                }
                return RegisterManager._instence;
            }
        }
        private void Init()
        {
            RegSvrManager rManager = RegSvrManager.GetInstence(null);
            // The type string must match a LogMessageType name exactly, because Enum.Parse is
            // case-sensitive here. An unknown name makes Enum.Parse throw, and the message is then
            // written at INFO. If Write itself throws inside the try, the catch writes the same
            // message a second time at INFO.
            rManager.Init(new Action<string, string>((msg, type) => {
                LogMessager.LogMessageType msgType = LogMessager.LogMessageType.INFO;
                try
                {
                    msgType = (LogMessager.LogMessageType)Enum.Parse(typeof(LogMessager.LogMessageType), type);
                    LogMessager.Write(msg, msgType);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(msg, LogMessager.LogMessageType.INFO);
                }
            }));
            InitRegCF();
            RVerifyInfo verifyInfo = RVerifyInfo.GetInstence();
            verifyInfo.ProgramAppName = SoftwareInfo.IsAffiliate ? "PhoneClean-JP" : "PhoneClean";
            verifyInfo.PCUserName = Environment.UserName;
            verifyInfo.KeyID = InitKey();
        }
        /// <summary>
        /// Returns a single row of two characters: 'C','J' when SoftwareInfo.IsAffiliate is set,
        /// and 'P','C' otherwise.
        /// </summary>
        private static char[][] InitKey()
        {
            char key1 = 'P';
            char key2 = 'C';
            if(SoftwareInfo.IsAffiliate)
            {
                key1 = 'C';
                key2 = 'J';
            }
            else
            {
                key1 = 'P';
                key2 = 'C';
            }
            return new char[][] { new char[] { key1, key2 } };
        }
        
        private void InitRegCF()
        {
            RegisterCFManager.GetInstence(Path.Combine(CommonTools.GetRegisterFolderPath(), "ConfigReg.plist"));
        }
        /// <summary>
        /// Returns true only when a stored licence exists, decrypts, and its verify code maps to 0.
        /// Call CreateInstence first, because Init is what gives RegisterCFManager its config path
        /// and gives RegSvrManager its logging callback.
        /// </summary>
        public bool Verify()
        {
            bool retValue = false;
            try
            {
                ResultMessage = "";
                RegisterCFManager manager = RegisterCFManager.GetInstence("");
                RegSvrManager rManager = RegSvrManager.GetInstence(null);
                string sn = manager.Get<string>(RegisterInfoEnum.licence, "");
                // The log shows "***" in place of the code, so the licence text itself is never
                // logged.
                LogMessager.WriteInfo("RegisterManager RegCode:" + (string.IsNullOrEmpty(sn) ? "" : "***"));
                if (string.IsNullOrEmpty(sn))
                {
                    return retValue;
                }
                int val = -1;
                if (!string.IsNullOrEmpty(sn))
                {
                    sn = BaseAES.DecryptData(sn);
                    VerifyResult res = rManager.Verify(sn, true);
                    val = MatchOnlineVerifyResult(res.Result);
                }else
                {
                    LogMessager.WriteInfo("RegisterManager Verify licence is NULL");
                }
                // Any non-zero value erases the stored licence. The next Verify call then returns
                // false at the empty check without contacting RegSvrManager.
                if (val != 0)
                {
                    if (!string.IsNullOrEmpty(sn))
                    {
                        manager.Set(RegisterInfoEnum.licence, "", false);
                    }
                    SoftwareInfo.RegCodeText = "UnRegister";
                }
                else
                {
                    // RegCodeText holds the decrypted code after a success and "UnRegister" after
                    // a failure.
                    SoftwareInfo.RegCodeText = sn;
                    retValue = true;
                }
                LogMessager.WriteInfo("RegisterManager Verify Result:" + retValue.ToString());
            }
            catch (Exception ex)
            {
                // If decryption or verification throws, the method returns false, leaves the
                // stored licence in place and leaves RegCodeText unchanged.
                LogMessager.WriteInfo("RegisterManager Verify Exception:" + ex.ToString());
            }
            return retValue;
        }
        /// <summary>
        /// Maps codes as follows: "000" becomes 0, "001" becomes -2, "002" becomes -3, "007" to
        /// "010" become -4, "016" becomes -5, and any other code becomes -1. A null or empty result
        /// returns 0, the same as "000", so Verify treats it as a success.
        /// </summary>
        private int MatchOnlineVerifyResult(string result)
        {
            LogMessager.WriteInfo(string.Format("-------online Activate Verify Result:{0}-------", result));
            int value = -1;
            if (String.IsNullOrEmpty(result))
            {
                LogMessager.WriteInfo("MatchOnlineVerifyResult is null.");
                return 0;
            }
            switch (result)
            {
                case "000":
                    value = 0;
                    break;
                case "001":
                    value = -2;
                    break;
                case "002":
                    value = -3;
                    break;
                case "007":
                case "008":
                case "009":
                case "010":
                    value = -4;
                    break;
                case "016":
                    value = -5;
                    break;
                default:
                    value = -1;
                    break;
            }
            return value;
        }
    }
}

/*
 * Checks and activates the product's registration code through the DllRegSvrLibrary register
 * service and keeps the outcome for the UI. Init routes the library's logging to the app log,
 * fills the shared RVerifyInfo with version, program name, user and key, and opens the
 * plist-backed config store. Verify decrypts the stored code, checks it online and clears it from
 * the store on any failure. Activate registers a code passed in as plain text. Both run affiliate
 * builds through CheckedJPCodeVersion and turn service codes into ResultMessage, isExpried and
 * VResult. RecordResult later compares VResult against another result.
 */
using System;
using System.Windows;
using System.Text;
using DllRegSvrLibrary.Register;
using DllRegSvrLibrary;
using ToolsHelper.SysLog;

namespace PhoneCleanView.Utilities.RegisterTools
{
    public class RegisterManager
    {
        #region Constructor
        static object _objLock = new object();

        static RegisterManager _instence = null;

        public RegisterManager()
        {

        }

        /// <summary>
        /// Returns one shared instance, created on the first call under _objLock.
        /// </summary>
        public static RegisterManager CreateInstence()
        {
            lock (_objLock)
            {
                if (_instence == null)
                {
                    _instence = new RegisterManager();
                    return _instence;
                }
                else
                {
                    return _instence;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set to true by either result matcher when the service reports 002; nothing in this class
        /// resets it.
        /// </summary>
        public bool isExpried = false;

        /// <summary>
        /// Last service result. Verify and Activate clear it to null at the start and set it to an
        /// empty VerifyResult when the affiliate version check rejects the code.
        /// </summary>
        public DllRegSvrLibrary.Register.VerifyResult VResult { get; set; }

        /// <summary>
        /// Localized text for the last outcome, chosen by MatchVerifyResult or
        /// MatchOnlineVerifyResult.
        /// </summary>
        public string ResultMessage { get; set; } = "";

        #endregion

        #region Public Methods

        #region Init Registers
        public void Init()
        {
            // Adapter handed to the register library. The type string is parsed as a
            // LogMessageType name, so "Error" logs as Error, and any name that fails to parse
            // falls back to Info.
            Action<string, string> writeLogMethod = (msg, type) =>
            {
                try
                {
                    ToolsHelper.SysLog.LogMessager.LogMessageType logType = (ToolsHelper.SysLog.LogMessager.LogMessageType)Enum.Parse(typeof(ToolsHelper.SysLog.LogMessager.LogMessageType), type);
                    ToolsHelper.SysLog.LogMessager.Write(msg, logType);
                }
                catch (Exception)
                {
                    LogMessager.Write(msg, ToolsHelper.SysLog.LogMessager.LogMessageType.Info);
                }
            };
            DllRegSvrLibrary.RegSvrManager.GetInstence(null).Init(writeLogMethod);

            RVerifyInfo verifyIO = RVerifyInfo.GetInstence();
            verifyIO.ProductVersion = LangResManager.GetResourceValue("PhoneClean_Version");
            AgentsCustom agents = AgentsCustom.CreateInstence();
            // Affiliate builds report a different program name; InitKey makes the same split for
            // the key.
            verifyIO.ProgramAppName = agents.IsAffiliate ? "PhoneClean-JP" : "PhoneClean";
            verifyIO.PCUserName = Environment.UserName;
            verifyIO.KeyID = InitKey();

            InitRegCF();
        }

        /// <summary>
        /// Opens the config store at ConfigReg.plist in the register folder; Verify and Activate
        /// later fetch the store with an empty path.
        /// </summary>
        private void InitRegCF()
        {
            string pListPath = System.IO.Path.Combine(ToolsHelper.Tool.CommonTools.GetRegisterFolderPath(), "ConfigReg.plist");
            RegisterCFManager.GetInstence(pListPath);
        }

        /// <summary>
        /// Chooses one two-letter pair by the affiliate flag and returns it as the single row of a
        /// jagged array for KeyID.
        /// </summary>
        private static char[][] InitKey()
        {
            char keyId_0 = 'P';
            char keyId_1 = 'C';
            var agent = AgentsCustom.CreateInstence();

            if (agent.IsAffiliate)
            {
                keyId_0 = 'C';
                keyId_1 = 'J';
            }
            else
            {
                keyId_0 = 'P';
                keyId_1 = 'C';
            }

            return new char[][] { new char[] { keyId_0, keyId_1 } };
        }

        #endregion

        /// <summary>
        /// 校验插件是否激活
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool Verify(Action<int> action = null)
        {
            // Returns true only when a stored code exists, passes the affiliate version check, and
            // the online check maps to 0; every other path returns false.
            bool result = false;

            try
            {
                ResultMessage = "";

                VResult = null;

                RegisterCFManager registers = RegisterCFManager.GetInstence("");
                RegSvrManager manager = RegSvrManager.GetInstence();

                string licence = registers.Get<string>(RegisterInfoEnum.Licence, "");

                // Logs only whether a code is stored, never the code itself.
                LogMessager.WriteInfo("RegisterManager RegCode:" + (string.IsNullOrEmpty(licence) ? "empty" : "present"));

                if (string.IsNullOrEmpty(licence))
                    return result;

                int onlineResult = -1;

                // action is called with 1 only when a stored code exists, just before the checks.
                if (action != null)
                    action(1);

                if (!string.IsNullOrEmpty(licence))
                {
                    // The stored code is encrypted and is decrypted before the version and online
                    // checks.
                    licence = AESManager.BaseAES.DecryptData(licence);

                    // A code rejected by the version check skips the online call, so onlineResult
                    // stays -1 and the code is handled as failed below.
                    if (CheckedJPCodeVersion(licence))
                    {
                        DllRegSvrLibrary.Register.VerifyResult vrs = manager.Verify(licence, true);
                        VResult = vrs;
                        onlineResult = MatchOnlineVerifyResult(vrs.Result);
                    }
                    else
                    {
                        VResult = new DllRegSvrLibrary.Register.VerifyResult();
                    }
                }
                else
                {
                    LogMessager.WriteInfo("RegisterManager Verify licence is NULL");
                }

                // Any result other than 0 removes the stored code and sets RegCodeText to
                // "UnRegister"; only success publishes the decrypted code as RegCodeText.
                if (onlineResult != 0)
                {
                    if (!string.IsNullOrEmpty(licence))
                        registers.Set(RegisterInfoEnum.Licence, "", false);

                    ToolsHelper.RegisterInfo.SoftwareInfo.RegCodeText = "UnRegister";
                }
                else
                {
                    ToolsHelper.RegisterInfo.SoftwareInfo.RegCodeText = licence;
                    result = true;
                }

                LogMessager.WriteInfo("RegisterManager Verify Result:" + result.ToString());

            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("RegisterManager Verify Exception:" + ex.ToString());
            }
            return result;
        }


        /// <summary>
        /// 注册激活插件
        /// </summary>
        /// <param name="licence">注册码</param>
        /// <returns></returns>
        public bool Activate(string licence)
        {
            // Returns true only when the code is non-empty, passes the version check, and the
            // service answers 000. On success the code is written onto the returned VerifyResult;
            // no stored value is changed here.
            bool success = false;

            try
            {
                ResultMessage = "";
                VResult = null;

                RegisterCFManager.GetInstence("");
                RegSvrManager manager = RegSvrManager.GetInstence();

                if (!string.IsNullOrEmpty(licence))
                {
                    if (CheckedJPCodeVersion(licence))
                    {
                        DllRegSvrLibrary.Register.VerifyResult vrs = manager.Register(licence, true, false);
                        success = MatchVerifyResult(vrs.Result);
                        VResult = vrs;

                        if (success)
                        {
                            vrs.RegCode = licence;
                        }
                        LogMessager.WriteInfo("RegisterManager Activate Result:" + success.ToString());
                    }
                    else
                    {
                        VResult = new DllRegSvrLibrary.Register.VerifyResult();
                    }
                }
                else
                {
                    LogMessager.WriteInfo("RegisterManager Activate licence is NULL");
                }

            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("RegisterManager Activate Exception:" + ex.ToString());
            }
            return success;
        }
        #endregion

        #region Validate Code

        public bool CheckedJPCodeVersion(string regKey)
        {
            bool isValideCode = true;
            
            var agents = AgentsCustom.CreateInstence();
            if (!agents.IsAffiliate)
            {
                return isValideCode;
            }

            try
            {
                var validateResult = DllRegSvrLibrary.Register.RegisterTools.GetInstence().CheckRegKey(regKey);
                if (validateResult != null && validateResult.Valid && validateResult.Versiolimitation == 0)//  1 PC 全版本，0 指定版本
                {
                    RVerifyInfo verifyIO = RVerifyInfo.GetInstence();
                    int ver1 = validateResult.Version1;
                    int ver2 = validateResult.Version2;
                    int ver3 = validateResult.Version3;
                    StringBuilder limitedV = new StringBuilder();
                    limitedV.Append(ver1.ToString() + "." + ver2.ToString() + "." + ver3.ToString());

                    Version programV = new Version(verifyIO.ProductVersion);
                    Version jpCodeV = new Version(limitedV.ToString());

                    if (programV > jpCodeV)
                    {
                        isValideCode = false;
                    }

                    LogMessager.WriteInfo("----------CheckedJPCodeVersion Register Code Version limitation:" + limitedV.ToString());
                }

            }
            catch (Exception ex)
            {
                LogMessager.Write("CheckedJPCodeVersion Exception:" + ex.ToString(), LogMessager.LogMessageType.Error);
            }

            return isValideCode;
        }

        /// <summary>
        /// Maps a registration code to a localized ResultMessage, and only 000 returns true. 002
        /// also sets isExpried, and the listed negative codes share one message, as do -1009 and
        /// 006. Unknown codes are formatted into the generic registerFailed text, so "123" appears
        /// in it. An empty code returns false and leaves ResultMessage as it was.
        /// </summary>
        private bool MatchVerifyResult(string result)
        {
            if (!string.IsNullOrEmpty(result) && result.Equals("000"))
            {
                LogMessager.WriteInfo(string.Format("-------online Activate Result:{0}-------", result));
            }
            else
            {
                LogMessager.WriteInfo(string.Format("Warning Register:{0}", result));
            }

            bool value = false;

            if (string.IsNullOrEmpty(result))
                return value;

            switch (result)
            {
                case "000":
                    ResultMessage = LangResManager.GetResourceValue("activate_success");
                    value = true;
                    break;
                case "001":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_1");
                    break;
                case "002":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_expired");
                    isExpried = true;
                    break;
                case "003":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_overPC");
                    break;
                case "010":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_010");
                    break;
                case "012":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_timeOutofPeriod");
                    break;
                case "-210":
                case "-211":
                case "-212":
                case "-111":
                case "-110":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_discorrect");
                    break;
                case "-1009":
                case "006":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_disinternet");
                    break;
                default:
                    ResultMessage = string.Format(LangResManager.GetResourceValue("activate_error_registerFailed"), result);
                    break;
            }
            return value;
        }

        /// <summary>
        /// Maps an online verification code to the int that Verify tests against 0. 000 gives 0,
        /// and 001 gives -2. 002 gives -3 and sets isExpried. 010 only sets a message and keeps -1.
        /// Any other code gives -1 with the onlineFailed text.
        /// </summary>
        private int MatchOnlineVerifyResult(string result)
        {
            if (!string.IsNullOrEmpty(result) && result.Equals("000"))
            {
                LogMessager.WriteInfo(string.Format("-------online Activate Verify Result:{0}-------", result));
            }
            else
            {
                LogMessager.WriteInfo(string.Format("Warning Verification:{0}", result));
            }

            int value = -1;

            if (string.IsNullOrEmpty(result))
            {
                ResultMessage = LangResManager.GetResourceValue("activate_error_code_5");
                LogMessager.WriteInfo(string.Format("MatchOnlineVerifyResult is null."));
                return 0;
            }

            switch (result)
            {
                case "000":
                    value = 0;
                    break;
                case "001":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_1");
                    value = -2;
                    break;
                case "002":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_expired");
                    isExpried = true;
                    value = -3;
                    break;
                case "010":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_010");
                    break;
                default:
                    value = -1;
                    ResultMessage = LangResManager.GetResourceValue("activate_error_onlineFailed");
                    break;
            }
            return value;
        }

        /// <summary>
        /// Sends a tracking event only when both results are present and differ. The label is the
        /// key and both codes joined by %23, the URL-encoded '#': key K, VResult.Result 000 and
        /// reslut 001 give "K%23000%23001". isActive chooses Activate_Failed over Verify_Failed.
        /// Any other case only logs the values.
        /// </summary>
        public void RecordResult(string registerKey, string reslut, bool isActive)
        {
            if (VResult != null && !string.IsNullOrEmpty(VResult.Result) && !string.IsNullOrEmpty(reslut))
            {
                string lable = registerKey + "%23" + VResult.Result + "%23" + reslut;
                if (!reslut.Equals(VResult.Result))
                {
                    LogMessager.WriteInfo("RecordResult Label:" + VResult.Result + "%23" + reslut);
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(
                        GoogleTracing.CategoryEnum.ActivateVerification,
                        isActive ? GoogleTracing.ActionEnum.Activate_Failed : GoogleTracing.ActionEnum.Verify_Failed, lable, registerKey);
                  }
            }
            else
            {
                LogMessager.WriteInfo(string.Format("RecordResult VResult:{0} -- Result:{1} -- reslut:{2}",
                     VResult, VResult?.Result, reslut));
            }
        }
        #endregion

    }
}

/*
 * Handles product registration: it checks registration keys, activates online through a web
 * validation service, stores keys locally or in an INI file for temporary activation, and rechecks
 * each kind of activation later. CheckRegKey decodes a key into a KeyState, and that state feeds
 * WebRegisterProduct, LocalRegisterProduct or TemporaryRegisterProduct.
 * VerifyTemporaryRegisterProduct chains CheckRegKey and WebRegisterProduct for a key read back
 * from the INI file. Service replies are three-digit codes that MatchVerifyResult and
 * MatchOnlineVerifyResult turn into a bool or an int plus a localized text. That text is left in
 * the shared static ResultMessage, so a caller must read it right after the call whose outcome it
 * wants.
 */
using DllRegSvrLibrary.Model;
using DllRegSvrLibrary.Register;
using PhoneCleanView.verifyonline;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using ToolsHelper;
using PhoneCleanView.Utilities.AESManager;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using static ToolsHelper.SysLog.LogMessager;
using PhoneCleanView.Utilities.RegisterTools;

namespace PhoneCleanView.Utilities
{
    /// <summary>
    /// Every member is static, so all callers share the two static fields ResultMessage and
    /// IsTimeLimit.
    /// </summary>
    public static class RegisterManage
    {
        /// <summary>
        /// Win32 wininet import that returns true when the system reports a network connection; it
        /// is private and called only from VerifyInternetConnected.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        /// <summary>
        /// 检查注册码，返回KeyState参数
        /// </summary>
        /// <param name="regKey"></param>
        /// <returns></returns>
        public static KeyState CheckRegKey(string regKey)
        {
            // Created before the try so that a failure anywhere below still returns this
            // default-constructed state instead of throwing; callers then decide by its Valid
            // flag.
            KeyState state = new KeyState();
            try
            {
                AgentsCustom agent = AgentsCustom.CreateInstence();
                char p = 'P';
                char C = 'C';

                // The character pair passed to VerifyKey depends on the affiliate flag.
                // VerifyLocalSoftwareRegister repeats this selection when it re-verifies a stored
                // key, so the two must stay in step.
                if (agent.IsAffiliate == true)
                {
                    p = 'C';
                    C = 'J';
                }
                else
                {
                    p = 'P';
                    C = 'C';
                }
                // VerifyKey does the decoding; this method only picks the pair and shields callers
                // from exceptions, which are logged as warnings.
                ActivateKey activateKey = new ActivateKey();
                state = activateKey.VerifyKey(p, C, regKey);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Warn);
            }
            return state;
        }

        /// <summary>
        /// 网络激活
        /// </summary>
        /// <param name="keyState"></param>
        /// <param name="RegisterKey"></param>
        /// <returns></returns>
        public static bool WebRegisterProduct(KeyState keyState, string RegisterKey)
        {
            // Builds a JSON request by hand from the key's decoded fields, sends it to the
            // activation service, records the reply code and maps it through MatchVerifyResult, so
            // the method returns true only for reply code "000".
            int Activiate = keyState.Activiate;
            int LicenseType = keyState.License;
            // The key holds a quota index, not a count; QuotaConvert turns, for example, index 5
            // into 10 allowed activations.
            int Quota = QuotaConvert(keyState.Quota);
            int duration = keyState.Duration;
            int timelimitation = keyState.Timelimitation;
            int versiolimitation = keyState.Versiolimitation;
            int vision1 = keyState.Version1;
            int vision2 = keyState.Version2;
            int vision3 = keyState.Version3;
            int year = keyState.Year;
            int month = keyState.Month;
            int day = keyState.Day;
            // The machine code is the C: volume serial, or "" if the lookup fails; an empty value
            // is still sent.
            string computerId = PhoneCleanView.Utilities.RegisterManage.GetComputerCpuID();
            // Both flags are true when the matching key field is 0, the same zero test that
            // ActivityDetection uses for its version and expiry checks.
            bool timeVersion = (timelimitation == 0) ? true : false;  //时间限定是否有效
            bool isVersion = (versiolimitation == 0) ? true : false;  //版本号码是否限定

            StringBuilder sbVersion = new System.Text.StringBuilder();
            // For example, Version1 2, Version2 1 and Version3 0 give "2.1.0".
            sbVersion.Append(vision1.ToString() + "." + vision2.ToString() + "." + vision3.ToString());

            StringBuilder sbtime = new StringBuilder();
            // The parts are not zero-padded, so month 3 and day 9 appear as "-3-9", and the time
            // part is always fixed at midnight.
            sbtime.Append(year.ToString() + "-" + month.ToString() + "-" + day.ToString() + " " + "00" + ":" + "00" + ":" + "00");

            StringBuilder sbjson = new StringBuilder();
            // The JSON is assembled by string formatting with no escaping, so values such as
            // RegisterKey and the resource version must not contain quotes or backslashes.
            sbjson.Append("{");
            sbjson.Append(string.Format("\"licence\":\"{0}\",", RegisterKey));
            sbjson.Append(string.Format("\"allowactivecount\":{0},", Quota));
            sbjson.Append(string.Format("\"allowlastactivedate\":\"{0}\",", sbtime));
            sbjson.Append(string.Format("\"limititunesversion\":\"{0}\",", ""));
            sbjson.Append(string.Format("\"limitiosversion\":\"{0}\",", ""));
            sbjson.Append(string.Format("\"duedate\":\"{0}\",", duration));
            sbjson.Append(string.Format("\"machinecode\":\"{0}\",", computerId));
            sbjson.Append(string.Format("\"licensetype\":\"{0}\",", LicenseType));
            // When the key limits the version, the key's own version is sent; otherwise the
            // installed version string from the language resources is sent.
            if (isVersion)
            {
                sbjson.Append(string.Format("\"productversion\":\"{0}\",", sbVersion));
            }
            else
            {
                string productVersion = LangResManager.GetResourceValue("PhoneClean_Version");
                sbjson.Append(string.Format("\"productversion\":\"{0}\",", productVersion));
            }
            sbjson.Append(string.Format("\"activatetype\":\"{0}\",", Activiate));
            sbjson.Append(string.Format("\"timelimitation\":\"{0}\",", timeVersion));
            sbjson.Append(string.Format("\"versionlimitation\":\"{0}\",", isVersion));

            // The affiliate flag also selects the product name sent to the service, matching the
            // key pair chosen in CheckRegKey.
            if (AgentsCustom.CreateInstence().IsAffiliate == true)
            {
                sbjson.Append(string.Format("\"productname\":\"{0}\",", "PhoneClean-JP"));
            }
            else
            {
                sbjson.Append(string.Format("\"productname\":\"{0}\",", "PhoneClean"));
            }
            sbjson.Append(string.Format("\"producttype\":\"{0}\",", "Family"));
            sbjson.Append(string.Format("\"runtime\":\"{0}\",", "Windows"));
            // Every earlier field ends with a comma and this last one must not, so new fields
            // belong above this line.
            sbjson.Append(string.Format("\"localtime\":\"{0}\"", System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss")));
            sbjson.Append("}");

            calrivio_validationPortClient web = new calrivio_validationPortClient();

            string result = "";
            try
            {
                LogMessager.WriteInfo("------------Online Activate--------------");
                LogMessager.WriteInfo("ComputerId:" + computerId.ToString());
                // The key is masked in the log; only whether one was given shows.
                LogMessager.WriteInfo("RegisterKey:" + (string.IsNullOrEmpty(RegisterKey) ? "" : "******"));
                result = web.Activate_lience(sbjson.ToString());
                LogMessager.WriteInfo("Result:" + result.ToString());
                LogMessager.WriteInfo("------------Online Activate--------------");
            }
            catch (Exception ex)
            {
                // On a service failure the reply is cleared and becomes code "006" below, so the
                // message set here is then replaced by MatchVerifyResult's text for "006".
                LogMessager.WriteInfo("online Activate failed!Exception:" + ex.Message);
                ResultMessage = LangResManager.GetResourceValue("Register_failed_id");
                result = "";
            }

            string resultType = "";
            if (!string.IsNullOrEmpty(result))
            {
                #region 特殊处理
                // A success reply may carry extra data after "&". Only the part before the first
                // "&" is kept as the code, so "000&..." becomes "000"; any other reply is used
                // whole as the code.
                if (result.StartsWith("000&"))
                {
                    string[] results = result.Split('&');
                    if (results != null && results.Count() > 0)
                    {
                        resultType = results[0];
                        string expireTime = results[1];
                    }
                }
                else
                {
                    resultType = result;
                }
                #endregion
            }
            else
            {
                LogMessager.WriteInfo("result is NULL");
                // An empty reply is treated as code "006", the same as a service exception.
                resultType = "006";
            }

            // Every attempt, successful or not, is recorded with the key and code before mapping.
            // This path passes true, and the verification path in VerifyWebSoftwareRegister passes
            // false.
            RegisterManager.CreateInstence().RecordResult(RegisterKey, resultType, true);

            return MatchVerifyResult(resultType);
        }

        /// <summary>
        /// 激活结果验证
        /// </summary>
        /// <param name="keyState">密钥状态</param>
        /// <param name="keyVerson">密钥状态Version</param>
        /// <param name="keyDate">密钥状态Date</param>
        /// <returns></returns>
        private static bool ActivityDetection(KeyState keyState, string keyVerson, string keyDate)
        {
            // Fails with the code-2 message when the version is limited (Versiolimitation 0) and
            // the installed version is newer than keyVerson, e.g. installed 2.1.0 against key
            // 2.0.5. Both strings must parse as Version and keyDate must parse as DateTime, or the
            // exception reaches the caller.
            bool isOk = true;
            Version appVersion = new Version(LangResManager.GetResourceValue("PhoneClean_Version"));
            Version ver2 = new Version(keyVerson);
            if (keyState.Versiolimitation == 0 && appVersion > ver2)
            {
                isOk = false;
                ResultMessage = LangResManager.GetResourceValue("activate_error_code_2");
                return isOk;
            }

            if (keyState.Timelimitation == 0)
            {
                // Prefers a time from a web server's Date header so the expiry check does not rest
                // only on the local clock, and falls back to the local time when every server
                // fails.
                DateTime? dt = GetHttpWebDate();
                if (!dt.HasValue)
                {
                    dt = new DateTime?(DateTime.Now);
                }

                // Comparing the tick spans is the same as comparing the two DateTimes; the check
                // fails when keyDate is earlier than the current time.
                TimeSpan at = new TimeSpan(DateTime.Parse(keyDate).Ticks);
                TimeSpan bt = new TimeSpan(dt.Value.Ticks);
                if (at < bt)
                {
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_11");
                    isOk = false;
                }
            }
            return isOk;
        }

        /// <summary>
        /// 获取网站时间
        /// </summary>
        /// <returns></returns>
        public static DateTime? GetHttpWebDate()
        {
            // Tries each server in order and stops at the first response with a non-empty Date
            // header. A request or parse failure moves on to the next server, and null comes back
            // only when all of them fail. Offline, each request may wait for its timeout, so the
            // whole loop can take a long time.
            DateTime? result = null;
            string[] time = new string[] { "http://www.apple.com", "http://www.microsoft.com/", "http://www.bing.com", "http://www.google.com" };
            if (time != null && time.Count() > 0)
            {
                for (int i = 0; i < time.Count(); i++)
                {
                    try
                    {
                        HttpWebRequest _Request = (HttpWebRequest)HttpWebRequest.Create(new Uri(time[i]));
                        HttpWebResponse _Response = (HttpWebResponse)_Request.GetResponse();
                        WebHeaderCollection headCol = _Response.Headers;
                        if (headCol != null && headCol.Count > 0)
                        {
                            string date = headCol.Get("Date");
                            Debug.WriteLine(date);
                            if (!string.IsNullOrEmpty(date))
                            {
                                // The Date header uses the HTTP date format, which
                                // Convert.ToDateTime can parse; a parse error is caught like a
                                // network error.
                                result = Convert.ToDateTime(date);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result = null;
                    }
                    finally { }
                }
            }
            return result;
        }

        /// <summary>
        /// 验证网络激活是否激活
        /// </summary>
        /// <returns></returns>
        public static bool VerifyWebSoftwareRegister()
        {
            // Re-validates a stored online activation. Returns false when no code is stored, the
            // code decrypts to empty, or no machine code is available. Otherwise it returns true
            // when the service answers "000" or one of "006"–"010" (mapped to -4), and also when
            // the service call or anything else throws, so an unreachable service does not by
            // itself end the activation.
            LogMessager.WriteInfo("Verify web isRegister.");
            bool result = false;
            try
            {
                //AES的方式对激活码进行解密
                string text = RegisterCFManager.GetInstence("").Get<string>(RegisterInfoEnum.Web_RegCode, "");
                string text5 = "";
                if (!string.IsNullOrEmpty(text))
                {
                    // The stored value is AES-encrypted, and BaseAES must decrypt it with the same
                    // scheme that wrote it.
                    text5 = BaseAES.DecryptData(text);
                }
                else
                {
                    text5 = "";
                }

                if (!string.IsNullOrEmpty(text5))
                {
                    string computerId = PhoneCleanView.Utilities.RegisterManage.GetComputerCpuID();
                    if (!string.IsNullOrEmpty(computerId))
                    {
                        try
                        {
                            calrivio_validationPortClient web = new calrivio_validationPortClient();
                            string isOk = web.validation_licence(text5, computerId);
                            var regManager = RegisterManager.CreateInstence();
                            if (string.IsNullOrEmpty(isOk))
                            {
                                // An empty reply is mapped to "006" before it is recorded, so
                                // MatchOnlineVerifyResult never sees an empty string here; "006"
                                // yields -4 and therefore true.
                                isOk = "006";
                            }
                            regManager.RecordResult(text5, isOk, false);

                            int resultIndex = MatchOnlineVerifyResult(isOk);
                            if (resultIndex == 0 || resultIndex == -4)
                            {
                                result = true;
                            }
                        }
                        catch
                        {
                            result = true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                result = true;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Warn);
            }
            return result;
        }

        /// <summary>
        /// 本地激活状态
        /// </summary>
        /// <param name="keystate">密钥信息</param>
        /// <param name="RegisterKey">密钥</param>
        /// <returns>本地激活是否成功</returns>
        public static bool LocalRegisterProduct(KeyState keystate, string RegisterKey)
        {
            // Stores a valid key in the registration config, split at character 12: the first 12
            // characters go under Reg_RegCodeOne and the rest under Reg_RegCodeTwo.
            // VerifyLocalSoftwareRegister joins them back together. A key shorter than 12
            // characters makes Substring throw, which is logged and returns false; an invalid or
            // empty key writes nothing.
            bool isLocalActivity = false;
            if (!string.IsNullOrEmpty(RegisterKey))
            {
                try
                {
                    if (keystate.Valid)
                    {
                        RegisterCFManager manager = RegisterCFManager.GetInstence("");
                        string regCodeOne = RegisterKey.Substring(0, 12);
                        string regCodeTwo = RegisterKey.Substring(12, RegisterKey.Length - 12);
                        manager.Set(RegisterInfoEnum.Reg_RegCodeOne, regCodeOne, false);
                        manager.Set(RegisterInfoEnum.Reg_RegCodeTwo, regCodeTwo, false);
                        isLocalActivity = keystate.Valid;
                        // Also marks the running application as registered, so the change takes
                        // effect without re-verification.
                        SoftwareInfo.getInstence().IsRegister = isLocalActivity;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Warn);
                }
            }
            return isLocalActivity;
        }

        /// <summary>
        /// 验证本地激活是否激活
        /// </summary>
        /// <returns></returns>
        public static bool VerifyLocalSoftwareRegister()
        {
            // Uses the same pair selection as CheckRegKey, because it re-verifies the key that
            // LocalRegisterProduct stored.
            char p = 'P';
            char C = 'C';

            if (AgentsCustom.CreateInstence().IsAffiliate == true)
            {
                p = 'C';
                C = 'J';
            }
            else
            {
                p = 'P';
                C = 'C';
            }
            bool result = false;
            RegisterCFManager manager = RegisterCFManager.GetInstence("");
            string regCode = "";
            try
            {
                regCode = manager.Get<string>(RegisterInfoEnum.Reg_RegCodeOne, "");
                // A missing half defaults to "", so if neither half exists regCode stays empty and
                // the result stays false.
                regCode = regCode + manager.Get<string>(RegisterInfoEnum.Reg_RegCodeTwo, "");
                if (!string.IsNullOrEmpty(regCode))
                {
                    KeyState ks = new ActivateKey().VerifyKey(p, C, regCode);
                    // RegCodeText is set whenever a stored code exists, even when it does not
                    // verify.
                    SoftwareInfo.RegCodeText = regCode;
                    result = ks.Valid;
                }
            }
            catch (Exception exc)
            {
                LogMessager.WriteInfo("Read Config Exception:" + exc.Message);
            }
            return result;
        }

        /// <summary>
        /// 临时注册
        /// </summary>
        /// <param name="keyState"></param>
        /// <param name="RegisterKey"></param>
        /// <returns></returns>
        public static bool TemporaryRegisterProduct(KeyState keyState, string RegisterKey)
        {
            // Records a valid key in the INI file so the application can run before online
            // activation. The key and the registration time are AES-encrypted, while the Activate
            // value and the TemporaryRegister flag "1" are stored as plain text. A flag already
            // set to "2" shows a dialog and returns false. If AppName is empty or the file is
            // missing, nothing is written, yet the method still returns Valid, so its result does
            // not show whether anything was saved.
            bool result = false;
            if (keyState.Valid)
            {
                int Activiate = keyState.Activiate;
                string AppName = SoftwareInfo.getInstence().ProgramBaseInfo.AppName.ToString();
                string regTimes = DateTime.Now.ToString();
                if (!string.IsNullOrEmpty(regTimes))
                {
                    regTimes = BaseAES.EncryptData(regTimes);
                }
                else
                {
                    regTimes = "";
                }

                if (!string.IsNullOrEmpty(AppName))
                {
                    // The INI path comes from CommonTools.GetAPPDATAPath. The file must already
                    // exist, because this method never creates it.
                    string path = Path.Combine(GetRoamingCatalogue(), @"calriVioConfig\ConfigReg.ini");
                    if (File.Exists(path))
                    {
                        //允许一次临时激活，直到下一次联网激活
                        StringBuilder temp = new StringBuilder();
                        string oldFlag = "";
                        try
                        {
                            // When the entry is absent the buffer stays empty, so oldFlag is ""
                            // and registration goes ahead.
                            Win32API.GetPrivateProfileString(AppName, "TemporaryRegister", null, temp, 500, path);
                            if (temp != null && !string.IsNullOrEmpty(temp.ToString()))
                            {
                                oldFlag = temp.ToString().Trim();
                            }
                        }
                        catch
                        {
                            oldFlag = "";
                        }

                        if (oldFlag.Equals("2"))
                        {
                            // This text is fixed English, while the other messages in this class
                            // come from LangResManager.
                            ToolsHelperView.OpenConfirmWindow("The temporary activation is expired. Please connect the network to process the online activation.", ButtonType.Ok, false);
                            return false;
                        }
                        else
                        {
                            string text40 = BaseAES.EncryptData(RegisterKey);
                            Win32API.WritePrivateProfileString(AppName, "RegisterKey", text40, path);
                            Win32API.WritePrivateProfileString(AppName, "Activate", Activiate.ToString(), path);
                            Win32API.WritePrivateProfileString(AppName, "regTimes", regTimes, path);
                            Win32API.WritePrivateProfileString(AppName, "TemporaryRegister", "1", path);
                        }
                    }
                }
                result = keyState.Valid;
            }
            return result;
        }

        /// <summary>
        /// 验证临时注册
        /// </summary>
        /// <returns></returns>
        public static bool VerifyTemporaryRegisterProduct()
        {
            // Reads the key back from the INI file, decrypts it, checks it with CheckRegKey and
            // then runs a full online activation through WebRegisterProduct, so the method returns
            // true only if the service replies "000". Offline, the service failure becomes "006"
            // and the result is false. As side effects it sets ResultMessage and records the
            // attempt.
            bool result = false;
            string AppName = SoftwareInfo.getInstence().ProgramBaseInfo.AppName.ToString();
            if (!string.IsNullOrEmpty(AppName))
            {
                string path = Path.Combine(GetRoamingCatalogue(), @"calriVioConfig\ConfigReg.ini");
                if (File.Exists(path))
                {
                    StringBuilder temp = new StringBuilder(500);
                    try
                    {

                        string regCode = "";
                        Win32API.GetPrivateProfileString(AppName, "RegisterKey", null, temp, 500, path);
                        if (temp != null && !string.IsNullOrEmpty(temp.ToString()))
                        {
                            regCode = temp.ToString().Trim();
                        }
                        if (!string.IsNullOrEmpty(regCode))
                        {
                            regCode = BaseAES.DecryptData(regCode);
                        }
                        else
                        {
                            regCode = "";
                        }

                        if (!string.IsNullOrEmpty(regCode))
                        {
                            KeyState state = CheckRegKey(regCode);
                            if (state.Valid)
                            {
                                result = WebRegisterProduct(state, regCode);
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Warn);
                    }
                }
            }
            return result;
        }

        public static bool VerifyAESLocalSoftwareRegister(string regCode)
        {
            // Returns true only when the key stored in the INI file and the regCode argument both
            // decrypt to the same text, so regCode must arrive in the same BaseAES-encrypted form.
            // Decryption or read failures are logged and give false.
            bool result = false;
            string AppName = SoftwareInfo.getInstence().ProgramBaseInfo.AppName.ToString();
            if (!string.IsNullOrEmpty(AppName))
            {
                string path = Path.Combine(GetRoamingCatalogue(), @"calriVioConfig\ConfigReg.ini");
                if (File.Exists(path))
                {
                    StringBuilder temp = new StringBuilder(500);
                    try
                    {

                        string fRegCode = "";
                        Win32API.GetPrivateProfileString(AppName, "RegisterKey", null, temp, 500, path);
                        if (temp != null && !string.IsNullOrEmpty(temp.ToString()))
                        {
                            fRegCode = temp.ToString().Trim();
                        }
                        if (!string.IsNullOrEmpty(fRegCode))
                        {
                            fRegCode = BaseAES.DecryptData(fRegCode);
                        }
                        else
                        {
                            fRegCode = "";
                        }

                        if (!string.IsNullOrEmpty(fRegCode))
                        {
                            new OnlineActivateAES(GetComputerCpuID());
                            string deRegcode = BaseAES.DecryptData(regCode);
                            if (fRegCode.Equals(deRegcode))
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Warn);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取当前用户漫游目录
        /// </summary>
        /// <returns></returns>
        public static string GetRoamingCatalogue()
        {
            return CommonTools.GetAPPDATAPath();
        }

        /// <summary>
        /// 激活次数转换
        /// </summary>
        /// <param name="quotaValue"></param>
        /// <returns></returns>
        public static int QuotaConvert(int quotaValue)
        {
            // Indices 0–4 give 1–5 activations, 5–8 give 10, 20, 50 and 100, and 9 gives
            // int.MaxValue; any other value gives 0. For example, 7 becomes 50.
            int result = 0;
            switch (quotaValue)
            {
                case 0:
                    result = 1;
                    break;
                case 1:
                    result = 2;
                    break;
                case 2:
                    result = 3;
                    break;
                case 3:
                    result = 4;
                    break;
                case 4:
                    result = 5;
                    break;
                case 5:
                    result = 10;
                    break;
                case 6:
                    result = 20;
                    break;
                case 7:
                    result = 50;
                    break;
                case 8:
                    result = 100;
                    break;
                case 9:
                    result = int.MaxValue;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <returns></returns>
        public static string GetComputerCpuID()
        {
            // Reads the VolumeSerialNumber of drive C: through WMI; any failure, such as a missing
            // drive, a WMI error or a null value, returns "". Both activation and validation send
            // this value, so they must keep using the same source.
            string result = "";
            try
            {
                ManagementObject dataLogic = new ManagementObject("win32_logicaldisk.deviceid=\"c:\""); 
                result = dataLogic.Properties["VolumeSerialNumber"].Value.ToString().Trim();
            }
            catch
            {
                return "";
            }
            return result;
        }

        /// <summary>
        /// Holds the last localized outcome text. MatchVerifyResult, MatchOnlineVerifyResult,
        /// ActivityDetection and the catch in WebRegisterProduct write it. It is static and has no
        /// locking, so concurrent calls overwrite each other's message.
        /// </summary>
        public static string ResultMessage = "";
        public static bool IsTimeLimit = false;

        /// <summary>
        /// 匹配验证状态
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static bool MatchVerifyResult(string result)
        {
            // Only "000" gives true. Codes "006" to "011" share one message formatted with the
            // code, so "008" is inserted into the activate_error_code_9 text. "012" uses the
            // code-11 text and any unknown code gets a generic text. An empty code returns false
            // without changing ResultMessage.
            LogMessager.WriteInfo(string.Format("-------online Activate Result:{0}-------", result));
            bool isOk = false;
            if (string.IsNullOrEmpty(result))
            {
                return isOk;
            }
            switch (result)
            {
                case "000":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_5");
                    isOk = true;
                    break;
                case "001":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_1");
                    break;
                case "002":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_2");
                    break;
                case "003":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_3");
                    break;
                case "006":
                case "007":
                case "008":
                case "009":
                case "010":
                case "011":
                    ResultMessage = string.Format(LangResManager.GetResourceValue("activate_error_code_9"), result);
                    break;
                case "012":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_11");
                    break;
                default:
                    ResultMessage = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                    break;
            }
            return isOk;
        }

        /// <summary>
        /// 验证结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static int MatchOnlineVerifyResult(string result)
        {
            // Maps "000" to 0, "001" to -2, "002" to -3, "006"–"010" to -4 and "016" to -5;
            // anything else gives -1. Unlike MatchVerifyResult, "011" is not in the -4 group here,
            // so it yields -1.
            LogMessager.WriteInfo(string.Format("-------online Activate Verify Result:{0}-------", result));
            int resultCode = -1;
            if (string.IsNullOrEmpty(result))
            {
                // An empty reply counts as success here and returns 0.
                ResultMessage = LangResManager.GetResourceValue("activate_error_code_5");
                LogMessager.WriteInfo("MatchOnlineVerifyResult is null.");
                return 0;
            }
            switch (result)
            {
                case "000":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_5");
                    resultCode = 0;
                    break;
                case "001":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_1");
                    resultCode = -2;
                    break;
                case "002":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_2");
                    resultCode = -3;
                    break;
                case "006":
                case "007":
                case "008":
                case "009":
                case "010":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_8");
                    resultCode = -4;
                    break;
                case "016":
                    ResultMessage = LangResManager.GetResourceValue("activate_error_code_10");
                    resultCode = -5;
                    break;
                default:
                    resultCode = -1;
                    ResultMessage = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                    break;
            }
            return resultCode;
        }

        /// <summary>
        /// 验证网络
        /// </summary>
        /// <returns></returns>
        public static bool VerifyInternetConnected()
        {
            // dwFlag receives the connection-type flags, but only the return value decides the
            // result.
            int dwFlag = 0;
            if (InternetGetConnectedState(ref dwFlag, 0))
            {
                return true;
            }
            return false;
        }
    }
}

/*
 * Answers whether a device's backups are encrypted, either by asking the connected device through
 * IPhone or by reading the IsEncrypted entry of Manifest.plist in an existing backup folder. The
 * device check logs failures and reports false. The backup check throws when the device, folder or
 * manifest is missing.
 */
using IPhoneConnector;
using System;
using System.IO;
using System.Collections.Generic;
using ToolsHelper.SysLog;
using ToolsHelper.Plist;

namespace PhoneCleanView.Model
{
    public class BREncryption
    {
        private IPhone _iphone;

        /// <summary>
        /// The device may be null; both checks then take their no-device path instead of failing
        /// here.
        /// </summary>
        public BREncryption(IPhone iphone)
        {
            _iphone = iphone;
        }

        public bool CheckDeviceBackUpEncryption()
        {
            bool result = false;

            if (_iphone != null)
            {
                try
                {
                    // Any exception from the device call is logged and the method reports false,
                    // so false means either not encrypted or unknown.
                    result = _iphone.GetDeviceBackUpEncryption();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.EXCEPTION);
                }
            }
            else
            {
                LogMessager.WriteInfo("your iphone object is null.");
            }

            return result;
        }

        public bool CheckDeviceRestore(string backuppath)
        {
            bool result = false;

            if (_iphone != null)
            {

                var itunesPath = backuppath;

                // A missing path, a path that is not a directory, or a folder without
                // Manifest.plist each ends in an exception rather than a false result.
                if (!string.IsNullOrEmpty(itunesPath) && Directory.Exists(itunesPath))
                {
                    var fullPath = Path.Combine(itunesPath, "Manifest.plist");
                    if (File.Exists(fullPath))
                    {
                        object Result = null;
                        try
                        {
                            // A read failure is only logged; Result stays null and the method
                            // falls through to return false, as it also does when the key is
                            // absent.
                            Result = PListReadWrite.readPlist(fullPath);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.EXCEPTION);
                        }
                        if (Result != null)
                        {
                            Dictionary<string, object> dictionary = Result as Dictionary<string, object>;

                            if (dictionary.ContainsKey("IsEncrypted"))
                            {
                                try
                                {
                                    // The value is converted through its string form, so a stored
                                    // boolean true becomes "True" and parses to true. A null value
                                    // counts as encrypted. A string other than True or False makes
                                    // Convert.ToBoolean throw, and that exception is wrapped in a
                                    // new one.
                                    result = dictionary["IsEncrypted"] != null ? Convert.ToBoolean(dictionary["IsEncrypted"].ToString()) : true;
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("IsEncrypted Value Is Null:" + ex.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Failed to find Manifest.plist path");
                    }
                }
                else
                {
                    throw new Exception("Failed to find BackUp Directory");
                }
            }
            else
            {
                // A null device is reported with the same message as a missing backup folder.
                throw new Exception("Failed to find BackUp Directory");
            }

            return result;
        }

    }
}

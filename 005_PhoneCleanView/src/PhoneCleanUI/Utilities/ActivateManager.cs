/*
 * Tracks whether the product is activated and drives the registration flow.
 * RegisterActivateSoftware verifies a user-entered key with ActivateKey and stores it as two
 * values in the PhoneClean section of ConfigReg.ini, in the calriVioConfig folder under AppData.
 * At startup, VerifySoftwareRegister rejoins those two values and verifies them again. Both
 * methods set the shared IsActivate flag. VerfiyEjectUpgradeWindow reads that flag to decide
 * whether to show the modal upgrade window, and a registration made there refreshes the device
 * view and the window title. The same ini file also holds the stored version string.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using PhoneCleanUI.ViewModel.Window;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel;
using PhoneCleanUI.View;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;
using ToolsHelper.RegisterInfo;
using DllRegSvrLibrary.Model;


namespace PhoneCleanUI.Utilities
{
    public class ActivateManager
    {
        /// <summary>
        /// Activation state held by the single shared instance. A successful key write sets it to
        /// true, and each startup verification overwrites it.
        /// </summary>
        private bool _isActivate = false;
        public bool IsActivate
        {
            get { return _isActivate; }
            set { _isActivate = value; }
        }

        #region 单例
        private static ActivateManager _instence;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on every
        /// later call.
        /// </summary>
        public static ActivateManager CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new ActivateManager();
                return _instence;
            }
            return _instence;
        }
        #endregion

        /// <summary>
        /// Active software
        /// </summary>
        /// <param name="RegisterKey"></param>
        /// <returns></returns>
        public bool RegisterActivateSoftware(string RegisterKey)
        {
            // Returns true exactly when the key verifies. That holds even if the ini file is
            // missing and nothing is saved; in that case IsActivate is left unchanged while
            // SoftwareInfo.IsRegister is still set. A null or empty key returns false without
            // calling the verifier.
            bool isActivate = false;

            if (!string.IsNullOrEmpty(RegisterKey))
            {
                // The two product characters passed to VerifyKey depend on the Japanese-version
                // flag. VerifySoftwareRegister picks them by the same rule, so both paths check
                // keys against the same pair.
                char productName = 'P', productId = 'C';
                WindowObjectManage winObj = WindowObjectManage.CreateInstence();
                if (winObj.IsJpVersion)
                {
                    productName = 'C';
                    productId = 'J';
                }
                try
                {
                    ActivateKey actKey = new ActivateKey();
                    KeyState verifyKey = actKey.VerifyKey(productName, productId, RegisterKey);
                    if (verifyKey.Valid)
                    {
                        SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
                        string configName = "PhoneClean";
                        if (!string.IsNullOrEmpty(configName))
                        {
                            //获取configfile
                            string appdata = CommonTools.GetAPPDATAPath();
                            string iniPath = Path.Combine(appdata, @"calriVioConfig\ConfigReg.ini");
                            // The key is stored only when the ini file already exists; this method
                            // never creates the file.
                            if (File.Exists(iniPath))
                            {
                                // The key is split after its twelfth character. For example, a
                                // 20-character key gives a 12-character S_N_1 and an 8-character
                                // S_N_2, which VerifySoftwareRegister trims and concatenates back
                                // together. A key shorter than 12 characters makes Substring
                                // throw; the catch logs it and the method returns false.
                                string sn1 = RegisterKey.Substring(0, 12);
                                string sn2 = RegisterKey.Substring(12, RegisterKey.Length - 12);

                                Win32API.WritePrivateProfileString(configName, "S_N_1", sn1, iniPath);
                                Win32API.WritePrivateProfileString(configName, "S_N_2", sn2, iniPath);
                                this.IsActivate = true;
                            }
                        }

                        isActivate = verifyKey.Valid;
                        softwareInfo.IsRegister = isActivate;
                    }
                }
                catch (Exception ex)
                {
                    #region 日志记录
                    // Any failure from verification or from the ini write is logged and swallowed.
                    // The flag assignment below it is then skipped, so the result stays false.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    #endregion
                }
            }
            return isActivate;
        }

        /// <summary>
        /// 开机 验证软件是否已激活
        /// </summary>
        /// <returns></returns>
        public bool VerifySoftwareRegister()
        {
            // Startup check. The result comes only from the saved ini values, and IsActivate is
            // overwritten with it at the end. A missing file, missing values or a read failure all
            // leave the product marked as not activated.
            char productName = 'P', productId = 'C';
            WindowObjectManage winObj = WindowObjectManage.CreateInstence();
            if (winObj.IsJpVersion)
            {
                productName = 'C';
                productId = 'J';
            }
            bool isActivate = false;
            SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
            string configName = "PhoneClean";
            if (!string.IsNullOrEmpty(configName))
            {
                //获取configfile
                string appdata = CommonTools.GetAPPDATAPath();
                LogMessager.WriteInfo("AppData Path:" + appdata);
                string iniPath = Path.Combine(appdata, @"calriVioConfig\ConfigReg.ini");
                if (File.Exists(iniPath))
                {
                    // One 500-character builder is reused for both halves. A half that is missing
                    // stays empty, so the key is the concatenation of whichever halves are
                    // present.
                    StringBuilder builder = new StringBuilder(500);//用来存储获取的文件内容
                    try
                    {
                        string key = "";
                        Win32API.GetPrivateProfileString(configName, "S_N_1", null, builder, 500, iniPath);
                        if (builder != null && !string.IsNullOrEmpty(builder.ToString()))
                        {
                            key = builder.ToString().Trim();
                        }
                        builder.Clear();
                        Win32API.GetPrivateProfileString(configName, "S_N_2", null, builder, 500, iniPath);
                        if (builder != null && !string.IsNullOrEmpty(builder.ToString()))
                        {
                            key += builder.ToString().Trim();
                        }
                        // An empty combined key is logged and treated as not activated; the
                        // verifier is not called.
                        if (!string.IsNullOrEmpty(key))
                        {
                            ActivateKey actKey = new ActivateKey();

                            KeyState verifyKey = actKey.VerifyKey(productName, productId, key);
                            isActivate = verifyKey.Valid;
                        }
                        else
                        {
                            LogMessager.WriteInfo("PhoneClean SeriesNumber Is Null.");
                        }
                    }
                    catch (Exception ex)
                    {
                        #region 日志记录
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        #endregion
                    }
                }
                else
                {
                    LogMessager.WriteInfo("calriVio Config File Is Exist.");
                }
            }
            else
            {
                LogMessager.WriteInfo("Product Name Is Null.");
            }
            this.IsActivate = isActivate;
            return isActivate;
        }

        /// <summary>
        /// Set software current version 
        /// </summary>
        /// <param name="versionText">version string</param>
        public void SetConfigVersion(string versionText)
        {
            // Writes the version only when the ini file already exists. An empty version or an
            // empty AppData path is ignored.
            if (!string.IsNullOrEmpty(versionText))
            {
                string appData = CommonTools.GetAPPDATAPath();
                if (!string.IsNullOrEmpty(appData))
                {
                    string iniPath = Path.Combine(appData, @"calriVioConfig\ConfigReg.ini");
                    if (File.Exists(iniPath))
                    {
                        Win32API.WritePrivateProfileString("PhoneClean", "nowversion", versionText, iniPath);
                    }
                }
            }
        }

        /// <summary>
        /// Get version from ConfigReg.ini
        /// </summary>
        /// <returns></returns>
        public string GetConfigVersion()
        {
            // Returns an empty string when the AppData path, the ini file or the stored value is
            // missing. Otherwise it returns the trimmed stored version.
            string versionText = "";
            string appData = CommonTools.GetAPPDATAPath();
            if (!string.IsNullOrEmpty(appData))
            {
                string iniPath = Path.Combine(appData, @"calriVioConfig\ConfigReg.ini");
                if (File.Exists(iniPath))
                {
                    StringBuilder builder = new StringBuilder(500);
                    Win32API.GetPrivateProfileString("PhoneClean", "nowversion", null, builder, 500, iniPath);
                    if (builder != null && !string.IsNullOrEmpty(builder.ToString()))
                    {
                        versionText = builder.ToString().Trim();
                    }
                }
            }
            return versionText;
        }

        /// <summary>
        /// 弹出激活界面
        /// </summary>
        public bool VerfiyEjectUpgradeWindow()
        {
            // Returns true when the product is already activated or the user registers in the
            // dialog. Returns false when the dialog closes without a registration. ShowDialog
            // blocks until the window closes, so IsRegister is read only after the user has
            // finished.
            bool btemp = false;
            if (!IsActivate)
            {
                UpgradeViewModel upgradeVM = new UpgradeViewModel();
                UpgradeWindow updateWindow = new UpgradeWindow();
                updateWindow.DataContext = upgradeVM;
                WindowObjectManage objWindow = WindowObjectManage.CreateInstence();
                // The owner is set only when a main window exists; an owned WPF window stays above
                // its owner.
                if (objWindow.MainWindowObject != null)
                {
                    updateWindow.Owner = objWindow.MainWindowObject as MainWindow;
                }

                #region Register
                updateWindow.ShowDialog();

                if (updateWindow.IsRegister)
                {
                    btemp = true;
                    ControlUpdateCapacityLayout();
                }
                else
                {
                    btemp = false;
                }
                #endregion
            }
            else
            {
                btemp = true;
            }
            return btemp;
        }

        /// <summary>
        /// 更新设备信息界面数据
        /// </summary>
        public void ControlUpdateCapacityLayout()
        {
            // Refreshes the UI after registration in three steps. It hides the upgrade button and
            // updates the capacity layout through the device view's DataContext, then resets the
            // main window title. Each step is skipped when its object is missing, so the method
            // does nothing before the main window exists.
            WindowObjectManage objWindow = WindowObjectManage.CreateInstence();
            MainWindowViewModel mainVM = objWindow.MainViewModelObject;
            if (mainVM != null)
            {
                View.DeviceFrameView deviceView = mainVM.DeviceVM;
                if (deviceView != null && deviceView.DataContext != null)
                {
                    DeviceFrameViewModel deviceViewModel = deviceView.DataContext as DeviceFrameViewModel;
                    if (deviceViewModel != null)
                    {
                        deviceViewModel.UpgradeBtnVisible = Visibility.Collapsed;
                        deviceViewModel.RegisterSuccessUpdateCapacityLayout();
                    }
                }
            }
            MainWindow mwindow = objWindow.MainWindowObject;
            if (mwindow != null)
            {
                mwindow.SetWindowTitle();
            }
        }
    }
}

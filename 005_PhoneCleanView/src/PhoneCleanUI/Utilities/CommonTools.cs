/*
 * Static helpers shared by the UI: formatting byte counts for display, opening a web page or a
 * mail link through the shell, stepping down a scan delay, and returning the helper library's
 * per-user data folder. None of the shell-launching methods lets a launch failure escape. The web
 * page method logs the failure, and the mail methods show a localized message dialog instead. The
 * mail methods read the product name and version from the helper library's SoftwareInfo singleton
 * and the culture from the application settings.
 */
using System;
using System.Linq;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.ViewModel.Dialog;
using System.Windows;

namespace PhoneCleanUI.Utilities
{
    public static class CommonTools
    {
        /// <summary>
        /// The per-user data folder of the helper library.
        /// </summary>
        public static string GetAPPDATAPath()
        {
            // Passes straight through to the helper library; GetRoamingCatalogue below returns the
            // same value.
            return ToolsHelper.Tool.CommonTools.GetAPPDATAPath();
        }

        /// <summary>
        ///GetFileSizeString
        /// 转化方法
        /// </summary>
        public static String GetFileSizeString(long fileSizeBytes, int decimalPoints)
        {
            string str = "";
            if (fileSizeBytes != 0)
            {
                // Rounding keeps one more digit than asked, but the F2 format below always prints
                // exactly two decimals, e.g. 1536 bytes gives 1.5 KB and prints "1.50 KB".
                decimalPoints += 1;//保留小数点比实际的多一位
                double dtemp = ((double)fileSizeBytes) / (1024.0 * 1024.0);
                double kiloBytes = ((double)fileSizeBytes) / 1024.0;

                // Units are picked by strict thresholds on the raw size: under 1024 bytes stays in
                // B, exactly 1024 bytes gives "1.00 KB", and 1048576 bytes (kiloBytes exactly
                // 1024) still prints "1024.00 KB" because MB needs more than 1024 KB and GB needs
                // more than 1024 MB.
                if (fileSizeBytes < 1024)//小于1024（1KB）
                {
                    str = fileSizeBytes + " B";
                }
                else if (dtemp > 1024.0)//大于1024KB，转化为GB格式
                {
                    double fileSize = ((double)fileSizeBytes) / (1024 * 1024 * 1024);
                    str = String.Format("{0:F2}", Math.Round(fileSize, decimalPoints)) + " GB";
                }
                else if (kiloBytes > 1024.0)//当小于1024KB，则转化成MB格式
                {                   
                    str = String.Format("{0:F2}", Math.Round(dtemp, decimalPoints)) + " MB";  
                }
                else
                {
                    str = String.Format("{0:F2}", Math.Round(kiloBytes, decimalPoints)) + " KB";
                }
            }
            else
            {
                // A zero size returns "0" with no unit.
                str = "0";
            }
            var systemLanguage = PhoneCleanUI.Properties.Settings.Default.Culture;
            // For any culture setting other than these three (compared lowercase), every period
            // becomes a comma as the decimal separator, so "1.50 KB" turns into "1,50 KB".
            if (systemLanguage.ToLower() != "zh-cn" && systemLanguage.ToLower() != "ja-jp" && systemLanguage.ToLower() != "en-us")
            {
                str = str.Replace(".", ",");
            }

            return str;
        }


        #region 打开网站，显示在浏览器中

        //打开网站
        public static void OpenWebPage(string WebUrl)
        {
            try
            {
                // Hands the URL to the shell's default handler; any failure is logged as an error
                // and not rethrown.
                System.Diagnostics.Process.Start(WebUrl);
            }
            catch (Exception e)
            {
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }
        }
        #endregion

        #region 打开暂时中发送邮件地址

        //打开暂时中发送邮件地址
        public static void OpenEmailBox(Window winObject)
        {
            string Email_Url = "";
            string Language = PhoneCleanUI.Properties.Settings.Default.Culture.Trim();
            // Only a culture containing "en-US" (case-sensitive) treats the Email_Url resource as
            // a format string, filling {0} with the product name and app version in brackets;
            // other cultures use the resource text as is.
            if (Language.Contains("en-US"))
            {
                string ProductName = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().ProductName + "[" + ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().ProgramBaseInfo.AppVersion + "]";
                Email_Url = string.Format(LanguageResManager.GetResourceValue("Email_Url"), ProductName);                
            }
            else
            {   
                Email_Url = LanguageResManager.GetResourceValue("Email_Url");
            }

            // An empty link skips the launch silently; if the shell cannot open it, a localized
            // OK-only dialog owned by winObject is shown modally.
            if (!string.IsNullOrEmpty(Email_Url))
            {
                try
                {
                    System.Diagnostics.Process.Start(Email_Url);
                }
                catch (Exception)
                {
                    var noEmail = LanguageResManager.GetResourceValue("Message_About_NoEmail");
                    var messageVM = new MessageViewModel(noEmail, ButtonType.Ok);
                    messageVM.MinBtnVisibility = System.Windows.Visibility.Hidden;
                    var messageView = new MessageView() { Owner = winObject, DataContext = messageVM };
                    messageView.ShowDialog();
                }
            }
        }

        //打开邮箱（符合联系英文邮箱带有产品信息）
        public static void OpenEmailBox(Window winObject, string Email_Url)
        {
            // Unlike the first overload, the given URL is always formatted with the product name
            // and version, whatever the culture.
            string ProductName = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().ProductName + "[" + ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().ProgramBaseInfo.AppVersion + "]";            
            string emailUrl = string.Format(Email_Url, ProductName);

            if (!string.IsNullOrEmpty(emailUrl))
            {
                try
                {
                    System.Diagnostics.Process.Start(emailUrl);
                }
                catch (Exception)
                {
                    var noEmail = LanguageResManager.GetResourceValue("Message_About_NoEmail");
                    var messageVM = new MessageViewModel(noEmail, ButtonType.Ok);
                    messageVM.MinBtnVisibility = System.Windows.Visibility.Hidden;
                    var messageView = new MessageView();
                    // A null winObject is allowed here; the dialog then opens without an owner.
                    if (winObject != null)
                    {
                        messageView.Owner = winObject;

                    }
                    messageView.DataContext = messageVM;
                    messageView.ShowDialog();

                }
            }
        }
        #endregion

        //扫描速度值控制
        public static int ScanSleepValues(ref Int32 CurrScan, int SleepValues)
        {
            // The counter is only reset here, never advanced. Each time it equals 100 it goes back
            // to 0 and the delay drops by one, never below 5. For example, SleepValues 20 returns
            // 19, 6 returns 5, and 3 also returns 5. Any other counter value returns SleepValues
            // unchanged.
            if (CurrScan == 100)
            {
                CurrScan = 0;
                int temSleepValles = SleepValues - 1;
                return temSleepValles <= 5 ? 5 : temSleepValles;
            }
            return SleepValues;
        }

        /// <summary>
        /// 获取修改配置文件的路径
        /// </summary>
        /// <returns></returns>
        public static String GetRoamingCatalogue()
        {
            string RoamingPath = ToolsHelper.Tool.CommonTools.GetAPPDATAPath();
            return RoamingPath;
        }

    }
}

/*
 * Turns byte counts into short size labels, brings the main window to the front, and opens the
 * configured email link. If that link cannot be opened, a dialog shows a localized message
 * instead. The methods share no state, and each one can be called on its own.
 */
using System;
using System.Diagnostics;
using System.Windows;
using TagLib;
using PhoneClean.Model;
using PhoneClean.View.Dialog;
using ToolsHelper.PhoneEntity;

namespace PhoneClean.Utilities
{
    public static class CommonTool
    {
        /// <summary>
        /// Picks the unit by thresholds. Under 1024 bytes it prints raw bytes, over 1024 MB it
        /// prints GB, over 1024 KB it prints MB, and otherwise KB. For example, 1536 bytes gives
        /// 1.5 KB, which with decimalPoints 0 rounds away from zero to "2KB". Exactly 1048576 bytes
        /// is not over 1024 KB, so it prints "1024KB".
        /// </summary>
        public static string GetFileSizeString(long fileSizeBytes, int decimalPoints)
        {
            double dblMB = fileSizeBytes / 1024.0 / 1024.0;
            double dblKB = fileSizeBytes / 1024.0;
            if (fileSizeBytes < 1024)
            {
                return string.Format("{0}B", fileSizeBytes);
            }
            if (dblMB > 1024)
            {
                // The GB branch ignores decimalPoints. It always keeps one decimal and rounds half
                // to even.
                double resGB = fileSizeBytes / 1024.0 / 1024.0 / 1024.0;
                double tempGB = Math.Round(resGB, 1, MidpointRounding.ToEven);
                return tempGB + "GB";
            }
            if (dblKB > 1024)
            {
                var res = Math.Round(dblMB, decimalPoints, MidpointRounding.AwayFromZero);
                return res + "MB";
            }
            else
            {
                var res = Math.Round(dblKB, decimalPoints, MidpointRounding.AwayFromZero);
                return res + "KB";
            }
        }

        public static void ActivateMainWindow(Window ObjWindow)
        {
            MainWindow ObjMain = ObjWindow as MainWindow;
            ObjMain.Activate();
        }

        public static void OpenEmailBox()
        {
            UrlEntity ObjUrlConfig = new UrlEntity();
            string strEmailUrl = ObjUrlConfig.Email;
            // An empty or null Email value skips everything, so nothing opens and no dialog
            // appears.
            if (!string.IsNullOrEmpty(strEmailUrl))
            {
                try
                {
                    Process.Start(strEmailUrl);
                }
                catch (Exception)
                {
                    // Any failure from Process.Start lands here and shows the "About_NoEmail" text
                    // in a modal dialog.
                    ResourceHelper ObjRes = ResourceHelper.getInstence();
                    string strTips = ObjRes.GetKeyValues("About_NoEmail");
                    DiaLogBox ObjDig = new DiaLogBox(strTips);
                    ObjDig.ShowDialog();
                }
            }
        }
    }
}

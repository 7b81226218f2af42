/*
 * Runs a timed progress animation through the base-class notices. A DispatcherTimer adds 25 every
 * 0.1 s and ends the scan once 100 is reached or a skip is requested.
 */
using System;
using System.Security.Principal;
using System.Windows;
using ImobiePodLib;
using PhoneCleanUI.Utilities;
using IPod = ImobiePodLib.IPod;
using ToolsHelper.SysLog;
using System.Windows.Threading;
namespace PhoneCleanUI.DataAccess.DeepClean
{
    /// <summary>
    /// Shows a staged progress bar while scanning; it cleans nothing itself, and CleanJunkFilesData
    /// only reports the clean complete.
    /// </summary>
    public class SpeedUpJunk : AbstractDeviceJunk
    {
        private double _speednum;

        public override void ScanJunkFilesData(ImobiePodLib.IPod ipod)
        {
            var message = LanguageResManager.GetResourceValue("text_id_260");
            NoticeTipMessage(message);
            if (!IsSkip)
            {
                var tDispatcher = Application.Current.Dispatcher;
                // A DispatcherTimer raises Tick on the dispatcher that created it, so it is built
                // on the application dispatcher, and this method returns before the scan finishes.
                // When the scan is skipped at entry, no timer starts and this method sends no
                // scan-complete notice.
                tDispatcher.Invoke(new Action(() =>
                {
                    var timer = new DispatcherTimer();
                    timer.Tick += TimerOnTick;
                    timer.Interval = TimeSpan.FromSeconds(0.1);
                    timer.Start();
                }));
            }
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            // Ticks report 25, 50, 75 and 100, and the fifth tick stops the timer. _speednum is
            // never reset, so a later scan on the same instance ends on its first tick.
            if (_speednum == 100 || IsSkip)
            {
                DispatcherTimer dispatcherTimer = sender as DispatcherTimer;
                dispatcherTimer.Stop();
                this.NoticeScanComplete();
                return;
            }
            this._speednum += 25;
            var val = (this._speednum / 100) * 100;
            this.NoticeProgressMessage(val);
        }

        public override void CleanJunkFilesData()
        {
            this.NoticeCleanComplete();
        }
    }
}

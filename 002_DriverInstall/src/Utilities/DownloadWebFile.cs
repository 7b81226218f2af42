/*
 * Downloads a URL to a local file with HttpWebRequest and reports progress through four events.
 * DownlodToPC runs the whole transfer on the caller's thread and copies the response in 1 MiB
 * chunks. Meanwhile a one-second System.Timers.Timer runs Timer_Elapsed on another thread, which
 * reads the shared byte counters to publish the percentage, the size text and the speed. Both
 * sides share totalByte, transferedByte, the tick counters, the two streams and IsCancel, and the
 * timer may close the streams to end a stalled or cancelled copy. Each outcome DownlodToPC reaches
 * is reported once through progressCompleted.
 */
using System;
using System.Linq;

using System.IO;
using System.Net;

namespace DriverInstall.Utilities
{
    public class DownloadWebFile
    {
        /// <summary>
        /// Subscribers can be called both from the downloading thread and from the timer thread.
        /// </summary>
        public event ProgressValue progressValue;
        public event ProgressMessage progressMessage;
        public event ProgressRate progressRate;
        public event ProgressCompleted progressCompleted;

        /// <summary>
        /// Expected size taken from ContentLength; it is the denominator of every percentage.
        /// </summary>
        private long totalByte = 0;
        private long transferedByte = 0;
        /// <summary>
        /// Sliding window holding the byte totals sampled at the last five timer ticks, used for
        /// the averaged speed.
        /// </summary>
        private long[] transMarks = new long[5];

        /// <summary>
        /// usedSeconds counts timer ticks. currentSeconds records the tick at which the last chunk
        /// was written, so their difference is how long the copy has stalled.
        /// </summary>
        private int usedSeconds = 0;
        private int currentSeconds = 0;

        /// <summary>
        /// st is the response stream and so is the local file stream; they are fields so that
        /// Timer_Elapsed can close them.
        /// </summary>
        private System.IO.Stream st = null;
        private System.IO.Stream so = null;

        private System.Timers.Timer timer = null;

        /// <summary>
        /// Set by Cancel; the copy loop checks it before each chunk, and the timer closes
        /// everything once it sees it.
        /// </summary>
        private bool IsCancel = false;

        /// <summary>
        /// checkedWebFileSuccess is false when no response or no positive length was obtained;
        /// downloadSuccess is true only when the expected byte count was reached.
        /// </summary>
        public delegate void ProgressCompleted(bool checkedWebFileSuccess, bool downloadSuccess, string filepath);
        public delegate void ProgressMessage(string message);
        public delegate void ProgressRate(long rate);
        public delegate void ProgressValue(double value);

        

        /// <summary>
        /// Resets the per-download counters so that a reused instance starts each DownlodToPC call
        /// from zero.
        /// </summary>
        private void InitClass()
        {
            this.totalByte = 0;
            this.transferedByte = 0;
            this.usedSeconds = 0;
            this.currentSeconds = 0;
            this.IsCancel = false;
        }

        /// <param name="filePath">文件路径</param>
        public bool DownlodToPC(string filePath, string url)
        {
            InitClass();
            HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            HttpWebResponse httpResponse = null;
            
            try
            {
                // Any request failure, including a non-success HTTP status, for which GetResponse
                // throws, leaves httpResponse null and is reported as (false, false).
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();//向Internet请求数据
            }
            catch
            {
                httpResponse = null;
            }         

            if (httpResponse != null)
            {
                totalByte = httpResponse.ContentLength;

                // A zero or unknown length is reported as a failed file check, which also keeps the
                // percentage division from dividing by zero.
                if (totalByte > 0)
                {
                    string totalByteString = ConvertByte(totalByte);

                    // Publishes 0 percent and the zero-of-total size text before any data arrives.
                    OnProgressValue(Math.Round(Convert.ToDouble(this.transferedByte * 100) / Convert.ToDouble(totalByte), 2));
                    OnProgressMessage(ConvertByte(this.transferedByte) + "/" + totalByteString);

                    // Free space is checked on the root of filePath's drive. The download is
                    // skipped with (true, false) unless the whole expected size fits.
                    System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(Path.GetPathRoot(filePath).ToString());
                    if (totalByte < driveInfo.AvailableFreeSpace)//如果硬盘剩余空间不够则不下载任何Tag文档
                    {
                        try
                        {
                            st = httpResponse.GetResponseStream();//主机 返回请求到的数据
                            // Create mode replaces any content filePath
                            // already has.
                            so = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write);
                        }
                        catch
                        {
                            st = null;
                            so = null;
                        }

                        // 1 MiB read buffer; Read can return fewer bytes, and only osize bytes are
                        // written each pass.
                        byte[] by = new byte[1048576];
                        int osize = 0;

                        // The reporter starts before the first Read, so a response that never
                        // delivers data still trips the 25-tick stall check.
                        timer = new System.Timers.Timer();
                        timer.Interval = 1000;
                        timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
                        timer.Start();
                        try
                        {
                            osize = st.Read(by, 0, (int)by.Length);
                            while (osize > 0)
                            {
                                if (!this.IsCancel)
                                {
                                    transferedByte += osize;
                                    so.Write(by, 0, osize);
                                    // Each written chunk resets the gap that Timer_Elapsed
                                    // measures for stall detection.
                                    currentSeconds = usedSeconds;
                                    osize = st.Read(by, 0, (int)by.Length);

                                    // Stops once the expected length is reached, even if the
                                    // stream would deliver more.
                                    if (transferedByte >= totalByte)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        catch { }

                        // Detaches and closes the timer so that no tick reports after the final
                        // figures below; the timer may already have closed itself.
                        if (timer != null)
                        {
                            timer.Elapsed -= new System.Timers.ElapsedEventHandler(Timer_Elapsed);
                            timer.Close();
                        }

                        // Final report after the loop, with the speed reset to zero.
                        OnProgressValue(Math.Round(Convert.ToDouble(this.transferedByte * 100) / Convert.ToDouble(totalByte), 2));
                        OnProgressMessage(ConvertByte(this.transferedByte) + "/" + totalByteString);
                        OnProgressRate(0);

                        if (so != null)
                        {
                            so.Close();
                        }

                        if (st != null)
                        {
                            st.Close();
                        }

                        // Success means the byte count reached ContentLength. A cancelled, stalled
                        // or failed copy yields (true, false) and returns false, and the partial
                        // file stays at filePath.
                        if (this.transferedByte >= totalByte)
                        {
                            OnProgressCompleted(true, true, filePath);
                            return true;
                        }
                        else
                        {
                            OnProgressCompleted(true, false, filePath);
                        }
                    }
                    else
                    {
                        OnProgressCompleted(true, false, filePath);
                    }
                }
                else
                {
                    OnProgressCompleted(false, false, filePath);
                }
            }
            else
            {
                OnProgressCompleted(false, false, filePath);
            }
            return false;
        }

        /// <summary>
        /// Formats a byte count in binary units. Gigabytes and megabytes get two decimals,
        /// kilobytes and bytes none, and the unit text comes from LanguageResManager. For 3145728
        /// bytes the second branch computes 3145728 / 1048576 and gives "3.00" plus the Capacity_M
        /// resource.
        /// </summary>
        private string ConvertByte(long convertByte)
        {
            if (convertByte >= 1073741824)
            {
                return (Convert.ToDouble(convertByte) / Convert.ToDouble(1073741824)).ToString("0.00") + " " + LanguageResManager.GetResourceValue("Capacity_G");
            }
            else if (convertByte >= 1048576)
            {
                return (Convert.ToDouble(convertByte) / Convert.ToDouble(1048576)).ToString("0.00") + " " + LanguageResManager.GetResourceValue("Capacity_M");
            }
            else if (convertByte >= 1024)
            {
                return (Convert.ToDouble(convertByte) / Convert.ToDouble(1024)).ToString("0") + " " + LanguageResManager.GetResourceValue("Capacity_K");
            }
            else
            {
                return (Convert.ToDouble(convertByte)).ToString("0") + " " + LanguageResManager.GetResourceValue("Capacity_b");
            }
        }

        /// <summary>
        /// Runs each second on a timer thread. It reports progress and speed, and it shuts down the
        /// streams and the timer on cancel or after a stall.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (this.IsCancel != true)
            {
                string totalByteString = ConvertByte(totalByte);
                OnProgressValue(Math.Round(Convert.ToDouble(this.transferedByte * 100) / Convert.ToDouble(totalByte), 2));
                OnProgressMessage(ConvertByte(this.transferedByte) + "/" + totalByteString);

                usedSeconds++;

                //计算每秒的下载速度（当五秒平均值为一次刷新）
                if (usedSeconds > (transMarks.Length))
                {
                    // After five ticks the speed is the bytes gained across the window. With marks
                    // of 1, 2, 3, 4 and 5 MB and 6 MB now, (6 - 1) / 5 = 1 MB per second, and the
                    // window then shifts to hold 2 to 6 MB.
                    OnProgressRate((this.transferedByte - transMarks[0]) / transMarks.Length);

                    for (int i = 0; i < (transMarks.Length - 1); i++)
                    {
                        transMarks[i] = transMarks[i + 1];
                    }

                    transMarks[(transMarks.Length - 1)] = this.transferedByte;
                }
                else
                {
                    // During the first five ticks the window fills slot by slot and the speed is
                    // the plain average since the start; for example, 3 MB after 3 ticks gives 1
                    // MB per second.
                    transMarks[usedSeconds - 1] = this.transferedByte;
                    OnProgressRate(this.transferedByte / usedSeconds);
                }

                // More than 25 ticks without a written chunk counts as a stall. Closing the
                // streams ends the copy loop through its catch, and DownlodToPC then reports an
                // incomplete download.
                if ((usedSeconds - currentSeconds) > 25)
                {
                    if (st != null)
                    {
                        st.Close();
                    }
                    if (so != null)
                    {
                        so.Close();
                    }

                    if (timer != null)
                    {
                        timer.Elapsed -= new System.Timers.ElapsedEventHandler(Timer_Elapsed);
                        timer.Close();
                    }
                }
            }
            else
            {
                // On cancel the timer closes both streams itself, which also ends a copy loop that
                // is waiting inside Read.
                if (st != null)
                {
                    st.Close();
                }
                if (so != null)
                {
                    so.Close();
                }

                if (timer != null)
                {
                    timer.Elapsed -= new System.Timers.ElapsedEventHandler(Timer_Elapsed);
                    timer.Close();
                }
            }
        }


        /// <summary>
        /// Each raiser checks for subscribers first, because invoking an event that has none would
        /// throw.
        /// </summary>
        private void OnProgressCompleted(bool checkedWebFileSuccess, bool downloadSuccess, string filepath)
        {
            if (this.progressCompleted != null)
            {
                this.progressCompleted(checkedWebFileSuccess, downloadSuccess, filepath);
            }
        }

        private void OnProgressValue(double value)
        {
            if (this.progressValue != null)
            {
                this.progressValue(value);
            }
        }

        private void OnProgressRate(long value)
        {
            if (this.progressRate != null)
            {
                this.progressRate(value);
            }
        }

        private void OnProgressMessage(string message)
        {
            if (this.progressMessage != null)
            {
                this.progressMessage(message);
            }
        }

        /// <summary>
        /// Only sets the flag. The copy loop exits before its next chunk, and the next timer tick
        /// closes the streams.
        /// </summary>
        public void Cancel()
        {
            this.IsCancel = true;
        }
    }
}

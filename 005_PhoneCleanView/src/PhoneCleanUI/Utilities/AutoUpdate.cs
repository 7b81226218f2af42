/*
 * Looks for a newer release of this program by handing the download to a separate helper
 * executable and reading the update XML that the helper writes into an AutoUpdate cache folder.
 * GetUpdateInfo is reached through the single instance returned by getInstence and runs
 * CheckUpdate. CheckUpdate removes any cached update.xml, restarts the helper and waits for its
 * process through WMI, handshakes over a named pipe, sends the file path and URI, and turns the
 * helper's text reply into an UpdateStatueEnum. If update.xml exists afterwards, ParseUpdateXml
 * keeps the entries for this program that are newer than the loaded assembly's version, and
 * GetlatestUpdate picks the one with the latest date. DownFile is a separate direct HTTP download
 * that reports its result through the same enum.
 */
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Xml.XPath;
using PhoneCleanUI.Model;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Reflection;
using ToolsHelper;
using NamePipe;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using LanguageResManager = PhoneCleanView.Utilities.LangResManager;

namespace PhoneCleanUI.Utilities
{
    public class AutoUpdate
    {
        private static AutoUpdate _instence = null;

        #region 构造函数
        private AutoUpdate() 
        { 
        }

        /// <summary>
        /// The first call creates the instance, and every later call returns that same object. The
        /// private constructor makes this the only way to get one.
        /// </summary>
        public static AutoUpdate getInstence()
        {
            if (_instence == null)
            {
                _instence = new AutoUpdate();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }
        #endregion

        #region 对外接口
        /// <summary>
        /// The updateItem argument is only overwritten when the helper's XML yields matching
        /// entries, so a caller can tell that nothing newer was found by seeing that its value did
        /// not change.
        /// </summary>
        internal void GetUpdateInfo(ref UpdateInfo updateItem, out UpdateStatueEnum response, string UpdatePath) 
        {
            CheckUpdate(ref updateItem ,out response, UpdatePath);
        }
        #endregion


        #region 外包辅助组件本体
        /// <summary>
        /// Blocks the calling thread with sleeps: up to about nine seconds while waiting for the
        /// helper process, and about 2.5 more during the handshake, plus the time spent in pipe
        /// reads.
        /// </summary>
        private void CheckUpdate(ref UpdateInfo updateItem, out UpdateStatueEnum response, string UpdatePath) 
        {
            //1.检查AutoUpdate辅助程序是否已经存在，如果存在则准备调起，如果不存在则报错。
            string UpdateFilePath = Path.Combine(GetUpdateCachePath(), @"update.xml");
            // True when no cached file exists or when it was deleted. A locked file that cannot be
            // deleted ends the check with Failed before the helper is started.
            bool DeleteResult = true;
            //1.1 删除已经缓存的XML数据文件，有些时候在开发阶段会出现这个文件删除不了的情况。（已解决）
            if (File.Exists(UpdateFilePath) == true)
            {
                try
                {
                    File.Delete(UpdateFilePath);
                }
                catch
                {
                    DeleteResult = false;
                }
            }
            if (DeleteResult == true)
            {
                // The helper must sit in the application's base directory; when it is missing the
                // result is NoDownLoadDLL and nothing is started.
                string calriVioUpdateApp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "calriVioUpdate.exe");
                //1.2 调起iMobieUpdate辅助程序，如果调起来，需要和iMobieUpdate进行通讯
                if (File.Exists(calriVioUpdateApp))
                {
                    //1.2.1 调起辅助程序，致此UpDate进入最主要最入神的地方。
                    Process[] pArr = Process.GetProcessesByName("calriVioUpdate");

                    // Every running process with the helper's name is killed first, so that the
                    // WMI poll and the pipe below reach the instance started here rather than an
                    // older one.
                    foreach (Process p in pArr)
                    {
                        p.Kill();
                    }

                    ProcessStartInfo sInfo = new ProcessStartInfo(calriVioUpdateApp);
                    // The helper runs with a hidden window and receives its own name as its only
                    // argument.
                    sInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    sInfo.Arguments = "calriVioUpdate";

                    //启动AutoUpdate辅助程序
                    Process p1 = Process.Start(sInfo);

                    // The request message holds the local path the helper should write to and the
                    // URI to fetch, with both values concatenated directly into the markup.
                    string PramStr = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                        "<plist>" + 
                       "<FilePath>" + UpdateFilePath + "</FilePath>"+
                       "<URI>" + UpdatePath +"</URI>"+
                        "</plist>";
                    IInterProcessConnection Connection = null;
                    // Stays empty unless the final exchange completes, and the switch below maps
                    // an empty reply to Failed.
                    string InterProcessReply = "";

                    int TryTimes1 = 0;
                    bool HelperProcessIsRunning = false;
                    //轮询进程是否启动完毕
                    while (true)
                    {
                        TryTimes1 += 1;
                        // The counter is incremented before the check, so at most nine WMI queries
                        // run, with a one-second sleep after each miss; that is about nine seconds
                        // in the worst case.
                        if (TryTimes1 >= 10)
                        {
                            break;
                        }

                        // Queries WMI by executable name, and any process with that name counts as
                        // running.
                        using (ManagementObjectSearcher pSearcher = new ManagementObjectSearcher("Select * From Win32_Process Where Name=\"calriVioUpdate.exe\""))
                        using (ManagementObjectCollection pObject = pSearcher.Get())
                        {
                            if (pObject.Count > 0)
                            {
                                //辅助进程已经存在
                                HelperProcessIsRunning = true;
                                break;
                            }
                            else
                            {
                                // One second expressed in milliseconds, which is 1000.
                                Thread.Sleep((int)TimeSpan.FromSeconds(1.0).TotalMilliseconds);
                            }
                        }
                    }

                   
                    if (HelperProcessIsRunning == true)
                    {
                        //辅助进程还在，继续通讯
                        try
                        {
                            // The client end of the DownLoadFile pipe; the same object is
                            // connected and closed again for each exchange below.
                            Connection = new ClientPipeConnection("DownLoadFile", ".");

                            //检查辅助进程是否已经启动完毕
                            string Messager = "";
                            TryTimes1 = 0;
                            HelperProcessIsRunning = false;
                            while (Messager != "ready")
                            {
                                // Breaking at 6 allows at most five handshake attempts, each
                                // followed by a 500 ms pause unless it succeeds, so it gives up
                                // after roughly 2.5 seconds.
                                TryTimes1 += 1;
                                //连续TryTimes1次都没有通讯成功，感觉这个辅助程序出现故障了。
                                if (TryTimes1 >= 6)
                                {
                                    break;
                                }
                                try
                                {
                                    // Each attempt opens the connection, sends ready, reads one
                                    // reply and closes. Only a reply that is exactly ready counts,
                                    // and any exception just moves on to the next attempt.
                                    Connection.Connect();
                                    Connection.Write("ready");
                                    Messager = Connection.Read();
                                    Connection.Close();
                                    if (Messager == "ready")
                                    {
                                        //辅助进程已经启动
                                        HelperProcessIsRunning = true;
                                        break;
                                    }
                                }
                                catch
                                {
                                    //错误不予理睬
                                    Messager = "";
                                }
                                Thread.Sleep(500);
                            }

                            // The order matters: the request is sent and its result read on one
                            // connection, and a second connection is opened only to send quit.
                            if (HelperProcessIsRunning == true)
                            {
                                //开始，发送需要更新的数据(以XML数据的方式)
                                Connection.Connect();
                                Connection.Write(PramStr);
                                //辅助进程返回结果
                                InterProcessReply = Connection.Read();
                                Connection.Close();
                                Connection.Connect();
                                Connection.Write("quit");
                                Connection.Close();
                            }
                            else
                            {
                                //补救，通讯也不行的情况下，终止辅助进程直接退出
                                Connection.Dispose();
                                // When the handshake never succeeded, the pipe is released and the
                                // helper is stopped if it is still alive. InterProcessReply stays
                                // empty, so the result becomes Failed.
                                if (!p1.HasExited)
                                {
                                    p1.Kill();
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Any exception during the pipe work is logged and the helper is
                            // killed. The reply keeps whatever was read before the failure, which
                            // is usually empty and gives Failed.
                            if (Connection != null)
                            {
                                Connection.Dispose();
                            }

                            //通讯出错，我们已经接到正常答复的情况下，我们杀掉发错误的辅助程序
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exc.StackTrace, exc.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                            p1.Kill();
                        }
                        // Maps the helper's exact reply text onto the enum, and any other text,
                        // including an empty one, becomes Failed. Example: a reply of NoNetwork
                        // gives UpdateStatueEnum.NoNetwork.
                        switch (InterProcessReply)
                        {
                            case "Success":
                                //检查返回结果，通知调用者
                                response = UpdateStatueEnum.Success;
                                break;
                            case "Failed":
                                response = UpdateStatueEnum.Failed;
                                break;
                            case "NoNetwork":
                                response = UpdateStatueEnum.NoNetwork;
                                break;
                            case "NetworkNotAllowAccess":
                                response = UpdateStatueEnum.NetworkNotAllowAccess;
                                break;
                            case "ServerRespondError":
                                response = UpdateStatueEnum.ServerRespondError;
                                break;
                            case "BadRequest":
                                response = UpdateStatueEnum.BadRequest;
                                break;
                            default:
                                response = UpdateStatueEnum.Failed;
                                break;
                        }

                        //读取升级XML文件数据
                        if (File.Exists(UpdateFilePath) == true)
                        {
                            // This runs even when the reply was not Success. The file was deleted
                            // or absent at the start, so any file found here was written after the
                            // check began. A null list from the parse leaves updateItem unchanged.
                            List<UpdateInfo> updateList = ParseUpdateXml(UpdateFilePath);
                            GetlatestUpdate(updateList, ref updateItem);
                        }
                    }
                    else
                    {
                        //补救，通讯不能的情况下，终止辅助进程直接退出
                        p1.Kill();
                        // The helper process never appeared in the WMI poll, so it is killed and
                        // the result is Failed.
                        response = UpdateStatueEnum.Failed;
                    }
                }
                else
                {
                    response = UpdateStatueEnum.NoDownLoadDLL;
                }
            }
            else
            {
                // The cached file could not be deleted, so no stale update data is read.
                response = UpdateStatueEnum.Failed;
            }
        }

        /// <summary>
        /// 获取当前应用程序的最后版本，方便下一步进行更新的比较
        /// </summary>
        /// <returns></returns>
        private Version GetLocalAppVersion()
        {
            Version version = null;

            // Searches the assemblies already loaded into the current AppDomain for the one whose
            // simple name equals ProgramAppName, and returns the version of the first match.
            // ParseUpdateXml compares each server version against this value.
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            IEnumerable<Version> localVersionQuery = from ass in assemblies
                                                     where ass.GetName().Name == ToolsHelper.RegisterInfo.SoftwareInfo.ProgramAppName
                                                     select ass.GetName().Version;

            if (localVersionQuery != null)
            {
                version = localVersionQuery.First();
            }

            return version;
        }

        /// <summary>
        /// 组装用户事件中的更新数据
        /// </summary>
        /// <param name="updateList"></param>
        /// <param name="updateItem"></param>
        private void GetlatestUpdate(List<UpdateInfo> updateList, ref UpdateInfo updateItem)
        {
            // This is the starting date for the comparison. Because the test is <=, any entry
            // dated on or after the current choice replaces it, so when dates are equal the later
            // entry in the list wins. Example: entries A and B with the same date give B. A null
            // or empty list leaves updateItem untouched.
            DateTime dt = new DateTime(1900, 1, 1, 0, 0, 0);

            if (updateList != null && updateList.Count > 0)
            {
                foreach (UpdateInfo item in updateList)
                {
                    if (dt <= item.UpdateDateTime)
                    {
                        dt = item.UpdateDateTime;
                        updateItem = item;

                        GC.Collect();
                    }
                }
            }
        }

        /// <summary>
        /// 自动下载更新文件
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="StrUri"></param>
        /// <param name="response"></param>
        public void DownFile(string FilePath, string StrUri, out UpdateStatueEnum response)
        {
            // Only WebException is caught, so other errors from GetResponse or from the file and
            // stream work reach the caller.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(StrUri);
            HttpWebResponse webResponse = null;
            string StatusDescription = "";
            try
            {
                webResponse = (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException e)
            {
                // The WebExceptionStatus name is kept as text and compared against known names
                // below.
                StatusDescription = (e.Status).ToString();
                webResponse = null;
            }

            if (webResponse != null)
            {
                Stream stream = webResponse.GetResponseStream();
                // FileMode.Create replaces any existing file at FilePath.
                Stream fileStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.Write);

                long length = 0;
                // Copies the data in 1 KB chunks, and a Read that returns 0 marks the end of the
                // stream and ends the loop.
                byte[] bytes = new byte[1024];
                int i = stream.Read(bytes, 0, bytes.Length);
                while (i > 0)
                {
                    length += i;
                    // Pumps the Windows Forms message queue between chunks, so a UI thread that
                    // calls this keeps handling messages during a long download.
                    Application.DoEvents();
                    fileStream.Write(bytes, 0, i);
                    i = stream.Read(bytes, 0, bytes.Length);
                }
                fileStream.Close();
                stream.Close();

                // Success is reported whenever a response was obtained, including an empty body,
                // which produces an empty file.
                response = UpdateStatueEnum.Success;
            }
            else
            {
                // NameResolutionFailure means the host name could not be resolved, ProtocolError
                // covers HTTP error responses such as 404, and ConnectFailure means no connection
                // could be made. Every other status becomes Failed.
                if (StatusDescription == "NameResolutionFailure")
                {
                    response = UpdateStatueEnum.NoNetwork;
                }
                else if (StatusDescription == "ProtocolError")
                {
                    response = UpdateStatueEnum.ServerRespondError;
                }
                else if (StatusDescription == "ConnectFailure")
                {
                    response = UpdateStatueEnum.NetworkNotAllowAccess;
                }
                else
                {
                    response = UpdateStatueEnum.Failed;
                }
            }
        }

        /// <summary>
        /// 解析XML文件
        /// </summary>
        /// <param name="LocalConfPath"></param>
        /// <returns></returns>
        private List<UpdateInfo> ParseUpdateXml(string LocalConfPath)
        {
            // Returns null rather than an empty list when nothing matches, and GetlatestUpdate
            // treats both cases the same way.
            List<UpdateInfo> updateList = null;
            UpdateInfo item = null;

            XDocument xDoc = XDocument.Load(LocalConfPath);
            // Selects the root/software/update elements whose parent software element has a
            // trimmed name equal to ProgramAppName and whose version is strictly greater than the
            // local version. Example: with a local 1.2.0, a server 1.2.1 is kept and a server
            // 1.2.0 is dropped. The query is deferred, so it runs once for Count() and again for
            // the loop.
            IEnumerable<XElement> appEles = from e in xDoc.Root.Elements("software").Elements("update")
                                            where e.Parent.Attribute("name").Value.Trim() == ToolsHelper.RegisterInfo.SoftwareInfo.ProgramAppName
                                            && new Version(e.Element("version").Value.ToString()) > GetLocalAppVersion()
                                            select e;

            if (appEles != null && appEles.Count() > 0)
            {
                updateList = new List<UpdateInfo>();
                foreach (XElement e in appEles)
                {
                    item = new UpdateInfo();
                    item.AppName = e.Element("name").Value.Trim();
                    item.AppVersion = new Version(e.Element("version").Value.Trim());

                    try
                    {
                        // A missing or unparseable datetime falls back to the current time, which
                        // ranks that entry ahead of entries with earlier dates in GetlatestUpdate.
                        item.UpdateDateTime = Convert.ToDateTime(e.Attribute("datetime").Value.Trim());
                    }
                    catch
                    {
                        item.UpdateDateTime = DateTime.Now;
                    }

                    try
                    {
                        item.ReleaseDateTime = Convert.ToDateTime(e.Element("release_date").Value.Trim());
                    }
                    catch
                    {
                        item.ReleaseDateTime = DateTime.Now;
                    }

                    // Only the exact text 1, after trimming, means the update is mandatory; any
                    // other text gives false.
                    item.MustUpdate = e.Element("mustupdate").Value.Trim() == "1" ? true : false;
                    item.UpdateURI = e.Element("uri").Value.Trim();

                    // The raw datetime attribute is passed on so that GetUpdateLog can find this
                    // entry's release notes by that value.
                    item.ReleaseLogList = GetUpdateLog(e.Attribute("datetime").Value.Trim(), e);
                    item.Remark = e.Element("remark").Value.Trim();

                    updateList.Add(item);
                }
            }

            return updateList;
        }

        /// <summary>
        /// 获取发型日志
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private List<ReleaseLog> GetUpdateLog(string datetime,XElement e)
        {
            List<ReleaseLog> releaseLogList = null;
            ReleaseLog releaseItem = null;
            string Culture = LanguageResManager.Culture;

            // The XPath starts with //, so it searches the whole document for update elements with
            // this datetime, not only the elements under e. Two updates with the same datetime
            // would both contribute their content. Only content whose language attribute equals
            // the current culture string is taken.
            IEnumerable<XElement> releaseLogContentQuery = from item in e.XPathSelectElements("//update[@datetime='"+datetime+"']/release_log/content[@language='"+Culture+"']") select item;
            if (releaseLogContentQuery == null || releaseLogContentQuery.Count() == 0)
            {
                // When the current culture has no content, en-US content is used instead, and if
                // that is also empty the method returns null. Example: a culture of fr-FR where
                // only en-US notes exist gives the English entries.
                releaseLogContentQuery = from item in e.XPathSelectElements("//update[@datetime='" + datetime + "']/release_log/content[@language='en-US']") select item;
            }

            if (releaseLogContentQuery != null && releaseLogContentQuery.Count() > 0)
            {
                releaseLogList = new List<ReleaseLog>();
                foreach (XElement releaseLogContentItem in releaseLogContentQuery)
                {
                    releaseItem = new ReleaseLog();
                    releaseItem.LogType = releaseLogContentItem.Attribute("type").Value.Trim();
                    // Display is true only for the exact text true; True or 1 give false.
                    releaseItem.Display = releaseLogContentItem.Attribute("display").Value.Trim() == "true" ? true : false;
                    releaseItem.Detail = releaseLogContentItem.Value.Trim();

                    releaseLogList.Add(releaseItem);
                }
            }

            return releaseLogList;
        }

        private string GetUpdateCachePath()
        {
            // Stays empty when the base path is empty, and Path.Combine then leaves update.xml as
            // a relative path, resolved against the current directory.
            string PathResult = "";
            string localpath = ToolsHelper.Tool.CommonTools.GetAPPDATAPath();
            if (!string.IsNullOrEmpty(localpath))
            {
                PathResult = Path.Combine(localpath, "AutoUpdate");
                if (!Directory.Exists(PathResult))
                {
                    // The folder is created on demand, because the helper is told to write
                    // update.xml inside it.
                    Directory.CreateDirectory(PathResult);
                }
            }

            return PathResult;
        }
        private void GetLocalUpdateInfo() { }

        private void WriteUpdateXml() { }
        
        #endregion

        #region Dispose
        protected virtual void OnDispose()
        { 
        }

        /// <summary>
        /// Dispose only calls the virtual OnDispose, whose body here is empty.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }
        #endregion

    }
}

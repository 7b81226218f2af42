/*
 * Downloads a news XML file through a separate helper program and turns it into prompt display
 * data. DownLoadNewsFiles deletes the cached copy, starts the helper hidden and waits for it to
 * appear. It then talks to the helper over a named pipe, sending the cache path and source URI and
 * mapping the one-word reply to an UpdateStatueEnum. DownLoadXMlAnalyzeContent reads the cached
 * file, picks the newsinfo block for a version and the software entry for a name, and builds a
 * SoftwareInfomer whose triggers QueryInfo and QueryMode fill. The cache location comes from
 * GetUpdateCachePath, called once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Management;
using System.Security;
using System.Threading;
using System.Xml;
using ToolsHelper.SysLog;
using PhoneCleanUI.Model;
using System.Xml.Linq;
using ToolsHelper;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows;
using ToolsHelper.Tool;
namespace PhoneCleanUI.Utilities
{
    public class AntoPrompt
    {
        /// <summary>
        /// 本地文件
        /// </summary>
        private string _localNewsPath;

        public string LocalNewsPath
        {
            get { return _localNewsPath; }
            set { _localNewsPath = value; }
        }
        /// <summary>
        /// Building an instance already creates the AutoUpdate folder when the app data path is
        /// non-empty; an empty app data path leaves LocalNewsPath as the bare file name, relative
        /// to the current directory.
        /// </summary>
        public AntoPrompt()
        {
            LocalNewsPath = Path.Combine(GetUpdateCachePath(), "infomer.xml");
        }

        /// <summary>
        /// 删除本地infomer文件
        /// 下次打开插件时会在进行下载
        /// </summary>
        public void DeleteFile()
        {
            // Unlike in DownLoadNewsFiles, a delete failure here is not caught and reaches the
            // caller.
            if(File.Exists(LocalNewsPath))
            {
                File.Delete(LocalNewsPath);
            }
        }
        /// <summary>
        /// Blocks the calling thread with Thread.Sleep. If the helper never appears, Failed comes
        /// back after about ten seconds; a found helper adds a second plus up to five half-second
        /// handshake attempts. An undeletable cache file gives Failed, a missing helper exe gives
        /// NoDownLoadDLL, and otherwise the helper's reply decides.
        /// </summary>
        public UpdateStatueEnum DownLoadNewsFiles(string UpdatePath)
        {
            // The old cache file is removed first so the helper writes a fresh copy; if it cannot
            // be deleted, for example while it is open elsewhere, no download is attempted.
            if (File.Exists(LocalNewsPath))
            {
                try
                {
                    File.Delete(LocalNewsPath);
                }
                catch
                {
                    return UpdateStatueEnum.Failed;
                }
            }
            string PluginPath = AppDomain.CurrentDomain.BaseDirectory;
            string DLLPath = Path.Combine(PluginPath, "calriVioUpdate.exe");
            if (!File.Exists(DLLPath))
            {
                return UpdateStatueEnum.NoDownLoadDLL;
            }

            //先杀死清理残留
            Process[] arrProcess = Process.GetProcessesByName("calriVioUpdate");
            // Old instances are ended so that the WMI check and the pipe below reach only the
            // newly started helper, since a leftover one would also match by name.
            foreach (Process proc in arrProcess)
            { 
                proc.Kill();
            }
            ProcessStartInfo si = new ProcessStartInfo(DLLPath);
            si.WindowStyle = ProcessWindowStyle.Hidden;
            si.Arguments = "calriVioUpdate";
            Process pc = Process.Start(si);
            // The request names where the helper saves the file and which URI it fetches;
            // SecurityElement.Escape turns characters such as & and < into entities, so a path or
            // query string cannot break the markup.
            string decompressXML = "<?xml version=\"1.0\" encoding=\"utf-8\"?><plist><FilePath>" + SecurityElement.Escape(LocalNewsPath) + "</FilePath><URI>" + SecurityElement.Escape(UpdatePath) + "</URI></plist>";


            NamePipe.IInterProcessConnection pipeClient = null;

            string jsonResult = "";
            int tryCount = 0;
            bool IsExistProcess = false;
            // Polls WMI for the helper by image name. The check at tryCount 10 breaks before
            // querying, so at most nine queries run, one second apart. A hit breaks out of the
            // while loop from inside the using blocks, which still dispose the searcher and
            // collection.
            while (true)
            {
                tryCount++;
                if (tryCount >= 10)
                {
                    break;
                }

                //判断进程是否存在
                using (ManagementObjectSearcher Searcher = new ManagementObjectSearcher("Select * From Win32_Process Where Name=\"calriVioUpdate.exe\""))
                {
                    using (ManagementObjectCollection collection = Searcher.Get())
                    {
                        if (collection.Count > 0)
                        {
                            IsExistProcess = true;
                            break;
                        }
                    }
                }
                if (IsExistProcess)
                {
                    Thread.Sleep(1000);
                    break;
                }
                Thread.Sleep(1000);
            }
            // A further one-second pause follows in both outcomes, before the pipe is tried or the
            // helper is killed.
            Thread.Sleep(1000);
            if (IsExistProcess)
            {
                try
                {
                    // Pipe DownLoadFile on the local machine ("."); each message below uses its
                    // own Connect, Write, Read, Close cycle on this one client, and IsExistProcess
                    // is reused to mean the handshake succeeded.
                    pipeClient = new NamePipe.ClientPipeConnection("DownLoadFile", ".");
                    string pipeConnectStatue = "";
                    tryCount = 0;
                    IsExistProcess = false;
                    // Handshake: send "ready" and expect "ready" back. The break at tryCount 6
                    // allows five attempts, 500 ms apart; an exception in connect, write or read
                    // counts as a failed attempt.
                    while (pipeConnectStatue != "ready")
                    {
                        tryCount++;
                        if (tryCount >= 6)
                        {
                            break;
                        }
                        try
                        {
                            pipeClient.Connect();
                            pipeClient.Write("ready");
                            pipeConnectStatue = pipeClient.Read();
                            pipeClient.Close();
                            if (pipeConnectStatue == "ready")
                            {
                                IsExistProcess = true;
                                break;
                            }
                        }
                        catch
                        {
                            pipeConnectStatue = "";
                        }
                        Thread.Sleep(500);
                    }
                    if (IsExistProcess)
                    {
                        // The request goes out only after a good handshake and its reply is the
                        // status word; "quit" follows on a separate connection with no reply read.
                        pipeClient.Connect();
                        pipeClient.Write(decompressXML);
                        jsonResult = pipeClient.Read();
                        pipeClient.Close();
                        pipeClient.Connect();
                        pipeClient.Write("quit");
                        pipeClient.Close();
                    }
                    else
                    {
                        // Handshake failed: jsonResult stays empty, so the switch below yields
                        // Failed, and the helper is killed if still running.
                        pipeClient.Dispose();
                        if (!pc.HasExited)
                        {
                            pc.Kill();
                        }   
                    }

                }
                catch (Exception ex)
                {
                    // If the exception comes after the reply was read, such as during the quit
                    // message, jsonResult still holds it and is returned below.
                    pipeClient.Dispose();
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    if (!pc.HasExited)
                    {
                        pc.Kill();
                    }      
                }

                // Reply words map one to one onto the enum; an empty or unknown reply becomes
                // Failed.
                switch (jsonResult)
                {
                    case "Success":
                        return UpdateStatueEnum.Success;
                    case "Failed":
                        return UpdateStatueEnum.Failed;
                    case "NoNetwork":
                        return UpdateStatueEnum.NoNetwork;
                    case "NetworkNotAllowAccess":
                        return UpdateStatueEnum.NetworkNotAllowAccess;
                    case "ServerRespondError":
                        return UpdateStatueEnum.ServerRespondError;
                    case "BadRequest":
                        return UpdateStatueEnum.BadRequest;
                    default:
                        return UpdateStatueEnum.Failed;
                }
            }
            else
            {
                // Reached when no helper process showed up during polling. If pc has already
                // exited, it is left alone.
                if (!pc.HasExited)
                {
                    pc.Kill();
                }
                return UpdateStatueEnum.Failed;
            }

        }
        /// <summary>
        /// Returns null if either argument is empty, the cache file is missing, no newsinfo has a
        /// version attribute equal to QueryVersion, or that block has no software element named
        /// QueryXmlNodeName. Matching is exact and case-sensitive, and only the first match of each
        /// is used.
        /// </summary>
        public SoftwareInfomer DownLoadXMlAnalyzeContent(string QueryXmlNodeName,string QueryVersion)
        {
            SoftwareInfomer m_Info = new SoftwareInfomer();
            if(string.IsNullOrEmpty(QueryXmlNodeName))
            {
                return null;
            }
            if(string.IsNullOrEmpty(LocalNewsPath))
            {
                return null;
            }
            if(!File.Exists(LocalNewsPath))
            {
                return null;
            }
            if(string.IsNullOrEmpty(QueryVersion))
            {
                return null;
            }
            m_Info.SoftwareName = QueryXmlNodeName;
            if (File.Exists(LocalNewsPath))
            {
                XDocument doc;
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are ignored and no resolver is set, so the downloaded file cannot pull in
                // external entities or documents.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                settings.IgnoreWhitespace = true;
                using (XmlReader reader = XmlReader.Create(LocalNewsPath, settings))
                {
                    doc = XDocument.Load(reader);
                }
                IEnumerable<XDocument> XmlSoftnode = null;
                // This wraps the matching element in its own document. So versionDoc holds only the
                // newsinfo matching the version, and the later Descendants calls search only it.
                XmlSoftnode = from order in doc.Descendants("newsinfo")
                             where (string)order.Attribute("version") == QueryVersion
                             select new XDocument(order);
                XDocument versionDoc = XmlSoftnode.FirstOrDefault();
                if (versionDoc != null)
                {
                    //获取当前版本
                    m_Info.Version = versionDoc.Descendants("newsinfo").Select(node => (string)node.Attribute("version")).FirstOrDefault();
                    IEnumerable<XDocument> XmlSoftDoc = from customer in versionDoc.Descendants("software")
                                                        where (string)customer.Attribute("name") == QueryXmlNodeName
                                                        select new XDocument(customer);
                    XDocument resultXml = XmlSoftDoc.FirstOrDefault();
                    if (resultXml == null)
                    {
                        return null;
                    }
                    // Only the first target's name is kept, but triggers are collected below from
                    // every target in the software entry.
                    m_Info.TargetName = resultXml.Descendants("target").Select(node => (string)node.Attribute("name")).FirstOrDefault();
                    //先找出有多少个触发条件
                    var TriggerNodeList = resultXml.Descendants("target").Descendants("trigger").Select(order =>
                   new
                            {
                                Value = order.Attribute("name").Value,
                                Node = order
                            }
                        );
                    // One TriggerInfo is added per trigger element, in document order. Every
                    // trigger needs a name attribute, because the query above reads its Value with
                    // no null check.
                    if (TriggerNodeList != null && TriggerNodeList.Count() > 0)
                    {
                        foreach (var TriggerNode in TriggerNodeList)
                        {
                            TriggerInfo TriggerItem = QueryInfo(TriggerNode.Node, TriggerNode.Value);
                            m_Info.AddTriggerItem(TriggerItem);
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            return m_Info;
        }
        /// <summary>
        /// Fills a TriggerInfo from this trigger element, so triggers of the same name in other
        /// targets keep their own contents. Known child elements are copied, unknown ones are
        /// skipped, and a trigger without children gives an item holding only the name.
        /// </summary>
        private TriggerInfo QueryInfo(XElement triggerNode,string name)
        {
            TriggerInfo item = new TriggerInfo();
            item.TriggerName = name;
            //先找出有多少个触发条件
            var TriggerNodeList = triggerNode.Elements();
            if (TriggerNodeList == null || TriggerNodeList.Count() == 0)
            {
                return item;
            }
            // Children match by exact name, and a later duplicate such as a second wait overwrites
            // the earlier one. A mode is kept only with a non-empty name attribute and at least
            // one child; a second such mode replaces the first.
            foreach (var TriggerNode in TriggerNodeList)
            {
                if (TriggerNode.Name == "newsid")
                {
                    item.NewsId = TriggerNode.Value;
                    continue;
                }
                if (TriggerNode.Name == "wait")
                {
                    item.Wait = TriggerNode.Value;
                    continue;
                }
                if (TriggerNode.Name == "display")
                {
                    item.Display = TriggerNode.Value;
                    continue;
                }
                if (TriggerNode.Name == "mode")
                {
                    string ModeName = TriggerNode.Attribute("name") == null ? "" : TriggerNode.Attribute("name").Value;
                    if (!string.IsNullOrEmpty(ModeName) && TriggerNode.Elements() != null && TriggerNode.Elements().Count() > 0)
                    {
                        item.ModeItem = QueryMode(ModeName, TriggerNode.Elements());
                    }
                }
            }
            return item;
        }
        private ModeInfo QueryMode(string ModeName,IEnumerable<XElement> XnodeList)
        {
            ModeInfo item = new ModeInfo();
            item.ModeName = ModeName;
            if (XnodeList != null && XnodeList.Count() > 0)
            {
                foreach (var TriggerNode in XnodeList)
                {
                    LanguageMode languageMode = new LanguageMode();
                    languageMode.LangName = TriggerNode.Attribute("language") == null ? "" : TriggerNode.Attribute("language").Value;
                    foreach (XElement mode in TriggerNode.Elements())
                    {
                        string attributeName = mode.Name.ToString();
                        if(attributeName == "width")
                        {
                            languageMode.Width = !string.IsNullOrEmpty(mode.Value) ? Convert.ToDouble(mode.Value) : 0;
                            continue;
                        }
                        if(attributeName == "height")
                        {
                            languageMode.Heigth = !string.IsNullOrEmpty(mode.Value) ? Convert.ToDouble(mode.Value) : 0;
                            continue;
                        }
                        if(attributeName == "head")
                        {
                            languageMode.Head = mode.Value;
                            continue;
                        }
                        if(attributeName == "url")
                        {
                            languageMode.LinkUrl = mode.Value;
                            continue;
                        }
                        // The four names above are tested first, so they never become content
                        // items. Any other name containing the letter p, e.g. p1, becomes a
                        // Section; one containing btn, e.g. btn1, becomes a Button with its text
                        // attribute. Names with neither, like title, are dropped.
                        if (attributeName.Contains("p") || attributeName.Contains("btn"))
                        {
                            AttributeContent content = new AttributeContent();
                            content.AttributeName = attributeName;
                            // Each styling attribute applies only if present. Present but empty
                            // gives a fallback (id 0, size 12, color #000, bold false, align
                            // left); absent leaves the property as AttributeContent starts it. A
                            // non-numeric id or size, or bold other than true/false, makes Convert
                            // throw.
                            if (mode.Attribute("id") != null)
                            {
                                content.AttributeID = !string.IsNullOrEmpty(mode.Attribute("id").Value) ? Convert.ToInt32(mode.Attribute("id").Value) : 0;
                            }
                            if (mode.Attribute("size") != null)
                            {
                                content.FontSize = !string.IsNullOrEmpty(mode.Attribute("size").Value) ? Convert.ToInt32(mode.Attribute("size").Value) : 12;
                            }
                            if (mode.Attribute("color") != null)
                            {
                                content.FontColor = !string.IsNullOrEmpty(mode.Attribute("color").Value) ? mode.Attribute("color").Value : "#000";
                            }
                            if (mode.Attribute("bold") != null)
                            {
                                content.FontBold = !string.IsNullOrEmpty(mode.Attribute("bold").Value) ? Convert.ToBoolean(mode.Attribute("bold").Value) : false;
                            }
                            if (mode.Attribute("align") != null)
                            {
                                content.FontAlign = !string.IsNullOrEmpty(mode.Attribute("align").Value) ? mode.Attribute("align").Value : "left";
                            }
                            content.AttributeType = AttributeType.Section;
                            content.AttributeValue = mode.Value;
                            if (attributeName.Contains("btn"))
                            {
                                content.AttributeType = AttributeType.Button;
                                if (mode.Attribute("text") != null)
                                {
                                    content.AttributeText = !string.IsNullOrEmpty(mode.Attribute("text").Value) ? mode.Attribute("text").Value : "";
                                }
                            }
                            languageMode.AttributeContentList.Add(content);
                        }
                    }
                    item.LanguageList.Add(languageMode);
                }
            }
            return item;
        }
        /// <summary>
        /// Lower-cases the name, then tests in order: exactly title gives Title, any p gives
        /// Section, any btn gives Button, and anything else or an empty name gives Unknown. Since p
        /// is tested first, btnp is a Section.
        /// </summary>
        private AttributeType CheckAttributeType(string AttributeName)
        {
            if (!string.IsNullOrEmpty(AttributeName))
            {
                string name = AttributeName.ToString().ToLower();
                if(name == "title")
                {
                    return AttributeType.Title;
                }
                if (name.Contains("p"))
                {
                    return AttributeType.Section;
                }
                if (name.Contains("btn"))
                {
                    return AttributeType.Button;
                }
            }
            return AttributeType.Unknown;
        }
        /// <summary>
        /// Creates the AutoUpdate folder under the application data path on demand and returns its
        /// path; an empty base path is returned unchanged and nothing is created.
        /// </summary>
        public string GetUpdateCachePath()
        {
            string path = CommonTools.GetAPPDATAPath();
            if (!string.IsNullOrEmpty(path))
            {
                path = Path.Combine(path, "AutoUpdate");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            return path;
        }
    }
}

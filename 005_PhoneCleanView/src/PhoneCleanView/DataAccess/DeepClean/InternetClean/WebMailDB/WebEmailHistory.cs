/*
 * Finds the Yahoo and Google web mail databases listed for a device, reads their messages while
 * reporting progress, and deletes the messages left checked. GetWebEmailDataBase lists mail
 * entries through WebMailDataBase and locates each provider's own SQLite file through
 * ConfigureTool. It counts messages first to set _totalCount, then reads them while relaying each
 * reader's per-message events as tips, progress and size. The created YahooMailDB and GMailDB are
 * kept in fields. DeleteMailDataList therefore depends on GetWebEmailDataBase having run first on
 * the same instance.
 */
using IPhoneConnector;
using PhoneCleanView.DataAccess.ManifestMBDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using SysFile = System.IO.File;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB
{
    public class WebEmailHistory : AbstractDataDB
    {
        private IPhone _iphone;
        /// <summary>
        /// Public so the caller can supply it. It is passed unchanged to each YahooMailDB and
        /// GMailDB created during scanning.
        /// </summary>
        public ManifestDataManage manifestData;
        private string _deviceUUID = "";
        private string _dbPath = "";
        /// <summary>
        /// Set by GetWebEmailDataBase when a Yahoo mail file is found, then reused by
        /// CleanMailMsgData for deletion. It stays null otherwise.
        /// </summary>
        private YahooMailDB yahoodb;
        /// <summary>
        /// Set by GetWebEmailDataBase when a Gmail file is found, then reused by CleanMailMsgData
        /// for deletion. It stays null otherwise.
        /// </summary>
        private GMailDB gmaildb;
        /// <summary>
        /// dbPath is the index database later handed to WebMailDataBase. The device UUID is read
        /// only when an IPhone is given.
        /// </summary>
        public WebEmailHistory(IPhone iphone, string dbPath)
        {
            this._iphone = iphone;
            _dbPath = dbPath;
            if (_iphone != null)
            {
                _deviceUUID = _iphone.DeviceBaseInfo.DeviceUuid;
            }
        }

        /// <summary>
        /// 获取需要扫描的邮件列表
        /// </summary>
        public List<MailModel> GetWebEmailDataBase()
        {
            // Returns an empty list when the index gives no mail entries or can't be read.
            // Otherwise it holds at most one Yahoo and one Google MailModel, with Yahoo first.
            List<MailModel> rslt = new List<MailModel>();
            List<MailModel> selMailList = null;
            WebMailDataBase maildb = new WebMailDataBase(_dbPath);
            selMailList = maildb.SelectDataBaseTable();
            if (selMailList != null && selMailList.Count > 0)
            {
                int Total = 0;
                // Only the first entry whose origin contains "yahoo" and the first containing
                // "google" are used, ignoring case. Any further matching entries are not read.
                MailModel mailyahoo = selMailList.Find((m) => { return m.Origin.ToLower().Contains("yahoo"); });
                MailModel mailgem = selMailList.Find((m) => { return m.Origin.ToLower().Contains("google"); });

                ConfigureTool config = ConfigureTool.CreateInstence();

                if (mailyahoo != null)
                {
                    // The provider's message database is found from the entry's Path. The provider
                    // is skipped when no path comes back or the file doesn't exist.
                    string ychildpath = config.GetWebMailChildDBPath(mailyahoo.Path);
                    if (!string.IsNullOrEmpty(ychildpath) && SysFile.Exists(ychildpath))
                    {
                        yahoodb = new YahooMailDB(manifestData, ychildpath, this._iphone);
                        // Counts for both providers are summed before any reading, so _totalCount
                        // is the denominator while all messages stream through the progress
                        // handlers.
                        Total += yahoodb.SelectMailDataCount();
                    }
                }
                if (mailgem != null)
                {
                    string gchildpath = config.GetWebMailChildDBPath(mailgem.Path);
                    if (!string.IsNullOrEmpty(gchildpath) && SysFile.Exists(gchildpath))
                    {
                        gmaildb = new GMailDB(manifestData, gchildpath, this._iphone);
                        Total += gmaildb.SelectGMailDataCount();
                    }
                }
                this._totalCount = Total;
                if (mailyahoo != null && yahoodb != null)
                {
                    // The handler is attached just around the read so each row advances _currCount
                    // and progress. It is detached near the end of this method.
                    yahoodb.NoticeMailDataEvent += new YahooMailDB.NoticeMailDataHandler(yahoodb_NoticeMailDataEvent);
                    mailyahoo.MailMsgList = yahoodb.ReadMailHistory();
                    // When the reader returns null, count and size fall back to 0 and MailMsgList
                    // is left null.
                    mailyahoo.EmailCount = mailyahoo.MailMsgList != null ? mailyahoo.MailMsgList.Count : 0;
                    mailyahoo.EmailSize = mailyahoo.MailMsgList != null ? mailyahoo.MailMsgList.Sum((m) => { return m.MailSize; }) : 0;
                    // The provider is tagged here because a MailModel from the index defaults to
                    // Google.
                    mailyahoo.EmailDBType = EmailDB.Yahoo;
                    rslt.Add(mailyahoo);
                }

                if (mailgem != null && gmaildb != null)
                {
                    gmaildb.NoticeMailDataEvent += new GMailDB.NoticeMailDataHandler(gmaildb_NoticeMailDataEvent);
                    mailgem.MailMsgList = gmaildb.ReadGmailHistory();
                    mailgem.EmailCount = mailgem.MailMsgList != null ? mailgem.MailMsgList.Count : 0;
                    mailgem.EmailSize = mailgem.MailMsgList != null ? mailgem.MailMsgList.Sum((m) => { return m.MailSize; }) : 0;
                    mailgem.EmailDBType = EmailDB.Google;
                    rslt.Add(mailgem);
                }

                if (yahoodb != null)
                {
                    yahoodb.NoticeMailDataEvent -= yahoodb_NoticeMailDataEvent;
                }
                if (gmaildb != null)
                {
                    gmaildb.NoticeMailDataEvent -= gmaildb_NoticeMailDataEvent;
                }
            }
            return rslt;
        }

        #region DataReading Helper Method
        /// <summary>
        /// Each reader raises this once per message with mailCount 1. The count is added to
        /// _currCount, and the rate is derived from _currCount over _totalCount times 100. Then the
        /// tip, the progress and the message size are forwarded in that order.
        /// </summary>
        void yahoodb_NoticeMailDataEvent(int mailCount, string messageTips, long size)
        {
            _currCount += mailCount;
            double rate = _currCount / _totalCount * 100;
            NoticeCallMessageEvent(messageTips);
            NoticeProgressValue(rate);
            NoticeEmailCount(mailCount, size);
        }
        /// <summary>
        /// Same steps as the Yahoo handler, for events raised by the Gmail reader.
        /// </summary>
        void gmaildb_NoticeMailDataEvent(int mailCount, string messageTips, long size)
        {
            _currCount += mailCount;
            double rate = _currCount / _totalCount * 100;
            NoticeCallMessageEvent(messageTips);
            NoticeProgressValue(rate);
            NoticeEmailCount(mailCount, size);
        }

        private void NoticeProgressValue(double val)
        {
            NoticeProgressEvent(val);
        }

        /// <summary>
        /// The base event takes size before count, the reverse of this method's parameter order.
        /// </summary>
        private void NoticeEmailCount(int Count, long size)
        {
            NoticeDeepCleanSizeAndCountEvent(size, Count);
        }
        #endregion

        #region Delete Gmail
        /// <summary>
        /// First counts the checked messages across all models to reset _currCount and set
        /// _totalCount. It then cleans each model that has messages. Nothing is deleted when no
        /// message is checked, and the lists are left unchanged by this method.
        /// </summary>
        public bool DeleteMailDataList(List<MailModel> DelMailList)
        {
            bool rslt = false;
            if (DelMailList != null && DelMailList.Count > 0)
            {
                int mailCount = 0;
                foreach (MailModel item in DelMailList)
                {
                    if (item.MailMsgList != null && item.MailMsgList.Count > 0)
                    {
                        // IsChecked.Value throws InvalidOperationException for a null value;
                        // messages start as true.
                        List<MailMessage> selMailMsgList = item.MailMsgList.FindAll((m) => { return m.IsChecked.Value; });
                        mailCount += selMailMsgList.Count;
                    }
                }
                this._currCount = 0;
                this._totalCount = mailCount;

                if (this._totalCount > 0)
                {
                    foreach (MailModel item in DelMailList)
                    {
                        if (item.MailMsgList != null && item.MailMsgList.Count > 0)
                        {
                            CleanMailMsgData(item.MailMsgList, item.EmailDBType);
                        }
                    }
                }

            }
            return rslt;
        }

        //删除文件集合
        private void CleanMailMsgData(List<MailMessage> MailMsgList, EmailDB emailDB)
        {
            // Deletes the checked messages of one model. Yahoo ones go through yahoodb and Google
            // ones through gmaildb, and each group runs on one connection opened before its loop
            // and closed after it. A group is skipped when its connection can't be opened. The
            // matching reader field must be non-null whenever that group has selected messages.
            List<MailMessage> selMsgList = MailMsgList.FindAll((m) => { return m.IsChecked.Value; });

            if (selMsgList != null && selMsgList.Count > 0)
            {
                List<MailMessage> selMsgGoogleList = selMsgList.FindAll((f) => { return f.EmailDBType == EmailDB.Google; });
                List<MailMessage> selMsgYahooList = selMsgList.FindAll((f) => { return f.EmailDBType == EmailDB.Yahoo; });
                if (selMsgYahooList != null && selMsgYahooList.Count > 0 && yahoodb.OpenConnection())
                {
                    foreach (MailMessage item in selMsgYahooList)
                    {
                        // While IsSkip is set, each remaining message is reported with the Skip
                        // reason instead of being deleted, and progress does not advance for it.
                        if (IsSkip)
                        {
                            CleanFailInfo failMail = new CleanFailInfo();
                            failMail.FileName = item.Subject;
                            failMail.FileSize = item.MailSize;
                            failMail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");    //"跳过";
                            CleanFailedEvent(failMail);
                        }
                        else
                        {
                            try
                            {
                                CleanMessageTips(item.Subject);
                                // A false result is reported with the NotExist reason, but the
                                // message still counts toward progress and the size total.
                                if (!yahoodb.DeleteMainData(item))
                                {
                                    CleanFailInfo failMail = new CleanFailInfo();
                                    failMail.FileName = item.Subject;
                                    failMail.FileSize = item.MailSize;
                                    failMail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");    //"文档不存在";
                                    CleanFailedEvent(failMail);
                                }
                                this._currCount++;
                                double rate = this._currCount / this._totalCount * 100;
                                NoticeProgressValue(rate);
                                NoticeEmailCount(1, item.MailSize);
                            }
                            catch (Exception ex)
                            {
                                // An exception here is reported with the Unknow reason and logged,
                                // and progress is not advanced for that message.
                                CleanFailInfo failMail = new CleanFailInfo();
                                failMail.FileName = item.Subject;
                                failMail.FileSize = item.MailSize;
                                failMail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");    //"无法清理";
                                CleanFailedEvent(failMail);
                                ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                            }

                        }
                    }

                    yahoodb.CloseConnection();
                }
                if (selMsgGoogleList != null && selMsgGoogleList.Count > 0 && gmaildb.OpenConnection())
                {
                    foreach (MailMessage item in selMsgGoogleList)
                    {
                        if (IsSkip)
                        {
                            CleanFailInfo failMail = new CleanFailInfo();
                            failMail.FileName = item.Subject;
                            failMail.FileSize = item.MailSize;
                            failMail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");    //"跳过";
                            CleanFailedEvent(failMail);
                        }
                        else
                        {
                            try
                            {
                                CleanMessageTips(item.Subject);
                                // DeleteGmailData catches its own SQL errors and returns false, so
                                // those appear here as the NotExist reason rather than reaching
                                // the catch below.
                                if (!gmaildb.DeleteGmailData(item))
                                {
                                    CleanFailInfo failMail = new CleanFailInfo();
                                    failMail.FileName = item.Subject;
                                    failMail.FileSize = item.MailSize;
                                    failMail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");    //"文档不存在";
                                    CleanFailedEvent(failMail);
                                }
                                this._currCount++;
                                double rate = this._currCount / this._totalCount * 100;
                                NoticeProgressValue(rate);
                                NoticeEmailCount(1, item.MailSize);
                            }
                            catch (Exception ex)
                            {
                                CleanFailInfo failMail = new CleanFailInfo();
                                failMail.FileName = item.Subject;
                                failMail.FileSize = item.MailSize;
                                failMail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");    //"无法清理";
                                CleanFailedEvent(failMail);
                                ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                            }
                        }
                    }
                    gmaildb.CloseConnection();
                }
            }
            // Progress is set to 100 once per cleaned model, even when that model had no checked
            // messages.
            NoticeProgressValue(100);
        }

        /// <summary>
        /// Shortens the tip to 170 characters plus "...", as GMailDB does while scanning. A null or
        /// short message is passed on unchanged.
        /// </summary>
        private void CleanMessageTips(string message)
        {
            string subject = "";
            if (!string.IsNullOrEmpty(message) && message.Length > 170)
            {
                subject = message.Substring(0, 170) + "...";
            }
            else
            {
                subject = message;
            }
            NoticeCallMessageEvent(subject);
        }

        #endregion
    }
}

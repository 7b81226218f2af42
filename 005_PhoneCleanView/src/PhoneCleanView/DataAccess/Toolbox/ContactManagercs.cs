/*
 * Reads, adds, edits, deletes, finds duplicates in and merges the contacts of a connected phone,
 * using two sources. A device sync session fills AllPersionDic: plist messages go out and come
 * back through SendMessageGetReply, and every sync operation wraps its own change messages in the
 * same opening and closing handshakes, so OpenMobileSync must run first. A copy of the address
 * book SQLite files, fetched by the file relay service and opened by
 * GetContactSqlitePathFileRelay, fills AllPersionDicFromSqlite. QueryImilarContact groups contacts
 * by equal name, phone or email, and QueryRedundancyItemInContact lists repeated sub-items within
 * a contact. mergerContact uses both results to clear the repeats, fold similar contacts into a
 * main one, and delete the similar contacts.
 */
using IPhoneConnector;
using PhoneCleanView.DataAccess.Parsers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Data.SQLite;
using ToolsHelper;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
namespace PhoneCleanView.DataAccess.Toolbox
{
    /// <summary>
    /// 通讯录管理类
    /// </summary>
    public class ContactManagercs
    {
        /// <summary>
        /// 实体名
        /// </summary>
        public const string RECORD_ENTITY_NAME = "com.apple.syncservices.RecordEntityName";
        /// <summary>
        /// Keys inside a contact's main record. QueryContact writes the ABPerson columns under
        /// these names, GetModifyDicContent copies them between contacts, and QueryImilarContact
        /// reads the first, middle and last name keys to group contacts.
        /// </summary>
        public const string RECORD_DISPLAY_AS_COMPANY = "display as company";
        public const string RECORD_FIRST_NAME = "first name";
        public const string RECORD_FIRST_NAME_YOMI = "first name yomi";
        public const string RECORD_MIDDLE_NAME = "middle name";
        public const string RECORD_LAST_NAME = "last name";
        public const string RECORD_LAST_NAME_YOMI = "last name yomi";
        public const string RECORD_NICK_NAME = "nickname";
        public const string RECORD_BIRTHDAY = "birthday";
        public const string RECORD_COMPANY_NAME = "company name";
        public const string RECORD_DEPARTMENT = "department";
        public const string RECORD_JOB_NAME = "job title";
        public const string RECORD_SUFFIX = "suffix";//后缀
        public const string RECORD_TITLE = "title";//头衔：“Mr”，“Miss”，“Ms”之类的
        public const string RECORD_NOTES = "notes";
        public const string RECORD_IMAGE = "image";
        /// <summary>
        /// Entity names. Each sub-record names its entity under RECORD_ENTITY_NAME, and both
        /// contact dictionaries use these strings as the keys that hold one domain of a contact, so
        /// a contact's phone items sit under an entry such as
        /// AllPersionDic["12"][DOMAIN_PHONE_NUMBER].
        /// </summary>
        public const string DOMAIN_CONTACT = "com.apple.contacts.Contact";
        public const string DOMAIN_DATE = "com.apple.contacts.Date";
        public const string DOMAIN_URL = "com.apple.contacts.URL";
        public const string DOMAIN_STREET_ADDRESS = "com.apple.contacts.Street Address";
        public const string DOMAIN_PHONE_NUMBER = "com.apple.contacts.Phone Number";
        public const string DOMAIN_EMAIL_ADDRESS = "com.apple.contacts.Email Address";
        public const string DOMAIN_RELATED_NAME = "com.apple.contacts.Related Name";
        public const string DOMAIN_IM = "com.apple.contacts.IM";
        /// <summary>
        /// Field names inside one sub-record. contact holds the list of owning contact ids, type
        /// holds the label text and value holds the data. The address and IM keys are the parts
        /// that ABMultiValueEntry rows give, after QueryPersionFromSqliteByContactID renames them.
        /// </summary>
        public const string ITEM_CONTACT_KEY = "contact";
        public const string ITEM_LABEL_KEY = "label";
        public const string ITEM_TYPE_KEY = "type";
        public const string ITEM_VALUE_KEY = "value";
        public const string ITEM_CITY_KEY = "city";
        public const string ITEM_COUNTRY_KEY = "country";
        public const string ITEM_COUNTRY_CODE_KEY = "country code";
        public const string ITEM_POSTAL_CODE_KEY = "postal code";
        public const string ITEM_STATE_KEY = "state";
        public const string ITEM_STREET_KEY = "street";
        public const string ITEM_SERVICE_KEY = "service";
        public const string ITEM_USER_KEY = "user";

        /// <summary>
        /// Device handle passed to the constructor. It creates the sync and file relay services and
        /// supplies the value that CheckContactValid reads.
        /// </summary>
        private IPhone iPhone;
        /// <summary>
        /// Sync service that SendMessageGetReply talks through. CloseMobileSync stops it but keeps
        /// the reference, so a non-null value does not mean the service is running; IsValid records
        /// that.
        /// </summary>
        private MobileSyncService mobieSync;
        /// <summary>
        /// Running counter that numbers the items of a change message as "0", "1", "2" and so on.
        /// Callers set it to 0 before each domain is sent, and PostAddExtraToContact and
        /// PostModifyMessageToDevice raise it once for each item they include.
        /// </summary>
        private int increNum = 0;
        /// <summary>
        /// Connection to the copied AddressBook database, used by every SQLite query in this class.
        /// GetContactSqlitePathFileRelay opens it, and it stays open until CloseSqliteConnection or
        /// the next copy.
        /// </summary>
        private SQLiteConnection _addressBookConnection = null;//通讯录连接对象
        /// <summary>
        /// Connection to the copied image database. A contact's record still loads without it; only
        /// the image is skipped.
        /// </summary>
        private SQLiteConnection _addressBookImagesConnection = null;//通讯录图片连接对象
        /// <summary>
        /// Backing value of IsValid.
        /// </summary>
        private bool _isValid = false;

        #region AddFlow
        /// <summary>
        /// 通讯录路径
        /// </summary>
        private string addressBookFilePath = "";
        /// <summary>
        /// 通讯录图片路径
        /// </summary>
        private string addressBookImagesFilePath = "";

        #endregion
        /// <summary>
        /// True between an OpenMobileSync that got a service and the next CloseMobileSync.
        /// mergerContact and ClearContact test it to decide whether to stop a service before they
        /// start a fresh one.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="iphone">句柄</param>
        public ContactManagercs(IPhone iphone)
        {
            // No service is started here. OpenMobileSync must run before any sync operation, and
            // GetContactSqlitePathFileRelay must run before any SQLite query.
            this.iPhone = iphone;
        }
        /// <summary>
        /// 通讯录字典
        /// KEY=contactID
        /// VALUE={KEY={com.apple.contacts.Phone Umber/value.Value>}}
        /// </summary>
        private Dictionary<string, object> _allPersionDic = new Dictionary<string, object>();
        /// <summary>
        /// 通讯录字典
        /// KEY=contactID
        /// VALUE={KEY={com.apple.contacts.Phone Umber/value/Value>}}
        /// </summary>
        public Dictionary<string, object> AllPersionDic
        {
            // Filled by QueryAllContact. Each key is a record id from the device. Its value maps a
            // domain name either to the contact's main record (under DOMAIN_CONTACT) or, for every
            // other domain, to a dictionary from sub-record key to sub-record. mergerContact,
            // ClearContact and GetModifyDicContent change these inner dictionaries in place.
            get { return _allPersionDic; }
            set { _allPersionDic = value; }
        }
        /// <summary>
        /// 通讯录字典
        /// KEY=contactID
        /// VALUE={KEY={com.apple.contacts.Phone Umber/value.Value>}}
        /// </summary>
        private Dictionary<string, object> _allPersionDicFromSqlite = new Dictionary<string, object>();
        /// <summary>
        /// 通讯录字典
        /// KEY=contactID
        /// VALUE={KEY={com.apple.contacts.Phone Umber/value/Value>}}
        /// </summary>
        public Dictionary<string, object> AllPersionDicFromSqlite
        {
            // Filled from SQLite by QueryAllPersionFromSqlite and
            // QueryAllPersionBaseInfoFromSqlite. Keys are ABPerson ROWIDs as text. Values have the
            // same domain layout as AllPersionDic, with sub-record keys built as
            // property/contactID/identifier, such as "3/12/0".
            get { return _allPersionDicFromSqlite; }
            set { _allPersionDicFromSqlite = value; }
        }

        /// <summary>
        /// 相似资料
        /// </summary>
        private Dictionary<string, object> _similarDic = new Dictionary<string, object>();

        /// <summary>
        /// 相似资料
        /// </summary>
        public Dictionary<string, object> SimilarDic
        {
            // Filled by QueryImilarContact. The key is the contact a group was found from, and the
            // value maps each matching contact's key to the fields that matched. mergerContact
            // takes one such value as its similar-contact argument.
            get { return _similarDic; }
            set { _similarDic = value; }
        }

        /// <summary>
        /// 冗余资料头表
        /// </summary>
        private Dictionary<string, object> _redundancyDic = new Dictionary<string, object>();

        /// <summary>
        /// 冗余资料
        /// </summary>
        public Dictionary<string, object> RedundancyDic
        {
            // Filled by QueryRedundancyItemInContact. It maps contact key to domain, then to
            // sub-record key, then to the list of other sub-record keys in that domain with equal
            // content. ClearContact removes entries from it as it clears them.
            get { return _redundancyDic; }
            set { _redundancyDic = value; }
        }
        /// <summary>
        /// 启动iPhone上的通信同步服务
        /// </summary>
        public void OpenMobileSync()
        {
            // IsValid becomes true only when a device handle exists and returns a sync service. An
            // earlier service is not stopped here, so callers that may still have one running
            // close it first, as mergerContact and ClearContact do.
            if (iPhone != null)
            {
                mobieSync = iPhone.CreateMobileSync();
                if (mobieSync != null)
                {
                    IsValid = true;
                }
                else
                {
                    IsValid = false;
                }
            }
            else
            {
                IsValid = false;
            }
        }

        /// <summary>
        /// 关闭iPhone上的通信同步服务
        /// </summary>
        public void CloseMobileSync()
        {
            // Nothing happens when no service was ever created. After stopping, mobieSync keeps
            // its reference and only IsValid changes.
            if (mobieSync != null)
            {
                mobieSync.StopMobileSyncService();
                IsValid = false;
            }
        }
        /// <summary>
        /// 检查通讯录是否受保护
        /// </summary>
        /// <returns></returns>
        public bool CheckContactValid()
        {
            // The result starts as true. It turns false only when the data_sync value lists iCloud
            // under the Contacts account names or sources. A value that does not read as a
            // dictionary, or has no Contacts entry, leaves it true.
            bool valid = true;
            string plist = "";
            // Without a service, one is opened just for this read and closed again, so IsValid is
            // false afterwards while mobieSync stays set.
            if (mobieSync == null)
            {
                OpenMobileSync();
                plist = iPhone.CopyValueForStr(null, "com.apple.mobile.data_sync");
                CloseMobileSync();
            }
            else
            {
                plist = iPhone.CopyValueForStr(null, "com.apple.mobile.data_sync");
            }
            // The value comes back as plist text. It is encoded as UTF-8 bytes for the parser, and
            // a dictionary at the top level is expected.
            object obj = PListReadWrite.readPlist(Encoding.UTF8.GetBytes(plist));
            Dictionary<string, object> dic = null;
            if (obj != null)
            {
                dic = obj as Dictionary<string, object>;
            }
            if (dic != null && dic.Keys.Count() > 0 && dic.ContainsKey("Contacts"))
            {
                Dictionary<string, object> contactDic = (Dictionary<string, object>)dic["Contacts"];
                if (contactDic != null)
                {
                    List<object> accountList = null;
                    if (contactDic.ContainsKey("AccountNames"))
                    {
                        accountList = ((List<object>)contactDic["AccountNames"]);
                    }
                    if (accountList != null)
                    {
                        // The match is exact on the whole string "iCloud" as one element of the
                        // list.
                        if (accountList.Contains("iCloud"))
                        {
                            valid = false;
                        }
                    }
                    // Sources is read only when AccountNames has not already made the result
                    // false.
                    if (valid)
                    {
                        List<object> accountList2 = ((List<object>)contactDic["Sources"]);
                        if (accountList2 != null)
                        {
                            if (accountList2.Contains("iCloud"))
                            {
                                valid = false;
                            }
                        }
                    }
                }
            }
            return valid;
        }
        /// <summary>
        /// 查询通讯录联系人信息
        /// </summary>
        public void QueryAllContact()
        {

            // The contact list is rebuilt on each call, so entries from an earlier query do not
            // survive.
            if (AllPersionDic.Keys.Count > 0)
            {
                AllPersionDic.Clear();
            }

            #region 握手 .
            // Opening handshake. It sends a version exchange, then a sync request for the contacts
            // class that carries the local time as text, then a request for all records. Each of
            // these sends waits for a reply, but the replies are not inspected. The write
            // operations send "Contacts-Device-Anchor" where this one sends "---", and they ask
            // for changes instead of all records.
            List<object> replyMessage = null;
            string sendMessage = "";
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageVersionExchange", "DLVersionsOk", 100 });
            replyMessage = SendMessageGetReply(sendMessage, true);

            List<object> PingParameters = new List<object>() { "SDMessageSyncDataClassWithDevice", "com.apple.Contacts", "---", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 106, "___EmptyParameterString___" };
            sendMessage = PListReadWrite.writeXml(PingParameters);
            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageGetAllRecordsFromDevice", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            #endregion

            // The reply to the first acknowledgement carries the batch of main contact records.
            // The same message is resent in the loop below to pull each further batch.
            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageAcknowledgeChangesFromDevice", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            #region GetAllData
            Dictionary<string, object> posts = GetDictionaryFromReply(replyMessage);
            #region 把所有记录ID加入AllPersionDic
            //Key = contackID,value ={KEY=domain,Value=PostsValue}
            if (posts != null && posts != null && posts.Keys.Count() > 0)
            {
                // Each main record gets a new per-contact dictionary, keyed by its record id, with
                // the record itself stored under DOMAIN_CONTACT.
                foreach (KeyValuePair<string, object> item in posts)
                {
                    Dictionary<string, object> allData = new Dictionary<string, object>();
                    allData[DOMAIN_CONTACT] = posts[item.Key];
                    AllPersionDic[item.Key] = allData;
                }
            }
            #endregion
            // When the first batch held no contacts, the loop is skipped and the session goes
            // straight to the closing messages.
            if (AllPersionDic != null && AllPersionDic.Count > 0)
            {
                do
                {
                    // sendMessage still holds the AcknowledgeChanges text built above, so each
                    // pass repeats that acknowledgement.
                    replyMessage = SendMessageGetReply(sendMessage, true);
                    if (replyMessage == null)
                    {
                        break;
                    }
                    if (replyMessage != null)
                    {
                        // The device sends this reply once it has no more records to give. It
                        // ends this loop, as does a missing reply.
                        if (replyMessage[0].ToString().Trim() == "SDMessageDeviceReadyToReceiveChanges")
                        {
                            break;
                        }
                        // The sub-records of one batch are in the reply's dictionary, keyed by
                        // sub-record key.
                        Dictionary<string, object> replyPosts = GetDictionaryFromReply(replyMessage);
                        #region 获取所有domain的信息
                        if (replyPosts != null && replyPosts.Keys.Count() > 0)
                        {
                            // Each sub-record names its domain and the contacts it belongs to, and
                            // it is filed under every listed contact. An entry k1 whose contact
                            // list is ["5", "9"] ends up in both AllPersionDic["5"][domain]["k1"]
                            // and AllPersionDic["9"][domain]["k1"].
                            foreach (KeyValuePair<string, object> item in replyPosts)
                            {
                                Dictionary<string, object> postInfo = (Dictionary<string, object>)replyPosts[item.Key];
                                string domain = null;
                                if (postInfo.ContainsKey(RECORD_ENTITY_NAME))
                                {
                                    // The entity name selects which domain dictionary of the
                                    // contact receives the sub-record.
                                    domain = (string)postInfo[RECORD_ENTITY_NAME];
                                }
                                List<object> ids = null;
                                if (postInfo.ContainsKey(ITEM_CONTACT_KEY))
                                {
                                    ids = (List<object>)postInfo[ITEM_CONTACT_KEY];
                                }
                                //ids 是一个列表存储的是该记录所属的所有联系人的信息
                                foreach (object id in ids)
                                {
                                    // The owning contact must already be present from the first
                                    // batch. The first sub-record of a domain for that contact
                                    // creates the domain's dictionary, and later ones add to it.
                                    Dictionary<string, object> domainDic = (Dictionary<string, object>)AllPersionDic[id.ToString()];
                                    if (domainDic.ContainsKey(domain))
                                    {
                                        posts = (Dictionary<string, object>)domainDic[domain];
                                    }
                                    else 
                                    {
                                        posts = new Dictionary<string, object>();
                                        domainDic[domain] = posts;
                                    }
                                    posts[item.Key] = replyPosts[item.Key];
                                }
                            }
                        }
                        #endregion
                    }
                    // A 100 ms pause separates each request round.
                    Thread.Sleep(100);

                } while (true);

            }

            // Closing handshake shared by all sync operations: finish the session, report that the
            // device session finished, then disconnect. Only the disconnect is sent without
            // waiting for a reply.
            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageFinishSessionOnDevice", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageDeviceFinishedSession", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageDisconnect", "So long and thanks for all the fish" });
            replyMessage = SendMessageGetReply(sendMessage, false);
            #endregion
        }

        /// <summary>
        /// 添加联系人
        /// </summary>
        /// <param name="addContent">联系人信息</param>
        /// <returns>新联系人信息</returns>
        public Dictionary<string, object> InsertContact(Dictionary<string, object> addContent)
        {
            // Stays null when the add gets no reply or the reply holds no dictionary. Otherwise it
            // holds the reply's dictionary, which pairs each key of addContent with the id the
            // device gave the new contact.
            Dictionary<string, object> newOptDic = null;//新建的联系人信息字典
            List<object> replyMessage = null;//回复信息
            string sendMessage = "";

            // Opening handshake for write sessions: a version exchange, a sync request with the
            // local time, a request for changes, acknowledgements until the device reports none
            // left, then a ping. ModifyContact and DelContract open the same way.
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageVersionExchange", "DLVersionsOk", 100 });

            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageSyncDataClassWithDevice", "com.apple.Contacts", "Contacts-Device-Anchor", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 106, "___EmptyParameterString___" });

            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageGetChangesFromDevice", "com.apple.Contacts" });

            replyMessage = SendMessageGetReply(sendMessage, true);


            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageAcknowledgeChangesFromDevice", "com.apple.Contacts" });
            bool isbreak = false;
            // The acknowledgement is sent again until a reply holds a boolean false, which means
            // the device has no more pending changes. A missing reply ends the loop; a device that
            // replies but never sends false keeps it running.
            while (!isbreak)
            {
                replyMessage = SendMessageGetReply(sendMessage, true);
                if (replyMessage == null)
                {
                    break;
                }
                if (replyMessage != null)
                {
                    foreach (object item in replyMessage)
                    {
                        if (typeof(bool).IsAssignableFrom(item.GetType()))
                        {
                            if ((bool)item == false)
                            {
                                isbreak = true;
                            }
                        }
                    }
                }
            }

            // The ping's reply is read and dropped. It is the last message before the change
            // messages.
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessagePing", "Preparing to get changes for device" });

            replyMessage = SendMessageGetReply(sendMessage, true);

            //添加联系人
            replyMessage = PostAddContact(addContent);
            // All main records of addContent go out first in one message. The sub-records need the
            // ids that come back in that reply, so they are sent only afterwards.
            if (replyMessage != null)
            {
                //添加联系人返回，包括主表和从表的PID
                newOptDic = GetDictionaryFromReply(replyMessage);
                Dictionary<string, object> type = null;
                if (newOptDic != null && newOptDic.Keys.Count() > 0)
                {
                    //遍历联系人信息，添加ID
                    foreach (KeyValuePair<string, object> item in newOptDic)
                    {
                        // The reply's value for a key is the new contact's id on the device. The
                        // same key must exist in addContent, because the contact's domains are
                        // read from there.
                        string pid = newOptDic[item.Key].ToString();
                        type = (Dictionary<string, object>)addContent[item.Key];
                        //添加子表
                        if (type != null && type.Keys.Count() > 0)
                        {
                            foreach (KeyValuePair<string, object> domain in type)
                            {
                                // The main record already went out with PostAddContact, so only
                                // the other domains are sent here, each as its own pair of
                                // messages. For example, addContent {"c1": {Contact, Phone with
                                // two items, URL with one}} and reply {"c1": "123"} give one phone
                                // call and one URL call, both tied to id 123, each numbering its
                                // items from "0".
                                if (domain.Key != DOMAIN_CONTACT)
                                {
                                    // Resets the item numbering so each domain's message starts
                                    // its items at "0".
                                    increNum = 0;
                                    PostAddExtraToContact(domain.Key, new Dictionary<string, object>() { { item.Key, type } }, pid);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty reply dictionary is reported as null, the same as no reply.
                    newOptDic = null;
                }
            }

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageFinishSessionOnDevice", "com.apple.Contacts" });

            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageDeviceFinishedSession", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageDisconnect", "So long and thanks for all the fish" });
            replyMessage = SendMessageGetReply(sendMessage, false);

            // The closing handshake runs whatever the add did, so a failed add still ends the
            // session.
            return newOptDic;
        }
        /// <summary>
        /// 修改联系人
        /// </summary>
        /// <param name="modifyContent">联系人信息</param>
        /// <param name="orgPersionDic">原联系人信息</param>
        /// <returns></returns>
        public bool ModifyContact(Dictionary<string, object> modifyContent, Dictionary<string, object> orgPersionDic)
        {
            #region 握手
            // Same opening handshake as InsertContact, ending with the ping before any change is
            // sent.
            List<object> replyMessage = null;
            string sendMessage = "";
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageVersionExchange", "DLVersionsOk", 100 });
            replyMessage = SendMessageGetReply(sendMessage, true);

            List<object> PingParameters = new List<object>() { "SDMessageSyncDataClassWithDevice", "com.apple.Contacts", "Contacts-Device-Anchor", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 106, "___EmptyParameterString___" };
            sendMessage = PListReadWrite.writeXml(PingParameters);
            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageGetChangesFromDevice", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageAcknowledgeChangesFromDevice", "com.apple.Contacts" });
            bool isbreak = false;
            // Same acknowledgement loop as in InsertContact: it stops on a reply holding boolean
            // false or on no reply.
            while (!isbreak)
            {
                replyMessage = SendMessageGetReply(sendMessage, true);
                if (replyMessage == null)
                {
                    break;
                }
                if (replyMessage != null)
                {
                    foreach (object item in replyMessage)
                    {
                        if (typeof(bool).IsAssignableFrom(item.GetType()))
                        {
                            if ((bool)item == false)
                            {
                                isbreak = true;
                            }
                        }
                    }
                }
            }

            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessagePing", "Preparing to get changes for device" });

            replyMessage = SendMessageGetReply(sendMessage, true);
            #endregion
            //修改联系人
            if (modifyContent != null)
            {
                // PostContact is given the whole modifyContent each time. It therefore runs once
                // for every entry that holds a main record, and each run sends the main records of
                // all entries.
                foreach (KeyValuePair<string, object> item in modifyContent)
                {
                    if ((item.Value as Dictionary<string, object>).ContainsKey(DOMAIN_CONTACT))
                    {
                        PostContact(modifyContent, orgPersionDic);
                    }
                }
            }
            //修改子表
            Dictionary<string, object> type = null;
            // Each non-main domain of each entry is then sent by PostModifyMessageToDevice, again
            // with the whole modifyContent and the single original dictionary. Main records are
            // skipped here because PostContact covered them.
            foreach (KeyValuePair<string, object> item in modifyContent)
            {
                type = (Dictionary<string, object>)modifyContent[item.Key];
                if (type != null && type.Keys.Count() > 0)
                {
                    foreach (KeyValuePair<string, object> domain in type)
                    {
                        if (domain.Key != DOMAIN_CONTACT)
                        {
                            // Numbering of the items restarts for every domain message.
                            increNum = 0;
                            PostModifyMessageToDevice(domain.Key, modifyContent, orgPersionDic);
                        }
                    }
                }
            }
            #region 挥手
            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageFinishSessionOnDevice", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageDeviceFinishedSession", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageDisconnect", "So long and thanks for all the fish" });
            replyMessage = SendMessageGetReply(sendMessage, false);
            #endregion
            // True is returned whenever no exception is thrown; the replies to the change messages
            // are not checked.
            return true;
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        /// <param name="delContent">删除的联系人ID（15位以后的部分）</param>
        /// <returns></returns>
        public bool DelContract(List<object> delContent)
        {
            #region HandShake
            // Same opening handshake as the other write sessions.
            List<object> replyMessage = null;
            string sendMessage = "";

            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageVersionExchange", "DLVersionsOk", 100 });
            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageSyncDataClassWithDevice", "com.apple.Contacts", "Contacts-Device-Anchor", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 106, "___EmptyParameterString___" });

            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageGetChangesFromDevice", "com.apple.Contacts" });

            replyMessage = SendMessageGetReply(sendMessage, true);


            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageAcknowledgeChangesFromDevice", "com.apple.Contacts" });
            bool isbreak = false;
            // Same acknowledgement loop as in InsertContact.
            while (!isbreak)
            {
                replyMessage = SendMessageGetReply(sendMessage, true);
                if (replyMessage == null)
                {
                    break;
                }
                if (replyMessage != null)
                {
                    foreach (object item in replyMessage)
                    {
                        if (typeof(bool).IsAssignableFrom(item.GetType()))
                        {
                            if ((bool)item == false)
                            {
                                isbreak = true;
                            }
                        }
                    }
                }
            }

            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessagePing", "Preparing to get changes for device" });

            replyMessage = SendMessageGetReply(sendMessage, true);
            #endregion
            //删除联系人
            if (delContent != null && delContent.Count() > 0)
            {
                PostDelData(delContent);
            }
            #region ShakeHand
            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageFinishSessionOnDevice", "com.apple.Contacts" });

            replyMessage = SendMessageGetReply(sendMessage, true);

            sendMessage = PListReadWrite.writeXml(new List<object>() { "SDMessageDeviceFinishedSession", "com.apple.Contacts" });
            replyMessage = SendMessageGetReply(sendMessage, true);
            sendMessage = PListReadWrite.writeXml(new List<object>() { "DLMessageDisconnect", "So long and thanks for all the fish" });
            replyMessage = SendMessageGetReply(sendMessage, false); 
            #endregion
            // As with ModifyContact, true means only that nothing threw.
            return true;
        }
        /// <summary>
        /// 关闭sqlite连接
        /// </summary>
        public void CloseSqliteConnection()
        {

            // Each connection is closed, disposed and set to null, so a second call finds nothing
            // to do.
            if (_addressBookConnection != null)
            {
                _addressBookConnection.Close();
                _addressBookConnection.Dispose();
                _addressBookConnection = null;
            }

            if (_addressBookImagesConnection != null)
            {
                _addressBookImagesConnection.Close();
                _addressBookImagesConnection.Dispose();
                _addressBookImagesConnection = null;
            }
        }

        /// <summary>
        /// 获取通讯录数据库文件路径
        /// </summary>
        public void GetContactSqlitePathFileRelay()
        {
            // Open connections are released first, because the folder holding their files is
            // deleted next.
            if (_addressBookConnection != null && _addressBookConnection.State == ConnectionState.Open)
            {
                _addressBookConnection.Close();
                _addressBookConnection.Dispose();
                _addressBookConnection = null;
            }
            if (_addressBookImagesConnection != null && _addressBookImagesConnection.State == ConnectionState.Open)
            {
                _addressBookImagesConnection.Close();
                _addressBookImagesConnection.Dispose();
                _addressBookImagesConnection = null;
            }
            // The FileRelay folder under the app data path is deleted and recreated, so nothing
            // from an earlier copy remains.
            string cacheFile = Path.Combine(ToolsHelper.Tool.CommonTools.GetAPPDATAPath(), "FileRelay");
            if (Directory.Exists(cacheFile))
            {
                Directory.Delete(cacheFile, true);
            }
            Directory.CreateDirectory(cacheFile);
            string cacheFilePath = Path.Combine(cacheFile, "UserDataBase.cpio.gz");
            // Both paths start as null. Each gets a value only when the archive was fetched and
            // unpacked and that file was found.
            addressBookFilePath = null;
            addressBookImagesFilePath = null;
            bool isSucess = false;
            // Up to three fetch attempts, one after another with no pause, stopping at the first
            // one that leaves the archive on disk.
            for (int i = 3; i > 0; i--)
            {
                isSucess = GetContactSqlite(cacheFilePath);
                if (isSucess)
                {
                    break;
                }
            }
            if (isSucess)
            {
                // The 7z helper unpacks the archive into the cache folder. The archive is then
                // deleted whether or not unpacking worked.
                isSucess = Com7zHelpers.getInstence().DeCompress(cacheFilePath, cacheFile, 2);
                if (File.Exists(cacheFilePath))
                {
                    File.Delete(cacheFilePath);
                }
                if (isSucess)
                {

                    // Each database is looked for under var/mobile/Library/AddressBook first and
                    // then under private/var/mobile/Library/AddressBook. The two files are
                    // searched independently, and a path is set to null when neither place holds
                    // its file.
                    addressBookFilePath = Path.Combine(cacheFile, "var/mobile/Library/AddressBook/AddressBook.sqlitedb");

                    addressBookImagesFilePath = Path.Combine(cacheFile, "var/mobile/Library/AddressBook/AddressBookImages.sqlitedb");
                    if (!File.Exists(addressBookFilePath))
                    {
                        addressBookFilePath = Path.Combine(cacheFile, "private/var/mobile/Library/AddressBook/AddressBook.sqlitedb");
                        if (!File.Exists(addressBookFilePath))
                        {
                            addressBookFilePath = null;
                        }
                    }
                    if (!File.Exists(addressBookImagesFilePath))
                    {
                        addressBookImagesFilePath = Path.Combine(cacheFile, "private/var/mobile/Library/AddressBook/AddressBookImages.sqlitedb");
                        if (!File.Exists(addressBookImagesFilePath))
                        {
                            addressBookImagesFilePath = null;
                        }
                    }
                }
            }

            // 3.8.3 Use WAL journal mode may reduce the SQLite lock exception.
            if (addressBookFilePath != null)
            {
                // A short-lived connection sets journal_mode to WAL, which SQLite records in the
                // database file itself, and then closes. The -shm and -wal side files left beside
                // the database are deleted before the lasting connection is opened below.
                _addressBookConnection = new SQLiteConnection("Data Source=" + addressBookFilePath + ";Version=3;");
                _addressBookConnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("pragma journal_mode = WAL", _addressBookConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                _addressBookConnection.Close();
                _addressBookConnection.Dispose();
                if (File.Exists(addressBookFilePath + "-shm"))
                {
                    File.Delete(addressBookFilePath + "-shm");
                }
                if (File.Exists(addressBookFilePath + "-wal"))
                {
                    File.Delete(addressBookFilePath + "-wal");
                }
            }
            if (addressBookImagesFilePath != null)
            {
                // The image database is prepared the same way when it was found.
                _addressBookImagesConnection = new SQLiteConnection("Data Source=" + addressBookImagesFilePath + ";Version=3;");
                _addressBookImagesConnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("pragma journal_mode = WAL", _addressBookImagesConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                _addressBookImagesConnection.Close();
                _addressBookImagesConnection.Dispose();
                if (File.Exists(addressBookImagesFilePath + "-shm"))
                {
                    File.Delete(addressBookImagesFilePath + "-shm");
                }
                if (File.Exists(addressBookImagesFilePath + "-wal"))
                {
                    File.Delete(addressBookImagesFilePath + "-wal");
                }
            }
            // 3.8.3 End


            if (addressBookFilePath != null)
            {
                // These are the connections the query methods use, and they stay open. A
                // connection is opened here only for a file that was found.
                _addressBookConnection = new SQLiteConnection("Data Source=" + addressBookFilePath + ";Version=3;");
                _addressBookConnection.Open();
            }
            if (addressBookImagesFilePath != null)
            {
                _addressBookImagesConnection = new SQLiteConnection("Data Source=" + addressBookImagesFilePath + ";Version=3;");
                _addressBookImagesConnection.Open();
            }
        }

        /// <summary>
        /// 通过sqlite文件获取通讯录联系人  不包含图片
        /// </summary>
        public void QueryAllPersionFromSqlite()
        {
            // The SQLite contact list is rebuilt on each call.
            if (AllPersionDicFromSqlite.Keys.Count > 0)
            {
                AllPersionDicFromSqlite.Clear();
            }
            // One full record is built per ABPerson row, keyed by the ROWID as text; a null ROWID
            // would be keyed "0". The label and entry-key tables are read again for every contact
            // inside QueryPersionFromSqliteByContactID, so the work grows with the number of
            // contacts times the number of labels.
            using (SQLiteCommand cmd = new SQLiteCommand("select ROWID from ABPerson;", _addressBookConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int rowid = (reader)["ROWID"] != DBNull.Value ? Convert.ToInt32((reader)["ROWID"]) : 0;
                        AllPersionDicFromSqlite[rowid.ToString()] = QueryPersionFromSqliteByContactID(rowid);
                    }
                }
            }
        }

        /// <summary>
        /// 根据contactID获取联系人信息 包含图片
        /// </summary>
        /// <param name="contactID">联系人ID</param>
        /// <returns></returns>
        public Dictionary<string, object> QueryPersionFromSqliteByContactID(int contactID)
        {
            // The result starts from the main record and image. One domain is then added for each
            // multi-value property found for the contact.
            Dictionary<string, object> allData = QueryContact(contactID);
            Dictionary<string, object> phoneTitleDic = new Dictionary<string, object>();
            // Label table, mapping rowid text to a cleaned label. The "_$!<" and ">!$_" markers
            // are removed, the text is lowercased, and a space is put before a trailing page or
            // fax. For example, "_$!<WorkFAX>!$_" becomes "workfax" and then "work fax".
            using (SQLiteCommand cmd = new SQLiteCommand("select rowid,value from ABMultiValueLabel;", _addressBookConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int rowid = (reader)["rowid"] == DBNull.Value ? 0 : Convert.ToInt32((reader)["rowid"]);
                        string value = (reader)["value"] == DBNull.Value ? "" : (reader)["value"].ToString();
                        if (!string.IsNullOrEmpty(value))
                        {
                            value = value.Replace("_$!<", "").Replace(">!$_", "").ToLower();
                            //部分数据库存储的数据没有间隔，这里做个空格间隔处理
                            if (value.EndsWith("page") || value.EndsWith("fax"))
                            {
                                if (value.EndsWith("page"))
                                {
                                    value = value.Insert(value.IndexOf("page"), " ");
                                }
                                else if (value.EndsWith("fax"))
                                {
                                    value = value.Insert(value.IndexOf("fax"), " ");
                                }
                            }
                            phoneTitleDic[rowid.ToString()] = value;
                        }
                    }
                }
            }
            Dictionary<string, object> valueDic = new Dictionary<string, object>();
            // Entry-key table, mapping rowid text to the field name used inside address and IM
            // items. Keys are lowercased and a space goes before a trailing code. Anything ending
            // in zip becomes postal code, and username becomes user. So "CountryCode" turns into
            // "country code", the ITEM_COUNTRY_CODE_KEY that the address comparisons read.
            using (SQLiteCommand cmd = new SQLiteCommand("select rowid,value from ABMultiValueEntryKey;", _addressBookConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int rowid = (reader)["rowid"] == DBNull.Value ? 0 : Convert.ToInt32((reader)["rowid"]);
                        string value = (reader)["value"] == DBNull.Value ? "" : (reader)["value"].ToString();
                        if (!string.IsNullOrEmpty(value))
                        {
                            value = value.ToLower();
                            //部分数据库存储的数据没有间隔，这里做个空格间隔处理
                            if (value.EndsWith("code"))
                            {
                                value = value.Insert(value.IndexOf("code"), " ");
                            }
                            if (value.EndsWith("zip"))
                            {
                                value = ITEM_POSTAL_CODE_KEY;
                            }
                            else if (value == "username")
                            {
                                value = ITEM_USER_KEY;
                            }
                            valueDic[rowid.ToString()] = value;
                        }
                    }
                }
            }
            // Sub-record keys are property/contactID/identifier, so property 3, contact 12 and
            // identifier 0 give "3/12/0". The leading numbers are the same property codes that
            // PostAddExtraToContact and PostModifyMessageToDevice use in their pid formats, except
            // that IM items read from property 44 keep 44 here.
            string pidFormat = "{0}/{1}/{2}";
            // Phone Number
            using (SQLiteCommand cmd = new SQLiteCommand("select property from ABMultiValue where record_id=@record_id;", _addressBookConnection))
            {
                cmd.Parameters.AddWithValue("@record_id", contactID);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The outer query returns one row per value, so a property with several
                        // values is read and replaced once per value. Each pass rebuilds the whole
                        // domain, or for IM sets its entries again.
                        int property = (reader)["property"] == DBNull.Value ? 0 : Convert.ToInt32((reader)["property"]);
                        // All rows of this property for the contact are read at once, and the
                        // switch turns them into one domain. Property codes not listed in the
                        // switch are ignored.
                        using (SQLiteCommand innerCmd = new SQLiteCommand("select UID,identifier,label,value from ABMultiValue where record_id=@record_id and property=@property;", _addressBookConnection))
                        {
                            innerCmd.Parameters.AddWithValue("@record_id", contactID);
                            innerCmd.Parameters.AddWithValue("@property", property);
                            using (SQLiteDataReader innerReader = innerCmd.ExecuteReader())
                            {
                                switch (property)
                                {

                                    // Each URL row becomes one item holding its entity name, its
                                    // owning contact and its label text. The label is looked up
                                    // only when its number does not exceed the count of labels
                                    // read. With 5 labels, label 2 reads key "2", while label 7
                                    // gives "other".
                                    case 22://URL
                                        {
                                        Dictionary<string, object> urlDomain = new Dictionary<string, object>();
                                        Dictionary<string, object> urlItem = null;
                                        while (innerReader.Read())
                                        {
                                            urlItem = new Dictionary<string, object>();
                                            int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                            int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                            string value = (innerReader)["value"] == DBNull.Value ? "" : (innerReader)["value"].ToString();
                                            string pid = string.Format(pidFormat, property, contactID, identifier);
                                            urlItem[RECORD_ENTITY_NAME] = DOMAIN_URL;
                                            urlItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };
                                            string type = null;
                                            if (phoneTitleDic.Keys.Count() >= label)
                                            {
                                                type = phoneTitleDic[label.ToString()].ToString().ToLower();
                                            }
                                            else
                                            {
                                                type = "other";
                                            }
                                            urlItem[ITEM_TYPE_KEY] = type;
                                            urlItem[ITEM_VALUE_KEY] = value;
                                            urlDomain[pid] = urlItem;
                                        }
                                        // This assignment replaces any URL domain built on an
                                        // earlier pass for the same property, so the last pass is
                                        // the one kept.
                                        allData[DOMAIN_URL] = urlDomain;
                                        }
                                        break;
                                    // Related names follow the URL pattern, under
                                    // DOMAIN_RELATED_NAME.
                                    case 23://Relatedname
                                        {
                                            Dictionary<string, object> relatedAdnameDomain = new Dictionary<string, object>();
                                            Dictionary<string, object> relatedAdnameItem = null;
                                            while (innerReader.Read())
                                            {
                                                relatedAdnameItem = new Dictionary<string, object>();
                                                int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                                int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                                string value = (innerReader)["value"] == DBNull.Value ? "" : (innerReader)["value"].ToString();
                                                string pid = string.Format(pidFormat, property, contactID, identifier);
                                                relatedAdnameItem[RECORD_ENTITY_NAME] = DOMAIN_RELATED_NAME;
                                                relatedAdnameItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };
                                                string type = null;
                                                if (phoneTitleDic.Keys.Count() >= label)
                                                {
                                                    type = phoneTitleDic[label.ToString()].ToString().ToLower();
                                                }
                                                else
                                                {
                                                    type = "other";
                                                }
                                                relatedAdnameItem[ITEM_TYPE_KEY] = type;
                                                relatedAdnameItem[ITEM_VALUE_KEY] = value;
                                                relatedAdnameDomain[pid] = relatedAdnameItem;
                                            }
                                            allData[DOMAIN_RELATED_NAME] = relatedAdnameDomain;
                                        }
                                        break;
                                    // Property 44 is kept under the IM domain beside property 13;
                                    // each adds to the entries already there, so neither replaces
                                    // the other's.
                                    case 44://IM
                                        {
                                            Dictionary<string, object> imDomain = allData.ContainsKey(DOMAIN_IM) ? (Dictionary<string, object>)allData[DOMAIN_IM] : new Dictionary<string, object>();
                                            Dictionary<string, object> imItem = null;
                                            while (innerReader.Read())
                                            {
                                                imItem = new Dictionary<string, object>();
                                                // UID links this row to its entry rows. An IM item's
                                                // fields come from ABMultiValueEntry rows instead of
                                                // the value column.
                                                int uid = (innerReader)["UID"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["UID"]);
                                                int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                                int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                                string pid = string.Format(pidFormat, property, contactID, identifier);
                                                imItem[RECORD_ENTITY_NAME] = DOMAIN_IM;
                                                imItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };
                                                string type = null;
                                                if (phoneTitleDic.Keys.Count() >= label)
                                                {
                                                    type = phoneTitleDic[label.ToString()].ToString().ToLower();
                                                }
                                                else
                                                {
                                                    type = "other";
                                                }
                                                imItem[ITEM_TYPE_KEY] = type;
                                                //获取详细资料
                                                using (SQLiteCommand innerItemCmd = new SQLiteCommand("select key,value from ABMultiValueEntry where parent_id=@parent_id", _addressBookConnection))
                                                {
                                                    innerItemCmd.Parameters.AddWithValue("@parent_id", uid);
                                                    using (SQLiteDataReader innerItemReader = innerItemCmd.ExecuteReader())
                                                    {
                                                        while (innerItemReader.Read())
                                                        {
                                                            int key = (innerItemReader)["key"] == DBNull.Value ? 0 : Convert.ToInt32((innerItemReader)["key"]);
                                                            string value = (innerItemReader)["value"] == DBNull.Value ? "" : (innerItemReader)["value"].ToString();
                                                            // An entry key becomes a field name through
                                                            // valueDic, under the same count test used for
                                                            // labels. If valueDic maps "1" to "service", an
                                                            // entry with key 1 is stored as imItem["service"].
                                                            if (valueDic.Keys.Count() >= key)
                                                            {
                                                                string innerKey = valueDic[key.ToString()].ToString();
                                                                imItem[innerKey] = value;
                                                            }
                                                        }
                                                    }
                                                }
                                                imDomain[pid] = imItem;
                                            }
                                            allData[DOMAIN_IM] = imDomain;
                                        }
                                        break;
                                    // Phone numbers follow the URL pattern, under
                                    // DOMAIN_PHONE_NUMBER.
                                    case 3://PhoneNumber
                                        {
                                            Dictionary<string, object> phoneDomain = new Dictionary<string, object>();
                                            Dictionary<string, object> phoneItem = null;
                                            while (innerReader.Read())
                                            {
                                                phoneItem = new Dictionary<string, object>();
                                                int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                                int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                                string value = (innerReader)["value"] == DBNull.Value ? "" : (innerReader)["value"].ToString();
                                                string pid = string.Format(pidFormat, property, contactID, identifier);
                                                phoneItem[RECORD_ENTITY_NAME] = DOMAIN_PHONE_NUMBER;
                                                phoneItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };
                                                string type = null;
                                                if (phoneTitleDic.Keys.Count() >= label)
                                                {
                                                    type = phoneTitleDic[label.ToString()].ToString().ToLower();
                                                    // A label of iphone is kept as ITEM_LABEL_KEY
                                                    // "iPhone", and the type becomes "other".
                                                    if (type == "iphone")
                                                    {
                                                        phoneItem[ITEM_LABEL_KEY] = "iPhone";
                                                        type = "other";
                                                    }
                                                }
                                                else
                                                {
                                                    type = "other";
                                                }
                                                phoneItem[ITEM_TYPE_KEY] = type;
                                                phoneItem[ITEM_VALUE_KEY] = value;
                                                phoneDomain[pid] = phoneItem;
                                            }
                                            allData[DOMAIN_PHONE_NUMBER] = phoneDomain;
                                        }
                                        break;
                                    // Emails follow the URL pattern, under DOMAIN_EMAIL_ADDRESS.
                                    case 4://EMAILS
                                        {
                                            Dictionary<string, object> emailDomain = new Dictionary<string, object>();
                                            Dictionary<string, object> emailItem = null;
                                            while (innerReader.Read())
                                            {
                                                emailItem = new Dictionary<string, object>();
                                                int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                                int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                                string value = (innerReader)["value"] == DBNull.Value ? "" : (innerReader)["value"].ToString();
                                                string pid = string.Format(pidFormat, property, contactID, identifier);
                                                emailItem[RECORD_ENTITY_NAME] = DOMAIN_EMAIL_ADDRESS;
                                                emailItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };
                                                string type = null;
                                                if (phoneTitleDic.Keys.Count() >= label)
                                                {
                                                    type = phoneTitleDic[label.ToString()].ToString().ToLower();
                                                }
                                                else
                                                {
                                                    type = "other";
                                                }
                                                emailItem[ITEM_TYPE_KEY] = type;
                                                emailItem[ITEM_VALUE_KEY] = value;
                                                emailDomain[pid] = emailItem;
                                            }
                                            allData[DOMAIN_EMAIL_ADDRESS] = emailDomain;
                                        }
                                        break;
                                    // Addresses, like IM items, take their fields from entry rows.
                                    // Their renamed keys are the ones CompareStreetAddress and
                                    // CheckItemInMainDomian compare.
                                    case 5://ADDRESSES
                                        {
                                            Dictionary<string, object> addressDomain = new Dictionary<string, object>();
                                            Dictionary<string, object> addressItem = null;
                                            while (innerReader.Read())
                                            {
                                                addressItem = new Dictionary<string, object>();
                                                int uid = (innerReader)["UID"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["UID"]);
                                                int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                                int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                                string pid = string.Format(pidFormat, property, contactID, identifier);
                                                addressItem[RECORD_ENTITY_NAME] = DOMAIN_STREET_ADDRESS;
                                                addressItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };
                                                string type = null;
                                                if (phoneTitleDic.Keys.Count() >= label)
                                                {
                                                    type = phoneTitleDic[label.ToString()].ToString().ToLower();
                                                }
                                                else
                                                {
                                                    type = "other";
                                                }
                                                addressItem[ITEM_TYPE_KEY] = type;
                                                using (SQLiteCommand innerItemCmd = new SQLiteCommand("select key,value from ABMultiValueEntry where parent_id=@parent_id", _addressBookConnection))
                                                {
                                                    innerItemCmd.Parameters.AddWithValue("@parent_id", uid);
                                                    using (SQLiteDataReader innerItemReader = innerItemCmd.ExecuteReader())
                                                    {
                                                        while (innerItemReader.Read())
                                                        {
                                                            int key = (innerItemReader)["key"] == DBNull.Value ? 0 : Convert.ToInt32((innerItemReader)["key"]);
                                                            string value = (innerItemReader)["value"] == DBNull.Value ? "" : (innerItemReader)["value"].ToString();
                                                            if (valueDic.Keys.Count() >= key)
                                                            {
                                                                string innerKey = valueDic[key.ToString()].ToString();
                                                                addressItem[innerKey] = value;
                                                            }
                                                        }
                                                    }
                                                }
                                                addressDomain[pid] = addressItem;
                                            }
                                            allData[DOMAIN_STREET_ADDRESS] = addressDomain;
                                        }
                                        break;
                                    // Dates keep the label as their type. The value is stored only
                                    // when the column holds one.
                                    case 12://DataDatas
                                        {
                                            Dictionary<string, object> dateDomain = new Dictionary<string, object>();
                                            Dictionary<string, object> dateItem = null;
                                            while (innerReader.Read())
                                            {
                                                dateItem = new Dictionary<string, object>();
                                                int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                                int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                                string value = (innerReader)["value"] == DBNull.Value ? "" : (innerReader)["value"].ToString();
                                                string pid = string.Format(pidFormat, property, contactID, identifier);
                                                dateItem[RECORD_ENTITY_NAME] = DOMAIN_DATE;
                                                dateItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };
                                                string type = null;
                                                if (phoneTitleDic.Keys.Count() >= label)
                                                {
                                                    type = phoneTitleDic[label.ToString()].ToString().ToLower();
                                                }
                                                else
                                                {
                                                    type = "other";
                                                }
                                                dateItem[ITEM_TYPE_KEY] = type;
                                                if (!string.IsNullOrEmpty(value))
                                                {
                                                    // The stored number is parsed as a double, cut to an
                                                    // unsigned whole number and turned into a DateTime
                                                    // by the parser helper, so 1.9 becomes 1.
                                                    DateTime dateValue = DataAccess.Parsers.Helpers.GetDateTimeFromTimeStamp((uint)(Convert.ToDouble(value)));
                                                    dateItem[ITEM_VALUE_KEY] = dateValue;
                                                }
                                                dateDomain[pid] = dateItem;
                                            }
                                            allData[DOMAIN_DATE] = dateDomain;
                                        }
                                        break;
                                    // Property 13 items are also IM items and join the same
                                    // domain. Unlike property 44, they read the label one number
                                    // lower than the stored one, so label 3 reads key "2".
                                    case 13://伴侣
                                        {
                                            Dictionary<string, object> fetionDomain = allData.ContainsKey(DOMAIN_IM) ? (Dictionary<string, object>)allData[DOMAIN_IM] : new Dictionary<string, object>();
                                            Dictionary<string, object> fetionItem = null;
                                            while (innerReader.Read())
                                            {
                                                fetionItem = new Dictionary<string, object>();
                                                int uid = (innerReader)["UID"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["UID"]);
                                                int identifier = (innerReader)["identifier"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["identifier"]);
                                                int label = (innerReader)["label"] == DBNull.Value ? 0 : Convert.ToInt32((innerReader)["label"]);
                                                string pid = string.Format(pidFormat, property, contactID, identifier);
                                                fetionItem[RECORD_ENTITY_NAME] = DOMAIN_IM;
                                                fetionItem[ITEM_CONTACT_KEY] = new List<object>() { contactID.ToString() };

                                                string type = null;
                                                if (phoneTitleDic.Keys.Count() >= label)
                                                {
                                                    type = phoneTitleDic[(label - 1).ToString()].ToString().ToLower();
                                                }
                                                else
                                                {
                                                    type = "other";
                                                }
                                                fetionItem[ITEM_TYPE_KEY] = type;
                                                //获取详细资料
                                                using (SQLiteCommand innerItemCmd = new SQLiteCommand("select key,value from ABMultiValueEntry where parent_id=@parent_id", _addressBookConnection))
                                                {
                                                    innerItemCmd.Parameters.AddWithValue("@parent_id", uid);
                                                    using (SQLiteDataReader innerItemReader = innerItemCmd.ExecuteReader())
                                                    {
                                                        while (innerItemReader.Read())
                                                        {
                                                            int key = (innerItemReader)["key"] == DBNull.Value ? 0 : Convert.ToInt32((innerItemReader)["key"]);
                                                            string value = (innerItemReader)["value"] == DBNull.Value ? "" : (innerItemReader)["value"].ToString();
                                                            if (valueDic.Keys.Count() >= key)
                                                            {
                                                                string innerKey = valueDic[key.ToString()].ToString();
                                                                fetionItem[innerKey] = value;
                                                            }
                                                        }
                                                    }
                                                }
                                                fetionDomain[pid] = fetionItem;
                                            }
                                            allData[DOMAIN_IM] = fetionDomain;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // A domain the contact has no rows for is absent from the result. A ROWID with no
            // ABPerson row gives a dictionary that holds only the domains found here.
            return allData;
        }

        /// <summary>
        /// 获取所有联系人的基础信息（包含姓，名，ID）
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> QueryAllPersionBaseInfoFromSqlite()
        {
            Dictionary<string, object> contactInfoDic = new Dictionary<string, object>();
            // Each contact's main record and image are written into AllPersionDicFromSqlite under
            // its ROWID. This replaces any full record already there, and entries for ids that are
            // no longer in the table are kept, since nothing is cleared first.
            using (SQLiteCommand cmd = new SQLiteCommand("select ROWID from ABPerson;", _addressBookConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int cotactid = reader.GetInt32(0);
                        AllPersionDicFromSqlite[cotactid.ToString()] = QueryContact(cotactid);
                    }
                }
            }
            return contactInfoDic;
        }

        /// <summary>
        /// 获取相似资料
        /// </summary>
        public void QueryImilarContact()
        {
            // Earlier groups are dropped, and the device contacts are queried again over a sync
            // session that this method opens and closes.
            if (_similarDic.Keys.Count() > 0)
            {
                _similarDic.Clear();
            }
            OpenMobileSync();
            QueryAllContact();
            CloseMobileSync();
            // Keys of contacts already found as a match. They are skipped both as a starting
            // contact and as a candidate in later comparisons.
            List<string> imilarKeys = new List<string>();
            if (AllPersionDic != null && AllPersionDic.Keys.Count() > 0)
            {
                foreach (KeyValuePair<string, object> items in AllPersionDic)
                {
                    if (!imilarKeys.Contains(items.Key))
                    {
                        Dictionary<string, object> domainInfo = (Dictionary<string, object>)items.Value;
                        Dictionary<string, object> imilarInfo = new Dictionary<string, object>();
                        // Name test: first, middle and last name must all be equal as exact
                        // strings, with any missing name counted as empty. Two contacts that have
                        // no name fields at all therefore match.
                        if (domainInfo.ContainsKey(DOMAIN_CONTACT))
                        {
                            Dictionary<string, object> userName = (Dictionary<string, object>)domainInfo[DOMAIN_CONTACT];
                            string firstName = null;
                            string lastName = null;
                            string middleName = null;
                            if (userName.ContainsKey(RECORD_FIRST_NAME))
                            {
                                firstName = userName[RECORD_FIRST_NAME].ToString();
                            }
                            else
                            {
                                firstName = "";
                            }
                            if (userName.ContainsKey(RECORD_LAST_NAME))
                            {
                                lastName = userName[RECORD_LAST_NAME].ToString();
                            }
                            else
                            {
                                lastName = "";
                            }
                            if (userName.ContainsKey(RECORD_MIDDLE_NAME))
                            {
                                middleName = userName[RECORD_MIDDLE_NAME].ToString();
                            }
                            else
                            {
                                middleName = "";
                            }
                            Dictionary<string, object> domainInfo2 = null;
                            foreach (KeyValuePair<string, object> items2 in AllPersionDic)
                            {
                                if (!items2.Key.Equals(items.Key) && !imilarKeys.Contains(items2.Key))
                                {
                                    domainInfo2 = (Dictionary<string, object>)items2.Value;
                                    if (domainInfo2.ContainsKey(DOMAIN_CONTACT))
                                    {
                                        userName = (Dictionary<string, object>)domainInfo2[DOMAIN_CONTACT];
                                        string firstName0 = null;
                                        string lastName0 = null;
                                        string middleName0 = null;
                                        if (userName.ContainsKey(RECORD_FIRST_NAME))
                                        {
                                            firstName0 = userName[RECORD_FIRST_NAME].ToString();
                                        }
                                        else
                                        {
                                            firstName0 = "";
                                        }
                                        if (userName.ContainsKey(RECORD_LAST_NAME))
                                        {
                                            lastName0 = userName[RECORD_LAST_NAME].ToString();
                                        }
                                        else
                                        {
                                            lastName0 = "";
                                        }
                                        if (userName.ContainsKey(RECORD_MIDDLE_NAME))
                                        {
                                            middleName0 = userName[RECORD_MIDDLE_NAME].ToString();
                                        }
                                        else
                                        {
                                            middleName0 = "";
                                        }
                                        // A match records the starting contact's three names under
                                        // DOMAIN_CONTACT for the other contact's key.
                                        if (firstName.Equals(firstName0) && middleName.Equals(middleName0) && lastName.Equals(lastName0))
                                        {
                                            if (!imilarKeys.Contains(items2.Key))
                                            {
                                                imilarKeys.Add(items2.Key);
                                            }
                                            if (imilarInfo.ContainsKey(items2.Key))
                                            {
                                                Dictionary<string, object> outdata = (Dictionary<string, object>)imilarInfo[items2.Key];
                                                Dictionary<string, object> innerUserNameDic = new Dictionary<string, object>();
                                                innerUserNameDic[RECORD_FIRST_NAME] = firstName;
                                                innerUserNameDic[RECORD_LAST_NAME] = lastName;
                                                innerUserNameDic[RECORD_MIDDLE_NAME] = middleName;
                                                outdata[DOMAIN_CONTACT] = innerUserNameDic;
                                            }
                                            else
                                            {
                                                Dictionary<string, object> outdata = new Dictionary<string, object>();
                                                Dictionary<string, object> innerUserNameDic = new Dictionary<string, object>();
                                                innerUserNameDic[RECORD_FIRST_NAME] = firstName;
                                                innerUserNameDic[RECORD_LAST_NAME] = lastName;
                                                innerUserNameDic[RECORD_MIDDLE_NAME] = middleName;
                                                outdata[DOMAIN_CONTACT] = innerUserNameDic;
                                                imilarInfo[items2.Key] = outdata;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Phone test: a phone value of this contact must equal, as exact text, a
                        // phone value of another contact not yet matched. Numbers formatted
                        // differently count as different. A second matching number replaces the
                        // recorded one for that contact instead of adding to it.
                        if (domainInfo.ContainsKey(DOMAIN_PHONE_NUMBER))
                        {
                            foreach (KeyValuePair<string, object> items0 in (Dictionary<string, object>)domainInfo[DOMAIN_PHONE_NUMBER])
                            {
                                Dictionary<string, object> phonesDomain = (Dictionary<string, object>)items0.Value;
                                if (phonesDomain.ContainsKey(ITEM_VALUE_KEY))
                                {
                                    string phoneValue = phonesDomain[ITEM_VALUE_KEY].ToString();
                                    Dictionary<string, object> domainInfo1 = null;
                                    foreach (KeyValuePair<string, object> items1 in AllPersionDic)
                                    {
                                        if (!items1.Key.Equals(items.Key) && !imilarKeys.Contains(items1.Key))
                                        {
                                            domainInfo1 = (Dictionary<string, object>)items1.Value;
                                            if (domainInfo1.ContainsKey(DOMAIN_PHONE_NUMBER))
                                            {
                                                foreach (KeyValuePair<string, object> items2 in (Dictionary<string, object>)domainInfo1[DOMAIN_PHONE_NUMBER])
                                                {
                                                    Dictionary<string, object> value2 = (Dictionary<string, object>)items2.Value;
                                                    if (value2.ContainsKey(ITEM_VALUE_KEY))
                                                    {
                                                        string phoneValue2 = value2[ITEM_VALUE_KEY].ToString();
                                                        if (phoneValue.Equals(phoneValue2))
                                                        {
                                                            if (!imilarKeys.Contains(items1.Key))
                                                            {
                                                                imilarKeys.Add(items1.Key);
                                                            }
                                                            if (imilarInfo.ContainsKey(items1.Key))
                                                            {
                                                                Dictionary<string, object> outData = (Dictionary<string, object>)imilarInfo[items1.Key];
                                                                Dictionary<string, object> innerPhoneDomain = new Dictionary<string, object>();
                                                                innerPhoneDomain[ITEM_VALUE_KEY] = phoneValue;
                                                                outData[DOMAIN_PHONE_NUMBER] = innerPhoneDomain;
                                                            }
                                                            else
                                                            {
                                                                Dictionary<string, object> innterData = new Dictionary<string, object>();
                                                                Dictionary<string, object> innerPhoneDomain = new Dictionary<string, object>();
                                                                innerPhoneDomain[ITEM_VALUE_KEY] = phoneValue;
                                                                innterData[DOMAIN_PHONE_NUMBER] = innerPhoneDomain;
                                                                imilarInfo[items1.Key] = innterData;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Email test, done the same way as phones.
                        if (domainInfo.ContainsKey(DOMAIN_EMAIL_ADDRESS))
                        {
                            Dictionary<string, object> emailsDomain = (Dictionary<string, object>)domainInfo[DOMAIN_EMAIL_ADDRESS];
                            foreach (KeyValuePair<string, object> items0 in emailsDomain)
                            {
                                Dictionary<string, object> emailItem = (Dictionary<string, object>)items0.Value;
                                if (emailItem.ContainsKey(ITEM_VALUE_KEY))
                                {
                                    string emailValue = emailItem[ITEM_VALUE_KEY].ToString();
                                    Dictionary<string, object> domainInfo1 = null;
                                    foreach (KeyValuePair<string, object> items1 in AllPersionDic)
                                    {
                                        if (!items1.Key.Equals(items.Key) && !imilarKeys.Contains(items1.Key))
                                        {
                                            domainInfo1 = (Dictionary<string, object>)items1.Value;
                                            if (domainInfo1.ContainsKey(DOMAIN_EMAIL_ADDRESS))
                                            {
                                                foreach (KeyValuePair<string, object> items2 in (Dictionary<string, object>)domainInfo1[DOMAIN_EMAIL_ADDRESS])
                                                {
                                                    Dictionary<string, object> value2 = (Dictionary<string, object>)items2.Value;
                                                    if (value2.ContainsKey(ITEM_VALUE_KEY))
                                                    {
                                                        string emailValue2 = value2[ITEM_VALUE_KEY].ToString();
                                                        if (emailValue.Equals(emailValue2))
                                                        {
                                                            if (!imilarKeys.Contains(items1.Key))
                                                            {
                                                                imilarKeys.Add(items1.Key);
                                                            }
                                                            if (imilarInfo.ContainsKey(items1.Key))
                                                            {
                                                                Dictionary<string, object> outData = (Dictionary<string, object>)imilarInfo[items1.Key];
                                                                Dictionary<string, object> innerEmailDomain = new Dictionary<string, object>();
                                                                innerEmailDomain[ITEM_VALUE_KEY] = emailValue;
                                                                outData[DOMAIN_EMAIL_ADDRESS] = innerEmailDomain;
                                                            }
                                                            else
                                                            {
                                                                Dictionary<string, object> innerData = new Dictionary<string, object>();
                                                                Dictionary<string, object> innerEmailDomain = new Dictionary<string, object>();
                                                                innerEmailDomain[ITEM_VALUE_KEY] = emailValue;
                                                                innerData[DOMAIN_EMAIL_ADDRESS] = innerEmailDomain;
                                                                imilarInfo[items1.Key] = innerData;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Only contacts with at least one match get an entry. For example, if
                        // contacts 1 and 3 share a name and contact 2 shares only a phone with 1,
                        // SimilarDic["1"] holds "3" with the names and "2" with the phone, and 2
                        // and 3 are skipped afterwards.
                        if (imilarInfo != null && imilarInfo.Keys.Count() > 0)
                        {
                            SimilarDic[items.Key] = imilarInfo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查联系人的冗余信息
        /// </summary>
        /// <returns>联系人的冗余信息</returns>
        public void QueryRedundancyItemInContact()
        {
            // Works only on the SQLite copy and loads it when AllPersionDicFromSqlite is empty,
            // which requires GetContactSqlitePathFileRelay to have opened the database.
            if (_redundancyDic.Keys.Count() > 0)
            {
                _redundancyDic.Clear();
            }

            if (AllPersionDicFromSqlite.Keys.Count() == 0)
            {
                QueryAllPersionFromSqlite();
            }
            #region 分离冗余信息
            if (AllPersionDicFromSqlite != null && AllPersionDicFromSqlite.Keys.Count() > 0)
            {
                //2.2 比较子表数据
                foreach (KeyValuePair<string, object> items in AllPersionDicFromSqlite)
                {
                    Dictionary<string, object> domainInfo = (Dictionary<string, object>)items.Value;
                    Dictionary<string, object> redundancyInfo = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, object> domainPair in domainInfo)
                    {
                        // Main records are not compared. Each other domain uses its own comparer:
                        // IM by service and user, addresses by all six address parts, URLs by
                        // value and user, and every other domain by value alone.
                        if (domainPair.Key == DOMAIN_CONTACT)
                        {
                            continue;
                        }
                        else if (domainPair.Key == DOMAIN_IM)
                        {
                            Dictionary<string, object> imDomain = (Dictionary<string, object>)domainPair.Value;
                            Dictionary<string, object> writeBackDomain = new Dictionary<string, object>();
                            foreach (KeyValuePair<string, object> items1 in imDomain)
                            {
                                // Each item key maps to the other keys in the same domain with
                                // equal service and user. Items that have neither field all count
                                // as equal to one another.
                                List<object> repatPIDS = CompareIM(items1.Key, imDomain);
                                if (repatPIDS != null && repatPIDS.Count() > 0)
                                {
                                    writeBackDomain[items1.Key] = repatPIDS;
                                }
                            }
                            if (writeBackDomain != null && writeBackDomain.Keys.Count() > 0)
                            {
                                redundancyInfo[domainPair.Key] = writeBackDomain;
                            }
                        }
                        else if (domainPair.Key == DOMAIN_STREET_ADDRESS)
                        {
                            Dictionary<string, object> streetAddressDomain = (Dictionary<string, object>)domainPair.Value;
                            Dictionary<string, object> writeBackDomain = new Dictionary<string, object>();
                            foreach (KeyValuePair<string, object> items1 in streetAddressDomain)
                            {
                                // Addresses count as repeats only when all six parts agree.
                                List<object> repatPIDS = CompareStreetAddress(items1.Key, streetAddressDomain);
                                if (repatPIDS != null && repatPIDS.Count() > 0)
                                {
                                    writeBackDomain[items1.Key] = repatPIDS;
                                }
                            }
                            if (writeBackDomain != null && writeBackDomain.Keys.Count() > 0)
                            {
                                redundancyInfo[domainPair.Key] = writeBackDomain;
                            }
                        }
                        else if (domainPair.Key == DOMAIN_URL)
                        {
                            Dictionary<string, object> urlDomain = (Dictionary<string, object>)domainPair.Value;
                            Dictionary<string, object> writeBackDomain = new Dictionary<string, object>();
                            foreach (KeyValuePair<string, object> items1 in urlDomain)
                            {
                                List<object> repatPIDS = CompareURL(items1.Key, urlDomain);
                                if (repatPIDS != null && repatPIDS.Count() > 0)
                                {
                                    writeBackDomain[items1.Key] = repatPIDS;
                                }
                            }
                            if (writeBackDomain != null && writeBackDomain.Keys.Count() > 0)
                            {
                                redundancyInfo[domainPair.Key] = writeBackDomain;
                            }
                        }
                        else//其余domain数据
                        {
                            Dictionary<string, object> innerDomain = (Dictionary<string, object>)domainPair.Value;
                            Dictionary<string, object> writeBackDomain = new Dictionary<string, object>();
                            foreach (KeyValuePair<string, object> items1 in innerDomain)
                            {
                                // Repeats are listed in both directions. Phone items "3/7/0" and
                                // "3/7/1" with the same number give {"3/7/0": ["3/7/1"], "3/7/1":
                                // ["3/7/0"]}.
                                List<object> repatPIDS = CompareDomain(items1.Key, innerDomain);
                                if (repatPIDS != null && repatPIDS.Count() > 0)
                                {
                                    writeBackDomain[items1.Key] = repatPIDS;
                                }
                            }
                            if (writeBackDomain != null && writeBackDomain.Keys.Count() > 0)
                            {
                                redundancyInfo[domainPair.Key] = writeBackDomain;
                            }
                        }
                    }
                    // Contacts with no repeats get no entry, so RedundancyDic holds only contacts
                    // that ClearContact has work for.
                    if (redundancyInfo != null && redundancyInfo.Keys.Count() > 0)
                    {
                        RedundancyDic[items.Key] = redundancyInfo;
                    }
                }
            }
            #endregion
        }


        /// <summary>
        /// 合并联系人
        ///合并数据处理流程：先删除相似数据，然后修改用户数据，最后再删除相似联系人
        /// </summary>
        /// <param name="imilarContact">相识联系人</param>
        /// <param name="mainContactKey">要保存的联系人的dickey</param>
        /// <returns></returns>
        public bool mergerContact(Dictionary<string, object> imilarContact, string mainContactKey)
        {
            // Each step runs only when the one before it succeeded, and the result turns false as
            // soon as a step throws. With a null or empty imilarContact, isSucess stays false, so
            // nothing is cleared, merged or deleted and false is returned.
            bool isSucess = false;
            #region 处理相似数据
            if (AllPersionDic != null && AllPersionDic.ContainsKey(mainContactKey))
            {
                List<object> delList = null;
                if (imilarContact != null && imilarContact.Keys.Count() > 0)
                {
                    // The similar contacts' keys. They are used first to clear each contact's
                    // repeats and at the end as the list sent for deletion.
                    delList = imilarContact.Keys.ToList<object>();
                    #region 清空相似资料中的冗余信息
                    //1.0 处理相似数据  
                    //先删除所有相似联系人的冗余资料
                    #region 清空相似联系人的冗余信息

                    try
                    {
                        foreach (string userKey in delList)
                        {
                            ClearContact(userKey);
                        }
                        isSucess = true;
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        isSucess = false;
                    }
                    #endregion
                    #endregion
                }
                #region 清空主联系人的冗余信息
                if (isSucess)
                {
                    //2.0清空主联系人的冗余信息   
                    try
                    {
                        // The main contact is cleared after the similar ones, so its own repeats
                        // are gone before GetModifyDicContent compares their items against it.
                        ClearContact(mainContactKey);
                        isSucess = true;
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        isSucess = false;
                    }
                    #endregion
                    if (isSucess)
                    {
                        #region 处理主联系人数据 ///Modify
                        //3.0 处理主联系资料，将相识资料中的值添加到主联系人中。
                        Dictionary<string, object> modifyInfo = new Dictionary<string, object>();
                        // The main contact's dictionary in AllPersionDic is extended in place,
                        // then sent as both the new content and the original.
                        // PostModifyMessageToDevice therefore finds every item present in both.
                        Dictionary<string, object> optDic = GetModifyDicContent(imilarContact, mainContactKey);
                        modifyInfo[mainContactKey] = optDic;
                        // ClearContact closes its own session, but any service still marked valid
                        // is stopped here before a fresh one starts.
                        if (IsValid)
                        {
                            CloseMobileSync();
                        }
                        OpenMobileSync();

                        try
                        {
                            ModifyContact(modifyInfo, optDic);
                            isSucess = true;
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                            isSucess = false;
                        }
                        if (IsValid)
                        {
                            CloseMobileSync();
                        }
                        #endregion
                        // The similar contacts are deleted only after the main contact was
                        // rewritten. If the modify step throws, isSucess is false and the deletion
                        // is skipped.
                        if (isSucess)
                        {
                            #region 处理相似资料
                            //4.0 删除相似联系人
                            OpenMobileSync();

                            try
                            {
                                DelContract(delList);
                                isSucess = true;
                            }
                            catch (Exception ex)
                            {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                                isSucess = false;
                            }
                            if (IsValid)
                            {
                                CloseMobileSync();
                            }
                            #endregion
                        }
                    }
                }
            }
            #endregion

            return isSucess;
        }

        /// <summary>
        /// 清理联系人
        /// </summary>
        /// <param name="contactKey"></param>
        public void ClearContact(string contactKey)
        {

            // Only contacts known from the device query are handled, and only when RedundancyDic
            // has an entry under the same key.
            if (AllPersionDic != null && AllPersionDic.ContainsKey(contactKey))
            {
                Dictionary<string, object> optInfo = new Dictionary<string, object>();
                Dictionary<string, object> repInfo = null;
                // The redundancy scan runs only if the property was set to null. An empty
                // dictionary is treated as having no repeats.
                if (RedundancyDic == null)
                {
                    QueryRedundancyItemInContact();
                }
                if (RedundancyDic != null && RedundancyDic.Keys.ToList().Contains(contactKey))
                {
                    repInfo = (Dictionary<string, object>)RedundancyDic[contactKey];
                }
                if (repInfo != null)
                {
                    Dictionary<string, object> oldAllInfo = (Dictionary<string, object>)AllPersionDic[contactKey];
                    // For each item with repeats, those repeats are emptied in the contact's own
                    // AllPersionDic entry and removed from keysInfo, so the reverse link no longer
                    // matches. With A listing [B] and B listing [A], the item reached first is
                    // kept: if A comes first, B is cleared, and when B's turn comes its key is
                    // gone from keysInfo, so A stays.
                    foreach (KeyValuePair<string, object> items in repInfo)//针对每一个domain下的资料处理
                    {
                        List<object> clearKeys = new List<object>();//保存需要清理的key
                        Dictionary<string, object> keysInfo = (Dictionary<string, object>)items.Value;
                        if (oldAllInfo.ContainsKey(items.Key))
                        {
                            Dictionary<string, object> oldDomainInfo = (Dictionary<string, object>)oldAllInfo[items.Key];
                            foreach (string redIDKeys in keysInfo.Keys.ToList())
                            {
                                if (keysInfo.ContainsKey(redIDKeys))
                                {
                                    List<object> optkeys = (List<object>)keysInfo[redIDKeys];//获取需要清理的key
                                    if (oldDomainInfo.ContainsKey(redIDKeys))
                                    {
                                        foreach (string newKeys in optkeys)
                                        {
                                            if (!clearKeys.Contains(newKeys))
                                            {
                                                if (oldDomainInfo.ContainsKey(newKeys))
                                                {
                                                    ((Dictionary<string, object>)oldDomainInfo[newKeys]).Clear();
                                                    // Removing the cleared key from the shared
                                                    // redundancy entry also changes RedundancyDic
                                                    // itself.
                                                    keysInfo.Remove(newKeys);
                                                    clearKeys.Add(newKeys);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The whole contact, with its emptied items, is sent back as both new and
                    // original content. An emptied item has no fields, so
                    // PostModifyMessageToDevice leaves it out of the items it sends.
                    optInfo[contactKey] = oldAllInfo;

                    // A fresh sync session is opened for this one change and closed afterwards.
                    if (IsValid)
                    {
                        CloseMobileSync();
                    }
                    OpenMobileSync();
                    ModifyContact(optInfo, oldAllInfo);
                    if (IsValid)
                    {
                        CloseMobileSync();
                    }
                }
            }
        }

        /// <summary>
        /// 获取需要修改的数据
        /// </summary>
        /// <param name="imilarContact">相似数据</param>
        /// <param name="mainContactKey">主联系人的key</param>
        /// <returns>需要修改的数据</returns>
        public Dictionary<string, object> GetModifyDicContent(Dictionary<string, object> imilarContact, string mainContactKey)
        {
            #region 处理主联系人数据 ///Modify
            //3.0 处理主联系资料，将相识资料中的值添加到主联系人中。
            //1、处理Basic信息
            Dictionary<string, object> optDic = (Dictionary<string, object>)AllPersionDic[mainContactKey];
            #region 遍历相识信息
            // optDic is the main contact's own dictionary in AllPersionDic, so everything added
            // here changes that entry directly. Every key of imilarContact must also be a key of
            // AllPersionDic.
            foreach (KeyValuePair<string, object> items in imilarContact)
            {
                Dictionary<string, object> imilarContactInfo = (Dictionary<string, object>)AllPersionDic[items.Key];
                foreach (KeyValuePair<string, object> item in imilarContactInfo)
                {
                    if (item.Key == DOMAIN_CONTACT)
                    {
                        // Main record fields: values already on the main contact win, and the
                        // similar contact only fills the fields the main one lacks.
                        Dictionary<string, object> mainContact = (Dictionary<string, object>)optDic[item.Key];
                        Dictionary<string, object> simContact = (Dictionary<string, object>)imilarContactInfo[item.Key];
                        foreach (string key in simContact.Keys)
                        {
                            if (!mainContact.ContainsKey(key))
                            {
                                mainContact[key] = simContact[key];
                            }
                        }
                    }
                    else
                    {
                        //2、处理domain信息
                        int newOldLabelID = 0;//老标签转新标签使用
                        int oldPID = 0;
                        string pidFormat = "{0}/{1}/{2}";
                        // For a domain the main contact lacks, every non-empty item is copied with
                        // its contact list set to the main key. It is re-keyed as pid/main/n,
                        // where pid is the first number of the first item key that has three parts
                        // and n counts from 0. Items "22/9/0" and "22/9/1" on contact 9 become
                        // "22/5/0" and "22/5/1" for main key 5.
                        if (!optDic.ContainsKey(item.Key))
                        {
                            Dictionary<string, object> domain1 = new Dictionary<string, object>();
                            Dictionary<string, object> contacts = (Dictionary<string, object>)imilarContactInfo[item.Key];
                            string pid = "";
                            foreach (KeyValuePair<string, object> item2 in contacts)
                            {
                                Dictionary<string, object> domain2 = new Dictionary<string, object>();
                                Dictionary<string, object> domain2Value = (Dictionary<string, object>)item2.Value;
                                if (oldPID == 0)
                                {
                                    string[] pidkeys = item2.Key.Split('/');
                                    //特殊处理
                                    if (pidkeys.Length == 3)
                                    {
                                        oldPID = Convert.ToInt32(pidkeys[0]);
                                    }
                                }
                                if (domain2Value.Keys.Count() > 0)
                                {
                                    foreach (KeyValuePair<string, object> writeback in domain2Value)
                                    {
                                        if (writeback.Key != ITEM_CONTACT_KEY)
                                        {
                                            domain2[writeback.Key] = writeback.Value;
                                        }
                                        else
                                        {
                                            domain2[ITEM_CONTACT_KEY] = new List<object>() { mainContactKey };
                                        }
                                    }
                                    pid = string.Format(pidFormat, oldPID, mainContactKey, newOldLabelID);
                                    domain1[pid] = domain2;
                                    // n advances only for items that had fields, so empty items
                                    // leave no gap in the numbering.
                                    newOldLabelID++;
                                }
                            }
                            optDic[item.Key] = domain1;
                        }
                        else
                        {
                            //不同的域需要做不同的处理
                            if (!item.Key.Contains(RECORD_IMAGE))
                            {
                                // For a domain both contacts have, unless its name contains
                                // "image", the main domain is scanned for its pid number, the
                                // highest third part of its keys and the types it uses. New items
                                // are numbered after that highest part.
                                Dictionary<string, object> mainDomain = (Dictionary<string, object>)optDic[item.Key];
                                Dictionary<string, object> simDomain = (Dictionary<string, object>)imilarContactInfo[item.Key];
                                //label为Key，value为type
                                List<object> optTypeList = new List<object>();
                                string pid = "";
                                //遍历相似资料
                                if (newOldLabelID == 0)
                                {
                                    int lableID = 0;
                                    foreach (KeyValuePair<string, object> items1 in mainDomain)
                                    {
                                        string[] pidkeys = items1.Key.Split('/');
                                        if (pidkeys.Length == 3)
                                        {
                                            if (oldPID == 0)
                                            {
                                                oldPID = Convert.ToInt32(pidkeys[0]);
                                            }
                                            newOldLabelID = Convert.ToInt32(pidkeys[2]);
                                            if (lableID < newOldLabelID)
                                            {
                                                lableID = newOldLabelID;
                                            }
                                        }
                                        Dictionary<string, object> innerItems1 = (Dictionary<string, object>)mainDomain[items1.Key];
                                        if (innerItems1.ContainsKey(ITEM_TYPE_KEY))
                                        {
                                            string repStr = innerItems1[ITEM_TYPE_KEY].ToString();
                                            if (!string.IsNullOrEmpty(repStr))
                                            {
                                                optTypeList.Add(repStr);
                                            }
                                        }
                                    }
                                    newOldLabelID = lableID + 1;//因为历好和ID都是从0开始的，遍历时碰到需要 +1
                                }
                                foreach (string types in simDomain.Keys)
                                {
                                    Dictionary<string, object> perInfo = (Dictionary<string, object>)simDomain[types];
                                    // Only items not equal to an item already in the main domain
                                    // are added, using the same field tests as the redundancy
                                    // scan. A type the main contact already uses becomes "other".
                                    // With main phones "3/5/0" of type mobile and "3/5/1" of type
                                    // home, a similar mobile number not yet present is added as
                                    // "3/5/2" with type other.
                                    if (!CheckItemInMainDomian(perInfo, mainDomain, item.Key))
                                    {
                                        Dictionary<string, object> wriBackdata = new Dictionary<string, object>();
                                        foreach (KeyValuePair<string, object> item2 in perInfo)
                                        {
                                            if (item2.Key == ITEM_CONTACT_KEY)
                                            {
                                                wriBackdata[ITEM_CONTACT_KEY] = new List<object>() { mainContactKey };
                                            }
                                            else if (item2.Key == ITEM_TYPE_KEY)
                                            {
                                                string typesInfo = item2.Value.ToString();
                                                // optTypeList holds only the main contact's original
                                                // types, so two added items of the same new type
                                                // both keep it.
                                                if (optTypeList.Contains(typesInfo))
                                                {
                                                    wriBackdata[item2.Key] = "other";
                                                }
                                                else
                                                {
                                                    wriBackdata[item2.Key] = typesInfo;
                                                }
                                            }
                                            else
                                            {
                                                wriBackdata[item2.Key] = item2.Value;
                                            }
                                        }
                                        pid = string.Format(pidFormat, oldPID, mainContactKey, newOldLabelID);
                                        mainDomain[pid] = wriBackdata;
                                        newOldLabelID++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #endregion
            // The returned dictionary is that same AllPersionDic entry.
            return optDic;
        }

        #region private method`

        /// <summary>
        /// 根据消息类型发送消息并获取回复帧
        /// </summary>
        /// <param name="SendMsg">发送消息类型</param>
        /// <param name="waitingReply">等待回复</param>
        /// <returns>恢复数据帧</returns>
        private List<object> SendMessageGetReply(string SendMsg, bool waitingReply)
        {
            // Returns null when there is no service or no reply bytes; otherwise the reply plist
            // is read and cast to a list, the form every caller expects. waitingReply is passed
            // through unchanged, and callers pass false only for the disconnect and for deletion.
            List<object> recieve = null;
            byte[] recieveBytes = null;
            if (mobieSync != null)
            {
                recieveBytes = mobieSync.SendReciveMessage(SendMsg, waitingReply);
                if (recieveBytes != null)
                {
                    recieve = (List<object>)PListReadWrite.readPlist(recieveBytes);//解析返回的消息结果
                }
            }
            return recieve;
        }
        /// <summary>
        /// 获取消息中所包含的dictionary
        /// </summary>
        /// <param name="replyMessage">收到的消息</param>
        /// <returns></returns>
        private Dictionary<string, object> GetDictionaryFromReply(List<object> replyMessage)
        {
            // When the reply holds several dictionaries, the last one is returned. The result is
            // null when the reply is null or holds no dictionary.
            Dictionary<string, object> posts = null;
            if (replyMessage != null)
            {
                foreach (object item in replyMessage)
                {
                    if (typeof(Dictionary<string, object>).IsAssignableFrom(item.GetType()))
                    {
                        posts = (Dictionary<string, object>)item;
                    }
                }
            }
            return posts;
        }
        /// <summary>
        /// 添加联系人
        /// </summary>
        /// <param name="addContent"></param>
        /// <returns></returns>
        private List<object> PostAddContact(Dictionary<string, object> addContent)
        {
            // Message layout shared by every change message here: ["SDMessageProcessChanges",
            // class, items, a boolean, a flags dictionary]. The flags list which entity types the
            // batch covers.
            string xml = null;//pList
            List<object> writeBackList = new List<object>();//想设备发送的内容
            writeBackList.Add("SDMessageProcessChanges");//标题
            writeBackList.Add("com.apple.Contacts");//添加信息记录

            Dictionary<string, object> ContactContentDic = new Dictionary<string, object>();
            // Only each entry's main record goes in, keyed by the caller's key, which lets
            // InsertContact match the new ids in the reply back to its entries. Each entry must
            // have a DOMAIN_CONTACT domain.
            foreach (KeyValuePair<string, object> items in addContent)
            {
                Dictionary<string, object> contactDomain = (Dictionary<string, object>)((Dictionary<string, object>)addContent[items.Key])[DOMAIN_CONTACT];
                ContactContentDic[items.Key] = contactDomain;
            }
            writeBackList.Add(ContactContentDic);//要发送的内容
            writeBackList.Add(true);
            Dictionary<string, object> groupDic = new Dictionary<string, object>();
            groupDic["SyncDeviceLinkAllRecordsOfPulledEntityTypeSentKey"] = true;
            List<object> typeLis = new List<object>();
            typeLis.Add(DOMAIN_CONTACT);
            typeLis.Add("com.apple.contacts.Group");
            groupDic["SyncDeviceLinkEntityNamesKey"] = typeLis;
            writeBackList.Add(groupDic);

            xml = PListReadWrite.writeXml(writeBackList);
            return SendMessageGetReply(xml, true);//拿到联系人添加成功后的回复帧，Anchor信息
        }
        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="domain">与联系人关联的域，手机号,域名等</param>
        /// <param name="addContent">发送的联系人信息</param>
        private void PostAddExtraToContact(string domain, Dictionary<string, object> addContent, string newPidKey)
        {
            // Two change messages are built for one domain: the first carries a table of candidate
            // ids, the second carries the items numbered by increNum. Both share the same boolean
            // and flags, and they are sent in that order.
            string xml = null;
            List<object> writeBackList = new List<object>();
            writeBackList.Add("SDMessageProcessChanges");//标题
            writeBackList.Add("com.apple.Contacts");//添加信息记录


            List<object> pidsList = new List<object>();
            pidsList.Add("SDMessageProcessChanges");//标题
            pidsList.Add("com.apple.Contacts");//添加信息记录
            Dictionary<string, object> itemDic = new Dictionary<string, object>();
            Dictionary<string, object> pidsDic = new Dictionary<string, object>();

            #region 根据不同的域获取pid和排序规则
            string pidFormat = null;// PID = domainCode/pid/customModifierCode是否进行排序 0位固定域 1-label 2- rowid/自定义修饰码
            bool sortResult = true;
            // The number in each format matches that domain's SQLite property code, with IM using
            // 13. Dates are the only domain sent with false as the boolean.
            switch (domain)
            {
                case DOMAIN_EMAIL_ADDRESS:
                    pidFormat = "4/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_PHONE_NUMBER:
                    pidFormat = "3/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_STREET_ADDRESS:
                    pidFormat = "5/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_RELATED_NAME:
                    pidFormat = "23/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_IM:
                    pidFormat = "13/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_DATE:
                    pidFormat = "12/{0}/{1}";
                    sortResult = false;
                    break;
                case DOMAIN_URL:
                    pidFormat = "22/{0}/{1}";
                    sortResult = true;
                    break;
                default:
                    break;
            }
            #endregion
            {
                // InsertContact calls this with a single entry: the new contact's key paired with
                // that contact's whole domain dictionary.
                foreach (KeyValuePair<string, object> items in addContent)
                {
                    Dictionary<string, object> domainContact = (Dictionary<string, object>)((Dictionary<string, object>)addContent[items.Key])[domain];
                    string pids = null;
                    //先设一个上限为100个数据
                    for (int index = 0; index < 100; index++)
                    {
                        // A hundred candidate ids are made for the new contact, mapped to
                        // themselves; for phones of contact 123 they run from "3/123/0" to
                        // "3/123/99".
                        pids = string.Format(pidFormat, newPidKey, index);
                        pidsDic.Add(pids, pids);
                    }
                    // An empty domain returns before anything is sent, so no message goes out for
                    // it.
                    if (domainContact != null && domainContact.Keys.Count == 0)
                    {
                        return;
                    }
                    foreach (KeyValuePair<string, object> items2 in domainContact)
                    {
                        Dictionary<string, object> phonesValue = (Dictionary<string, object>)domainContact[items2.Key];

                        Dictionary<string, object> wideBackDic = new Dictionary<string, object>();
                        foreach (KeyValuePair<string, object> phonesValue2 in phonesValue)
                        {

                            // Each item's contact list is replaced by the new contact's id, and
                            // null fields are left out.
                            if (phonesValue2.Key == ITEM_CONTACT_KEY)
                            {
                                List<object> idList = new List<object>();
                                idList.Add(newPidKey);
                                wideBackDic[phonesValue2.Key] = idList;
                            }
                            else
                            {
                                object objValue = phonesValue2.Value;
                                if (objValue != null)
                                {
                                    wideBackDic[phonesValue2.Key] = objValue;
                                }
                            }
                        }
                        // Items are keyed "0", "1" and so on from increNum, which InsertContact
                        // set to 0 before this call.
                        string keys = string.Format("{0}", increNum);
                        increNum++;
                        itemDic[keys] = wideBackDic;
                    }
                }
                //添加PID相关数据
                writeBackList.Add(pidsDic);

                pidsList.Add(itemDic);

                writeBackList.Add(sortResult);//要发送的内容
                pidsList.Add(sortResult);

                Dictionary<string, object> groupDic = new Dictionary<string, object>();
                groupDic["SyncDeviceLinkAllRecordsOfPulledEntityTypeSentKey"] = true;
                List<object> typeLis = new List<object>();
                typeLis.Add(domain);
                groupDic["SyncDeviceLinkEntityNamesKey"] = typeLis;

                writeBackList.Add(groupDic);
                pidsList.Add(groupDic);

                //发送修改数据
                xml = PListReadWrite.writeXml(writeBackList);
                // Both replies are read and dropped.
                SendMessageGetReply(xml, true);

                //发送pid关联数据
                xml = PListReadWrite.writeXml(pidsList);
                SendMessageGetReply(xml, true);
            }
        }
        /// <summary>
        /// 修改联系人信息，只修改联系人
        /// </summary>
        /// <param name="modifyContent">联系人key和value</param>
        private void PostContact(Dictionary<string, object> modifyContent, Dictionary<string, object> orgPersionDic)
        {
            // Builds the main-record part of a modify. One record is sent for every entry in
            // modifyContent, built from that entry's DOMAIN_CONTACT fields.
            string xml = null;
            List<object> writeBackList = new List<object>();
            writeBackList.Add("SDMessageProcessChanges");//标题
            writeBackList.Add("com.apple.Contacts");//添加信息记录

            Dictionary<string, object> ContactContentDic = new Dictionary<string, object>();//修改
            foreach (KeyValuePair<string, object> items in modifyContent)
            {
                //只修改contact中的数据
                Dictionary<string, object> domainContent = (Dictionary<string, object>)modifyContent[items.Key];//修改信息
                Dictionary<string, object> orgContactInfo = new Dictionary<string, object>();//原信息
                Dictionary<string, object> orgContactContent = (Dictionary<string, object>)orgPersionDic[DOMAIN_CONTACT];
                Dictionary<string, object> modifyContactContent = (Dictionary<string, object>)domainContent[DOMAIN_CONTACT];
                // When the original has a main record, the sent record holds only the modify
                // record's non-null fields: a null drops that field, and original fields missing
                // from the modify record are not added. Each key is removed from the modify record
                // as it is copied, so that record is empty afterwards.
                if (orgContactContent != null)
                {
                    if (modifyContactContent != null)
                    {
                        foreach (string key in modifyContactContent.Keys.ToList())
                        {
                            object valueObj = modifyContactContent[key];
                            if (valueObj != null)
                            {
                                orgContactInfo[key] = valueObj;
                            }
                            else
                            {
                                //删除该数据
                            }
                            modifyContactContent.Remove(key);
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, object> items2 in orgContactContent)
                    {
                        //Key存在
                        if (modifyContactContent.ContainsKey(items2.Key))
                        {
                            object valueObj = modifyContactContent[items2.Key];
                            if (valueObj != null)
                            {
                                orgContactInfo[items2.Key] = valueObj;
                            }
                            else
                            {
                                //删除该数据
                            }
                            modifyContactContent.Remove(items2.Key);
                        }
                        else
                        {
                            orgContactInfo[items2.Key] = orgContactContent[items2.Key];
                        }
                    }
                    //在此检查是否修改的值中还有剩余内容，剩余为pid为key的修改内容的国家地区类型，IM,日期，URL类型，还有已有的pid，需将其添加到修改的对象中
                    if (modifyContactContent.Keys.Count() > 0)
                    {
                        foreach (KeyValuePair<string, object> items2 in modifyContactContent)
                        {
                            orgContactInfo[items2.Key] = modifyContactContent[items2.Key];
                        }
                    }
                }
                // Each entry's record is sent under the entry's own key.
                ContactContentDic[items.Key] = orgContactInfo;
            }
            //附加信息
            writeBackList.Add(ContactContentDic);//要发送的内容
            writeBackList.Add(true);
            Dictionary<string, object> groupDic = new Dictionary<string, object>();
            groupDic["SyncDeviceLinkAllRecordsOfPulledEntityTypeSentKey"] = true;
            List<object> typeLis = new List<object>();
            typeLis.Add(DOMAIN_CONTACT);
            typeLis.Add("com.apple.contacts.Group");
            groupDic["SyncDeviceLinkEntityNamesKey"] = typeLis;
            writeBackList.Add(groupDic);

            xml = PListReadWrite.writeXml(writeBackList);

            // The reply is read and dropped.
            SendMessageGetReply(xml, true);//拿到联系人添加成功后的回复帧，Anchor信息
        }

        /// <summary>
        /// 根据不同的域名修改相关信息
        /// </summary>
        /// <param name="domain">域名</param>
        private void PostModifyMessageToDevice(string domain, Dictionary<string, object> modifyContent, Dictionary<string, object> orgPersionDic)
        {
            // Sends one domain's full new content for the contacts in modifyContent, as the same
            // pair of messages PostAddExtraToContact uses: candidate ids first, numbered items
            // second.
            string xml = null;
            List<object> writeBackList = new List<object>();
            writeBackList.Add("SDMessageProcessChanges");//标题
            writeBackList.Add("com.apple.Contacts");//添加信息记录

            List<object> pidsList = new List<object>();
            pidsList.Add("SDMessageProcessChanges");//标题
            pidsList.Add("com.apple.Contacts");//添加信息记录
            Dictionary<string, object> itemDic = new Dictionary<string, object>();
            Dictionary<string, object> pidsDic = new Dictionary<string, object>();

            #region 根据不同的域获取pid和排序规则
            string pidFormat = null;// PID = domainCode/pid/customModifierCode是否进行排序 0位固定域 1-label 2- rowid/自定义修饰码
            bool sortResult = true;
            switch (domain)
            {
                case DOMAIN_EMAIL_ADDRESS:
                    pidFormat = "4/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_PHONE_NUMBER:
                    pidFormat = "3/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_STREET_ADDRESS:
                    pidFormat = "5/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_RELATED_NAME:
                    pidFormat = "23/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_IM:
                    pidFormat = "13/{0}/{1}";
                    sortResult = true;
                    break;
                case DOMAIN_DATE:
                    pidFormat = "12/{0}/{1}";
                    sortResult = false;
                    break;
                case DOMAIN_URL:
                    pidFormat = "22/{0}/{1}";
                    sortResult = true;
                    break;
                default:
                    break;
            }
            #endregion
            {
                // orgPersionDic is a single contact's dictionary, so every entry of modifyContent
                // is compared against the same original domain.
                foreach (KeyValuePair<string, object> modifyItems in modifyContent)
                {
                    Dictionary<string, object> modifyContacts = (Dictionary<string, object>)modifyContent[modifyItems.Key];
                    Dictionary<string, object> orgContacts = (Dictionary<string, object>)orgPersionDic[domain];
                    Dictionary<string, object> modifyContact = (Dictionary<string, object>)modifyContacts[domain];
                    string pids = null;
                    //先设一个上限为100个数据
                    for (int index = 0; index < 100; index++)
                    {
                        // Candidate ids are built from each entry's key; for emails of contact 5
                        // they run from "4/5/0" to "4/5/99".
                        pids = string.Format(pidFormat, modifyItems.Key, index);
                        pidsDic.Add(pids, pids);
                    }
                    // Every original item is resent. Modified items are merged with their
                    // originals, untouched ones go as they were, and each key is removed from the
                    // modify domain once handled.
                    if (orgContacts != null && orgContacts.Keys.Count > 0 || modifyContact.Keys.Count() == 0)
                    {
                        foreach (string contactKey in orgContacts.Keys.ToList())
                        {
                            string keys = string.Format("{0}", increNum);
                            if (modifyContact.ContainsKey(contactKey))//需要修改的域  数据中存在	修改数据
                            {
                                Dictionary<string, object> orgDomainInfo = (Dictionary<string, object>)orgContacts[contactKey];//修改前的域内容

                                Dictionary<string, object> innerModifyDomainInfo = (Dictionary<string, object>)modifyContact[contactKey];//修改后的内容

                                if (innerModifyDomainInfo != null && innerModifyDomainInfo.Keys.Count() > 0)
                                {
                                    Dictionary<string, object> listinfo = new Dictionary<string, object>();
                                    if (orgDomainInfo != null)
                                    {
                                        // Only field names the original item has are carried over.
                                        // A non-null modified value replaces the original, a null
                                        // drops the field, and other original fields are kept. A
                                        // field that exists only in the modified item is not
                                        // copied.
                                        foreach (string orgDomainKey in orgDomainInfo.Keys.ToList())
                                        {
                                            if (innerModifyDomainInfo.ContainsKey(orgDomainKey))
                                            {
                                                object valueObj = innerModifyDomainInfo[orgDomainKey];
                                                if (valueObj != null)
                                                {
                                                    listinfo[orgDomainKey] = valueObj;
                                                }
                                                else
                                                {
                                                    //删除该数据
                                                }
                                                innerModifyDomainInfo.Remove(orgDomainKey);
                                            }
                                            else
                                            {
                                                listinfo[orgDomainKey] = orgDomainInfo[orgDomainKey];
                                                innerModifyDomainInfo.Remove(orgDomainKey);
                                            }
                                        }
                                        // The merged item takes the next number. With originals A
                                        // and B, A modified, and a new item C left in
                                        // modifyContact, increNum starting at 0 gives "0" for
                                        // merged A, "1" for B and "2" for C.
                                        itemDic[keys] = listinfo;
                                        increNum++;
                                    }
                                }
                                else if (innerModifyDomainInfo.Keys.Count() > 0)
                                {
                                    itemDic[keys] = innerModifyDomainInfo;
                                    increNum++;
                                }
                            }
                            else//需要修改的域  数据中  不存在
                            {
                                // An original item absent from the modification is resent
                                // unchanged, unless it is empty, in which case it is left out.
                                Dictionary<string, object> listinfo = (Dictionary<string, object>)orgContacts[contactKey];
                                if (listinfo != null && listinfo.Keys.Count() > 0)
                                {
                                    Dictionary<string, object> wirteBackMessageDetail = listinfo;
                                    itemDic[keys] = wirteBackMessageDetail;
                                    increNum++;
                                }
                            }
                            //删除修改的字典数据，剩下的就是以为PID为Key的数据

                            modifyContact.Remove(contactKey);
                        }
                    }

                    //附加 重写剩余修改的内容，该种情况是原始数据key不存在
                    if (modifyContact != null && modifyContact.Keys.Count() > 0)
                    {
                        // Items left in the modify domain had no original with the same key. They
                        // are added as new items after the resent ones.
                        foreach (KeyValuePair<string, object> item2 in modifyContact)
                        {
                            string keys = string.Format("{0}", increNum);
                            increNum++;
                            itemDic[keys] = modifyContact[item2.Key];
                        }
                    }
                }
                //添加PID相关数据
                writeBackList.Add(pidsDic);

                // The candidate ids and the items go in separate messages, in that order, as in
                // PostAddExtraToContact.
                pidsList.Add(itemDic);

                writeBackList.Add(sortResult);//要发送的内容
                pidsList.Add(sortResult);

                Dictionary<string, object> groupDic = new Dictionary<string, object>();
                groupDic["SyncDeviceLinkAllRecordsOfPulledEntityTypeSentKey"] = true;
                List<object> typeLis = new List<object>();
                typeLis.Add(domain);
                groupDic["SyncDeviceLinkEntityNamesKey"] = typeLis;

                writeBackList.Add(groupDic);
                pidsList.Add(groupDic);

                //发送修改数据
                xml = PListReadWrite.writeXml(writeBackList);

                // Both replies are read and dropped.
                SendMessageGetReply(xml, true);

                //发送pid关联数据
                xml = PListReadWrite.writeXml(pidsList);

                SendMessageGetReply(xml, true);
            }
        }

        /// <summary>
        /// 要删除的数据ID
        /// </summary>
        /// <param name="ContactIDList">要删除的数据ID</param>
        private void PostDelData(List<object> ContactIDList)
        {
            // Each id to delete maps to the placeholder string. The message is sent without
            // waiting for a reply, and the closing handshake in DelContract follows it.
            string xml = null;
            List<object> writeBackList = new List<object>();
            writeBackList.Add("SDMessageProcessChanges");
            writeBackList.Add("com.apple.Contacts");//联系人

            Dictionary<string, object> itemDic = new Dictionary<string, object>();
            foreach (object item in ContactIDList)//代表需要修改的数据ID数组
            {
                itemDic[item.ToString()] = "___EmptyParameterString___";
            }
            writeBackList.Add(itemDic);
            writeBackList.Add(true);
            Dictionary<string, object> groupDic = new Dictionary<string, object>();
            groupDic["SyncDeviceLinkAllRecordsOfPulledEntityTypeSentKey"] = true;
            List<object> typeLis = new List<object>();

            typeLis.Add(DOMAIN_CONTACT);
            typeLis.Add("com.apple.contacts.Group");

            groupDic["SyncDeviceLinkEntityNamesKey"] = typeLis;

            writeBackList.Add(groupDic);
            xml = PListReadWrite.writeXml(writeBackList);

            SendMessageGetReply(xml, false);
        }

        /// <summary>
        /// 通过iPhone管理器获取通讯录数据库文件
        /// </summary>
        /// <param name="cacheFilePath">保存文件的本地路径 包含文件名</param>
        private bool GetContactSqlite(string cacheFilePath)
        {
            // Returns false without a device handle. Success means only that the archive file
            // exists after the relay request for UserDatabases. The cache folder is recreated
            // before the first attempt, so that file can only come from a request made in this
            // run.
            bool isSucess = false;
            if (iPhone != null)
            {
                IPhoneConnector.FileRelayService fileService = iPhone.CreateFileRelay();
                fileService.GetFiles("UserDatabases", cacheFilePath);
                fileService.StopFileRelayService();
                if (File.Exists(cacheFilePath))
                {
                    isSucess = true;
                }
                else
                {
                    isSucess = false;
                }
            }
            return isSucess;
        }

        /// <summary>
        /// 根据联系人ID查询联系人
        /// </summary>
        /// <param name="contactID">联系人ID</param>
        /// <returns></returns>
        private Dictionary<string, object> QueryContact(int contactID)
        {
            // Returns an empty dictionary when the connection is not open or no ABPerson row has
            // that ROWID. Otherwise its DOMAIN_CONTACT entry holds the row's non-empty fields
            // under the RECORD_ names.
            Dictionary<string, object> contactInfo = new Dictionary<string, object>();
            if (_addressBookConnection.State == ConnectionState.Open)
            {
                // Columns are read by their position in this select list: 1 first, 2 last, 3
                // middle, 4 first phonetic, 6 last phonetic, 7 organization, 8 department, 9 note,
                // 11 birthday, 12 job title, 13 nickname, 14 prefix and 15 suffix. Positions 0, 5
                // and 10 are not read, and changing the list shifts these indexes.
                using (SQLiteCommand cmd = new SQLiteCommand("select ROWID,First,Last,Middle,FirstPhonetic,MiddlePhonetic,LastPhonetic,Organization,Department,Note,Kind,Birthday,JobTitle,Nickname,Prefix,Suffix from ABPerson where ROWID=@rowid;", _addressBookConnection))
                {
                    cmd.Parameters.AddWithValue("@rowid", contactID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        Dictionary<string, object> contactBasicInfo = null;
                        while (reader.Read())
                        {
                            contactBasicInfo = new Dictionary<string, object>();
                            contactBasicInfo[RECORD_ENTITY_NAME] = DOMAIN_CONTACT;
                            string firstName = reader.IsDBNull(1)
                                ? ""
                                : reader.GetString(1);
                            if (!string.IsNullOrEmpty(firstName))
                            {
                                contactBasicInfo[RECORD_FIRST_NAME] = firstName;
                            }
                            string lastName = reader.IsDBNull(2)
                                ? ""
                                : reader.GetString(2);
                            if (!string.IsNullOrEmpty(lastName))
                            {
                                contactBasicInfo[RECORD_LAST_NAME] = lastName;
                            }
                            string middleName = reader.IsDBNull(3)
                                ? ""
                                : reader.GetString(3);
                            if (!string.IsNullOrEmpty(middleName))
                            {
                                contactBasicInfo[RECORD_MIDDLE_NAME] = middleName;
                            }
                            string firstPhonetic = reader.IsDBNull(4)
                                ? ""
                                : reader.GetString(4);
                            if (!string.IsNullOrEmpty(firstPhonetic))
                            {
                                contactBasicInfo[RECORD_FIRST_NAME_YOMI] = firstPhonetic;
                            }
                            string lastPhonetic = reader.IsDBNull(6)
                                ? ""
                                : reader.GetString(6);
                            if (!string.IsNullOrEmpty(lastPhonetic))
                            {
                                contactBasicInfo[RECORD_LAST_NAME_YOMI] = lastPhonetic;
                            }
                            string company = reader.IsDBNull(7)
                                ? ""
                                : reader.GetString(7);
                            if (!string.IsNullOrEmpty(company))
                            {
                                contactBasicInfo[RECORD_COMPANY_NAME] = company;
                            }
                            string department = reader.IsDBNull(8)
                                ? ""
                                : reader.GetString(8);
                            if (!string.IsNullOrEmpty(department))
                            {
                                contactBasicInfo[RECORD_DEPARTMENT] = department;
                            }
                            string note = reader.IsDBNull(9)
                                ? ""
                                : reader.GetString(9);
                            if (!string.IsNullOrEmpty(note))
                            {
                                contactBasicInfo[RECORD_NOTES] = note;
                            }
                            //Kind
                            string birthday = reader.IsDBNull(11)
                                ? ""
                                : reader.GetString(11);
                            if (!string.IsNullOrEmpty(birthday))
                            {
                                //解析时间格式
                                double birSeconds = Convert.ToDouble(birthday);
                                // The birthday is a number of seconds. A negative value is added
                                // to the helper's time for 0, so -86400 gives one day before it. A
                                // positive value is cut to whole seconds and converted directly.
                                DateTime birDateTime = birSeconds < 0
                                    ? DataAccess.Parsers.Helpers.GetDateTimeFromTimeStamp(0).AddSeconds(birSeconds)
                                    : DataAccess.Parsers.Helpers.GetDateTimeFromTimeStamp((uint)birSeconds);
                                contactBasicInfo[RECORD_BIRTHDAY] = birDateTime;
                            }
                            string job = reader.IsDBNull(12)
                                ? ""
                                : reader.GetString(12);
                            if (!string.IsNullOrEmpty(job))
                            {
                                contactBasicInfo[RECORD_JOB_NAME] = job;
                            }
                            string nickName = reader.IsDBNull(13)
                                ? ""
                                : reader.GetString(13);
                            if (!string.IsNullOrEmpty(nickName))
                            {
                                contactBasicInfo[RECORD_NICK_NAME] = nickName;
                            }
                            string prefix = reader.IsDBNull(14)
                                ? ""
                                : reader.GetString(14);
                            if (!string.IsNullOrEmpty(prefix))
                            {
                                // The prefix column is stored under RECORD_TITLE.
                                contactBasicInfo[RECORD_TITLE] = prefix;
                            }
                            string suffix = reader.IsDBNull(15)
                                ? ""
                                : reader.GetString(15);
                            if (!string.IsNullOrEmpty(suffix))
                            {
                                contactBasicInfo[RECORD_SUFFIX] = suffix;
                            }
                            contactInfo[DOMAIN_CONTACT] = contactBasicInfo;
                        }
                    }
                }
            }
            //获取联系人头像数据
            if (contactInfo != null && contactInfo.ContainsKey(DOMAIN_CONTACT))
            {
                // The image is added only when a main record was read and has no image yet. The
                // value ExecuteScalar returns is stored as it is.
                Dictionary<string, object> contactInfo1 = (contactInfo[DOMAIN_CONTACT] as Dictionary<string, object>);
                if (contactInfo1 != null && !contactInfo1.ContainsKey(RECORD_IMAGE))
                {
                    object image = GetContactImage(contactID);
                    if (image != null)
                    {
                        contactInfo1.Add(RECORD_IMAGE, image);
                    }
                }
            }
            return contactInfo;
        }

        /// <summary>
        /// 查询Contact图片
        /// </summary>
        /// <param name="ContactRowID">图片对应的联系人ID</param>
        /// <returns></returns>
        private object GetContactImage(int ContactRowID)
        {
            // Reads the data column of the first ABFullSizeImage row for the contact. The result
            // is null when the images connection is not open or no row matches.
            object obj = null;
            // When the images database was not found the connection is null, and no image is
            // read.
            if (_addressBookImagesConnection != null && _addressBookImagesConnection.State == ConnectionState.Open)
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("SELECT data FROM ABFullSizeImage WHERE record_id =@record_id");
                using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), _addressBookImagesConnection))
                {
                    cmd.Parameters.AddWithValue("@record_id", ContactRowID);
                    obj = cmd.ExecuteScalar();
                }
            }
            return obj;
        }

        /// <summary>
        /// 比较街区是否相似
        /// </summary>
        /// <param name="streetAddressDicKey">联系人ID</param>
        /// <param name="allStreetAddressDic">相似资料</param>
        /// <returns></returns>
        private List<object> CompareStreetAddress(string streetAddressDicKey, Dictionary<string, object> allStreetAddressDic)
        {
            // Returns the keys of the other items in the domain whose country, city, country code,
            // state, postal code and street all equal this item's, with missing parts counted as
            // empty text. The item itself is never listed, and the comparison is exact and
            // case-sensitive.
            List<object> reptPidsList = new List<object>();
            Dictionary<string, object> streetAddressDic = (Dictionary<string, object>)allStreetAddressDic[streetAddressDicKey];
            string sCountry = null;
            string sCity = null;
            string sCountryCode = null;
            string sState = null;
            string sPostalCode = null;
            string sStreet = null;
            if (streetAddressDic.ContainsKey(ITEM_COUNTRY_KEY))
            {
                sCountry = streetAddressDic[ITEM_COUNTRY_KEY].ToString();
            }
            else
            {
                sCountry = "";
            }
            if (streetAddressDic.ContainsKey(ITEM_CITY_KEY))
            {
                sCity = streetAddressDic[ITEM_CITY_KEY].ToString();
            }
            else
            {
                sCity = "";
            }
            if (streetAddressDic.ContainsKey(ITEM_COUNTRY_CODE_KEY))
            {
                sCountryCode = streetAddressDic[ITEM_COUNTRY_CODE_KEY].ToString();
            }
            else
            {
                sCountryCode = "";
            }
            if (streetAddressDic.ContainsKey(ITEM_STATE_KEY))
            {
                sState = streetAddressDic[ITEM_STATE_KEY].ToString();
            }
            else
            {
                sState = "";
            }
            if (streetAddressDic.ContainsKey(ITEM_POSTAL_CODE_KEY))
            {
                sPostalCode = streetAddressDic[ITEM_POSTAL_CODE_KEY].ToString();
            }
            else
            {
                sPostalCode = "";
            }
            if (streetAddressDic.ContainsKey(ITEM_STREET_KEY))
            {
                sStreet = streetAddressDic[ITEM_STREET_KEY].ToString();
            }
            else
            {
                sStreet = "";
            }
            foreach (KeyValuePair<string, object> items in allStreetAddressDic)
            {
                string country = null;
                string city = null;
                string countryCode = null;
                string state = null;
                string postalCode = null;
                string street = null;
                Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                if (value.ContainsKey(ITEM_COUNTRY_KEY))
                {
                    country = value[ITEM_COUNTRY_KEY].ToString();
                }
                else
                {
                    country = "";
                }
                if (value.ContainsKey(ITEM_CITY_KEY))
                {
                    city = value[ITEM_CITY_KEY].ToString();
                }
                else
                {
                    city = "";
                }
                if (value.ContainsKey(ITEM_COUNTRY_CODE_KEY))
                {
                    countryCode = value[ITEM_COUNTRY_CODE_KEY].ToString();
                }
                else
                {
                    countryCode = "";
                }
                if (value.ContainsKey(ITEM_STATE_KEY))
                {
                    state = value[ITEM_STATE_KEY].ToString();
                }
                else
                {
                    state = "";
                }
                if (value.ContainsKey(ITEM_POSTAL_CODE_KEY))
                {
                    postalCode = value[ITEM_POSTAL_CODE_KEY].ToString();
                }
                else
                {
                    postalCode = "";
                }
                if (value.ContainsKey(ITEM_STREET_KEY))
                {
                    street = value[ITEM_STREET_KEY].ToString();
                }
                else
                {
                    street = "";
                }
                if (sCountry == country && sCity == city && sCountryCode == countryCode && sState == state && sPostalCode == postalCode && sStreet == street && items.Key != streetAddressDicKey)
                {
                    reptPidsList.Add(items.Key);
                }

            }
            return reptPidsList;
        }
        /// <summary>
        /// 比较领域类型
        /// </summary>
        /// <param name="imDicKey">联系人ID</param>
        /// <param name="allIMDic">相似资料</param>
        /// <returns></returns>
        private List<object> CompareIM(string imDicKey, Dictionary<string, object> allIMDic)
        {
            // Same pattern, comparing service and user only. Two items with the same service and
            // user but different labels count as repeats.
            List<object> reptPidsList = new List<object>();
            Dictionary<string, object> imDic = (Dictionary<string, object>)allIMDic[imDicKey];
            string serviceInfo = null;
            string userInfo = null;
            if (imDic.ContainsKey(ITEM_SERVICE_KEY))
            {
                serviceInfo = imDic[ITEM_SERVICE_KEY].ToString();
            }
            else
            {
                serviceInfo = "";
            }
            if (imDic.ContainsKey(ITEM_USER_KEY))
            {
                userInfo = imDic[ITEM_USER_KEY].ToString();
            }
            else
            {
                userInfo = "";
            }
            foreach (KeyValuePair<string, object> items in allIMDic)
            {
                string service0Info = null;
                string user0Info = null;
                Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                if (value.ContainsKey(ITEM_SERVICE_KEY))
                {
                    service0Info = value[ITEM_SERVICE_KEY].ToString();
                }
                else
                {
                    service0Info = "";
                }
                if (value.ContainsKey(ITEM_USER_KEY))
                {
                    user0Info = value[ITEM_USER_KEY].ToString();
                }
                else
                {
                    user0Info = "";
                }
                if (serviceInfo == service0Info && userInfo == user0Info && items.Key != imDicKey)
                {
                    reptPidsList.Add(items.Key);
                }

            }
            return reptPidsList;
        }
        /// <summary>
        /// 比较URL冗余数据
        /// </summary>
        /// <param name="urlDicKey">URLKEY</param>
        /// <param name="allURLDic">URL冗余内容</param>
        /// <returns>冗余资料的PIDS</returns>
        private List<object> CompareURL(string urlDicKey, Dictionary<string, object> allURLDic)
        {
            // Returns the keys of other URL items with equal value text; labels are not compared.
            List<object> reptPidsList = new List<object>();
            Dictionary<string, object> urlDic = (Dictionary<string, object>)allURLDic[urlDicKey];
            string urlService = null;
            string urlUser = null;
            if (urlDic.ContainsKey(ITEM_VALUE_KEY))
            {
                urlService = urlDic[ITEM_VALUE_KEY].ToString();
            }
            else
            {
                urlService = "";
            }
            if (urlDic.ContainsKey(ITEM_USER_KEY))
            {
                urlUser = urlDic[ITEM_USER_KEY].ToString();
            }
            else
            {
                urlUser = "";
            }


            foreach (KeyValuePair<string, object> items in allURLDic)
            {
                string url0Service = null;
                string url0User = null;
                Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                if (value.ContainsKey(ITEM_VALUE_KEY))
                {
                    url0Service = value[ITEM_VALUE_KEY].ToString();
                }
                else
                {
                    url0Service = "";
                }
                if (value.ContainsKey(ITEM_USER_KEY))
                {
                    url0User = value[ITEM_USER_KEY].ToString();
                }
                else
                {
                    url0User = "";
                }
                // URL entries are compared on their value; they have no user field, so that part
                // always agrees.
                if (urlService == url0Service && urlUser == url0User && items.Key != urlDicKey)
                {
                    reptPidsList.Add(items.Key);
                }

            }
            return reptPidsList;
        }

        /// <summary>
        /// 判断值是否相同
        /// </summary>
        /// <param name="checkKey"></param>
        /// <param name="allDomainDic"></param>
        /// <returns></returns>
        private List<object> CompareDomain(string checkKey, Dictionary<string, object> allDomainDic)
        {
            // Used for phones, emails, related names and dates. Only the value text is compared,
            // and labels are ignored. Dates compare through their ToString text, and items without
            // a value all match one another.
            List<object> reptPidsList = new List<object>();
            Dictionary<string, object> urlDic = (Dictionary<string, object>)allDomainDic[checkKey];
            string urlService = null;
            if (urlDic.ContainsKey(ITEM_VALUE_KEY))
            {
                urlService = urlDic[ITEM_VALUE_KEY].ToString();
            }
            else
            {
                urlService = "";
            }

            foreach (KeyValuePair<string, object> items in allDomainDic)
            {
                string url0Service = null;
                Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                if (value.ContainsKey(ITEM_VALUE_KEY))
                {
                    url0Service = value[ITEM_VALUE_KEY].ToString();
                }
                else
                {
                    url0Service = "";
                }
                if (url0Service.Equals(urlService) && items.Key != checkKey)
                {
                    reptPidsList.Add(items.Key);
                }

            }
            return reptPidsList;
        }

        /// <summary>
        /// 判断item是否在domain中存在
        /// </summary>
        /// <param name="item">子项</param>
        /// <param name="mainDomain">需要检查的域</param>
        /// <param name="domainName">域名字</param>
        /// <returns></returns>
        private bool CheckItemInMainDomian(Dictionary<string, object> item, Dictionary<string, object> mainDomain, string domainName)
        {
            // Reports whether item equals some item of mainDomain, using the same field sets as
            // the four redundancy comparers and choosing them by domain name. Returns false for a
            // null or empty domain and stops at the first match.
            bool isContains = false;
            if (mainDomain != null)
            {
                if (domainName == DOMAIN_STREET_ADDRESS)
                {
                    string sCountry = null;
                    string sCity = null;
                    string sCountryCode = null;
                    string sState = null;
                    string sPostalCode = null;
                    string sStreet = null;
                    if (item.ContainsKey(ITEM_COUNTRY_KEY))
                    {
                        sCountry = item[ITEM_COUNTRY_KEY].ToString();
                    }
                    else
                    {
                        sCountry = "";
                    }
                    if (item.ContainsKey(ITEM_CITY_KEY))
                    {
                        sCity = item[ITEM_CITY_KEY].ToString();
                    }
                    else
                    {
                        sCity = "";
                    }
                    if (item.ContainsKey(ITEM_COUNTRY_CODE_KEY))
                    {
                        sCountryCode = item[ITEM_COUNTRY_CODE_KEY].ToString();
                    }
                    else
                    {
                        sCountryCode = "";
                    }
                    if (item.ContainsKey(ITEM_STATE_KEY))
                    {
                        sState = item[ITEM_STATE_KEY].ToString();
                    }
                    else
                    {
                        sState = "";
                    }
                    if (item.ContainsKey(ITEM_POSTAL_CODE_KEY))
                    {
                        sPostalCode = item[ITEM_POSTAL_CODE_KEY].ToString();
                    }
                    else
                    {
                        sPostalCode = "";
                    }
                    if (item.ContainsKey(ITEM_STREET_KEY))
                    {
                        sStreet = item[ITEM_STREET_KEY].ToString();
                    }
                    else
                    {
                        sStreet = "";
                    }
                    foreach (KeyValuePair<string, object> items in mainDomain)
                    {
                        string country = null;
                        string city = null;
                        string countryCode = null;
                        string state = null;
                        string postalCode = null;
                        string street = null;
                        Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                        if (value.ContainsKey(ITEM_COUNTRY_KEY))
                        {
                            country = value[ITEM_COUNTRY_KEY].ToString();
                        }
                        else
                        {
                            country = "";
                        }
                        if (value.ContainsKey(ITEM_CITY_KEY))
                        {
                            city = value[ITEM_CITY_KEY].ToString();
                        }
                        else
                        {
                            city = "";
                        }
                        if (value.ContainsKey(ITEM_COUNTRY_CODE_KEY))
                        {
                            countryCode = value[ITEM_COUNTRY_CODE_KEY].ToString();
                        }
                        else
                        {
                            countryCode = "";
                        }
                        if (value.ContainsKey(ITEM_STATE_KEY))
                        {
                            state = value[ITEM_STATE_KEY].ToString();
                        }
                        else
                        {
                            state = "";
                        }
                        if (value.ContainsKey(ITEM_POSTAL_CODE_KEY))
                        {
                            postalCode = value[ITEM_POSTAL_CODE_KEY].ToString();
                        }
                        else
                        {
                            postalCode = "";
                        }
                        if (value.ContainsKey(ITEM_STREET_KEY))
                        {
                            street = value[ITEM_STREET_KEY].ToString();
                        }
                        else
                        {
                            street = "";
                        }
                        // All six address parts must agree, with missing parts counted as empty
                        // text.
                        if (sCountry == country && sCity == city && sCountryCode == countryCode && sState == state && sPostalCode == postalCode && sStreet == street)
                        {
                            isContains = true;
                            break;
                        }

                    }
                }
                else if (domainName == DOMAIN_IM)
                {
                    string serviceInfo = null;
                    string userInfo = null;
                    if (item.ContainsKey(ITEM_SERVICE_KEY))
                    {
                        serviceInfo = item[ITEM_SERVICE_KEY].ToString();
                    }
                    else
                    {
                        serviceInfo = "";
                    }
                    if (item.ContainsKey(ITEM_USER_KEY))
                    {
                        userInfo = item[ITEM_USER_KEY].ToString();
                    }
                    else
                    {
                        userInfo = "";
                    }
                    foreach (KeyValuePair<string, object> items in mainDomain)
                    {
                        string service0Info = null;
                        string user0Info = null;
                        Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                        if (value.ContainsKey(ITEM_SERVICE_KEY))
                        {
                            service0Info = value[ITEM_SERVICE_KEY].ToString();
                        }
                        else
                        {
                            service0Info = "";
                        }
                        if (value.ContainsKey(ITEM_USER_KEY))
                        {
                            user0Info = value[ITEM_USER_KEY].ToString();
                        }
                        else
                        {
                            user0Info = "";
                        }
                        // IM items match on service and user, as in CompareIM.
                        if (serviceInfo == service0Info && userInfo == user0Info)
                        {
                            isContains = true;
                            break;
                        }

                    }
                }
                else if (domainName == DOMAIN_URL)
                {
                    // URL check on value and user, as in CompareURL.
                    string urlService = null;
                    string urlUser = null;
                    if (item.ContainsKey(ITEM_VALUE_KEY))
                    {
                        urlService = item[ITEM_VALUE_KEY].ToString();
                    }
                    else
                    {
                        urlService = "";
                    }
                    if (item.ContainsKey(ITEM_USER_KEY))
                    {
                        urlUser = item[ITEM_USER_KEY].ToString();
                    }
                    else
                    {
                        urlUser = "";
                    }
                    foreach (KeyValuePair<string, object> items in mainDomain)
                    {
                        string url0Service = null;
                        string url0User = null;
                        Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                        if (value.ContainsKey(ITEM_VALUE_KEY))
                        {
                            url0Service = value[ITEM_VALUE_KEY].ToString();
                        }
                        else
                        {
                            url0Service = "";
                        }
                        if (value.ContainsKey(ITEM_USER_KEY))
                        {
                            url0User = value[ITEM_USER_KEY].ToString();
                        }
                        else
                        {
                            url0User = "";
                        }
                        if (urlService == url0Service && urlUser == url0User)
                        {
                            isContains = true;
                            break;
                        }

                    }
                }
                else
                {
                    // Every other domain compares the value text alone, as in CompareDomain.
                    string urlService = null;
                    if (item.ContainsKey(ITEM_VALUE_KEY))
                    {
                        urlService = item[ITEM_VALUE_KEY].ToString();
                    }
                    else
                    {
                        urlService = "";
                    }

                    foreach (KeyValuePair<string, object> items in mainDomain)
                    {
                        string url0Service = null;
                        Dictionary<string, object> value = (Dictionary<string, object>)items.Value;
                        if (value.ContainsKey(ITEM_VALUE_KEY))
                        {
                            url0Service = value[ITEM_VALUE_KEY].ToString();
                        }
                        else
                        {
                            url0Service = "";
                        }
                        if (urlService == url0Service)
                        {
                            isContains = true;
                            break;
                        }

                    }
                    //判断value是否相等
                }
            }
            return isContains;
        }
        #endregion
    }
}

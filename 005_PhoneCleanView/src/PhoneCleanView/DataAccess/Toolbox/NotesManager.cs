using IPhoneConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.Plist;

namespace PhoneCleanView.DataAccess.Toolbox
{
    /// <summary>
    /// Reads and deletes the notes on the device through the mobile sync service (data class
    /// com.apple.Notes), in the same message order as CalendarsManager. AllNotesDic maps each note
    /// ID to its record (subject, contents, dateModified...).
    /// </summary>
    public class NotesManager
    {
        public const string DATA_CLASS_NOTES = "com.apple.Notes";
        public const string NOTES_ENTITY_NAME = "com.apple.syncservices.RecordEntityName";
        public const string DOMAIN_NOTE = "com.apple.notes.Note";

        private IPhone iPhone;
        private MobileSyncService mobieSync = null;
        private Dictionary<string, object> _allNotesDic = new Dictionary<string, object>();

        public bool IsValid { get; set; }

        public Dictionary<string, object> AllNotesDic
        {
            get { return _allNotesDic; }
            set { _allNotesDic = value; }
        }

        public NotesManager(IPhone iphone)
        {
            iPhone = iphone;
        }

        public void OpenMobileSync()
        {
            // Without a sync service, every message returns null and the read and delete loops end
            // at once.
            mobieSync = iPhone != null ? iPhone.CreateMobileSync() : null;
            IsValid = mobieSync != null;
        }

        public void CloseMobileSync()
        {
            if (mobieSync != null)
            {
                // IsValid is cleared only when a service was open.
                mobieSync.StopMobileSyncService();
                IsValid = false;
            }
        }

        /// <summary>
        /// False when the notes are kept in iCloud: then they are not synced to this computer.
        /// </summary>
        public bool CheckNotesValid()
        {
            // A missing data_sync value, a missing Notes entry, or an unreadable one all count as
            // valid.
            string rstString = iPhone.CopyValueForStr(null, "com.apple.mobile.data_sync");
            if (string.IsNullOrEmpty(rstString))
            {
                return true;
            }
            Dictionary<string, object> dataSync = PListReadWrite.readPlist(System.Text.Encoding.UTF8.GetBytes(rstString)) as Dictionary<string, object>;
            if (dataSync == null || !dataSync.ContainsKey("Notes"))
            {
                return true;
            }
            Dictionary<string, object> notes = dataSync["Notes"] as Dictionary<string, object>;
            if (notes == null)
            {
                return true;
            }
            // Either list naming "iCloud" is enough to mark the notes as not synced here.
            foreach (string key in new string[] { "AccountNames", "Sources" })
            {
                List<object> names = notes.ContainsKey(key) ? notes[key] as List<object> : null;
                if (names != null && names.Contains("iCloud"))
                {
                    return false;
                }
            }
            return true;
        }

        public void QueryAllNotes()
        {
            AllNotesDic.Clear();
            // Order: version exchange, start syncing the data class, ask for all records, then
            // acknowledge batch by batch. FinishSession ends the session.
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "DLMessageVersionExchange", "DLVersionsOk", 100 }));
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "SDMessageSyncDataClassWithDevice", DATA_CLASS_NOTES, "---",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 106, "___EmptyParameterString___" }));
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "SDMessageGetAllRecordsFromDevice", DATA_CLASS_NOTES }));
            string acknowledge = PListReadWrite.writeXml(new List<object> { "SDMessageAcknowledgeChangesFromDevice", DATA_CLASS_NOTES });
            // Each acknowledge returns the next batch of records. The loop stops at the ready
            // message, at no reply or an empty one, or at a reply with no dictionary.
            while (true)
            {
                List<object> replyObj = SendMessageGetReply(acknowledge);
                if (replyObj == null || replyObj.Count == 0 || replyObj[0].ToString().Trim() == "SDMessageDeviceReadyToReceiveChanges")
                {
                    break;
                }
                Dictionary<string, object> records = GetDictionaryFromReply(replyObj);
                if (records == null)
                {
                    break;
                }
                foreach (var record in records)
                {
                    Dictionary<string, object> recordInfo = record.Value as Dictionary<string, object>;
                    // Records without an entity name are kept. Only records of another entity are
                    // skipped.
                    if (recordInfo != null && (!recordInfo.ContainsKey(NOTES_ENTITY_NAME) || recordInfo[NOTES_ENTITY_NAME].ToString() == DOMAIN_NOTE))
                    {
                        // A later batch overwrites an earlier record with the same ID.
                        AllNotesDic[record.Key] = recordInfo;
                    }
                }
            }
            FinishSession();
        }

        public bool DelNotes(List<object> delNotesIdList)
        {
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "DLMessageVersionExchange", "DLVersionsOk", 100 }));
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "SDMessageSyncDataClassWithDevice", DATA_CLASS_NOTES, "Notes-Device-Anchor",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 106, "___EmptyParameterString___" }));
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "SDMessageGetChangesFromDevice", DATA_CLASS_NOTES }));
            string acknowledge = PListReadWrite.writeXml(new List<object> { "SDMessageAcknowledgeChangesFromDevice", DATA_CLASS_NOTES });
            while (true)
            {
                List<object> replyObj = SendMessageGetReply(acknowledge);
                // The replies are not read, only drained. Any false value in a reply also ends the
                // wait.
                if (replyObj == null || replyObj.Any(o => o is bool && (bool)o == false) || replyObj[0].ToString().Trim() == "SDMessageDeviceReadyToReceiveChanges")
                {
                    break;
                }
            }
            Dictionary<string, object> delRoot = new Dictionary<string, object>();
            foreach (object id in delNotesIdList)
            {
                // Each ID maps to the empty-parameter marker. Duplicate IDs collapse into one
                // entry.
                delRoot[id.ToString()] = "___EmptyParameterString___";
            }
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "SDMessageProcessChanges", DATA_CLASS_NOTES, delRoot, false, "___EmptyParameterString___" }));
            FinishSession();
            // True whatever the device replied.
            return true;
        }

        private void FinishSession()
        {
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "SDMessageFinishSessionOnDevice", DATA_CLASS_NOTES }));
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "SDMessageDeviceFinishedSession", DATA_CLASS_NOTES }));
            // The disconnect is sent without waiting for a reply.
            SendMessageGetReply(PListReadWrite.writeXml(new List<object> { "DLMessageDisconnect", "So long and thanks for all the fish" }), false);
        }

        private List<object> SendMessageGetReply(string sendMsg, bool waitingReply = true)
        {
            if (mobieSync == null)
            {
                return null;
            }
            byte[] sendResult = mobieSync.SendReciveMessage(sendMsg, waitingReply);
            // Null when there is no service, no reply, or a reply that is not a plist array.
            return sendResult == null ? null : PListReadWrite.readPlist(sendResult) as List<object>;
        }

        private Dictionary<string, object> GetDictionaryFromReply(List<object> replyMessage)
        {
            // The records are the last dictionary in the reply. Null when the reply has none.
            return replyMessage == null ? null : replyMessage.OfType<Dictionary<string, object>>().LastOrDefault();
        }
    }
}

// Stand-in for the phone library's sync service (mobilesync): the device side of the record sync of a
// data class (com.apple.Contacts, com.apple.Calendars...). The device's records are kept in
// Sync/<data class>.plist of the device folder: an array of batches, each a dictionary of record id to
// record. After SDMessageGetAllRecordsFromDevice each SDMessageAcknowledgeChangesFromDevice is answered
// with the next batch (SDMessageProcessChanges, records, more-to-come flag) and then with
// SDMessageDeviceReadyToReceiveChanges; after SDMessageGetChangesFromDevice (the device keeps no change
// history) with one empty batch flagged last. SDMessageProcessChanges from the computer writes records:
// a record of a known id and the same entity changes it, any other record is added under a new id, in the batch holding its entity; a
// record given as "___EmptyParameterString___" or any other non-record value is deleted, and with it the
// records that belong only to it (its "contact", "calendar" or "owner" list); the answer maps each
// written id to the id the device keeps it under.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IPhoneConnector
{
    public class MobileSyncService
    {
        private const string Empty = "___EmptyParameterString___";
        private const string EntityKey = "com.apple.syncservices.RecordEntityName";
        private readonly IPhone _phone;
        private int _nextBatch = -1;
        private bool _changesOnly;

        internal MobileSyncService(IPhone phone)
        {
            _phone = phone;
        }

        public byte[] SendReciveMessage(string message, bool waitingReply)
        {
            List<object> msg = PlistData.Read(Encoding.UTF8.GetBytes(message)) as List<object>;
            if (msg == null || msg.Count == 0)
                return null;
            string name = Convert.ToString(msg[0]);
            string dataClass = msg.Count > 1 ? Convert.ToString(msg[1]) : null;
            List<object> reply = null;
            switch (name)
            {
                case "DLMessageVersionExchange":
                    reply = new List<object> { "DLMessageDeviceReady" };
                    break;
                case "SDMessageSyncDataClassWithDevice":
                    reply = new List<object> { "SDMessageSyncDataClassWithDevice", dataClass, "---", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 106L, Empty };
                    break;
                case "SDMessageGetAllRecordsFromDevice":
                case "SDMessageGetChangesFromDevice":
                    _nextBatch = 0;
                    _changesOnly = name == "SDMessageGetChangesFromDevice";
                    reply = new List<object> { "SDMessageSyncDataClassWithDevice", dataClass };
                    break;
                case "SDMessageAcknowledgeChangesFromDevice":
                    List<object> batches = _changesOnly ? new List<object> { new Dictionary<string, object>() } : Load(dataClass);
                    if (_nextBatch >= 0 && _nextBatch < batches.Count)
                        reply = new List<object> { "SDMessageProcessChanges", dataClass, batches[_nextBatch++], _nextBatch < batches.Count };
                    else
                        reply = new List<object> { "SDMessageDeviceReadyToReceiveChanges" };
                    break;
                case "SDMessageProcessChanges":
                    reply = new List<object> { "SDMessageRemapRecordIdentifiers", dataClass, Apply(dataClass, msg.Count > 2 ? msg[2] as Dictionary<string, object> : null) };
                    break;
                case "SDMessageFinishSessionOnDevice":
                    reply = new List<object> { "SDMessageDeviceFinishedSession", dataClass };
                    break;
                default:
                    reply = null;
                    break;
            }
            return waitingReply && reply != null ? PlistData.ToXml(reply) : null;
        }

        public void StopMobileSyncService()
        {
            _nextBatch = -1;
        }

        private string StorePath(string dataClass)
        {
            return Path.Combine(_phone.Folder.Root, "Sync", dataClass + ".plist");
        }

        private List<object> Load(string dataClass)
        {
            string path = StorePath(dataClass);
            return File.Exists(path) ? PlistData.Read(File.ReadAllBytes(path)) as List<object> ?? new List<object>() : new List<object>();
        }

        /// <summary>Writes the changes; gives each written record's id mapped to the id the device keeps it under (the same).</summary>
        private Dictionary<string, object> Apply(string dataClass, Dictionary<string, object> changes)
        {
            Dictionary<string, object> kept = new Dictionary<string, object>();
            if (changes == null)
                return kept;
            List<Dictionary<string, object>> batches = Load(dataClass).OfType<Dictionary<string, object>>().ToList();
            if (batches.Count == 0)
                batches.Add(new Dictionary<string, object>());
            foreach (KeyValuePair<string, object> change in changes)
            {
                Dictionary<string, object> holder = batches.FirstOrDefault(b => b.ContainsKey(change.Key));
                Dictionary<string, object> record = change.Value as Dictionary<string, object>;
                if (record == null)
                {
                    if (holder != null)
                        Delete(batches, change.Key);
                }
                else if (holder != null && PlistData.GetString(holder[change.Key] as Dictionary<string, object>, EntityKey) == PlistData.GetString(record, EntityKey))
                {
                    holder[change.Key] = record;
                    kept[change.Key] = change.Key;
                }
                else
                {
                    int n = batches.Sum(b => b.Count);
                    while (batches.Any(b => b.ContainsKey(n.ToString())))
                        n++;
                    Dictionary<string, object> batch = batches.FirstOrDefault(b => b.Values.OfType<Dictionary<string, object>>().Any(r => PlistData.GetString(r, EntityKey) == PlistData.GetString(record, EntityKey)));
                    if (batch == null && (batch = batches.FirstOrDefault(b => b.Count == 0)) == null)
                        batches.Add(batch = new Dictionary<string, object>());
                    batch[n.ToString()] = record;
                    kept[change.Key] = n.ToString();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath(dataClass)));
            PlistData.WriteXmlFile(StorePath(dataClass), batches.Cast<object>().ToList());
            return kept;
        }

        /// <summary>Deletes a record and the records that belong to it alone.</summary>
        private static void Delete(List<Dictionary<string, object>> batches, string id)
        {
            foreach (Dictionary<string, object> batch in batches)
                batch.Remove(id);
            foreach (Dictionary<string, object> batch in batches)
            {
                foreach (KeyValuePair<string, object> entry in batch.ToList())
                {
                    Dictionary<string, object> record = entry.Value as Dictionary<string, object>;
                    if (record == null)
                        continue;
                    foreach (string owner in new[] { "contact", "calendar", "owner" })
                    {
                        List<object> ids = record.ContainsKey(owner) ? record[owner] as List<object> : null;
                        if (ids != null && ids.RemoveAll(o => Convert.ToString(o) == id) > 0 && ids.Count == 0)
                            Delete(batches, entry.Key);
                    }
                }
            }
        }
    }
}

/*
 * Runs the toolbox's contact and calendar managers against a temporary device folder that each
 * test instance creates and Dispose deletes. Sync data is written as plist files under Sync, one
 * per data class, each a list of batches of records keyed by id. Record builds a record, and Ids
 * builds the relation lists that point from one record to other record ids. The address-book tests
 * instead build SQLite files under Library/AddressBook with Exec and read them through the
 * file-relay path. Most tests read with one manager, change data, then reread with a fresh manager
 * to check what was written back.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using IPhoneConnector;
using PhoneCleanView.DataAccess.Toolbox;
using ToolsHelper.Plist;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// The toolbox's contact and calendar tools on a device folder: records through the sync
    /// service, the address book through the file relay.
    /// </summary>
    public class ToolboxContactCalendarTests : IDisposable
    {
        /// <summary>
        /// Root of this test's device folder. A new Guid per instance keeps parallel or repeated
        /// tests from sharing files.
        /// </summary>
        private readonly string _device;

        public ToolboxContactCalendarTests()
        {
            // The Sync subfolder is created at once because WriteSync writes into it without
            // creating it.
            _device = Path.Combine(Path.GetTempPath(), "toolbox-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_device, "Sync"));
            // Device.plist gives the IPhone built on this folder its serial, device id and product
            // version.
            File.WriteAllText(Path.Combine(_device, "Device.plist"), PListReadWrite.writeXml(new Dictionary<string, object>
            {
                { "SerialNumber", "TOOLBOX0001" }, { "UniqueDeviceID", "toolbox0001" }, { "ProductVersion", "14.2" }
            }));
        }

        public void Dispose()
        {
            // Recursive, so all Sync plists and address-book databases go with the folder.
            Directory.Delete(_device, true);
        }

        private void WriteSync(string dataClass, params Dictionary<string, object>[] batches)
        {
            // Each batch becomes one element of the plist's top-level list, in the order given, so
            // a test can put contacts before the records that refer to them.
            File.WriteAllText(Path.Combine(_device, "Sync", dataClass + ".plist"), PListReadWrite.writeXml(batches.Cast<object>().ToList()));
        }

        /// <summary>
        /// Builds a record that starts with its entity name, then takes the pairs as alternating
        /// key and value: Record(e, "title", "Home") gives { entity: e, title: "Home" }. A repeated
        /// key keeps its last value.
        /// </summary>
        private static Dictionary<string, object> Record(string entity, params object[] pairs)
        {
            Dictionary<string, object> r = new Dictionary<string, object> { { "com.apple.syncservices.RecordEntityName", entity } };
            for (int i = 0; i < pairs.Length; i += 2)
                r[(string)pairs[i]] = pairs[i + 1];
            return r;
        }

        private static List<object> Ids(params string[] ids)
        {
            // Relation fields hold lists of ids, so even a single target is wrapped in a list.
            return ids.Cast<object>().ToList();
        }

        [Fact]
        public void SimilarContacts_AreFoundAndMergedIntoOne()
        {
            // Contacts 1 and 2 share first and last name, while contact 3 does not. Each of the
            // first two has its own phone number in a second batch.
            WriteSync("com.apple.Contacts",
                new Dictionary<string, object>
                {
                    { "1", Record(ContactManagercs.DOMAIN_CONTACT, "first name", "Ann", "last name", "Lee") },
                    { "2", Record(ContactManagercs.DOMAIN_CONTACT, "first name", "Ann", "last name", "Lee") },
                    { "3", Record(ContactManagercs.DOMAIN_CONTACT, "first name", "Bob", "last name", "Ray") }
                },
                new Dictionary<string, object>
                {
                    { "3/1/0", Record(ContactManagercs.DOMAIN_PHONE_NUMBER, "contact", Ids("1"), "type", "mobile", "value", "555-0101") },
                    { "3/2/0", Record(ContactManagercs.DOMAIN_PHONE_NUMBER, "contact", Ids("2"), "type", "home", "value", "555-0202") }
                });

            ContactManagercs manager = new ContactManagercs(new IPhone(_device));
            manager.QueryImilarContact();
            // Only contact 1 is a key, with 2 listed under it. The lower id is the one kept in the
            // merge, and contact 3 has no match.
            Assert.Equal(new[] { "1" }, manager.SimilarDic.Keys.ToArray());
            Dictionary<string, object> similar = (Dictionary<string, object>)manager.SimilarDic["1"];
            Assert.Equal(new[] { "2" }, similar.Keys.ToArray());

            // Merges contact 2 into contact 1 and writes the result back to the sync data.
            Assert.True(manager.mergerContact(similar, "1"));

            ContactManagercs reread = new ContactManagercs(new IPhone(_device));
            reread.QueryImilarContact();
            // A fresh manager rereads the written data: contact 2 is gone and no similar pair is
            // left.
            Assert.Equal(new[] { "1", "3" }, reread.AllPersionDic.Keys.OrderBy(k => k).ToArray());
            Assert.Empty(reread.SimilarDic);
            Dictionary<string, object> ann = (Dictionary<string, object>)reread.AllPersionDic["1"];
            Dictionary<string, object> phones = (Dictionary<string, object>)ann[ContactManagercs.DOMAIN_PHONE_NUMBER];
            // Both phone numbers now hang off contact 1. They are sorted because the merge does
            // not fix their order.
            Assert.Equal(new[] { "555-0101", "555-0202" }, phones.Values.Cast<Dictionary<string, object>>().Select(p => p["value"].ToString()).OrderBy(v => v).ToArray());
        }

        [Fact]
        public void SimilarContacts_MergeKeepsEachDifferentUrl()
        {
            // Same two contacts, but each has a different URL, so the merge must keep both rather
            // than one.
            WriteSync("com.apple.Contacts",
                new Dictionary<string, object>
                {
                    { "1", Record(ContactManagercs.DOMAIN_CONTACT, "first name", "Ann", "last name", "Lee") },
                    { "2", Record(ContactManagercs.DOMAIN_CONTACT, "first name", "Ann", "last name", "Lee") }
                },
                new Dictionary<string, object>
                {
                    { "22/1/0", Record(ContactManagercs.DOMAIN_URL, "contact", Ids("1"), "type", "home page", "value", "https://ann.example/") },
                    { "22/2/0", Record(ContactManagercs.DOMAIN_URL, "contact", Ids("2"), "type", "work", "value", "https://acme.example/ann") }
                });

            ContactManagercs manager = new ContactManagercs(new IPhone(_device));
            manager.QueryImilarContact();
            Assert.True(manager.mergerContact((Dictionary<string, object>)manager.SimilarDic["1"], "1"));

            ContactManagercs reread = new ContactManagercs(new IPhone(_device));
            reread.QueryImilarContact();
            Dictionary<string, object> urls = (Dictionary<string, object>)((Dictionary<string, object>)reread.AllPersionDic["1"])[ContactManagercs.DOMAIN_URL];
            // Both URLs survive on contact 1, compared in sorted order.
            Assert.Equal(new[] { "https://acme.example/ann", "https://ann.example/" }, urls.Values.Cast<Dictionary<string, object>>().Select(u => u["value"].ToString()).OrderBy(v => v).ToArray());
        }

        [Fact]
        public void AddressBookFromFileRelay_GivesEachPersonWithNumbersAndPicture()
        {
            // The file-relay path reads the address book from this folder inside the device
            // folder.
            string book = Path.Combine(_device, "Library", "AddressBook");
            Directory.CreateDirectory(book);
            // ABMultiValue rows point at a person by record_id, a property number picks the field,
            // and label is a row number into ABMultiValueLabel. Here label 1 is the Mobile entry
            // and label 2 is the Work entry.
            Exec(Path.Combine(book, "AddressBook.sqlitedb"),
                "create table ABPerson (ROWID integer primary key, First text, Last text, Middle text, FirstPhonetic text, MiddlePhonetic text, LastPhonetic text, Organization text, Department text, Note text, Kind integer, Birthday text, JobTitle text, Nickname text, Prefix text, Suffix text)",
                "create table ABMultiValue (UID integer primary key, record_id integer, property integer, identifier integer, label integer, value text)",
                "create table ABMultiValueLabel (value text)",
                "create table ABMultiValueEntryKey (value text)",
                "create table ABMultiValueEntry (parent_id integer, key integer, value text)",
                "insert into ABPerson (ROWID, First, Last, Organization) values (1, 'Ann', 'Lee', 'Acme'), (2, 'Bob', null, null)",
                "insert into ABMultiValueLabel (value) values ('_$!<Mobile>!$_'), ('_$!<Work>!$_')",
                "insert into ABMultiValue (record_id, property, identifier, label, value) values (1, 3, 0, 1, '555-0101'), (1, 4, 0, 2, 'ann@example.com'), (2, 3, 0, 2, '555-0303')");
            // The picture lives in a second database, keyed by the same record_id. Only person 2
            // has one.
            Exec(Path.Combine(book, "AddressBookImages.sqlitedb"),
                "create table ABFullSizeImage (record_id integer, data blob)",
                "insert into ABFullSizeImage values (2, x'89504E47')");

            ContactManagercs manager = new ContactManagercs(new IPhone(_device));
            // The order matters: find the database files, read every person, then close the SQLite
            // connections the read opened.
            manager.GetContactSqlitePathFileRelay();
            manager.QueryAllPersionFromSqlite();
            manager.CloseSqliteConnection();

            Assert.Equal(new[] { "1", "2" }, manager.AllPersionDicFromSqlite.Keys.OrderBy(k => k).ToArray());
            Dictionary<string, object> ann = (Dictionary<string, object>)manager.AllPersionDicFromSqlite["1"];
            Dictionary<string, object> annContact = (Dictionary<string, object>)ann[ContactManagercs.DOMAIN_CONTACT];
            Assert.Equal("Ann", annContact[ContactManagercs.RECORD_FIRST_NAME]);
            Assert.Equal("Acme", annContact[ContactManagercs.RECORD_COMPANY_NAME]);
            Dictionary<string, object> phone = ((Dictionary<string, object>)ann[ContactManagercs.DOMAIN_PHONE_NUMBER]).Values.Cast<Dictionary<string, object>>().Single();
            Assert.Equal("555-0101", phone[ContactManagercs.ITEM_VALUE_KEY]);
            // The bracketed label text is turned into a plain lowercase type: label 1 gives
            // "mobile".
            Assert.Equal("mobile", phone[ContactManagercs.ITEM_TYPE_KEY]);
            Dictionary<string, object> email = ((Dictionary<string, object>)ann[ContactManagercs.DOMAIN_EMAIL_ADDRESS]).Values.Cast<Dictionary<string, object>>().Single();
            // Property 4 rows land in the email domain, and label 2 gives "work".
            Assert.Equal("work", email[ContactManagercs.ITEM_TYPE_KEY]);
            Dictionary<string, object> bob = (Dictionary<string, object>)((Dictionary<string, object>)manager.AllPersionDicFromSqlite["2"])[ContactManagercs.DOMAIN_CONTACT];
            // The image bytes are passed through unchanged, from the images database into the
            // person's contact record.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, bob[ContactManagercs.RECORD_IMAGE]);
        }

        [Fact]
        public void AddressBookFromFileRelay_KeepsTheUrlBesideTheProperty44Entries()
        {
            string book = Path.Combine(_device, "Library", "AddressBook");
            Directory.CreateDirectory(book);
            Exec(Path.Combine(book, "AddressBook.sqlitedb"),
                "create table ABPerson (ROWID integer primary key, First text, Last text, Middle text, FirstPhonetic text, MiddlePhonetic text, LastPhonetic text, Organization text, Department text, Note text, Kind integer, Birthday text, JobTitle text, Nickname text, Prefix text, Suffix text)",
                "create table ABMultiValue (UID integer primary key, record_id integer, property integer, identifier integer, label integer, value text)",
                "create table ABMultiValueLabel (value text)",
                "create table ABMultiValueEntryKey (value text)",
                "create table ABMultiValueEntry (parent_id integer, key integer, value text)",
                "insert into ABPerson (ROWID, First) values (1, 'Ann')",
                "insert into ABMultiValueLabel (value) values ('_$!<HomePage>!$_')",
                "insert into ABMultiValueEntryKey (value) values ('service'), ('username')",
                "insert into ABMultiValue (UID, record_id, property, identifier, label, value) values (1, 1, 22, 0, 1, 'https://ann.example/'), (2, 1, 44, 0, 1, null)",
                "insert into ABMultiValueEntry values (2, 1, 'Skype'), (2, 2, 'ann.lee')");

            ContactManagercs manager = new ContactManagercs(new IPhone(_device));
            manager.GetContactSqlitePathFileRelay();
            manager.QueryAllPersionFromSqlite();
            manager.CloseSqliteConnection();

            Dictionary<string, object> ann = (Dictionary<string, object>)manager.AllPersionDicFromSqlite["1"];
            // The property 22 URL must still appear next to the property 44 entry, which is read
            // through its separate entry rows.
            Dictionary<string, object> url = ((Dictionary<string, object>)ann[ContactManagercs.DOMAIN_URL]).Values.Cast<Dictionary<string, object>>().Single();
            Assert.Equal("https://ann.example/", url[ContactManagercs.ITEM_VALUE_KEY]);
            Dictionary<string, object> im = ((Dictionary<string, object>)ann[ContactManagercs.DOMAIN_IM]).Values.Cast<Dictionary<string, object>>().Single();
            Assert.Equal(ContactManagercs.DOMAIN_IM, im[ContactManagercs.RECORD_ENTITY_NAME]);
            // The username is taken from the entry whose key row is "username", not from the null
            // value column.
            Assert.Equal("ann.lee", im[ContactManagercs.ITEM_USER_KEY]);
        }

        [Fact]
        public void Calendars_AreReadWithTheirEventsAndDeleted()
        {
            // Three batches: calendars, then events linked to a calendar, then an alarm owned by
            // event e1.
            WriteSync("com.apple.Calendars",
                new Dictionary<string, object>
                {
                    { "c1", Record(CalendarsManager.DOMAIN_CALENDAR, "title", "Home") },
                    { "c2", Record(CalendarsManager.DOMAIN_CALENDAR, "title", "Work") }
                },
                new Dictionary<string, object>
                {
                    { "e1", Record(CalendarsManager.DOMAIN_CALENDARS_EVENT, "calendar", Ids("c1"), "summary", "Dentist") },
                    { "e2", Record(CalendarsManager.DOMAIN_CALENDARS_EVENT, "calendar", Ids("c2"), "summary", "Review") }
                },
                new Dictionary<string, object>
                {
                    { "a1", Record(CalendarsManager.DOMAIN_CALENDARS_DISPLAYALARM, "owner", Ids("e1"), "triggerduration", 600) }
                });

            CalendarsManager manager = new CalendarsManager(new IPhone(_device));
            // The sync session is opened before reading and closed after, and each later step
            // opens its own session again.
            manager.OpenMobileSync();
            manager.QueryAllCalendars();
            manager.CloseMobileSync();
            Assert.Equal(new[] { "c1", "c2" }, manager.AllCalendarsDic.Keys.OrderBy(k => k).ToArray());
            Dictionary<string, object> home = (Dictionary<string, object>)manager.AllCalendarsDic["c1"];
            Dictionary<string, object> events = (Dictionary<string, object>)home[CalendarsManager.DOMAIN_CALENDARS_EVENT];
            // Only e1 is listed under Home, since e2 belongs to Work.
            Assert.Equal(new[] { "e1" }, events.Keys.ToArray());

            manager.OpenMobileSync();
            // Deletes by event id, and returns true when the change was written.
            Assert.True(manager.DelCalendars(Ids("e1")));
            manager.CloseMobileSync();

            CalendarsManager reread = new CalendarsManager(new IPhone(_device));
            reread.OpenMobileSync();
            reread.QueryAllCalendars();
            reread.CloseMobileSync();
            // Once its only event is deleted, the Home calendar has no event key at all rather
            // than an empty one.
            Assert.False(((Dictionary<string, object>)reread.AllCalendarsDic["c1"]).ContainsKey(CalendarsManager.DOMAIN_CALENDARS_EVENT));
            Assert.True(((Dictionary<string, object>)reread.AllCalendarsDic["c2"]).ContainsKey(CalendarsManager.DOMAIN_CALENDARS_EVENT));
        }

        [Fact]
        public void CalendarAlarm_IsAttachedOnlyToItsOwnEvent()
        {
            WriteSync("com.apple.Calendars",
                new Dictionary<string, object> { { "c1", Record(CalendarsManager.DOMAIN_CALENDAR, "title", "Home") } },
                new Dictionary<string, object>
                {
                    { "e1", Record(CalendarsManager.DOMAIN_CALENDARS_EVENT, "calendar", Ids("c1"), "summary", "Dentist") },
                    { "e2", Record(CalendarsManager.DOMAIN_CALENDARS_EVENT, "calendar", Ids("c1"), "summary", "Lunch") }
                },
                new Dictionary<string, object>
                {
                    { "a1", Record(CalendarsManager.DOMAIN_CALENDARS_DISPLAYALARM, "owner", Ids("e1"), "triggerduration", 600) }
                });

            // Two events share one calendar, and only e1 owns the alarm.
            CalendarsManager manager = new CalendarsManager(new IPhone(_device));
            manager.OpenMobileSync();
            manager.QueryAllCalendars();
            manager.CloseMobileSync();
            Dictionary<string, object> events = (Dictionary<string, object>)((Dictionary<string, object>)manager.AllCalendarsDic["c1"])[CalendarsManager.DOMAIN_CALENDARS_EVENT];
            Assert.True(((Dictionary<string, object>)events["e1"]).ContainsKey(CalendarsManager.DOMAIN_CALENDARS_DISPLAYALARM));
            // The alarm is attached only to the event named in its owner field, not to every event
            // of the same calendar.
            Assert.False(((Dictionary<string, object>)events["e2"]).ContainsKey(CalendarsManager.DOMAIN_CALENDARS_DISPLAYALARM));
        }

        private static void Exec(string file, params string[] sql)
        {
            // Opening the connection creates the file when it does not exist, so tests need only
            // create the folder.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + file + ";Version=3;"))
            {
                conn.Open();
                // Statements run in the given order, so each table must be created before the
                // inserts into it.
                foreach (string s in sql)
                    using (SQLiteCommand cmd = new SQLiteCommand(s, conn))
                        cmd.ExecuteNonQuery();
            }
        }
    }
}

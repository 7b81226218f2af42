/*
 * Tests build browser data files inside a DeepCleanDevice, run a deep-clean manager over them and
 * reopen the files to see what remained. Safari history, open tabs and cookies are reread from the
 * same file right after the delete. Web-site storage and webmail work on a backup from
 * device.Backup(): the manager deletes, the ConfigureTool updates the backup's files, and
 * device.Restore() must succeed before the restored files are counted. In every test here the
 * items read start checked, so a test unchecks what must stay. Two helpers build a binary cookie
 * file byte by byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB;
using PhoneCleanView.Utilities;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// Internet clean on the backed-up browser files: history, open tabs, cookies, web-site storage.
    /// </summary>
    [Collection("DeepClean")]
    public class DeepCleanInternetTests
    {
        [Fact]
        public void SafariHistory_KeepsTheUncheckedVisits()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                // Page a has visit_count 2 but only one visit row here; the list read holds one
                // entry per visit row.
                string path = device.Database("Safari/History.db",
                    "CREATE TABLE history_items (id INTEGER PRIMARY KEY AUTOINCREMENT, url TEXT, visit_count INTEGER);" +
                    "CREATE TABLE history_visits (id INTEGER PRIMARY KEY AUTOINCREMENT, history_item INTEGER, visit_time REAL, title TEXT, redirect_source INTEGER, redirect_destination INTEGER);" +
                    "INSERT INTO history_items (url, visit_count) VALUES ('https://a.example/', 2), ('https://b.example/', 1);" +
                    "INSERT INTO history_visits (history_item, visit_time, title) VALUES (1, 600000000, 'A'), (2, 600000100, 'B');");

                WebHistoryManage manage = new WebHistoryManage(device.Phone, path, true);
                List<HistoryDataModel> history = manage.ReadHistoryData();
                Assert.Equal(new[] { "https://a.example/", "https://b.example/" }, history.Select(h => h.VisitURL));
                // Unchecking b keeps it, so the removal takes only a's visit and the reread list
                // holds b alone.
                history[1].IsChecked = false;
                manage.RemoveHistoryData(history);

                // A fresh manager rereads the file, so the check sees what was written rather than
                // the list in memory.
                Assert.Equal("https://b.example/", new WebHistoryManage(device.Phone, path, true).ReadHistoryData().Single().VisitURL);
            }
        }

        [Fact]
        public void SafariHistory_OneCheckedVisitOfAPage_LeavesItsOtherVisitAndThePage()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                // One page with two visits, so the list read holds two entries with the same URL.
                string path = device.Database("Safari/History.db",
                    "CREATE TABLE history_items (id INTEGER PRIMARY KEY AUTOINCREMENT, url TEXT, visit_count INTEGER);" +
                    "CREATE TABLE history_visits (id INTEGER PRIMARY KEY AUTOINCREMENT, history_item INTEGER, visit_time REAL, title TEXT, redirect_source INTEGER, redirect_destination INTEGER);" +
                    "INSERT INTO history_items (url, visit_count) VALUES ('https://a.example/', 2);" +
                    "INSERT INTO history_visits (history_item, visit_time, title) VALUES (1, 600000000, 'A'), (1, 600000100, 'A');");

                WebHistoryManage manage = new WebHistoryManage(device.Phone, path, true);
                List<HistoryDataModel> history = manage.ReadHistoryData();
                history[1].IsChecked = false;
                manage.RemoveHistoryData(history);

                // The unchecked visit at 600000100 is the only visit row left, and the page row
                // stays with it.
                Assert.Equal(1, DeepCleanDevice.Count(path, "history_visits WHERE visit_time = 600000100"));
                Assert.Equal(1, DeepCleanDevice.Count(path, "history_visits"));
                Assert.Equal(1, DeepCleanDevice.Count(path, "history_items"));
            }
        }

        [Fact]
        public void OpenTabs_KeepsTheUncheckedTab()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                string path = device.Database("Safari/BrowserState.db",
                    "CREATE TABLE tabs (id INTEGER PRIMARY KEY AUTOINCREMENT, uuid TEXT, title TEXT, url TEXT, user_visible_url TEXT, order_index INTEGER, last_viewed_time REAL);" +
                    "CREATE TABLE browser_windows (id INTEGER PRIMARY KEY AUTOINCREMENT, uuid TEXT);" +
                    "INSERT INTO tabs (uuid, title, url, user_visible_url, order_index, last_viewed_time) VALUES ('1', 'News', 'https://news.example/', 'news.example', 0, 600000000), ('2', 'Mail', 'https://mail.example/', 'mail.example', 1, 600000100);");

                SuspendStateManage manage = new SuspendStateManage(device.Phone, path);
                List<SuspendStateModel> tabs = manage.ReadSuspendStatebplist();
                Assert.Equal(new[] { "News", "Mail" }, tabs.Select(t => t.DocumentTitle));
                // Each tab's entries sit in PageEntriesList; unchecking the Mail tab's only entry
                // keeps that tab while News, still checked, is deleted.
                tabs[1].PageEntriesList[0].IsChecked = false;
                manage.DeleteBrowsingData(tabs);

                Assert.Equal("Mail", new SuspendStateManage(device.Phone, path).ReadSuspendStatebplist().Single().DocumentTitle);
            }
        }

        /// <summary>One cookie record: header, then url, name, path and value, each ending in 0.</summary>
        private static byte[] Cookie(string url, string name, string value)
        {
            // Each text gets a trailing zero byte, so url .tracker.example, name id, path / and
            // value 123 take 17, 3, 2 and 4 bytes.
            byte[][] texts = { Encoding.ASCII.GetBytes(url + "\0"), Encoding.ASCII.GetBytes(name + "\0"), Encoding.ASCII.GetBytes("/\0"), Encoding.ASCII.GetBytes(value + "\0") };
            // 56 is the fixed header written below: four ints of size and zeros, four offset ints
            // and 24 zero bytes; the example record is 56 + 26 = 82 bytes.
            int size = 56 + texts.Sum(t => t.Length);
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            // BinaryWriter writes each int as four little-endian bytes; the first is the record
            // size.
            w.Write(size);
            w.Write(0);
            w.Write(0);
            w.Write(0);
            // Offsets count from the record's start: the first text follows the header and each
            // next one the previous, giving 56, 73, 76 and 78 in the example.
            int offset = 56;
            foreach (byte[] text in texts)
            {
                w.Write(offset);
                offset += text.Length;
            }
            w.Write(new byte[24]);
            foreach (byte[] text in texts)
                w.Write(text);
            return s.ToArray();
        }

        /// <summary>A Cookies.binarycookies file of one page.</summary>
        private static byte[] CookieFile(params byte[][] cookies)
        {
            MemoryStream page = new MemoryStream();
            BinaryWriter p = new BinaryWriter(page);
            p.Write(new byte[] { 0, 0, 1, 0 });
            p.Write(cookies.Length);
            // The first cookie follows 8 bytes of opening bytes and count, one 4-byte offset per
            // cookie and a 4-byte zero; with two cookies that is 20, and after the 82-byte tracker
            // cookie the next starts at 102.
            int offset = 8 + cookies.Length * 4 + 4;
            foreach (byte[] cookie in cookies)
            {
                p.Write(offset);
                offset += cookie.Length;
            }
            // This zero ends the offset table and is the 4 bytes counted above.
            p.Write(0);
            foreach (byte[] cookie in cookies)
                p.Write(cookie);
            MemoryStream file = new MemoryStream();
            BinaryWriter f = new BinaryWriter(file);
            f.Write(Encoding.ASCII.GetBytes("cook"));
            // BitConverter uses the host's byte order; reversing stores the 1 and the page size
            // big-endian on a little-endian host, unlike the little-endian ints inside the page.
            f.Write(Enumerable.Reverse(BitConverter.GetBytes(1)).ToArray());
            f.Write(Enumerable.Reverse(BitConverter.GetBytes((int)page.Length)).ToArray());
            f.Write(page.ToArray());
            // Eight zero bytes close the file after the page.
            f.Write(new byte[8]);
            return file.ToArray();
        }

        [Fact]
        public void Cookies_TheCheckedCookiesLeaveTheFile()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                string path = device.Library("Cookies/Cookies.binarycookies");
                File.WriteAllBytes(path, CookieFile(Cookie(".tracker.example", "id", "123"), Cookie(".shop.example", "cart", "4")));

                SafariCookieManage manage = new SafariCookieManage(path);
                CookieModel cookies = manage.ReadBinaryCookieFile();
                List<CookieContentModel> read = cookies.CookiePageList.Single().CookieContentList;
                Assert.Equal(new[] { "id", "cart" }, read.Select(c => c.NameText));
                // Unchecking the shop cookie leaves only the tracker cookie to be deleted.
                read[1].IsChecked = false;
                manage.DeletePageCookie(cookies);

                // A new manager parses the rewritten file, so the kept cookie's url and value must
                // still be found at their offsets.
                CookieContentModel kept = new SafariCookieManage(path).ReadBinaryCookieFile().CookiePageList.Single().CookieContentList.Single();
                Assert.Equal(".shop.example", kept.UrlText);
                Assert.Equal("4", kept.ValueText);
            }
        }

        [Fact]
        public void Cookies_RemovingAMiddleCookieKeepsTheLaterOnesReadable()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                string path = device.Library("Cookies/Cookies.binarycookies");
                // The middle cookie has the longest value, so removing it moves the later cookie's
                // bytes and changes the page size.
                File.WriteAllBytes(path, CookieFile(Cookie(".a.example", "first", "1"), Cookie(".tracker.example", "id", "123456"), Cookie(".shop.example", "cart", "4")));

                SafariCookieManage manage = new SafariCookieManage(path);
                CookieModel cookies = manage.ReadBinaryCookieFile();
                List<CookieContentModel> read = cookies.CookiePageList.Single().CookieContentList;
                read[0].IsChecked = false;
                read[2].IsChecked = false;
                manage.DeletePageCookie(cookies);

                List<CookieContentModel> kept = new SafariCookieManage(path).ReadBinaryCookieFile().CookiePageList.Single().CookieContentList;
                Assert.Equal(new[] { ".a.example", ".shop.example" }, kept.Select(c => c.UrlText));
                Assert.Equal(new[] { "1", "4" }, kept.Select(c => c.ValueText));
                // The page-size table matches the page written: the file less its 12-byte
                // header and 8-byte trailer.
                byte[] file = File.ReadAllBytes(path);
                // Bytes 8 to 11 hold the page size big-endian; reversing them lets BitConverter
                // read it on a little-endian host.
                Assert.Equal(file.Length - 12 - 8, BitConverter.ToInt32(file.Skip(8).Take(4).Reverse().ToArray(), 0));
            }
        }

        [Fact]
        public void WebSiteStorage_CheckedSitesLeaveTheBackup()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                // Each Origins row pairs a site with the device path of its localstorage file;
                // both files are created beside the tracker.
                device.Database("WebKit/LocalStorage/StorageTracker.db",
                    "CREATE TABLE Origins (origin TEXT UNIQUE ON CONFLICT REPLACE, path TEXT);" +
                    "INSERT INTO Origins VALUES ('https_a.example_0', '/var/mobile/Library/WebKit/LocalStorage/https_a.example_0.localstorage'), ('https_b.example_0', '/var/mobile/Library/WebKit/LocalStorage/https_b.example_0.localstorage');");
                string siteA = device.Database("WebKit/LocalStorage/https_a.example_0.localstorage",
                    "CREATE TABLE ItemTable (key TEXT UNIQUE ON CONFLICT REPLACE, value BLOB NOT NULL ON CONFLICT FAIL);" +
                    "INSERT INTO ItemTable VALUES ('token', X'0102'), ('theme', X'03');");
                device.Database("WebKit/LocalStorage/https_b.example_0.localstorage",
                    "CREATE TABLE ItemTable (key TEXT UNIQUE ON CONFLICT REPLACE, value BLOB NOT NULL ON CONFLICT FAIL);" +
                    "INSERT INTO ItemTable VALUES ('seen', X'01');");
                // The managers get their paths from this ConfigureTool, and changes reach
                // device.Root only after the hash update and the restore.
                ConfigureTool tool = device.Backup();

                string trackerPath = tool.GetWebAppCachePath("StorageTracker.db", false, true);
                WebAppCacheManage manage = new WebAppCacheManage(device.Phone, trackerPath);
                List<CacheGroupsModel> sites = manage.ReadWebCache();
                // Site a has two items and site b one.
                Assert.Equal(new[] { 2, 1 }, sites.Select(s => s.CacheCount));
                // Site a stays, less its checked item; site b goes.
                sites[0].IsChecked = null;
                // Items expose their key as Url; with the site itself set to null, checking token
                // alone removes that item and keeps the site.
                sites[0].ResourceDataList.First(r => r.Url == "token").IsChecked = true;
                manage.DeleteCacheContent(sites);
                // Runs between the deletion and Restore, as in every backup-based test here.
                tool.UpdateFilesHashMoveDeleteFiles();
                Assert.True(device.Restore());

                // After the restore the tracker keeps one origin, site a one item, and site b's
                // file is gone from device.Root.
                Assert.Equal(1, DeepCleanDevice.Count(Path.Combine(device.Root, "Library", "WebKit", "LocalStorage", "StorageTracker.db"), "Origins"));
                Assert.Equal(1, DeepCleanDevice.Count(siteA, "ItemTable"));
                Assert.False(File.Exists(Path.Combine(device.Root, "Library", "WebKit", "LocalStorage", "https_b.example_0.localstorage")));
            }
        }

        [Fact]
        public void WebMail_CheckedMailsLeaveTheCachedMailbox()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                // The path column matches the mailbox file created next under WebKit/Databases.
                device.Database("WebKit/Databases/Databases.db",
                    "CREATE TABLE Databases (guid INTEGER PRIMARY KEY AUTOINCREMENT, origin TEXT, name TEXT, displayName TEXT, estimatedSize INTEGER, path TEXT);" +
                    "INSERT INTO Databases (origin, name, displayName, estimatedSize, path) VALUES ('https_mail.google.com_0', 'mail', 'Gmail', 4096, 'https_mail.google.com_0/0000000000000001.db');");
                // address_from and address_to hold JSON-style arrays; the test expects the bare
                // address out of address_from as FromEmail.
                string mailbox = device.Database("WebKit/Databases/https_mail.google.com_0/0000000000000001.db",
                    "CREATE TABLE cached_messages (messageId TEXT, conversationid TEXT, subject TEXT, address_from TEXT, address_to TEXT, receivedDateMs REAL, localUpdate DATETIME);" +
                    "INSERT INTO cached_messages VALUES ('m1', 'c1', 'Invoice', '[\"ann@example.com\"]', '[\"me@example.com\"]', 1577872800000, '2020-01-01 10:00:00'), ('m2', 'c2', 'Trip', '[\"bob@example.com\"]', '[\"me@example.com\"]', 1577959200000, '2020-01-02 10:00:00');");
                ConfigureTool tool = device.Backup();

                WebEmailHistory manage = new WebEmailHistory(device.Phone, tool.GetWebMailDataBasePath());
                // The one Databases row yields one MailModel holding both cached messages.
                MailModel gmail = manage.GetWebEmailDataBase().Single();
                Assert.Equal(new[] { "ann@example.com" }, gmail.MailMsgList.Where(m => m.Subject == "Invoice").Select(m => m.FromEmail));
                gmail.MailMsgList.First(m => m.Subject == "Trip").IsChecked = false;
                manage.DeleteMailDataList(new List<MailModel> { gmail });
                tool.UpdateFilesHashMoveDeleteFiles();
                Assert.True(device.Restore());

                // Counted after the restore: only the unchecked Trip row is left.
                Assert.Equal(1, DeepCleanDevice.Count(mailbox, "cached_messages WHERE subject = 'Trip'"));
                Assert.Equal(1, DeepCleanDevice.Count(mailbox, "cached_messages"));
            }
        }
    }
}

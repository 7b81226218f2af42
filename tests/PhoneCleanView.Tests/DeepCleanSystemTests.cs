using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB;
using PhoneCleanView.Utilities;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// System clean on the backup of a phone: background apps in the springboard settings, the
    /// notification stores, and the files of apps no longer on the phone.
    /// </summary>
    [Collection("DeepClean")]
    public class DeepCleanSystemTests
    {
        [Fact]
        public void BackgroundApps_AreFoundAndRemovedFromTheSpringboardSettings()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                NSDictionary springboard = new NSDictionary();
                springboard.Add("SBRecentDisplayItems", new NSArray(new NSArray(new NSString("app"), new NSString("com.example.chat")), new NSArray(new NSString("app"), new NSString("com.example.gone"))));
                springboard.Add("SBRecentDisplayItemRoles", new NSArray(new NSNumber(1), new NSNumber(1)));
                File.WriteAllBytes(device.Library("Preferences/com.apple.springboard.plist"), BinaryPropertyListWriter.WriteToArray(springboard));
                ConfigureTool tool = device.Backup();

                string path = tool.GetBackgroundRunningAppsFiles();
                RunningAppsManage manage = new RunningAppsManage(device.Phone, path);
                List<AppInfoModel> apps = manage.ReadBackgroundRunningApps();
                Assert.Equal("Chat", apps.Single().AppName);
                manage.DeleteBackgroundRunningApss(apps);

                NSDictionary written = (NSDictionary)PropertyListParser.Parse(path);
                NSArray items = (NSArray)written["SBRecentDisplayItems"];
                Assert.Equal(new[] { "com.example.gone" }, items.Select(i => ((NSArray)i)[1].ToString()));
            }
        }

        /// <summary>A keyed archive of one notification, as a .pushstore file holds it.</summary>
        private static byte[] PushStore(string title, string message)
        {
            NSDictionary array = new NSDictionary();
            array.Add("$class", new UID((ulong)7));
            array.Add("NS.objects", new NSArray(new UID((ulong)2)));
            NSDictionary note = new NSDictionary();
            note.Add("$class", new UID((ulong)8));
            note.Add("NS.keys", new NSArray(new UID((ulong)3), new UID((ulong)5)));
            note.Add("NS.objects", new NSArray(new UID((ulong)4), new UID((ulong)6)));
            NSDictionary arrayClass = new NSDictionary();
            arrayClass.Add("$classname", "NSMutableArray");
            NSDictionary dictClass = new NSDictionary();
            dictClass.Add("$classname", "NSMutableDictionary");
            NSDictionary top = new NSDictionary();
            top.Add("root", new UID((ulong)1));
            NSDictionary root = new NSDictionary();
            root.Add("$archiver", "NSKeyedArchiver");
            root.Add("$top", top);
            root.Add("$objects", new NSArray(new NSString("$null"), array, note,
                new NSString("AppNotificationTitle"), new NSString(title), new NSString("AppNotificationMessage"), new NSString(message), arrayClass, dictClass));
            return BinaryPropertyListWriter.WriteToArray(root);
        }

        [Fact]
        public void Notifications_AreReadFromTheStoresAndTheCheckedStoresLeaveTheBackup()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                string chatStore = device.Library("SpringBoard/PushStore/com.example.chat.pushstore");
                File.WriteAllBytes(chatStore, PushStore("Chat", "See you at 8"));
                File.WriteAllBytes(device.Library("SpringBoard/PushStore/com.example.mail.pushstore"), PushStore("Mail", "New mail"));
                ConfigureTool tool = device.Backup();

                IOSNotificationManage manage = new IOSNotificationManage(device.Phone, tool.GetPushStoreFiles());
                List<AppPushStoreModel> stores = manage.ReadAppPushStore().OrderBy(s => s.AppTitle).ToList();
                // An app not on the phone is shown by its id.
                Assert.Equal(new[] { "Chat", "com.example.mail" }, stores.Select(s => s.AppTitle));
                Assert.Equal("See you at 8", stores[0].PushMessageList.Single().PushMessage);
                stores[1].IsChecked = false;
                manage.DeletePushStoreFile(stores);
                Assert.False(File.Exists(stores[0].FilePath));
                Assert.True(File.Exists(stores[1].FilePath));

                tool.UpdateFilesHashMoveDeleteFiles();
                Assert.True(device.Restore());
                Assert.False(File.Exists(chatStore));
            }
        }

        [Fact]
        public void FilesOfRemovedApps_AreFoundAndLeaveThePhoneWithTheRestore()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(device.Root, "Applications", "com.example.chat", "Documents")).FullName, "chat.db"), "chat");
                ConfigureTool tool = device.Backup();
                // The backup keeps the files of an app that has since gone from the phone.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(device.Root, "Applications", "com.example.gone", "Documents")).FullName, "left.txt"), "left over");
                string plist = File.ReadAllText(Path.Combine(device.Root, "Device.plist"));
                File.WriteAllText(Path.Combine(device.Root, "Device.plist"), plist.Replace("<key>com.example.chat</key>", "<key>com.example.gone</key><dict/><key>com.example.chat</key>"));
                device.Backup();
                File.WriteAllText(Path.Combine(device.Root, "Device.plist"), plist);
                tool = ConfigureTool.CreateInstence();

                AppRemainManage manage = new AppRemainManage(new IPhoneConnector.IPhone(device.Root));
                List<AppRemainModel> remains = manage.StartFindAllRemainAppRecord();
                AppRemainModel gone = remains.Single();
                Assert.Equal("AppDomain-com.example.gone", gone.AppDomain);
                Assert.Equal("left.txt", gone.AppRemainFileList.Single().FileName);
                manage.DeleteRemainAppRecordFiles(remains);

                tool.UpdateFilesHashMoveDeleteFiles();
                Assert.False(File.Exists(gone.AppRemainFileList[0].FilePath));
                Assert.Empty(tool.ManifestData.FindRecords("AppDomain-com.example.gone", ""));
                Assert.Single(tool.ManifestData.FindRecords("AppDomain-com.example.chat", "chat.db"));
            }
        }
    }
}

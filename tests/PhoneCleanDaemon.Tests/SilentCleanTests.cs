using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using DllRegSvrLibrary.Register;
using PhoneCleanDaemon.DataAccess;
using PhoneCleanDaemon.DataBaseModel;
using PhoneCleanDaemon.Model;
using PhoneCleanDaemon.SocketService;
using PhoneCleanDaemon.ToolHelper;
using PhoneCleanDaemon.Utilities;
using ToolsHelper.Enum;
using ToolsHelper.RegisterInfo;
using ToolsHelper.Tool;
using Xunit;

namespace PhoneCleanDaemon.Tests
{
    /// <summary>
    /// The daemon's engine below its (WPF) view model: the cleaners loaded from "SilentCleanServer" by
    /// name as DeviceWindowVM does, the CleanData.db history, and the socket link to the cleaning app.
    /// One class, so the tests sharing the static socket server run one after another.
    /// </summary>
    public class SilentCleanTests
    {
        /// <summary>
        /// These entries go into the Applications dictionary of Device.plist: two app ids, each
        /// with a display name.
        /// </summary>
        private const string Apps =
            "<key>com.test.game</key><dict><key>CFBundleDisplayName</key><string>Game</string></dict>"
            + "<key>com.test.kept</key><dict><key>CFBundleDisplayName</key><string>Kept</string></dict>";

        /// <summary>
        /// The cleaner is found by assembly name and full type name. If the type is missing, the
        /// cast yields null and setting ClassName throws.
        /// </summary>
        private static AbstractDeviceJunk CreateCleaner(string className)
        {
            Assembly cleanAssembly = Assembly.Load("SilentCleanServer");
            AbstractDeviceJunk junk = (AbstractDeviceJunk)cleanAssembly.CreateInstance("PhoneCleanDaemon.DataAccess.QuickClean." + className);
            junk.ClassName = className;
            return junk;
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static SocketCommnication StartServer()
        {
            // Each server gets a fresh free port through PHONECLEAN_SILENT_PORT. The variable must
            // be set before SocketCommnication is built, and clients read the port back with
            // GetServicePort.
            Environment.SetEnvironmentVariable("PHONECLEAN_SILENT_PORT", FreePort().ToString());
            SocketCommnication server = new SocketCommnication();
            server.LauchService();
            return server;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // The check runs up to 50 times, 100 ms apart, so about 5 s. The last check is
            // returned, so a condition met at the final moment still passes.
            for (int i = 0; i < 50 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        private static TcpClient ConnectApp()
        {
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, SocketCommnication.GetServicePort());
            // With a 5 s timeout, ReadLine fails instead of hanging if fewer messages arrive.
            client.ReceiveTimeout = 5000;
            // The pause gives the server time to accept the client before anything is sent.
            Thread.Sleep(200);
            return client;
        }

        [Fact]
        public void Cleaners_DeleteDeviceJunk_RecordHistory_AndReportEachFileToTheApp()
        {
            using (TestDevice device = new TestDevice(Apps))
            {
                // Sizes are in bytes, and the files are zero-filled.
                string download = device.Add("Media/Downloads/a.tmp", 10);
                string downloadDb = device.Add("Media/Downloads/keep.sqlitedb", 5);
                string downloadSub = device.Add("Media/Downloads/sub/b.tmp", 20);
                string thumb = device.Add("Media/DCIM/.THMB/1.jpg", 30);
                string photo = device.Add("Media/DCIM/100APPLE/IMG_1.JPG", 40);
                string appCache = device.Add("Applications/com.test.game/Library/Caches/c/data.bin", 50);
                string keptCache = device.Add("Applications/com.test.kept/Library/Caches/k.bin", 60);
                string crash = device.Add("CrashReporter/app.ips", 70);
                // The app's "do not scan" list (AppSettingConfig.plist) keeps com.test.kept.
                string settingDir = Path.Combine(CommonTools.GetAPPDATAPath(), "calriVioConfig");
                Directory.CreateDirectory(settingDir);
                File.WriteAllText(ToolsHelpeView.GetAppSettingConfigFilePath(device.Serial),
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict><key>NotScanApp</key><array><string>com.test.kept</string></array></dict></plist>");

                SocketCommnication server = StartServer();
                using (TcpClient app = ConnectApp())
                {
                    CleanDataTool cleanTool = new CleanDataTool(device.Phone);
                    // The rows below must carry clean id 1, the first run in a fresh data folder.
                    int cleanId = cleanTool.GetCleanTimes();
                    SocketDevicesData socketData = SocketDevicesData.CreateInstence();
                    SlientDataModel slientData = new SlientDataModel { SerialNumber = device.Serial };
                    List<string> deleted = new List<string>();
                    // The cleaners run in this order, so deleted holds names in the order the
                    // messages are sent.
                    foreach (string className in new[] { "AppCachesJunk", "CrashLogJunk", "DownloadsTempJunk", "PhotosJunk" })
                    {
                        AbstractDeviceJunk junk = CreateCleaner(className);
                        junk.DeleteJunkEvent += (name, size) =>
                        {
                            deleted.Add(name);
                            // Each deleted file adds one history row and sends one message with
                            // the running count.
                            cleanTool.RecordCleanData(new RecordCleanModel { ClassName = className, CleanName = name, FilePath = name, FileSize = size, CleanTimes = DateTime.Now, CleanCount = cleanId });
                            slientData.FileCount = deleted.Count;
                            socketData.SendMessageDataToPhoneClean(slientData, CommandEnum.UpdateItemFeature, name);
                        };
                        junk.ScanJunkFilesData(device.Phone);
                        if (className == "DownloadsTempJunk")
                        {
                            // a.tmp (10) and sub/b.tmp (20) make 2 files and 30 bytes.
                            // keep.sqlitedb (5) is not counted.
                            Assert.Equal(2, junk.CleanTotalCount);
                            Assert.Equal(30, junk.CleanTotalSize);
                        }
                    }
                    // The database is closed before a separate connection reads it.
                    cleanTool.CloseDBConnection();

                    Assert.False(File.Exists(download) || File.Exists(downloadSub) || File.Exists(thumb) || File.Exists(appCache) || File.Exists(crash));
                    // Only DCIM/.THMB goes: the 100APPLE photo stays, and com.test.kept stays
                    // because of its listed bundle id.
                    Assert.True(File.Exists(downloadDb) && File.Exists(photo) && File.Exists(keptCache));
                    Assert.Equal(new[] { "1.jpg", "a.tmp", "app.ips", "b.tmp", "data.bin" }, deleted.OrderBy(n => n).ToArray());

                    // CleanData.db sits in a folder named by the serial under the app data path.
                    string db = Path.Combine(CommonTools.GetAPPDATAPath(), device.Serial, "CleanData.db");
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + db))
                    {
                        conn.Open();
                        SQLiteCommand cmd = new SQLiteCommand("SELECT clean_name, clean_size, clean_id FROM clean_content ORDER BY clean_name", conn);
                        List<string> rows = new List<string>();
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                            while (reader.Read())
                                rows.Add(reader.GetString(0) + ":" + reader.GetInt64(1) + ":" + reader.GetInt32(2));
                        Assert.Equal(new[] { "1.jpg:30:1", "a.tmp:10:1", "app.ips:70:1", "b.tmp:20:1", "data.bin:50:1" }, rows.ToArray());
                    }

                    StreamReader fromDaemon = new StreamReader(app.GetStream(), Encoding.UTF8);
                    // One JSON message per line, exactly one per deleted file.
                    List<SlientDataModel> messages = Enumerable.Range(0, 5).Select(i => JsonSerializer.Parse<SlientDataModel>(fromDaemon.ReadLine())).ToList();
                    Assert.All(messages, m => Assert.Equal("UpdateItemFeature", m.CommandName));
                    Assert.Equal(deleted.ToArray(), messages.Select(m => m.MessageName).ToArray());
                    // slientData is the same object each time, so each message carries the count
                    // at its send; the last is 5.
                    Assert.Equal(5, messages.Last().FileCount);
                    Assert.Equal(device.Serial, messages.Last().SerialNumber);
                }
            }
        }
        /// <summary>The en-US text of a key of PhoneCleanView's Resources/Langs/Resource.xaml (WPF, so read as XML).</summary>
        private static string EnglishText(string key, [CallerFilePath] string testFile = "")
        {
            // The path is relative to this source file through CallerFilePath, so the source tree
            // must be present when the test runs.
            string xaml = Path.Combine(Path.GetDirectoryName(testFile), "../../005_PhoneCleanView/src/PhoneCleanView/Resources/Langs/Resource.xaml");
            // Keys are x:Key attributes in the XAML namespace. Single throws if a key is missing
            // or appears twice.
            return XDocument.Load(xaml).Root.Elements().Single(e => (string)e.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")) == key).Value;
        }

        [Fact]
        public void OptionSwitchedOffInPhoneCleanSettings_IsNotCleanedByTheDaemon()
        {
            using (TestDevice device = new TestDevice(Apps))
            {
                string crash = device.Add("CrashReporter/app.ips", 70);
                // PhoneCleanView's CommonSettingViewModel.SetScanItem (WPF) saves the switch under the
                // item's text (scan_<item>) in <mode>.ini of the device's setting folder.
                SoftwareInfo.ProgramAppName = "PhoneClean";
                string mode = PhoneCleanView.Utilities.CleanTypeEnum.SilentClean.ToString();
                string itemName = EnglishText("scan_" + PhoneCleanView.Utilities.ScanChildItem.CrashLogJunk.ToString().ToLower());
                Win32API.WritePrivateProfileString(mode, itemName, "false", Path.Combine(PhoneCleanView.Utilities.ToolsHelperView.GetSettingConfigPath(device.Serial), mode + ".ini"));

                // The daemon's DeviceWindowVM.CreateViewQuickCleanOptions (WPF) reads "Crash Log" there
                // and cleans it unless it is saved as false.
                SoftwareInfo.ProgramAppName = "SilentCleanServer";
                StringBuilder option = new StringBuilder(500);
                // This finds the saved switch only if the resource's English text is "Crash Log"
                // and both paths name the same file. Empty or missing means clean.
                Win32API.GetPrivateProfileString("SilentClean", "Crash Log", null, option, 500, ToolsHelpeView.GetPhoneCleanItemsConfigPath(device.Serial));
                // Convert.ToBoolean throws on text other than true or false.
                if (string.IsNullOrEmpty(option.ToString()) || Convert.ToBoolean(option.ToString()))
                    CreateCleaner("CrashLogJunk").ScanJunkFilesData(device.Phone);
                Assert.True(File.Exists(crash));
            }
        }

        [Fact]
        public void SocketRoundTrip_AppCommandsReachTheDaemon_DaemonStatesReachTheApp()
        {
            SocketCommnication server = StartServer();
            List<string> received = new List<string>();
            // The event comes from the server's thread, hence the lock.
            server.NoticeReciveEvent += (serial, status) =>
            {
                lock (received)
                    received.Add(serial + "/" + status);
            };
            PhoneCleanView.DataAccess.SocketClient.SocketClientCom app = PhoneCleanView.DataAccess.SocketClient.SocketClientCom.getInstence();
            app.SendMessage("SN1", (int)PhoneCleanView.DataAccess.SocketClient.MessageType.enableWifiClean);
            app.SendMessage("SN1-True", 4);
            Assert.True(WaitFor(() => { lock (received) return received.Count == 3; }));
            // "Request/10" arrives before the two sent messages.
            Assert.Equal(new[] { "Request/10", "SN1/2", "SN1-True/4" }, received.ToArray());

            // The daemon's answers reach the app's link; the app shows each as one of the states
            // SilentCleanViewModel reads. (Parsing them into PhoneCleanView's model needs WPF, so not under Mono.)
            List<string> lines = new List<string>();
            PhoneCleanView.DataAccess.SocketClient.SocketClient link = new PhoneCleanView.DataAccess.SocketClient.SocketClient();
            link.ReceiveMessageEvent += line => { lock (lines) lines.Add(line); };
            // This second link receives the daemon's broadcasts. The pause lets the server
            // register it before sending.
            Assert.True(link.Connect(SocketCommnication.GetServicePort()));
            Thread.Sleep(200);
            string[] commands = { "Connected", "UpdateItemFeature", "CleanComplete", "ReturnCleanOverPassFromDevice", "ReturnCleanStopFromDevice", "CleanFailedFromDevice" };
            foreach (string command in commands)
                SocketCommnication.SendMessage(JsonSerializer.Stringify(new SlientDataModel { SerialNumber = "SN1", CommandName = command }));
            Assert.True(WaitFor(() => { lock (lines) return lines.Count == commands.Length; }));
            string[] shown = lines.Select(l => PhoneCleanView.DataAccess.SocketClient.SocketClientCom.ToViewCommand(JsonSerializer.Parse<SlientDataModel>(l).CommandName)).ToArray();
            // Each command maps to one view state, in send order.
            Assert.Equal(new[] { "Still", "UpdateItemFeature", "Completed", "ImproWifiScanIsLimit", "UserPause", "Terminate" }, shown);
            link.Close();
        }

        [Fact]
        public void SocketServer_NoticesTheAppLeaving()
        {
            // The app's USB-held phones are free again once it is gone.
            SocketCommnication server = StartServer();
            ManualResetEvent appLeft = new ManualResetEvent(false);
            server.NoticeCleanEvent += () => appLeft.Set();
            // The client connects and closes at once; the server must notice within 5 s.
            ConnectApp().Close();
            Assert.True(appLeft.WaitOne(5000));
        }

        [Fact]
        public void SetScanSkip_FromTheDeleteHandler_StopsTheAppCleanerAtOnce()
        {
            // The free-tier cap stops a cleaner this way once 500 MB are cleaned.
            using (TestDevice device = new TestDevice(Apps))
            {
                device.Add("Applications/com.test.game/Library/Caches/1.bin", 1);
                device.Add("Applications/com.test.game/Library/Caches/2.bin", 1);
                device.Add("Applications/com.test.kept/Library/Caches/3.bin", 1);
                AbstractDeviceJunk junk = CreateCleaner("AppCachesJunk");
                // Calling SetScanSkip inside the handler stops the scan after the first deletion,
                // so only one of the three cache files goes.
                junk.DeleteJunkEvent += (name, size) => junk.SetScanSkip();
                junk.ScanJunkFilesData(device.Phone);
                Assert.Equal(1, junk.CleanTotalCount);
                Assert.Equal(2, Directory.GetFiles(device.Root, "*.bin", SearchOption.AllDirectories).Length);
            }
        }

        [Fact]
        public void RegisterNotice_WithAStoredLicence_IsRefusedAndTheLicenceCleared()
        {
            using (TestDevice device = new TestDevice(""))
            {
                // The register folder must exist before the licence is stored.
                Directory.CreateDirectory(CommonTools.GetRegisterFolderPath());
                RegisterManager manager = RegisterManager.CreateInstence();
                // Stored as the app stores it, with its own BaseAES.
                string licence = PhoneCleanView.Utilities.AESManager.BaseAES.EncryptData("PC-TEST-KEY");
                RegisterCFManager.GetInstence("").Set(RegisterInfoEnum.licence, licence, false);
                Assert.False(manager.Verify());
                Assert.Equal("UnRegister", SoftwareInfo.RegCodeText);
                // After the refusal the stored licence reads back as empty.
                Assert.Equal("", RegisterCFManager.GetInstence("").Get<string>(RegisterInfoEnum.licence, ""));
            }
        }
    }
}

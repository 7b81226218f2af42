using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PhoneCleanUI.DataAccess;
using PhoneCleanUI.DataAccess.BackUpRestore;
using Xunit;

namespace PhoneCleanUI.Tests
{
    /// <summary>
    /// The scans below ProgressViewModel (WPF, not loaded under Mono, like the start-up and the backup
    /// window): each item of the scan options is made by class name from this program's assembly as
    /// ProgressViewModel makes it, the quick items scan the device, the deep items the backup just
    /// made, and every deep item's clean reports its end (the next item waits for it).
    /// </summary>
    [Collection("backup")]
    public class ScanTests
    {
        private static AbstractDeviceJunk Create(string mode, string className)
        {
            AbstractDeviceJunk junk = (AbstractDeviceJunk)Assembly.Load("PhoneCleanUI").CreateInstance("PhoneCleanUI.DataAccess." + mode + "." + className);
            junk.ClassName = className;
            return junk;
        }

        [Fact]
        public void QuickAndDeepItemsMadeByNameFindTheirJunkAndEveryDeepCleanEnds()
        {
            using (TestDevice device = new TestDevice("com.example.kept", "com.example.gone"))
            {
                string db = device.Local("Media/Radio/Radio.db");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(db));
                QuickCleanTests.Execute(db, "create table ZSTATION (Z_PK integer, ZCORE_SEED_NAME text, ZNAME text, ZSTATION_DESCRIPTION text);"
                    + "create table ZSKIPHISTORY (Z_PK integer, ZSTATION_ID integer);"
                    + "insert into ZSTATION values (1, 'Artist A', 'Station A', 'a'); insert into ZSKIPHISTORY values (10, 1);");

                AbstractDeviceJunk radio = Create("QuickClean", "RadioTempJunk");
                radio.ScanJunkFilesData(device.Pod);
                Assert.Equal(new[] { "Station A" }, radio.RadioHistoryList.Select(r => r.TitleText));

                device.Run(PipeType.BackUp);
                device.WritePlist("com.example.kept");
                device.OpenBackup();
                string[] deep = { "AppNotificationJunk", "AppRemainFilesJunk", "RunningAppJunk", "SafariCookieJunk", "SpeedUpJunk", "SurplusFilesJunk" };
                List<AbstractDeviceJunk> items = deep.Select(c => Create("DeepClean", c)).ToList();
                // Speed Up's scan only animates on the WPF dispatcher.
                items.Where(i => i.ClassName != "SpeedUpJunk").ToList().ForEach(i => i.ScanJunkFilesData(device.Pod));
                Assert.Equal(new[] { 0, 1, 0, 0, 0, 0 }, items.Select(i => i.FileCount));
                Assert.Equal("AppDomain-com.example.gone", items[1].AppRemainList.Single().AppDomain);

                int ended = 0;
                foreach (AbstractDeviceJunk item in items)
                {
                    item.CleanCompleteEvent += () => ended++;
                    item.CleanJunkFilesData();
                }
                Assert.Equal(deep.Length, ended);
            }
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Reflection;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;
using ToolsHelper.RegisterInfo;
using Xunit;

namespace PhoneCleanLite.Tests
{
    /// <summary>
    /// The update check's reading of the downloaded update description (AutoUpdate, shared by
    /// PhoneCleanLite and PhoneCleanUI): only newer versions of this program count, the newest
    /// by date wins, with its release notes.
    /// </summary>
    public class AutoUpdateTests
    {
        [Fact]
        public void UpdateDescription_KeepsNewerVersionsOfThisProgram_AndPicksTheNewest()
        {
            // A unique name keeps parallel runs from sharing the file.
            string path = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<updates><software name=\"PhoneCleanLite\">"
                + Update("2026-01-01", "0.9.0.0", "old")
                + Update("2026-02-01", "2.0.0.0", "two")
                + Update("2026-03-01", "3.0.0.0", "three")
                + "</software><software name=\"Other\">" + Update("2026-04-01", "9.0.0.0", "other") + "</software></updates>");
            try
            {
                // ProgramAppName selects which software element counts.
                SoftwareInfo.ProgramAppName = "PhoneCleanLite";
                AutoUpdate update = AutoUpdate.getInstence();
                // Private methods are reached by name through reflection. A rename breaks this
                // only at run time.
                IList list = (IList)typeof(AutoUpdate).GetMethod("ParseUpdateXml", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(update, new object[] { path });
                Assert.Equal(2, list.Count);

                // GetlatestUpdate returns through its out parameter, which Invoke writes back into
                // args[1].
                object[] args = { list, null };
                typeof(AutoUpdate).GetMethod("GetlatestUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(update, args);
                UpdateInfo latest = (UpdateInfo)args[1];
                Assert.Equal(new Version(3, 0, 0, 0), latest.AppVersion);
                // A mustupdate of "1" reads as true.
                Assert.True(latest.MustUpdate);
                Assert.Equal("http://localhost/three", latest.UpdateURI);
                Assert.Equal("three notes", Assert.Single(latest.ReleaseLogList).Detail);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static string Update(string date, string version, string name)
        {
            // Each entry has one en-US release note, "<name> notes", and a URI built from its
            // name.
            return "<update datetime=\"" + date + "\"><name>" + name + "</name><version>" + version + "</version>"
                + "<release_date>" + date + "</release_date><mustupdate>1</mustupdate><uri>http://localhost/" + name + "</uri>"
                + "<remark></remark><release_log><content language=\"en-US\" type=\"New\" display=\"true\">" + name
                + " notes</content></release_log></update>";
        }
    }
}

/*
 * Checks that the update-config reader pulls the offered build, minimum build, auto flag,
 * per-language notes and server list out of a plist's "win" section. Each test writes a plist to a
 * temp file and points the reader at it. It then calls the init step followed by the update and
 * config parse steps. The second test repeats the parse to check that the lists are not filled
 * twice.
 */
using System;
using System.IO;
using PhoneCleanView.Utilities;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// The update check reads the downloaded config plist: its "win" section gives the offered
    /// build, the minimum supported build, whether to ask automatically and the notes per language.
    /// </summary>
    public class UpdateConfigTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own file name and cannot
        /// read another test's plist.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N") + ".plist");

        public void Dispose()
        {
            // Runs after each test and removes that test's temp plist.
            File.Delete(_path);
        }

        [Fact]
        public void AnalyzeConfig_ReadsTheWinUpdateAndServers()
        {
            // The "mac" section carries build 1, so the asserted 20250301 shows that only "win" is
            // read; the fr-FR entry has no notes array on purpose.
            File.WriteAllText(_path, @"<?xml version=""1.0"" encoding=""UTF-8""?>
<plist version=""1.0""><dict>
 <key>mac</key><dict><key>update</key><dict><key>product</key><dict><key>build</key><string>1</string></dict></dict></dict>
 <key>win</key><dict>
  <key>update</key><dict>
   <key>product</key><dict>
    <key>build</key><string>20250301</string><key>version</key><string>5.1.0</string>
    <key>min</key><string>20200101</string><key>isauto</key><false/>
   </dict>
   <key>text</key><array>
    <dict><key>language</key><string>en-US</string><key>url</key><string>http://localhost/download</string>
     <key>text</key><array><string>Faster scan.</string><string>Fixes.</string></array></dict>
    <dict><key>language</key><string>fr-FR</string><key>url</key><string>http://localhost/fr</string></dict>
   </array>
  </dict>
  <key>config</key><dict><key>serverkey</key><string>k1</string>
   <key>server</key><array><string>http://localhost/a</string><string>http://localhost/b</string></array></dict>
 </dict>
</dict></plist>");
            AnalyzeConfig config = AnalyzeConfig.getInstence();
            config.PlistPath = _path;

            // Setup order used by both tests: path first, then init, then the two parse steps.
            config.InitAnalyzeConfig();
            config.AnalyzeUpdateContent();
            config.AnalyzeConfigContent();

            UpdateDataModel update = config.UpdateModel;
            Assert.Equal("20250301", update.Build);
            Assert.Equal("5.1.0", update.Version);
            // The plist key "min" lands in SupportMinVersion.
            Assert.Equal("20200101", update.SupportMinVersion);
            Assert.False(update.IsAuto);
            Assert.Equal(2, update.LanguageList.Count);
            Assert.Equal("http://localhost/download", update.LanguageList[0].Url);
            Assert.Equal(new[] { "Faster scan.", "Fixes." }, update.LanguageList[0].TextList);
            // A language entry with no notes array must yield an empty list, not null.
            Assert.Empty(update.LanguageList[1].TextList);
            Assert.Equal("k1", config.ConfigDataModel.ServerKey);
            Assert.Equal(2, config.ConfigDataModel.ServerList.Count);
        }

        [Fact]
        public void AnalyzeConfig_SecondParseOfTheSameConfigKeepsNotesAndServers()
        {
            // One note and one server, so a parse that appends instead of replacing would show up
            // as two entries.
            File.WriteAllText(_path, @"<?xml version=""1.0"" encoding=""UTF-8""?>
<plist version=""1.0""><dict><key>win</key><dict>
 <key>update</key><dict><key>text</key><array>
  <dict><key>language</key><string>en-US</string><key>text</key><array><string>Fixes.</string></array></dict>
 </array></dict>
 <key>config</key><dict><key>server</key><array><string>http://localhost/a</string></array></dict>
</dict></dict></plist>");
            AnalyzeConfig config = AnalyzeConfig.getInstence();
            config.PlistPath = _path;
            config.InitAnalyzeConfig();
            config.AnalyzeUpdateContent();
            config.AnalyzeConfigContent();

            // Parses again on the same object without a new init; the asserts below require the
            // same single entries as after the first parse.
            config.AnalyzeUpdateContent();
            config.AnalyzeConfigContent();

            Assert.Equal(new[] { "Fixes." }, config.UpdateModel.LanguageList[0].TextList);
            Assert.Equal(new[] { "http://localhost/a" }, config.ConfigDataModel.ServerList);
        }
    }
}

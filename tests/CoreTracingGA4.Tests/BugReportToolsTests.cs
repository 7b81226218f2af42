using System;
using System.IO;
using BugReport.Tool;
using Xunit;

namespace CoreTracingGA4.Tests
{
    public class BugReportToolsTests
    {
        [Fact]
        public void GetAPPDATAPath_CreatesMakerAndProductFolderUnderAppData()
        {
            // The call must also create the folder, and the test leaves that folder behind in the
            // user's profile.
            string path = Tools.GetAPPDATAPath();

            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Assert.Equal(Path.Combine(appData, "calriVio", "PhoneClean"), path);
            Assert.True(Directory.Exists(path));
        }
    }
}

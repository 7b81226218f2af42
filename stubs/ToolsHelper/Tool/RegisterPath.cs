// Stand-in for ToolsHelper.Tool.RegisterPath of the maker's ToolsHelper library (not available):
// the HKLM keys, value names and file name of the phone driver's support libraries.
namespace ToolsHelper.Tool
{
    public static class RegisterPath
    {
        public const string iTunes_32bite_AppSupport = @"SOFTWARE\Wow6432Node\Apple Inc.\Apple Application Support";
        public const string iTunes_64bite_AppSupport = @"SOFTWARE\Apple Inc.\Apple Application Support";
        public const string iTunes_32bite_MobileSupport = @"SOFTWARE\Wow6432Node\Apple Inc.\Apple Mobile Device Support\Shared";
        public const string iTunes_64bite_MobileSupport = @"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared";

        public static class KeyName
        {
            public const string InstallDir = "InstallDir";
            public const string iTunesMobileDeviceDLL = "iTunesMobileDeviceDLL";
            public const string ATHostDLL = "AirTrafficHostDLL";
        }

        public static class AppleAppFileName
        {
            public const string coreFoundationFile = "CoreFoundation.dll";
        }
    }
}

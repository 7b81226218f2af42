// Stand-in for ToolsHelper.Tool.SettingContains of the maker's ToolsHelper library (not available):
// the INI key of the Wi-Fi switch and the buffer length used to read INI values.
namespace ToolsHelper.Tool
{
    public static class SettingContains
    {
        public const int lenth = 2000;
        public const string WifiEnable = "isWifiEnable";
    }
}

/*
 * Holds one static read-only value that selects the build's EnumVersion variant.
 */
namespace PhoneCleanView.Utilities
{
    using System.Windows;

    public static class CustomizedVersionHelper
    {
        public static readonly EnumVersion softwareVersion = EnumVersion.ProxyVersion_JP;
    }
}

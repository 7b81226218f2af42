// Stand-in for the media library's device family (the device plist's "Family", else from the product type).
namespace ImobiePodLib
{
    public enum IPodFamily
    {
        UNKNOWN,
        IPOD_CLASSIC,
        IPOD_NANO,
        IPOD_NANO_WITH_VIDEO,
        IPOD_TOUCH,
        IPHONE,
        IPHONE3G,
        IPHONE4,
        IPHONE4G,
        IPAD,
        IPAD_FAMILY_3,
        IPAD_FAMILY_4
    }
}

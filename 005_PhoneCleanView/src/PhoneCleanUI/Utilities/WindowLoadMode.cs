/*
 * Tells apart window content loaded from a web page, from text content, or from another source.
 */
namespace PhoneCleanUI.Utilities {
    public enum WindowLoadMode {
        WebPage,
        TextContent,
        Other
    }
}

/*
 * Declares an enum naming five text encodings: Latin-1, UTF-8 and three UTF-16 forms.
 */
using Utilities.MediaTool;


namespace Utilities.MediaTool
{
    public enum StringType
    {
        Latin1,
        UTF16,
        UTF16BE,
        UTF8,
        UTF16LE
    }
    
    


}

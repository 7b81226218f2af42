using System.Windows.Controls;

namespace PhoneClean.View.Controls
{
    /// <summary>
    /// Button of the window chrome and dialogs.
    /// </summary>
    public class ImageButton : Button
    {
    }
}

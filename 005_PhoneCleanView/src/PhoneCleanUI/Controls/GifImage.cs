using System.Windows.Controls;

namespace PhoneCleanUI.Controls
{
    /// <summary>
    /// The waiting image of the loading dialog.
    /// </summary>
    public class GifImage : Image
    {
    }
}

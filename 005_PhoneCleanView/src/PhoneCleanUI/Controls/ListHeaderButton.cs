using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.Controls
{
    /// <summary>
    /// Column header of the sortable lists; SortDirectionVal holds the direction the list is
    /// sorted in ("Ascending" or "Descending").
    /// </summary>
    public class ListHeaderButton : Button
    {
        public static readonly DependencyProperty SortDirectionValProperty = DependencyProperty.Register(
            "SortDirectionVal", typeof(string), typeof(ListHeaderButton), new FrameworkPropertyMetadata("Ascending"));

        public string SortDirectionVal
        {
            get { return (string)GetValue(SortDirectionValProperty); }
            set { SetValue(SortDirectionValProperty, value); }
        }
    }
}

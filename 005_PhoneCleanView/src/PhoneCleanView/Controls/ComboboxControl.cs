/*
 * A ComboBox with two extra dependency properties: an int BackupNum defaulting to 0 and a
 * ComboboxItemVisibility defaulting to Collapsed. Both are flagged to re-render on change and have
 * no change callbacks.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Controls
{
    public class ComboboxControl : ComboBox
    {
        public static readonly DependencyProperty BackupNumProperty =
            DependencyProperty.Register("BackupNum", typeof(int), typeof(ComboboxControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ComboboxItemVisibilityProperty =
            DependencyProperty.Register("ComboboxItemVisibility", typeof(Visibility), typeof(ComboboxControl),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        static ComboboxControl()
        {
            // Points the default style key at this type, so the theme style written for
            // ComboboxControl is applied instead of the plain ComboBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboboxControl), new FrameworkPropertyMetadata(typeof(ComboboxControl)));
        }

        public int BackupNum
        {
            get { return (int)GetValue(BackupNumProperty); }
            set { SetValue(BackupNumProperty, value); }
        }

        public Visibility ComboboxItemVisibility
        {
            get { return (Visibility)GetValue(ComboboxItemVisibilityProperty); }
            set { SetValue(ComboboxItemVisibilityProperty, value); }

        }
    }
}

/*
 * Supplies a Style to a multi-binding by looking up the resource key in values[1] from the
 * FrameworkElement in values[0]. It falls back to the "MyDefaultStyleName" resource and converts
 * one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PhoneCleanUI.Converts
{
  public class StyleConverter : IMultiValueConverter
  {
    #region IMultiValueConverter 成员

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      FrameworkElement element = values[0] as FrameworkElement;
      string styleKey = values[1] as string;
      // A missing or non-string key yields null, so the target keeps no style.
      if (styleKey == null)
      { return null; }

      Style style = (Style)element.TryFindResource(styleKey);
      if (style == null) style = (Style)element.TryFindResource("MyDefaultStyleName");
      return style;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }

}

/*
 * Formats a byte count bound in WPF as display text. A positive long goes through
 * ToolsHelpeView.GetFileSizeString, with a digit count taken from the converter parameter. A value
 * of -1 maps to the resource text_id_43, and any other value, including zero and values that fail
 * the cast, maps to text_id_308. A null value is returned unchanged, and converting back is not
 * supported.
 */
using PhoneCleanUI.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Converts
{
    public class CapacityConvert : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                long size = 0L;
                if (value.ToString()!="0")
                {
                    try
                    {
                        // The unboxing cast succeeds only for a boxed long; a boxed int or a
                        // string throws, is logged, and leaves size at 0, so the text_id_308 text
                        // is shown.
                        size = (long)value;
                    }
                    catch (Exception ex)
                    {

                        size = 0L;
                        LogMessager.WriteInfo("Capacity Convert Size Error!Exception:"+ex.Message);
                    }
                }
                if (size>0L)
                {
                    int k = 0;
                    if (parameter == null)
                    {
                        k = 2;
                    }
                    else
                    {
                        try
                        {
                            // A missing or non-integer parameter falls back to 2, which becomes
                            // the second argument to GetFileSizeString.
                            k = int.Parse(parameter.ToString());
                            
                        }
                        catch
                        {
                            k = 2;
                        }
                    }            
                    string sizeText = "";   
                    try
                    {
                        sizeText = ToolsHelpeView.GetFileSizeString(size, k);
                    }
                    catch
                    {
                        sizeText = LanguageResManager.GetResourceValue("text_id_308");
                    }

                    return sizeText;
                }
                else
                {
                    if (size == -1L)
                    {
                        return LanguageResManager.GetResourceValue("text_id_43");
                    }
                    return LanguageResManager.GetResourceValue("text_id_308");
                }
                
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}

/*
 * WPF value converter that returns the bound Boolean as is: true gives true and false gives false.
 * A value that is not a Boolean throws on the cast. ConvertBack always throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace Revit2GFCControls.ElementTransRule.Converters
{
    class CellEditableConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object Value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean isName = (Boolean)Value;
            if (isName)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object Value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

/*
 * Converts a CheckBoxState to a nullable bool for a checkbox binding, and converts the checkbox
 * value back. Selected maps to true, and both unselected and multi-selected map to false. Going
 * back, only true gives eSelected; false and null both give eUnSelected. A multi-selected state
 * therefore does not survive a round trip.
 */
using Revit2GFCControls.ModelCheckReport.Models;
using Revit2GFCControls.ModelCheckReport.Views;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Revit2GFCControls.ModelCheckReport.Converters
{
    //将CheckBoxState 转换为NUllableBool
    internal class StateToNullableBoolConverter : IValueConverter
    {
        #region 方法重载

        //convert
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays null for input that is not a known CheckBoxState, which leaves the checkbox
            // indeterminate.
            object ret = null;

            try
            {
                CheckBoxState state = (CheckBoxState) value;

                switch (state)
                {
                    case CheckBoxState.eSelected:
                        ret = true;
                        break;

                    case CheckBoxState.eUnSelected:
                        ret = false;
                        break;

                    // Multi-selected shows as unchecked, so binding it back yields eUnSelected
                    // rather than eMultiSelected.
                    case CheckBoxState.eMultiSelected:
                        ret = false;
                        break;
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        //convertback
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool checkValue = true;

            CheckBoxState ret = CheckBoxState.eUnSelected;

            try
            {
                // A value that is not a bool or null makes the cast throw; the catch then leaves
                // ret as eUnSelected.
                bool? resource = (bool?) value;

                // The indeterminate checkbox state is treated as unselected.
                if (resource == null)
                {
                    ret = CheckBoxState.eUnSelected;
                }
                else
                {
                    if (resource == checkValue)
                    {
                        ret = CheckBoxState.eSelected;
                    }
                    else
                    {
                        ret = CheckBoxState.eUnSelected;
                    }
                }

            }
            catch (Exception)
            {
            }

            return ret;     //最后判断是没有选中还是选中
        }

        #endregion 方法重载
    }
}

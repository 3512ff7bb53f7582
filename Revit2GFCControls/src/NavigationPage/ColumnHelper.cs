/*
 * Builds a DataGridView column from a type name: a combo box column for one exact name, and a text
 * box column for anything else.
 */
using System.Windows.Forms;

namespace Revit2GFCControls.NavigationPage
{
    class ColumnHelper
    {
        public static DataGridViewColumn CreateColumn(string ColumnType= "")
        {
            if (ColumnType.CompareTo("DataGridViewComboBoxColumn")==0)
            {
                var _checkBoxColumn = new DataGridViewComboBoxColumn();
                // The combo box cells show no drop-down button until edited.
                _checkBoxColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                return _checkBoxColumn;
            }

            return new DataGridViewTextBoxColumn();
        }
    }
}

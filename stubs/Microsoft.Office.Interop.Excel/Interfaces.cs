// Stand-in for the interfaces of the Excel primary interop assembly (Microsoft.Office.Interop.Excel)
// that the add-in calls. As in the interop assembly, Application is a [ComImport] interface whose
// [CoClass] lets `new Application()` create it; here the coclass is a plain managed class
// (Application.cs). Cell indexers return dynamic, as the interop types do when embedded.
// C# cannot declare the interop assembly's named indexed properties (Range.Value[...],
// Worksheet.Range[...]), and the runtime binder cannot bind them when an argument is dynamic, so
// those two are properties returning a small accessor with an indexer: the calls read the same.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        Workbooks Workbooks { get; }

        /// <summary>The worksheets of the active workbook.</summary>
        Sheets Worksheets { get; }

        bool Visible { get; set; }
    }

    public interface Workbooks
    {
        /// <summary>Adds a new blank workbook, which becomes the active one.</summary>
        Workbook Add(object Template);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }

        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local);
    }

    public interface Sheets
    {
        /// <summary>Adds a worksheet before the active sheet (the callers give no argument); it becomes the active one.</summary>
        object Add(object Before, object After, object Count, object Type);

        /// <summary>A sheet by its 1-based position.</summary>
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        string Name { get; set; }

        /// <summary>All the cells of the sheet; Cells[row, column] is one cell.</summary>
        Range Cells { get; }

        /// <summary>Range[cell1, cell2] is the rectangle spanned by two cells.</summary>
        RangeByCorners Range { get; }
    }

    public interface Range
    {
        /// <summary>
        /// The cell at (RowIndex, ColumnIndex), counted from 1 at the range's top left corner;
        /// setting it sets that cell's value.
        /// </summary>
        [IndexerName("_Default")]
        dynamic this[object RowIndex, object ColumnIndex] { get; set; }

        /// <summary>Value[Type.Missing]: setting it sets every cell of the range.</summary>
        RangeValue Value { get; }

        /// <summary>The width of the range's columns, in characters of the standard font.</summary>
        object ColumnWidth { set; }

        Interior Interior { get; }
    }

    public interface RangeByCorners
    {
        Range this[object Cell1, object Cell2] { get; }
    }

    public interface RangeValue
    {
        object this[object RangeValueDataType] { set; }
    }

    public interface Interior
    {
        /// <summary>The fill colour as Excel takes it: red + green * 256 + blue * 65536.</summary>
        object Color { set; }
    }

    public enum XlSaveAsAccessMode
    {
        xlShared = 2,
    }
}

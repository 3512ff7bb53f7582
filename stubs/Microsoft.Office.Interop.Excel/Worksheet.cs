// Stand-in for Excel's Worksheet, Range and Interior objects (Excel automation through
// Microsoft.Office.Interop.Excel): a sheet keeps its cell values, column widths and fills.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Office.Interop.Excel
{
    internal class WorksheetClass : Worksheet
    {
        internal readonly Dictionary<(int Row, int Column), object> Values = new Dictionary<(int, int), object>();
        internal readonly Dictionary<(int Row, int Column), int> Fills = new Dictionary<(int, int), int>();
        internal readonly Dictionary<int, double> Widths = new Dictionary<int, double>();

        internal WorksheetClass(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Range Cells => new RangeClass(this, 1, 1, int.MaxValue, int.MaxValue);

        public RangeByCorners Range => new Corners(this);

        private class Corners : RangeByCorners
        {
            private readonly WorksheetClass sheet;

            internal Corners(WorksheetClass sheet)
            {
                this.sheet = sheet;
            }

            public Range this[object Cell1, object Cell2]
            {
                get
                {
                    RangeClass a = (RangeClass)Cell1, b = (RangeClass)Cell2;
                    return new RangeClass(sheet, Math.Min(a.Top, b.Top), Math.Min(a.Left, b.Left),
                        Math.Max(a.Bottom, b.Bottom), Math.Max(a.Right, b.Right));
                }
            }
        }
    }

    /// <summary>
    /// A rectangle of cells, rows and columns counted from 1, both ends included (public: the add-in
    /// reaches it through dynamic calls).
    /// </summary>
    public class RangeClass : Range
    {

        internal RangeClass(WorksheetClass sheet, int top, int left, int bottom, int right)
        {
            Sheet = sheet;
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        internal WorksheetClass Sheet { get; }

        internal int Top { get; }

        internal int Left { get; }

        internal int Bottom { get; }

        internal int Right { get; }

        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get => Cell(RowIndex, ColumnIndex);
            set => Cell(RowIndex, ColumnIndex).SetValue(value);
        }

        public RangeValue Value => new ValueAccess(this);

        public object ColumnWidth
        {
            set
            {
                // The width is not range-checked here, whereas Excel rejects a column width above
                // 255.
                double width = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                for (int column = Left; column <= Math.Min(Right, MaxColumn); column++)
                    Sheet.Widths[column] = width;
            }
        }

        public Interior Interior => new InteriorClass(this);

        private const int MaxRow = 1048576, MaxColumn = 16384;

        private RangeClass Cell(object rowIndex, object columnIndex)
        {
            // The indices are not checked against the sheet: Excel throws for a cell outside it,
            // while this stub builds a range there.
            int row = Top + Convert.ToInt32(rowIndex) - 1;
            int column = Left + Convert.ToInt32(columnIndex) - 1;
            return new RangeClass(Sheet, row, column, row, column);
        }

        internal IEnumerable<(int, int)> Each()
        {
            for (int row = Top; row <= Math.Min(Bottom, MaxRow); row++)
                for (int column = Left; column <= Math.Min(Right, MaxColumn); column++)
                    yield return (row, column);
        }

        private void SetValue(object value)
        {
            object typed = AsTyped(value);
            foreach (var cell in Each())
            {
                if (typed == null)
                    Sheet.Values.Remove(cell);
                else
                    Sheet.Values[cell] = typed;
            }
        }

        /// <summary>
        /// A value as Excel stores it: text is read as typed input, so "12" becomes the number 12,
        /// a leading apostrophe keeps the rest as text, and "" empties the cell.
        /// </summary>
        private static object AsTyped(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                // Unlike Excel, text that Excel would read as a date, a percentage, TRUE or FALSE,
                // or a formula starting with = stays text here; only plain numbers are converted.
                case string text:
                    if (text.Length == 0)
                        return null;
                    if (text[0] == '\'')
                        return text.Substring(1);
                    if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number))
                        return number;
                    return text;
                case IConvertible convertible when convertible.GetTypeCode() >= TypeCode.SByte && convertible.GetTypeCode() <= TypeCode.Decimal:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // A bool or DateTime reaches ToString and is stored as text here, whereas Excel
                // keeps a bool as a logical value and a DateTime as a date.
                default:
                    return value.ToString();
            }
        }

        private class ValueAccess : RangeValue
        {
            private readonly RangeClass range;

            internal ValueAccess(RangeClass range)
            {
                this.range = range;
            }

            public object this[object RangeValueDataType]
            {
                set => range.SetValue(value);
            }
        }
    }

    /// <summary>The fill of a range (public: the add-in reaches it through dynamic calls).</summary>
    public class InteriorClass : Interior
    {
        private const int White = 0xFFFFFF;
        private readonly RangeClass range;

        internal InteriorClass(RangeClass range)
        {
            this.range = range;
        }

        /// <summary>Excel keeps the low 24 bits of the number: red, green and blue bytes.</summary>
        public object Color
        {
            set
            {
                int color = (int)(Convert.ToInt64(value, CultureInfo.InvariantCulture) & White);
                foreach (var cell in range.Each())
                    range.Sheet.Fills[cell] = color;
            }
        }
    }
}

// Stand-in for libxl.Sheet (libxl): a worksheet of a Book; rows and columns count from 0.
using NPOI.SS.UserModel;

namespace libxl
{
    public class Sheet
    {
        private readonly ISheet sheet;

        internal Sheet(ISheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>Writes a string into the cell at (row, col).</summary>
        public bool writeStr(int row, int col, string value)
        {
            if (row < 0 || col < 0)
                return false;
            WriteCell(sheet, row, col, value);
            return true;
        }

        /// <summary>
        /// Sets the area that libxl's column autofit (setCol with width -1) measures. The add-in
        /// never asks for an autofit, so, as in libxl, no column width changes here.
        /// </summary>
        public void setAutoFitArea(int rowFirst, int colFirst, int rowLast, int colLast)
        {
        }

        internal static void WriteCell(ISheet sheet, int row, int col, string value)
        {
            IRow sheetRow = sheet.GetRow(row) ?? sheet.CreateRow(row);
            ICell cell = sheetRow.GetCell(col) ?? sheetRow.CreateCell(col);
            cell.SetCellValue(value);
        }
    }
}

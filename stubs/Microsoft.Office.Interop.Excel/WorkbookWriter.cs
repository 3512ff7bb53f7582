// Part of the stand-in for Excel automation (Microsoft.Office.Interop.Excel): writes the in-memory
// sheets through NPOI, as an .xlsx (XSSF) or an Excel 97-2003 .xls (HSSF) workbook.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    internal static class WorkbookWriter
    {
        internal static void Write(IEnumerable<WorksheetClass> sheets, string path, bool xls)
        {
            IWorkbook workbook = xls ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            var styles = new Dictionary<int, ICellStyle>();
            foreach (WorksheetClass source in sheets)
            {
                ISheet sheet = workbook.CreateSheet(source.Name);
                foreach (KeyValuePair<int, double> width in source.Widths)
                    sheet.SetColumnWidth(width.Key - 1, (int)Math.Round(width.Value * 256));

                foreach (var key in source.Values.Keys.Union(source.Fills.Keys))
                {
                    IRow row = sheet.GetRow(key.Row - 1) ?? sheet.CreateRow(key.Row - 1);
                    ICell cell = row.CreateCell(key.Column - 1);
                    if (source.Values.TryGetValue(key, out object value))
                        SetCellValue(cell, value);
                    if (source.Fills.TryGetValue(key, out int color))
                    {
                        if (!styles.TryGetValue(color, out ICellStyle style))
                            styles[color] = style = FillStyle(workbook, color);
                        cell.CellStyle = style;
                    }
                }
            }

            // An existing file is replaced without asking; Excel prompts before overwriting unless
            // its alerts are off.
            using (FileStream stream = File.Create(path))
                workbook.Write(stream);
        }

        private static void SetCellValue(ICell cell, object value)
        {
            if (value is double number)
                cell.SetCellValue(number);
            else
                cell.SetCellValue((string)value);
        }

        /// <summary>A solid fill; color is red + green * 256 + blue * 65536, as Excel takes it.</summary>
        private static ICellStyle FillStyle(IWorkbook workbook, int color)
        {
            byte red = (byte)(color & 0xFF), green = (byte)((color >> 8) & 0xFF), blue = (byte)((color >> 16) & 0xFF);
            ICellStyle style = workbook.CreateCellStyle();
            style.FillPattern = FillPattern.SolidForeground;
            if (workbook is HSSFWorkbook hssf)
            {
                HSSFPalette palette = hssf.GetCustomPalette();
                style.FillForegroundColor = (palette.FindColor(red, green, blue) ?? palette.AddColor(red, green, blue)).Indexed;
            }
            else
            {
                ((XSSFCellStyle)style).SetFillForegroundColor(new XSSFColor(new[] { red, green, blue }));
            }
            return style;
        }
    }
}

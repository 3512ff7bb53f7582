// Stand-in for Excel's Application, Workbooks, Workbook and Sheets objects (Excel automation through
// Microsoft.Office.Interop.Excel): workbooks live in memory and SaveAs writes them with NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
    public class ApplicationClass : Application
    {
        private readonly WorkbookList workbooks = new WorkbookList();
        private bool visible;

        public Workbooks Workbooks => workbooks;

        public Sheets Worksheets => workbooks.Active.Worksheets;

        /// <summary>Showing Excel prints which workbooks it shows.</summary>
        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (value)
                    Console.WriteLine($"[Excel] shown: {string.Join(", ", workbooks.All.Select(w => w.FullName))}");
            }
        }
    }

    internal class WorkbookList : Workbooks
    {
        internal readonly List<WorkbookClass> All = new List<WorkbookClass>();

        internal WorkbookClass Active { get; private set; }

        /// <summary>
        /// Template is ignored here, while Excel uses it to choose a template file or sheet type
        /// for the new workbook.
        /// </summary>
        public Workbook Add(object Template)
        {
            Active = new WorkbookClass("Book" + (All.Count + 1));
            All.Add(Active);
            return Active;
        }
    }

    internal class WorkbookClass : Workbook
    {
        private readonly SheetList sheets;

        internal WorkbookClass(string name)
        {
            FullName = name;
            sheets = new SheetList();
            sheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
        }

        internal string FullName { get; private set; }

        public Sheets Worksheets => sheets;

        /// <summary>
        /// Writes the workbook: .xls as an Excel 97-2003 workbook, any other name as .xlsx. The
        /// stand-in has no shared-workbook mode, so xlShared saves an ordinary workbook.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            // FileFormat and the other options are ignored here, while Excel takes the saved
            // format from FileFormat.
            string path = Path.GetFullPath((string)Filename);
            bool xls = string.Equals(Path.GetExtension(path), ".xls", StringComparison.OrdinalIgnoreCase);
            WorkbookWriter.Write(sheets.All, path, xls);
            FullName = path;
        }
    }

    internal class SheetList : Sheets
    {
        internal readonly List<WorksheetClass> All = new List<WorksheetClass>();
        private WorksheetClass active;

        public object Add(object Before, object After, object Count, object Type)
        {
            int position = active == null ? 0 : All.IndexOf(active);
            active = new WorksheetClass("Sheet" + (All.Count + 1));
            All.Insert(position, active);
            return active;
        }

        /// <summary>
        /// Index must be a number here, while Excel's Sheets also accepts a sheet name.
        /// </summary>
        public object this[object Index] => All[Convert.ToInt32(Index) - 1];
    }
}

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

        public Sheets Worksheets => (workbooks.Active ?? throw new InvalidOperationException("No workbook is open.")).Worksheets;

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

        public Workbook Add(object Template)
        {
            if (!IsMissing(Template))
                throw new NotSupportedException("Only a blank workbook can be added.");
            Active = new WorkbookClass("Book" + (All.Count + 1));
            All.Add(Active);
            return Active;
        }

        internal static bool IsMissing(object value) => value == null || value is Missing;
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
        private int created;

        public object Add(object Before, object After, object Count, object Type)
        {
            int count = WorkbookList.IsMissing(Count) ? 1 : Convert.ToInt32(Count);
            int position;
            if (!WorkbookList.IsMissing(Before))
                position = All.IndexOf((WorksheetClass)Before);
            else if (!WorkbookList.IsMissing(After))
                position = All.IndexOf((WorksheetClass)After) + 1;
            else
                position = active == null ? 0 : All.IndexOf(active);

            for (int i = 0; i < count; i++)
            {
                active = new WorksheetClass("Sheet" + ++created);
                All.Insert(position + i, active);
            }
            return active;
        }

        public object this[object Index]
        {
            get
            {
                if (Index is string name)
                    return All.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                        ?? throw new ArgumentException($"No sheet is named {name}.");
                int number = Convert.ToInt32(Index);
                if (number < 1 || number > All.Count)
                    throw new ArgumentOutOfRangeException(nameof(Index), $"The workbook has {All.Count} sheets.");
                return All[number - 1];
            }
        }
    }
}

// Stand-in for libxl.Book and libxl.BinBook (libxl): a workbook, BinBook being the binary .xls
// kind, written through NPOI (HSSF). The licence check stays: this stand-in cannot validate a
// licence key, so setKey leaves the book unlicensed, and an unlicensed book works as libxl's
// documented trial mode does: save writes a trial banner into the first row of every sheet.
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace libxl
{
    public class Book
    {
        internal const string TrialBanner = "Created by the libxl stand-in without a licence key (trial mode).";

        private readonly IWorkbook workbook;

        internal Book(IWorkbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>
        /// Sets the licence key. No key can be validated here, so the book stays in trial mode.
        /// </summary>
        public void setKey(string name, string key)
        {
        }

        public Sheet addSheet(string name)
        {
            return new Sheet(workbook.CreateSheet(name));
        }

        /// <summary>Writes the workbook to the file; false when it cannot be written.</summary>
        public bool save(string filename)
        {
            for (int i = 0; i < workbook.NumberOfSheets; i++)
                Sheet.WriteCell(workbook.GetSheetAt(i), 0, 0, TrialBanner);
            try
            {
                using (FileStream stream = File.Create(filename))
                    workbook.Write(stream);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }
    }

    public class BinBook : Book
    {
        public BinBook() : base(new HSSFWorkbook())
        {
        }
    }
}

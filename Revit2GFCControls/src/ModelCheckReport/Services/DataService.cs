using System.Data;
using System.Collections.Generic;
using ModelCheck;

namespace Revit2GFCControls.ModelCheckReport.Services
{
    /// <summary>
    /// Builds the filter drop-down sources for the check report.
    /// </summary>
    class DataService
    {
        /// <summary>
        /// Row 0 is always "Select All"; result names follow with 序号 starting at 1, e.g. two names
        /// give rows 0, 1, 2. Type 0 lists FilterNORMERIXType, type 1 FilterContent, and any other
        /// type returns only the "Select All" row.
        /// </summary>
        public static DataTable CreateDataSource(CheckResultModel resultInstance, int type)
        {
            DataTable table = new DataTable();
            table.Columns.Add("序号", typeof(int));
            table.Columns.Add("值", typeof(string));
            DataRow row = table.NewRow();
            row["序号"] = 0;
            row["值"] = "Select All";
            table.Rows.Add(row);
            List<string> modelCheckNameList = null;
            switch (type)
            {
                case 0:
                    modelCheckNameList = resultInstance.FilterNORMERIXType();
                    // A null list from the filter call would throw here; an empty list leaves just
                    // the "Select All" row.
                    for (int i = 0; i < modelCheckNameList.Count; i++)
                    {
                        DataRow row2 = table.NewRow();
                        row2["序号"] = i + 1;
                        row2["值"] = modelCheckNameList[i];
                        table.Rows.Add(row2);
                    }
                    break;
                case 1:
                    modelCheckNameList = resultInstance.FilterContent();
                    for (int i = 0; i < modelCheckNameList.Count; i++)
                    {
                        DataRow row2 = table.NewRow();
                        row2["序号"] = i + 1;
                        row2["值"] = modelCheckNameList[i];
                        table.Rows.Add(row2);
                    }
                    break;
            }
            return table;
        }
    }
}

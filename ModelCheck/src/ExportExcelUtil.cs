/*
 * Writes check results to a new Excel workbook through Office interop and leaves Excel open on the
 * saved file. ExportExcel starts Excel, writes a header row, then one row per CheckResult. For
 * type 0, every public property goes through WriteCheckExcelContent, which formats known fields
 * and rejects the rest; for type 1, three fixed fields are written. A ProgressBarForm advances
 * once per result, and any exception inside the export makes ExportExcel return false.
 * ReportCategory fills a second sheet with category, family, type and NORMERIX type rows from the
 * current Revit model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Windows.Forms; 
using System.Drawing;

namespace ModelCheck
{
    /// <summary>
    /// 导出工具执行类
    /// </summary>
    public class ExportExcelUtil
    {
        /// <summary>
        /// 导出excel
        /// </summary>
        public static bool ExportExcel(string path, CheckResultModel model, int excelType)
        {
            //获取结果集
            List<CheckResult> lstResult = model.Total;
            Microsoft.Office.Interop.Excel.Application objApp = null;
            Workbook objWorkbook = null;
            Worksheet objSheet = null;
            // Everything from the empty check to the save runs inside this try, so any interop or
            // formatting failure, including a failed SaveAs, ends in the catch and a false return.
            try
            {
                // With no results nothing is exported, and Excel is not started.
                if (lstResult.Count == 0)
                    return false;

                // 实例化Excel实例并创建实例
                objApp = new Microsoft.Office.Interop.Excel.Application();
                objWorkbook = objApp.Workbooks.Add(Missing.Value);

                //添加一个工作簿T
                objApp.Worksheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                // 初始化工作簿
                objSheet = (Worksheet)objWorkbook.Worksheets[1];

                //导出的结果构建Excel表格头
                //弹出导出Excel的进度框
                ProgressBarForm progress = new ProgressBarForm();

                // excelType 0 produces the eight-column check header, and any other value produces
                // the three-column report header; the row loop below writes data only for 0 and 1.
                if (excelType == 0)
                {
                    CreateCheckExcelHeader(objSheet);
                    objSheet.Name = "模型检查结果";
                    progress.Text = "模型检查进度";
                }
                else
                {
                    CreateReportExcelHeader(objSheet);
                    objSheet.Name= "Report";
                    progress.Text = "Exporting report..";
                }

                //使用反射机制获取列表每一行
                Type t = lstResult[0].GetType();
                // Properties are read from the first result's runtime type and reused for every
                // row, and columns are filled in the order GetProperties returns them.
                List<PropertyInfo> columnFields = t.GetProperties().ToList();

                // Max equals the result count and Step is called once per row, so the bar ends
                // exactly full.
                progress.Max = lstResult.Count;
                progress.Min = 0;
                progress.StartPosition = FormStartPosition.CenterScreen;
                progress.Show();

                //循环循环写入表格内容
                for (int row = 0; row < lstResult.Count; row++)
                {
                    progress.Step();
                    // 列数
                    int column = 0;

                    // 具体赋值到工作簿
                    if (excelType == 0)
                    {
                        foreach (var col in columnFields)
                        {
                            string colName = col.Name;
                            object colValue = col.GetValue(lstResult[row]);

                            // This cell is one row above where the value is written and is used
                            // only to set the column width in WriteCheckExcelContent.
                            Range range = objSheet.Cells[row + 1, column + 1];
                            if (colValue == null)
                                colValue = "";

                            // Properties the formatter does not know return false and are skipped
                            // without advancing column, so the handled fields occupy consecutive
                            // columns with no gaps.
                            if (!WriteCheckExcelContent(colName, ref colValue, range))
                                continue;

                            // Data starts on row 2 because row 1 holds the header, and the value
                            // is written in its string form.
                            objSheet.Cells[row + 2, column + 1] = $"{colValue}";
                            column++;
                        }
                    }

                    if (excelType == 1)
                    {
                        int colIndex = 1;

                        // Report rows write CurElement, NORMERIXType and Descript to columns 1 to
                        // 3 directly, without reflection, and the widths are reapplied on each
                        // row.
                        Range range = objSheet.Cells[row + 2, colIndex];
                        range.Value[Type.Missing] = lstResult[row].CurElement;
                        colIndex++;

                        range = objSheet.Cells[row + 2, colIndex];
                        range.Value[Type.Missing] = lstResult[row].NORMERIXType;
                        range.ColumnWidth = 12;
                        colIndex++;

                        range = objSheet.Cells[row + 2, colIndex];
                        range.Value[Type.Missing] = lstResult[row].Descript;
                        range.ColumnWidth = 50;
                    }
                }

                progress.Close();
                // The progress form is closed before saving. The workbook is saved in shared
                // access mode and Excel is then made visible, so the user sees the file and the
                // Excel process stays open.
                objWorkbook.SaveAs(path, Missing.Value, Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value, XlSaveAsAccessMode.xlShared, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                objApp.Visible = true;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建族匹配Excel
        /// </summary>
        private static void ReportCategory(Microsoft.Office.Interop.Excel.Workbook objWorkbook)
        {
            // Writes to the second worksheet, so the workbook must already hold at least two
            // sheets when this is called.
            Worksheet objSheet = (Worksheet)objWorkbook.Worksheets[2];
            objSheet.Name = "类型匹配";

            // 设置标题栏名称  
            objSheet.Cells[1, 1] = "族类别";
            objSheet.Cells[1, 2] = "族";
            objSheet.Cells[1, 3] = "族类型";
            objSheet.Cells[1, 4] = "算量模型";

            foreach (var data in Revit2GFCModel.RevitModel.Current().RevitDataCollection)
            {
                int row = 2;
                foreach (var category in data.CategoryTable)
                {
                    objSheet.Cells[row, 1] = category.Key.Name;
                    foreach (var family in category.Value)
                    {
                        objSheet.Cells[row, 2] = family.Name;
                        if (data.FamilyTable.ContainsKey(family))
                        {
                            foreach (var type in data.FamilyTable[family])
                            {
                                objSheet.Cells[row, 3] = type.Name;
                                if (data.NORMERIXTypeTable.ContainsKey(type))
                                {
                                    objSheet.Cells[row, 4] = data.NORMERIXTypeTable[type];
                                    // The row advances only for a type with an entry in
                                    // NORMERIXTypeTable; otherwise the next name written lands on
                                    // the same row.
                                    ++row;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 创建Excel表格
        /// </summary>
        private static void CreateCheckExcelHeader(Worksheet objsheet)
        {
            // Only the eight header cells are shaded, and their order must match the column order
            // produced from CheckResult's properties in ExportExcel.
            objsheet.Range[objsheet.Cells[1, 1], objsheet.Cells[1, 8]].Interior.Color = Color.FromArgb(255, 204, 153).ToArgb();
            // 设置标题栏名称
            objsheet.Cells[1, 1] = "图元ID";
            objsheet.Cells[1, 2] = "检查项";
            objsheet.Cells[1, 3] = "相关图元ID";
            objsheet.Cells[1, 4] = "构件类型";
            objsheet.Cells[1, 5] = "描述";
            objsheet.Cells[1, 6] = "修复状态";
            objsheet.Cells[1, 7] = "是否忽略";
            objsheet.Cells[1, 8] = "是否完好";
        }

        /// <summary>
        /// 创建Excel表格
        /// </summary>
        private static void CreateReportExcelHeader(Worksheet objsheet)
        {
            // Shades the three header cells that match the three columns written for report rows.
            objsheet.Range[objsheet.Cells[1, 1], objsheet.Cells[1, 3]].Interior.Color =
                Color.FromArgb(255, 204, 153).ToArgb();
            // 设置标题栏名称
            objsheet.Cells[1, 1] = "Element ID";
            objsheet.Cells[1, 2] = "ZENVARO Element Type";
            objsheet.Cells[1, 3] = "Description";
        }

        /// <summary>
        /// 写入Excel
        /// </summary>
        /// <param name="strName">字段名称</param>
        /// <param name="value">字段内容</param>
        /// <param name="range">Excel行列指代</param>
        private static bool WriteCheckExcelContent(string strName, ref object value, Range range)
        {
            // Returning true tells the caller to write value into the cell; false, from an unknown
            // name or any exception, makes the caller skip the property.
            try
            {
                //重新调整单元格内容，并赋值给excel指定内存范围
                switch (strName)
                {
                    case "CurElement":
                        break;
                    case "Content":
                        range.ColumnWidth = 20;
                        break;
                    case "Relations":
                        range.ColumnWidth = 20;
                        //将关系列表转化为字符串
                        List<int> relations = value as List<int>;
                        // The leading apostrophe makes Excel store the IDs as text; for example, a
                        // list of 12 and 34 becomes '12,34 after the trailing comma is trimmed.
                        string strRelations = "'";
                        // An empty list gives an empty cell rather than a lone apostrophe.
                        if (relations.Count == 0)
                        {
                            value = "";
                            break;
                        }

                        foreach (int element in relations)
                        {
                            strRelations = $"{strRelations}{element},";
                        }

                        value = strRelations.TrimEnd(',');
                        break;
                    case "NORMERIXType":
                        break;
                    case "Descript":
                        range.ColumnWidth = 45;
                        break;
                    case "State":
                        // Compares the enum's name as text, so only Auto shows as automatic repair
                        // and every other state, such as Manual, shows as manual repair.
                        value = value.ToString().Equals("Auto") ? "自动修复" : "手动修复";
                        break;
                    case "Ignore":
                        // Ignore and Perfect are cast to bool here, so a value of another type
                        // throws and the property is skipped.
                        value = (bool)value ? "是" : "否";
                        break;
                    case "Perfect":
                        value = (bool)value ? "是" : "否";
                        break;
                    default:
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 写入Excel
        /// </summary>
        /// <param name="strName">字段名称</param>
        /// <param name="value">字段内容</param>
        /// <param name="range">Excel行列指代</param>
        private static bool WriteReportExcelContent(string strName, ref object value, Range range)
        {
            try
            {
                //重新调整单元格内容，并赋值给excel指定内存范围
                switch (strName)
                {
                    case "CurElement":
                        break;
                    case "NORMERIXType":
                        // An empty NORMERIXType is shown as 无, while a null value throws in
                        // ToString and falls to the catch, returning false.
                        if (string.IsNullOrEmpty(value.ToString()))
                        {
                            value = "无";
                        }
                        range.ColumnWidth = 12;
                        break;
                    case "Descript":
                        range.ColumnWidth = 50;
                        break;
                    // Only CurElement, NORMERIXType and Descript return true; every other name
                    // returns false.
                    default:
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}

using Autodesk.Revit.DB;
using ModelCheck.Checker;
using System;
using Revit2GFCModel;
using System.Collections.Generic;
using System.Linq;
using Revit2GFCOperation;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Revit2GFCCore;
using RevitGeometryUtil;
using libxl;
using System.IO;

namespace ModelCheck
{
    public class CheckerFactory
    {
        //excel表格密匙
        public const string strExcelKeyName = "Example User";
        public const string strExcelKeyValue = "YOUR-LIBXL-LICENSE-KEY";

        /// <summary>
        /// Maps a kind to its checker; any kind without a case returns null.
        /// </summary>
        public static ElementChecker CreateChecker(CheckKind kind,RevitData data)
        {
            ElementChecker checker = null;
            switch (kind)
            {
                case CheckKind.SameKindInside:
                    checker = new SameKindInsideChecker(data);
                    break;
                case CheckKind.SameKindIntersects:
                    checker = new SameKindIntersectsChecker(data);
                    break;
                case CheckKind.BoundaryRange:
                    checker = new BoundaryRangeChecker(data);
                    break;
                case CheckKind.CenterLineNotCross:
                    checker = new CenterLineNotCrossChecker();
                    break;
                case CheckKind.NotSplitAsFloor:
                    checker = new NotSplitAsFloorChecker();
                    break;
                case CheckKind.OpenningAndHost:
                    checker = new OpenningAndHostChecker(data);
                    break;
                case CheckKind.SurfaceAndStructureLayer:
                    checker = new SurfaceAndStructureLayerChecker(data);
                    break;
                case CheckKind.SumpAndFoundation:
                    checker = new SumpAndFoundationChecker();
                    break;
                case CheckKind.SectionDisplace:
                    checker = new SectionDisplaceChecker();
                    break;
                case CheckKind.SizeCheck:
                    checker = new SizeCheckChecker();
                    break;
                case CheckKind.SolidException:
                    checker = new SolidExceptionChecker();
                    break;
                case CheckKind.ContinuousBeamException:
                    checker = new ContinuousBeamExceptionChecker();
                    break;
                case CheckKind.BeamAndOpenningOverlay:
                    checker = new BeamAndOpenningOverlayChecker();
                    break;
                case CheckKind.WallMaterialIsNull:
                    checker = new WallMaterialIsNullChecker(data);
                    break;
                case CheckKind.ConnectorLost:
                    checker = new ConnectorLostChecker(data);
                    break;
                case CheckKind.PipeOverlay:
                    checker = new PipeOverlayChecker(data);
                    break;
                case CheckKind.ConnectorNotLink:
                    checker = new ConnectorNotLinkChecker(data);
                    break;
                case CheckKind.ConnectorAndHost:
                    checker = new ConnectorAndHostChecker(data);
                    break;
                case CheckKind.ConnectorInfoLost:
                    checker = new ConnectorInfoLostChecker(data);
                    break;
                default:
                    break;
            }
            return checker;
        }

        public int checkNumber = 0;
        public int maxNumber = 0;
        private RevitData curdata = null;
        private IList<ElementChecker> checkers = new List<ElementChecker>();
        private CheckResultModel curResultModel = null;
        private bool ignorePrevious = false;//是否检查已经忽略的错误
        /// <summary>
        /// One checker is created per content, in order; a kind without a case adds null to the
        /// list.
        /// </summary>
        public CheckerFactory(RevitData data,CheckResultModel model,IEnumerable<CheckContent> contents,bool ignore=false)
        {
            curdata = data;
            ignorePrevious = ignore;
            curResultModel = model;
            foreach (CheckContent it in contents)
            {
                // A null checker here makes every call to it throw inside Check, and that
                // exception is swallowed per element.
                checkers.Add(CreateChecker(it.CheckKind, data));
            }
        }

        //开始检查
        public void Check(bool bAuto = false)
        {
            //模型检查时间统计
            DateTime start = DateTime.Now;
            long memoryValue = PreProcessOperation.CalMemory();

            // Ignored results survive only when ignorePrevious is set; otherwise the ignore list
            // is emptied before checking.
            if (!ignorePrevious)
                curResultModel.IgnoreResults.Clear();
            checkNumber = 0;
            curResultModel.Resert(false);
            // The progress maximum is the element count plus two, for the two steps taken before
            // the element loop.
            maxNumber = curdata.SelectElement.Count;

            ProgressBarForm progressBarForm = new ProgressBarForm();
            progressBarForm.Max = curdata.SelectElement.Count+2;
            progressBarForm.Min = 0;
            progressBarForm.StartPosition = FormStartPosition.CenterScreen;
            progressBarForm.Show();

            // Everything the checks change runs inside one group so it can be rolled back as a
            // whole afterwards.
            TransactionGroup transactionGroup = new TransactionGroup(curdata.Document);
            try
            {
                transactionGroup.Start();
                progressBarForm.Step(1);

                //检查之前进行预处理，整体处理为了让Transaction（事务）
                PreProcessOperation.PreHandle(curdata);
                progressBarForm.Step(1);
                foreach (Element element in curdata.SelectElement)
                {
                    progressBarForm.Step(1);
                    foreach (ElementChecker checker in checkers)
                    {
                        try
                        {
                            // Cancelling returns straight away; the finally block still rolls back
                            // and saves, but BuildModel and the time and log reports are skipped.
                            if (progressBarForm.DialogResult == DialogResult.Cancel)
                                return;
                            CheckResult result = checker.Check(element);
                            if (result != null)
                            {
                                // A result already in the model or, when ignoring previous ones,
                                // in the ignore list is not added a second time.
                                if (curResultModel.Exsit(result))
                                {
                                    continue;
                                }
                                // Ignore-list membership uses CheckResultComparer, so equality
                                // follows the same rule as the result sets.
                                if(ignorePrevious && curResultModel.IgnoreResults.Contains(result, CheckResultComparer.Comparer))
                                {
                                    continue;
                                }
                             
                                curResultModel.AddResult(result);
                            }
                        }
                        catch (Exception ex)
                        {
                       
                        }
                    }
                }
                progressBarForm.Close();
                // The model is rebuilt only after every element has been checked, so partial
                // results are never built.
                curResultModel.BuildModel();
                curResultModel.CurRevitData = curdata;
            }
            catch (Exception ex)
            {
                if (transactionGroup.GetStatus() == TransactionStatus.Started)
                {
                    transactionGroup.RollBack();
                }
                // The caller learns that the check failed, instead of reading the partial results
                // as a finished check.
                throw;
            }
            finally
            {
                //回滚操作，预处理时候添加的提示图标等需要回滚掉，不然检查图会变成族实体表达，检查完了导出时候再进行预处理，又会重复添加图标，最后生成的文件里就多图标
                if (transactionGroup.GetStatus() == TransactionStatus.Started)
                    transactionGroup.RollBack();
                //将检查结果存储到工程当中
                CheckResultController.WriteData2Document(curResultModel);
            }

            //计算检查消耗的时间
            TimeSpan span = DateTime.Now - start;

            //计算内存占用
            var nMemory = PreProcessOperation.CalMemory();
            var nMaxMemory = PreProcessOperation.MaxMemory();

            // Memory growth is shown in whole MB and whole KB using integer division, e.g. a
            // growth of 5,242,880 bytes gives "5M (5120KB)".
            string strMemory = (nMemory - memoryValue) / 1024 / 1024 + "M (" +(nMemory -memoryValue)/1024 + "KB)";
            string strMaxMemory = (nMaxMemory - memoryValue) / 1024 / 1024 + "M (" +(nMaxMemory -memoryValue)/1024 + "KB)";

            // The time report is written for both manual and batch runs; the error log is written
            // only for manual runs.
            ModelCheckTimeExcel(bAuto, Convert.ToInt32(span.TotalMilliseconds), strMemory, strMaxMemory);// 生成检查耗时文件

            if (bAuto == false)
            {
                ModelCheckLogExcel(bAuto);
            }
        }

        //生成模型检查时间统计文件
        private void ModelCheckTimeExcel(bool bAuto, int nTime, string strMemory, string strMaxMemory)
        {
            //模型检查时间存储地址
            string strTimeFilePath = bAuto == true ? "批量模型检查" : "手动模型检查";
            strTimeFilePath += "\\时间统计";
            // The output root is a fixed drive path; the folder is created when it is missing, and
            // any failure while creating it or writing the workbook is swallowed.
            string strResPath = "D:\\ExportInfo\\" + RevitModel.Current().Version + "\\" + strTimeFilePath;
            try
            {
                if (!Directory.Exists(strResPath))
                {
                    Directory.CreateDirectory(strResPath);
                }
                strResPath = strResPath + "\\" + RevitController.GetDocName(curdata.Document) + "时间统计.xls";
                Book excel = new BinBook();
                excel.setKey(strExcelKeyName, strExcelKeyValue);
                Sheet sheet = excel.addSheet("模型检查时间统计");
                int row = 1;

                sheet.writeStr(1, row, "版本号");
                sheet.writeStr(2, row, RevitModel.Current().Version);
                row++;

                sheet.writeStr(1, row, "工程名称");
                sheet.writeStr(2, row, RevitController.GetDocName(RevitModel.Current().CurDocument));
                row++;
                
                sheet.writeStr(1, row, "模型检查时间(ms)");
                sheet.writeStr(2, row, nTime.ToString());
                row++;

                sheet.writeStr(1, row, "内存");
                sheet.writeStr(2, row, strMemory);
                row++;

                sheet.writeStr(1, row, "峰值内存");
                sheet.writeStr(2, row, strMaxMemory);
                row++;

                sheet.writeStr(1, row, "电脑配置");
                sheet.writeStr(2, row, GetCPUName() + ";" + GetPhysicalMemory());
                row++;
                
                sheet.writeStr(1, row, "日期");
                sheet.writeStr(2, row, DateTime.Today.ToString("yyyy-MM-dd"));//获得当前日期，以年月日方式显示

                // The fit area covers the label and value rows written above plus one extra row.
                sheet.setAutoFitArea(1, 1, 3, row + 1);
                excel.save(strResPath);
            }
            catch
            {
            }
        }

        //生成异常错误日志文件
        public static void ModelCheckLogExcel(bool bAuto = false)
        {
            string strLogFilePath = bAuto == true ? "批量模型检查" : "手动模型检查";
            strLogFilePath += "\\错误日志";
            string strResPath = "D:\\ExportInfo\\" + RevitModel.Current().Version + "\\" + strLogFilePath;
            try
            {
                if (!Directory.Exists(strResPath))
                {
                    Directory.CreateDirectory(strResPath);
                }
                strResPath = strResPath + "\\" + RevitController.GetDocName(RevitModel.Current().CurDocument) + "错误日志.xls";
                Book excel = new BinBook();
                excel.setKey(strExcelKeyName, strExcelKeyValue);
                Sheet sheet = excel.addSheet("模型检查错误日志");
                int row = 1;

                sheet.writeStr(1, row, "版本号");
                sheet.writeStr(2, row, RevitModel.Current().Version);
                row++;

                sheet.writeStr(1, row, "工程名称");
                sheet.writeStr(2, row, RevitController.GetDocName(RevitModel.Current().CurDocument));
                row++;

                sheet.writeStr(1, row, "构件");
                row++;

                sheet.writeStr(1, row, "原因");
                row++;

                sheet.writeStr(1, row, "错误描述");
                //列表数据
                List<CheckResult> result = ResourceManager.MCModel().Total;//Total
                for (int i = 0; i < result.Count; i++)
                {
                    // Results start in row 2 and fill columns 3 to 5, one row per result index.
                    sheet.writeStr(2 + i, 3, result[i].NORMERIXType);
                    sheet.writeStr(2 + i, 4, result[i].Content);
                    sheet.writeStr(2 + i, 5, result[i].Descript);
                }
                sheet.setAutoFitArea(1, 1, result.Count + 3, 6);
                excel.save(strResPath);
            }
            catch
            {
            }
        }

        //生成导出时间文件
        public static void ExportTimeExcel(bool bAuto, int nTime, int nAllNum, int nErrorNum)
        {
            string strTimeFilePath = bAuto == true ? "批量导出" : "手动导出";
            strTimeFilePath += "\\时间统计";
            string strResPath = "D:\\ExportInfo\\" + RevitModel.Current().Version + "\\" + strTimeFilePath;
            try
            {
                if (!Directory.Exists(strResPath))
                {
                    Directory.CreateDirectory(strResPath);
                }
                strResPath = strResPath + "\\" + RevitController.GetDocName(RevitModel.Current().CurDocument) + "时间统计.xls";
                Book excel = new BinBook();
                excel.setKey(strExcelKeyName, strExcelKeyValue);
                Sheet sheet = excel.addSheet("导出时间统计");
                int row = 1;

                sheet.writeStr(1, row, "版本号");
                sheet.writeStr(2, row, RevitModel.Current().Version);
                row++;

                sheet.writeStr(1, row, "工程名称");
                sheet.writeStr(2, row, RevitController.GetDocName(RevitModel.Current().CurDocument));
                row++;

                sheet.writeStr(1, row, "导出时间(ms)");
                sheet.writeStr(2, row, nTime.ToString());
                row++;

                sheet.writeStr(1, row, "图元总个数");
                sheet.writeStr(2, row, nAllNum.ToString());
                row++;

                sheet.writeStr(1, row, "导出失败总个数");
                sheet.writeStr(2, row, nErrorNum.ToString());
                row++;

                sheet.writeStr(1, row, "电脑配置");
                sheet.writeStr(2, row, GetCPUName() + ";" + GetPhysicalMemory());
                row++;

                sheet.writeStr(1, row, "日期");
                sheet.writeStr(2, row, DateTime.Today.ToString("yyyy-MM-dd"));//获得当前日期，以年月日方式显示

                sheet.setAutoFitArea(1, 1, 3, row + 1);
                excel.save(strResPath);
            }
            catch
            {
            }
        }

        //生成导出日志文件
        public static void ExportLogExcel(bool bAuto = false)
        {
            string strLogFilePath = bAuto == true ? "批量导出" : "手动导出";
            strLogFilePath += "\\错误日志";
            string strResPath = "D:\\ExportInfo\\" + RevitModel.Current().Version + "\\" + strLogFilePath;
            try
            {
                if (!Directory.Exists(strResPath))
                {
                    Directory.CreateDirectory(strResPath);
                }
                strResPath = strResPath + "\\" + RevitController.GetDocName(RevitModel.Current().CurDocument) + "错误日志.xls";
                Book excel = new BinBook();
                excel.setKey(strExcelKeyName, strExcelKeyValue);
                Sheet sheet = excel.addSheet("导出错误日志");
                int row = 1;

                sheet.writeStr(1, row, "版本号");
                sheet.writeStr(2, row, RevitModel.Current().Version);
                row++;

                sheet.writeStr(1, row, "工程名称");
                sheet.writeStr(2, row, RevitController.GetDocName(RevitModel.Current().CurDocument));
                row++;

                sheet.writeStr(1, row, "构件");
                row++;

                sheet.writeStr(1, row, "原因");
                row++;

                sheet.writeStr(1, row, "错误描述");

                //列表数据
                List<CheckResult> result = ResourceManager.ExportModel().Total;
                for (int i = 0; i < result.Count; i++)
                {
                    sheet.writeStr(2 + i, 3, result[i].NORMERIXType);
                    sheet.writeStr(2 + i, 4, result[i].Content);
                    sheet.writeStr(2 + i, 5, result[i].Descript);
                }
                sheet.setAutoFitArea(1, 1, result.Count + 3, 6);
                excel.save(strResPath);
            }
            catch
            {
            }
        }

        //获取CPU型号
        public static string GetCPUName()
        {
            string cpuInfo = "";
            //获取CPU型号信息
            System.Management.ManagementObjectSearcher mos = new System.Management.ManagementObjectSearcher("Select * from Win32_Processor");
            foreach (System.Management.ManagementObject mo in mos.Get())
            {
                cpuInfo = mo["Name"].ToString();
            }
            return cpuInfo;
        }

        //获取内存信息
        public static string GetPhysicalMemory()
        {
            string memorySize = "";

            System.Management.ManagementClass mos = new System.Management.ManagementClass("Win32_ComputerSystem");
            System.Management.ManagementObjectCollection moc = mos.GetInstances();
            foreach (System.Management.ManagementObject mo in moc)
            {
                memorySize = mo["TotalPhysicalMemory"].ToString();
            }

            // An empty result from the query would make double.Parse throw here, and nothing in
            // this method catches it.
            memorySize = "内存:" + (double.Parse(memorySize) / 1024.0 / 1024.0 / 1024.0).ToString("0.0") + "GB";

            return memorySize;
        }
    }
}

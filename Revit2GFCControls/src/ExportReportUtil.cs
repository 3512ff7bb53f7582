/*
 * Holds one export's results and per-type element counts and turns them into a tree view, summary
 * text, usage-tracking messages and stored history. The state is shared:
 * ResourceManager.ExportModel() holds the failed results, and the static GLDElementStatistics
 * holds the element count per type. WriteExportReport appends the current Total and statistics to
 * per-document storage and keeps at most three snapshots. ReportRibbonChange reads that storage to
 * set the menu entries, and ExportReportCommond reloads snapshot n through Resert before calling
 * ShowReport. ShowReport builds the model before creating the view, and it sends the detailed
 * tracking messages only when bFirst is true.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModelCheck;
using Revit2GFCControls.ModelCheckReport.Views;
using Revit2GFCCore;
using Revit2GFCLogin;
using Revit2GFCModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace Revit2GFCControls
{
    public class ExportReportUtil
    {
        /// <summary>
        /// Last view created by ShowReport, kept so CloseReport can close it; it stays null until
        /// ShowReport has run once.
        /// </summary>
        private static ExportReportView exportView = null;
        /// <summary>
        /// Export duration text, assigned elsewhere; Statistics appends it unchanged and
        /// SendExtraInfo sends it unchanged.
        /// </summary>
        public static String m_UseTime = "";
        /// <summary>
        /// Element count per type key; a key may carry a bracketed suffix that GetAnalysisData
        /// splits off. WriteExportReport stores this same instance under a timestamp and serializes
        /// it immediately.
        /// </summary>
        public static Dictionary<String, int> GLDElementStatistics = new Dictionary<string, int>();
        /// <summary>
        /// Clears both the export model and the statistics, so a snapshot loaded afterwards does
        /// not mix with earlier data; ExportReportCommond calls this before refilling.
        /// </summary>
        public static void Resert()
        {
            ResourceManager.ExportModel().Resert(true);
            GLDElementStatistics.Clear();
        }

        /// <summary>
        /// True when the model's Total list holds no failed results.
        /// </summary>
        public static bool Empty()
        {
            return (ResourceManager.ExportModel().Total.Count < 1);
        }

        public static void AddResult(CheckResult result)
        {
            ResourceManager.ExportModel().AddResult(result);
        }

        //存储最新构件统计信息
        public static void AddGLDType(string gldType, int count)
        {
            // Null or empty keys and counts below 1 are ignored. A repeated key overwrites rather
            // than adds: ("墙",5) followed by ("墙",3) leaves 3.
            if (string.IsNullOrEmpty(gldType)) return;
            if (count < 1) return;
            ExportReportUtil.GLDElementStatistics[gldType] = count;
        }

        /// <summary>
        /// Searches only the top-level rows and returns the first whose text compares equal, or
        /// null; child rows are never examined.
        /// </summary>
        private static TreeListViewItem GetItemByName(TreeListView exportTree, string name)
        {
            TreeListViewItem rtnVal = null;
            foreach (TreeListViewItem item in exportTree.Items)
            {
                if (item.Text.CompareTo(name) == 0)
                {
                    return item;
                }
            }
            return rtnVal;
        }

        /// <summary>
        /// Adds a grey "Total number" row, then one parent row per category with a child row per
        /// type. Each row shows total, succeeded, failed and failure rate.
        /// </summary>
        private static void SetTreeClientData(TreeListView exportTree, List<ExportCountInfo> data, int elementCount, int failedElementCount)
        {
            // The rate is rounded to two decimals, e.g. 7 failed of 300 gives 7*100.0/300 = 2.333,
            // shown as "2.33%".
            String totalErrRate = Math.Round(failedElementCount * 100.0 / elementCount, 2).ToString() + "%";

            TreeListViewItem totalItem = new TreeListViewItem();
            totalItem.Text = "Total number";
            totalItem.ImageIndex = 1;
            totalItem.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
            totalItem.SubItems.Add(elementCount.ToString());
            totalItem.SubItems.Add((elementCount - failedElementCount).ToString());
            totalItem.SubItems.Add(failedElementCount.ToString());
            totalItem.SubItems.Add(totalErrRate);
            exportTree.Items.Add(totalItem);
            // Types from the same category share one parent, found through GetItemByName; the
            // parent's four value cells are left blank.
            foreach (ExportCountInfo countInfo in data)
            {
                String category = countInfo.Category;
                TreeListViewItem categoryItem = GetItemByName(exportTree, category);
                if (categoryItem == null)
                {
                    TreeListViewItem item = new TreeListViewItem();
                    item.Text = category;
                    item.ImageIndex = 0;
                    item.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    exportTree.Items.Add(item);
                    categoryItem = item;
                }

                // calculate
                string subItemErrRate = string.Empty;

                // A zero count avoids the division and shows "100%".
                if (countInfo.Count > 0)
                {
                    subItemErrRate = Math.Round(countInfo.FailedCount * 100.0 / countInfo.Count, 2).ToString() + "%";
                }
                else
                {
                    subItemErrRate = "100%";
                }


                TreeListViewItem subItem = new TreeListViewItem();
                subItem.Text = countInfo.Name;
                subItem.ImageIndex = 1;
                subItem.SubItems.Add(countInfo.Count.ToString());

                // Succeeded is clamped at 0 when failures reach the count. Count 4 with
                // FailedCount 6 shows 0 succeeded, 6 failed and "150%".
                if (countInfo.Count > 0 && countInfo.Count > countInfo.FailedCount)
                {
                    subItem.SubItems.Add((countInfo.Count - countInfo.FailedCount).ToString());
                }
                else
                {
                    subItem.SubItems.Add("0");
                }
                subItem.SubItems.Add(countInfo.FailedCount.ToString());
                subItem.SubItems.Add(subItemErrRate);
                categoryItem.Items.Add(subItem);
            }
        }

        /// <summary>
        /// The columns are added only when none exist, so repeated calls on the same control do not
        /// duplicate headers.
        /// </summary>
        public static void SetTreeData(TreeListView exportTree)
        {
            if (exportTree.Columns.Count == 0)
            {
                exportTree.Columns.Add("Element Type", 145);
                exportTree.Columns.Add("Total number of elements", 145);
                exportTree.Columns.Add("Succeed", 145);
                exportTree.Columns.Add("Failured", 145);
                exportTree.Columns.Add("Failure Rate", 145);
            }
            int allCount = 0;
            int allErrCount = 0;
            // allCount receives the sum of all statistics. The second counter receives the count
            // marked "异形", which this method does not use further.
            List<ExportCountInfo> countInfos = GetAnalysisData(ref allCount, ref allErrCount);

            // 统计明细（导出构件类型）
            int totalCount = ResourceManager.ExportModel().Total.Count;
            // FailedCount starts at 0 from GetAnalysisData and receives each group's result count
            // only on an exact name match. Groups with no matching type are not counted per type.
            List<CheckClassify> results = ResourceManager.ExportModel().FilterResultByNORMERIXType(ResourceManager.ExportModel().FilterNORMERIXType().ToArray());
            if (results != null)
            {
                foreach (CheckClassify classify in results)
                {
                    ExportCountInfo count = countInfos.Find((s) => s.Name.CompareTo(classify.Name) == 0);
                    if (count != null)
                    {
                        count.FailedCount += classify.Results.Count;
                    }
                }
            }
            // The total row's failed figure is the size of Total, not the sum of the per-type
            // FailedCount values.
            SetTreeClientData(exportTree, countInfos, allCount, totalCount);
        }


        // 统计明细
        private static String Statistics(Boolean bGLDType = true)
        { 
            // Builds the Chinese text summary. bGLDType picks grouping by NORMERIX type (true) or
            // by content (false); ShowReport passes both variants to the view.
            String rtnVal = String.Empty;
            String totalProductName = String.Empty;

            // Only these four product codes produce a label. Any other product makes the method
            // return an empty string.
            switch (RevitModel.Current().ProductName)
            { 
                case "GQI":
                    totalProductName = "安装";
                    break;
                case "GCL":
                    totalProductName = "土建";
                    break;
                case "GGJ":
                    totalProductName = "钢筋";
                    break;
                case "GMP":
                    totalProductName = "量筋合一";
                    break;
                default:
                    break;
            }

            if (String.IsNullOrEmpty(totalProductName))
                return String.Empty;

            int totalNum = 0;
            foreach (KeyValuePair<String, int> item in ExportReportUtil.GLDElementStatistics)
            { 
                totalNum += item.Value;
            }

            // A statistics sum below 1 returns empty text, which also keeps the divisions below
            // from using zero.
            if(totalNum <1)
                return String.Empty;

            //第一行
            rtnVal = "本工程" + totalProductName + "专业共计图元为" + totalNum.ToString() + "个,";
            rtnVal += "全部导出失败图元" + ModelCheck.ResourceManager.ExportModel().Total.Count.ToString() + "个,";
            // Example: 15 failed results over a totalNum of 600 gives 2.5%.
            rtnVal += "导出失败比例为" + Math.Round(ModelCheck.ResourceManager.ExportModel().Total.Count * 100.0 / totalNum, 2).ToString() + "%.\r\n";

            List<CheckClassify> items = null;
            if (bGLDType)
            {
                items = ResourceManager.ExportModel().FilterResultByNORMERIXType(ResourceManager.ExportModel().FilterNORMERIXType().ToArray());
            }
            else
            {
                items = ResourceManager.ExportModel().FilterResultByContent(ResourceManager.ExportModel().FilterContent().ToArray());
            }

            // When the grouping yields null, only the first summary line is returned.
            if(items == null)
                return rtnVal;

            rtnVal += "其中:\r\n";
            foreach (CheckClassify category in items)
            {
                rtnVal += "\"" + category.Name + "\"导出失败的图元为"
                          + category.Results.Count.ToString() + "个,";
                // Each group's rate uses the overall totalNum as its denominator, not the group's
                // own element count: 6 failures gives 6*100.0/600 = 1%.
                rtnVal += "导出失败率为:" + Math.Round(category.Results.Count * 100.0 / totalNum, 2).ToString() + "%.\r\n";
            }

            rtnVal += "\r\n";
            rtnVal += "Revit图元数量统计见下：\r\n";
            foreach (KeyValuePair<String, int> item in ExportReportUtil.GLDElementStatistics)
            {
                rtnVal += "\"" + item.Key + "\":   " + item.Value.ToString() + "个,\r\n";
            }
            // The duration string is appended as stored, with no unit added here.
            rtnVal += "导出用时: " + ExportReportUtil.m_UseTime;
            return rtnVal;
        }

        /// <summary>
        /// BuildModel runs first so the view is created from an up-to-date model. n is passed to
        /// the view unchanged. On the first showing, three sets of tracking messages are sent in
        /// order; otherwise a single tracking message is sent.
        /// </summary>
        public static void ShowReport(int n, bool bFirst = false)
        {
            ResourceManager.ExportModel().BuildModel();
            exportView = ExportReportView.GetInstance(ResourceManager.ExportModel(), Statistics(false), Statistics(true), n);
            if (bFirst)
            {
                SendExportFailureInfo();
                SendDetailInfo();
                SendExtraInfo();
            }
            else
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21006", "", "");
            }
        }

        /// <summary>
        /// Appends the current export to per-document history. Results and statistics are kept as
        /// two parallel JSON collections whose positions must stay aligned.
        /// </summary>
        public static void WriteExportReport()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            String reportData = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportReportData();
            String gldTypeInfo = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportReportNum();
            List<List<CheckResult>> results = null;
            SortedDictionary<String, Dictionary<string, int>> gldTypes = null;
            // Only the statistics string is tested for emptiness, and both stored strings are then
            // deserialized.
            if (!String.IsNullOrEmpty(gldTypeInfo) && !gldTypeInfo.Equals("[]") && !gldTypeInfo.Equals("{}"))
            {
                results = serializer.Deserialize<List<List<CheckResult>>>(reportData);
                gldTypes = serializer.Deserialize<SortedDictionary<String, Dictionary<string, int>>>(gldTypeInfo);
                // With exactly three results stored, the oldest entry of each collection is
                // dropped so that three remain after appending. The first sorted key is the oldest
                // because the timestamp format sorts chronologically.
                if (results.Count == 3)
                {
                    results.RemoveAt(0);
                    gldTypes.Remove(gldTypes.First().Key);
                }
            }
            else
            {
                results = new List<List<CheckResult>>();
                gldTypes = new SortedDictionary<String, Dictionary<string, int>>();
            }

            // This year-first, zero-padded format orders as text in time order. The sorted keys
            // therefore stay chronological, which ReportRibbonChange and ExportReportCommond rely
            // on when they index by position.
            String currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            results.Add(ResourceManager.ExportModel().Total);
            gldTypes.Add(currentTime, ExportReportUtil.GLDElementStatistics);

            // After both collections are saved, the report menu is enabled and marked as set.
            StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetExportReportData(serializer.Serialize(results));
            StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetExportReportNum(serializer.Serialize(gldTypes));

            MenuData.ExportReport.Item.Enabled = true;
            MenuData.ExportReport.IsSetted = true;
        }

        /// <summary>
        /// Reads the stored statistics and shows one menu entry per snapshot, labelled with the
        /// document name plus "-1" to "-3", with the timestamp as tooltip. Empty storage disables
        /// the parent menu entry.
        /// </summary>
        public static void ReportRibbonChange(Document doc)
        {
            String reportGldTypeInfo = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportReportNum();
            if (!String.IsNullOrEmpty(reportGldTypeInfo) && !reportGldTypeInfo.Equals("[]") && !reportGldTypeInfo.Equals("{}"))
            {
                MenuData.ExportReport.Item.Enabled = true;
                MenuData.ExportReport1.Item.ItemText = RevitController.GetDocName(doc) + "-1";
                MenuData.ExportReport2.Item.ItemText = RevitController.GetDocName(doc) + "-2";
                MenuData.ExportReport3.Item.ItemText = RevitController.GetDocName(doc) + "-3";
                MenuData.ExportReport.IsSetted = true;
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                SortedDictionary<String, Dictionary<string, int>> gldTypes = serializer.Deserialize<SortedDictionary<String, Dictionary<string, int>>>(reportGldTypeInfo);
                // ToList follows the sorted key order, so entry 1 is the oldest snapshot. A count
                // of 0 or above 3 hides all three entries.
                switch (gldTypes.Count)
                {
                    case 1:
                        MenuData.ExportReport1.Item.Visible = true;
                        MenuData.ExportReport2.Item.Visible = false;
                        MenuData.ExportReport3.Item.Visible = false;

                        MenuData.ExportReport1.Item.ToolTip = gldTypes.ToList()[0].Key;
                        break;
                    case 2:
                        MenuData.ExportReport1.Item.Visible = true;
                        MenuData.ExportReport2.Item.Visible = true;
                        MenuData.ExportReport3.Item.Visible = false;

                        MenuData.ExportReport1.Item.ToolTip = gldTypes.ToList()[0].Key;
                        MenuData.ExportReport2.Item.ToolTip = gldTypes.ToList()[1].Key;
                        break;
                    case 3:
                        MenuData.ExportReport1.Item.Visible = true;
                        MenuData.ExportReport2.Item.Visible = true;
                        MenuData.ExportReport3.Item.Visible = true;

                        MenuData.ExportReport1.Item.ToolTip = gldTypes.ToList()[0].Key;
                        MenuData.ExportReport2.Item.ToolTip = gldTypes.ToList()[1].Key;
                        MenuData.ExportReport3.Item.ToolTip = gldTypes.ToList()[2].Key;
                        break;
                    default:
                        MenuData.ExportReport1.Item.Visible = false;
                        MenuData.ExportReport2.Item.Visible = false;
                        MenuData.ExportReport3.Item.Visible = false;
                        break;
                }
            }
            else
            {
                MenuData.ExportReport.Item.Enabled = false;
            }
        }

        /// <summary>
        /// n is the zero-based snapshot index, and ShowReport receives n+1 to match the menu
        /// suffix. When the login check fails, the method returns Succeeded without showing
        /// anything.
        /// </summary>
        public static Autodesk.Revit.UI.Result ExportReportCommond(Document doc, UIControlledApplication uiApp, int n)
        {
            if (!LoginUtil.IsLoginForCommand(uiApp))
                return Autodesk.Revit.UI.Result.Succeeded;

            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                String reportData = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportReportData();
                String reportNum = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportReportNum();
                // With nothing stored, the model is not reset and the report shows whatever the
                // model currently holds.
                if (!String.IsNullOrEmpty(reportData) && !String.IsNullOrEmpty(reportNum))
                {
                    List<List<CheckResult>> reportDatas = serializer.Deserialize<List<List<CheckResult>>>(reportData);
                    SortedDictionary<String, Dictionary<string, int>> gldTypes = serializer.Deserialize<SortedDictionary<String, Dictionary<string, int>>>(reportNum);

                    Resert();
                    // The results at position n pair with the statistics at position n because
                    // WriteExportReport appends both together.
                    foreach (CheckResult result in reportDatas[n])
                    {
                        AddResult(result);
                    }

                    foreach (KeyValuePair<String, int> item in gldTypes.ToList()[n].Value)
                    {
                        AddGLDType(item.Key, item.Value);
                    }
                }

                ShowReport(n + 1);
            }
            catch (Exception)
            {
                // Any exception, such as n beyond the stored snapshot count or a malformed stored
                // string, ends the command as Failed.
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        private static void SendExportFailureInfo()
        {
            // Sends one header message, then one message per failed result, all under the same new
            // record id so they can be grouped together.
            CheckResultModel model = ResourceManager.ExportModel();
            List<CheckClassify> results = model.FilterResultByNORMERIXType(ResourceManager.ExportModel().FilterNORMERIXType().ToArray());
            if (results == null)
                return;
            Guid recordID = Guid.NewGuid();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The export mode must equal "Export GFC" exactly to select the first code; any other
            // mode uses the second code.
            if (UserTrackingAction.GetInstance().ExportMode.CompareTo("Export GFC") == 0)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21003", "", recordID.ToString());
            }
            else
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21004", "", recordID.ToString());
            }

            foreach (CheckClassify classify in results)
            {

                foreach (CheckResult result in classify.Results)
                {
                    String gldType = result.NORMERIXType;
                    String content = result.Content;
                    String descritpt = result.Descript;
                    // Each message repeats the export settings and adds the result's type, reason
                    // and description.
                    Dictionary<String, String> dict = new Dictionary<string, string>();
                    dict["导出楼层"] = UserTrackingAction.GetInstance().FloorSet;
                    dict["是否导出全部构件"] = UserTrackingAction.GetInstance().ExportAllElement;
                    dict["导出模式"] = UserTrackingAction.GetInstance().ExportMode;
                    dict["是否带连接模型"] = UserTrackingAction.GetInstance().HasLinkRevit;
                    dict["构件（可以筛选）"] = gldType;
                    dict["原因（可以筛选）"] = content;
                    dict["原因描述"] = descritpt;
                    String detailInfo = serializer.Serialize(dict);
                    UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21005", detailInfo, recordID.ToString());
                }
            }
        }

        /// <summary>
        /// Merges statistics keys into one entry per base type name, splitting off a bracketed
        /// suffix. Entries whose suffix contains "异形" also add to the abnormality count. Both ref
        /// counters are added to, not reset, so callers pass 0.
        /// </summary>
        private static List<ExportCountInfo> GetAnalysisData(ref int elementCount, ref int abnormalityCount)
        {
            List<ExportCountInfo> data = new List<ExportCountInfo>();
            foreach (KeyValuePair<String, int> item in ExportReportUtil.GLDElementStatistics)
            {
                elementCount += item.Value;
                string gldName = item.Key;
                String isAbnormality = "";
                string str = item.Key;
                // The ASCII "(" is tried first, and the full-width "（" only when no ASCII one
                // exists. "柱(异形)" splits into name "柱" and suffix "异形".
                int pos = str.LastIndexOf("(");
                if (pos < 0)
                {
                    pos = str.LastIndexOf("（");
                }
                if (pos >= 0)
                {
                    gldName = str.Remove(pos);
                    isAbnormality = str.Substring(pos + 1);
                    // Both closing forms are trimmed in turn, so "(异形）" also yields "异形".
                    isAbnormality = isAbnormality.TrimEnd(')');
                    isAbnormality = isAbnormality.TrimEnd('）');
                }
                ExportCountInfo dataItem = data.Find((s) => s.Name.CompareTo(gldName) == 0);
                if (dataItem != null)
                {
                    // A repeated base name, such as "柱" and "柱(异形)", adds to the existing entry
                    // instead of creating another.
                    dataItem.Count += item.Value;
                    if (isAbnormality.Contains("异形"))
                    {
                        dataItem.AbnormalityCount += item.Value;
                        abnormalityCount += item.Value;
                    }
                        
                }
                else
                {
                    bool flag = false;
                    // The category comes from the base name; the flag it fills is not read.
                    string category = NavigationPage.Utility.GetNormerixCategory(gldName, ref flag);
                    ExportCountInfo info = new ExportCountInfo();
                    info.Category = category;
                    info.Name = gldName;
                    info.Count = item.Value;
                    if (isAbnormality.Contains("异形"))
                    {
                        info.AbnormalityCount = item.Value;
                        abnormalityCount += item.Value;
                    }
                    data.Add(info);
                }
            }
            return data;
        }

        /// <summary>
        /// Repeats SetTreeData's failure matching, then sends two messages under separate record
        /// ids. The first gives failed/total per type and the second gives marked/total per type.
        /// </summary>
        private static void SendDetailInfo()
        {
            int allCount = 0;
            int abnormalityCount = 0;
            List<ExportCountInfo> countInfos = GetAnalysisData(ref allCount, ref abnormalityCount);

            // 统计明细（导出构件类型）
            int totalCount = ResourceManager.ExportModel().Total.Count;
            List<CheckClassify> results = ResourceManager.ExportModel().FilterResultByNORMERIXType(ResourceManager.ExportModel().FilterNORMERIXType().ToArray());
            if (results != null)
            {
                foreach (CheckClassify classify in results)
                {
                    ExportCountInfo count = countInfos.Find((s) => s.Name.CompareTo(classify.Name) == 0);
                    if (count != null)
                    {
                        count.FailedCount += classify.Results.Count;
                    }
                }
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Guid recordID1 = Guid.NewGuid();
            Guid recordID2 = Guid.NewGuid();
            Dictionary<String, object> dict = new Dictionary<string, object>();
            dict["导出楼层"] = UserTrackingAction.GetInstance().FloorSet;
            dict["是否导出全部构件"] = UserTrackingAction.GetInstance().ExportAllElement;
            dict["导出模式"] = UserTrackingAction.GetInstance().ExportMode;
            dict["是否带链接模型"] = UserTrackingAction.GetInstance().HasLinkRevit;
            // The "{0:d}/{1:d}" format gives values such as "15/600", here Total size over all
            // elements.
            dict["总体丢失率"] = String.Format("{0:d}/{1:d}", totalCount, allCount);
            foreach (ExportCountInfo info in countInfos)
            {
                string category = info.Category;
                // Types are nested under their category key, giving category → type name →
                // "failed/count".
                if (dict.ContainsKey(category))
                {
                    Dictionary<String, object> dataItem = dict[category] as Dictionary<String, object>;
                    dataItem[info.Name] = String.Format("{0:d}/{1:d}", info.FailedCount, info.Count);
                }
                else
                {
                    Dictionary<String, object> tmp = new Dictionary<string, object>();
                    tmp[info.Name] = String.Format("{0:d}/{1:d}", info.FailedCount, info.Count);
                    dict[category] = tmp;
                }
            }

            String detailInfo = serializer.Serialize(dict);
            if (UserTrackingAction.GetInstance().ExportMode.CompareTo("Export GFC") == 0)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21003", detailInfo, recordID1.ToString());
            }
            else
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21004", detailInfo, recordID1.ToString());
            }

            Dictionary<String, object> dict0 = new Dictionary<string, object>();
            dict0["导出楼层"] = UserTrackingAction.GetInstance().FloorSet;
            dict0["是否导出全部构件"] = UserTrackingAction.GetInstance().ExportAllElement;
            dict0["导出模式"] = UserTrackingAction.GetInstance().ExportMode;
            dict0["是否带链接模型"] = UserTrackingAction.GetInstance().HasLinkRevit;
            // The same category nesting as above, with the marked count in place of failures.
            dict0["异形体数量/图元总数量"] = String.Format("{0:d}/{1:d}", abnormalityCount, allCount);
            foreach (ExportCountInfo info in countInfos)
            {
                string category = info.Category;
                if (dict0.ContainsKey(category))
                {
                    Dictionary<String, object> dataItem = dict0[category] as Dictionary<String, object>;
                    dataItem[info.Name] = String.Format("{0:d}/{1:d}", info.AbnormalityCount, info.Count);
                }
                else
                {
                    Dictionary<String, object> tmp = new Dictionary<string, object>();
                    tmp[info.Name] = String.Format("{0:d}/{1:d}", info.AbnormalityCount, info.Count);
                    dict0[category] = tmp;
                }
            }

            String detailInfo0 = serializer.Serialize(dict0);
            if (UserTrackingAction.GetInstance().ExportMode.CompareTo("Export GFC") == 0)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21003", detailInfo0, recordID2.ToString());
            }
            else
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21004", detailInfo0, recordID2.ToString());
            }
        }

        private static void SendExtraInfo()
        {
            // Extra data is sent only when all elements were exported.
            if (UserTrackingAction.GetInstance().IsExportAll)
            {
                //导出全部构件时传出额外的信息
                Dictionary<String, object> dict = new Dictionary<string, object>();
                dict["导出时间（s）"] = ExportReportUtil.m_UseTime;
                FileInfo fileInfo = null;
                try
                {
                    // The FileInfo constructor throws for an empty or invalid path, such as an
                    // unsaved document's path. The exception is caught, and the size is then
                    // omitted.
                    fileInfo = new FileInfo(RevitModel.Current().CurDocument.PathName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                if (fileInfo != null && fileInfo.Exists)
                {
                    FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(RevitModel.Current().CurDocument.PathName);
                    //大小单位为M
                    string fileSize = Math.Ceiling(fileInfo.Length / 1048576.0).ToString();
                    dict["模型大小（M）"] = fileSize;
                }
                // The element count comes from collecting the current categories in the current
                // document.
                var allElemennts = RevitController.CollectElements(RevitModel.Current().Categories, RevitModel.Current().CurDocument);
                dict["revit图元数（个）"] = allElemennts.Count.ToString();

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                String detailInfo = serializer.Serialize(dict);
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21003", detailInfo, "");
            }
        }

        /// <summary>
        /// Closes the last view if one exists. exportView is not set back to null afterwards.
        /// </summary>
        public static void CloseReport()
        {
            if (null != exportView)
            {
                exportView.Close();
            }
        }
    }
}

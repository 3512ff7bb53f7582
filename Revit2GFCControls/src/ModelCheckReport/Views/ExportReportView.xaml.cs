/*
 * Shows a Revit model-check report as a single modeless WPF window that stays on top of Revit.
 * Each call to GetInstance reuses or creates the window, loads new results into the shared static
 * view model, and shows it. The view model calls UpdateUI back whenever it refreshes. UpdateUI
 * resets both filter combos to "Select All" and rebuilds the tables through SetTableData, using
 * the mode held in showIndex: 0 lists by element type, 1 by check item. Locate and export requests
 * are queued on a Revit ExternalEvent, so the helper can work with the model inside Revit's API
 * context.
 */
using Autodesk.Revit.UI;
using Revit2GFCControls.ModelCheckReport.Helper;
using Revit2GFCControls.ModelCheckReport.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ModelCheck;
using Revit2GFCControls.ModelCheckReport.Models;
using System.Windows.Forms;
using System.Drawing;

namespace Revit2GFCControls.ModelCheckReport.Views
{
    /// <summary>
    /// ExportReportView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportReportView : Window
    {
        /// <summary>
        /// Win32 lookup of a top-level window by class and/or title; GetInstance uses it only to
        /// find Revit's main window so it can become this window's owner.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string IpClassName, string IpWindowName);

        /// <summary>
        /// 转换结果，用于筛选界面表格显示的结果内容
        /// </summary>
        private List<CheckClassify> _elementTypeResult;
        /// <summary>
        /// Groups produced when the table is in check-item mode; ElementTypeResult holds the
        /// element-type-mode groups.
        /// </summary>
        private List<CheckClassify> _checkTypeResult;

        private int showIndex = 0;//运行结果界面表格显示标记索引，0代码”按构件类型“，1代表”按检查项“

        /// <summary>
        /// Private so that windows are only made through GetInstance, which keeps one live instance
        /// in Frm.
        /// </summary>
        private ExportReportView()
        {
            this.InitializeComponent();
            ShowInTaskbar = false;
             InitData();
            ExportReportMainViewModel = null;
            // The view model gets UpdateUI as its refresh callback, so refreshing its data redraws
            // this window.
            ExportReportMainViewModel = new ModelCheckReportViewModel(UpdateUI);// 界面的变量

            // Called once directly so the combos and tables are filled even before any result is
            // loaded.
            UpdateUI(ExportReportMainViewModel);
        }

        // 数据绑定的界面
        public static ExportReportView Frm { get; set; }
        // Revit相关操作类
        private ExportReportViewHelper Helper { get; set; }
        public ExternalEvent Event { get; set; }//外部事件
        /// <summary>
        /// 主页面的界面
        /// </summary>
        public static ModelCheckReportViewModel ExportReportMainViewModel { get; set; } // 界面的变量

        /// <summary>
        /// 转换结果
        /// </summary>
        public List<CheckClassify> ElementTypeResult
        {
            get { return _elementTypeResult; }
            set { _elementTypeResult = value; }
        }

        public List<CheckClassify> CheckTypeResult
        {
            get { return _checkTypeResult; }
            set { _checkTypeResult = value; }
        }

        public List<string> ElementTypes
        {
            get { return _elementTypes; }
            set { _elementTypes = value; }
        }

        public List<string> CheckTypes
        {
            get { return _checkTypes; }
            set { _checkTypes = value; }
        }
        /// <summary>
        /// Display texts currently ticked in the two filter combos; they are refilled from the
        /// combos when a drop-down closes and passed to FilterResult.
        /// </summary>
        private List<string> _elementTypes = new List<string>();
        private List<string> _checkTypes = new List<string>();


        /// <summary>
        /// 获取界面实例
        /// </summary>
        public static ExportReportView GetInstance(CheckResultModel resultInstance, string memoByReason, string memoByElement, int n)
        {
            // Frm is cleared when the window closes, so a closed report is rebuilt on the next
            // call rather than reused.
            if (Frm == null) Frm = new ExportReportView();
            // n only picks the caption: 0 gives "Report", 3 gives "Report-3".
            if (n == 0) { Frm.Title = "Report"; } else { Frm.Title = "Report-" + n; }

            // The memo texts are set before RefreshData so the refresh that follows already sees
            // them.
            ExportReportMainViewModel.MemoByReason = memoByReason;
            ExportReportMainViewModel.MemoByElement = memoByElement;

            // Loads the new results into the static view model, which is expected to redraw this
            // window through its UpdateUI callback.
            ExportReportMainViewModel.RefreshData(resultInstance);

            //获取Revit窗体，使检查结果界面跳出Revit界面运行
            IntPtr mWindow = FindWindow(null, Process.GetCurrentProcess().MainWindowTitle);
            // Making Revit's window the owner keeps this modeless report above Revit and ties it
            // to Revit's lifetime.
            WindowInteropHelper winHelp = new WindowInteropHelper(Frm);
            winHelp.Owner = mWindow;

            // Show rather than ShowDialog, so Revit stays usable while the report is open.
            Frm.Show();
            Frm.Activate();

            return Frm;
        }
        #region 界面的类的信息
        
        private void ExportReportView_OnClosed(object sender, EventArgs e)
        {
            // Lets GetInstance detect a closed window and build a fresh one.
            Frm = null;// 释放布局
        }
        #endregion

        /// <summary>
        /// 数据初始化
        /// </summary>
        private void InitData()
        {
            //跳转Revit一些操作 初始化
            if (Helper == null)
            {
                // Created only once per window; the same helper and external event are reused by
                // every Locate and Export request.
                Helper = new ExportReportViewHelper(this);
                Event = ExternalEvent.Create(Helper);//创建外部事件
            }


            // 添加箭头图标说明
            string currentDLLPath = Assembly.GetExecutingAssembly().Location;
            // Images are read from an Image folder beside the assembly's parent directory;
            // Image.FromFile throws if either file is missing, and nothing here catches it, so
            // construction fails.
            DirectoryInfo parentDir = new DirectoryInfo(Path.GetDirectoryName(currentDLLPath)).Parent;
            string imageFloderDir = parentDir.FullName + "\\Image\\";
            ImageList imgList = new ImageList();
            imgList.Images.Add(System.Drawing.Image.FromFile(imageFloderDir + "\\1.png"));
            imgList.Images.Add(System.Drawing.Image.FromFile(imageFloderDir + "\\2.png"));
            // Image index 0 is 1.png and index 1 is 2.png; the expand and collapse handlers at the
            // end switch nodes between these two icons.
            exportFailureTree.SmallImageList = imgList;
            exportFailureTree.Font = new Font("微软雅黑", 9);
            exportFailureTree.GridLines = true;

            // The tree is filled once at construction and fully expanded.
            ExportReportUtil.SetTreeData(this.exportFailureTree);
            this.exportFailureTree.ExpandAll();
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        private void UpdateUI(ModelCheckReportViewModel viewModel)
        {
            try
            {
                // Also stores the instance handed in, so a view model that calls this callback
                // becomes the shared one.
                ExportReportMainViewModel = viewModel;

                this.DataContext = ExportReportMainViewModel;

                // Rows are shown by their "值" column and keyed by their "序号" column.
                cob_ElementTypeItems.DataSource = ExportReportMainViewModel.ElementTypeDT;
                cob_ElementTypeItems.DisplayMemberPath = "值";
                cob_ElementTypeItems.SelectedValuePath = "序号";
                cob_ModelCheckItems.DataSource = ExportReportMainViewModel.ModelCheckDT;
                cob_ModelCheckItems.DisplayMemberPath = "值";
                cob_ModelCheckItems.SelectedValuePath = "序号";

                // Closing either drop-down rereads the ticked entries and rebuilds the table.
                cob_ElementTypeItems.PopBox.DropDownClosed += ElementTypePopBox_DropDownClosed;
                cob_ModelCheckItems.PopBox.DropDownClosed += ModelCheckPopBox_DropDownClosed;
                // A throwaway "Select All" checkbox with Tag 0, already checked, used only to
                // imitate a click on the combo's select-all entry.
                System.Windows.Controls.CheckBox tmpCheckBox = new System.Windows.Controls.CheckBox { Tag = 0, Content = "Select All", IsChecked = true }; ;
 
                // Both selections are emptied first so the simulated click starts from a clean
                // state.
                cob_ElementTypeItems.SelectedValues.Clear();
                cob_ElementTypeItems.SelectedDisplays.Clear();
  
                cob_ModelCheckItems.SelectedValues.Clear();
                cob_ModelCheckItems.SelectedDisplays.Clear();

                RoutedEventArgs arg = new RoutedEventArgs();
                // Sent to both combos, so every filter resets to everything selected after each
                // refresh.
                cob_ElementTypeItems.ckb_CobItem_Click(tmpCheckBox, arg);
                cob_ModelCheckItems.ckb_CobItem_Click(tmpCheckBox, arg);

                EventArgs e = new EventArgs();
                // Called directly so ElementTypes and CheckTypes pick up the new selection and the
                // table is rebuilt without the user opening a drop-down.
                ElementTypePopBox_DropDownClosed(cob_ElementTypeItems, e);
                ModelCheckPopBox_DropDownClosed(cob_ModelCheckItems, e);

            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// 设置界面表格的内容
        /// </summary>
        /// <param name="index">表格界面显示</param>
        private void SetTableData(int index)
        {
            try
            {
                // Index 0 shows the element-type list and groups; any other value shows the
                // check-item list and groups.
                if (index == 0)
                {
                    cb_elements.IsChecked = true;
                    cb_items.IsChecked = false;
                    lst_elementTypeName.Visibility = Visibility.Visible;
                    lst_modelCheckName.Visibility = Visibility.Hidden;
                    ExportReportMainViewModel.IsShowElementType = false;
                    //重新获取界面表格的结果
                    ElementTypeResult = ExportReportMainViewModel.ResultInstance.FilterResult(ElementTypes, CheckTypes, false);
                    // The grid source is the flat concatenation of each group's Results, in group
                    // order. The selection handlers depend on this order matching the grid rows.
                    ExportReportMainViewModel.ErrorInfos.Clear();
                    foreach (var item in ElementTypeResult)
                    {
                        foreach (var item2 in item.Results)
                        {
                            ExportReportMainViewModel.ErrorInfos.Add(item2);
                        }
                    }
                    // 左侧类型信息
                    ExportReportMainViewModel.SelectedElementTypeItems.Clear();
                    // One list entry per group: the group's ToString() is displayed, and its Name
                    // is kept as OriginalName for matching grid rows.
                    foreach (CheckClassify item in ElementTypeResult)
                    {
                        ElementTypeItem ete = new ElementTypeItem();
                        ete.ElementTypeName = item.ToString();
                        ete.OriginalName = item.Name;
                        ExportReportMainViewModel.SelectedElementTypeItems.Add(ete);
                    }

                    //左侧界面的列表框显示的选择
                    if (lst_elementTypeName.Items.Count > 0)
                    {
                        // A selection that already exists is kept; only when nothing is selected
                        // is the first entry picked.
                        if (-1 == lst_elementTypeName.SelectedIndex)
                        {
                            lst_elementTypeName.SelectedIndex = 0;
                        }
                    }
                }
                else
                {
                    cb_elements.IsChecked = false;
                    cb_items.IsChecked = true;
                    lst_elementTypeName.Visibility = Visibility.Hidden;
                    lst_modelCheckName.Visibility = Visibility.Visible;
                    ExportReportMainViewModel.IsShowElementType = true;
                    //重新获取界面表格的结果
                    CheckTypeResult = ExportReportMainViewModel.ResultInstance.FilterResult(ElementTypes, CheckTypes, true);
                    // Same flattening as the element-type branch, now from the check-item groups.
                    ExportReportMainViewModel.ErrorInfos.Clear();
                    foreach (var item in CheckTypeResult)
                    {
                        foreach (var item2 in item.Results)
                        {
                            ExportReportMainViewModel.ErrorInfos.Add(item2);
                        }
                    }
                    // 左侧建议修改信息的内容
                    ExportReportMainViewModel.SelectedModelCheckItems.Clear();
                    // Entries carry the group Name, which the check-item selection handler
                    // compares with each row's Content.
                    foreach (CheckClassify item in CheckTypeResult)
                    {
                        ModelCheckItem ete = new ModelCheckItem();
                        ete.ModelCheckName = item.ToString();
                        ete.OriginalName = item.Name;
                        ExportReportMainViewModel.SelectedModelCheckItems.Add(ete);
                    }
                    //左侧界面的列表框显示的选择
                    if (lst_modelCheckName.Items.Count > 0)
                    {
                        // As in the other branch, an existing selection is kept and only an empty
                        // one falls back to the first entry.
                        if (-1 == lst_modelCheckName.SelectedIndex)
                        {
                            lst_modelCheckName.SelectedIndex = 0;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void ElementTypePopBox_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // Replaced, not appended, so entries unticked since the last close are dropped
                // before the table is rebuilt.
                ElementTypes.Clear();
                foreach (string item in cob_ElementTypeItems.SelectedDisplays)
                {
                    ElementTypes.Add(item);
                }
                // Rebuilds in whichever mode is current, so filtering never switches mode.
                SetTableData(showIndex);
            }
            catch (Exception)
            {

            }
        }

        private void ModelCheckPopBox_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // Same rebuild as for element types, but for the check-item filter list.
                CheckTypes.Clear();
                foreach (string item in cob_ModelCheckItems.SelectedDisplays)
                {
                    CheckTypes.Add(item);
                }
                SetTableData(showIndex);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 根据目前选择的内容刷新下面的表格
        /// </summary>
        private void lst_elementTypeName_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Null when the list has no selection, for example while it is being cleared, and
                // then nothing moves.
                ElementTypeItem etc = lst_elementTypeName.SelectedItem as ElementTypeItem;
                if (etc != null)
                {
                    string currentType = etc.OriginalName;
                    // Row i of ErrorInfos is taken to be row i of dg_error. For example, with
                    // types Wall, Wall, Door, selecting "door" selects row 2.
                    for (int i = 0; i < ExportReportMainViewModel.ErrorInfos.Count; ++i)
                    {
                        CheckResult item = ExportReportMainViewModel.ErrorInfos[i];
                        // Only the first case-insensitive match against NORMERIXType is selected.
                        // In check-item mode, Content is compared instead.
                        if (String.Compare(currentType, item.NORMERIXType, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dg_error.SelectedIndex = i;
                            dg_error.Focus();
                            dg_error.UpdateLayout();
                            // Scrolling to the last row and then back to the selected row, with a
                            // layout pass between, tends to leave the target near the top of the
                            // view instead of at the bottom edge.
                            dg_error.ScrollIntoView(dg_error.Items[dg_error.Items.Count - 1]);
                            dg_error.UpdateLayout();
                            dg_error.ScrollIntoView(dg_error.SelectedItem);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        // 检查项显示界面右侧表格跳显示
        private void lst_modelCheckName_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Check-item mode counterpart of the element-type handler; the matching rules are
                // noted there.
                ModelCheckItem eti = lst_modelCheckName.SelectedItem as ModelCheckItem;
                if (eti != null)
                {
                    string currentCheckItem = eti.OriginalName;
                    for (int i = 0; i < ExportReportMainViewModel.ErrorInfos.Count; ++i)
                    {
                        CheckResult item = ExportReportMainViewModel.ErrorInfos[i];
                        // Matches on Content, ignoring case; only the first matching row is
                        // selected.
                        if (String.Compare(currentCheckItem, item.Content, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dg_error.SelectedIndex = i;
                            dg_error.Focus();
                            dg_error.UpdateLayout();
                            dg_error.ScrollIntoView(dg_error.Items[dg_error.Items.Count - 1]);
                            dg_error.UpdateLayout();
                            dg_error.ScrollIntoView(dg_error.SelectedItem);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        //定位错误
        private void Button_Locate_Click(object sender, RoutedEventArgs e)
        {
            // Each row's locate button carries that row's CheckResult as CommandParameter; a
            // sender that is not a Button does nothing.
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            if (btn != null)
            {
                CheckResult checkResult = btn.CommandParameter as CheckResult;
                // Both the result and the flag are stored before Raise, because the external event
                // runs its handler later, when Revit is ready.
                Helper.CurrentResult = checkResult;
                Helper.EventIdentify = ExportReportViewHelper.EventFlag.eLocate;//定位标识
                Event.Raise();//激活外部事件
            }
        }

        private void Button_ExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // No result is attached here; only the flag changes before the event is raised.
            Helper.EventIdentify = ExportReportViewHelper.EventFlag.eExportToExcel;//生成报告标识
            Event.Raise();//激活外部事件
        }

        /// <summary>
        /// Checking "by element" rebuilds the table in mode 0. SetTableData then unchecks cb_items,
        /// but its Unchecked handler does nothing because cb_elements is already checked.
        /// </summary>
        private void cb_elements_Checked_1(object sender, RoutedEventArgs e)
        {
            showIndex = 0;
            SetTableData(showIndex);
        }

        /// <summary>
        /// Mirror of the element-type handler: switches to mode 1 and rebuilds.
        /// </summary>
        private void cb_items_Checked_1(object sender, RoutedEventArgs e)
        {
            showIndex = 1;
            SetTableData(showIndex);
        }

        //表格的内容
        private void exportFailureTree_BeforeCollapse_1(object sender, TreeListViewCancelEventArgs e)
        {
            // Collapsing puts the item back on image 0, but only when it has child items.
            if (e.Item.ImageIndex == 1)
            {

                // Items without children keep their current image.
                if (e.Item.Items.Count > 0)
                {
                    e.Item.ImageIndex = 0;
                }
            }
        }

        private void exportFailureTree_BeforeExpand_1(object sender, TreeListViewCancelEventArgs e)
        {
            // Expanding switches an item from image 0 to image 1; items on any other image are
            // left alone.
            if (e.Item.ImageIndex == 0)
                e.Item.ImageIndex = 1;
        }
        
        /// <summary>
        /// The two checkboxes act like a radio pair: if the user unchecks the only checked box, it
        /// is checked again, which raises Checked and rebuilds in mode 0.
        /// </summary>
        private void cb_elements_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (cb_items.IsChecked != true) {
                showIndex = 0;
                cb_elements.IsChecked = true;
                e.Handled = true;
            }
            
        }

        /// <summary>
        /// Same guard for the check-item box, so one of the two modes is always selected.
        /// </summary>
        private void cb_items_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (cb_elements.IsChecked != true)
            {
                showIndex = 1;
                cb_items.IsChecked = true;
                e.Handled = true;
            }
        }
    }
}

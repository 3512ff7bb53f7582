/*
 * A WPF page, hosted as a Revit dockable pane, shows model-check results and lets the user filter
 * them by element type and by check content. The constructor creates a helper wrapped in a Revit
 * ExternalEvent and builds the view model with UpdateUI as its callback. UpdateUI binds two
 * multi-select combo boxes, selects all entries and fills the tables. Closing either drop-down, or
 * switching tabs, copies the selected names into ElementTypes and CheckTypes and calls
 * SetTableData, which refilters the results and rebuilds the error list and the active tab's name
 * list. Buttons only record an action and a row on the helper and raise the external event, so the
 * model work runs later in Revit's API context.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModelCheck;
using Revit2GFCControls.ModelCheckReport.Helper;
using Revit2GFCControls.ModelCheckReport.Models;
using Revit2GFCControls.ModelCheckReport.Utility;
using Revit2GFCControls.ModelCheckReport.ViewModels;

namespace Revit2GFCControls.ModelCheckReport.Views
{
    /// <summary>
    /// ModelCheckReportView.xaml 的交互逻辑
    /// </summary>
    public partial class ModelCheckReportView : System.Windows.Controls.Page, IDockablePaneProvider
    {
        /// <summary>
        /// Selected display names from the element-type combo, passed to FilterResult as the
        /// element filter; created empty so the close handlers can Clear and Add before anything is
        /// assigned.
        /// </summary>
        private List<string> _elementTypes = new List<string>();
        /// <summary>
        /// Selected display names from the check-content combo, passed to FilterResult as the check
        /// filter alongside ElementTypes.
        /// </summary>
        private List<string> _checkTypes = new List<string>();

        /// <summary>
        /// Filtered groups for the element tab; null until SetTableData first runs on that tab.
        /// </summary>
        private List<CheckClassify> _elementTypeResult;
        /// <summary>
        /// Filtered groups for the check-content tab; null until SetTableData first runs on that
        /// tab.
        /// </summary>
        private List<CheckClassify> _checkTypeResult;

        public ModelCheckReportView()
        {
            InitializeComponent();

            #region 窗口数据的赋值

            // Must run before the view model is built, because the buttons depend on Helper and
            // Event, and Helper is given this page.
            InitData();

            //审核报告的所有数据
            MCReportMainViewModel = null;
            // UpdateUI is handed to the view model as a callback, so the view model can push an
            // instance back through the same rebinding path used here.
            MCReportMainViewModel = new ViewModels.ModelCheckReportViewModel(new Globals.UpdateDelegate(UpdateUI));

            // The first call binds the combos and shows the full, unfiltered report.
            UpdateUI(MCReportMainViewModel);
            #endregion
        }

        #region --- 属性变量

        //检测报告视图
        private ModelCheckReportViewHelper Helper
        {
            get;
            set;
        }

        //外部事件
        public ExternalEvent Event
        {
            get;
            set;
        }

        //审核报告ViewModel
        public static ViewModels.ModelCheckReportViewModel MCReportMainViewModel
        {
            // Static, so every instance of this page shares one view model, and each UpdateUI call
            // replaces it for all of them.
            get;
            set;
        }


        //按元素类型分类的检查结果
        public List<CheckClassify> ElementTypeResult
        {
            get
            {
                return _elementTypeResult;
            }
            set
            {
                _elementTypeResult = value;
            }
        }
        //按检查内容分类的检查结果
        public List<CheckClassify> CheckTypeResult
        {
            get
            {
                return _checkTypeResult;
            }
            set
            {
                _checkTypeResult = value;
            }
        }



        public List<string> ElementTypes
        {
            get
            {
                return _elementTypes;
            }
            set
            {
                _elementTypes = value;
            }
        }

        public List<string> CheckTypes
        {
            get
            {
                return _checkTypes;
            }
            set
            {
                _checkTypes = value;
            }
        }
        #endregion

        #region --- 数据绑定&获取

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // The null guard means only one helper and one ExternalEvent are created per page,
            // even if InitData is called again.
            if (Helper == null)
            {
                Helper = new ModelCheckReportViewHelper(this);
                // ExternalEvent.Create takes the helper as its handler, so raising Event later
                // runs the helper inside Revit's API context.
                Event = ExternalEvent.Create(Helper);
            }
        }

        #endregion

        #region --- 接口实现

        /// <summary>
        /// 装载停靠窗口时，提供可停靠窗口
        /// </summary>
        /// <param name="data"></param>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            try
            {
                // The page itself is the pane content.
                data.FrameworkElement = this;
                DockablePaneState state = new DockablePaneState();
                // The state object is attached to data before DockPosition is set; because it is
                // shared by reference, the later assignment still reaches data.InitialState.
                data.InitialState = state;
                //设置停靠窗口的起始位置
                state.DockPosition = DockPosition.Right;
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region --- 界面数据绑定
        private void UpdateUI(ViewModels.ModelCheckReportViewModel viewModel)
        {
            try
            {
                // Both the static property and the DataContext are replaced, so bindings and
                // code-behind read the same instance.
                MCReportMainViewModel = viewModel;
                this.DataContext = MCReportMainViewModel;


                // Each combo takes its rows from a view-model table, shows one column and uses the
                // other as its value; the close handlers later read SelectedDisplays from these
                // combos as the filter names.
                cob_ElementTypeItems.DataSource = MCReportMainViewModel.ElementTypeDT;
                cob_ElementTypeItems.DisplayMemberPath = "值";
                cob_ElementTypeItems.SelectedValuePath = "序号";

                cob_ModelCheckItems.DataSource = MCReportMainViewModel.ModelCheckDT;
                cob_ModelCheckItems.DisplayMemberPath = "值";
                cob_ModelCheckItems.SelectedValuePath = "序号";

                //构件类型
                cob_ElementTypeItems.PopBox.DropDownClosed -= new EventHandler(ElementTypePopBox_DropDownClosed);
                // The handler is removed just before it is added, so repeated UpdateUI calls keep
                // a single subscription per drop-down instead of stacking handlers that would each
                // rerun SetTableData.
                cob_ElementTypeItems.PopBox.DropDownClosed += new EventHandler(ElementTypePopBox_DropDownClosed);
                cob_ModelCheckItems.PopBox.DropDownClosed -= new EventHandler(ModelCheckPopBox_DropDownClosed);
                cob_ModelCheckItems.PopBox.DropDownClosed += new EventHandler(ModelCheckPopBox_DropDownClosed);

                //初始默认全选表格内容
                CheckBox ckb = new CheckBox { Tag =0, Content = "Select All", IsChecked = true };
                // Earlier selections are cleared first, so the select-all click below starts from
                // the same state on every call.
                cob_ElementTypeItems.SelectedValues.Clear();
                cob_ElementTypeItems.SelectedDisplays.Clear();
                cob_ModelCheckItems.SelectedValues.Clear();
                cob_ModelCheckItems.SelectedDisplays.Clear();

                RoutedEventArgs re = new RoutedEventArgs();
                // The checkbox built above is passed to each combo's own item-click handler,
                // reusing that handler's logic rather than setting the selection lists directly.
                cob_ElementTypeItems.ckb_CobItem_Click(ckb, re);
                cob_ModelCheckItems.ckb_CobItem_Click(ckb, re);
                EventArgs ea = new EventArgs();
                // Calling the close handlers directly copies the selections into the filter lists
                // and rebuilds the tables. The element call runs SetTableData while CheckTypes
                // still holds the old list, so the second call is the one that leaves both filters
                // current.
                ElementTypePopBox_DropDownClosed(cob_ElementTypeItems,ea);
                ModelCheckPopBox_DropDownClosed(cob_ModelCheckItems, ea);
            }
            catch (Exception ex)
            {
            }
        }

        //设置显示的数据
        private void SetTableData()
        {
            try
            {
                //当前选中的tab是按『构件类型』还是按『检查内容』
                TabItem ti = tc_show.SelectedItem as TabItem;
                if (ti == null)
                {
                    // With no tab selected, the first tab is forced. Setting SelectedIndex can
                    // raise tc_show's SelectionChanged, whose handler also calls SetTableData.
                    tc_show.SelectedIndex = 0;
                    ti = tc_show.SelectedItem as TabItem;
                }
                if (ti!=null)
                {
                    string header = ti.Header as string;
                    // Matching is on the exact header text; any other tab, or a non-string header,
                    // takes the check-content branch.
                    if (header == "By element")
                    {
                        // The flag is false on the element tab and true on the other.
                        MCReportMainViewModel.IsShowElementType = false;
                        // The last FilterResult argument is false here and true in the other
                        // branch, and each tab keeps its own result list.
                        this.ElementTypeResult = MCReportMainViewModel.ResultInstance.FilterResult(ElementTypes, CheckTypes, false);
                        // ErrorInfos is rebuilt as one flat list in group order, so the rows of
                        // each group sit together; the list-selection handlers rely on this when
                        // they search for the first matching row.
                        MCReportMainViewModel.ErrorInfos.Clear();
                        //显示明细检查结果
                        foreach (var classify in ElementTypeResult)
                        {
                            foreach (var item in classify.Results)
                            {
                                MCReportMainViewModel.ErrorInfos.Add(item);
                            }
                        }
                        MCReportMainViewModel.SelectedElementTypeItems.Clear();

                        foreach (var item in ElementTypeResult)
                        {
                            ElementTypeItem eti = new ElementTypeItem();
                            // The visible name comes from the group's ToString, while OriginalName
                            // keeps Name; the selection handler matches OriginalName against each
                            // result's NORMERIXType.
                            eti.ElementTypeName = item.ToString();
                            eti.OriginalName = item.Name;
                            MCReportMainViewModel.SelectedElementTypeItems.Add(eti);
                        }
                        if (lst_elementTypeName.Items.Count>0)
                        {
                            // The first entry is picked only when nothing is selected, which
                            // raises the list's SelectionChanged and scrolls the grid to that
                            // group. An existing selection is left as it is.
                            if (-1==lst_elementTypeName.SelectedIndex)
                            {
                                lst_elementTypeName.SelectedIndex = 0;
                            }
                        }

                    }
                    else
                    {
                        MCReportMainViewModel.IsShowElementType = true;
                        // Same rebuild as the element branch, but it fills CheckTypeResult and the
                        // check-content name list.
                        CheckTypeResult = MCReportMainViewModel.ResultInstance.FilterResult(ElementTypes, CheckTypes, true);
                        MCReportMainViewModel.ErrorInfos.Clear();
                        //显示明细检查结果
                        foreach (var classify in CheckTypeResult)
                        {
                            foreach (var item in classify.Results)
                            {
                                MCReportMainViewModel.ErrorInfos.Add(item);
                            }
                        }
                        MCReportMainViewModel.SelectedModelCheckItems.Clear();

                        foreach (var item in CheckTypeResult)
                        {
                            ModelCheckItem eti = new ModelCheckItem();
                            eti.ModelCheckName = item.ToString();
                            eti.OriginalName = item.Name;
                            MCReportMainViewModel.SelectedModelCheckItems.Add(eti);
                        }
                        // As in the element branch, the first name is auto-selected only when the
                        // list has items and none is selected.
                        if (lst_modelCheckName.Items.Count > 0)
                        {
                            if (-1 == lst_modelCheckName.SelectedIndex)
                            {
                                lst_modelCheckName.SelectedIndex = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region --- 界面报告视图自身的事件
        /// <summary>
        /// 界面加载时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModelCheckReportDialog_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
               
            }
            catch (Exception ex)
            {
            }
        }
        //弹出窗口下拉列表关闭事件
        private void ElementTypePopBox_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // The list is cleared and refilled rather than replaced, so it stays the same
                // object that SetTableData passes to FilterResult.
                ElementTypes.Clear();
                foreach (var item in cob_ElementTypeItems.SelectedDisplays)
                {
                    ElementTypes.Add(item);
                }
                SetTableData();
            }
            catch (Exception ex)
            {
            }
        }
        private void ModelCheckPopBox_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // Mirrors the element-type handler for the check-content combo.
                CheckTypes.Clear();
                foreach (var item in cob_ModelCheckItems.SelectedDisplays)
                {
                    CheckTypes.Add(item);
                }
                SetTableData();
            }
            catch (Exception ex)
            {
            }
        }

        //tab中下方左侧列表选择事件
        private void lst_elementTypeName_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ElementTypeItem s = lst_elementTypeName.SelectedItem as ElementTypeItem;
                if (s!=null)
                {
                    string SelectElementName = s.OriginalName;
                    // A linear scan takes the first ErrorInfos entry whose NORMERIXType equals the
                    // selected OriginalName, ignoring case, so "Wall" matches "WALL". If no entry
                    // matches, the grid is left unchanged.
                    for (int idx = 0; idx < MCReportMainViewModel.ErrorInfos.Count; idx++)
                    {
                        ModelCheck.CheckResult result = MCReportMainViewModel.ErrorInfos[idx];
                        if (string.Compare(SelectElementName, result.NORMERIXType, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The ErrorInfos index is used directly as the grid row index, so this
                            // depends on the grid showing ErrorInfos in the same order.
                            dg_error.SelectedIndex = idx;
                            dg_error.Focus();
                            dg_error.UpdateLayout();
                            // Scrolling to the last row first, with layout updates in between,
                            // makes the second ScrollIntoView bring the selected row up from
                            // below, so it lands near the top of the view instead of just at the
                            // bottom edge.
                            dg_error.ScrollIntoView(dg_error.Items[dg_error.Items.Count - 1]);
                            dg_error.UpdateLayout();
                            dg_error.ScrollIntoView(dg_error.SelectedItem);
                            break;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
            }
        }

        private void lst_modelCheckName_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ModelCheckItem s = lst_modelCheckName.SelectedItem as ModelCheckItem;
                if (s!=null)
                {
                    string SelectElementName = s.OriginalName;
                    for (int idx = 0; idx < MCReportMainViewModel.ErrorInfos.Count; idx++)
                    {
                        ModelCheck.CheckResult result = MCReportMainViewModel.ErrorInfos[idx];
                        // Same first-match rule as the element list, but matched against the check
                        // text in Content instead of NORMERIXType.
                        if (string.Compare(SelectElementName, result.Content, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Same select, focus and two-step scroll sequence as in the
                            // element-list handler.
                            dg_error.SelectedIndex = idx;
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
            catch (Exception ex)
            {
            }
        }


        private void tc_show_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged is a routed event that also bubbles up from the lists, grid and
                // combos inside the tabs; without this check, picking a row or list entry would
                // rerun SetTableData and rebuild the tables.
                if (e.Source is TabControl)
                {
                    SetTableData();
                }
            }
            catch (Exception ex)
            {
            }
        }

        
        
        #endregion

        #region --- Dialog button事件
        
        //单行定位部分
        private void Button_Locate_Click(object sender, RoutedEventArgs e)
        {
            //根据传来的位置ID值进行构件定位及展示信息
            Button btn = sender as Button;
            if (btn != null)
            {
                // CommandParameter carries the CheckResult of the row the button sits in; it is
                // null if the parameter is not a CheckResult.
                Helper.CurrentResult = btn.CommandParameter as ModelCheck.CheckResult;
                // Helper holds only one action flag and one row, so a second click before the
                // handler runs replaces the first request's values.
                Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eLocate;
                // Raise only queues the request; the helper reads CurrentResult and EventIdentify
                // when Revit later runs it, so both must be set first.
                Event.Raise();

            }
        }
        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            //刷新该条数据
            Button btn = sender as Button;
            if (btn != null)
            {
                // Same pattern as Locate, with the refresh flag for one row.
                Helper.CurrentResult = btn.CommandParameter as ModelCheck.CheckResult;
                Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eRefresh;
                Event.Raise();

            }
        }
        private void Button_Ignore_Click(object sender, RoutedEventArgs e)
        {
            //忽略该条数据标记
            Button btn = sender as Button;
            if (btn != null)
            {
                // Same pattern, flagging the row as ignored.
                Helper.CurrentResult = btn.CommandParameter as ModelCheck.CheckResult;
                Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eIgnore;
                Event.Raise();

            }
        }
        private void Button_AutoCorrect_Click(object sender, RoutedEventArgs e)
        {
            //自动修正该条数据的不正确部分
            Button btn = sender as Button;
            if (btn != null)
            {
                // Same pattern, asking the helper to auto-correct this row.
                Helper.CurrentResult = btn.CommandParameter as ModelCheck.CheckResult;
                Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eAutoCorrect;
                Event.Raise();

            }
        }

        //批量刷新
        private void Button_BatchRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Batch actions set no CurrentResult, so it keeps whatever the last row button stored.
            Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eBatchRefresh;
            Event.Raise();
        }
        //批量修正
        private void Button_BatchCorrect_Click(object sender, RoutedEventArgs e)
        {
            // Only the flag changes before raising; the helper decides which results the batch
            // correction covers.
            Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eBatchCorrect;
            Event.Raise();
        }
        //重新审核
        private void Button_ReModelCheck_Click(object sender, RoutedEventArgs e)
        {
            // Queues a fresh model check through the same external event.
            Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eReModelCheck;
            Event.Raise();
        }
        //批量导出
        private void Button_ExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // Queues the export through the external event like the other actions.
            Helper.EventIdentify = ModelCheckReportViewHelper.EventFlag.eExportToExcel;
            Event.Raise();
        }
        #endregion

    }
}

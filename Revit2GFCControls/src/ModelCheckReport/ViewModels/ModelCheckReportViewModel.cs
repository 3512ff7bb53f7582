/*
 * Backs the model-check report panel. It keeps a CheckResultModel in ResultInstance, turns it into
 * two DataTables through DataService, and exposes the CheckResult rows in ErrorInfos with a
 * tri-state select-all flag that the selection commands keep in step. The public action methods
 * take a Revit UIDocument or Document and locate, refresh, ignore or repair one result or every
 * selected result, wrapping model changes in Revit transactions and handing the work to
 * CheckResultController. Export writes ResultInstance to an .xls file chosen in a save dialog.
 * Re-checking runs CheckerFactory into the same ResultInstance, then RefreshData rebuilds the
 * tables and calls RefreshDataDelegate. Exceptions are caught inside these methods; messages
 * appear only for location failures, export outcomes and a re-check that finds nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using ModelCheck;
using Revit2GFCControls.ModelCheckReport.Models;
using Revit2GFCControls.ModelCheckReport.Services;
using Revit2GFCControls.ModelCheckReport.Utility;
using Revit2GFCControls.ModelCheckReport.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Revit2GFCControls.ModelCheckReport.ViewModels
{
    /// <summary>
    /// 模型检查结果数据
    /// </summary>
    public class ModelCheckReportViewModel : NotificationObject
    {
        #region Filed
        /// <summary>
        /// 元素类型结果表数据
        /// </summary>
        private DataTable _elementTypeDT;
        /// <summary>
        /// 检查类型结果表数据
        /// </summary>
        private DataTable _modelCheckDT;
        /// <summary>
        /// 选中节点的信息
        /// </summary>
        private ObservableCollection<Models.ElementTypeItem> _selectedElementTypeItems = new ObservableCollection<Models.ElementTypeItem>();
        /// <summary>
        /// 选中节点的信息
        /// </summary>
        private ObservableCollection<Models.ModelCheckItem> _selectedModelCheckItems = new ObservableCollection<Models.ModelCheckItem>();
        /// <summary>
        /// 报错信息的结果集
        /// </summary>
        private ObservableCollection<CheckResult> _errorInfos = new ObservableCollection<CheckResult>();

        /// <summary>
        /// Tri-state flag behind the select-all box; it starts unselected and is kept in step with
        /// ErrorInfos by the selection handlers at the end of the class.
        /// </summary>
        private Models.CheckBoxState _selectAllState = Models.CheckBoxState.eUnSelected;

        /// <summary>
        /// Starts false; the class only stores it and raises change notification when it is set.
        /// </summary>
        private bool _isShowElementType = false;
        /// <summary>
        /// Free text for the two memo properties below, stored as given and announced on change.
        /// </summary>
        private string _memoByReason;
        private string _memoByElement;

        #endregion

        #region Commands
        public DelegateCommand ClickCommand { get; set; }
        /// <summary>
        /// 全选命令
        /// </summary>
        public DelegateCommand SelectAllCommand { get; set; }
        /// <summary>
        /// 反选命令
        /// </summary>
        public DelegateCommand UnSelectAllCommand { get; set; }
        /// <summary>
        /// 选项改变命令
        /// </summary>
        public DelegateCommand SelectItemCommand { get; set; }

        #endregion

        #region Property
        /// <summary>
        /// 元素类型结果表数据
        /// </summary>
        public DataTable ElementTypeDT
        {
            // Built by LoadElementTypeDataTable from ResultInstance with mode 0; unlike the
            // collection and flag properties, the setter raises no PropertyChanged.
            get { return _elementTypeDT; }
            set { _elementTypeDT = value; }
        }
        /// <summary>
        /// 检查类型结果表数据
        /// </summary>
        public DataTable ModelCheckDT
        {
            // Built the same way with mode 1, and also set without change notification.
            get { return _modelCheckDT; }
            set { _modelCheckDT = value; }
        }
        /// <summary>
        /// 选中的元素类型节点
        /// </summary>
        public ObservableCollection<Models.ElementTypeItem> SelectedElementTypeItems
        {
            get { return _selectedElementTypeItems; }
            set { _selectedElementTypeItems = value; RaisePropertyChanged("SelectedElementTypeItems"); }
        }
        /// <summary>
        /// 选中的检查类型节点
        /// </summary>
        public ObservableCollection<Models.ModelCheckItem> SelectedModelCheckItems
        {
            get { return _selectedModelCheckItems; }
            set { _selectedModelCheckItems = value; RaisePropertyChanged("SelectedModelCheckItems"); }
        }
        /// <summary>
        /// 检查结果
        /// </summary>
        public ObservableCollection<ModelCheck.CheckResult> ErrorInfos
        {
            // ErrorInfos is the list that every selection handler and both batch methods walk.
            // Replacing it raises ErrorInfos, while items added to it are announced by the
            // ObservableCollection itself.
            get { return _errorInfos; }
            set
            {
                _errorInfos = value;
                RaisePropertyChanged("ErrorInfos");
            }
        }


        public Models.CheckBoxState SelectAllState
        {
            get { return _selectAllState; }
            set
            {
                _selectAllState = value;
                RaisePropertyChanged("SelectAllState");
            }
        }

        public bool IsShowElementType
        {
            get { return _isShowElementType; }
            set
            {
                _isShowElementType = value;
                RaisePropertyChanged("IsShowElementType");
            }
        }

        public string MemoByReason
        {
            get
            {
                return _memoByReason;
            }

            set
            {
                _memoByReason = value;
                RaisePropertyChanged("MemoByReason");
            }
        }

        public string MemoByElement
        {
            get
            {
                return _memoByElement;
            }

            set
            {
                _memoByElement = value;
                RaisePropertyChanged("MemoByElement");
            }
        }

        /// <summary>
        /// The results that every action method reads and changes; the constructor starts with an
        /// empty CheckResultModel and RefreshData swaps in another.
        /// </summary>
        public ModelCheck.CheckResultModel ResultInstance { get; set; }
        
        /// <summary>
        /// 刷新数据委托
        /// </summary>
        public Globals.UpdateDelegate RefreshDataDelegate { get; set; }
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="delegateParam">刷新数据委托</param>
        public ModelCheckReportViewModel(Globals.UpdateDelegate delegateParam)
        {
            // ResultInstance has to exist before LoadElementTypeDataTable runs, because both
            // tables are built from it.
            ResultInstance = new CheckResultModel();
            
           LoadElementTypeDataTable();
           
            // Kept for RefreshData, which invokes it after each reload; the constructor itself
            // does not invoke it.
            RefreshDataDelegate = delegateParam;

            // Each command takes no parameter and wraps one of the private handlers at the end of
            // the class.
            SelectAllCommand = new DelegateCommand(SelectAllCommandExecute);

            UnSelectAllCommand = new DelegateCommand(UnSelectAllCommandExecute);

            SelectItemCommand = new DelegateCommand(SelectItemCommandExecute);
        }

        /// <summary>
        /// Replaces the shared results, rebuilds both tables, then hands this view model to the
        /// refresh delegate. The table properties raise no change notification, so the delegate
        /// call is the only notice of the new tables that this method gives.
        /// </summary>
        public void RefreshData(CheckResultModel resultInstance)
        {
            ResultInstance = resultInstance;
            LoadElementTypeDataTable();
            RefreshDataDelegate.Invoke(this);
        }

        void LoadElementTypeDataTable()
        {
            // The second argument picks the table shape: 0 for the element-type table and 1 for
            // the check-type table, both read from the same ResultInstance.
            ElementTypeDT = Revit2GFCControls.ModelCheckReport.Services.DataService.CreateDataSource(ResultInstance, 0);
            ModelCheckDT = Revit2GFCControls.ModelCheckReport.Services.DataService.CreateDataSource(ResultInstance, 1);
        }

        #region 操作按钮

        /// <summary>
        /// Shows a failure dialog whenever executeResult is still false at the end: a null
        /// document, a null result, a false return from CheckResultController.Location, or an
        /// exception before success was set. A result that cannot be located counts as success and
        /// shows nothing.
        /// </summary>
        public void LocateErrorModelCommandExecute(CheckResult currentResult, UIDocument uiDoc)
        {
            bool executeResult = false;
            if (uiDoc != null)
            {
                try
                {
                    if (currentResult != null)
                    {
                        if (currentResult.CanLocation)
                        {
                            // For the GQI product the view is handled here: the result's related
                            // element ids and its own element id are shown and selected together.
                            // Every other product goes through CheckResultController.Location.
                            if (Revit2GFCModel.RevitModel.Current().ProductName.CompareTo("GQI") == 0)
                            {
                                List<ElementId> allIds = new List<ElementId>();
                                allIds.AddRange(currentResult.RelationIDs());
                                allIds.Add(currentResult.CurElementId());

                                if (allIds.Count > 0)
                                {
                                    // Showing and selecting run inside a transaction named
                                    // ShowElements, committed once selection is done; each id is
                                    // turned into its Element so the multi-version helper can
                                    // select them.
                                    Transaction trans = new Transaction(uiDoc.Document);
                                    trans.Start("ShowElements");
                                    uiDoc.ShowElements(allIds);
                                    List<Autodesk.Revit.DB.Element> tempElements = new List<Element>();
                                    foreach (var ele in allIds)
                                    {
                                        tempElements.Add(uiDoc.Document.GetElement(ele));
                                    }
                                    NORMERIXRevitAPI.MultiVersionFunctions.SelectElements(uiDoc, tempElements);
                                    trans.Commit();
                                    executeResult = true;
                                }
                            }
                            else
                                executeResult = CheckResultController.Location(uiDoc, ResultInstance, currentResult);
                        }
                        else
                        {
                            executeResult = true;
                        }                 
                    }
                }
                catch (Exception ex)
                {
                }
            }

            if (!executeResult)
            {
                TaskDialog.Show("Prompt", "Locate failure!");
            }
        }

        /// <summary>
        /// Does nothing for a null or already perfect result, or for a null document.
        /// CheckResultController.Update re-evaluates the result, and only if that leaves it perfect
        /// is it marked ePostRefresh with ForegroundColor 1.
        /// </summary>
        public void RefreshErrorModelCommandExecute(CheckResult currentResult, UIDocument uiDoc)
        {
            if (currentResult == null || currentResult.Perfect)
            {
                return;
            }
            if (uiDoc != null)
            {
                Transaction transaction = new Transaction(uiDoc.Document, "RefreshErrorModel");
                try
                {
                    transaction.Start();
                    CheckResultController.Update(ResultInstance, currentResult);
                    if (currentResult.Perfect)
                    {
                        currentResult.RefreshState = ModelCheck.ImageSourceCategory.ePostRefresh;
                        currentResult.ForegroundColor = 1;
                    }
                }
                catch (Exception ex)
                {
                    // On an exception the transaction is rolled back here, so the finally block
                    // below finds it no longer started and commits nothing; on success the finally
                    // block is what commits.
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                }
                finally
                {
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the ignore flag of one non-perfect result. Ignoring marks it ePostIgnore with
        /// ForegroundColor 1, adds it to ResultInstance.IgnoreResults, and calls
        /// CheckResultController.Resume in an Ignore transaction. Un-ignoring restores eIgnore and
        /// ForegroundColor 0 and removes it from the list, with no transaction.
        /// </summary>
        public void IgnoreErrorModelCommandExecute(CheckResult currentResult, UIDocument uiDoc)
        {
            if (currentResult == null || currentResult.Perfect)
            {
                return;
            }
            try
            {
                //更新界面数据
                if (currentResult != null)
                {
                    if (!currentResult.Ignore)//忽略当前错误
                    {
                        currentResult.IgnoreState = ModelCheck.ImageSourceCategory.ePostIgnore;
                        currentResult.ForegroundColor = 1;
                        currentResult.Ignore = true;
                        // FindIndex with Equals keeps IgnoreResults free of duplicates when the
                        // same result is ignored again.
                        int index = ResultInstance.IgnoreResults.FindIndex(e => e.Equals(currentResult));
                        if (index < 0)
                            ResultInstance.IgnoreResults.Add(currentResult);
                        // The flags and the list entry are set before this point, so a Resume that
                        // throws is rolled back but the result stays marked as ignored.
                        Transaction trans = new Transaction(uiDoc.Document, "Ignore");
                        try
                        {
                            trans.Start();
                            CheckResultController.Resume(ResultInstance, currentResult);
                            trans.Commit();
                        }
                        catch
                        {
                            trans.RollBack();
                        }
                    }
                    else
                    {
                        currentResult.IgnoreState = ModelCheck.ImageSourceCategory.eIgnore;
                        if (!currentResult.Perfect)
                        {
                            currentResult.ForegroundColor = 0;
                        }
                        currentResult.Ignore = false;
                        int index = ResultInstance.IgnoreResults.FindIndex(e => e.Equals(currentResult));
                        if (index > -1)
                            ResultInstance.IgnoreResults.RemoveAt(index);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Repairs one non-perfect result and re-checks it within a single AutoCorrectModel
        /// transaction; the outcome is read from currentResult.State, and Repair's return value is
        /// not used.
        /// </summary>
        public void AutoCorrectModelCommandExecute(CheckResult currentResult, UIDocument uiDoc)
        {
            // Tracking is sent on every call with a document, before the result is checked.
            if (uiDoc != null)
                UserTrackingAction.GetInstance().SendTrackingInfo(uiDoc.Document, "20816", "", "");
            if (currentResult == null || currentResult.Perfect)
            {
                return;
            }
            if (uiDoc != null)
            {
                Transaction transaction = new Transaction(uiDoc.Document, "AutoCorrectModel");
                try
                {
                    transaction.Start();
                    if (currentResult != null)
                    {
                        CheckResultController.Repair(ResultInstance, currentResult);
                        // Only a repair that reports RepairState.OK is marked ePostAutoCorrect and
                        // re-checked with Update; the ePostRefresh marking then depends on Update
                        // leaving the result perfect.
                        if (currentResult.State == RepairState.OK)
                        {
                            currentResult.AutoCorrectState = ModelCheck.ImageSourceCategory.ePostAutoCorrect;
                            CheckResultController.Update(ResultInstance, currentResult);
                            if (currentResult.Perfect)
                            {
                                currentResult.RefreshState = ModelCheck.ImageSourceCategory.ePostRefresh;
                                currentResult.ForegroundColor = 1;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Same rollback-then-finally pattern as RefreshErrorModelCommandExecute: an
                    // exception from Repair or Update undoes both, since they share one
                    // transaction.
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                }
                finally
                {
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Re-checks each selected, non-perfect entry of ErrorInfos under one BatchRefresh
        /// transaction. Each Update has its own try, so a failing item sets only its own
        /// executeResult to false and the loop goes on. Only an exception outside those inner
        /// blocks rolls back the whole transaction.
        /// </summary>
        public void BatchRefreshCommandExecute(UIDocument uiDoc)
        {
            List<int> errorNums = new List<int>();
            if (uiDoc != null)
            {
                Transaction transaction = new Transaction(uiDoc.Document, "BatchRefresh");
                try
                {
                    transaction.Start();

                    // errorNums collects 1-based positions whose executeResult ends false; for
                    // example, the item at index 2 is recorded as 3.
                    for (int i = 0; i < ErrorInfos.Count; i++)
                    {
                        bool executeResult = false;
                        var item = ErrorInfos[i];
                        if (item != null && item.IsSelected)
                        {
                            // A selected item that is already perfect counts as done, and continue
                            // skips the failure check below, so it is never recorded.
                            if (item.Perfect)
                            {
                                executeResult = true;
                                continue;
                            }
                            try
                            {
                                // Update's return value becomes the item's success flag, while the
                                // ePostRefresh marking depends only on Perfect.
                                executeResult = CheckResultController.Update(ResultInstance, item);
                                if (item.Perfect)
                                {
                                    item.RefreshState = ModelCheck.ImageSourceCategory.ePostRefresh;
                                    item.ForegroundColor = 1;
                                }
                            }
                            catch (Exception ex)
                            {
                                executeResult = false;
                            }
                        }
                        if (!executeResult)
                        {
                            errorNums.Add(i + 1);
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                }
                finally
                {
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.Commit();
                    }
                }
            }
            if (errorNums.Count > 0)
            {
                string error = "No." + string.Join("、", errorNums.ToArray()) + "data refresh failure";
            }
        }

        /// <summary>
        /// Same loop as BatchRefreshCommandExecute under a BatchCorrect transaction, but each
        /// selected non-perfect item is repaired first. The success flag is Repair's return, and
        /// the follow-up Update and markings run only when the item's State is RepairState.OK.
        /// </summary>
        public void BatchCorrectCommandExecute(UIDocument uiDoc)
        {
            List<int> errorNums = new List<int>();
            if (uiDoc != null)
            {
                Transaction transaction = new Transaction(uiDoc.Document, "BatchCorrect");
                try
                {
                    transaction.Start();
                    for (int i = 0; i < ErrorInfos.Count; i++)
                    {
                        bool executeResult = false;
                        var item = ErrorInfos[i];
                        if (item != null && item.IsSelected)
                        {
                            if (item.Perfect)
                            {
                                executeResult = true;
                                continue;
                            }
                            try
                            {
                                executeResult = CheckResultController.Repair(ResultInstance, item);
                                if (item.State == (RepairState.OK))
                                {
                                    item.AutoCorrectState = ModelCheck.ImageSourceCategory.ePostAutoCorrect;
                                    // Update's return is not used here, so executeResult keeps the
                                    // value from Repair.
                                    CheckResultController.Update(ResultInstance, item);
                                    if (item.Perfect)
                                    {
                                        item.RefreshState = ModelCheck.ImageSourceCategory.ePostRefresh;
                                        item.ForegroundColor = 1;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                executeResult = false;
                            }
                        }
                        if (!executeResult)
                        {
                            errorNums.Add(i + 1);
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                }
                finally
                {
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.Commit();
                    }
                }
            }
            if (errorNums.Count > 0)
            {
                string error = "No." + string.Join("、", errorNums.ToArray()) + "data refresh failure";
            }
        }

        /// <summary>
        /// Exports ResultInstance as an .xls file, passing type straight to
        /// ExportExcelUtil.ExportExcel. Nothing is exported when ResultInstance.Total is empty, and
        /// a cancelled save dialog ends the method with no message.
        /// </summary>
        public void ExportToExcelCommandExecute(int type, Document doc)
        {
            try
            {
                #region 验证能否导出报告

                if (ResultInstance.Total.Count == 0)
                {
                    System.Windows.MessageBox.Show("No check report to export");
                    return;
                }
                #endregion
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Execl files (*.xls)|*.xls";
                sfd.FilterIndex = 0;
                // The save dialog proposes the Revit document's name, taken from
                // RevitController.GetDocName, as the file name.
                string oridocname = Revit2GFCCore.RevitController.GetDocName(doc);
                sfd.FileName = oridocname;
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Windows.MessageBox.Show((ModelCheck.ExportExcelUtil.ExportExcel(sfd.FileName, ResultInstance, type)) ? "Succeed！" : "Failured！");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs a new check on the active document. RevitController.Restart comes first,
        /// ResultInstance then gets the current Revit data if it has none, and the dockable pane
        /// for the current product is looked up before the options form opens.
        /// </summary>
        public void ReModelCheckCommandExecute(UIApplication uiApp)
        {
            try
            {
                UIDocument uiDoc = uiApp.ActiveUIDocument;
                Revit2GFCCore.RevitController.Restart();
                if (ResultInstance.CurRevitData == null)
                {
                    ResultInstance.CurRevitData = Revit2GFCModel.RevitModel.Current().CurRevitData;
                }
                var paneId = Globals.GetCurrentPaneId(Revit2GFCModel.RevitModel.Current().ProductName);
                DockablePane pane = uiApp.GetDockablePane(paneId);
                ModelCheckForm detailView = new ModelCheckForm();
                if (detailView.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Runs only after the form is confirmed: ResumeGraphic gets its own
                    // transaction, and a failure there is rolled back without stopping the check
                    // that follows.
                    Transaction trans = new Transaction(uiDoc.Document, "ResumeGraphic");
                    try
                    {
                        trans.Start();
                        ResultInstance.ResumeGraphic();
                        trans.Commit();
                    }
                    catch
                    {
                        trans.RollBack();
                    }
                    // The factory takes the form's data, selected contents and IgnorePrevious
                    // choice and writes into the same ResultInstance; afterwards an empty Total
                    // shows a prompt and hides the pane, while any result shows it.
                    CheckerFactory factory = new CheckerFactory(detailView.CurData, ResultInstance, detailView.SelectContents, detailView.IgnorePrevious);
                    factory.Check(false);
                    if (ResultInstance.Total.Count < 1)
                    {
                        TaskDialog.Show("Prompt", "Model is complete!");
                        pane.Hide();
                    }
                    else
                    {
                        pane.Show();
                    }

                }
                // Runs whether or not the form was confirmed, so the tables are rebuilt and the
                // delegate invoked either way; an exception earlier in the method skips it.
                this.RefreshData(ResultInstance);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region 命令具体操作

        /// <summary>
        /// 执行全选按钮点击命令
        /// </summary>
        private void ClickCommandExecute()
        {
            // Toggles between the two definite states; eMultiSelected falls through to default and
            // leaves everything unchanged.
            switch (this.SelectAllState)
            {
                case Models.CheckBoxState.eSelected:
                    this.SelectAllState = Models.CheckBoxState.eUnSelected;
                    UnSelectAllCommandExecute();
                    break;
                case Models.CheckBoxState.eUnSelected:
                    this.SelectAllState = Models.CheckBoxState.eSelected;
                    SelectAllCommandExecute();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 执行全选命令
        /// </summary>
        private void SelectAllCommandExecute()
        {
            // Marks every row selected, then sets the flag to eSelected; with an empty ErrorInfos
            // only the flag changes.
            foreach (var item in ErrorInfos)
            {
                item.IsSelected = true;
            }
            this.SelectAllState = Models.CheckBoxState.eSelected;
        }

        /// <summary>
        /// 执行反选命令
        /// </summary>
        private void UnSelectAllCommandExecute()
        {
            // While the flag is eMultiSelected this handler does nothing, so it does not clear a
            // partial selection; from eSelected or eUnSelected it clears every row.
            if (this.SelectAllState == Models.CheckBoxState.eMultiSelected)
            {
                return;
            }
            foreach (var item in ErrorInfos)
            {
                item.IsSelected = false;
            }
            this.SelectAllState = Models.CheckBoxState.eUnSelected;
        }

        /// <summary>
        /// 执行选项改变命令
        /// </summary>
        private void SelectItemCommandExecute()
        {
            // Recomputes the flag from the rows: when all rows are selected the flag is eSelected,
            // and otherwise it is eMultiSelected, even when none are selected. For example, 5 of 5
            // gives eSelected, 3 of 5 or 0 of 5 gives eMultiSelected, and an empty list (0 of 0)
            // gives eSelected.
            int count = ErrorInfos.Count(i => i.IsSelected);
            if (count == ErrorInfos.Count)
            {
                this.SelectAllState = Models.CheckBoxState.eSelected;
            }
            else
            {
                this.SelectAllState = Models.CheckBoxState.eMultiSelected;
            }
        }

        #endregion
    }
}

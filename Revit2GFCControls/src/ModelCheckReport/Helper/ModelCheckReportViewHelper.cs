/*
 * Runs report actions from the model check report page inside Revit's API context as an external
 * event handler. The caller sets EventIdentify, and CurrentResult for single-result actions,
 * before raising the event. When Revit calls the base handler, the base fills UIApp, UIDoc and
 * Doc, then calls the Execute override here. That override dispatches to the static
 * MCReportMainViewModel on ModelCheckReportView and gives focus back to the page. The base
 * receives the page and a null window.
 */
using Autodesk.Revit.UI;
using ModelCheck;
using Revit2GFCControls.ModelCheckReport.Views;
using System;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Revit2GFCControls.ModelCheckReport.Helper
{
    //内容类
    internal class ModelCheckReportViewHelper : ViewHelperBase
    {
        #region 属性字段

        //当前检查结果
        public CheckResult CurrentResult { get; set; }

        //事件标记
        public EventFlag EventIdentify { get; set; }

        //构造函数
        public ModelCheckReportViewHelper(ModelCheckReportView frm) : base(frm, null)
        {
        }

        #endregion 属性字段

        #region 枚举

        /// <summary>
        /// Selects which view-model action Execute runs.
        /// </summary>
        public enum EventFlag
        {
            eLocate, //定位
            eRefresh, //刷新
            eIgnore, //忽略
            eAutoCorrect, //自动修正
            eBatchRefresh, //批量刷新
            eBatchCorrect, //批量修正
            eReModelCheck, //重新检测
            eExportToExcel, //导出
        }

        #endregion 枚举

        #region 方法重载

        #region 执行函数

        /// <summary>
        /// Each case calls FocusOnGraphicalView, runs one view-model command with the Revit objects
        /// the base captured for this call, then calls Focus on the page.
        /// </summary>
        public override void Execute()
        {
            try
            {
                switch (EventIdentify)
                {
                    case EventFlag.eLocate:
                        FocusOnGraphicalView();
                        // Passes whatever CurrentResult held when the event was raised.
                        ModelCheckReportView.MCReportMainViewModel.LocateErrorModelCommandExecute(CurrentResult, UIDoc);
                        // Focus returns to the report page after the Revit-side action has run.
                        PageInstance.Focus();
                        break;

                    case EventFlag.eRefresh:
                        FocusOnGraphicalView();
                        ModelCheckReportView.MCReportMainViewModel.RefreshErrorModelCommandExecute(CurrentResult, UIDoc);
                        PageInstance.Focus();
                        break;

                    case EventFlag.eIgnore:
                        FocusOnGraphicalView();
                        ModelCheckReportView.MCReportMainViewModel.IgnoreErrorModelCommandExecute(CurrentResult, UIDoc);
                        PageInstance.Focus();
                        break;

                    case EventFlag.eAutoCorrect:
                        FocusOnGraphicalView();
                        ModelCheckReportView.MCReportMainViewModel.AutoCorrectModelCommandExecute(CurrentResult, UIDoc);
                        PageInstance.Focus();
                        break;

                    case EventFlag.eBatchRefresh:
                        FocusOnGraphicalView();
                        ModelCheckReportView.MCReportMainViewModel.BatchRefreshCommandExecute(UIDoc);
                        PageInstance.Focus();
                        break;

                    case EventFlag.eBatchCorrect:
                        FocusOnGraphicalView();
                        ModelCheckReportView.MCReportMainViewModel.BatchCorrectCommandExecute(UIDoc);
                        PageInstance.Focus();
                        break;

                    case EventFlag.eReModelCheck:
                        FocusOnGraphicalView();
                        // Re-checking receives the whole UIApplication rather than the active UI
                        // document.
                        ModelCheckReportView.MCReportMainViewModel.ReModelCheckCommandExecute(UIApp);
                        PageInstance.Focus();
                        break;

                    case EventFlag.eExportToExcel:
                        FocusOnGraphicalView();
                        ModelCheckReportView.MCReportMainViewModel.ExportToExcelCommandExecute(0, Doc);
                        PageInstance.Focus();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion 执行函数

        #endregion 方法重载
    }
}

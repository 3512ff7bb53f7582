using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit2GFCControls.ModelCheckReport.Views;
using ModelCheck;

namespace Revit2GFCControls.ModelCheckReport.Helper
{
    /// <summary>
    /// this helper is used to control the events raised from ExportReportView
    /// </summary>
    internal class ExportReportViewHelper : ViewHelperBase
    {
        /// <summary>
        /// Different event tag
        /// </summary>
        public enum EventFlag
        {
            /// <summary>
            /// this event is used to locate the error model
            /// </summary>
            eLocate,

            /// <summary>
            /// this event is used to export model check report
            /// </summary>
            eExportToExcel,
        }

        /// <summary>
        /// Current check result model
        /// </summary>
        public CheckResult CurrentResult { get; set; }

        /// <summary>
        /// Current Event Identify
        /// </summary>
        public EventFlag EventIdentify { get; set; }

        /// <summary>
        /// constructor of ExportReportViewHelper
        /// <param name="frm">frm is the ExportReportView</param>
        /// </summary>
        public ExportReportViewHelper(ExportReportView frm)
            : base(null, frm)
        {
        }

        /// <summary>
        /// event will be executed with this method
        /// </summary>
        public override void Execute()
        {
            // Every failure in either branch, including a null CurrentResult or a failed export,
            // is swallowed here, so the caller never learns the request did not complete.
            try
            {
                // EventIdentify and CurrentResult must both be set before Execute runs; an
                // unmatched flag does nothing.
                switch (EventIdentify)
                {
                    case EventFlag.eLocate:
                        // The graphical view is focused first so locating the element acts on the
                        // active model view.
                        FocusOnGraphicalView();
                        ExportReportView.ExportReportMainViewModel.LocateErrorModelCommandExecute(CurrentResult, UIDoc);
                        // Focus goes back to the report window so the user can keep working
                        // through flagged results.
                        WindowInstance.Focus();
                        break;
                    case EventFlag.eExportToExcel:
                        FocusOnGraphicalView();
                        // The export takes a fixed first argument of 1 and the document, not the
                        // current result.
                        ExportReportView.ExportReportMainViewModel.ExportToExcelCommandExecute(1, Doc);
                        // This branch returns focus to the page rather than the window.
                        PageInstance.Focus();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

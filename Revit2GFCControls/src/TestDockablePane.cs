/*
 * Revit external command that opens the export report view through ExportReportView.GetInstance,
 * giving it a new empty CheckResultModel and fixed sample texts, then reports success.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Revit2GFCControls.ModelCheckReport.ViewModels;
using Revit2GFCControls.ModelCheckReport.Views;
using ModelCheck;


namespace Revit2GFCControls
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class TestDockablePane : IExternalCommand
    {
        /// <summary>
        /// Set from the active UI document on each Execute call.
        /// </summary>
        Document m_Doc;
        public Result Execute(
      ExternalCommandData commandData,
       ref string message,
       ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Application app = uiapp.Application;
            m_Doc = uiapp.ActiveUIDocument.Document;
            
            // The second argument is one short line repeated ten times, each ending in a newline,
            // while the third is a single line with no newline, so the view gets a multi-line text
            // and a one-line text.
            ExportReportView.GetInstance(new CheckResultModel(),"显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n显示我显示我按原因\n", "显示我显示我按构件", 0);
            
            return Result.Succeeded;
        }

}
}

/*
 * Revit external command that opens the model-check export report by calling
 * ExportReportUtil.ShowReport with 0, then reports success to Revit.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ModelCheck;

namespace Revit2GFCControls
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class ShowReport : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {

            UIApplication uiapp = commandData.Application;
            Application app = uiapp.Application;
            Document document = uiapp.ActiveUIDocument.Document;
            // The report is opened without starting any transaction, so Succeeded is returned
            // whenever ShowReport comes back without throwing.
            ExportReportUtil.ShowReport(0);

            return Result.Succeeded;
        }
    }
}

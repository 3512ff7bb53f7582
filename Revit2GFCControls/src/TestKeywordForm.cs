/*
 * Revit external command that starts the core controller on the active document and then shows the
 * rules form modally, built from the first entry of the current RevitModel's data collection.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Revit2GFCModel;
using ModelCheck;

namespace Revit2GFCControls
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class TestKeywordForm : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Application app = uiapp.Application;
            Document document = uiapp.ActiveUIDocument.Document;

            // Start is called on the active document before RevitDataCollection[0] is read; if
            // that collection is empty, reading element 0 fails.
            Revit2GFCCore.RevitController.Start(document);
            NORMERIXRulesForm formRules = new NORMERIXRulesForm(RevitModel.Current().RevitDataCollection[0]);
            // ShowDialog blocks until the form closes, so Succeeded is returned only after the
            // user dismisses it.
            formRules.ShowDialog();
            return Result.Succeeded;
        }
    }
}

/*
 * Revit external command that initialises the Global object with the add-in folder and then starts
 * the core controller on the active document, returning success once both calls finish.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Revit2GFCCore;
using ModelCheck;

namespace Revit2GFCControls
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class TestModelCheckForm : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {

            UIApplication uiapp = commandData.Application;
            Application app = uiapp.Application;
            Document document = uiapp.ActiveUIDocument.Document;

            string path = Revit2GFCApplication.AddinFolder;
            // Global is initialised before the controller starts, and the two calls always run in
            // that order within one command.
            Global.Current().Init(path);
            RevitController.Start(document);

            return Result.Succeeded;
        }
    }
}

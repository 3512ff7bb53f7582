/*
 * Revit external command that does no work and returns Succeeded at once.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace Revit2GFCControls
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class TestDock : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            
            // With manual transaction mode Revit opens no transaction for the command, and none is
            // started here, so the document stays unchanged.
            return Result.Succeeded;
        }
    }
}

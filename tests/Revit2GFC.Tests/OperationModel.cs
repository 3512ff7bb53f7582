/*
 * Opens a sample model through the same start-up path as the add-in and returns the converted
 * data, with an extension that fetches elements by integer id.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;

namespace Revit2GFC.Tests
{
    /// <summary>Opens a sample model as the program does and converts it (RevitController.Start).</summary>
    internal static class OperationModel
    {
        public static RevitData Open(string sample)
        {
            Global.Current().Init(HostFixture.AddinDir);
            Document doc = new Application().OpenDocumentFile(HostFixture.Sample(sample));
            RevitController.Start(doc);
            // The data is read from the shared RevitModel instance that Start fills, not from a
            // return value of Start.
            return RevitModel.Current().CurRevitData;
        }

        public static Element Get(this RevitData data, int id) => data.Document.GetElement(new ElementId(id));
    }
}

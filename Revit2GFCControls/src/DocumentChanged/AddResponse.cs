/*
 * Runs for added elements: when Run is called, it passes the stored ids to AddEvent on the first
 * RevitData of the current model.
 */
using Autodesk.Revit.DB;
using Revit2GFCModel;
using System.Collections.Generic;

namespace Revit2GFCControls.DocumentChanged
{
    class AddResponse : ChangedEventResponse
    {
        public AddResponse(IEnumerable<ElementId> ids)
            : base(ids)
        {
        }

        public override void Run()
        {
            RevitData data = RevitModel.Current().RevitDataCollection[0];
            data.AddEvent(_elementIds);
        }
    }
}

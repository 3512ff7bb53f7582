/*
 * Runs for renamed elements: when Run is called, it passes the stored ids to NameChangedEvent on
 * the first RevitData of the current model.
 */
using Autodesk.Revit.DB;
using Revit2GFCModel;
using System.Collections.Generic;

namespace Revit2GFCControls.DocumentChanged
{
    class NameChangedResponse : ChangedEventResponse
    {
        public NameChangedResponse(IEnumerable<ElementId> ids)
            : base(ids)
        {
        }

        public override void Run()
        {
            RevitData data = RevitModel.Current().RevitDataCollection[0];
            data.NameChangedEvent(_elementIds);
        }
    }
}

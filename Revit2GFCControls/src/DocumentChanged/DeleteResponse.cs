/*
 * Runs for deleted elements: when Run is called, it passes the stored ids to DeleteEvent on the
 * first RevitData of the current model.
 */
using Autodesk.Revit.DB;
using Revit2GFCModel;
using System.Collections.Generic;

namespace Revit2GFCControls.DocumentChanged
{
    class DeleteResponse : ChangedEventResponse
    {
        public DeleteResponse(IEnumerable<ElementId> ids)

            : base(ids)
        {
        }

        public override void Run()
        {
            RevitData data = RevitModel.Current().RevitDataCollection[0];
            data.DeleteEvent(_elementIds);
        }
    }
}

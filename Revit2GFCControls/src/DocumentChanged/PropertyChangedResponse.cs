/*
 * Runs for changed properties: when Run is called, it passes the stored ids to the first RevitData
 * of the current model. It then passes them to that data's VData, together with the current
 * document.
 */
using Autodesk.Revit.DB;
using Revit2GFCModel;
using System.Collections.Generic;

namespace Revit2GFCControls.DocumentChanged
{
    class PropertyChangedResponse : ChangedEventResponse
    {
        public PropertyChangedResponse(IEnumerable<ElementId> ids)
            : base(ids)
        {
        }

        public override void Run()
        {
            RevitData data = RevitModel.Current().RevitDataCollection[0];
            data.PropertyChangedEvent(_elementIds);
            data.VData.PropertyChangedEvent(_elementIds, RevitModel.Current().CurDocument);
        }
    }
}

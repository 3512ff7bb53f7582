/*
 * Response for undo changes. Its Run is empty, so queuing it leaves model data untouched.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Revit2GFCControls.DocumentChanged
{
    class UndoResponse : ChangedEventResponse
    {
        public UndoResponse(IEnumerable<ElementId> ids)
            : base(ids)
        {
        }

        public override void Run()
        {
            
        }
    }
}

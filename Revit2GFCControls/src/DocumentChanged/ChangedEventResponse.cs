/*
 * Base response that copies the given ids into a list subclasses use. Run does nothing here, so
 * each change type overrides it.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Revit2GFCControls.DocumentChanged
{
    public class ChangedEventResponse
    {
        protected List<ElementId> _elementIds = new List<ElementId>();
        public ChangedEventResponse(IEnumerable<ElementId> ids)
        {
            _elementIds.AddRange(ids);
        }

        public List<ElementId> ElementIds
        {
            get { return _elementIds; }
        }
        public virtual void Run()
        {

        }
    }
}

/*
 * Builds one response per change type and queues each one it creates. Run then executes the queue
 * in creation order. The queue sits between an UpLoad(false) and an Update of the element
 * visibility page.
 */
using Autodesk.Revit.DB;
using Revit2GFCControls.ElementVisibility;
using System.Collections.Generic;

namespace Revit2GFCControls.DocumentChanged
{
    public class ChangedResponseFactory
    {
        private List<ChangedEventResponse> responses = new List<ChangedEventResponse>();

        public ChangedEventResponse CreateResponse(DocumentChangedType type, IEnumerable<ElementId> ids)
        {
            ChangedEventResponse response = null;
            switch (type)
            {
                case DocumentChangedType.Add:
                    response = new AddResponse(ids);
                    break;
                case DocumentChangedType.Delete:
                    response = new DeleteResponse(ids);
                    break;
                case DocumentChangedType.NameChanged:
                    response = new NameChangedResponse(ids);
                    break;
                case DocumentChangedType.PropertyChanged:
                    response = new PropertyChangedResponse(ids);
                    break;
                case DocumentChangedType.Undo:
                    response = new UndoResponse(ids);
                    break;
            }
            // Other, or any value without a case, leaves response null; nothing is queued and the
            // caller gets null back.
            if (response != null)
                responses.Add(response);
            return response;
        }

        public void Run()
        {
            // UpLoad runs before the responses even when the queue is empty.
            ElementVisibilityPage.Current().UpLoad(false);
            foreach (var response in responses)
            {
                response.Run();
            }
            // Update runs only if at least one response was queued, so an empty queue refreshes
            // nothing.
            if (responses.Count > 0)
            {
                ElementVisibilityPage.Current().Update();
            }
        }

    }
}

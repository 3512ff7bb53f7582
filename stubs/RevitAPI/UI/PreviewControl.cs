// Stand-in for Autodesk.Revit.UI.PreviewControl (Revit API): a WPF control that shows a view of a
// document. The stand-in has no renderer, so the control is empty; as in Revit it is a WPF
// UserControl (it cannot load under Mono).
using System;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class PreviewControl : UserControl, IDisposable
    {
        public PreviewControl(Document document, ElementId viewId)
        {
            if (!(document.GetElement(viewId) is View)) throw new ArgumentException("The id is not a view of the document.");
            Document = document;
            ViewId = viewId;
        }

        public Document Document { get; }

        public ElementId ViewId { get; }

        public void Dispose() { }
    }
}

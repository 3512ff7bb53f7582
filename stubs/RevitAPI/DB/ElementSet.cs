// Stand-in for Autodesk.Revit.DB.ElementSet and Reference (Revit API).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementSet : IEnumerable
    {
        private readonly List<Element> items = new List<Element>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        public bool Insert(Element element)
        {
            if (items.Contains(element)) return false;
            items.Add(element);
            return true;
        }

        public bool Contains(Element element) => items.Contains(element);

        public void Clear() => items.Clear();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A reference to an element or to a piece of its geometry.</summary>
    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }

        internal Reference(ElementId id, GeometryObject geometry)
        {
            ElementId = id;
            Geometry = geometry;
        }

        public ElementId ElementId { get; }

        public ElementId LinkedElementId => ElementId.InvalidElementId;

        internal GeometryObject Geometry { get; }
    }

    /// <summary>The base of all geometry objects.</summary>
    public abstract class GeometryObject
    {
        public bool IsElementGeometry => true;

        public ElementId GraphicsStyleId => ElementId.InvalidElementId;
    }
}

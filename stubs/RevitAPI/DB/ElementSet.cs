// Stand-in for Autodesk.Revit.DB.ElementSet, Reference and GeometryObject (Revit API).
namespace Autodesk.Revit.DB
{
    /// <summary>The elements a command is given; no command of the add-in reads them.</summary>
    public class ElementSet
    {
    }

    /// <summary>A reference to an element or to a piece of its geometry.</summary>
    public class Reference
    {
        internal Reference(ElementId id, GeometryObject geometry)
        {
            ElementId = id;
            Geometry = geometry;
        }

        public ElementId ElementId { get; }

        internal GeometryObject Geometry { get; }
    }

    /// <summary>The base of all geometry objects.</summary>
    public abstract class GeometryObject
    {
    }
}

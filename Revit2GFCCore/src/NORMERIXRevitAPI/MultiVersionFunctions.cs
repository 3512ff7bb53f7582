using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace NORMERIXRevitAPI
{
    /// <summary>
    /// Calls into the Revit API whose form changed between Revit versions, written once here for
    /// the version the add-in is built against (Revit 2020).
    /// </summary>
    public static class MultiVersionFunctions
    {
        /// <summary>
        /// The element's parameter with the given name (the first one when several share it);
        /// null when it has none.
        /// </summary>
        public static Parameter GetElementParameter(Element element, string name)
        {
            return element.LookupParameter(name);
        }

        /// <summary>
        /// The face's edge loops as curve loops.
        /// </summary>
        public static IEnumerable<CurveLoop> GetLoopsList(Face face)
        {
            return face.GetEdgesAsCurveLoops();
        }

        /// <summary>
        /// The planar face's normal, pointing out of the solid.
        /// </summary>
        public static XYZ GetPlanceFaceNormal(this PlanarFace face)
        {
            return face.FaceNormal;
        }

        /// <summary>
        /// Makes the elements the document's current selection.
        /// </summary>
        public static void SelectElements(UIDocument uiDocument, List<Element> elements)
        {
            uiDocument.Selection.SetElementIds(elements.Select(element => element.Id).ToList());
        }

        /// <summary>
        /// Shows or hides the category in the view.
        /// </summary>
        public static void SetViewCateVisibility(View view, Category category, bool visible)
        {
            view.SetCategoryHidden(category.Id, !visible);
        }

        /// <summary>
        /// A copy of the curve running the other way.
        /// </summary>
        public static Curve ReverseCurve(Curve curve)
        {
            return curve.CreateReversed();
        }

        /// <summary>
        /// The grid's type.
        /// </summary>
        public static GridType GetGridType(Grid grid)
        {
            return grid.Document.GetElement(grid.GetTypeId()) as GridType;
        }
    }
}

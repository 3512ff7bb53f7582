using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel.Floor;

namespace Revit2GFCModel
{
    /// <summary>
    /// What the visibility pane shows besides the converted elements: the annotation and
    /// analytical elements by category, the CAD imports by category and the Revit links by type,
    /// and the check states of the pane's nodes (1 shown, 0 hidden, 2 partly).
    /// </summary>
    public class VisibilityData
    {
        internal VisibilityData(Document document)
        {
            foreach (Element element in new FilteredElementCollector(document).WhereElementIsNotElementType())
            {
                Add(element);
            }
        }

        public Dictionary<FamilyTag, int> SymbolVisibleTable { get; set; } = new Dictionary<FamilyTag, int>(FamilyTagComparer.Comparer);

        public Dictionary<GFloor, int> FloorVisibleTable { get; set; } = new Dictionary<GFloor, int>(GFloor.FloorComparer);

        public Dictionary<FamilyTag, HashSet<Element>> AnnotationCatTable { get; } = new Dictionary<FamilyTag, HashSet<Element>>(FamilyTagComparer.Comparer);

        public Dictionary<FamilyTag, HashSet<Element>> AnalyticalModelCatTable { get; } = new Dictionary<FamilyTag, HashSet<Element>>(FamilyTagComparer.Comparer);

        public Dictionary<FamilyTag, HashSet<Element>> CADLinkTable { get; } = new Dictionary<FamilyTag, HashSet<Element>>(FamilyTagComparer.Comparer);

        public Dictionary<FamilyTag, HashSet<Element>> RevitLinkTable { get; } = new Dictionary<FamilyTag, HashSet<Element>>(FamilyTagComparer.Comparer);

        /// <summary>
        /// The valid elements filed under a tag with the same name and id as the given one.
        /// </summary>
        public IEnumerable<Element> FilterElements(FamilyTag symbol)
        {
            return Tables().SelectMany(table => table)
                .Where(item => item.Key.AlmostEqual(symbol))
                .SelectMany(item => item.Value)
                .Where(element => element.IsValidObject)
                .ToList();
        }

        /// <summary>
        /// Refiles the changed elements (a changed category or type moves them).
        /// </summary>
        public void PropertyChangedEvent(List<ElementId> ids, Document document)
        {
            HashSet<int> changed = new HashSet<int>(ids.Select(id => id.IntegerValue));
            Remove(element => !element.IsValidObject || changed.Contains(element.Id.IntegerValue));
            foreach (ElementId id in ids)
            {
                Element element = document.GetElement(id);
                if (element != null)
                {
                    Add(element);
                }
            }
        }

        /// <summary>
        /// Files an element that is a Revit link, a CAD import, or of an annotation or
        /// analytical category; other elements are left out.
        /// </summary>
        internal void Add(Element element)
        {
            Dictionary<FamilyTag, HashSet<Element>> table = null;
            FamilyTag tag = null;
            if (element is RevitLinkInstance)
            {
                table = RevitLinkTable;
                tag = RevitController.ElementType(element);
            }
            else if (element is ImportInstance)
            {
                table = CADLinkTable;
                tag = RevitController.Category(element);
            }
            else if (!(element is View) && element.Category != null)
            {
                if (element.Category.CategoryType == CategoryType.Annotation)
                {
                    table = AnnotationCatTable;
                }
                else if (element.Category.CategoryType == CategoryType.AnalyticalModel)
                {
                    table = AnalyticalModelCatTable;
                }
                tag = RevitController.Category(element);
            }
            if (table == null || tag == null)
            {
                return;
            }
            HashSet<Element> elements;
            if (!table.TryGetValue(tag, out elements))
            {
                table[tag] = elements = new HashSet<Element>(ElementComparer.Comparer);
            }
            elements.Add(element);
        }

        /// <summary>
        /// Removes the matching elements; a tag left without elements is removed.
        /// </summary>
        internal void Remove(Func<Element, bool> match)
        {
            foreach (Dictionary<FamilyTag, HashSet<Element>> table in Tables())
            {
                foreach (HashSet<Element> elements in table.Values)
                {
                    ElementComparer.RemoveWhere(elements, match);
                }
                foreach (FamilyTag tag in table.Where(item => item.Value.Count == 0).Select(item => item.Key).ToList())
                {
                    table.Remove(tag);
                }
            }
        }

        private IEnumerable<Dictionary<FamilyTag, HashSet<Element>>> Tables()
        {
            return new[] { AnnotationCatTable, AnalyticalModelCatTable, CADLinkTable, RevitLinkTable };
        }
    }
}

// Stand-in for Autodesk.Revit.DB.FilteredElementCollector and the element filters (Revit API): a
// collector walks the document's elements (or a given set, or those shown in a view) in id order and
// keeps those that pass all its filters. Box filters test the elements' bounding boxes; intersection
// filters test their solids (see SolidMath: judged on faces and boxes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Each filter answers through Passes, and PassesFilter reverses that answer when Inverted is
    /// set.
    /// </summary>
    public abstract class ElementFilter : IDisposable
    {
        protected ElementFilter(bool inverted) { Inverted = inverted; }

        public bool Inverted { get; }

        internal abstract bool Passes(Element element);

        public bool PassesFilter(Element element) => Passes(element) != Inverted;

        /// <summary>
        /// Dispose does nothing in this stub, unlike Revit, where it releases the native object
        /// behind the filter.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class ElementQuickFilter : ElementFilter
    {
        protected ElementQuickFilter(bool inverted) : base(inverted) { }
    }

    public abstract class ElementSlowFilter : ElementFilter
    {
        protected ElementSlowFilter(bool inverted) : base(inverted) { }
    }

    public abstract class ElementLogicalFilter : ElementFilter
    {
        protected readonly List<ElementFilter> filters;

        protected ElementLogicalFilter(IEnumerable<ElementFilter> filters) : base(false)
        {
            this.filters = filters.ToList();
            if (this.filters.Count == 0) throw new ArgumentException("A logical filter needs filters.");
        }
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }

        internal override bool Passes(Element element) => filters.All(f => f.PassesFilter(element));
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }

        internal override bool Passes(Element element) => filters.Any(f => f.PassesFilter(element));
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }

        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { CategoryId = categoryId; }

        public ElementId CategoryId { get; }

        internal override bool Passes(Element element) => element.Category != null && element.Category.Id == CategoryId;
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        public ElementClassFilter(Type type) : this(type, false) { }

        public ElementClassFilter(Type type, bool inverted) : base(inverted)
        {
            if (type == null || !typeof(Element).IsAssignableFrom(type)) throw new ArgumentException("The type is not an element class.");
            Type = type;
        }

        public Type Type { get; }

        internal override bool Passes(Element element) => Type.IsInstanceOfType(element);
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }

        internal override bool Passes(Element element) => element is ElementType;
    }

    /// <summary>Elements whose bounding box meets the outline; a positive tolerance lets them be
    /// that far apart, a negative one asks them to overlap by that much.</summary>
    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private readonly Outline outline;
        private readonly double tolerance;

        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0, false) { }

        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }

        public BoundingBoxIntersectsFilter(Outline outline, double tolerance, bool inverted) : base(inverted)
        {
            this.outline = new Outline(outline);
            this.tolerance = tolerance;
        }

        internal override bool Passes(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box != null && outline.Intersects(new Outline(box.Min, box.Max), tolerance);
        }
    }

    /// <summary>Elements whose bounding box lies in the outline; a positive tolerance lets them
    /// reach out by that much.</summary>
    public class BoundingBoxIsInsideFilter : ElementQuickFilter
    {
        private readonly Outline outline;
        private readonly double tolerance;

        public BoundingBoxIsInsideFilter(Outline outline) : this(outline, 0, false) { }

        public BoundingBoxIsInsideFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }

        public BoundingBoxIsInsideFilter(Outline outline, double tolerance, bool inverted) : base(inverted)
        {
            this.outline = new Outline(outline);
            this.tolerance = tolerance;
        }

        internal override bool Passes(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box != null && outline.ContainsOtherOutline(new Outline(box.Min, box.Max), tolerance);
        }
    }

    /// <summary>Elements whose solids share volume with the given element's solids.</summary>
    public class ElementIntersectsElementFilter : ElementSlowFilter
    {
        private readonly List<Solid> solids;

        public ElementIntersectsElementFilter(Element element) : this(element, false) { }

        public ElementIntersectsElementFilter(Element element, bool inverted) : base(inverted)
        {
            solids = element.Solids();
            if (solids.Count == 0) throw new ArgumentException("The element has no solid geometry for the filter.");
        }

        internal override bool Passes(Element element) =>
            element.Solids().Any(s => solids.Any(t => SolidMath.Intersects(s, t)));
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document document;
        private HashSet<int> ids;
        private View view;
        private readonly List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        /// <summary>A collector over the given elements; like Revit, it refuses an empty collection.</summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            if (elementIds.Count == 0) throw new ArgumentException("The input element id collection is empty.");
            ids = new HashSet<int>(elementIds.Select(i => i.IntegerValue));
        }

        /// <summary>A collector over the elements shown in the view (not types, not hidden).</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            view = document.GetElement(viewId) as View ?? throw new ArgumentException("The id is not a view of the document.");
        }

        private IEnumerable<Element> Candidates()
        {
            foreach (var e in document.elements.Values.ToList())
            {
                if (ids != null && !ids.Contains(e.Id.IntegerValue)) continue;
                if (view != null && (e is ElementType || e is View || e.Category == null || !view.Shows(e))) continue;
                yield return e;
            }
        }

        /// <summary>
        /// With no filter added, this stub yields every candidate, unlike Revit, which throws
        /// InvalidOperationException when a collector that has no filter applied is iterated.
        /// </summary>
        private IEnumerable<Element> Evaluate() => Candidates().Where(e => filters.All(f => f.PassesFilter(e)));

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            filters.Add(filter);
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector WhereElementIsNotElementType() => WherePasses(new ElementIsElementTypeFilter(true));

        /// <summary>From now on the collector holds the elements of either collector.</summary>
        public FilteredElementCollector UnionWith(FilteredElementCollector other)
        {
            var union = new HashSet<int>(Evaluate().Select(e => e.Id.IntegerValue));
            union.UnionWith(other.Evaluate().Select(e => e.Id.IntegerValue));
            ids = union;
            view = null;
            filters.Clear();
            return this;
        }

        public IList<Element> ToElements() => Evaluate().ToList();

        public ICollection<ElementId> ToElementIds() => Evaluate().Select(e => e.Id).ToList();

        public IEnumerator<Element> GetEnumerator() => Evaluate().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Dispose does nothing in this stub, unlike Revit, where it releases the native collector.
        /// </summary>
        public void Dispose() { }
    }
}

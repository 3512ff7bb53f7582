// Stand-in for Autodesk.Revit.DB.View, View3D, ViewPlan, ViewFamilyType and ViewOrientation3D (Revit
// API): a view of the model that remembers which elements and categories are hidden in it
// (attributes "hidden" and "hiddenCategories", saved with the model) and its display settings.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's ViewDetailLevel also has Undefined, which this stub lacks.
    /// </summary>
    public enum ViewDetailLevel { Coarse, Medium, Fine }

    /// <summary>
    /// Revit's DisplayStyle has more values, such as Wireframe, HLR and Realistic. This stub offers
    /// only these two.
    /// </summary>
    public enum DisplayStyle { Shading, FlatColors }

    public class View : Element
    {
        private HashSet<int> hidden = new HashSet<int>();
        private HashSet<int> hiddenCategories = new HashSet<int>();
        private ViewDetailLevel detailLevel = ViewDetailLevel.Coarse;
        private DisplayStyle displayStyle = DisplayStyle.Shading;

        internal bool IsActive { get; set; }

        public ViewDetailLevel DetailLevel
        {
            get => detailLevel;
            set { var old = detailLevel; Document?.Change(this, () => detailLevel = old, "DetailLevel"); detailLevel = value; }
        }

        public DisplayStyle DisplayStyle
        {
            get => displayStyle;
            set { var old = displayStyle; Document?.Change(this, () => displayStyle = old, "DisplayStyle"); displayStyle = value; }
        }

        public Level GenLevel => Document?.GetElement(LevelId) as Level;

        public void HideElements(ICollection<ElementId> elementIds)
        {
            var old = new HashSet<int>(hidden);
            Document?.Change(this, () => hidden = old, "Hidden");
            foreach (var id in elementIds)
                hidden.Add(id.IntegerValue);
        }

        public void UnhideElements(ICollection<ElementId> elementIds)
        {
            var old = new HashSet<int>(hidden);
            Document?.Change(this, () => hidden = old, "Hidden");
            foreach (var id in elementIds)
                hidden.Remove(id.IntegerValue);
        }

        public bool IsElementHidden(ElementId id) => hidden.Contains(id.IntegerValue);

        /// <summary>
        /// This stub accepts any category id. Revit throws when the category cannot be hidden in
        /// the view.
        /// </summary>
        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (hiddenCategories.Contains(categoryId.IntegerValue) == hide) return;
            var old = new HashSet<int>(hiddenCategories);
            Document?.Change(this, () => hiddenCategories = old, "HiddenCategories");
            if (hide) hiddenCategories.Add(categoryId.IntegerValue); else hiddenCategories.Remove(categoryId.IntegerValue);
        }

        /// <summary>Whether an element shows in the view: not hidden, nor its category.</summary>
        internal bool Shows(Element e) => !hidden.Contains(e.Id.IntegerValue) && !(e.Category != null && hiddenCategories.Contains(e.Category.Id.IntegerValue));

        internal override void ReadData(XElement node)
        {
            IsActive = (bool?)node.Attribute("active") ?? false;
            hidden = new HashSet<int>(ModelFile.IdList(node, "hidden").Select(id => id.IntegerValue));
            hiddenCategories = new HashSet<int>(ModelFile.IdList(node, "hiddenCategories").Select(id => id.IntegerValue));
            var dl = (string)node.Attribute("detailLevel");
            if (dl != null) detailLevel = (ViewDetailLevel)System.Enum.Parse(typeof(ViewDetailLevel), dl);
        }

        internal override void WriteData(XElement node)
        {
            if (IsActive) node.Add(new XAttribute("active", "true"));
            if (hidden.Count > 0) node.Add(new XAttribute("hidden", string.Join(",", hidden.OrderBy(i => i))));
            if (hiddenCategories.Count > 0) node.Add(new XAttribute("hiddenCategories", string.Join(",", hiddenCategories.OrderBy(i => i))));
            node.Add(new XAttribute("detailLevel", detailLevel.ToString()));
        }
    }

    /// <summary>
    /// Revit's ViewFamily has many more values, such as FloorPlan and Section. This stub has only
    /// these two, so a type read with any other name makes Enum.Parse throw.
    /// </summary>
    public enum ViewFamily
    {
        Invalid,
        ThreeDimensional
    }

    /// <summary>A type of views ("viewFamily").</summary>
    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; private set; } = ViewFamily.Invalid;

        internal override void ReadData(XElement node) =>
            ViewFamily = (ViewFamily)System.Enum.Parse(typeof(ViewFamily), (string)node.Attribute("viewFamily") ?? "Invalid");

        internal override void WriteData(XElement node) => node.Add(new XAttribute("viewFamily", ViewFamily.ToString()));
    }

    public class ViewPlan : View
    {
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }

        public XYZ UpDirection { get; }

        public XYZ ForwardDirection { get; }
    }

    public class View3D : View
    {
        private ViewOrientation3D orientation = new ViewOrientation3D(new XYZ(-1, -1, 1), new XYZ(-1, -1, 2).Normalize(), new XYZ(1, 1, -1).Normalize());

        /// <summary>A new 3-D view of the view type, made in the open transaction.</summary>
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
                throw new System.ArgumentException("The view family type is not a 3-D view type.");
            var view = new View3D { Category = document.Settings.Categories[BuiltInCategory.OST_Views] };
            view.SetNameSilently("{3D}");
            view.typeId = viewFamilyTypeId;
            return document.AddElement(view);
        }

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            var old = orientation;
            Document?.Change(this, () => orientation = old, "Orientation");
            orientation = newViewOrientation3D;
        }
    }
}

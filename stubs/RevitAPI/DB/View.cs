// Stand-in for Autodesk.Revit.DB.View (Revit API): a view of the model that remembers which elements
// are hidden in it (attribute "hidden", saved with the model) and its display settings.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public enum DisplayStyle { Undefined, Wireframe, HLR, Shading, ShadingWithEdges, Rendering, Realistic, FlatColors, RealisticWithEdges }

    public class View : Element
    {
        private HashSet<int> hidden = new HashSet<int>();
        private ViewDetailLevel detailLevel = ViewDetailLevel.Coarse;
        private DisplayStyle displayStyle = DisplayStyle.Shading;

        internal bool IsActive { get; set; }

        public bool IsTemplate => false;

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

        internal override void ReadData(XElement node)
        {
            IsActive = (bool?)node.Attribute("active") ?? false;
            var h = (string)node.Attribute("hidden");
            if (!string.IsNullOrEmpty(h)) hidden = new HashSet<int>(h.Split(',').Select(int.Parse));
            var dl = (string)node.Attribute("detailLevel");
            if (dl != null) detailLevel = (ViewDetailLevel)System.Enum.Parse(typeof(ViewDetailLevel), dl);
        }

        internal override void WriteData(XElement node)
        {
            if (IsActive) node.Add(new XAttribute("active", "true"));
            if (hidden.Count > 0) node.Add(new XAttribute("hidden", string.Join(",", hidden.OrderBy(i => i))));
            node.Add(new XAttribute("detailLevel", detailLevel.ToString()));
        }
    }
}

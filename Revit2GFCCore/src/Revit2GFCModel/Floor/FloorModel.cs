using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Revit2GFCCore;
using RevitGeometryUtil;

namespace Revit2GFCModel.Floor
{
    /// <summary>
    /// The floor pages' data: the Revit levels (RFloors), the storeys built from the selected
    /// levels (GFloors, highest first, the foundation storey last) and each storey's element
    /// settings. The grid columns, the default settings, the concrete grades, the default storey
    /// height and the foundation storey's name come from FloorSetting.xml in the add-in folder.
    /// </summary>
    public class FloorModel
    {
        private static FloorModel current = null;

        private string settingPath = null;
        private double floorHeight = 3.0;
        private string foundationName = "";
        private readonly List<ElementSetNode> defaultNodes = new List<ElementSetNode>();

        public static FloorModel Current()
        {
            if (current == null)
            {
                current = new FloorModel();
            }
            current.LoadSetting(Path.Combine(Global.Current().WorkPath, "FloorSetting.xml"));
            return current;
        }

        public List<RFloor> RFloors { get; } = new List<RFloor>();

        public List<GFloor> GFloors { get; } = new List<GFloor>();

        /// <summary>
        /// The elevation type chosen on the floor page (结构标高, 建筑标高 or 全部标高).
        /// </summary>
        public string CurFloorType { get; set; } = "";

        public List<ColumnInfo> ColumInfos { get; } = new List<ColumnInfo>();

        public List<int> ConcreteCode { get; } = new List<int>();

        /// <summary>
        /// The element settings of each storey, by the storey's RevitId.
        /// </summary>
        public Dictionary<int, List<ElementSetNode>> FloorSettingInfoTable { get; } = new Dictionary<int, List<ElementSetNode>>();

        /// <summary>
        /// Rebuilds RFloors from the levels of the host model and of the linked models whose
        /// RevitData.UniqueID is listed; a level of a link at the same name and elevation as one
        /// already listed is left out. A level keeps the selection it had; a new one is selected.
        /// </summary>
        public void BuildRFloor(List<int> linkIds)
        {
            Dictionary<int, bool> selected = new Dictionary<int, bool>();
            foreach (RFloor floor in RFloors)
            {
                selected[floor.Id] = floor.Selected;
            }

            RFloors.Clear();
            foreach (RevitData data in RevitModel.Current().RevitDataCollection)
            {
                if (data.UniqueID != -1 && (linkIds == null || !linkIds.Contains(data.UniqueID)))
                {
                    continue;
                }
                foreach (RFloor level in RFloor.Collect(data.Document, data.Transform))
                {
                    if (RFloors.Any(f => f.Name == level.Name && Math.Abs(f.Elevation - level.Elevation) < 1e-6))
                    {
                        continue;
                    }
                    bool isSelected;
                    if (selected.TryGetValue(level.Id, out isSelected))
                    {
                        level.Selected = isSelected;
                    }
                    RFloors.Add(level);
                }
            }
        }

        /// <summary>
        /// Copies the selection of the given levels to the levels of RFloors with the same id.
        /// </summary>
        public void UpdateCurSelectState(List<RFloor> levels)
        {
            foreach (RFloor floor in RFloors)
            {
                RFloor level = levels.FirstOrDefault(l => l.Id == floor.Id);
                if (level != null)
                {
                    floor.Selected = level.Selected;
                }
            }
        }

        /// <summary>
        /// Builds one storey per selected level, highest first: a storey reaches up to the next
        /// selected level (the top one has the default height). The foundation storey (RevitId 0)
        /// lies below the lowest one with the default height. Each storey gets the default
        /// element settings if it has none yet.
        /// </summary>
        public void BuildGFloor()
        {
            GFloors.Clear();
            List<RFloor> levels = RFloors.Where(f => f.Selected).OrderByDescending(f => f.Elevation).ToList();
            for (int i = 0; i < levels.Count; i++)
            {
                double elevation = UnitConverter.CovertFromAPI(levels[i].Elevation, "Millimeters") / 1000;
                double height = i == 0 ? floorHeight : UnitConverter.CovertFromAPI(levels[i - 1].Elevation - levels[i].Elevation, "Millimeters") / 1000;
                GFloors.Add(new GFloor(levels[i].Id, levels[i].Name, elevation, height));
            }
            if (levels.Count > 0)
            {
                double lowest = UnitConverter.CovertFromAPI(levels.Last().Elevation, "Millimeters") / 1000;
                GFloors.Add(new GFloor(0, foundationName, lowest - floorHeight, floorHeight));
            }

            foreach (GFloor floor in GFloors)
            {
                if (!FloorSettingInfoTable.ContainsKey(floor.RevitId))
                {
                    FloorSettingInfoTable[floor.RevitId] = defaultNodes.Select(n => n.Clone()).ToList();
                }
            }
        }

        public List<ElementSetNode> GetFloorSettingInfo(int levelId)
        {
            List<ElementSetNode> nodes;
            return FloorSettingInfoTable.TryGetValue(levelId, out nodes) ? nodes : null;
        }

        public ElementSetNode GetFloorSettingInfo(int levelId, string typeId)
        {
            List<ElementSetNode> nodes = GetFloorSettingInfo(levelId);
            return nodes == null ? null : FindNode(nodes, typeId);
        }

        /// <summary>
        /// Replaces the storey's setting row that has the node's TypeId.
        /// </summary>
        public void UpdateGFloorSettingInfo(int levelId, ElementSetNode node)
        {
            List<ElementSetNode> nodes = GetFloorSettingInfo(levelId);
            if (nodes == null)
            {
                return;
            }
            int index = nodes.FindIndex(n => n.GetProperty("TypeId").Equals(node.GetProperty("TypeId")));
            if (index >= 0)
            {
                nodes[index] = node;
            }
        }

        /// <summary>
        /// The default concrete cover (mm) of a setting row for a concrete grade: the row's
        /// thickness, 5 mm more for C25 and below (GB 50010, 8.2.1); -1 for an unknown row.
        /// </summary>
        public int TestThickne(string typeId, int concrete)
        {
            ElementSetNode node = FindNode(defaultNodes, typeId);
            int thickness;
            if (node == null || !int.TryParse(node.GetProperty("ProLayerThickne").ToString(), out thickness))
            {
                return -1;
            }
            return concrete <= 25 ? thickness + 5 : thickness;
        }

        public void CopyGFloorSetInfoToAllGFloor(List<int> levelIds, List<ElementSetNode> nodes)
        {
            foreach (int levelId in levelIds)
            {
                FloorSettingInfoTable[levelId] = nodes.Select(n => n.Clone()).ToList();
            }
        }

        public void SetGFloorSetAsDefalt(int levelId)
        {
            FloorSettingInfoTable[levelId] = defaultNodes.Select(n => n.Clone()).ToList();
        }

        /// <summary>
        /// A new document starts with all building-story levels selected (all levels when none is
        /// one) and the storeys built from them.
        /// </summary>
        internal void Reset(List<int> linkIds)
        {
            RFloors.Clear();
            FloorSettingInfoTable.Clear();
            BuildRFloor(linkIds);
            bool hasBuildLevel = RFloors.Any(f => f.IsBuildLevel);
            foreach (RFloor floor in RFloors)
            {
                floor.Selected = floor.IsBuildLevel || !hasBuildLevel;
            }
            BuildGFloor();
        }

        private static ElementSetNode FindNode(List<ElementSetNode> nodes, string typeId)
        {
            return nodes.FirstOrDefault(n => string.Equals(n.GetProperty("TypeId").ToString(), typeId));
        }

        private void LoadSetting(string path)
        {
            if (path == settingPath)
            {
                return;
            }
            settingPath = path;
            ColumInfos.Clear();
            ConcreteCode.Clear();
            defaultNodes.Clear();
            if (!File.Exists(path))
            {
                return;
            }

            XElement root = XDocument.Load(path).Root;
            floorHeight = double.Parse((string)root.Attribute("FloorHeight") ?? "3", CultureInfo.InvariantCulture);
            foundationName = (string)root.Attribute("FoundationName") ?? "";
            foreach (string code in ((string)root.Attribute("ConcreteCode") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ConcreteCode.Add(int.Parse(code.Trim(), CultureInfo.InvariantCulture));
            }
            foreach (XElement column in root.Elements("Column"))
            {
                ColumInfos.Add(new ColumnInfo
                {
                    Name = (string)column.Attribute("Name") ?? "",
                    HeaderText = (string)column.Attribute("HeaderText") ?? "",
                    ColumnType = (string)column.Attribute("ColumnType") ?? "",
                    Alignment = (int?)column.Attribute("Alignment") ?? 0,
                    AutoSizeMode = (int?)column.Attribute("AutoSizeMode") ?? 0,
                    SortMode = (int?)column.Attribute("SortMode") ?? 0,
                    Visible = (bool?)column.Attribute("Visible") ?? true,
                    MinimumWidth = (int?)column.Attribute("MinimumWidth") ?? 5,
                    Width = (int?)column.Attribute("Width") ?? 100,
                    ReadOnly = (bool?)column.Attribute("ReadOnly") ?? false
                });
            }
            foreach (XElement row in root.Elements("Node"))
            {
                ElementSetNode node = new ElementSetNode();
                foreach (XAttribute attribute in row.Attributes())
                {
                    node.UpdateProperty(attribute.Name.LocalName, attribute.Value);
                }
                defaultNodes.Add(node);
            }
        }
    }
}

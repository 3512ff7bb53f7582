using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Revit2GFCCore;

namespace Revit2GFCModel
{
    /// <summary>
    /// The add-in's state for the open document: its RevitData (the host first, then one per
    /// loaded link), the keyword rules, the settings of the export pages and the relation tables
    /// of the conversion. The product, version and check list come from the add-in's settings
    /// (Global).
    /// </summary>
    public class RevitModel
    {
        private static RevitModel current = null;

        private List<FamilyTag> selFamilyTags = new List<FamilyTag>();

        public static RevitModel Current()
        {
            if (current == null)
            {
                current = new RevitModel();
            }
            return current;
        }

        /// <summary>
        /// The RevitData with the given UniqueID (-1 for the host, a link instance id for a
        /// link), or null.
        /// </summary>
        public static RevitData FindRevtiDataById(int id)
        {
            return Current().RevitDataCollection.FirstOrDefault(data => data.UniqueID == id);
        }

        public Document CurDocument { get; internal set; }

        /// <summary>
        /// The host document's data.
        /// </summary>
        public RevitData CurRevitData { get; internal set; }

        public List<RevitData> RevitDataCollection { get; } = new List<RevitData>();

        public string ProductName
        {
            get { return Global.Current().ProductName; }
        }

        public string Version
        {
            get { return Global.Current().Version; }
        }

        /// <summary>
        /// The check kinds the model check offers.
        /// </summary>
        public IEnumerable<int> CheckContents
        {
            get { return Global.Current().CheckContents; }
        }

        /// <summary>
        /// The model categories whose elements are converted.
        /// </summary>
        public List<BuiltInCategory> Categories { get; } = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Walls, BuiltInCategory.OST_Doors, BuiltInCategory.OST_Windows,
            BuiltInCategory.OST_Floors, BuiltInCategory.OST_Roofs, BuiltInCategory.OST_Ceilings,
            BuiltInCategory.OST_Columns, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_StructuralFoundation, BuiltInCategory.OST_Stairs, BuiltInCategory.OST_GenericModel,
            BuiltInCategory.OST_Cornices, BuiltInCategory.OST_SWallRectOpening, BuiltInCategory.OST_FloorOpening,
            BuiltInCategory.OST_ShaftOpening, BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_FlexPipeCurves,
            BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_PlumbingFixtures,
            BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_FlexDuctCurves, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory,
            BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_CableTray, BuiltInCategory.OST_CableTrayFitting,
            BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_ElectricalEquipment,
            BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_LightingFixtures
        };

        /// <summary>
        /// Whether elements spanning several floors are split by floor.
        /// </summary>
        public bool BreakByFloor { get; set; }

        /// <summary>
        /// How far (mm) an element must reach into a floor to belong to it as well.
        /// </summary>
        public double FloorBelongValue { get; set; }

        /// <summary>
        /// Set when the document changed since the export settings last looked at it.
        /// </summary>
        public bool DocumentChanged { get; set; }

        /// <summary>
        /// True until the export settings of the document have been confirmed once.
        /// </summary>
        public bool IsFirstSetProject { get; set; } = true;

        /// <summary>
        /// The link instances whose data changed (added links).
        /// </summary>
        public List<ElementId> RevitLinks { get; } = new List<ElementId>();

        /// <summary>
        /// Child UniqueId → host UniqueId.
        /// </summary>
        public Dictionary<string, string> ChildParentTable { get; } = new Dictionary<string, string>();

        /// <summary>
        /// RevitData.UniqueID (as text) → ids of the elements that found no host.
        /// </summary>
        public Dictionary<string, List<int>> NoParentElemTable { get; } = new Dictionary<string, List<int>>();

        /// <summary>
        /// Host UniqueId → UniqueIds of the elements attached to it.
        /// </summary>
        public Dictionary<string, IList<string>> WallAttchElementTable { get; } = new Dictionary<string, IList<string>>();

        /// <summary>
        /// The project settings of the export (ProjectName, StructureType, LinkIds, …).
        /// </summary>
        public IDictionary<string, string> ProjectInfoSettingTable { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The wall face range (mm) of the transformation rules.
        /// </summary>
        public double WallRefValue { get; set; }

        /// <summary>
        /// The floor face range (mm) of the transformation rules.
        /// </summary>
        public double GroundRefValue { get; set; }

        /// <summary>
        /// The keyword rules: cost-model category → its types with their keywords.
        /// </summary>
        public Dictionary<string, HashSet<KeywordConfig>> KeywordTableGTJ { get; } = new Dictionary<string, HashSet<KeywordConfig>>();

        public HashSet<KeywordConfig> KeywordTable { get; } = new HashSet<KeywordConfig>(KeywordConfigComparer.Comparer);

        public HashSet<SubKeywordConfig> SubKeywordTable { get; } = new HashSet<SubKeywordConfig>(SubKeywordConfigComparer.Comparer);

        public HashSet<ProfessionKeywordConfig> ProfessionKeywordTable { get; } = new HashSet<ProfessionKeywordConfig>();

        /// <summary>
        /// Category id → the name of the parameter that holds the rebar property of its elements.
        /// </summary>
        public Dictionary<int, string> GGJPropertyTable { get; } = new Dictionary<int, string>();

        /// <summary>
        /// The cost-model categories of the keyword rules with their types; a type carries a
        /// concrete grade when its category is one of the settings' material categories and the
        /// type is not one of its types without material.
        /// </summary>
        public List<NORMERIXElementCategory> NORMERIXElementCategoryTable
        {
            get
            {
                List<NORMERIXElementCategory> table = new List<NORMERIXElementCategory>();
                foreach (var item in KeywordTableGTJ)
                {
                    NORMERIXElementCategory category = new NORMERIXElementCategory();
                    category.Category = item.Key;
                    bool material = Global.Current().MaterialCategories.Contains(item.Key);
                    foreach (KeywordConfig config in item.Value)
                    {
                        category.SubCategory[config.NORMERIXType] = material && !Global.Current().NoMaterialTypes.Contains(config.NORMERIXType);
                    }
                    table.Add(category);
                }
                return table;
            }
        }

        /// <summary>
        /// For each Revit category of the host model, the cost-model types its family types are
        /// mapped to.
        /// </summary>
        public List<GLDTypeConfig> GCLTypeConfigTable
        {
            get
            {
                List<GLDTypeConfig> table = new List<GLDTypeConfig>();
                if (CurRevitData == null)
                {
                    return table;
                }
                foreach (var category in CurRevitData.CategoryTable)
                {
                    GLDTypeConfig config = new GLDTypeConfig();
                    config.CategoryName = category.Key.Name;
                    foreach (FamilyTag family in category.Value)
                    {
                        HashSet<FamilyTag> types;
                        if (!CurRevitData.FamilyTable.TryGetValue(family, out types))
                        {
                            continue;
                        }
                        foreach (FamilyTag type in types)
                        {
                            string normerixType;
                            if (CurRevitData.NORMERIXTypeTable.TryGetValue(type, out normerixType)
                                && !string.IsNullOrEmpty(normerixType) && !config.GLDTypes.Contains(normerixType))
                            {
                                config.GLDTypes.Add(normerixType);
                            }
                        }
                    }
                    table.Add(config);
                }
                return table;
            }
        }

        /// <summary>
        /// The family types chosen for the export; empty means all.
        /// </summary>
        public List<FamilyTag> getSelFailyTag()
        {
            return selFamilyTags;
        }

        public void setSelFailyTag(List<FamilyTag> tags)
        {
            selFamilyTags = tags ?? new List<FamilyTag>();
        }

        /// <summary>
        /// The cost-model category of a type in the keyword rules, or "".
        /// </summary>
        internal string GetNORMERIXCategory(string normerixType)
        {
            foreach (var item in KeywordTableGTJ)
            {
                if (item.Value.Any(config => config.NORMERIXType == normerixType))
                {
                    return item.Key;
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the keyword rules and the face ranges from Keywords.xml: the user's copy (in
        /// UserPath) when there is one, else the one in the add-in folder. A range the used file
        /// does not give comes from the add-in folder's file.
        /// </summary>
        internal void LoadKeywords()
        {
            XElement shipped = LoadXml(Path.Combine(Global.Current().WorkPath, "Keywords.xml"));
            XElement rules = LoadXml(Path.Combine(Global.Current().UserPath, "Keywords.xml")) ?? shipped;

            KeywordTableGTJ.Clear();
            if (rules == null)
            {
                return;
            }
            foreach (XElement type in rules.Elements("ElementKeyword").Elements("Type"))
            {
                string category = (string)type.Attribute("value");
                if (category == null || KeywordTableGTJ.ContainsKey(category))
                {
                    continue;
                }
                HashSet<KeywordConfig> configs = new HashSet<KeywordConfig>(KeywordConfigComparer.Comparer);
                foreach (XElement keyNode in type.Elements("KeyNode"))
                {
                    KeywordConfig config = new KeywordConfig();
                    config.NORMERIXType = (string)keyNode.Attribute("value") ?? "";
                    foreach (XElement valueNode in keyNode.Elements("ValueNode"))
                    {
                        config.Keywords.Add((string)valueNode.Attribute("value") ?? "");
                    }
                    configs.Add(config);
                }
                KeywordTableGTJ.Add(category, configs);
            }
            WallRefValue = RangeValue(rules, shipped, "WallRefValue");
            GroundRefValue = RangeValue(rules, shipped, "GroundRefValue");
        }

        private static double RangeValue(XElement rules, XElement shipped, string name)
        {
            string value = (string)rules.Attribute(name) ?? (string)shipped?.Attribute(name);
            return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static XElement LoadXml(string path)
        {
            return File.Exists(path) ? XDocument.Load(path).Root : null;
        }
    }
}

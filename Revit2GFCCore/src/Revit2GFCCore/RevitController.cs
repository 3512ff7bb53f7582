using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCCore.ElementTransformation;
using Revit2GFCModel;
using Revit2GFCModel.Floor;
using RevitExport.GMP;
using RevitGeometryUtil;

namespace Revit2GFCCore
{
    /// <summary>
    /// Turns a document and its loaded links into RevitData (RevitModel.RevitDataCollection, the
    /// host first) and answers questions about elements: their tags, cost-model types, documents
    /// and relations.
    /// </summary>
    public static class RevitController
    {
        private const double Tolerance = 1e-3;

        /// <summary>
        /// Reads the keyword rules and the document's stored settings, files the converted
        /// elements of the document and of each loaded link by type with their cost-model types
        /// (stored mappings first, else the keyword rules), builds the floors from the levels
        /// (or the stored floors of the last confirmed export settings) and files the elements by
        /// floor. The type table is stored only where a person confirms the types.
        /// </summary>
        public static void Start(Document document, bool save = true)
        {
            RevitModel model = RevitModel.Current();
            StoragerManager storage = StoragerManager.GetInstance(document);
            model.LoadKeywords();
            // The face ranges the rule window kept in the document take the place of the rule file's.
            model.WallRefValue = storage.GetWallFaceSetVal() > 0 ? storage.GetWallFaceSetVal() : model.WallRefValue;
            model.GroundRefValue = storage.GetFloorFaceSetVal() > 0 ? storage.GetFloorFaceSetVal() : model.GroundRefValue;
            model.CurDocument = document;
            model.RevitLinks.Clear();
            model.DocumentChanged = false;
            model.ProjectInfoSettingTable = storage.GetProjectSetInfo() ?? new Dictionary<string, string>();
            model.IsFirstSetProject = storage.GetIsFirstOpen();
            model.BreakByFloor = storage.GetIsSplitColumn();
            model.FloorBelongValue = storage.GetFloorSplitSetVal();

            BuildData(document, storage);

            FloorModel.Current().Reset(GetDocLinkIds());
            FloorModel.Current().CurFloorType = storage.GetFloorType();
            GFloorManager.Instance().init(storage.GetFloors() ?? FloorModel.Current().GFloors);
            foreach (RevitData data in model.RevitDataCollection)
            {
                data.BuildFloorTable();
            }
        }

        /// <summary>
        /// Gives the open model's family types their cost-model types again, as an opening does:
        /// the stored ones, else those of the keyword rules now in force.
        /// </summary>
        public static void ApplyKeywordRules()
        {
            foreach (RevitData data in RevitModel.Current().RevitDataCollection)
            {
                data.NORMERIXTypeTable.Clear();
                data.ElementTransData.Clear();
                data.Elements.ToList().ForEach(data.AddElement);
            }
            ApplyStoredTypes(StoragerManager.GetInstance(RevitModel.Current().CurDocument));
        }

        /// <summary>
        /// Files the open document's elements again, keeping the current cost-model types and
        /// floors.
        /// </summary>
        public static void Restart()
        {
            Document document = RevitModel.Current().CurDocument;
            if (document == null)
            {
                return;
            }
            StoragerManager storage = StoragerManager.GetInstance(document);
            storage.SetNORMERIXTypeTable();
            BuildData(document, storage);
            foreach (RevitData data in RevitModel.Current().RevitDataCollection)
            {
                data.BuildFloorTable();
            }
        }

        /// <summary>
        /// The elements of the categories in the document (element types left out).
        /// </summary>
        public static ICollection<Element> CollectElements(List<BuiltInCategory> categories, Document document)
        {
            if (categories == null || categories.Count == 0)
            {
                return new List<Element>();
            }
            IList<ElementFilter> filters = categories.Select(category => (ElementFilter)new ElementCategoryFilter(category)).ToList();
            return new FilteredElementCollector(document).WherePasses(new LogicalOrFilter(filters)).WhereElementIsNotElementType().ToElements();
        }

        /// <summary>
        /// The element's category tag (name, category id); null without a category.
        /// </summary>
        public static FamilyTag Category(Element element)
        {
            Category category = element.Category;
            return category == null ? null : new FamilyTag(category.Name, category.Id.IntegerValue);
        }

        /// <summary>
        /// The element's family tag (family name, category id); an element without a family is
        /// filed under its category's name.
        /// </summary>
        public static FamilyTag Family(Element element)
        {
            Category category = element.Category;
            string name = "";
            FamilyInstance instance = element as FamilyInstance;
            if (instance != null && instance.Symbol != null)
            {
                name = instance.Symbol.FamilyName;
            }
            else
            {
                ElementType type = element.Document.GetElement(element.GetTypeId()) as ElementType;
                name = type == null ? "" : type.FamilyName;
            }
            if (string.IsNullOrEmpty(name))
            {
                name = category == null ? "" : category.Name;
            }
            return new FamilyTag(name, category == null ? ElementId.InvalidElementId.IntegerValue : category.Id.IntegerValue);
        }

        /// <summary>
        /// The element's type tag (type name, type id, MEP system); an element without a type is
        /// filed under its own name with id -1.
        /// </summary>
        public static FamilyTag ElementType(Element element)
        {
            Parameter system = element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
            string systemName = system == null ? "" : system.AsString();
            ElementType type = element.Document.GetElement(element.GetTypeId()) as ElementType;
            if (type == null)
            {
                return new FamilyTag(element.Name, ElementId.InvalidElementId.IntegerValue, systemName);
            }
            return new FamilyTag(type.Name, type.Id.IntegerValue, systemName);
        }

        public static string GetNORMERIXType(Element element, RevitData data)
        {
            return data.GetNORMERIXType(element);
        }

        /// <summary>
        /// The elements of the data whose cost-model type (or its category) is the given one.
        /// </summary>
        public static List<Element> FilterElementByNORMERIXType(string normerixType, RevitData data)
        {
            return data.FilterElementByNORMERIXType(normerixType);
        }

        /// <summary>
        /// Keeps in data.SelectElement the elements on a selected level of data.Levels: the
        /// element's own level, or for an element without one the highest level at or below its
        /// bottom (the lowest level below all).
        /// </summary>
        public static void FilterElementsByFloor(RevitData data)
        {
            data.SelectElement.RemoveAll(element =>
            {
                RFloor level = data.Levels.FirstOrDefault(l => element.LevelId != null && l.Id == element.LevelId.IntegerValue);
                double bottom, top;
                if (level == null && GfcFloorRangeManager.GetZRange(element, data.Transform, out bottom, out top))
                {
                    level = data.Levels.LastOrDefault(l => UnitConverter.CovertFromAPI(l.Elevation, "Millimeters") / 1000 <= bottom + Tolerance) ?? data.Levels.FirstOrDefault();
                }
                return level != null && !level.Selected;
            });
        }

        /// <summary>
        /// The cost-model types a family type may be given: those whose keywords match its
        /// category, family, type or system names, its current type with the other types of that
        /// type's category, and the custom types (category 自定义).
        /// </summary>
        public static HashSet<string> GetCanBeNORMERIXType(string categoryName, FamilyTag symbolTag, RevitData data)
        {
            HashSet<string> types = new HashSet<string>();
            if (symbolTag == null)
            {
                return types;
            }
            HashSet<Element> elements;
            HashSet<string> additional;
            string familyName = data.SymbolTable.TryGetValue(symbolTag, out elements) && elements.Count > 0 ? Family(elements.First()).Name : "";
            data.AdditionalTable.TryGetValue(symbolTag, out additional);
            types.UnionWith(KeywordUtil.GetMatchedTypes(categoryName, familyName, symbolTag.Name, additional?.ToArray()));

            RevitModel model = RevitModel.Current();
            string current;
            if (data.NORMERIXTypeTable.TryGetValue(symbolTag, out current) && !string.IsNullOrEmpty(current))
            {
                types.Add(current);
                types.UnionWith(CategoryTypes(model.GetNORMERIXCategory(current)));
            }
            types.UnionWith(CategoryTypes("自定义"));
            return types;
        }

        /// <summary>
        /// An element of the type (by id) in the category (by id), or null.
        /// </summary>
        public static Element GetFamilyTypeElement(int categoryId, int familyTypeId, RevitData data)
        {
            return data.SymbolTable.Where(item => item.Key.ID == familyTypeId)
                .SelectMany(item => item.Value)
                .FirstOrDefault(element => element.Category != null && element.Category.Id.IntegerValue == categoryId);
        }

        /// <summary>
        /// The UniqueIDs of the linked models chosen in the project settings ("LinkIds").
        /// </summary>
        public static List<int> GetDocLinkIds()
        {
            List<int> ids = new List<int>();
            string text;
            if (RevitModel.Current().ProjectInfoSettingTable.TryGetValue("LinkIds", out text) && text != null)
            {
                foreach (string item in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int id;
                    if (int.TryParse(item, out id))
                    {
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// The document's title without the .rvt extension; "" without a document.
        /// </summary>
        public static string GetDocName(Document document)
        {
            if (document == null)
            {
                return "";
            }
            string title = document.Title ?? "";
            return title.EndsWith(".rvt", StringComparison.OrdinalIgnoreCase) ? title.Substring(0, title.Length - 4) : title;
        }

        /// <summary>
        /// The RevitData of the element's document, or null.
        /// </summary>
        public static RevitData GetRevitData(List<RevitData> listData, Element element)
        {
            return listData.FirstOrDefault(data => data.Document.Equals(element.Document));
        }

        /// <summary>
        /// The elements of the parent types, in any of the documents, whose bounding boxes (in
        /// host coordinates) meet the element's.
        /// </summary>
        public static List<Element> GetParentRelation(Element element, List<RevitData> listData, string[] parentTypes)
        {
            List<Element> parents = new List<Element>();
            RevitData own = GetRevitData(listData, element);
            Outline outline = HostOutline(element, own == null ? Transform.Identity : own.Transform);
            if (outline == null)
            {
                return parents;
            }
            foreach (RevitData data in listData)
            {
                foreach (Element candidate in data.FilterElementByNORMERIXType_All(parentTypes))
                {
                    if (ElementComparer.Comparer.Equals(candidate, element))
                    {
                        continue;
                    }
                    Outline candidateOutline = HostOutline(candidate, data.Transform);
                    if (candidateOutline != null && outline.Intersects(candidateOutline, Tolerance))
                    {
                        parents.Add(candidate);
                    }
                }
            }
            return parents;
        }

        /// <summary>
        /// Records the pipe or duct each fitting and accessory sits on (ChildParentTable, by
        /// UniqueId), found by its connectors or else by touching it; one that sits on none is
        /// recorded as without host (NoParentElemTable).
        /// </summary>
        public static void BuildGQIRelationShip()
        {
            RevitModel model = RevitModel.Current();
            string[] childTypes = EdoCommonOperation.AttachmentNames.Union(EdoCommonOperation.GQIGenerateAttachmentNames).ToArray();
            foreach (RevitData data in model.RevitDataCollection)
            {
                foreach (Element child in data.FilterElementByNORMERIXType_All(childTypes))
                {
                    HashSet<MEPCurve> hosts = null;
                    HashSet<FamilyInstance> fittings = null;
                    HashSet<FamilyInstance> devices = null;
                    EdoCommonOperation.GetConnectedEdoByConnector(data, child, ref hosts, ref fittings, ref devices);
                    if (hosts.Count == 0)
                    {
                        EdoCommonOperation.GetConnectedEdoByBodyIntersect(data, child, ref hosts, ref devices);
                    }
                    if (hosts.Count > 0)
                    {
                        if (!model.ChildParentTable.ContainsKey(child.UniqueId))
                        {
                            model.ChildParentTable.Add(child.UniqueId, hosts.First().UniqueId);
                        }
                        continue;
                    }
                    List<int> orphans;
                    if (!model.NoParentElemTable.TryGetValue(data.UniqueID.ToString(), out orphans))
                    {
                        model.NoParentElemTable[data.UniqueID.ToString()] = orphans = new List<int>();
                    }
                    if (!orphans.Contains(child.Id.IntegerValue))
                    {
                        orphans.Add(child.Id.IntegerValue);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the RevitData of the document and its loaded links and applies the stored
        /// confirmed mappings, then the stored type table.
        /// </summary>
        private static void BuildData(Document document, StoragerManager storage)
        {
            RevitModel model = RevitModel.Current();
            model.RevitDataCollection.Clear();
            RevitData host = RevitData.Build(document, -1, Transform.Identity);
            model.RevitDataCollection.Add(host);
            model.CurRevitData = host;
            foreach (RevitLinkInstance link in new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>())
            {
                RevitData linkData = RevitData.BuildLink(link);
                if (linkData != null)
                {
                    model.RevitDataCollection.Add(linkData);
                }
            }
            ApplyStoredTypes(storage);
        }

        /// <summary>
        /// Applies the stored confirmed mappings, then the stored type table, to the open model's
        /// RevitData.
        /// </summary>
        private static void ApplyStoredTypes(StoragerManager storage)
        {
            RevitModel model = RevitModel.Current();
            Dictionary<int, Dictionary<FamilyTag, ElementTransInfo>> storedMappings = storage.GetElementTransData();
            Dictionary<int, Dictionary<FamilyTag, string>> storedTypes = storage.GetNORMERIXTypeTable();
            foreach (RevitData data in model.RevitDataCollection)
            {
                Dictionary<FamilyTag, ElementTransInfo> mappings;
                if (storedMappings.TryGetValue(data.UniqueID, out mappings))
                {
                    foreach (var item in mappings.Where(m => data.SymbolTable.ContainsKey(m.Key)))
                    {
                        data.ElementTransData[item.Key] = item.Value;
                    }
                }
                Dictionary<FamilyTag, string> types;
                if (storedTypes.TryGetValue(data.UniqueID, out types))
                {
                    foreach (var item in types.Where(t => data.SymbolTable.ContainsKey(t.Key)))
                    {
                        SetType(data, item.Key, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Gives a family type a cost-model type and keeps its mapping in step.
        /// </summary>
        private static void SetType(RevitData data, FamilyTag tag, string normerixType)
        {
            data.NORMERIXTypeTable[tag] = normerixType;
            if (string.IsNullOrEmpty(normerixType))
            {
                data.ElementTransData.Remove(tag);
                return;
            }
            ElementTransInfo info;
            if (!data.ElementTransData.TryGetValue(tag, out info))
            {
                data.ElementTransData[tag] = info = new ElementTransInfo();
            }
            info.NormerixType = normerixType;
            info.NormerixCategory = RevitModel.Current().GetNORMERIXCategory(normerixType);
        }

        private static IEnumerable<string> CategoryTypes(string category)
        {
            HashSet<KeywordConfig> configs;
            return RevitModel.Current().KeywordTableGTJ.TryGetValue(category, out configs)
                ? configs.Select(config => config.NORMERIXType)
                : Enumerable.Empty<string>();
        }

        /// <summary>
        /// The element's bounding box in host coordinates; null without one.
        /// </summary>
        private static Outline HostOutline(Element element, Transform transform)
        {
            Outline outline = null;
            foreach (XYZ corner in GfcFloorRangeManager.HostCorners(element, transform))
            {
                if (outline == null)
                {
                    outline = new Outline(corner, corner);
                }
                else
                {
                    outline.AddPoint(corner);
                }
            }
            return outline;
        }
    }
}

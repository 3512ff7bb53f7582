using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCCore.ElementTransformation;
using Revit2GFCModel.Floor;
using RevitExport.GMP;

namespace Revit2GFCModel
{
    /// <summary>
    /// The converted data of one document: the host (UniqueID -1) or a loaded link (UniqueID =
    /// the link instance's id, Transform = its placement). Elements of the converted categories
    /// are filed by category → family → type (FamilyTag keys); each type has its cost-model type
    /// (NORMERIXTypeTable, "" when no keyword rule matched) and, when it has one, its mapping
    /// (ElementTransData). FloorBelongTable files the elements by floor. The change responses
    /// keep the tables right when elements are added, deleted, renamed or changed.
    /// </summary>
    public class RevitData
    {
        internal RevitData(Document document, int uniqueId, Transform transform)
        {
            Document = document;
            UniqueID = uniqueId;
            Transform = transform;
            Levels.AddRange(RFloor.Collect(document, transform));
            VData = new VisibilityData(document);
        }

        public Document Document { get; private set; }

        public int UniqueID { get; private set; }

        /// <summary>
        /// The placement of the document in the host model (identity for the host).
        /// </summary>
        public Transform Transform { get; private set; }

        /// <summary>
        /// All converted elements.
        /// </summary>
        public List<Element> Elements { get; } = new List<Element>();

        /// <summary>
        /// The elements chosen for the model check.
        /// </summary>
        public List<Element> SelectElement { get; } = new List<Element>();

        /// <summary>
        /// The document's levels, lowest first.
        /// </summary>
        public List<RFloor> Levels { get; } = new List<RFloor>();

        /// <summary>
        /// Category → its families.
        /// </summary>
        public Dictionary<FamilyTag, HashSet<FamilyTag>> CategoryTable { get; } = new Dictionary<FamilyTag, HashSet<FamilyTag>>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Family → its types.
        /// </summary>
        public Dictionary<FamilyTag, HashSet<FamilyTag>> FamilyTable { get; } = new Dictionary<FamilyTag, HashSet<FamilyTag>>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Type → its elements.
        /// </summary>
        public Dictionary<FamilyTag, HashSet<Element>> SymbolTable { get; } = new Dictionary<FamilyTag, HashSet<Element>>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Type of a composite element → the types of its parts. No element is split into parts
        /// yet, so this stays empty.
        /// </summary>
        public Dictionary<FamilyTag, HashSet<FamilyTag>> DetailSymbolTable { get; } = new Dictionary<FamilyTag, HashSet<FamilyTag>>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Type of a part → the parts (see DetailSymbolTable).
        /// </summary>
        public Dictionary<FamilyTag, HashSet<Element>> PartSymbolTable { get; } = new Dictionary<FamilyTag, HashSet<Element>>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Type → its cost-model type.
        /// </summary>
        public Dictionary<FamilyTag, string> NORMERIXTypeTable { get; } = new Dictionary<FamilyTag, string>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Type → further names its elements are known by (their MEP system), which the keyword
        /// rules match as well.
        /// </summary>
        public Dictionary<FamilyTag, HashSet<string>> AdditionalTable { get; } = new Dictionary<FamilyTag, HashSet<string>>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Type → its mapping to the cost model.
        /// </summary>
        public Dictionary<FamilyTag, ElementTransInfo> ElementTransData { get; } = new Dictionary<FamilyTag, ElementTransInfo>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Floor → the elements that belong to it.
        /// </summary>
        public Dictionary<GFloor, HashSet<Element>> FloorBelongTable { get; } = new Dictionary<GFloor, HashSet<Element>>(GFloor.FloorComparer);

        /// <summary>
        /// The document's annotation, analytical and link elements and the visibility states of
        /// the visibility pane.
        /// </summary>
        public VisibilityData VData { get; private set; }

        /// <summary>
        /// True while the element is still in this document.
        /// </summary>
        public bool ExistInDocument(Element element)
        {
            return element != null && element.IsValidObject && Document.GetElement(element.Id) != null;
        }

        /// <summary>
        /// The cost-model type of the element's family type, or "".
        /// </summary>
        public string GetNORMERIXType(Element element)
        {
            string normerixType;
            FamilyTag type = RevitController.ElementType(element);
            if (type != null && NORMERIXTypeTable.TryGetValue(type, out normerixType))
            {
                return normerixType ?? "";
            }
            return "";
        }

        /// <summary>
        /// The elements whose cost-model type, or the cost-model category of that type, is one
        /// of the given names.
        /// </summary>
        public List<Element> FilterElementByNORMERIXType(params string[] normerixTypes)
        {
            return FilterElements(normerixTypes, false);
        }

        /// <summary>
        /// As FilterElementByNORMERIXType, with the parts of composite elements as well.
        /// </summary>
        public List<Element> FilterElementByNORMERIXType_All(params string[] normerixTypes)
        {
            return FilterElements(normerixTypes, true);
        }

        /// <summary>
        /// Files added elements of the converted categories (with their type, mapping and floors)
        /// and added annotation and link elements; an added link instance brings in the data of
        /// its document.
        /// </summary>
        public void AddEvent(List<ElementId> ids)
        {
            RevitModel.Current().DocumentChanged = true;
            foreach (ElementId id in ids)
            {
                Element element = Document.GetElement(id);
                if (element == null)
                {
                    continue;
                }
                VData.Add(element);
                if (element is RevitLinkInstance)
                {
                    AddLinkData(element as RevitLinkInstance);
                }
                else if (Converted(element) && FindElement(id.IntegerValue) == null)
                {
                    AddElement(element);
                    AssignFloors(element);
                }
            }
            RefreshLevels();
        }

        /// <summary>
        /// Drops deleted elements from every table, and the data of deleted link instances.
        /// </summary>
        public void DeleteEvent(List<ElementId> ids)
        {
            RevitModel.Current().DocumentChanged = true;
            HashSet<int> deleted = new HashSet<int>(ids.Select(id => id.IntegerValue));
            if (UniqueID == -1)
            {
                RevitModel.Current().RevitDataCollection.RemoveAll(data => data != this && deleted.Contains(data.UniqueID));
            }
            Func<Element, bool> gone = element => !element.IsValidObject || deleted.Contains(element.Id.IntegerValue);
            RemoveElements(gone, false);
            VData.Remove(gone);
            RefreshLevels();
        }

        /// <summary>
        /// Refiles the elements whose type, family or own name changed under their new tags. A
        /// confirmed mapping (ElementTransInfo.IsTrans) and the visibility state move with the
        /// type; otherwise the keyword rules assign the renamed type.
        /// </summary>
        public void NameChangedEvent(List<ElementId> ids)
        {
            RevitModel.Current().DocumentChanged = true;
            HashSet<int> changed = new HashSet<int>(ids.Select(id => id.IntegerValue));
            List<Element> renamed = Elements.Where(element => element.IsValidObject
                && (changed.Contains(element.Id.IntegerValue) || changed.Contains(element.GetTypeId().IntegerValue) || changed.Contains(FamilyId(element))))
                .ToList();
            foreach (Element element in renamed)
            {
                Retag(element, true);
            }
            VData.PropertyChangedEvent(ids, Document);
            RefreshLevels();
        }

        /// <summary>
        /// Refiles changed elements: under their (possibly new) type and on the floors they now
        /// reach. A changed element of a converted category that was not filed yet is added.
        /// </summary>
        public void PropertyChangedEvent(List<ElementId> ids)
        {
            RevitModel.Current().DocumentChanged = true;
            foreach (ElementId id in ids)
            {
                Element element = FindElement(id.IntegerValue);
                if (element == null)
                {
                    element = Document.GetElement(id);
                    if (element != null && Converted(element))
                    {
                        AddElement(element);
                        AssignFloors(element);
                    }
                    continue;
                }
                Retag(element, false);
                foreach (HashSet<Element> floorElements in FloorBelongTable.Values)
                {
                    ElementComparer.RemoveWhere(floorElements, e => ReferenceEquals(e, element));
                }
                AssignFloors(element);
            }
            RefreshLevels();
        }

        /// <summary>
        /// Collects the converted elements of a document into a new RevitData.
        /// </summary>
        internal static RevitData Build(Document document, int uniqueId, Transform transform)
        {
            RevitData data = new RevitData(document, uniqueId, transform);
            foreach (Element element in RevitController.CollectElements(RevitModel.Current().Categories, document))
            {
                data.AddElement(element);
            }
            return data;
        }

        /// <summary>
        /// The data of a link instance's document (UniqueID = the instance's id); null when the
        /// link is not loaded.
        /// </summary>
        internal static RevitData BuildLink(RevitLinkInstance link)
        {
            Document document = link.GetLinkDocument();
            return document == null ? null : Build(document, link.Id.IntegerValue, link.GetTotalTransform());
        }

        /// <summary>
        /// Files an element under its category, family and type tags; a type seen for the first
        /// time gets its stored mapping or, without one, its type from the keyword rules.
        /// </summary>
        internal void AddElement(Element element)
        {
            FamilyTag type = RevitController.ElementType(element);
            Insert(element, RevitController.Category(element), RevitController.Family(element), type);
            if (NORMERIXTypeTable.ContainsKey(type))
            {
                return;
            }
            ElementTransInfo info;
            if (ElementTransData.TryGetValue(type, out info))
            {
                NORMERIXTypeTable[type] = info.NormerixType;
                return;
            }
            info = new ElementTransformator(this, element).CreateTransInfo();
            if (!string.IsNullOrEmpty(info.NormerixType))
            {
                ElementTransData[type] = info;
            }
        }

        /// <summary>
        /// Files an element under the given tags without assigning a type.
        /// </summary>
        internal void Insert(Element element, FamilyTag category, FamilyTag family, FamilyTag type)
        {
            HashSet<Element> elements;
            if (!SymbolTable.TryGetValue(type, out elements))
            {
                SymbolTable[type] = elements = new HashSet<Element>(ElementComparer.Comparer);
            }
            if (elements.Add(element))
            {
                Elements.Add(element);
            }
            AddTo(FamilyTable, family, type);
            AddTo(CategoryTable, category, family);
            if (!string.IsNullOrEmpty(type.SystemTypeName))
            {
                HashSet<string> names;
                if (!AdditionalTable.TryGetValue(type, out names))
                {
                    AdditionalTable[type] = names = new HashSet<string>();
                }
                names.Add(type.SystemTypeName);
            }
        }

        /// <summary>
        /// Removes the matching elements from the type tables (and from the floors and the check
        /// selection unless tagsOnly); a type, family or category left without elements is
        /// removed too (a type's mapping is kept for its return).
        /// </summary>
        internal void RemoveElements(Func<Element, bool> match, bool tagsOnly)
        {
            Elements.RemoveAll(e => match(e));
            IEnumerable<HashSet<Element>> sets = SymbolTable.Values.Concat(PartSymbolTable.Values);
            if (!tagsOnly)
            {
                SelectElement.RemoveAll(e => match(e));
                sets = sets.Concat(FloorBelongTable.Values);
            }
            foreach (HashSet<Element> elements in sets)
            {
                ElementComparer.RemoveWhere(elements, match);
            }

            foreach (FamilyTag type in SymbolTable.Where(item => item.Value.Count == 0).Select(item => item.Key).ToList())
            {
                SymbolTable.Remove(type);
                NORMERIXTypeTable.Remove(type);
                AdditionalTable.Remove(type);
                foreach (HashSet<FamilyTag> types in FamilyTable.Values)
                {
                    types.Remove(type);
                }
            }
            foreach (FamilyTag family in FamilyTable.Where(item => item.Value.Count == 0).Select(item => item.Key).ToList())
            {
                FamilyTable.Remove(family);
                foreach (HashSet<FamilyTag> families in CategoryTable.Values)
                {
                    families.Remove(family);
                }
            }
            foreach (FamilyTag category in CategoryTable.Where(item => item.Value.Count == 0).Select(item => item.Key).ToList())
            {
                CategoryTable.Remove(category);
            }
        }

        /// <summary>
        /// Refiles every element on the floors of GFloorManager; each floor gets an entry.
        /// </summary>
        internal void BuildFloorTable()
        {
            FloorBelongTable.Clear();
            foreach (GFloor floor in GFloorManager.Instance().GFloors)
            {
                FloorBelongTable[floor] = new HashSet<Element>(ElementComparer.Comparer);
            }
            foreach (Element element in Elements)
            {
                AssignFloors(element);
            }
        }

        /// <summary>
        /// Files the element on its floors: the floor of its bottom for the GQI product, else the
        /// floors it reaches (RevitModel.FloorBelongValue).
        /// </summary>
        private void AssignFloors(Element element)
        {
            List<GFloor> floors = RevitModel.Current().ProductName == "GQI"
                ? new List<GFloor> { GfcFloorRangeManager.GetGQIFloor(element, this) }
                : GfcFloorRangeManager.GetRanges(element, this, RevitModel.Current().FloorBelongValue);
            foreach (GFloor floor in floors.Where(f => f != null))
            {
                HashSet<Element> elements;
                if (!FloorBelongTable.TryGetValue(floor, out elements))
                {
                    FloorBelongTable[floor] = elements = new HashSet<Element>(ElementComparer.Comparer);
                }
                elements.Add(element);
            }
        }

        /// <summary>
        /// Moves an element whose tags changed to its new tags. On a rename the old type's
        /// confirmed mapping and visibility state move too.
        /// </summary>
        private void Retag(Element element, bool rename)
        {
            FamilyTag category = RevitController.Category(element);
            FamilyTag family = RevitController.Family(element);
            FamilyTag type = RevitController.ElementType(element);
            FamilyTag oldType = SymbolTable.FirstOrDefault(item => item.Value.Contains(element)).Key;
            HashSet<FamilyTag> tags;
            if (type.Equals(oldType)
                && FamilyTable.TryGetValue(family, out tags) && tags.Contains(type)
                && CategoryTable.TryGetValue(category, out tags) && tags.Contains(family))
            {
                return;
            }

            if (rename && oldType != null && !type.Equals(oldType))
            {
                ElementTransInfo info;
                if (ElementTransData.TryGetValue(oldType, out info))
                {
                    ElementTransData.Remove(oldType);
                    if (info.IsTrans)
                    {
                        ElementTransData[type] = info;
                    }
                }
                int state;
                if (VData.SymbolVisibleTable.TryGetValue(oldType, out state))
                {
                    VData.SymbolVisibleTable.Remove(oldType);
                    VData.SymbolVisibleTable[type] = state;
                }
            }
            RemoveElements(e => ReferenceEquals(e, element), true);
            AddElement(element);
        }

        private void AddLinkData(RevitLinkInstance link)
        {
            if (UniqueID != -1 || RevitModel.FindRevtiDataById(link.Id.IntegerValue) != null)
            {
                return;
            }
            RevitData data = BuildLink(link);
            if (data != null)
            {
                data.BuildFloorTable();
                RevitModel.Current().RevitDataCollection.Add(data);
                RevitModel.Current().RevitLinks.Add(link.Id);
            }
        }

        private List<Element> FilterElements(string[] names, bool withParts)
        {
            HashSet<string> wanted = new HashSet<string>(names ?? new string[0]);
            List<Element> result = new List<Element>();
            foreach (var item in NORMERIXTypeTable)
            {
                if (string.IsNullOrEmpty(item.Value)
                    || (!wanted.Contains(item.Value) && !wanted.Contains(RevitModel.Current().GetNORMERIXCategory(item.Value))))
                {
                    continue;
                }
                HashSet<Element> elements;
                if (SymbolTable.TryGetValue(item.Key, out elements))
                {
                    result.AddRange(elements);
                }
                if (withParts && PartSymbolTable.TryGetValue(item.Key, out elements))
                {
                    result.AddRange(elements);
                }
            }
            return result;
        }

        private Element FindElement(int id)
        {
            return Elements.FirstOrDefault(element => element.IsValidObject && element.Id.IntegerValue == id);
        }

        private bool Converted(Element element)
        {
            return !(element is ElementType) && element.Category != null
                && RevitModel.Current().Categories.Contains((BuiltInCategory)element.Category.Id.IntegerValue);
        }

        private void RefreshLevels()
        {
            Levels.Clear();
            Levels.AddRange(RFloor.Collect(Document, Transform));
        }

        private static int FamilyId(Element element)
        {
            FamilyInstance instance = element as FamilyInstance;
            if (instance == null || instance.Symbol == null || instance.Symbol.Family == null)
            {
                return int.MinValue;
            }
            return instance.Symbol.Family.Id.IntegerValue;
        }

        private static void AddTo(Dictionary<FamilyTag, HashSet<FamilyTag>> table, FamilyTag key, FamilyTag value)
        {
            HashSet<FamilyTag> values;
            if (!table.TryGetValue(key, out values))
            {
                table[key] = values = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
            }
            values.Add(value);
        }
    }
}

// Stand-in for more of Autodesk.Revit.DB.Document (Revit API): the relations between elements that
// the document keeps (geometry joins, solid cuts, connector links), family documents (EditFamily,
// FamilyManager) and the geometry version that tells elements to rebuild their solids.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>Raised by every change; elements rebuild their solids when it moved on.</summary>
        internal int geometryVersion;

        /// <summary>Pairs of joined elements (smaller id first).</summary>
        internal readonly HashSet<(int, int)> joins = new HashSet<(int, int)>();

        /// <summary>(cutting element, element being cut).</summary>
        internal readonly HashSet<(int, int)> cuts = new HashSet<(int, int)>();

        /// <summary>Linked connectors: (element, connector index) pairs, smaller pair first.</summary>
        internal readonly HashSet<(int, int, int, int)> connections = new HashSet<(int, int, int, int)>();

        internal void Touch() => geometryVersion++;

        internal (int, int) JoinKey(ElementId a, ElementId b) =>
            a.IntegerValue < b.IntegerValue ? (a.IntegerValue, b.IntegerValue) : (b.IntegerValue, a.IntegerValue);

        internal List<ElementId> JoinedWith(Element e)
        {
            int id = e.Id.IntegerValue;
            return joins.Where(j => j.Item1 == id || j.Item2 == id)
                .Select(j => new ElementId(j.Item1 == id ? j.Item2 : j.Item1))
                .Where(other => GetElement(other) != null)
                .OrderBy(other => other.IntegerValue).ToList();
        }

        /// <summary>Changes one of the document's relation sets inside the open transaction,
        /// recorded on the elements it concerns.</summary>
        internal void ChangeRelation<T>(HashSet<T> set, T item, bool add, params Element[] concerned)
        {
            if (set.Contains(item) == add) return;
            if (!loading) RequireTransaction();
            foreach (var e in concerned)
                Change(e, () => { }, "Relation");
            if (!loading) current.undo.Add(() => { if (add) set.Remove(item); else set.Add(item); });
            if (add) set.Add(item); else set.Remove(item);
        }

        public FamilyManager FamilyManager { get; internal set; }

        /// <summary>Opens a family for editing: the family document written inside the family's
        /// node, or an empty one that holds the family's types from this document.</summary>
        public Document EditFamily(Family loadedFamily)
        {
            if (IsFamilyDocument) throw new InvalidOperationException("EditFamily is not possible in a family document.");
            if (loadedFamily == null || loadedFamily.Document != this) throw new ArgumentException("The family is not in this document.");
            if (openTransaction != null) throw new InvalidOperationException("The document is in a transaction.");
            var doc = new Document(Application) { IsFamilyDocument = true, Title = loadedFamily.Name };
            XElement root = loadedFamily.InlineDocument;
            if (root != null) ModelFile.Read(doc, root);
            var types = root?.Elements("FamilyType").Select(t => (string)t.Attribute("name")).ToList();
            if (types == null || types.Count == 0) types = loadedFamily.GetFamilySymbolIds().Select(id => GetElement(id).Name).ToList();
            doc.FamilyManager = new FamilyManager(doc, types);
            Application?.AddDocument(doc);
            return doc;
        }
    }

    /// <summary>The types of a family document and the one it currently shows.</summary>
    public class FamilyManager
    {
        private readonly Document document;
        private readonly List<FamilyType> types;
        private FamilyType current;

        internal FamilyManager(Document document, IEnumerable<string> typeNames)
        {
            this.document = document;
            types = typeNames.Select(n => new FamilyType(n)).ToList();
            current = types.FirstOrDefault();
        }

        public FamilyTypeSet Types => new FamilyTypeSet(types);

        public FamilyType CurrentType
        {
            get => current;
            set
            {
                if (value == null || !types.Contains(value)) throw new ArgumentException("The type is not a type of this family.");
                document.RequireTransaction();
                var old = current;
                document.current.undo.Add(() => current = old);
                current = value;
            }
        }
    }

    public class FamilyType
    {
        internal FamilyType(string name) { Name = name; }

        public string Name { get; }
    }

    public class FamilyTypeSet : System.Collections.IEnumerable
    {
        private readonly List<FamilyType> items;

        internal FamilyTypeSet(IEnumerable<FamilyType> types) { items = types.ToList(); }

        public int Size => items.Count;

        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}

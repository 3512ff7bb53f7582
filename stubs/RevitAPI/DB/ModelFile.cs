// The stand-in's own model format (not a Revit format): an XML file that lists the elements of a
// document with their class, category, name, type, level, parameters, stored add-in data and
// class-specific geometry. The README describes it. Lengths are in Revit's internal unit, feet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    internal static partial class ModelFile
    {
        private static Dictionary<string, Type> classes;

        private static Type ClassOf(string name)
        {
            if (classes == null)
            {
                classes = new Dictionary<string, Type>();
                Type[] types;
                // A type that derives from WPF (PreviewControl) cannot load under Mono; the element
                // classes are among the types that do.
                try { types = typeof(Element).Assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if (t.Namespace != null && t.Namespace.StartsWith("Autodesk.Revit.DB") && typeof(Element).IsAssignableFrom(t) && !t.IsAbstract
                        && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        classes[t.Name] = t;
            }
            if (!classes.TryGetValue(name ?? "Element", out Type type))
                throw new FormatException($"The model file names an unknown element class '{name}'.");
            return type;
        }

        internal static double D(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        internal static string F(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        internal static double Attr(XElement node, string name, double fallback)
        {
            var a = node.Attribute(name);
            return a == null ? fallback : D(a.Value);
        }

        internal static ElementId IdAttr(XElement node, string name)
        {
            var a = node.Attribute(name);
            return a == null ? ElementId.InvalidElementId : new ElementId(int.Parse(a.Value, CultureInfo.InvariantCulture));
        }

        internal static BuiltInCategory ParseCategory(string text)
        {
            if (int.TryParse(text, out int n)) return (BuiltInCategory)n;
            return (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), text);
        }

        public static void Read(Document doc, XElement root)
        {
            doc.loading = true;
            try
            {
                foreach (var c in root.Elements("Category"))
                    doc.Settings.Categories.GetOrAdd(ParseCategory((string)c.Attribute("bic")), (string)c.Attribute("name"));
                foreach (var node in root.Elements("Element"))
                    doc.AddElement(ReadElement(doc, node));
                if (doc.ProjectInformation == null)
                {
                    var info = new ProjectInfo();
                    info.Category = doc.Settings.Categories.GetOrAdd(BuiltInCategory.OST_ProjectInformation);
                    info.SetNameSilently("Project Information");
                    doc.AddElement(info);
                }
                doc.nextId = Math.Max(doc.nextId, (int?)root.Attribute("nextId") ?? 0);
                // Class-specific data may refer to other elements: it is read once all exist.
                foreach (var node in root.Elements("Element"))
                    doc.GetElement(IdAttr(node, "id")).ReadData(node);
            }
            finally
            {
                doc.loading = false;
            }
        }

        private static Element ReadElement(Document doc, XElement node)
        {
            var type = ClassOf((string)node.Attribute("class"));
            var e = (Element)Activator.CreateInstance(type, true);
            e.Document = doc;
            e.Id = IdAttr(node, "id");
            if (e.Id == ElementId.InvalidElementId) throw new FormatException("An element of the model file has no id.");
            e.SetNameSilently((string)node.Attribute("name"));
            var cat = (string)node.Attribute("category");
            if (cat != null) e.Category = doc.Settings.Categories.GetOrAdd(ParseCategory(cat));
            e.typeId = IdAttr(node, "type");
            e.levelId = IdAttr(node, "level");
            if (e is ElementType et) et.FamilyName = (string)node.Attribute("family") ?? "";
            foreach (var p in node.Elements("Param"))
            {
                var storage = (StorageType)Enum.Parse(typeof(StorageType), (string)p.Attribute("storage") ?? "String");
                var bipText = (string)p.Attribute("builtin");
                var bip = bipText == null ? BuiltInParameter.INVALID : (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), bipText);
                var name = (string)p.Attribute("name") ?? bipText;
                object value = null;
                if (p.Attribute("null") == null)
                {
                    switch (storage)
                    {
                        case StorageType.Double: value = D(p.Value); break;
                        case StorageType.Integer: value = int.Parse(p.Value, CultureInfo.InvariantCulture); break;
                        case StorageType.ElementId: value = new ElementId(int.Parse(p.Value, CultureInfo.InvariantCulture)); break;
                        case StorageType.String: value = p.Value; break;
                    }
                }
                e.AddParameter(name, bip, storage, value, (bool?)p.Attribute("readonly") ?? false);
            }
            e.ReadCommon(node);
            foreach (var en in node.Elements("Entity"))
            {
                var fields = en.Elements("Field").Select(f => ((string)f.Attribute("name"), TypeOf((string)f.Attribute("type")))).ToList();
                var schema = Schema.Register(Guid.Parse((string)en.Attribute("schema")), (string)en.Attribute("name") ?? "", fields);
                var entity = new Entity(schema);
                foreach (var f in en.Elements("Field"))
                    entity.values[(string)f.Attribute("name")] = Entity.Parse(TypeOf((string)f.Attribute("type")), f.Value);
                e.entities[schema.GUID] = entity;
            }
            return e;
        }

        private static Type TypeOf(string name)
        {
            switch (name)
            {
                case "Int32": return typeof(int);
                case "Double": return typeof(double);
                case "Boolean": return typeof(bool);
                default: return typeof(string);
            }
        }

        public static XElement WriteElement(Element e)
        {
            var node = new XElement("Element",
                new XAttribute("id", e.Id.IntegerValue),
                new XAttribute("class", e.GetType().Name));
            if (!string.IsNullOrEmpty(e.OwnName)) node.Add(new XAttribute("name", e.OwnName));
            if (e.Category != null) node.Add(new XAttribute("category", e.Category.BuiltInCategory.ToString()));
            if (e.typeId != ElementId.InvalidElementId) node.Add(new XAttribute("type", e.typeId.IntegerValue));
            if (e.levelId != ElementId.InvalidElementId) node.Add(new XAttribute("level", e.levelId.IntegerValue));
            if (e is ElementType et && !string.IsNullOrEmpty(et.FamilyName)) node.Add(new XAttribute("family", et.FamilyName));
            foreach (var p in e.parameterList)
            {
                var pn = new XElement("Param", new XAttribute("name", p.Definition.Name), new XAttribute("storage", p.StorageType.ToString()));
                if (p.BuiltIn != BuiltInParameter.INVALID) pn.Add(new XAttribute("builtin", p.BuiltIn.ToString()));
                if (p.IsReadOnly) pn.Add(new XAttribute("readonly", "true"));
                var v = p.RawValue;
                if (v == null) pn.Add(new XAttribute("null", "true"));
                else pn.Value = v is double d ? F(d) : v is ElementId id ? id.IntegerValue.ToString(CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
                node.Add(pn);
            }
            foreach (var entity in e.entities.Values)
            {
                var en = new XElement("Entity", new XAttribute("schema", entity.Schema.GUID.ToString()), new XAttribute("name", entity.Schema.SchemaName));
                foreach (var kv in entity.values)
                    en.Add(new XElement("Field", new XAttribute("name", kv.Key), new XAttribute("type", kv.Value.GetType().Name), Entity.Format(kv.Value)));
                node.Add(en);
            }
            e.WriteCommon(node);
            e.WriteData(node);
            return node;
        }

        public static XElement Write(Document doc)
        {
            var root = new XElement("RevitModel", new XAttribute("title", doc.Title), new XAttribute("nextId", doc.nextId));
            foreach (Category c in doc.Settings.Categories)
                if (c.Name != c.BuiltInCategory.ToString().Replace("OST_", ""))
                    root.Add(new XElement("Category", new XAttribute("bic", c.BuiltInCategory.ToString()), new XAttribute("name", c.Name)));
            foreach (var e in doc.elements.Values)
                root.Add(WriteElement(e));
            return root;
        }

        public static void Write(Document doc, string path)
        {
            new XDocument(Write(doc)).Save(path);
        }

        /// <summary>A copy of an element through its model-file form.</summary>
        public static Element Clone(Element source)
        {
            var node = WriteElement(source);
            var copy = ReadElement(source.Document, node);
            bool was = source.Document.loading;
            source.Document.loading = true;
            try { copy.ReadData(node); }
            finally { source.Document.loading = was; }
            return copy;
        }
    }
}

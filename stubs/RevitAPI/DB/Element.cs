// Stand-in for Autodesk.Revit.DB.Element and ElementType (Revit API): an element of a model file with
// an id, a category, a name, a type, a level and parameters; every change goes through the
// document's open transaction, so a rollback undoes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class Element : IDisposable
    {
        private string name = "";
        internal readonly List<Parameter> parameterList = new List<Parameter>();
        internal readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal ElementId typeId = ElementId.InvalidElementId;
        internal ElementId levelId = ElementId.InvalidElementId;

        public Document Document { get; internal set; }

        public ElementId Id { get; internal set; }

        public string UniqueId { get; internal set; }

        public Category Category { get; internal set; }

        public bool IsValidObject { get; internal set; } = true;

        /// <summary>The element's name; an instance without a name of its own has its type's name.</summary>
        public virtual string Name
        {
            get => name.Length > 0 || this is ElementType ? name : Document?.GetElement(typeId)?.Name ?? name;
            set
            {
                if (value == name) return;
                string old = name;
                Document?.Change(this, () => name = old, "Name");
                name = value;
            }
        }

        internal void SetNameSilently(string value) => name = value ?? "";

        internal string OwnName => name;

        public ElementId LevelId => levelId;

        public ElementId GetTypeId() => typeId;

        public void ChangeTypeId(ElementId newTypeId)
        {
            ElementId old = typeId;
            Document?.Change(this, () => typeId = old, "Type");
            typeId = newTypeId;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameterList.FirstOrDefault(p => p.BuiltIn == parameterId);

        public Parameter LookupParameter(string name) =>
            parameterList.FirstOrDefault(p => p.Definition.Name == name);

        /// <summary>Adds a parameter to the element (the stand-in's way to build elements in code).</summary>
        internal Parameter AddParameter(string paramName, BuiltInParameter builtIn, StorageType storage, object value, bool readOnly = false)
        {
            var p = new Parameter(this, paramName, builtIn, storage, value, readOnly);
            parameterList.Add(p);
            return p;
        }

        public Entity GetEntity(Schema schema)
        {
            return entities.TryGetValue(schema.GUID, out Entity e) ? e.Copy() : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            Guid key = entity.Schema.GUID;
            entities.TryGetValue(key, out Entity old);
            Document?.Change(this, () => { if (old == null) entities.Remove(key); else entities[key] = old; }, "Entity");
            entities[key] = entity.Copy();
        }

        /// <summary>True when deleting the element with this id deletes this element too (its
        /// type or its level).</summary>
        internal virtual bool DependsOn(ElementId id) => typeId == id || levelId == id;

        /// <summary>Reads the class-specific part of the element from its model-file node.</summary>
        internal virtual void ReadData(XElement node) { }

        /// <summary>Writes the class-specific part of the element back to its model-file node.</summary>
        internal virtual void WriteData(XElement node) { }

        public void Dispose() { }

        public override string ToString() => $"{GetType().Name} {Id} {Name}";
    }

    public class ElementType : Element
    {
        public string FamilyName { get; internal set; } = "";

        public virtual ElementType Duplicate(string name)
        {
            return Document.DuplicateElement(this, name) as ElementType;
        }

        /// <summary>The stand-in has no renderer: the preview is a blank image of the asked size.</summary>
        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size) =>
            new System.Drawing.Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
    }

    /// <summary>The project information element; the add-in's stored data hangs on it.</summary>
    public class ProjectInfo : Element
    {
    }
}

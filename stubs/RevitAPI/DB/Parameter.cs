// Stand-in for Autodesk.Revit.DB.Parameter and Definition (Revit API): a named value
// of an element, with its storage type; setting it goes through the document's transaction.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public enum StorageType
    {
        Integer,
        Double,
        String,
        ElementId
    }

    public class Definition
    {
        internal Definition(string name) { Name = name; }

        public string Name { get; }
    }

    public class Parameter
    {
        private object value;

        internal Parameter(Element owner, string name, BuiltInParameter builtIn, StorageType storage, object value, bool readOnly)
        {
            Element = owner;
            Definition = new Definition(name);
            BuiltIn = builtIn;
            StorageType = storage;
            IsReadOnly = readOnly;
            this.value = value;
        }

        public Element Element { get; }

        public Definition Definition { get; }

        internal BuiltInParameter BuiltIn { get; }

        public StorageType StorageType { get; }

        public bool IsReadOnly { get; internal set; }

        public double AsDouble() => StorageType == StorageType.Double && value != null ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0.0;

        public int AsInteger() => StorageType == StorageType.Integer && value != null ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;

        public string AsString() => StorageType == StorageType.String ? value as string : null;

        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (value as ElementId ?? ElementId.InvalidElementId) : ElementId.InvalidElementId;

        /// <summary>
        /// This stub has no Set(double) overload, unlike Revit's Parameter, which has one, so a
        /// parameter that holds a Double cannot be changed through Set here.
        /// </summary>
        public bool Set(int v) => Assign(StorageType.Integer, v);

        public bool Set(string v) => Assign(StorageType.String, v);

        public bool Set(ElementId v) => Assign(StorageType.ElementId, v);

        private bool Assign(StorageType storage, object v)
        {
            if (storage != StorageType)
                throw new ArgumentException($"The parameter {Definition.Name} holds {StorageType}, not {storage}.");
            if (IsReadOnly)
                throw new InvalidOperationException($"The parameter {Definition.Name} is read-only.");
            object old = value;
            Element?.Document?.Change(Element, () => value = old, ChangeKey);
            value = v;
            return true;
        }

        /// <summary>How a change of this parameter is recorded: the built-in name, else the parameter name.</summary>
        internal string ChangeKey => BuiltIn != BuiltInParameter.INVALID ? BuiltIn.ToString() : Definition.Name;

        internal object RawValue => value;
    }
}

// Stand-in for Autodesk.Revit.DB.ElementId (Revit API): a plain integer id.
namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }

        public ElementId(BuiltInCategory category) : this((int)category) { }

        public ElementId(BuiltInParameter parameter) : this((int)parameter) { }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public static bool operator ==(ElementId a, ElementId b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.IntegerValue == b.IntegerValue;
        }

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;

        public override string ToString() => IntegerValue.ToString();
    }
}

// Stand-in for Autodesk.Revit.DB.Structure (Revit API): structural enums.
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
        Beam,
        Brace,
        Column,
        Footing,
        UnknownFraming
    }
}

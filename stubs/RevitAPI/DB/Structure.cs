// Stand-in for Autodesk.Revit.DB.Structure (Revit API): structural enums (the kinds of structural
// instances, and how a framing member's section sits on its location line).
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
        Beam,
        Brace,
        Column,
        Footing
    }

    public enum YJustification
    {
        Left = 0,
        Center = 1,
        Origin = 2,
        Right = 3
    }

    public enum ZJustification
    {
        Top = 0,
        Center = 1,
        Origin = 2,
        Bottom = 3
    }

    public enum YZJustificationOption
    {
        Uniform = 0,
        Independent = 1
    }
}

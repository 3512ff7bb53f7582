// Stand-in for the default of Autodesk.AutoCAD.Geometry.Tolerance.Global (AutoCAD geometry): two
// points are equal within 1e-10, two unit vectors within 1e-12.
namespace Autodesk.AutoCAD.Geometry
{
    internal static class Tolerance
    {
        public const double EqualPoint = 1e-10;

        public const double EqualVector = 1e-12;
    }
}

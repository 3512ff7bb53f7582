/*
 * Declares plain data types for grid axes: an axis kind, a grid arrangement kind, an axis entry
 * with a name, distance and position, and a pair of Revit grids.
 */
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public enum AxisType
    {
        eNone,
        eLineAxis,
        ePolarAxis
    }

    public enum GridArrayType
    {
        eParalle,
        eIntersection
    }

    public struct AxisDataItem
    {
        public string axisName;
        public double distance;
        public int axisNoPos;
    }

 
    public struct AxisGene
    {
        public Grid paralleGrid;
        public Grid intersectGrid;
    }
}

/*
 * Bundles a family instance with two transforms; it holds data and no logic.
 */
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public class InstanceTransformInfo
    {
        public FamilyInstance Instance { get; set; }
        public Transform PosOffsetMat { get; set; }
        public Transform PreOffsetMat { get; set; }
    }
}

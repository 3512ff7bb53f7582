/*
 * Reports a wall whose wall type has no material on its first core layer, for manual repair.
 */
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;

namespace ModelCheck
{
    class WallMaterialIsNullChecker : ElementChecker
    {
        public WallMaterialIsNullChecker(RevitData data) : base(data) { }
        public override CheckResult Check(Element element)
        {
            string gldType = RevitController.GetNORMERIXType(element, curData);
            Wall w = element as Wall;
            // Non-walls are never checked; a wall type with no compound structure is also skipped.
            if (w == null) return null;
            WallType type = w.WallType;
            CompoundStructure st = type.GetCompoundStructure();
            if (st == null) return null;
            int index = st.GetFirstCoreLayerIndex();
            ElementId id = st.GetMaterialId(index);
            // A material id equal to InvalidElementId means the core layer has no material
            // assigned; any real material id ends the check with null.
            if (id.IntegerValue != ElementId.InvalidElementId.IntegerValue) return null;
            CheckResult result = new CheckResult();
            result.CheckKind = CheckKind;
            result.CurElement = element.Id.IntegerValue;
            result.State = RepairState.Manual;
            result.NORMERIXType = gldType;
            result.Perfect = false;
            result.Content = CheckKindUtil.ToString(CheckKind);
            result.Descript = ErrInfo(result, "无结构材质信息");
            return result;
        }
        public override CheckKind CheckKind { get { return CheckKind.WallMaterialIsNull; } }
    }
}

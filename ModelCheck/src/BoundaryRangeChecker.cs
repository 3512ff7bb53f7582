/*
 * Flags door and window elements whose type width or host thickness goes beyond 100000 mm. Check
 * first filters by the element's NORMERIX type. For family instances it then reads the symbol's
 * parameters, converting them to millimetres. It builds a manual-repair result only when a limit
 * is exceeded.
 */
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;
using RevitGeometryUtil;
using System.Linq;

namespace ModelCheck
{
    class BoundaryRangeChecker : ElementChecker
    {
        /// <summary>
        /// These are the type names this checker applies to, compared ignoring case; any other
        /// NORMERIX type makes Check return null at once.
        /// </summary>
        string[] OPENNING = new string[] { "门", "窗" };

        public BoundaryRangeChecker(RevitData data) : base(data)
        {
        }

        public override CheckResult Check(Element element)
        {
            string normerixType = RevitController.GetNORMERIXType(element, curData);
            if (!OPENNING.ToList<string>().Exists(e => string.Compare(e, normerixType, true) == 0))
            {
                return null;
            }
            // isOutRange stays false for elements that are not a FamilyInstance, so those never
            // produce a result.
            bool isOutRange = false; double value = 0;
            FamilyInstance instance = element as FamilyInstance;
            if (instance != null)
            {
                Parameter param = instance.Symbol.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
                if (param != null)
                {
                    // The parameter comes in Revit internal units and is converted to millimetres
                    // before the comparison with 100000; for example a width of 1200 mm passes,
                    // while 150000 mm sets isOutRange.
                    value = UnitConverter.CovertFromAPI(param.AsDouble(), "Millimeters");
                    if (MathUtil.CompareValue(value, 100000) == 1)
                    {
                        isOutRange = true;
                    }
                }
                // Thickness is read only when the width did not already exceed the limit.
                if (!isOutRange)
                {
                    Parameter param2 = instance.Symbol.get_Parameter(BuiltInParameter.HOST_THICKNESS);
                    if (param2 != null)
                    {
                        value = UnitConverter.CovertFromAPI(param2.AsDouble(), "Millimeters");
                        if (MathUtil.CompareValue(value, 100000) == 1)
                        {
                            isOutRange = true;
                        }
                    }
                }
            }

            if (isOutRange)
            {
                // The result is marked not Perfect with Manual state, so a later Update call
                // re-runs Check on this element.
                CheckResult result = new CheckResult();
                result.NORMERIXType = normerixType;
                result.CurElement = element.Id.IntegerValue;
                result.CheckKind = CheckKind;
                result.Content = CheckKindUtil.ToString(CheckKind);
                result.Descript = ErrInfo(result, "宽度超出限值100000mm，请修改尺寸");
                result.State = RepairState.Manual;
                result.Perfect = false;
                return result;
            }
            else
                return null;
        }

        public override CheckKind CheckKind
        {
            get
            {
                return CheckKind.BoundaryRange;
            }
        }
    }
}

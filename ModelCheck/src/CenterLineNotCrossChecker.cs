/*
 * Checker tied to the CenterLineNotCross kind through its CheckKind override; its Check returns
 * null for every element.
 */
using Autodesk.Revit.DB;

namespace ModelCheck
{
    class CenterLineNotCrossChecker : ElementChecker
    {
        public CenterLineNotCrossChecker()
        {

        }

        public override CheckResult Check(Element element)
        {
            return null;
        }

        public override CheckKind CheckKind
        {
            get
            {
                return CheckKind.CenterLineNotCross;
            }
        }
    }
}

/*
 * Checker tied to the ContinuousBeamException kind through its CheckKind override; its Check
 * returns null for every element passed in.
 */
using Autodesk.Revit.DB;

namespace ModelCheck
{
    class ContinuousBeamExceptionChecker : ElementChecker
    {
        public ContinuousBeamExceptionChecker()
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
                return CheckKind.ContinuousBeamException;
            }
        }
    }
}

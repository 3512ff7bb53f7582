/*
 * Checker tied to the NotSplitAsFloor kind through its CheckKind override; its Check returns null
 * for any element.
 */
using Autodesk.Revit.DB;

namespace ModelCheck
{
    class NotSplitAsFloorChecker : ElementChecker
    {
        public NotSplitAsFloorChecker()
        {

        }

        public virtual CheckResult Check(Element element)
        {
            return null;
        }

        public override CheckKind CheckKind
        {
            get
            {
                return CheckKind.NotSplitAsFloor;
            }
        }
    }
}

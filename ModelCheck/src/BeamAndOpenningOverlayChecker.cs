/*
 * Checker tied to the BeamAndOpenningOverlay kind through its CheckKind override; its Check method
 * returns null for whatever element it is given.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;

namespace ModelCheck
{
    class BeamAndOpenningOverlayChecker : ElementChecker
    {
        public BeamAndOpenningOverlayChecker()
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
                return CheckKind.BeamAndOpenningOverlay;
            }
        }
    }
}

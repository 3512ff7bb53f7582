/*
 * Checker for CheckKind.SectionDisplace whose Check always returns null, so it never reports
 * anything.
 */
using Autodesk.Revit.DB;

namespace ModelCheck
{
	internal class SectionDisplaceChecker : ElementChecker
	{
		public SectionDisplaceChecker() { }
		public override CheckResult Check(Element element)
		{
			return null;
		}
        public override CheckKind CheckKind { get { return CheckKind.SectionDisplace; } }
	}
}

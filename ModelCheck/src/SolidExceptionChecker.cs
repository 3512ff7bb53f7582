/*
 * Checker for CheckKind.SolidException whose Check always returns null, so it never reports
 * anything.
 */
using Autodesk.Revit.DB;

namespace ModelCheck
{
	internal class SolidExceptionChecker : ElementChecker
	{
		public SolidExceptionChecker() { }
		public override CheckResult Check(Element element)
		{
			return null;
		}

        public override CheckKind CheckKind { get { return CheckKind.SolidException; } }
	}
}

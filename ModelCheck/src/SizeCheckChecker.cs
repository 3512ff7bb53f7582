/*
 * Checker for CheckKind.SizeCheck whose Check always returns null, so it never reports anything.
 */
using Autodesk.Revit.DB;

namespace ModelCheck
{
	internal class SizeCheckChecker : ElementChecker
	{
		public SizeCheckChecker() { }
		public override CheckResult Check(Element element)
		{
			return null;
		}
        public override CheckKind CheckKind { get { return CheckKind.SizeCheck; } }
	}
}

/*
 * Checker for CheckKind.SumpAndFoundation whose Check always returns null, so it never reports
 * anything.
 */
using Autodesk.Revit.DB;

namespace ModelCheck
{
	internal class SumpAndFoundationChecker : ElementChecker
	{
		public SumpAndFoundationChecker() { }
		public override CheckResult Check(Element element)
		{
			return null;
		}
		public override CheckKind CheckKind { get { return CheckKind.SumpAndFoundation; } }
	}
}

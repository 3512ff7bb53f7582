/*
 * Registers a checker for the ConnectorInfoLost check kind on the shared RevitData given to
 * ElementChecker; its Check returns null for any element, so it reports nothing.
 */
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;

namespace ModelCheck.Checker
{
    /// <summary>
    /// 设备连接件信息丢失
    /// </summary>
    class ConnectorInfoLostChecker : ElementChecker
    {
        public ConnectorInfoLostChecker(RevitData data)
            : base(data)
        {
        }

        public override CheckResult Check(Element element)
        {
            return null;
        }

        public override CheckKind CheckKind
        {
            get { return CheckKind.ConnectorInfoLost; }
        }
    }
}

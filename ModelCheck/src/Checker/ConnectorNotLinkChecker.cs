/*
 * Reports devices that have no pipe linked through their connectors. Check keeps only elements
 * whose NORMERIX type is on the device name list, compared ignoring case. It collects what is
 * connected by connector and returns a manual-repair CheckResult when no MEP curve is among them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Revit2GFCCore;
using Revit2GFCModel;

namespace ModelCheck.Checker
{
    /// <summary>
    /// 设备连接件没有连接管线
    /// </summary>
    class ConnectorNotLinkChecker : ElementChecker
    {
        public ConnectorNotLinkChecker(RevitData data) : base(data)
        {
        }

        public override CheckResult Check(Element element)
        {
            CheckResult checkResult = null;

            string gldType = RevitController.GetNORMERIXType(element, curData);
            if (string.IsNullOrEmpty(gldType))
            {
                return null;
            }

            // 过滤构件
            if (!EdoCommonOperation.DeviceNames.Exists(name => (string.Compare(name, gldType, StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return null;
            }

            // 检查项
            var dictIncPipe = new HashSet<MEPCurve>(ElementComparer.Comparer); // 如果有多根，则它们共线
            var dictIncPart = new HashSet<FamilyInstance>(ElementComparer.Comparer);
            var dictIncDevOrAcc = new HashSet<FamilyInstance>(ElementComparer.Comparer);

            // Only connector links are gathered here, so a pipe that merely passes through the
            // device body does not count as a connection.
            EdoCommonOperation.GetConnectedEdoByConnector(curData, element, ref dictIncPipe, ref dictIncPart, ref dictIncDevOrAcc);

            // Any connected pipe, even one, clears the element; entries in the part and device
            // sets do not.
            if (dictIncPipe.Count > 0)
            {
                return null;
            }

            checkResult = new CheckResult();
            checkResult.NORMERIXType = gldType;
            checkResult.State = RepairState.Manual;
            checkResult.Perfect = false;
            checkResult.CurElement = element.Id.IntegerValue;
            checkResult.CheckKind = this.CheckKind;
            checkResult.Content = CheckKindUtil.ToString(this.CheckKind);
            checkResult.Descript = ErrInfo(checkResult, "连接点没有连接管线");

            return checkResult;
        }

        public override CheckKind CheckKind
        {
            get
            {
                return CheckKind.ConnectorNotLink;
            }
        }
    }
}

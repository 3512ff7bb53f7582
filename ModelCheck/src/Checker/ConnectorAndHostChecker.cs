/*
 * Flags attachment-type elements that are not connected to any pipe or duct curve. Check first
 * resolves the element's type and skips any element whose type is empty or not in the attachment
 * list. It then gathers connected curves through connectors and through body intersection into
 * shared sets. It returns a manual-repair result only when no curve was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCCore;

namespace ModelCheck.Checker
{
    /// <summary>
    /// 通用构件主体链接性检查
    /// </summary>
    class ConnectorAndHostChecker : ElementChecker
    {
        /// <summary>
        /// 常规构件主体链接性检查
        /// </summary>
        /// <param name="data">RevitData</param>
        public ConnectorAndHostChecker(RevitData data) : base(data)
        {
        }

        /// <summary>
        /// 枚举实例
        /// </summary>
        public override CheckKind CheckKind
        {
            get
            {
                return ModelCheck.CheckKind.ConnectorAndHost;
            }
        }

        /// <summary>
        /// 逐个检查
        /// </summary>
        /// <param name="element">需要检查的Revit构件</param>
        /// <returns>检查结果</returns>
        override public CheckResult Check(Element element)
        {
            // Null means the element passed or was not checked, so callers get a result object
            // only for a failure.
            CheckResult result = null;

            // 获取构件类型
            string normerixType = RevitController.GetNORMERIXType(element, curData);

            // 如果类型为空或不在附属构件列表之中，则不做检查
            if (string.IsNullOrEmpty(normerixType) ||
                    !EdoCommonOperation.AttachmentNames.Exists(e => string.Compare(e, normerixType, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return result;
            }

            // 检查通过接口连接或者和主体自动连接
            HashSet<MEPCurve> connectedPipes = new HashSet<MEPCurve>(ElementComparer.Comparer);
            // The sets share ElementComparer, so an element found by both lookups below is counted
            // once.
            HashSet<FamilyInstance> onFamilyInstances = new HashSet<FamilyInstance>(ElementComparer.Comparer);
            HashSet<FamilyInstance> connectedConnectors = new HashSet<FamilyInstance>(ElementComparer.Comparer);

            EdoCommonOperation.GetConnectedEdoByConnector(curData, element, ref connectedPipes, ref onFamilyInstances, ref connectedConnectors);
            // Runs after the connector lookup and adds to the same sets. Only connectedPipes
            // decides the outcome; the family-instance sets are not read here.
            EdoCommonOperation.GetConnectedEdoByBodyIntersect(curData, element, ref connectedPipes, ref connectedConnectors);

            if (connectedPipes.Count <= 0)
            {
                result = new CheckResult();
                result.NORMERIXType = normerixType;
                result.State = RepairState.Manual;
                result.Perfect = false;
                result.CurElement = element.Id.IntegerValue;
                result.CheckKind = this.CheckKind;
                result.Content = CheckKindUtil.ToString(this.CheckKind);
                result.Descript = ErrInfo(result, "无主体");
            }
            return result;
        }
    }
}

/*
 * Finds elements on the host name list that overlap another element of the same NORMERIX type, and
 * removes the extras on repair. Check passes the ids of every element of that type to
 * GetRelationElement, which keeps the intersecting, outline-overlapping, parallel ones. A
 * non-empty list becomes an auto-repair result holding those ids. Update reruns the search on the
 * stored ids to see whether the overlap is gone. Repair hands the stored relations to
 * GetDelElements and deletes the elements it selects.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;
using RevitGeometryUtil;
using System;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace ModelCheck.Checker
{
    /// <summary>
    /// 重叠管道（水路分支设备，管道附件）
    /// </summary>
    public class PipeOverlayChecker : ElementChecker
    {
        public PipeOverlayChecker(RevitData data)
            : base(data)
        {
        }

        /// <summary>
        /// Filters the candidate ids down to overlaps. It keeps those that intersect
        /// designatedElement, drops designatedElement itself, drops any for which CompareOutline
        /// returns -1, and keeps only those whose location curve is parallel to its own. A
        /// candidate is never kept when either location curve is missing. Returns null only when
        /// the intersection query returns null.
        /// </summary>
        private ICollection<ElementId> GetRelationElement(Element designatedElement, IList<ElementId> elementIds)
        {
            IList<Element> intersectedElements = EdoCommonOperation.GetIntersectedElement(curDoc, designatedElement, elementIds, true);
            if (null == intersectedElements)
            {
                return null;
            }

            IList<ElementId> ret = new List<ElementId>();
            foreach (var intersectedElement in intersectedElements)
            {
                if (intersectedElement.Id.IntegerValue == designatedElement.Id.IntegerValue)
                {
                    continue;
                }

                //  和一个外接盒计算重叠率
                int ret2 = EdoCommonOperation.CompareOutline(designatedElement, intersectedElement);
                if (-1 == ret2)
                {
                    continue;
                }

                // 方向相同
                Curve curve1 = EdoCommonOperation.GetLocationCurve(intersectedElement);
                Curve curve2 = EdoCommonOperation.GetLocationCurve(designatedElement);
                if (null != curve1 && null != curve2)
                {
                    if (!GeometryUtil.IsParallel(curve1, curve2))
                    {
                        continue;
                    }
                    
                    ret.Add(intersectedElement.Id);
                }
            }

            return ret;
        }

        public override CheckResult Check(Element element)
        {
            CheckResult checkResult = null;

            string gldType = RevitController.GetNORMERIXType(element, curData);
            if (string.IsNullOrEmpty(gldType))
            {
                return checkResult;
            }

            // 过滤构件
            if (EdoCommonOperation.HostNames.Exists(name => (string.Compare(name, gldType, StringComparison.OrdinalIgnoreCase) == 0)))
            {
                // The candidate list includes the element itself; GetRelationElement skips it by
                // id.
                var elements = RevitController.FilterElementByNORMERIXType(gldType, curData);
                List<ElementId> lstId = new List<ElementId>();
                foreach (var item in elements)
                {
                    lstId.Add(item.Id);
                }

                var ret = this.GetRelationElement(element, lstId);
                if (null != ret && ret.Count > 0)
                {
                    checkResult = new CheckResult();
                    checkResult.CheckKind = this.CheckKind;
                    checkResult.AddRange(ret);
                    checkResult.Content = CheckKindUtil.ToString(this.CheckKind);
                    checkResult.CurElement = element.Id.IntegerValue;
                    checkResult.NORMERIXType = gldType;
                    checkResult.State = RepairState.Auto;
                    checkResult.Perfect = false;
                    checkResult.Descript = ErrInfo(checkResult, "重叠");
                }
            }

            return checkResult;
        }

        /// <summary>
        /// Returns true when the issue counts as resolved. That covers a result already marked
        /// Perfect and a current element whose stored relation ids no longer yield any overlap. It
        /// also covers an element no longer in the document, which additionally marks the result as
        /// not locatable.
        /// </summary>
        public override bool Update(CheckResult result)
        {
            if (result.Perfect)
            {
                return true;
            }

            bool isOverlay = false;
            Element curElement = curDoc.GetElement(new ElementId(result.CurElement));
            if (null != curElement)
            {
                var resultList = this.GetRelationElement(curElement, result.RelationIDs());
                if (null == resultList || 0 == resultList.Count)
                {
                    isOverlay = true;
                }
            }
            else
            {
                result.CanLocation = false;
                isOverlay = true;
            }

            return isOverlay;
        }

        public override bool Repair(CheckResult result)
        {
            bool repaired = false;
            // Without stored relations there is nothing to compare against, so the repair reports
            // failure.
            if (result.Relations.Count < 1)
            {
                return false;
            }
            // 重叠图元
            Element curElement = curDoc.GetElement(new ElementId(result.CurElement));
            if (null != curElement)
            {
                List<Element> retElements = new List<Element>();
                foreach (var id in result.RelationIDs())
                {
                    Element element = curDoc.GetElement(id);
                    retElements.Add(element);
                }

                List<Element> resultAfter = null;
                // GetDelElements fills resultAfter with the elements chosen for deletion, and its
                // return value decides success. curDoc.Delete edits the model, so a Revit
                // transaction must be open when Repair runs.
                repaired = EdoCommonOperation.GetDelElements(curElement, retElements, ref resultAfter);
                if (resultAfter.Count > 0)
                {
                    foreach (var item in resultAfter)
                    {
                        curDoc.Delete(item.Id);
                    }
                }
            }
            else
            {
                result.CanLocation = false;
                repaired = true;
            }

            // A successful repair, including a vanished current element, marks the result Perfect,
            // so later Update calls return true at once.
            if (repaired)
            {
                result.Perfect = true;
            }

            return repaired;
        }

        public override CheckKind CheckKind
        {
            get { return CheckKind.PipeOverlay; }
        }
    }
}

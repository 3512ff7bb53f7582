/*
 * Flags equipment attachments whose connections look broken. Check keeps elements whose NORMERIX
 * type is on the attachment name list. It gathers the pipes, parts and devices or accessories
 * linked to the element by connector or by body intersection. It then judges the linked pipes: two
 * or more pass only if some pair satisfies IsHostIntersect, exactly one passes, and none fails.
 * IsHostIntersect tries the real curves, then unbounded lines, then the stretched boxes from
 * GetExtendOutline. A failure becomes a manual-repair CheckResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;
using RevitGeometryUtil;

namespace ModelCheck.Checker
{
    /// <summary>
    /// 设备连接件丢失
    /// </summary>
    public class ConnectorLostChecker : ElementChecker
    {
        public ConnectorLostChecker(RevitData data)
            : base(data)
        {
        }

        /// <summary>
        /// Starts from the curve's bounding box and, for a straight location curve, shifts both box
        /// corners 1000 internal units forward and backward along the line direction, so the
        /// outline covers the line stretched at both ends. Returns null when there is no bounding
        /// box; a non-line curve gets the plain box.
        /// </summary>
        private Outline GetExtendOutline(MEPCurve mepCurve)
        {
            Outline result = null;
            BoundingBoxXYZ bb = mepCurve.get_BoundingBox(null);
            if (null != bb)
            {
                XYZ Min = bb.Min;
                XYZ Max = bb.Max;
                result = new Outline(Min, Max);
                // 沿着两端延伸出去
                Curve curve = EdoCommonOperation.GetLocationCurve(mepCurve);
                if (curve is Line)
                {
                    var line = curve as Line;
                    XYZ dir = line.Direction;
                    dir = dir.Normalize();

                    XYZ inlineShiftXYZ = Min + dir*1000;
                    result.AddPoint(inlineShiftXYZ);
                    inlineShiftXYZ = Min - dir * 1000;
                    result.AddPoint(inlineShiftXYZ);
                    inlineShiftXYZ = Max + dir * 1000;
                    result.AddPoint(inlineShiftXYZ);
                    inlineShiftXYZ = Max - dir * 1000;
                    result.AddPoint(inlineShiftXYZ);
                }
                
            }

            return result;
        }

        /// <summary>
        /// Pipes of different categories never match. Curves that already touch or overlap match at
        /// once. Disjoint, non-parallel curves match if their unbounded lines cross. Anything still
        /// unmatched, parallel pairs included, falls back to whether the extended outlines overlap
        /// within 1e-06. A null location curve on either side gives false.
        /// </summary>
        private bool IsHostIntersect(MEPCurve lhsMepCurve, MEPCurve rhsMepCurve)
        {
            if (lhsMepCurve.Category.Id.IntegerValue != rhsMepCurve.Category.Id.IntegerValue)
            {
                return false;
            }

            // 如果两个线没有相交，再检查延长之后是否相交
            bool rt = false;
            Curve lhsCurve = EdoCommonOperation.GetLocationCurve(lhsMepCurve);
            Curve rhsCurve = EdoCommonOperation.GetLocationCurve(rhsMepCurve);
            if ((null != lhsCurve) && (null != rhsCurve))
            {
                IntersectionResultArray pArr = null;
                SetComparisonResult pRes = lhsCurve.Intersect(rhsCurve, out pArr);
                if ((SetComparisonResult.Disjoint == pRes))
                {
                    bool bIsParallel = GeometryUtil.IsParallel(lhsCurve, rhsCurve);
                    if (!bIsParallel)
                    {
                        // Turning both curves into infinite lines lets two separated segments
                        // count as meeting where their extensions cross.
                        lhsCurve.MakeUnbound();
                        rhsCurve.MakeUnbound();

                        pRes = lhsCurve.Intersect(rhsCurve, out pArr);
                        if (!(SetComparisonResult.Disjoint == pRes))
                        {
                            rt = true;
                        }
                    }
                    
                    // 对直线做延长之后判断是否有交点
                    if (!rt)
                    {
                        Outline lOutline = GetExtendOutline(lhsMepCurve);
                        Outline rOutline = GetExtendOutline(rhsMepCurve);
                        if (null != lOutline && null != rOutline)
                        {
                            rt = lOutline.Intersects(rOutline, 1e-06);
                        }
                    }
                }
                else
                {
                    rt = true;
                }
            }

            return rt;
        }

        public override CheckResult Check(Element element)
        {
            CheckResult checkResult = null;

            // Elements with no NORMERIX type, or one outside the attachment name list (compared
            // ignoring case), produce no result.
            string gldType = RevitController.GetNORMERIXType(element, curData);
            if (string.IsNullOrEmpty(gldType))
            {
                return null;
            }

            // 过滤构件
            if (
                !EdoCommonOperation.GQIGenerateAttachmentNames.Exists(
                    name => (string.Compare(name, gldType, StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return null;
            }

            // 检查项
            var dictIncPipe = new HashSet<MEPCurve>(ElementComparer.Comparer); // 如果有多根，则它们共线
            var dictIncPart = new HashSet<FamilyInstance>(ElementComparer.Comparer);
            var dictIncDevOrAcc = new HashSet<FamilyInstance>(ElementComparer.Comparer);

            // Both collectors add into the same sets, and the element comparer stops an element
            // found both by connector and by intersection from being counted twice.
            EdoCommonOperation.GetConnectedEdoByConnector(curData, element, ref dictIncPipe, ref dictIncPart, ref dictIncDevOrAcc);
            EdoCommonOperation.GetConnectedEdoByBodyIntersect(curData, element, ref dictIncPipe, ref dictIncDevOrAcc);

            // 去除element本身
            if (dictIncDevOrAcc.Contains(element))
            {
                // The checked element can turn up in its own device/accessory set, so it is
                // removed there.
                dictIncDevOrAcc.Remove(element as FamilyInstance);
            }

            int cnt = dictIncPipe.Count;
            bool bOk = false;
            if (cnt >= 2)
            {
                // 如果存在n个管件连接，只要有一个管件没有丢失，就没有丢失，0 => n-1
                bool bCheckOK = false;
                // Tries each unordered pair once; for pipes A, B, C it tests A-B, A-C, then B-C,
                // stopping at the first pair IsHostIntersect accepts, which leaves bOk true.
                for (int i = 0; i < dictIncPipe.Count; ++i)
                {
                    if (bCheckOK)
                    {
                        break;
                    }
                    for (int j = i + 1; j < dictIncPipe.Count; ++j)
                    {
                        bOk = IsHostIntersect(dictIncPipe.ElementAt(i), dictIncPipe.ElementAt(j));
                        if (bOk)
                        {
                            bCheckOK = true;
                            break;
                        }
                    }
                }
            }
            else if (cnt == 1)
            {
                // A single connected pipe is accepted whether or not parts or devices are also
                // attached.
                if (dictIncDevOrAcc.Count > 0 || dictIncPart.Count > 0)
                {
                    bOk = true;
                }
                else
                {
                    bOk = true;
                }
            }

            // bOk is still false when no pipe is connected or no pipe pair matched; only then is a
            // result built.
            if (!bOk)
            {
                checkResult = new CheckResult();
                checkResult.NORMERIXType = gldType;
                checkResult.State = RepairState.Manual;
                checkResult.Perfect = false;
                checkResult.CurElement = element.Id.IntegerValue;
                checkResult.CheckKind = this.CheckKind;
                checkResult.Content = CheckKindUtil.ToString(this.CheckKind);
                checkResult.Descript = ErrInfo(checkResult, "丢失");
            }

            return checkResult;
        }

        public override CheckKind CheckKind
        {
            get
            {
                return CheckKind.ConnectorLost;
            }
        }
    }
}

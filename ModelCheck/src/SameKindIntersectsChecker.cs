/*
 * Finds elements of the same type keyword that partly overlap a given element and reports them for
 * manual repair. IsIntersectCheckNeeded decides from the keyword whether to check at all and which
 * IntersectCheckType to use. GetRelationElement takes intersecting elements, keeps those with
 * CompareOutline result -2, and then filters them by how their location curves relate. Check and
 * Update both pass that list through FilterRealIntersectElements before deciding.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Revit2GFCCore;
using Revit2GFCModel;
using RevitGeometryUtil;

namespace ModelCheck
{
	internal class SameKindIntersectsChecker : ElementChecker
	{
		public SameKindIntersectsChecker(RevitData data) : base(data) { }
		private IList<ElementId> GetRelationElement(Element designatedElement, IList<ElementId> elementIds, IntersectCheckType intersectType)
		{
			IList<Element> elements = EdoCommonOperation.GetIntersectedElement(curDoc, designatedElement, elementIds, false);
			// A null from the intersection helper is passed on as null rather than as an empty
			// list.
			if (elements == null) { return null; }

			IList<ElementId> intersectElementIds = new List<ElementId>();
			foreach (Element element in elements)
			{
				if (element.Id.IntegerValue == designatedElement.Id.IntegerValue) { continue; }
				int result = EdoCommonOperation.CompareOutline(designatedElement, element);
				// Only -2 is treated as a partial overlap; other outline results, including 0 for
				// full overlap, are skipped.
				if (-2 != result) continue;
				//两个构件之间的位置关系
				Curve selectElemCurve = EdoCommonOperation.GetLocationCurve(element);
				Curve curElemCurve = EdoCommonOperation.GetLocationCurve(designatedElement);
				switch (intersectType)
				{
					// Any partly overlapping candidate is reported, whatever its curves.
					case IntersectCheckType.IntersectCheck:
						intersectElementIds.Add(element.Id);
						break;
					// Both location curves must exist; if either is missing the candidate is not
					// reported.
					case IntersectCheckType.ParallelCheck:
						//都是使用location curve 比较的
						if (null != selectElemCurve && null != curElemCurve)
						{
							if (GeometryUtil.IsParallel(selectElemCurve, curElemCurve))
							{
								intersectElementIds.Add(element.Id);
							}
						}
						break;
					// Both curves must be straight Lines, so an arc on either side drops the
					// candidate. If either curve is missing, the candidate is reported only when
					// the designated element is a column family instance.
					case IntersectCheckType.PerpendicularCheck:
						//都是使用location curve 比较的
						if (null != selectElemCurve && null != curElemCurve)
						{
							Line selectElemLine = selectElemCurve as Line;
							Line curElemLine = curElemCurve as Line;
							if (null != selectElemLine && null != curElemLine)
							{
								if (GeometryUtil.IsPerpendicular(selectElemLine, curElemLine))
								{
									intersectElementIds.Add(element.Id);
								}
							}
						}
						else if (designatedElement is FamilyInstance)
						{
							//support family instance
							FamilyInstance fi = designatedElement as FamilyInstance;
							if (fi.StructuralType == StructuralType.Column)
							{
								intersectElementIds.Add(element.Id);
							}
						}
						break;
					// Parallel curves are reported, and when either curve is missing the candidate
					// is always reported.
					case IntersectCheckType.ParallelAndPerpendicularCheck:
						//都是使用location curve 比较的
						if (null != selectElemCurve && null != curElemCurve)
						{
							if (GeometryUtil.IsParallel(selectElemCurve, curElemCurve))
							{
								intersectElementIds.Add(element.Id);
							}
						}
						else
						{
							intersectElementIds.Add(element.Id);
						}
						break;
				}
			}
			return intersectElementIds;
		}
		public override CheckResult Check(Element element)
		{
			/*逻辑处理：
             *  1、首先，需要根据gld类型匹配到同类族；
             *  2、从同类族中寻找和designatedElement部分重叠的族
            */
			string gdlType = RevitController.GetNORMERIXType(element, curData);
			if (string.IsNullOrEmpty(gdlType)) return null;
			IntersectCheckType intersectType = IntersectCheckType.IntersectCheck;
			// intersectType keeps the IntersectCheck default unless the helper sets it through
			// ref.
			bool isIntersectCheck = EdoCommonOperation.IsIntersectCheckNeeded(gdlType, ref intersectType);
			if (!isIntersectCheck)
			{
				return null;
			}
			// Unlike SameKindInsideChecker, keywords listed as identical are not added here.
			List<Element> elements = RevitController.FilterElementByNORMERIXType(gdlType, curData);
			List<ElementId> ids = new List<ElementId>();
			foreach (Element el in elements) ids.Add(el.Id);

			IList<ElementId> relationElementIds = GetRelationElement(element, ids, intersectType);
			IList<ElementId> realRelationIds = EdoCommonOperation.FilterRealIntersectElements(curDoc, element, relationElementIds);
			if (realRelationIds == null || realRelationIds.Count < 1) return null;
			CheckResult result = new CheckResult();
			result.CheckKind = CheckKind;
			result.AddRange(realRelationIds);
			result.Content = CheckKindUtil.ToString(CheckKind);
			result.CurElement = element.Id.IntegerValue;
            result.NORMERIXType =  gdlType;
			// Manual because this checker defines no Repair of its own.
			result.State = RepairState.Manual;
			result.Perfect = false;
			result.Descript = ErrInfo(result, "部分重叠");
			return result;
		}
		/// <summary>
		/// Returns true when the result is already Perfect, when the stored keyword no longer needs
		/// an intersection check, when the element was deleted (which also clears CanLocation), or
		/// when none of the recorded ids still really intersects.
		/// </summary>
		public override bool Update(CheckResult result)
		{
			if (result.Perfect) { return true; }
			//刷新后判断是否无显示
			IntersectCheckType intersectType = IntersectCheckType.IntersectCheck;
			// The check type is read again from the stored NORMERIXType, so Update tests with the
			// current rule for that keyword.
			if (!EdoCommonOperation.IsIntersectCheckNeeded(result.NORMERIXType, ref intersectType))
			{
				return true;
			}

			bool update = false;
			Element element = curDoc.GetElement(new ElementId(result.CurElement));
            /*图元可能已经不存在了*/
            if (element != null)
            {
                IList<ElementId> relationElementIds = GetRelationElement(element, result.RelationIDs(),intersectType);
                IList<ElementId> realRelationIds = EdoCommonOperation.FilterRealIntersectElements(curDoc, element, relationElementIds);
                if (realRelationIds.Count == 0)
                {
                    update = true;
                }
            }
            else
            {
                result.CanLocation = false;
                update = true;
            }
			return update;
		}

		public override CheckKind CheckKind { get { return CheckKind.SameKindIntersects; } }
	}
}

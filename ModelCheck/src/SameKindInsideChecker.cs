/*
 * Finds elements that fully overlap a given element and are of the same type keyword or of a
 * keyword listed as identical to it, and reports them as automatically repairable. Check gathers
 * candidate ids and GetRelationElement narrows them by bounding-box containment, optional solid
 * intersection and an outline comparison. Repair deletes the recorded overlapping elements. Update
 * runs the same geometric test again on the recorded ids only.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;

namespace ModelCheck
{
	internal class SameKindInsideChecker : ElementChecker
	{
		public SameKindInsideChecker(RevitData data) : base(data) { }
		/// <summary>
		/// Keeps candidates whose box lies inside the designated element's box, that also pass the
		/// solid intersection filter when it could be built, and whose CompareOutline result with
		/// the designated element is 0.
		/// </summary>
		private ICollection<ElementId> GetRelationElement(Element designatedElement, IList<ElementId> elementIds)
		{
			BoundingBoxXYZ box = designatedElement.get_BoundingBox(null);
			Outline outline = new Outline(box.Min, box.Max);
			BoundingBoxIsInsideFilter isInsideFilter = new BoundingBoxIsInsideFilter(outline);

			ElementIntersectsElementFilter filter = null;
			// The constructor throws for elements it cannot handle; the exception is swallowed and
			// only the bounding-box test then applies.
			try { filter = new ElementIntersectsElementFilter(designatedElement); }
			catch (Exception) { }

			List<ElementFilter> filters = new List<ElementFilter>();
			if (filter != null) { filters.Add(isInsideFilter); filters.Add(filter); }
			else { filters.Add(isInsideFilter); }
			LogicalAndFilter andFilter = new LogicalAndFilter(filters);
			FilteredElementCollector collector = new FilteredElementCollector(curDoc,elementIds).WherePasses(andFilter);

			ICollection<ElementId> tmpIds = new List<ElementId>();
			if (collector.ToElementIds() != null)
			{
				foreach (ElementId id in collector.ToElementIds())
				{
					// The designated element passes its own filters, so it is excluded here.
					if (id.IntegerValue == designatedElement.Id.IntegerValue) continue;
					tmpIds.Add(id);
				}
			}
			
			ICollection<ElementId> realIds = new List<ElementId>();
			if (tmpIds.Count > 0)
			{
				foreach (ElementId id in tmpIds)
				{
					if (id.IntegerValue == designatedElement.Id.IntegerValue) continue;
					Element element = curDoc.GetElement(id);
					if (element != null)
					{
						// Only 0 counts as a full overlap here, whereas SameKindIntersectsChecker
						// keeps only -2.
						int result = EdoCommonOperation.CompareOutline(designatedElement, element);
						if (result == 0)
						{
							realIds.Add(id);
						}
					}
				}
			}
			return realIds;
		}

		public override CheckResult Check(Element element)
		{
			/*逻辑处理：
             *  1、首先，需要根据gld类型匹配到同类族；
             *  2、从同类族中寻找和designatedElement完全相同的族
            */
			string gdlType = RevitController.GetNORMERIXType(element, curData);
			// Elements without a type keyword are never checked.
			if (string.IsNullOrEmpty(gdlType)) { return null; }
			List<Element> elements = RevitController.FilterElementByNORMERIXType(gdlType, curData);
			List<ElementId> ids = new List<ElementId>();
			foreach (Element el in elements) ids.Add(el.Id);
			// Adds elements of keywords declared identical, so two overlapping elements with
			// different but identical-listed keywords are still reported.
			List<string> sameKindGldTypes = EdoCommonOperation.GetIdenticalGldTypes(gdlType);
			if (sameKindGldTypes != null)
			{
				foreach (string gldTpye in sameKindGldTypes)
				{
					List<Element> sameElements = RevitController.FilterElementByNORMERIXType(gldTpye, curData);
					foreach (Element el in sameElements)
					{
						ids.Add(el.Id);
					}
				}
			}
			ICollection<ElementId> relationElementIds = GetRelationElement(element, ids);

            if (relationElementIds == null || relationElementIds.Count < 1) return null;
            CheckResult result = new CheckResult();
			result.CheckKind = CheckKind;
			result.CurElement = element.Id.IntegerValue;
			result.AddRange(relationElementIds);
			result.Perfect = false;
			result.Content = CheckKindUtil.ToString(CheckKind);
            result.NORMERIXType = gdlType;
            // Auto because Repair can delete the extra elements itself.
            result.State = RepairState.Auto;
            result.Descript = ErrInfo(result, "完全重叠");
			return result;
		}
		/// <summary>
		/// Deletes each recorded relation. If any Delete throws, the method returns false and
		/// leaves Perfect unchanged, and the ids already deleted are not restored here.
		/// </summary>
		public override bool Repair(CheckResult result)
		{
			if (result.Relations.Count < 1) return false;
			try
			{
				/*自动修复信息： 
                 * 删除多余的重叠图元
                */
				foreach (ElementId id in result.RelationIDs())
				{
					if (id != ElementId.InvalidElementId)
					{
						curDoc.Delete(id);
					}
				}
			}
			catch (System.Exception) { return false; }
			result.Perfect = true;
			return true;
		}

		/// <summary>
		/// Returns true when the problem is gone: the result is already Perfect, the element was
		/// deleted (which also clears CanLocation), or none of the recorded ids still fully
		/// overlaps. Overlaps with elements outside the recorded ids are not looked for.
		/// </summary>
		public override bool Update(CheckResult result)
		{
			if (result.Perfect) { return true; }
			bool update = false;
			Element element = curDoc.GetElement(new ElementId(result.CurElement));
            /*图元可能已经不存在了*/
            if (element!=null)
            {
                ICollection<ElementId> relationElementIds = GetRelationElement(element, result.RelationIDs());
                if (relationElementIds == null || relationElementIds.Count == 0)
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
		
		public override CheckKind  CheckKind{get { return CheckKind.SameKindInside; }}
	}
}

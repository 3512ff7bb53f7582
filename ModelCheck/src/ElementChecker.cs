/*
 * Abstract base for per-element model checks. Subclasses override CheckKind and Check, returning a
 * CheckResult when an element fails and null when it passes. The RevitData constructor stores the
 * data and its Document, which Update, GetFamilyDetail and ErrInfo use to resolve element ids.
 * Update re-runs Check for the element named in a result. ErrInfo builds a result's text from the
 * failing element and its related elements.
 */
using Autodesk.Revit.DB;
using Revit2GFCCore;
using Revit2GFCModel;

namespace ModelCheck
{
    public abstract class ElementChecker
    {
        /// <summary>
        /// Set only by the RevitData constructor; the parameterless constructor leaves both fields
        /// null.
        /// </summary>
        protected RevitData curData = null;
        protected Document curDoc = null;
        public ElementChecker()
        {

        }

        public ElementChecker(RevitData data)
        {
            curData = data;
            curDoc = data.Document;
        }

        public virtual CheckKind CheckKind
        {
            get
            {
                return CheckKind.Others;
            }
        }

        public virtual CheckResult Check(Element element)
        {
            return null;
        }

        /// <summary>
        /// Returns true when the result no longer applies: it was already Perfect, its element is
        /// gone (CanLocation is then cleared), or Check now returns null; it returns false while
        /// Check still reports a problem.
        /// </summary>
        public virtual bool Update(CheckResult result)
        {
            if (result.Perfect)
            {
                return true;
            }
            bool bRes = false;
            Element element = curDoc.GetElement(new ElementId(result.CurElement));
            if (element != null)
            {
                CheckResult checkResult = Check(element);//检查是否合法
                if (checkResult == null)
                {
                    bRes = true;
                }
            }
            else
            {
                result.CanLocation = false;
                bRes = true;
            }
            return bRes;
        }

        public virtual bool Repair(CheckResult result)
        {
            return false;
        }

        public string GetFamilyDetail(ElementId elementId)
        {
            string description = string.Empty;
            Element curElement = curDoc.GetElement(elementId);
            FamilyTag cate = RevitController.Category(curElement);
            FamilyTag family = RevitController.Family(curElement);
            FamilyTag elementType = RevitController.ElementType(curElement);
            // The result has the form category\family\type, built from the names RevitController
            // returns for the element.
            description = "" + cate.Name + "\\" + family.Name + "\\" + elementType.Name + "";
            return description;
        }

        /// <summary>
        /// The text is the element id with its family detail, then, when relations exist, the
        /// joiner and each related id with its detail, then descript, which falls back to Content.
        /// For example, element 10 with relations 20 and 30 gives 10(...)与20(...)/30(...) followed
        /// by descript. A null result or a CurElement of -1 gives an empty string.
        /// </summary>
        public virtual string ErrInfo(CheckResult result, string descript = "")
        {
            if (result == null) return "";
            if (result.CurElement == -1) return "";
            if (string.IsNullOrEmpty(descript)) descript = result.Content;
            string strRelationNames = "";
            string strCurName = result.CurElement.ToString() + "(" + GetFamilyDetail(new ElementId(result.CurElement)) + ")";
            int n = 0;
            foreach (int r in result.Relations)
            {
                strRelationNames += r.ToString();
                var eId = new ElementId(r);
                strRelationNames += "(" + GetFamilyDetail(eId) + ")";
                // The slash goes only between relation entries, never after the last one.
                if (n != result.Relations.Count - 1)
                    strRelationNames += "/";
                n++;
            }
            if (string.IsNullOrEmpty(strRelationNames))
            {
                return strCurName + descript;
            }
            else
            {
                return strCurName + "与" + strRelationNames + descript;
            }
        }
    }
}

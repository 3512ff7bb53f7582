using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCControls.NavigationPage;
using Revit2GFCModel;
using Revit2GFCModel.Floor;

namespace Revit2GFCCore.ElementTransformation
{
    /// <summary>
    /// Maps the family type of one element to the cost model by the keyword rules. A cost-model
    /// type may carry its trade in trailing brackets, as in "管道(给排水)"; the simple type name
    /// is the name without them.
    /// </summary>
    public class ElementTransformator
    {
        /// <summary>
        /// Simple type names of the elements that belong to no trade of their own: the fittings and
        /// accessories that sit on a run (EdoCommonOperation.GQIGenerateAttachmentNames) take the
        /// trade of the pipe they sit on.
        /// </summary>
        public static HashSet<string> NoProfessionElements = new HashSet<string>(EdoCommonOperation.GQIGenerateAttachmentNames);

        private readonly RevitData data;
        private readonly Element element;

        public ElementTransformator(RevitData data, Element element)
        {
            this.data = data;
            this.element = element;
            ElementTypeNameTag = RevitController.ElementType(element);
        }

        /// <summary>
        /// The element's type tag as it is now (its name follows a rename).
        /// </summary>
        public FamilyTag ElementTypeNameTag { get; private set; }

        /// <summary>
        /// Works out the cost-model category and type of the element's family type and its Revit
        /// material, and records the type in the data's type table under ElementTypeNameTag.
        /// </summary>
        public void Transformation(ref string normerixCategory, ref string normerixType, ref string revitMaterial)
        {
            FamilyTag category = RevitController.Category(element);
            FamilyTag family = RevitController.Family(element);
            string familyName = family == null ? "" : family.Name;
            HashSet<string> additional;
            data.AdditionalTable.TryGetValue(ElementTypeNameTag, out additional);

            normerixType = KeywordUtil.GetNORMERIXType(category == null ? "" : category.Name, familyName, ElementTypeNameTag.Name, additional?.ToArray());
            ElementTransUtility.ReAssignNormerixType(element, ElementTypeNameTag.Name, familyName, ref normerixType);
            normerixCategory = RevitModel.Current().GetNORMERIXCategory(normerixType);
            revitMaterial = ElementTransUtility.GetMaterial(element);
            data.NORMERIXTypeTable[ElementTypeNameTag] = normerixType;
        }

        public static string GetSimpleNormerixTypeName(string normerixType)
        {
            int start = ProfessionStart(normerixType);
            return start < 0 ? normerixType ?? "" : normerixType.Substring(0, start).Trim();
        }

        /// <summary>
        /// The trade in the type's trailing brackets, or "".
        /// </summary>
        public static string GetProfessionByArbitraryNormerixType(string normerixType)
        {
            int start = ProfessionStart(normerixType);
            return start < 0 ? "" : normerixType.Substring(start + 1).TrimEnd(')', '）').Trim();
        }

        /// <summary>
        /// The mapping the keyword rules give the element's type (not confirmed by the user); a
        /// type that carries a material gets the concrete grade its type or material name shows.
        /// </summary>
        internal ElementTransInfo CreateTransInfo()
        {
            string category = "", normerixType = "", material = "";
            Transformation(ref category, ref normerixType, ref material);
            return new ElementTransInfo
            {
                NormerixCategory = category,
                NormerixType = normerixType,
                OriginalMaterial = material,
                ConcGrade = ConcGrade(normerixType, material)
            };
        }

        /// <summary>
        /// The grade as the export settings' type grid gives it (Step2.GetRowData): none for a
        /// type without material or for 砌体墙, else the grade the type name names, else the one
        /// the material names.
        /// </summary>
        private string ConcGrade(string normerixType, string material)
        {
            bool hasMaterial = false;
            Utility.GetNormerixCategory(normerixType, ref hasMaterial);
            if (!hasMaterial || normerixType == "砌体墙")
            {
                return "";
            }
            List<string> grades = FloorModel.Current().ConcreteCode.Select(code => "C" + code).ToList();
            string grade = Utility.MatchConcGrade(ElementTypeNameTag.Name, grades);
            return grade != "" ? grade : Utility.MatchConcGrade(material, grades);
        }

        /// <summary>
        /// Where the trailing bracket of the type's trade opens; -1 without one.
        /// </summary>
        private static int ProfessionStart(string normerixType)
        {
            if (string.IsNullOrEmpty(normerixType) || !(normerixType.EndsWith(")") || normerixType.EndsWith("）")))
            {
                return -1;
            }
            int start = Math.Max(normerixType.LastIndexOf('('), normerixType.LastIndexOf('（'));
            return start > 0 ? start : -1;
        }
    }
}

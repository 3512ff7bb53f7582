using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit2GFCModel;

namespace Revit2GFCCore.ElementTransformation
{
    /// <summary>
    /// Helpers of the type mapping: an element's material, the corrections of a keyword type
    /// by what the element is, and moving elements to another type tag.
    /// </summary>
    public static class ElementTransUtility
    {
        /// <summary>
        /// The name of the element's material: the first core layer of its type's structure
        /// (walls, floors, roofs, ceilings), else its structural material, else its first
        /// material; "" when it has none.
        /// </summary>
        public static string GetMaterial(Element element)
        {
            Document document = element.Document;
            Element type = document.GetElement(element.GetTypeId());
            ElementId materialId = ElementId.InvalidElementId;

            CompoundStructure structure = (type as HostObjAttributes)?.GetCompoundStructure();
            if (structure != null && structure.GetFirstCoreLayerIndex() >= 0)
            {
                materialId = structure.GetMaterialId(structure.GetFirstCoreLayerIndex());
            }
            if (materialId == ElementId.InvalidElementId)
            {
                Parameter parameter = element.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM)
                    ?? type?.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM);
                if (parameter != null && parameter.StorageType == StorageType.ElementId)
                {
                    materialId = parameter.AsElementId();
                }
            }
            if (materialId == ElementId.InvalidElementId)
            {
                materialId = element.GetMaterialIds(false).FirstOrDefault() ?? ElementId.InvalidElementId;
            }
            Material material = document.GetElement(materialId) as Material;
            return material == null ? "" : material.Name;
        }

        /// <summary>
        /// Corrects the keyword type by what the element is: a curtain wall is 幕墙; a wall typed
        /// 砌体墙 only through its category whose core material is concrete is 剪力墙; an opening
        /// no rule typed is 墙洞 in a wall and 板洞 elsewhere; a window hosted by a roof is 天窗.
        /// </summary>
        public static void ReAssignNormerixType(Element element, string typeName, string familyName, ref string normerixType)
        {
            Wall wall = element as Wall;
            Opening opening = element as Opening;
            FamilyInstance instance = element as FamilyInstance;
            if (wall != null && wall.WallType != null && wall.WallType.Kind == WallKind.Curtain)
            {
                normerixType = "幕墙";
            }
            else if (wall != null && normerixType == "砌体墙" && IsConcrete(GetMaterial(element))
                && KeywordUtil.GetNORMERIXType("", familyName, typeName, null) != "砌体墙")
            {
                normerixType = "剪力墙";
            }
            else if (opening != null && string.IsNullOrEmpty(normerixType) && opening.Host != null)
            {
                normerixType = opening.Host is Wall ? "墙洞" : "板洞";
            }
            else if (instance != null && normerixType == "窗" && instance.Host is RoofBase)
            {
                normerixType = "天窗";
            }
        }

        /// <summary>
        /// Files the elements under the tag with the given mapping.
        /// </summary>
        public static void AddNewTag(RevitData data, List<Element> elements, FamilyTag tag, ElementTransInfo transInfo)
        {
            foreach (Element element in elements)
            {
                data.Insert(element, RevitController.Category(element), RevitController.Family(element), tag);
            }
            data.ElementTransData[tag] = transInfo;
            data.NORMERIXTypeTable[tag] = transInfo.NormerixType;
        }

        /// <summary>
        /// Takes the elements out of their type tags (they keep their floors).
        /// </summary>
        public static void RemoveOldTag(RevitData data, HashSet<Element> elements)
        {
            HashSet<Element> removed = new HashSet<Element>(elements, ElementComparer.Comparer);
            data.RemoveElements(element => element.IsValidObject && removed.Contains(element), true);
        }

        private static bool IsConcrete(string material)
        {
            return material.Contains("混凝土") || material.Contains("砼")
                || material.IndexOf("concrete", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}

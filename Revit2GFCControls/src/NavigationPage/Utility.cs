/*
 * Static helpers for a navigation page that maps Revit elements to NORMERIX types and fills a
 * TreeListView. They find elements whose type has no mapping, look up a type's category, pick a
 * concrete grade from names or from first-floor settings, and copy row texts between matching tree
 * items. The tree is walked as category, class and type items, with an optional instance level
 * below each type. All methods read shared state through RevitModel.Current() and
 * FloorModel.Current(). GetTreeItemData is the common step the tree walkers use to pull the
 * FamilyTag and RevitData from each leaf.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Revit2GFCModel;
using Revit2GFCModel.Floor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCControls.NavigationPage
{
    public class Utility
    {
        /// <summary>
        /// Gathers every element whose symbol key maps to a null or empty NORMERIX type, drawing
        /// the elements from SymbolTable under the same key.
        /// </summary>
        public static HashSet<Element> GetUnMappedElements(RevitData curData)
        {
            // ElementComparer decides equality, so an element listed under several unmapped keys
            // is added once.
            HashSet<Element> unMappedElements = new HashSet<Element>(ElementComparer.Comparer);
            foreach (var item in curData.NORMERIXTypeTable)
            {
                // Keys missing from SymbolTable are skipped rather than indexed, so an unmapped
                // key with no symbols adds nothing.
                if (string.IsNullOrEmpty(item.Value)
                    && curData.SymbolTable.ContainsKey(item.Key))
                {
                    foreach (Element element in curData.SymbolTable[item.Key])
                    {
                        unMappedElements.Add(element);
                    }
                }
            }

            return unMappedElements;
        }

        /// <summary>
        /// Scans the category table in order and takes the first category whose SubCategory
        /// dictionary holds normerixType. That entry's boolean is written to hasMaterial. When no
        /// category matches, the method returns an empty string and leaves hasMaterial as the
        /// caller passed it.
        /// </summary>
        public static string GetNormerixCategory(string normerixType, ref bool hasMaterial)
        {
            string normerixCategory = string.Empty;
            foreach (var item in RevitModel.Current().NORMERIXElementCategoryTable)
            {
                if (item.SubCategory.ContainsKey(normerixType))
                {
                    normerixCategory = item.Category;
                    hasMaterial = item.SubCategory[normerixType];
                    break;
                }
            }

            return normerixCategory;
        }

        /// <summary>
        /// Only the first RevitData in the collection is read, so floors saved under other data
        /// sources are not returned.
        /// </summary>
        public static List<GFloor> GetSavedFloors()
        {
            RevitData curData = RevitModel.Current().RevitDataCollection[0];
            List<GFloor> savedFloors = curData.FloorBelongTable.Keys.ToList();
            // The order comes from the GFloor.OrderByBigger comparison, and the list is sorted in
            // place before it is returned.
            savedFloors.Sort(GFloor.OrderByBigger);
            return savedFloors;
        }

        /// <summary>
        /// Returns the first grade in concGrades that occurs anywhere in matchStr, or an empty
        /// string if none does. List order decides ties: with ["C3", "C30"] and matchStr "C30
        /// wall", "C3" is found first and returned.
        /// </summary>
        public static string MatchConcGrade(string matchStr, List<string> concGrades)
        {
            string targetGrade = string.Empty;

            foreach(var concGrade in concGrades)
            {
                if (matchStr.Contains(concGrade))
                {
                    targetGrade = concGrade;
                    break;
                }
            }

            return targetGrade;
        }

        /// <summary>
        /// Derives a concrete grade for normerixType from the setting rows of the floor flagged
        /// FirstFloor. Each row yields "C" followed by its Sfrc value. Rows are tried in order, and
        /// the first row that qualifies ends the search.
        /// </summary>
        public static string MatchConcGrade(string normerixType)
        {
            // -1000 marks "no first floor found" and is tested right after the loop.
            int firstLayerID = -1000;
            foreach (GFloor floor in FloorModel.Current().GFloors)
            {
                if (floor.FirstFloor)
                {
                    firstLayerID = floor.RevitId;
                    break;
                }
            }

            //未找到首层信息
            if (-1000 == firstLayerID)
            {
                // With no floor flagged FirstFloor there are no settings to read, so no grade is
                // produced.
                return "";
            }

            string matchedConcGrade = "";
            var floorSetTable = FloorModel.Current().FloorSettingInfoTable;
            // Only the settings entry whose key equals the first floor's RevitId is read; the
            // break below stops after that one entry.
            foreach (var floorSetItem in floorSetTable)
            {
                if (floorSetItem.Key == firstLayerID)
                {
                    foreach (var setNode in floorSetItem.Value)
                    {
                        object eleName = setNode.GetProperty("ElementName");
                        string strEleName = eleName.ToString();
                        // A row whose ElementName is "基础" can supply the grade for any type whose
                        // own category is "基础", apart from the three excluded type names below.
                        if (0 == string.Compare(strEleName, "基础", StringComparison.OrdinalIgnoreCase))
                        {
                            bool hasMaterial = false;
                            string normerixCategory = GetNormerixCategory(normerixType, ref hasMaterial);
                            if (0 == string.Compare(normerixCategory, "基础", StringComparison.OrdinalIgnoreCase))
                            {
                                // The types "基础梁", "承台梁" and "垫层" skip this shortcut and can only
                                // match through the Describe check further down.
                                if (0 != string.Compare(normerixType, "基础梁", StringComparison.OrdinalIgnoreCase)
                                    && 0 != string.Compare(normerixType, "承台梁", StringComparison.OrdinalIgnoreCase)
                                    && 0 != string.Compare(normerixType, "垫层", StringComparison.OrdinalIgnoreCase))
                                {
                                    object colValue = setNode.GetProperty("Sfrc");
                                    // Example: Sfrc 30 gives "C30", and that value is returned at
                                    // once.
                                    matchedConcGrade = "C" + colValue.ToString();
                                    return matchedConcGrade;
                                }
                            }
                        }
                        
                        // Every row, including a "基础" row that did not qualify above, is also
                        // tested by substring: if its Describe text contains normerixType, that
                        // row's Sfrc gives the grade.
                        object desValue = setNode.GetProperty("Describe");
                        string strDesValue = desValue.ToString();
                        if (strDesValue.Contains(normerixType))
                        {
                            object cellValue = setNode.GetProperty("Sfrc");
                            matchedConcGrade = "C" + cellValue.ToString();
                            return matchedConcGrade;
                        }
                    }
                    // Only the first floor's entry is read, so the scan of the settings table ends
                    // here even when no row matched.
                    break;
                }
            }

            return matchedConcGrade;
        }

        /// <summary>
        /// Fills tag and curData for a leaf tree item and returns false for items with children or
        /// items whose Tag is not a FamilyTag. When false is returned, curData is left unchanged,
        /// and tag is too unless the Tag check passed.
        /// </summary>
        public static bool GetTreeItemData(System.Windows.Forms.TreeListViewItem treeItem, ref FamilyTag tag, ref RevitData curData)
        {
            // Only leaves carry element data; group items above them hold class or category tags
            // instead.
            if (0 < treeItem.ChildrenCount)
            {
                return false;
            }

            //tag
            if (!(treeItem.Tag is FamilyTag))
                return false;
            // tag is set before curData is resolved, so a caller may receive a tag even when
            // curData stays null because the great-grandparent's Tag is not RevitData.
            tag = treeItem.Tag as FamilyTag;

            //curData
            if (null != treeItem.Parent.Parent
                && null != treeItem.Parent.Parent.Parent)
            {
                // For an instance item, three levels up is the category item, which carries the
                // RevitData of its source file.
                if (treeItem.Parent.Parent.Parent.Tag is RevitData)
                {
                    // If that ancestor's Tag is not RevitData, curData keeps whatever value the
                    // caller passed in.
                    curData = treeItem.Parent.Parent.Parent.Tag as RevitData;
                }
            }
            else
            {
                //当Class节点折叠时再点击Syncdata,无法获取到curdata,取第一项数据
                curData = RevitModel.Current().RevitDataCollection[0];
            }

            // true only means the item is a leaf with a FamilyTag; callers still check that both
            // outputs are non-null.
            return true;
        }

        /// <summary>
        /// Finds the first leaf that has the same data source UniqueID, tag ID and SystemTypeName
        /// as refItem, copies refItem's column texts into it and stops. Unlike SyncData, it leaves
        /// the leaf's Tag as it is.
        /// </summary>
        public static void SetTreeItemFromRefItem(System.Windows.Forms.TreeListView treeList, RevitData refData, System.Windows.Forms.TreeListViewItem refItem)
        {
            FamilyTag refTag = refItem.Tag as FamilyTag;
            foreach(System.Windows.Forms.TreeListViewItem category in treeList.Items)
            {
                foreach(System.Windows.Forms.TreeListViewItem classItem in category.Items)
                {
                    foreach(System.Windows.Forms.TreeListViewItem typeItem in classItem.Items)
                    {
                        //对priority=0模式下的双层树进行更新
                        if (0 < typeItem.Items.Count)
                        {
                            // Two-level layout: the type item is a group and its children are the
                            // leaves to compare.
                            foreach(System.Windows.Forms.TreeListViewItem instItem in typeItem.Items)
                            {
                                FamilyTag tmpTag = null;
                                RevitData tmpData = null;
                                bool isGetInfo = Utility.GetTreeItemData(instItem, ref tmpTag, ref tmpData);
                                if (isGetInfo
                                    && null != tmpTag
                                    && null != tmpData)
                                {
                                }
                                else
                                {
                                    // Items without complete tag and data cannot be compared with
                                    // the reference, so they are skipped.
                                    continue;
                                }

                                //数据节点是否满足复制粘贴条件,id和族名必须相同
                                if (refData.UniqueID == tmpData.UniqueID
                                    && refTag.ID == tmpTag.ID
                                    && 0 == refTag.SystemTypeName.CompareTo(tmpTag.SystemTypeName))
                                {
                                    // Columns 0 through 3 are always copied, while column 4
                                    // depends on the product name below.
                                    instItem.SubItems[0].Text = refItem.SubItems[0].Text;
                                    //对于柱墙梁板修改gld名称时要同步修改图层名称
                                    instItem.SubItems[1].Text = refItem.SubItems[1].Text;
                                    instItem.SubItems[2].Text = refItem.SubItems[2].Text;

                                    instItem.SubItems[3].Text = refItem.SubItems[3].Text;
                                    // For the first case label, column 4 is left unchanged; every
                                    // other product name, listed or not, falls through to copy it.
                                    switch (RevitModel.Current().ProductName)
                                    {
                                        case "GQI":
                                            break;
                                        case "GCL":
                                        case "GGJ":
                                        case "GMP":
                                        default:
                                            instItem.SubItems[4].Text = refItem.SubItems[4].Text;
                                            break;
                                    }
                                        
                                    // Only the first matching leaf is updated; any later match in
                                    // the tree keeps its old texts.
                                    return;
                                }
                            }
                        }
                        //对priority=1模式下的单层树进行更新
                        else
                        {
                            // Single-level layout: the type item itself is the leaf.
                            FamilyTag tmpTag = null;
                            RevitData tmpData = null;
                            bool isGetInfo = Utility.GetTreeItemData(typeItem, ref tmpTag, ref tmpData);
                            if (isGetInfo
                                && null != tmpTag
                                && null != tmpData)
                            {
                            }
                            else
                            {
                                continue;
                            }

                            //数据节点是否满足复制粘贴条件,id和族名必须相同
                            if (refData.UniqueID == tmpData.UniqueID
                                && refTag.ID == tmpTag.ID
                                && 0 == refTag.SystemTypeName.CompareTo(tmpTag.SystemTypeName))
                            {
                                // The same column copy as in the two-level branch, applied to the
                                // type item.
                                typeItem.SubItems[0].Text = refItem.SubItems[0].Text;
                                //对于柱墙梁板修改gld名称时要同步修改图层名称
                                typeItem.SubItems[1].Text = refItem.SubItems[1].Text;
                                typeItem.SubItems[2].Text = refItem.SubItems[2].Text;

                                typeItem.SubItems[3].Text = refItem.SubItems[3].Text;
                                switch (RevitModel.Current().ProductName)
                                {
                                    case "GQI":
                                        break;
                                    case "GCL":
                                    case "GGJ":
                                    case "GMP":
                                    default:
                                        typeItem.SubItems[4].Text = refItem.SubItems[4].Text;
                                        break;
                                }
                                // As above, the walk ends after the first match.
                                return;
                            }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Works like SetTreeItemFromRefItem, but also replaces the matched leaf's Tag with
        /// refItem's tag. When originalTag is given, a leaf whose tag text equals originalTag's
        /// text matches even if its ID, type name or source differ. This lets a leaf be found by
        /// its tag text from before it changed.
        /// </summary>
        public static void SyncData(System.Windows.Forms.TreeListView treelist, RevitData refData, System.Windows.Forms.TreeListViewItem refItem, FamilyTag originalTag = null)
        {
            FamilyTag refTag = refItem.Tag as FamilyTag;
            foreach (System.Windows.Forms.TreeListViewItem category in treelist.Items)
            {
                foreach (System.Windows.Forms.TreeListViewItem classItem in category.Items)
                {
                    foreach (System.Windows.Forms.TreeListViewItem typeItem in classItem.Items)
                    {
                        //对priority=0模式下的双层树进行更新
                        if (0 < typeItem.Items.Count)
                        {
                            foreach (System.Windows.Forms.TreeListViewItem instItem in typeItem.Items)
                            {
                                FamilyTag tmpTag = null;
                                RevitData tmpData = null;
                                bool isGetInfo = Utility.GetTreeItemData(instItem, ref tmpTag, ref tmpData);
                                if (isGetInfo
                                    && null != tmpTag
                                    && null != tmpData)
                                {
                                }
                                else
                                {
                                    continue;
                                }

                                // Set only when originalTag is supplied and the two tags give the
                                // same ToString text, compared with CompareTo.
                                bool isEqualToRefItem = false;
                                if (null != originalTag)
                                {

                                    if (0 == tmpTag.ToString().CompareTo(originalTag.ToString()))
                                    {
                                        isEqualToRefItem = true;
                                    }
                                }

                                //数据节点是否满足条件,区分文件,id和族名必须相同
                                if ((refData.UniqueID == tmpData.UniqueID
                                    && refTag.ID == tmpTag.ID
                                    && 0 == refTag.SystemTypeName.CompareTo(tmpTag.SystemTypeName))
                                    || isEqualToRefItem)
                                {
                                    // Tag reassignment happens before the texts are copied, so the
                                    // leaf now shares refItem's FamilyTag object.
                                    instItem.Tag = refTag;
                                    instItem.SubItems[0].Text = refItem.SubItems[0].Text;
                                    //对于柱墙梁板修改gld名称时要同步修改图层名称
                                    instItem.SubItems[1].Text = refItem.SubItems[1].Text;
                                    instItem.SubItems[2].Text = refItem.SubItems[2].Text;

                                    instItem.SubItems[3].Text = refItem.SubItems[3].Text;
                                    switch (RevitModel.Current().ProductName)
                                    {
                                        case "GQI":
                                            break;
                                        case "GCL":
                                        case "GGJ":
                                        case "GMP":
                                        default:
                                            instItem.SubItems[4].Text = refItem.SubItems[4].Text;
                                            break;
                                    }

                                    // Only the first leaf that matches by either rule is synced.
                                    return;
                                }
                            }
                        }
                        //对priority=1模式下的单层树进行更新
                        else
                        {
                            FamilyTag tmpTag = null;
                            RevitData tmpData = null;
                            bool isGetInfo = Utility.GetTreeItemData(typeItem, ref tmpTag, ref tmpData);
                            if (isGetInfo
                                && null != tmpTag
                                && null != tmpData)
                            {
                            }
                            else
                            {
                                continue;
                            }

                            // Same originalTag fallback as in the two-level branch, here for a
                            // single-level leaf.
                            bool isEqualToRefItem = false;
                            if (null != originalTag)
                            {

                                if (0 == tmpTag.ToString().CompareTo(originalTag.ToString()))
                                {
                                    isEqualToRefItem = true;
                                }
                            }

                            //数据节点是否满足条件,区分文件,id和族名必须相同
                            if ((tmpData.UniqueID == refData.UniqueID
                                && tmpTag.ID == refTag.ID
                                && 0 == tmpTag.SystemTypeName.CompareTo(refTag.SystemTypeName))
                                || isEqualToRefItem)
                            {
                                // The single-level leaf takes over refItem's tag and texts in the
                                // same way as in the two-level branch.
                                typeItem.Tag = refTag;
                                typeItem.SubItems[0].Text = refItem.SubItems[0].Text;
                                //对于柱墙梁板修改gld名称时要同步修改图层名称
                                typeItem.SubItems[1].Text = refItem.SubItems[1].Text;
                                typeItem.SubItems[2].Text = refItem.SubItems[2].Text;

                                typeItem.SubItems[3].Text = refItem.SubItems[3].Text;
                                switch (RevitModel.Current().ProductName)
                                {
                                    case "GQI":
                                        break;
                                    case "GCL":
                                    case "GGJ":
                                    case "GMP":
                                    default:
                                        typeItem.SubItems[4].Text = refItem.SubItems[4].Text;
                                        break;
                                }

                                return;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Reports whether newName, compared case-insensitively, is already the column-0 text of
        /// some other leaf in the same group as refItem. The group is identified by the text of
        /// refItem.Parent's FamilyTag.
        /// </summary>
        public static bool IsNameExsit(string newName, System.Windows.Forms.TreeListViewItem refItem, System.Windows.Forms.TreeListView treeList)
        {
            bool isRepeated = false;
            FamilyTag refTag = refItem.Tag as FamilyTag;
            // The reference item's parent tag identifies its group; leaves under groups with
            // different tag text are ignored.
            FamilyTag refClassTag = refItem.Parent.Tag as FamilyTag;
            //select all treeitem
            foreach (System.Windows.Forms.TreeListViewItem categoryItem in treeList.Items)
            {
                foreach (System.Windows.Forms.TreeListViewItem classItem in categoryItem.Items)
                {
                    foreach (System.Windows.Forms.TreeListViewItem typeItem in classItem.Items)
                    {
                        // Two-level layout: the type item is the group, so its tag is compared
                        // with the reference group's tag.
                        if (0 < typeItem.Items.Count)
                        {
                            // The as-cast yields null for a non-FamilyTag Tag, and ToString is
                            // then called on that result.
                            FamilyTag tmpClassTag = typeItem.Tag as FamilyTag;
                            if (0 != string.Compare((tmpClassTag).ToString(), (refClassTag).ToString(),
                                           StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            foreach (System.Windows.Forms.TreeListViewItem instItem in typeItem.Items)
                            {

                                FamilyTag tmpTag = null;
                                RevitData tmpData = null;
                                bool isGetInfo = Utility.GetTreeItemData(instItem, ref tmpTag, ref tmpData);
                                if (isGetInfo
                                    && null != tmpTag
                                    && null != tmpData)
                                {
                                }
                                else
                                {
                                    continue;
                                }

                                // The reference item itself is excluded by tag text, so renaming
                                // an item to its current name does not count as a clash.
                                if (0 == string.Compare((refTag).ToString(), (tmpTag).ToString(),
                                               StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }
                                // Example: newName "beam-a" clashes with a sibling whose first
                                // column reads "Beam-A".
                                if (0 == string.Compare(newName, instItem.SubItems[0].Text,
                                               StringComparison.OrdinalIgnoreCase))
                                {
                                    isRepeated = true;
                                    return isRepeated;
                                }
                            }
                            // Once a group's instances are checked, the single-level test below
                            // does not apply to this type item.
                            continue;
                        }


                        //for linksingle
                        FamilyTag singleClassTag = classItem.Tag as FamilyTag;
                        // Single-level layout: the class item is the group of the type leaves, so
                        // its tag is compared instead.
                        if (0 != string.Compare((singleClassTag).ToString(), (refClassTag).ToString(),
                                       StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        FamilyTag tmpTag1 = null;
                        RevitData tmpData1 = null;
                        bool isGetInfo1 = Utility.GetTreeItemData(typeItem, ref tmpTag1, ref tmpData1);
                        if (isGetInfo1
                            && null != tmpTag1
                            && null != tmpData1)
                        {
                        }
                        else
                        {
                            continue;
                        }

                        // Skips the reference leaf itself, as in the two-level branch.
                        if (0 == string.Compare((refTag).ToString(), (tmpTag1).ToString(),
                                       StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        if (0 == string.Compare(newName, typeItem.SubItems[0].Text,
                                       StringComparison.OrdinalIgnoreCase))
                        {
                            isRepeated = true;
                            return isRepeated;
                        }
                    }
                }
            }
            // No clash was found in any matching group.
            return isRepeated;
        }

        /// <summary>
        /// 校验该数据源是否在配置的数据源范围之内
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool IsLinkCheck(RevitData data)
        {
            // UniqueID -1 passes unconditionally, without reading the LinkIds setting.
            if (-1 == data.UniqueID)
            {
                return true;
            }

            bool isValid = false;

            // LinkIds is a comma-separated list of integer IDs. Pieces that do not parse are
            // skipped, and int.TryParse accepts surrounding spaces, so with "3, 7" a UniqueID of 7
            // passes. If the key is absent, every other ID fails.
            if (RevitModel.Current().ProjectInfoSettingTable.ContainsKey("LinkIds"))
            {
                string ids = RevitModel.Current().ProjectInfoSettingTable["LinkIds"];
                var arrIds = ids.Split(',');
                foreach (var strId in arrIds)
                {
                    int id = -1;
                    if (int.TryParse(strId, out id))
                    {
                        if (data.UniqueID == id)
                        {
                            return true;
                        }
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// 校验该数据源是否在配置的数据源范围之内
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public static bool IsLinkCheck(int uniqueId)
        {
            // Same rule as the RevitData overload, applied to a raw ID; -1 always passes.
            if (-1 == uniqueId)
            {
                return true;
            }

            bool isValid = false;

            // Example: LinkIds "12,abc,40" accepts 12 and 40, while "abc" is ignored.
            if (RevitModel.Current().ProjectInfoSettingTable.ContainsKey("LinkIds"))
            {
                string ids = RevitModel.Current().ProjectInfoSettingTable["LinkIds"];
                var arrIds = ids.Split(',');
                foreach (var strId in arrIds)
                {
                    int id = -1;
                    if (int.TryParse(strId, out id))
                    {
                        if (uniqueId == id)
                        {
                            return true;
                        }
                    }
                }
            }

            return isValid;
        }


        /// <summary>
        /// Uses the document title when there is one. Otherwise it takes "ProjectName" from the
        /// project settings table, loading that table from document storage if it is null or empty.
        /// </summary>
        public static string GetProjectName(Document doc)
        {
            string projName = doc.Title;
            if(string.IsNullOrEmpty(projName))
            {
                //get info from storage.
                if (RevitModel.Current().ProjectInfoSettingTable == null
                    || RevitModel.Current().ProjectInfoSettingTable.Count == 0)
                {
                    // Storage is read for RevitModel's current document, not for the doc argument,
                    // and the loaded table is kept on the model for later calls.
                    var tmpProjSetTable = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetProjectSetInfo();
                    if(tmpProjSetTable != null)
                    {
                        // A null result from storage leaves the existing table in place.
                        RevitModel.Current().ProjectInfoSettingTable = tmpProjSetTable;
                    }
                }
                var logInfo = RevitModel.Current().ProjectInfoSettingTable;
                // The indexer is read without a ContainsKey check, unlike the LinkIds lookups
                // above.
                projName = logInfo["ProjectName"];
            }
            // Whenever ".rvt" appears anywhere in the name, the last four characters are cut:
            // "Tower.rvt" becomes "Tower".
            if(projName.Contains(".rvt"))
            {
                projName = projName.Substring(0, projName.Length - 4);
            }
            return projName;
        }
    }
}

using System.Collections.Generic;
using System.Windows.Forms;
using Revit2GFCModel;

namespace Revit2GFCControls.NavigationPage
{
    /// <summary>
    /// The element conversion page of the GQI product: Step2, where an MEP type is listed once
    /// per system (FamilyTag.SystemTypeName), so a row's name may end in its system,
    /// "名称(系统)" as EdoCommonOperation.GetSymbolName writes it, and a renamed type is renamed
    /// on all of its rows.
    /// </summary>
    public class Step2_GQI : Step2
    {
        /// <summary>
        /// The system part at the end of a row's name, "(系统)", found through the row of the
        /// current tree that shows the name; "" when the name has none.
        /// </summary>
        public string GetPosfix(string name)
        {
            foreach (TreeListViewItem item in Leaves(curTreeListView.Items))
            {
                if (item.SubItems[0].Text == name)
                {
                    return Posfix(item);
                }
            }
            return "";
        }

        /// <summary>
        /// The type's own name: the row's name without its system part.
        /// </summary>
        public string GetOriginalName(string name)
        {
            return name.Substring(0, name.Length - GetPosfix(name).Length);
        }

        /// <summary>
        /// After the type of renamedTag (new name, old id) was renamed: maps the tag of every other
        /// row of that type in the same document (one per system) that still has another name
        /// to the same tag with the new name.
        /// </summary>
        public void SetRelatedMepCurves(TreeListView treeList, FamilyTag renamedTag, ref Dictionary<FamilyTag, FamilyTag> changedTags)
        {
            foreach (TreeListViewItem item in Leaves(treeList.Items))
            {
                FamilyTag tag = null;
                RevitData data = null;
                if (!Utility.GetTreeItemData(item, ref tag, ref data) || data == null
                    || tag.ID != renamedTag.ID || tag.Name == renamedTag.Name || !data.SymbolTable.ContainsKey(renamedTag))
                {
                    continue;
                }
                changedTags[tag] = new FamilyTag(renamedTag.Name, tag.ID, tag.SystemTypeName);
            }
        }

        /// <summary>
        /// Gives each row whose tag is a key of changedTags the new tag and the new name, keeping
        /// the row's system part.
        /// </summary>
        public void ChangedDeviceName(TreeListView treeList, Dictionary<FamilyTag, FamilyTag> changedTags)
        {
            foreach (TreeListViewItem item in Leaves(treeList.Items))
            {
                FamilyTag tag = item.Tag as FamilyTag;
                FamilyTag newTag;
                if (tag == null || !changedTags.TryGetValue(tag, out newTag))
                {
                    continue;
                }
                item.SubItems[0].Text = newTag.Name + Posfix(item);
                item.Tag = newTag;
            }
        }

        private static string Posfix(TreeListViewItem item)
        {
            FamilyTag tag = item.Tag as FamilyTag;
            if (tag == null || string.IsNullOrEmpty(tag.SystemTypeName))
            {
                return "";
            }
            string posfix = "(" + tag.SystemTypeName + ")";
            return item.SubItems[0].Text.EndsWith(posfix) ? posfix : "";
        }

        /// <summary>
        /// The rows without children (the types), at any depth.
        /// </summary>
        private static IEnumerable<TreeListViewItem> Leaves(TreeListViewItemCollection items)
        {
            foreach (TreeListViewItem item in items)
            {
                if (item.Items.Count == 0)
                {
                    yield return item;
                    continue;
                }
                foreach (TreeListViewItem leaf in Leaves(item.Items))
                {
                    yield return leaf;
                }
            }
        }
    }
}

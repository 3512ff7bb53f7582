/*
 * Extends the WinForms TreeView with a three-state checkbox drawn from the state image list, where
 * StateImageIndex 0, 1 and 2 stand for unchecked, checked and partly checked, since the built-in
 * CheckBoxes are turned off. A click on the state icon toggles a node, then UpdateRelNodeState
 * recomputes every ancestor from its children and pushes the node's state down to all descendants.
 * CheckNode and UncheckNode are the only methods that raise AfterCheckEx, and only when the index
 * actually changes; PartChecked changes the image silently. Nodes are added through the AddNodeEx
 * overloads, and a context menu offers select, clear, invert, collapse and expand over the whole
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Revit2GFCControls
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly; besides the context
    /// menu and the last clicked node it keeps no state, because each node's check state lives in
    /// its own StateImageIndex.
    /// </summary>
    class TreeViewEx:TreeView
    {
        /// <summary>
        /// 树型控件右键菜单选项
        /// </summary>
        private ContextMenuStrip contextMenuStrip1 = new ContextMenuStrip();
        /// <summary>
        /// 控件构造函数
        /// </summary>
        public TreeViewEx()
        {
            // Native checkboxes stay off because the check state is carried by StateImageIndex
            // instead.
            CheckBoxes = false;
            ItemHeight = 19;
            Indent = 19;

            // The order of these Add calls fixes the image indexes that the rest of the class
            // reads as states: 0 unchecked, 1 checked, 2 partly checked; reordering them would
            // change what every index means.
            ImageList imageList = new ImageList();
            imageList.Images.Add(Resources.Unchecked);
            imageList.Images.Add(Resources.Checked);
            imageList.Images.Add(Resources.PartChecked);
            StateImageList = imageList;

            // Every node click, not only one on the icon, goes through this handler.
            NodeMouseClick +=
                new TreeNodeMouseClickEventHandler(TreeViewEx_NodeMouseClick);

            // The same strip is attached to the control, so a right click on the tree opens these
            // items.
            this.ContextMenuStrip = contextMenuStrip1;
            
            contextMenuStrip1.Items.Clear();
            // Each call appends one item wired to its handler; the returned item is not used
            // further.
            ToolStripMenuItem menuItem = AddContextMenu("Select All", contextMenuStrip1.Items, new EventHandler(menu_AllSelect));
            menuItem = AddContextMenu("Cancel All", contextMenuStrip1.Items, new EventHandler(menu_AllUnselect));
            menuItem = AddContextMenu("Inverse", contextMenuStrip1.Items, new EventHandler(menu_ReverseSelect));
            menuItem = AddContextMenu("Collapse All", contextMenuStrip1.Items, new EventHandler(menu_Fold));
            menuItem = AddContextMenu("Expand All", contextMenuStrip1.Items, new EventHandler(menu_UnFold));
        }

        /// <summary>
        /// 获取所有根节点的子节点，包括子节点的子节点
        /// </summary>
        /// <returns></returns>
        public List<TreeNode> GetAllNodes()
        {
            // Collects each root's descendants in depth-first pre-order; the roots themselves are
            // not added, so a tree holding only root nodes yields an empty list.
            List<TreeNode> childrens = new List<TreeNode>();
            foreach (TreeNode node in this.Nodes)
            {
                childrens.AddRange(ChildNodes(node));
            }
            return childrens;
        }
        /// <summary>
        /// 获取指定节点的所有子节点，包括子节点的子节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static IList<TreeNode> ChildNodes(TreeNode node)
        {
            IList<TreeNode> children = new List<TreeNode>();
            // Starts from an empty list, so _ChildNodes never takes its null branch from here; the
            // result excludes the node itself.
            _ChildNodes(node, ref children);

            return children;
        }
        /// <summary>
        /// 获取指定节点的所有子节点，包括子节点的子节点
        /// </summary>
        /// <param name="node"></param>
        /// <param name="children"></param>
        private static void _ChildNodes(TreeNode node, ref IList<TreeNode> children)
        {
            // The list is created only if a caller passed null; each child is added before its own
            // children, which gives pre-order.
            if (children == null) children = new List<TreeNode>();
            foreach (TreeNode childNode in node.Nodes)
            {
                children.Add(childNode);
                _ChildNodes(childNode, ref children);
            }
        }
        /// <summary>
        /// 获取已经勾选的节点列表
        /// </summary>
        /// <returns></returns>
        public IList<TreeNode> CheckedNodes()
        {
            // Walks every root and its subtree; only index 1 counts, so partly checked nodes are
            // never included.
            IList<TreeNode> checkedNodes = new List<TreeNode>();

            foreach (TreeNode node in this.Nodes)
            {
                _CheckedNodes(node, ref checkedNodes);
            }
            return checkedNodes;
        }
        /// <summary>
        /// 获取已经勾选的节点列表
        /// </summary>
        /// <param name="node"></param>
        /// <param name="checkedNodes"></param>
        private void _CheckedNodes(TreeNode node, 
            ref IList<TreeNode> checkedNodes)
        {
            if (checkedNodes == null) checkedNodes = new List<TreeNode>();
            // The node is tested before its children, so results come in pre-order; a node whose
            // index is outside 0..2 reads as Unchecked and is skipped.
            if (CheckState.Checked == GetNodeState(node)) checkedNodes.Add(node);

            foreach (TreeNode childNode in node.Nodes)
            {
                _CheckedNodes(childNode, ref checkedNodes);
            }
        }
        /// <summary>
        /// 获取节点的状态
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static CheckState GetNodeState(TreeNode node)
        {
            // A null node throws here, unlike the setters below, which simply ignore null.
            if (node == null) throw new InvalidOperationException("GetNodeState函数参数为空");
            CheckState checkState = CheckState.Unchecked;
            // Any index other than 0, 1 or 2, such as the -1 a TreeNode starts with when no state
            // was given, falls to the default and reports Unchecked.
            switch (node.StateImageIndex)
            {
                case 0:
                    checkState = CheckState.Unchecked;
                    break;
                case 1:
                    checkState = CheckState.Checked;
                    break;
                case 2:
                    checkState = CheckState.PartChecked;
                    break;
                default:
                    break;
            }
            return checkState;
        }
        /// <summary>
        /// 勾选指定节点
        /// </summary>
        /// <param name="node"></param>
        public void CheckNode(TreeNode node)
        {
            if (node == null) return;

            // Returning when already checked keeps AfterCheckEx from firing for a node whose state
            // did not change; a node at 0, 2 or -1 is switched and reported.
            if (1 == node.StateImageIndex) return;
            node.StateImageIndex = 1;

            // Invoked after the index is updated, so a handler reading GetNodeState sees the new
            // value.
            if (AfterCheckEx != null)
            {
                AfterCheckEx(node);
            }
        }
        /// <summary>
        /// 取消勾选指定节点
        /// </summary>
        /// <param name="node"></param>
        public void UncheckNode(TreeNode node)
        {
            if (node == null) return;

            // Same guard as CheckNode: only a real change to 0 fires AfterCheckEx.
            if (node.StateImageIndex == 0) return;
            node.StateImageIndex = 0;

            if (AfterCheckEx != null)
            {
                AfterCheckEx(node);
            }
        }
        /// <summary>
        /// 设置节点为不完全选状态
        /// </summary>
        /// <param name="node"></param>
        public void PartChecked(TreeNode node)
        {
            if (node == null) return;
            if (2 == node.StateImageIndex) return;

            // Unlike CheckNode and UncheckNode, this never raises AfterCheckEx, so listeners are
            // not told when an ancestor becomes partly checked.
            node.StateImageIndex = 2;
        }
        /// <summary>
        /// 添加一个节点
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="state"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public TreeNode AddNodeEx(string strText,
            CheckState state,
            TreeNode parent = null)
        {
            TreeNode node = new TreeNode(strText);
            // Stores the enum's numeric value directly as the image index, so those values must
            // line up with the 0, 1, 2 image order from the constructor.
            node.StateImageIndex = (int)state;
            if (parent != null)
            {
                parent.Nodes.Add(node);
                // Once attached, every ancestor is recomputed from its children, which may fire
                // AfterCheckEx for ancestors that become fully checked or unchecked; root nodes
                // have no ancestors to recompute.
                SetCheckStateAsChildren(node);
            }
            else
            {
                this.Nodes.Add(node);
            }
            return node;
        }
        /// <summary>
        /// 添加一个节点
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="bCheck"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public TreeNode AddNodeEx(string strText, bool? bCheck,
            TreeNode parent = null)
        {
            TreeNode node = new TreeNode(strText);
            // null maps to partly checked (2), true to checked (1) and false to unchecked (0).
            if (bCheck == null)
            {
                node.StateImageIndex = 2;
            }
            else
            {
                if (bCheck == true)
                    node.StateImageIndex = 1;
                else
                    node.StateImageIndex = 0;
            }
            if (parent != null)
            {
                parent.Nodes.Add(node);
                SetCheckStateAsChildren(node);
            }
            else
            {
                this.Nodes.Add(node);
            }
            return node;
        }
        /// <summary>
        /// 添加一个节点
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public TreeNode AddNodeEx(string strText,
            TreeNode parent = null)
        {
            // No state index is set, so the node keeps the TreeNode default and GetNodeState reads
            // it as Unchecked, while ancestor recounts treat it as neither checked nor partly
            // checked.
            TreeNode node = new TreeNode(strText);
            if (parent != null)
            {
                parent.Nodes.Add(node);
                SetCheckStateAsChildren(node);
            }
            else
                this.Nodes.Add(node);
            return node;
        }
        /// <summary>
        /// 节点被点击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void TreeViewEx_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            
            TreeNode toggledNode = e.Node;
            // Recorded for every click, before the hit test, even when the click misses the icon.
            CurClickNode = toggledNode;

            // The state icon sits just left of the node's text bounds, so only an X strictly
            // between Bounds.X - 15 and Bounds.X counts; with Bounds.X = 40, clicks at 26 through
            // 39 toggle the node, while 25 or 40 do not.
            Rectangle rect = toggledNode.Bounds;
            //只有点击在checkbox图标上才去处理
            if (e.X < rect.X && e.X > rect.X - 15)
            {
                // Checked turns unchecked, while unchecked and partly checked both turn checked; a
                // node with an index outside 0..2 is not toggled, but its relatives are still
                // recomputed below.
                switch (toggledNode.StateImageIndex)
                {
                    case 1:
                        UncheckNode(toggledNode);
                        break;
                    case 0:
                    case 2:
                        CheckNode(toggledNode);
                        break;
                    default:
                        break;
                }

                this.SelectedNode = toggledNode;

                // Propagation runs after the toggle so that ancestors and descendants follow the
                // node's new state.
                UpdateRelNodeState(toggledNode);
            }

            // Raised on every node click, after any toggle and propagation have finished.
            if (AfterClickEvent != null)
            {
                AfterClickEvent(sender, e);
            }
        }
        /// <summary>
        /// 自动计算节点的相关状态
        /// </summary>
        /// <param name="node"></param>
        public void UpdateRelNodeState(TreeNode node)
        {
            // Ancestors are recomputed first from the node and its siblings; descendants are then
            // overwritten with the node's state, and no ancestor reads them, so this order does
            // not alter the result.
            SetCheckStateAsChildren(node);
            SetCheckStateAsParent(node);
        }
        /// <summary>
        /// 设置指定节点的状态
        /// </summary>
        /// <param name="node"></param>
        /// <param name="state"></param>
        public void SetState(TreeNode node, int state)
        {
            if (node == null) return;
            // 0 and 1 map to unchecked and checked; every other value, negatives included, becomes
            // partly checked.
            switch (state)
            {
                case 0:
                    UncheckNode(node);
                    break;
                case 1:
                    CheckNode(node);
                    break;
                default:
                    PartChecked(node);
                    break;
            }
            // Relatives are recomputed even when the node already held the requested state.
            UpdateRelNodeState(node);
        }
        /// <summary>
        /// 获取指定节点的状态
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public int GetState(TreeNode node)
        {
            // Returns the raw image index, which can be -1 for a node added without a state; a
            // null node throws NullReferenceException.
            return node.StateImageIndex;
        }
        /// <summary>
        /// 根据节点的子节点状态值自动设置节点的所有父节点的状态值
        /// </summary>
        /// <param name="node"></param>
        private void SetCheckStateAsChildren(TreeNode node)
        {
            if (node == null) return;
            // Walks from the immediate parent up to the root, recounting each level after the
            // level below it has been updated, so one change reaches all the way up.
            for (TreeNode parent = node.Parent; parent != null; 
                parent = parent.Parent)
            {
                int count = parent.Nodes.Count;
                int checkedCounts = 0;
                int partCheckedCounts = 0;
                foreach (TreeNode childNode in parent.Nodes)
                {
                    if (childNode.StateImageIndex == 1)
                        checkedCounts++;
                    else if(childNode.StateImageIndex == 2)
                        partCheckedCounts++;
                }

                // No checked or partial children clears the parent, all children checked checks
                // it, and anything else makes it partial; with three children of which two are
                // checked, 2 is neither 0 nor 3, so the parent becomes partly checked. The count
                // is never zero, since the starting node is itself one of the children.
                if (checkedCounts == 0 && partCheckedCounts == 0)
                {
                    UncheckNode(parent);
                }
                else if (checkedCounts == count)
                {
                    CheckNode(parent);
                }
                else if (partCheckedCounts > 0 || checkedCounts < count)
                {
                    PartChecked(parent);
                }
            }
        }
        /// <summary>
        /// 自动设置子节点状态
        /// </summary>
        /// <param name="node"></param>
        private void SetCheckStateAsParent(TreeNode node)
        {
            // Leaf nodes end the recursion.
            if (node == null || node.Nodes.Count < 1) return;
            foreach (TreeNode childNode in node.Nodes)
            {
                // Each child copies this node's state rather than keeping its own, so a partly
                // checked node makes its whole subtree partly checked; an index outside 0..2
                // leaves the child unchanged but still recurses into it.
                switch (node.StateImageIndex)
                {
                    case 0:
                        UncheckNode(childNode);
                        break;
                    case 1:
                        CheckNode(childNode);
                        break;
                    case 2:
                        PartChecked(childNode);
                        break;
                    default:
                        break;
                }
                SetCheckStateAsParent(childNode);
            }
        }
        #region 树型控件右键菜单操作
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_AllSelect(object sender, EventArgs e)
        {
            CheckAll();
        }
        /// <summary>
        /// 取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_AllUnselect(object sender, EventArgs e)
        {
            UnCheckAll();
        }
        /// <summary>
        ///  反选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_ReverseSelect(object sender, EventArgs e)
        {
            ReverseCheck();
        }
        /// <summary>
        /// 收起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_Fold(object sender, EventArgs e)
        {
            // CollapseAll and ExpandAll are the TreeView's own methods.
            CollapseAll();
        }
        /// <summary>
        /// 展开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_UnFold(object sender, EventArgs e)
        {
            ExpandAll();
        }
        private ToolStripMenuItem AddContextMenu(string text, ToolStripItemCollection cms, EventHandler callback)
        {
            // A "-" text adds a separator and returns null; null or empty text adds nothing and
            // also returns null, so an item comes back only for real text.
            if (text == "-")
            {
                ToolStripSeparator toollStrip = new ToolStripSeparator();
                cms.Add(toollStrip);
                return null;
            }
            else if (!string.IsNullOrEmpty(text))
            {
                ToolStripMenuItem item = new ToolStripMenuItem(text);
                if (callback != null)
                {
                    item.Click += callback;
                }
                cms.Add(item);
                item.Font = new Font("微软雅黑", 9, FontStyle.Regular);
                return item;
            }
            return null;
        }
        #endregion 树型控件右键菜单
        /// <summary>
        /// 全选
        /// </summary>
        public void CheckAll()
        {
            // Roots have no parent, so checking each one and pushing the state down covers the
            // whole tree without any ancestor recount; AfterCheckEx fires for each node whose
            // state changes.
            foreach (TreeNode node in this.Nodes)
            {
                CheckNode(node);
                SetCheckStateAsParent(node);
            }
        }
        /// <summary>
        /// 取消全选
        /// </summary>
        public void UnCheckAll()
        {
            foreach (TreeNode node in this.Nodes)
            {
                // Mirrors CheckAll, clearing every root and its subtree.
                UncheckNode(node);
                SetCheckStateAsParent(node);
            }
        }
        /// <summary>
        /// 反选
        /// </summary>
        public void ReverseCheck()
        {
            foreach (TreeNode node in this.Nodes)
            {
                ReverseCheck(node);
            }
        }
        /// <summary>
        /// 反选
        /// </summary>
        /// <param name="node"></param>
        private void ReverseCheck(TreeNode node)
        {
            if (node == null) return;
            // Fully checked or unchecked nodes flip together with their whole subtree, while a
            // partly checked node keeps its own index and hands the inversion to each child; an
            // index outside 0..2 reads as Unchecked and becomes checked. A partial parent with
            // child A checked and B unchecked ends with A unchecked and B checked, and the parent
            // stays partial because ancestors are not recounted.
            if (GetNodeState(node) == CheckState.Checked)
            {
                UncheckNode(node);
                SetCheckStateAsParent(node);
            }
            else if (GetNodeState(node) == CheckState.Unchecked)
            {
                CheckNode(node);
                SetCheckStateAsParent(node);
            }
            else if (GetNodeState(node) == CheckState.PartChecked)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    ReverseCheck(child);
                }
            }
        }
        /// <summary>
        /// Raised after every node click with the original sender and event arguments.
        /// </summary>
        public event TreeNodeMouseClickEventHandler AfterClickEvent;
        /// <summary>
        /// 节点被选中后回调
        /// </summary>
        public AfterCheckedEvent AfterCheckEx;
        /// <summary>
        /// Holds the last clicked node whether or not the click toggled it; null until the first
        /// click.
        /// </summary>
        public TreeNode CurClickNode;
    }
}

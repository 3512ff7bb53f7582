/*
 * Builds three check-box trees from the first RevitData in RevitModel: quantity-model categories,
 * types and component types; Revit model categories, families and types; and quantity floors. It
 * turns check changes into element sets that are queued on a VisibilityExternalEvent handler and
 * applied inside Revit by raising an ExternalEvent. LoadData copies stored visibility tables into
 * VData and rebuilds every tree. Update reconciles the existing trees in place. localization must
 * run before the tree builders, because they read _familyTable, _SymbolTable and _SymbolNodeState.
 * When the auto-refresh box is cleared, check handlers only keep the trees in sync, applyBtn
 * computes the full shown and hidden sets, and UpLoad writes the tree states back into VData and,
 * if asked, to storage.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit2GFCCore;
using Revit2GFCModel;
using ModelCheck;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using Floor = Revit2GFCModel.Floor;

namespace Revit2GFCControls.ElementVisibility
{
    /// <summary>
    /// ElementVisibilityPage.xaml 的交互逻辑
    /// </summary>
    public partial class ElementVisibilityPage : Page, IDockablePaneProvider
    {
        /// <summary>
        /// The one shared page instance. Current creates it on first use, and the dockable pane and
        /// other callers share it afterwards.
        /// </summary>
        private static ElementVisibilityPage g_ElementVisibilityPage = null;

        /// <summary>
        /// Creates the page on the first call and returns the same instance on every later call.
        /// Because the constructor is private, this is the only way to get a page.
        /// </summary>
        public static ElementVisibilityPage Current()
        {
            if (g_ElementVisibilityPage == null) { g_ElementVisibilityPage = new ElementVisibilityPage(); }
            return g_ElementVisibilityPage;
        }

        /// <summary>
        /// The handler has to exist before ExternalEvent.Create, because the event raises that
        /// handler. Every check handler and applyBtn_Click fill the handler's ShowElements and
        /// HideElements sets before they raise m_Event.
        /// </summary>
        private ElementVisibilityPage()
        {
            eventHander = new VisibilityExternalEvent();
            m_Event = ExternalEvent.Create(eventHander);
            InitializeComponent();
            // Auto-refresh starts on and Apply starts disabled, the same pairing that
            // cbRefresh_Click keeps when the box is toggled.
            cbRefresh.IsChecked = true;
            applyBtn.IsEnabled = false;

            // Each tree reports its own check changes. gldViewAfterCheck and revitViewAfterCheck
            // briefly detach each other's subscription while they copy states across, so one
            // programmatic check does not set off the other tree's handler.
            gldTypeTreeView.AfterCheckEx += gldViewAfterCheck;
            revitTreeView.AfterCheckEx += revitViewAfterCheck;
            gFloorTreeView.AfterCheckEx += floorViewAfterCheck;
        }

        //模型类别-族-族类型表
        private Dictionary<FamilyTag, HashSet<FamilyTag>> _familyTable = new Dictionary<FamilyTag, HashSet<FamilyTag>>(FamilyTagComparer.Comparer);

        //构件类型-构件表
        private Dictionary<FamilyTag, HashSet<FamilyTag>> _SymbolTable = new Dictionary<FamilyTag, HashSet<FamilyTag>>(FamilyTagComparer.Comparer);

        //构件类型-显示状态
        private Dictionary<FamilyTag, int> _SymbolNodeState = new Dictionary<FamilyTag, int>(FamilyTagComparer.Comparer);

        /// <summary>
        /// Restores stored check states first, then rebuilds all tables and trees. The tree
        /// builders read VData.SymbolVisibleTable and VData.FloorVisibleTable to choose each node's
        /// initial state, so the copying has to come first.
        /// </summary>
        public void LoadData()
        {
            // The stored tables are keyed by the id of a RevitData. Each entry replaces the
            // matching VData table as a whole. Entries whose id finds no RevitData are skipped,
            // and a null table leaves VData untouched.
            var symbolVisibleTable = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetSymbolVisibleTable();
            if (symbolVisibleTable != null)
            {
                foreach (var item in symbolVisibleTable)
                {
                    RevitData rdata = RevitModel.FindRevtiDataById(item.Key);
                    if (rdata != null)
                    {
                        rdata.VData.SymbolVisibleTable = item.Value;
                    }
                }
            }
            var floorVisibleTable = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetFloorVisibleTable();
            if (floorVisibleTable != null)
            {
                foreach (var item in floorVisibleTable)
                {
                    RevitData rdata = RevitModel.FindRevtiDataById(item.Key);
                    if (rdata != null)
                    {
                        rdata.VData.FloorVisibleTable = item.Value;
                    }
                }
            }
            // localization rebuilds _familyTable, which initRevitView reads, and resets
            // _SymbolNodeState to 1. initGLDTypeView then overwrites those states with the stored
            // ones, so this order has to be kept.
            localization();
            initGLDTypeView();
            initRevitView();
            initFloorView();
        }

        /// <summary>
        /// Unlike LoadData, this keeps the existing nodes and only adds or removes nodes to match
        /// the current data, so nodes that survive keep their check states. The floor tree is not
        /// touched here.
        /// </summary>
        public void Update()
        {
            // Must run before updateRevitView, which reads the freshly rebuilt _familyTable for
            // the type level.
            localization();  //更新表格
            updateGldView();  //更新算量模型树图
            updateRevitView();  //更新族树图
        }

        /// <summary>
        /// Reconciles the quantity tree in place. Nodes that are missing get added as checked, and
        /// nodes that are no longer in the data get removed, level by level, from category to type
        /// to component type, then the unmapped list, then the four special roots. It returns early
        /// if either the 算量模型 root or the 未映射构件 root is not found among the top-level nodes.
        /// </summary>
        private void updateGldView()  //更新算量模型树图
        {
            // Uses only the first RevitData, so the collection must hold at least one entry when
            // this is called.
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            Dictionary<string, HashSet<string>> gldClassTable = new Dictionary<string, HashSet<string>>(); // 种类-类型
            HashSet<FamilyTag> mergeSymbols = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);  //所有可见构件类型集合，构件类型既可能是分解构件的，也可能是整体构件的

            // Replaces each mapped type by its part types when DetailSymbolTable has an entry for
            // it, and otherwise keeps the type itself. For example, a type split into two part
            // types adds those two tags, and a type that was not split adds its own tag.
            foreach (var item in rdata.NORMERIXTypeTable)
            {
                if (rdata.DetailSymbolTable.ContainsKey(item.Key))
                {
                    mergeSymbols.UnionWith(rdata.DetailSymbolTable[item.Key]);
                }
                else
                {
                    mergeSymbols.Add(item.Key);
                }
            }
            // Symbols without an ElementTransData entry add nothing to the category-to-type map,
            // so they never get nodes under the 算量模型 root.
            foreach (var symbol in mergeSymbols)
            {
                if (rdata.ElementTransData.ContainsKey(symbol))
                {
                    var transData = rdata.ElementTransData[symbol];
                    if (gldClassTable.ContainsKey(transData.NormerixCategory))
                    {
                        gldClassTable[transData.NormerixCategory].Add(transData.NormerixType);
                    }
                    else
                    {
                        HashSet<string> cSet = new HashSet<string>();
                        cSet.Add(transData.NormerixType);
                        gldClassTable.Add(transData.NormerixCategory, cSet);
                    }
                }
            }

            TreeNode rootNode = null;   //算量模型
            TreeNode unTransNode = null;  //未映射构件
            // Roots are found by their display text, so these strings must stay the same as the
            // labels that initGLDTypeView creates.
            foreach (TreeNode node in gldTypeTreeView.Nodes)
            {
                if (node.Text == "算量模型")
                    rootNode = node;
                if (node.Text == "未映射构件")
                    unTransNode = node;
            }

            if (rootNode == null || unTransNode == null)
                return;

            HashSet<string> subNodes = new HashSet<string>();
            foreach (TreeNode nd in rootNode.Nodes)
            {
                subNodes.Add(nd.Text);
            }
            foreach (var item in gldClassTable)
            {
                if (subNodes.Contains(item.Key))
                {
                    continue;
                }
                // New category nodes start checked.
                gldTypeTreeView.AddNodeEx(item.Key, CheckState.Checked, rootNode);
            }

            // Removing at index i moves the next node into slot i. The i-- makes the loop look at
            // that slot again. For example, removing node 2 of 5 moves node 3 to index 2, and the
            // decrement means it is checked next.
            for (int i = 0; i < rootNode.Nodes.Count; i++)
            {
                TreeNode nd = rootNode.Nodes[i];
                if (!gldClassTable.ContainsKey(nd.Text))
                {
                    rootNode.Nodes.RemoveAt(i);
                    i--;
                }
            }

            //算量模型
            foreach (var item in gldClassTable)
            {
                // The last node with matching text wins. A category missing here is skipped rather
                // than created.
                TreeNode categoryNode = null;
                foreach (TreeNode node in rootNode.Nodes)
                {
                    if (node.Text == item.Key) categoryNode = node;
                }
                if (categoryNode == null)
                {
                    continue;
                }

                HashSet<string> allTypes = new HashSet<string>();
                foreach (TreeNode node in categoryNode.Nodes)
                {
                    allTypes.Add(node.Text);
                }
                foreach (var type in item.Value)
                {
                    if (allTypes.Contains(type))
                    {
                        continue;
                    }
                    // New type nodes start checked, and unlike in initGLDTypeView they get no
                    // string Tag.
                    gldTypeTreeView.AddNodeEx(type, true, categoryNode);
                }

                //移除发生变化构件类型
                for (int i = 0; i < categoryNode.Nodes.Count; i++)
                {
                    TreeNode childNode = categoryNode.Nodes[i];
                    if (!item.Value.Contains(childNode.Text))
                    {
                        categoryNode.Nodes.RemoveAt(i);
                        i--;
                    }
                }
            }

            //构件类型
            Dictionary<string, List<TreeNode>> gldTree = new Dictionary<string, List<TreeNode>>();  // 类别-类型-类型
            // Snapshots each category's type nodes into a list keyed by category text, so the next
            // loops can add component nodes under them.
            foreach (TreeNode oldnode in rootNode.Nodes)
            {
                List<TreeNode> typelist = new List<TreeNode>();
                foreach (TreeNode newnode in oldnode.Nodes)
                {
                    typelist.Add(newnode);
                }
                gldTree[oldnode.Text] = typelist;
            }

            foreach (var item in gldTree)
            {
                foreach (TreeNode typeNode in item.Value)
                {
                    //本次所有鼠标点击要检查的构件类型个数
                    HashSet<FamilyTag> tagSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                    // Scans every ElementTransData entry for each type node, so the cost grows
                    // with type nodes times entries. This set can include symbols outside
                    // mergeSymbols, as long as their category and type match.
                    foreach (var tagItem in rdata.ElementTransData)
                    {
                        if (tagItem.Value.NormerixCategory == item.Key && tagItem.Value.NormerixType == typeNode.Text)
                        {
                            tagSet.Add(tagItem.Key);
                        }
                    }
                    //节点中是否有相应类型构件
                    foreach (var tag in tagSet)
                    {
                        bool repeat = false;
                        foreach (TreeNode symbolNode in typeNode.Nodes)
                        {
                            if (symbolNode.Tag == null)
                                continue;
                            // Existing children are matched by the FamilyTag's Equals against the
                            // node Tag, not by display text.
                            if (tag.Equals(symbolNode.Tag))
                            {
                                repeat = true;
                                break;
                            }
                        }
                        if (!repeat)
                        {
                            // New component nodes use the plain tag name, without the
                            // duplicate-name suffix that initGLDTypeView may add.
                            TreeNode symbolNode = gldTypeTreeView.AddNodeEx(tag.Name, true, typeNode);
                            symbolNode.Tag = tag;
                        }
                    }
                    //节点中不是该构件类型时删除
                    for (int i = 0; i < typeNode.Nodes.Count; i++)
                    {
                        // Children with no Tag are removed along with those whose tag no longer
                        // maps to this category and type.
                        TreeNode symbolNode = (typeNode.Nodes[i] as TreeNode);
                        if (symbolNode.Tag == null)
                        {
                            typeNode.Nodes.RemoveAt(i);
                            i--;
                        }
                        else if (tagSet.Contains(symbolNode.Tag as FamilyTag) == false)
                        {
                            typeNode.Nodes.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            //未映射构件
            HashSet<FamilyTag> unTransTags = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);

            // Unmapped means the NORMERIXTypeTable value is null or empty.
            var emptyCategoryItems = from item in rdata.NORMERIXTypeTable
                                     where string.IsNullOrEmpty(item.Value)  //为空的未映射构件
                                     select item;

            foreach (var item in emptyCategoryItems)
            {
                unTransTags.Add(item.Key);
            }

            foreach (var tag in unTransTags)
            {
                bool repeat = false;
                foreach (TreeNode typeNode in unTransNode.Nodes)
                {
                    if (typeNode.Tag == null)
                        continue;
                    if (tag.Equals(typeNode.Tag))
                    {
                        repeat = true;
                        break;
                    }
                }
                if (!repeat)
                {
                    string name = tag.Name;
                    // Adds the system type name, cut at its last '[', as a suffix. For example, a
                    // system type name of "ABC[xyz" gives LastIndexOf 3, Remove(3) gives "ABC",
                    // and the label becomes Name + "(ABC)". A name with no '[' is used whole.
                    if (!string.IsNullOrEmpty(tag.SystemTypeName))
                    {
                        string systype = tag.SystemTypeName;
                        int loc = systype.LastIndexOf("[");
                        if (loc != -1)
                        {
                            systype = systype.Remove(loc);
                        }
                        name = name + "(" + systype + ")";
                    }
                    TreeNode typeNode = gldTypeTreeView.AddNodeEx(name, true, unTransNode);
                    typeNode.Tag = tag;
                }
            }
            // Removes unmapped nodes whose tag is missing, of another type, or no longer among the
            // unmapped keys.
            for (int i = 0; i < unTransNode.Nodes.Count; i++)
            {
                TreeNode typeNode = unTransNode.Nodes[i];
                if (typeNode.Tag == null || typeNode.Tag.GetType() != typeof(FamilyTag))
                {
                    unTransNode.Nodes.RemoveAt(i);
                    i--;
                }
                if (unTransTags.Contains<object>(typeNode.Tag) == false)
                {
                    unTransNode.Nodes.RemoveAt(i);
                    i--;
                }
            }

            // Each special root gets the keys of its VData table as its wanted children. When that
            // table is empty, updateNodes is not called, so the root's existing children stay as
            // they are.
            foreach (TreeNode node in gldTypeTreeView.Nodes)
            {
                HashSet<FamilyTag> typeSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                TreeNode rootnode = null;
                switch (node.Text)
                {
                    case "注释类别":
                        typeSet.UnionWith(rdata.VData.AnnotationCatTable.Keys);
                        rootnode = node;
                        break;
                    case "分析模型类别":
                        typeSet.UnionWith(rdata.VData.AnalyticalModelCatTable.Keys);
                        rootnode = node;
                        break;
                    case "CAD链接":
                        typeSet.UnionWith(rdata.VData.CADLinkTable.Keys);
                        rootnode = node;
                        break;
                    case "Revit链接":
                        typeSet.UnionWith(rdata.VData.RevitLinkTable.Keys);
                        rootnode = node;
                        break;
                }
                if (typeSet != null && rootnode != null && typeSet.Count > 0)
                {
                    updateNodes(node, typeSet);
                }
            }

            gldTypeTreeView.ExpandAll();
        }

        /// <summary>
        /// Reconciles the Revit tree in place. The category level follows CategoryTable keys, the
        /// family level follows CategoryTable values, and the type level follows _familyTable,
        /// which localization has just rebuilt. After that come the four special roots. Nodes that
        /// are added start checked.
        /// </summary>
        private void updateRevitView()  //更新族树图
        {
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];

            TreeNode modelNode = null;
            // Finds the model-category root by its label, so the text must stay the same as in
            // initRevitView.
            foreach (TreeNode node in revitTreeView.Nodes)
            {
                if (node.Text == "模型类别")
                {
                    modelNode = node;
                    break;
                }
            }

            //模型类别
            HashSet<FamilyTag> categories = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
            categories.UnionWith(rdata.CategoryTable.Keys);
            foreach (FamilyTag cat in categories)
            {
                bool repeat = false;
                // There is no break after a match. Scanning on does not change the result, because
                // repeat only ever turns true.
                foreach (TreeNode typeNode in modelNode.Nodes)
                {
                    if (typeNode.Tag == null)
                        continue;
                    if (cat.Equals(typeNode.Tag))
                    {
                        repeat = true;
                    }
                }
                if (!repeat)
                {
                    TreeNode typeNode = revitTreeView.AddNodeEx(cat.Name, true, modelNode);
                    typeNode.Tag = cat;
                }
            }
            //移除本次不显示的数据
            for (int i = 0; i < modelNode.Nodes.Count; i++)
            {
                TreeNode typeNode = modelNode.Nodes[i];
                if (typeNode.Tag == null || typeNode.Tag.GetType() != typeof(FamilyTag))
                {
                    modelNode.Nodes.RemoveAt(i);
                    i--;
                }
                else if (categories.Contains(typeNode.Tag as FamilyTag) == false)
                {
                    modelNode.Nodes.RemoveAt(i);
                    i--;
                }
            }

            //族类型
            foreach (TreeNode typenode in modelNode.Nodes)
            {
                if (typenode.Tag == null || typenode.Tag.GetType() != typeof(FamilyTag))
                    continue;
                // Category nodes with no CategoryTable entry keep their existing family children
                // unchanged.
                if (!rdata.CategoryTable.ContainsKey(typenode.Tag as FamilyTag))
                {
                    continue;
                }
                //已创建但未计算的族需要移除
                HashSet<FamilyTag> familys = rdata.CategoryTable[typenode.Tag as FamilyTag];
                foreach (FamilyTag fam in familys)
                {
                    bool repeat = false;
                    foreach (TreeNode famnode in typenode.Nodes)
                    {
                        if (famnode.Tag == null)
                            continue;
                        if (fam.Equals(famnode.Tag))
                        {
                            repeat = true;
                            break;
                        }
                    }
                    if (!repeat) revitTreeView.AddNodeEx(fam.Name, true, typenode).Tag = fam;
                }
                //移除本次不显示的数据
                for (int i = 0; i < typenode.Nodes.Count; i++)
                {
                    TreeNode famnode = typenode.Nodes[i];
                    if (famnode.Tag == null || famnode.Tag.GetType() != typeof(FamilyTag))
                    {
                        typenode.Nodes.RemoveAt(i);
                        i--;
                    }
                    else if (familys.Contains(famnode.Tag as FamilyTag) == false)
                    {
                        typenode.Nodes.RemoveAt(i);
                        i--;
                    }
                }
            }

            //实例
            List<TreeNode> allfamilies = new List<TreeNode>();
            foreach (TreeNode typenode in modelNode.Nodes)
            {
                foreach (TreeNode famiNode in typenode.Nodes)
                {
                    allfamilies.Add(famiNode);
                }
            }
            foreach (TreeNode familynode in allfamilies)
            {
                if (familynode.Tag == null || familynode.Tag.GetType() != typeof(FamilyTag))
                {
                    continue;
                }
                // A family with no _familyTable entry keeps whatever type children it already has.
                if (!_familyTable.ContainsKey(familynode.Tag as FamilyTag))
                    continue;
                //已创建但未计算的族需要移除
                HashSet<FamilyTag> symbols = _familyTable[familynode.Tag as FamilyTag];
                foreach (FamilyTag sym in symbols)
                {
                    bool repeat = false;
                    foreach (TreeNode symbnode in familynode.Nodes)
                    {
                        if (symbnode.Tag == null)
                            continue;
                        if (sym.Equals(symbnode.Tag))
                        {
                            repeat = true;
                            break;
                        }
                    }
                    // New type nodes start checked and carry the FamilyTag from _familyTable as
                    // their Tag.
                    if (!repeat) revitTreeView.AddNodeEx(sym.Name, true, familynode).Tag = sym;
                }
                //移除本次不显示的数据
                for (int i = 0; i < familynode.Nodes.Count; i++)
                {
                    TreeNode symbnode = familynode.Nodes[i];
                    if (symbnode.Tag == null || symbnode.Tag.GetType() != typeof(FamilyTag))
                    {
                        familynode.Nodes.RemoveAt(i);
                        i--;
                    }
                    else if (symbols.Contains(symbnode.Tag as FamilyTag) == false)
                    {
                        familynode.Nodes.RemoveAt(i);
                        i--;
                    }
                }
            }

            // Same special-root pass as in updateGldView, applied to the Revit tree.
            foreach (TreeNode node in revitTreeView.Nodes)
            {
                HashSet<FamilyTag> typeSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                TreeNode rootnode = null;
                switch (node.Text)
                {
                    case "注释类别":
                        typeSet.UnionWith(rdata.VData.AnnotationCatTable.Keys);
                        rootnode = node;
                        break;
                    case "分析模型类别":
                        typeSet.UnionWith(rdata.VData.AnalyticalModelCatTable.Keys);
                        rootnode = node;
                        break;
                    case "CAD链接":
                        typeSet.UnionWith(rdata.VData.CADLinkTable.Keys);
                        rootnode = node;
                        break;
                    case "Revit链接":
                        typeSet.UnionWith(rdata.VData.RevitLinkTable.Keys);
                        rootnode = node;
                        break;
                }
                if (typeSet != null && rootnode != null && typeSet.Count > 0)
                {
                    updateNodes(node, typeSet);
                }
            }

            revitTreeView.ExpandAll();
        }

        /// <summary>
        /// Makes the children of parent match table. It adds a child for each tag that no child's
        /// Tag equals. It removes children whose Tag is null, not exactly a FamilyTag, or not in
        /// the table. The placeholder under 注释类别 has no Tag, so it is removed the first time this
        /// runs on that root with a non-empty table.
        /// </summary>
        private void updateNodes(TreeNode parent, HashSet<FamilyTag> table) //更新树图公共方法
        {
            if (parent == null)
                return;
            foreach (FamilyTag type in table)
            {
                bool repeat = false;
                foreach (TreeNode depnode in parent.Nodes)
                {
                    if (depnode.Tag == null)
                        continue;
                    if (type.Equals(depnode.Tag))
                    {
                        repeat = true;
                        break;
                    }
                }
                if (!repeat)
                    revitTreeView.AddNodeEx(type.Name, true, parent).Tag = type;  //创建注释类别节点
            }
            for (int i = 0; i < parent.Nodes.Count; i++)
            {
                TreeNode depnode = parent.Nodes[i];
                if (depnode.Tag == null || depnode.Tag.GetType() != typeof(FamilyTag))
                {
                    parent.Nodes.RemoveAt(i);
                    i--;
                }
                else if (table.Contains(depnode.Tag as FamilyTag) == false)
                {
                    parent.Nodes.RemoveAt(i);
                    i--;
                }
            }
        }

        //表格初始化
        private void localization()
        {
            // Returns without clearing anything when there is no RevitData, so tables from an
            // earlier document stay in place.
            if (RevitModel.Current().RevitDataCollection.Count < 1)
                return;

            // Only these two tables are rebuilt. _SymbolNodeState keeps its entries across calls,
            // and the loop at the end only resets them to 1.
            _familyTable.Clear();
            _SymbolTable.Clear();

            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            // For each family in FamilyTable, records its types in _familyTable. In _SymbolTable
            // it maps each type to the component types whose elements it stands for.
            foreach (var keyValue in rdata.FamilyTable)  //模型类别
            {
                HashSet<FamilyTag> symbolSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                foreach (var item in keyValue.Value)  //族实例
                {
                    // Rebuilds the tag from name and ID. Both tables are keyed or filled by this
                    // rebuilt tag, so lookups with tree-node tags rely on FamilyTagComparer
                    // treating it as equal to the original.
                    FamilyTag newTag = new FamilyTag(item.Name, item.ID);
                    symbolSet.Add(newTag);
                    HashSet<FamilyTag> curTags = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                    // A type split into parts stands for its part types, and one that was not
                    // split stands for itself. This matches how mergeSymbols is built for the
                    // quantity tree.
                    if (rdata.DetailSymbolTable.ContainsKey(item))
                    {
                        curTags.UnionWith(rdata.DetailSymbolTable[item]);
                    }
                    else
                    {
                        curTags.Add(item);
                    }

                    // When two items give equal rebuilt tags, their sets are merged rather than
                    // replaced.
                    if (_SymbolTable.ContainsKey(newTag))
                    {
                        _SymbolTable[newTag].UnionWith(curTags);
                    }
                    else
                    {
                        HashSet<FamilyTag> hSet = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                        hSet.UnionWith(curTags);
                        _SymbolTable[newTag] = hSet;
                    }
                }
                _familyTable[keyValue.Key] = symbolSet;
            }
            // Marks every component type as visible (1). initGLDTypeView later overwrites this
            // with stored states. Update does not, so after Update every listed symbol counts as
            // visible again.
            foreach (var item in _SymbolTable)
            {
                foreach (var symbol in item.Value)
                {
                    _SymbolNodeState[symbol] = 1;
                }
            }
        }

        /// <summary>
        /// Adds a checked node with no Tag. The check handlers return early for it, and UpLoad
        /// skips it, so it never affects visibility.
        /// </summary>
        private void addPlaceHolder(TreeViewEx treeView, TreeNode parentNode)
        {
            var typeNode = treeView.AddNodeEx("管道占位符", true, parentNode);
        }

        /// <summary>
        /// Clears the quantity tree and rebuilds it in this order: 算量模型 with category, type and
        /// component levels; then 未映射构件; then the four special roots. Leaf states come from
        /// VData.SymbolVisibleTable, defaulting to 1. The int is cast to the WinForms CheckState,
        /// where 0 is Unchecked, 1 is Checked and 2 is Indeterminate.
        /// </summary>
        private void initGLDTypeView()
        {
            gldTypeTreeView.Nodes.Clear();
            // With no RevitData the tree stays empty, and the method returns before setting
            // SelectedNode.
            if (RevitModel.Current().RevitDataCollection.Count < 1)
                return;

            //插入算量模型节点
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            Dictionary<string, HashSet<string>> gldClassTable = new Dictionary<string, HashSet<string>>(); // 种类-类型
            HashSet<FamilyTag> mergeSymbols = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);  //所有可见构件类型集合，构件类型既可能是分解构件的，也可能是整体构件的
            // Builds the same category-to-type map as updateGldView, so the two methods have to
            // group symbols the same way.
            foreach (var item in rdata.NORMERIXTypeTable)
            {
                if (rdata.DetailSymbolTable.ContainsKey(item.Key))
                {
                    mergeSymbols.UnionWith(rdata.DetailSymbolTable[item.Key]);
                }
                else
                {
                    mergeSymbols.Add(item.Key);
                }
            }
            foreach (var symbol in mergeSymbols)
            {
                if (rdata.ElementTransData.ContainsKey(symbol))
                {
                    var transData = rdata.ElementTransData[symbol];
                    if (gldClassTable.ContainsKey(transData.NormerixCategory))
                    {
                        gldClassTable[transData.NormerixCategory].Add(transData.NormerixType);
                    }
                    else
                    {
                        HashSet<string> cSet = new HashSet<string>();
                        cSet.Add(transData.NormerixType);
                        gldClassTable.Add(transData.NormerixCategory, cSet);
                    }
                }
            }
            // The root is added with no parent and uses AddNodeEx's default check state.
            var modelNode = gldTypeTreeView.AddNodeEx("算量模型");
            foreach (var category in gldClassTable)  //建筑、结构、机电等
            {
                var categoryNode = gldTypeTreeView.AddNodeEx(category.Key, true, modelNode);
                foreach (var type in category.Value)  //墙、板
                {
                    var typeNode = gldTypeTreeView.AddNodeEx(type, true, categoryNode);
                    // Type nodes carry their string name as Tag. Handlers and UpLoad only act on
                    // FamilyTag tags, so they ignore these nodes.
                    typeNode.Tag = type;
                    HashSet<string> hSet = new HashSet<string>();
                    foreach (var symbol in mergeSymbols)  //AIR-1型
                    {
                        // Keeps only symbols whose translation data matches both this category and
                        // this type.
                        if (!rdata.ElementTransData.ContainsKey(symbol))
                        {
                            continue;
                        }
                        if (rdata.ElementTransData[symbol].NormerixCategory != category.Key)
                        {
                            continue;
                        }
                        if (rdata.ElementTransData[symbol].NormerixType != type)
                        {
                            continue;
                        }
                        string curType = symbol.Name;
                        // When an earlier symbol under this type already used the same label, a
                        // suffix is added: the family name if there is no system type name,
                        // otherwise the system type name cut at its last '['. For example, two
                        // symbols named "A" show as "A" and then "A(family name)".
                        if (hSet.Contains(curType))
                        {
                            HashSet<Element> eSet = null;
                            if (rdata.PartSymbolTable.ContainsKey(symbol))
                            {
                                eSet = rdata.PartSymbolTable[symbol];
                            }
                            else if (rdata.SymbolTable.ContainsKey(symbol))
                            {
                                eSet = rdata.SymbolTable[symbol];
                            }

                            // A duplicate name whose elements are missing, or whose family cannot
                            // be resolved, gets no node at all. It is skipped before being added
                            // to hSet.
                            if (eSet == null || eSet.Count < 1)
                            {
                                continue;
                            }
                            FamilyTag fFamily = RevitController.Family(eSet.First());
                            if (fFamily == null)
                            {
                                continue;
                            }
                            string systype = symbol.SystemTypeName;
                            if (string.IsNullOrEmpty(systype))
                            {
                                curType = curType + "(" + fFamily.Name + ")";
                            }
                            else
                            {
                                int loc = systype.LastIndexOf("[");
                                if (loc != -1)
                                {
                                    systype = systype.Remove(loc);
                                }
                                curType = curType + "(" + systype + ")";
                            }
                        }
                        // hSet stores the label actually used, so a third symbol with the same raw
                        // name still matches the first, unsuffixed entry.
                        hSet.Add(curType);
                        int state = 1;
                        if (rdata.VData.SymbolVisibleTable.ContainsKey(symbol))
                        {
                            state = rdata.VData.SymbolVisibleTable[symbol];
                        }
                        TreeNode symbolNode = gldTypeTreeView.AddNodeEx(curType, (CheckState)state, typeNode);
                        symbolNode.Tag = symbol;
                        // Records the stored state, so updateRevitViewCheckStae computes family
                        // states from what the tree shows.
                        _SymbolNodeState[symbol] = state;
                    }
                }
            }
            //插入未映射构件节点
            HashSet<string> sNames = new HashSet<string>();
            TreeNode unTransNode = gldTypeTreeView.AddNodeEx("未映射构件", true);
            foreach (var item in rdata.NORMERIXTypeTable)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    continue;
                }
                // Indexes SymbolTable directly, so each unmapped key is expected to be present
                // there with at least one element.
                HashSet<Element> elesSet = rdata.SymbolTable[item.Key];
                string curName = item.Key.Name;
                // sNames stores raw names, so every repeat of a name gets the family-name or
                // system-type suffix, not just the second.
                if (sNames.Contains(curName))  //curFamilyName在之前的循环中已经出现过
                {
                    FamilyTag fFamily = RevitController.Family(elesSet.First());
                    string systype = item.Key.SystemTypeName;
                    if (string.IsNullOrEmpty(systype))
                    {
                        curName = curName + "(" + fFamily.Name + ")";
                    }
                    else
                    {
                        int loc = systype.LastIndexOf("[");
                        if (loc != -1)
                        {
                            systype = systype.Remove(loc);
                        }
                        curName = curName + "(" + systype + ")";
                    }
                }
                sNames.Add(item.Key.Name);
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                // Unmapped nodes get their stored state but are not recorded in _SymbolNodeState.
                TreeNode typeNode = gldTypeTreeView.AddNodeEx(curName, (CheckState)state, unTransNode);
                typeNode.Tag = item.Key;
            }
            //插入注释类别节点
            var anns = gldTypeTreeView.AddNodeEx("注释类别");
            // The placeholder goes in before the annotation categories, so it is the first child
            // of 注释类别.
            addPlaceHolder(gldTypeTreeView, anns);

            // Each special root lists the keys of its VData table, with states taken from
            // SymbolVisibleTable and defaulting to checked.
            foreach (var item in rdata.VData.AnnotationCatTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = gldTypeTreeView.AddNodeEx(item.Key.Name, (CheckState)state, anns);
                typeNode.Tag = item.Key;
            }
            //插入分析模型类别节点
            var annls = gldTypeTreeView.AddNodeEx("分析模型类别");
            foreach (var item in rdata.VData.AnalyticalModelCatTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = gldTypeTreeView.AddNodeEx(item.Key.Name, (CheckState)state, annls);
                typeNode.Tag = item.Key;
            }
            //插入CAD链接节点
            var cads = gldTypeTreeView.AddNodeEx("CAD链接");
            foreach (var item in rdata.VData.CADLinkTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = gldTypeTreeView.AddNodeEx(item.Key.Name, (CheckState)state, cads);
                typeNode.Tag = item.Key;
            }
            //插入Revit链接节点
            var revitlink = gldTypeTreeView.AddNodeEx("Revit链接");
            foreach (var item in rdata.VData.RevitLinkTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = gldTypeTreeView.AddNodeEx(item.Key.Name, (CheckState)state, revitlink);
                typeNode.Tag = item.Key;
            }
            gldTypeTreeView.ExpandAll();
            // Selects the first root, which is 算量模型, because it is added first.
            gldTypeTreeView.SelectedNode = gldTypeTreeView.Nodes[0];
        }

        /// <summary>
        /// Clears the Revit tree and rebuilds it as 模型类别, then category, family and type, followed
        /// by the same four special roots as the quantity tree. Category and family nodes always
        /// start checked. Only type leaves and special-root children read stored states.
        /// </summary>
        private void initRevitView()
        {
            revitTreeView.Nodes.Clear();

            if (RevitModel.Current().RevitDataCollection.Count < 1)
                return;
            //插入模型类别节点
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            var modelCategories = revitTreeView.AddNodeEx("模型类别");

            foreach (var category in rdata.CategoryTable)
            {
                var categoryNode = revitTreeView.AddNodeEx(category.Key.Name, true, modelCategories);
                categoryNode.Tag = category.Key;
                foreach (FamilyTag famTag in category.Value)
                {
                    var typeNode = revitTreeView.AddNodeEx(famTag.Name, true, categoryNode);
                    typeNode.Tag = famTag;
                    // The type level exists only for families that localization put in
                    // _familyTable.
                    if (_familyTable.ContainsKey(famTag))
                    {
                        HashSet<string> nodeNames = new HashSet<string>();
                        foreach (FamilyTag symTag in _familyTable[famTag])
                        {
                            int state = 1;
                            if (rdata.VData.SymbolVisibleTable.ContainsKey(symTag))
                            {
                                state = rdata.VData.SymbolVisibleTable[symTag];
                            }
                            // The state is read before this check, but a type whose name was
                            // already used under this family is skipped and gets no node.
                            if (nodeNames.Contains(symTag.Name))  //重复则不加
                            {
                                continue;
                            }
                            nodeNames.Add(symTag.Name);
                            var famNode = revitTreeView.AddNodeEx(symTag.Name, (CheckState)state, typeNode);
                            famNode.Tag = symTag;
                        }
                    }
                }
            }

            //插入注释类别节点
            var anns = revitTreeView.AddNodeEx("注释类别");
            addPlaceHolder(revitTreeView, anns);
            foreach (var item in rdata.VData.AnnotationCatTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = revitTreeView.AddNodeEx(item.Key.Name, (CheckState)state, anns);
                typeNode.Tag = item.Key;
            }
            //插入分析模型类别节点
            var annls = revitTreeView.AddNodeEx("分析模型类别");
            foreach (var item in rdata.VData.AnalyticalModelCatTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = revitTreeView.AddNodeEx(item.Key.Name, (CheckState)state, annls);
                typeNode.Tag = item.Key;
            }
            //插入CAD链接节点
            var cads = revitTreeView.AddNodeEx("CAD链接");
            foreach (var item in rdata.VData.CADLinkTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = revitTreeView.AddNodeEx(item.Key.Name, (CheckState)state, cads);
                typeNode.Tag = item.Key;
            }
            //插入Revit链接节点
            var revitlink = revitTreeView.AddNodeEx("Revit链接");
            foreach (var item in rdata.VData.RevitLinkTable)
            {
                int state = 1;
                if (rdata.VData.SymbolVisibleTable.ContainsKey(item.Key))
                {
                    state = rdata.VData.SymbolVisibleTable[item.Key];
                }
                TreeNode typeNode = revitTreeView.AddNodeEx(item.Key.Name, (CheckState)state, revitlink);
                typeNode.Tag = item.Key;
            }
            revitTreeView.ExpandAll();
            revitTreeView.SelectedNode = revitTreeView.Nodes[0];
        }

        /// <summary>
        /// Rebuilds the floor tree as one 算量楼层 root with a node per floor key of FloorBelongTable.
        /// Each floor node is labelled by ToDescript and carries the floor as its Tag.
        /// </summary>
        private void initFloorView()  //加载树图
        {
            gFloorTreeView.Nodes.Clear();

            if (RevitModel.Current().RevitDataCollection.Count < 1)
                return;

            //插入算量楼层节点
            var modelCategories = gFloorTreeView.AddNodeEx("算量楼层");
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];

            List<Floor.GFloor> sortFloors = rdata.FloorBelongTable.Keys.ToList();
            // Floors are sorted with GFloor.OrderByBigger, so the node order follows that
            // comparison, not dictionary order.
            sortFloors.Sort(Floor.GFloor.OrderByBigger);
            foreach (var floor in sortFloors)
            {
                int state = 1;
                // Floors with no stored state start checked.
                if (RevitModel.Current().RevitDataCollection[0].VData.FloorVisibleTable.ContainsKey(floor))
                {
                    state = RevitModel.Current().RevitDataCollection[0].VData.FloorVisibleTable[floor];
                }
                TreeNode typeNode = gFloorTreeView.AddNodeEx(floor.ToDescript(), (CheckState)state, modelCategories);
                typeNode.Tag = floor;
            }
            gFloorTreeView.ExpandAll();
            gFloorTreeView.SelectedNode = gFloorTreeView.Nodes[0];
        }

        //按构件类别显示

        private void gldViewAfterCheck(TreeNode e)
        {
            // Runs when a quantity-tree node is checked or cleared, and acts only on nodes tagged
            // with a FamilyTag. It records the node's state, mirrors it into the Revit tree, and,
            // when auto-refresh is on, queues that type's elements to be shown or hidden.
            TreeNode gldNode = e;
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            HashSet<Element> eSet = new HashSet<Element>(ElementComparer.Comparer);  //所有要显示或隐藏的构件
            if (!(gldNode.Tag is FamilyTag)) return;
            FamilyTag symbol = gldNode.Tag as FamilyTag;
            // Only symbols already known to _SymbolNodeState are updated, so unmapped nodes do not
            // change the family states computed for the Revit tree.
            if (_SymbolNodeState.ContainsKey(symbol))
            {
                _SymbolNodeState[symbol] = (int)TreeViewEx.GetNodeState(gldNode);
            }
            //算量模型树图check与revit树图check联动
            revitTreeView.AfterCheckEx -= revitViewAfterCheck;
            updateRevitViewCheckStae(gldNode);
            revitTreeView.AfterCheckEx += revitViewAfterCheck;

            // With auto-refresh off, only the tree sync above takes place, and applyBtn_Click does
            // the showing and hiding later.
            if (cbRefresh.IsChecked == false) return;

            // Part elements take priority over whole-type elements, matching how component nodes
            // were built from DetailSymbolTable.
            if (rdata.PartSymbolTable.ContainsKey(symbol))
            {
                eSet.UnionWith(rdata.PartSymbolTable[symbol]);
            }
            else if (rdata.SymbolTable.ContainsKey(symbol))
            {
                eSet.UnionWith(rdata.SymbolTable[symbol]);
            }
            // Symbols with translation data are limited to elements on checked floors. Symbols
            // without it instead add whatever VData.FilterElements returns, with no floor filter.
            if (rdata.ElementTransData.Keys.Any(key => key.AlmostEqual(symbol)))  //很多系统族没有转换数据（不是特殊类别），因此不会出现在 GLDTable 里
            {
                HashSet<Element> floorEles = new HashSet<Element>(ElementComparer.Comparer);
                var floorNodes = gFloorTreeView.CheckedNodes();
                foreach (var node in floorNodes)
                {
                    if (TreeViewEx.GetNodeState(node) == CheckState.Checked
                        && node.Tag != null && node.Tag is Floor.GFloor)
                    {
                        foreach (var item in rdata.FloorBelongTable)
                        {
                            // Floors are compared with GFloor.FloorComparer over every entry
                            // rather than by dictionary lookup. Only valid Revit elements are
                            // collected.
                            if (Floor.GFloor.FloorComparer.Equals(item.Key, node.Tag as Floor.GFloor))
                            {
                                floorEles.UnionWith(item.Value.Where(p => p.IsValidObject));
                            }
                        }
                    }
                }
                // For example, if a type has 10 elements and 4 lie on checked floors, only those 4
                // are shown or hidden. If no floor is checked, the set is empty.
                eSet.IntersectWith(floorEles);
            }
            else
            {
                eSet.UnionWith(rdata.VData.FilterElements(symbol));
            }

            //生成Revit对应的事件
            var nodeState = TreeViewEx.GetNodeState(gldNode);
            // Any state other than Checked, including Indeterminate, hides. This handler only adds
            // to the handler's sets, and applyBtn_Click is the place that clears them.
            if (nodeState == CheckState.Checked)
                eventHander.ShowElements.UnionWith(eSet);
            else
                eventHander.HideElements.UnionWith(eSet);
            m_Event.Raise();  //响起事件
        }

        //按族类别显示
        private void revitViewAfterCheck(TreeNode e)
        {
            // Runs when a Revit-tree node changes. It copies the state to every quantity-tree node
            // whose tag AlmostEquals this one, then, with auto-refresh on, queues the matching
            // elements for showing or hiding.
            TreeNode rvtNode = e;
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];

            if (!(rvtNode.Tag is FamilyTag)) return;
            FamilyTag symbol = rvtNode.Tag as FamilyTag;

            //树图联动
            gldTypeTreeView.AfterCheckEx -= gldViewAfterCheck;
            var gldnodes = gldTypeTreeView.GetAllNodes();
            int state = revitTreeView.GetState(rvtNode);

            foreach (TreeNode node in gldnodes)
            {
                if (node.Tag == null || node.Tag.GetType() != typeof(FamilyTag))
                    continue;
                //所有相同特性的族
                if (symbol.AlmostEqual(node.Tag as FamilyTag))
                {
                    gldTypeTreeView.SetState(node, state);
                    // Records the new state only for component types that _SymbolTable lists under
                    // this tag, keeping the family-level counts in updateRevitViewCheckStae
                    // consistent.
                    if (_SymbolTable.ContainsKey(symbol) && _SymbolTable[symbol].Contains(node.Tag as FamilyTag))
                    {
                        _SymbolNodeState[node.Tag as FamilyTag] = state;
                    }
                }
            }
            gldTypeTreeView.AfterCheckEx += gldViewAfterCheck;

            if (cbRefresh.IsChecked == false) return;

            //做显影操作
            HashSet<Element> eSet = new HashSet<Element>(ElementComparer.Comparer);
            // Gathers elements of every SymbolTable key that AlmostEquals the tag. Unlike the
            // quantity handler, it does not consult PartSymbolTable.
            foreach (var item in rdata.SymbolTable)
            {
                if (item.Key.AlmostEqual(symbol)) eSet.UnionWith(item.Value);
            }

            // Same floor restriction as in gldViewAfterCheck: types with translation data are
            // limited to checked floors, and the rest add FilterElements results.
            if (rdata.ElementTransData.Keys.Any(key => key.AlmostEqual(symbol)))  //很多系统族没有转换数据（不是特殊类别），因此不会出现在 GLDTable 里
            {
                HashSet<Element> floorEles = new HashSet<Element>(ElementComparer.Comparer);
                var floorNodes = gFloorTreeView.CheckedNodes();

                foreach (var node in floorNodes)
                {
                    if (TreeViewEx.GetNodeState(node) == CheckState.Checked
                        && node.Tag != null && node.Tag is Floor.GFloor)
                    {
                        foreach (var item in rdata.FloorBelongTable)
                        {
                            if (Floor.GFloor.FloorComparer.Equals(item.Key, node.Tag as Floor.GFloor))
                            {
                                floorEles.UnionWith(item.Value.Where(p => p.IsValidObject));
                            }
                        }
                    }
                }
                eSet.IntersectWith(floorEles);
            }
            else
            {
                eSet.UnionWith(rdata.VData.FilterElements(symbol));
            }
            //生成Revit对应的事件
            var nodeState = TreeViewEx.GetNodeState(rvtNode);
            if (nodeState == CheckState.Checked)
                eventHander.ShowElements.UnionWith(eSet);
            else
                eventHander.HideElements.UnionWith(eSet);
            m_Event.Raise();  //响起事件
        }

        //楼层显示
        private void floorViewAfterCheck(TreeNode e)
        {
            // Returns at once when auto-refresh is off, so floor changes take effect only through
            // applyBtn_Click.
            if (cbRefresh.IsChecked == false) return;
            TreeNode floorNode = e;
            if (!(floorNode.Tag is Floor.GFloor)) return;
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            // Collects elements of every checked quantity-tree component type, preferring part
            // elements. These are the candidates that the changed floor can show or hide.
            var gldnodes = gldTypeTreeView.CheckedNodes();
            HashSet<Element> eSet = new HashSet<Element>(ElementComparer.Comparer);
            foreach (TreeNode node in gldnodes)
            {
                if (node.Tag != null && node.Tag is FamilyTag)
                {
                    FamilyTag symbol = node.Tag as FamilyTag;
                    if (rdata.PartSymbolTable.ContainsKey(symbol))
                    {
                        eSet.UnionWith(rdata.PartSymbolTable[symbol]);
                    }
                    else if (rdata.SymbolTable.ContainsKey(symbol))
                    {
                        eSet.UnionWith(rdata.SymbolTable[symbol]);
                    }
                }
            }
            HashSet<Element> floorEles = new HashSet<Element>(ElementComparer.Comparer);
            foreach (var item in rdata.FloorBelongTable)
            {
                if (Floor.GFloor.FloorComparer.Equals(item.Key, floorNode.Tag as Floor.GFloor))
                {
                    floorEles.UnionWith(item.Value.Where(p => p.IsValidObject));
                }
            }
            // Keeps only candidates on the toggled floor. For example, 50 checked-type elements
            // with 12 on this floor queues those 12 to be shown or hidden.
            eSet.IntersectWith(floorEles);
            var nodeState = TreeViewEx.GetNodeState(floorNode);
            if (nodeState == CheckState.Checked)
                eventHander.ShowElements.UnionWith(eSet);
            else
                eventHander.HideElements.UnionWith(eSet);
            m_Event.Raise();  //响起事件
        }

        /// <summary>
        /// Revit calls this when registering the dockable pane. It hosts this page as the pane
        /// content, opening as a tab.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this as FrameworkElement;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Tabbed;
        }

        /// <summary>
        /// Recomputes visibility from scratch instead of adding to the queued sets. Shown elements
        /// are those of checked component types, preferring parts, that also lie on a checked
        /// floor. Every other element of rdata.Elements is hidden. For example, 100 elements with
        /// 30 of checked types, of which 20 are on checked floors, shows 20 and hides 80.
        /// </summary>
        private void applyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clears what the check handlers queued, so only this computation is applied.
            eventHander.ShowElements.Clear();
            eventHander.HideElements.Clear();
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            HashSet<Element> sElements = new HashSet<Element>(ElementComparer.Comparer);
            var gldNodes = gldTypeTreeView.CheckedNodes();
            foreach (TreeNode node in gldNodes)
            {
                if (!(node.Tag is FamilyTag)) continue;
                FamilyTag symbol = node.Tag as FamilyTag;
                if (rdata.PartSymbolTable.ContainsKey(symbol))
                {
                    sElements.UnionWith(rdata.PartSymbolTable[symbol]);
                }
                else if (rdata.SymbolTable.ContainsKey(symbol))
                {
                    sElements.UnionWith(rdata.SymbolTable[symbol]);
                }
            }
            var floorNodes = gFloorTreeView.CheckedNodes();
            HashSet<Element> floorEles = new HashSet<Element>(ElementComparer.Comparer);
            foreach (var node in floorNodes)
            {
                if (node.Tag != null && node.Tag is Floor.GFloor)
                {
                    // Floors are looked up directly by key here, and element validity is not
                    // filtered as it is in the handlers.
                    if (rdata.FloorBelongTable.ContainsKey(node.Tag as Floor.GFloor))
                    {
                        floorEles.UnionWith(rdata.FloorBelongTable[node.Tag as Floor.GFloor]);
                    }
                }
            }
            sElements.IntersectWith(floorEles);
            eventHander.ShowElements.UnionWith(sElements);
            HashSet<Element> hElements = new HashSet<Element>(ElementComparer.Comparer);
            hElements.UnionWith(rdata.Elements);
            hElements.ExceptWith(sElements);
            eventHander.HideElements.UnionWith(hElements);
            m_Event.Raise();
        }

        /// <summary>
        /// Keeps Apply enabled only while auto-refresh is off, when check changes are not applied
        /// at once.
        /// </summary>
        private void cbRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (cbRefresh.IsChecked == true)
            {
                applyBtn.IsEnabled = false;
            }
            else
            {
                applyBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors a quantity-tree change into the Revit tree. For each Revit node tagged with a
        /// FamilyTag, a tag listed in _SymbolTable gets a state worked out from its component types
        /// in _SymbolNodeState. Any other tag copies the changed node's state when the two tags'
        /// ToString values match.
        /// </summary>
        private void updateRevitViewCheckStae(TreeNode node)
        {
            if (node == null || node.Tag.GetType() != typeof(FamilyTag))
                return;
            FamilyTag symbol = node.Tag as FamilyTag;
            var rvtnodes = revitTreeView.GetAllNodes();
            int state = gldTypeTreeView.GetState(node);

            foreach (TreeNode rvtNode in rvtnodes)
            {
                if (rvtNode.Tag == null || rvtNode.Tag.GetType() != typeof(FamilyTag))
                    continue;

                FamilyTag rtag = rvtNode.Tag as FamilyTag;
                //找有没有相同特性的族
                if (_SymbolTable.ContainsKey(rtag))
                {
                    // Counts component types marked 1. A type with no entry counts as not shown.
                    int show = 0;
                    foreach (FamilyTag tag in _SymbolTable[rtag])
                    {
                        if (_SymbolNodeState.ContainsKey(tag))
                        {
                            if (1 == _SymbolNodeState[tag])
                            {
                                ++show;
                            }
                        }
                    }
                    // All shown gives 1 (Checked), none gives 0 (Unchecked), and a mix gives 2
                    // (Indeterminate). For example, 2 of 3 shown gives 2. An empty set gives 0 ==
                    // 0 and so stays 1.
                    int trueState = 1;
                    if (show == _SymbolTable[rtag].Count) trueState = 1;
                    else if (show == 0) trueState = 0;
                    else trueState = 2;
                    revitTreeView.SetState(rvtNode, trueState);
                }
                else
                {
                    if (symbol.ToString() == rtag.ToString())
                        revitTreeView.SetState(rvtNode, state);
                }
            }
        }

        /// <summary>
        /// Rebuilds VData's visibility tables from the trees: floors first, then quantity-tree
        /// tags, then Revit-tree tags. When both trees tag an equal key, the Revit tree's state is
        /// written last and replaces the other. With write false, the tables change only in memory.
        /// </summary>
        public void UpLoad(bool write = true)
        {
            RevitData rdata = RevitModel.Current().RevitDataCollection[0];
            // Both tables are cleared first, so tags no longer in any tree are dropped rather than
            // kept with old states.
            rdata.VData.SymbolVisibleTable.Clear();
            rdata.VData.FloorVisibleTable.Clear();

            var floors = gFloorTreeView.GetAllNodes();
            foreach (TreeNode node in floors)
            {
                if (node.Tag != null && node.Tag is Floor.GFloor)
                {
                    int state = (int)TreeViewEx.GetNodeState(node);
                    rdata.VData.FloorVisibleTable[node.Tag as Floor.GFloor] = state;
                }
            }
            floors.Clear();

            floors = gldTypeTreeView.GetAllNodes();
            foreach (TreeNode node in floors)
            {
                if (node.Tag != null && node.Tag is FamilyTag)
                {
                    int state = (int)TreeViewEx.GetNodeState(node);
                    rdata.VData.SymbolVisibleTable[node.Tag as FamilyTag] = state;
                }
            }
            floors.Clear();

            floors = revitTreeView.GetAllNodes();
            foreach (TreeNode node in floors)
            {
                if (node.Tag != null && node.Tag is FamilyTag)
                {
                    int state = (int)TreeViewEx.GetNodeState(node);
                    rdata.VData.SymbolVisibleTable[node.Tag as FamilyTag] = state;
                }
            }

            if (!write) return;
            // Persists the tables that were just rebuilt through StoragerManager for the current
            // document. LoadData reads them back the same way.
            StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetSymbolVisibleTable();
            StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetFloorVisibleTable();
        }

        /// <summary>
        /// Shared by the three check handlers and applyBtn_Click. Its ShowElements and HideElements
        /// sets collect elements until the external event runs.
        /// </summary>
        private VisibilityExternalEvent eventHander;
        /// <summary>
        /// The event created in the constructor for eventHander. Each Raise asks Revit to run that
        /// handler.
        /// </summary>
        private ExternalEvent m_Event;
    }
}

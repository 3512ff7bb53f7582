/*
 * Shows a dialog where the user picks floors and element types, then fills each RevitData's
 * SelectElement with the elements that match both choices. On Load, loadExportData sets each saved
 * floor's ExportElement from the last stored floor choice, and InitialData builds the floor tree
 * and then calls InitialElement. InitialElement asks buildTreeData for elementTreeDatas (per
 * document: category → type → FamilyTag check flags, overlaid with stored choices) and shows it as
 * a four-level tree. On Export, exportData reads both trees through GetSelectFloor and
 * GetSelectElement, writes the flags back into elementTreeDatas and intersects element sets with
 * floor membership. In export-all mode it also stores both selections for the next session. The
 * bExportAll flag chosen in the constructor decides whether listing and export are limited to the
 * active graphical view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Revit2GFCModel.Floor;
using Revit2GFCModel;
using Autodesk.Revit.DB;
using RevitExport.GMP;
using Autodesk.Revit.UI;
using Revit2GFCCore;
using Revit2GFCControls.NavigationPage;

namespace Revit2GFCControls.Public
{
    public partial class ExportFrm : System.Windows.Forms.Form
    {
        /// <summary>
        /// True for a full export. False limits the listed tags (for the document whose id is -1)
        /// and the exported elements (for non-linked documents) to what the active graphical view
        /// collects, and stops the selections from being stored.
        /// </summary>
        private bool bExportAll = true;
        #region Construction

        public ExportFrm(bool bExportAll)
        {
            this.bExportAll = bExportAll;
            // InitializeComponent creates m_elementTree and m_levelTree, so the AfterCheckEx
            // subscriptions at the end of the constructor would hit null fields if they ran before
            // it.
            InitializeComponent();
            this.ShowInTaskbar = false;
            this.MaximizeBox = false;

            if (bExportAll)
            {
                UserTrackingAction.GetInstance().ExportMode = "Export GFC";
            }
            else
            {
                UserTrackingAction.GetInstance().ExportMode = "导出可见图元";
                // Only the visible-elements mode clears IsExportAll here. In full mode the flag is
                // left as it is, and GetSelectFloor or GetSelectElement may clear it later.
                UserTrackingAction.GetInstance().IsExportAll = false;
            }

            
            // Split settings stored for the current document are copied into the shared RevitModel
            // before any tree is built, so export uses them.
            RevitModel.Current().BreakByFloor = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetIsSplitColumn();
            var val = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetFloorSplitSetVal();
            // A stored value of zero or less leaves RevitModel's current FloorBelongValue
            // unchanged. Only a positive value replaces it.
            if (val>0)
            {
                RevitModel.Current().FloorBelongValue = val;
            }

            // Both check handlers only send tracking events. They don't change selection data.
            m_elementTree.AfterCheckEx += new AfterCheckedEvent(ElementTree_AfterClickEvent);
            m_levelTree.AfterCheckEx += new AfterCheckedEvent(LevelTree_AfterClickEvent);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Keyed by RevitData.UniqueID. Each value is the set of categories for that document, each
        /// with Detail entries whose Tag maps a FamilyTag to its checked flag. buildTreeData fills
        /// it, InitialElement reads it and attaches its objects to tree nodes, exportData rewrites
        /// the flags, and in export-all mode it is stored.
        /// </summary>
        private Dictionary<int, HashSet<QCElementInfo>> elementTreeDatas = new Dictionary<int, HashSet<QCElementInfo>>();
        /// <summary>
        /// Reset to false at the start of exportData and set to true only after every document is
        /// processed. m_exportBtn_Click closes the dialog only when it is true.
        /// </summary>
        private bool bExportOk = false;
        #endregion

        #region User Track

        /// <summary>
        /// A tracking event is sent only when the changed node is the tree's CurClickNode. Check
        /// changes reported for any other node send nothing.
        /// </summary>
        private void ElementTree_AfterClickEvent(TreeNode node)
        {
            if (node == m_elementTree.CurClickNode)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "21002", "", "");
            }
        }

        /// <summary>
        /// Same filtering as the element tree, but it uses the level tree's CurClickNode and its
        /// own event code.
        /// </summary>
        private void LevelTree_AfterClickEvent(TreeNode node)
        {
            if (node == m_levelTree.CurClickNode)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument,"21001","","");
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// NORMERIXCategory是否存在
        /// </summary>
        bool HasElement(HashSet<QCElementInfo> infos, string name, ref QCElementInfo info)
        {
            // Linear search over Category using an ordinal, case-insensitive comparison. The first
            // match is written to info and the loop stops. When nothing matches, info is left as
            // the caller passed it, so callers start with null.
            bool bResult = false;

            foreach (var stInfo in infos)
            {
                if (string.Compare(stInfo.Category, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    info = stInfo;
                    bResult = true;
                    break;
                }
            }

            return bResult;
        }

        bool HasElement(QCElementInfo info, string name, ref QCElementDetail detail)
        {
            // Same search as the category overload, but over the Detail names of one category,
            // writing the first match to detail.
            bool bResult = false;

            foreach (var stDetail in info.Detail)
            {
                if (string.Compare(stDetail.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    detail = stDetail;
                    bResult = true;
                    break;
                }
            }

            return bResult;
        }

        void buildTreeData()
        {
            // Rebuilds one entry of elementTreeDatas per RevitData, then overlays any choices
            // stored by a previous export.
            for (int i = 0; i < RevitModel.Current().RevitDataCollection.Count; i++)
            {
                RevitData stData = RevitModel.Current().RevitDataCollection[i];
                // A linked document is skipped unless its UniqueID is returned by
                // RevitController.GetDocLinkIds(). Non-linked documents are always processed.
                if (!RevitController.GetDocLinkIds().Contains(stData.UniqueID) && stData.Document.IsLinked)
                {
                    continue;
                }
                HashSet<QCElementInfo> tmpInfos = new HashSet<QCElementInfo>(QCElementInfoComparer.Comparer);

                //将不同族类型的类型名称合并到一起
                HashSet<FamilyTag> systemTyeName = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                // Each NORMERIXTypeTable key is replaced by its DetailSymbolTable tags when it has
                // an entry there, and is kept as itself otherwise. The FamilyTagComparer set drops
                // duplicates that arrive from different keys.
                foreach (var kvpTag in stData.NORMERIXTypeTable)
                {
                    if (stData.DetailSymbolTable.ContainsKey(kvpTag.Key))
                    {
                        systemTyeName.UnionWith(stData.DetailSymbolTable[kvpTag.Key]);
                    }
                    else
                    {
                        systemTyeName.Add(kvpTag.Key);
                    }
                }
                foreach (var stTag in systemTyeName)
                {
                    string strNORMERIXCategory = string.Empty;
                    string strNORMERIXType = string.Empty;

                    // A tag gets no tree data when it has no ElementTransData entry, or when its
                    // category or type is empty.
                    if (stData.ElementTransData.ContainsKey(stTag))
                    {
                        strNORMERIXCategory = stData.ElementTransData[stTag].NormerixCategory;
                        strNORMERIXType = stData.ElementTransData[stTag].NormerixType;
                    }
                    else
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(strNORMERIXType) || string.IsNullOrEmpty(strNORMERIXCategory))
                    {
                        continue;
                    }

                    QCElementInfo stInfo = null;

                    // The category finds or creates a QCElementInfo, the type finds or creates a
                    // QCElementDetail under it, and the tag is set true in that detail's Tag map.
                    // For example, tags A and B that both map to category C and type T end up as
                    // one detail T with Tag {A:true, B:true}.
                    if (HasElement(tmpInfos, strNORMERIXCategory, ref stInfo) == true)
                    {
                        QCElementDetail stDetail = null;

                        if (HasElement(stInfo, strNORMERIXType, ref stDetail) == true)
                        {
                            stDetail.Tag[stTag] = true;
                        }
                        else
                        {
                            stDetail = new QCElementDetail();
                            stDetail.Name = strNORMERIXType;
                            stDetail.Tag[stTag] = true;

                            stInfo.Detail.Add(stDetail);
                        }
                    }

                    // stInfo is still null only when no category matched above, so this branch
                    // creates the category together with its first detail. After a match the
                    // branch is skipped.
                    if (stInfo == null)
                    {
                        stInfo = new QCElementInfo();
                        stInfo.Category = strNORMERIXCategory;

                        QCElementDetail detail = new QCElementDetail();
                        detail.Name = strNORMERIXType;
                        detail.Tag[stTag] = true;

                        stInfo.Detail.Add(detail);

                        tmpInfos.Add(stInfo);
                    }
                }

                // Replaces any previous entry for this document, so calling buildTreeData again
                // starts from fresh defaults before the overlay.
                elementTreeDatas[stData.UniqueID] = tmpInfos;
            }

            // Stored choices only change the flags of documents, categories, details and tags
            // found in the fresh data, matched with Equals. Stored entries with no fresh match are
            // ignored, and fresh tags with no stored entry keep the default true.
            Dictionary<int, HashSet<QCElementInfo>> db = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportElementData();
            if (db == null)
            {
                return;
            }
            foreach (var triple in db)
            {
                if (!elementTreeDatas.ContainsKey(triple.Key))
                {
                    continue;
                }
                foreach (QCElementInfo stInfo in triple.Value)
                {
                    IEnumerable<QCElementInfo> curInfos = elementTreeDatas[triple.Key].Where(e => e.Equals(stInfo));
                    if (curInfos.Count() < 1)
                    {
                        continue;
                    }
                    QCElementInfo curInfo = curInfos.FirstOrDefault();
                    foreach (QCElementDetail stDetail in stInfo.Detail)
                    {
                        IEnumerable<QCElementDetail> curDetails = curInfo.Detail.Where(e => e.Equals(stDetail));
                        if (curDetails == null || curDetails.Count() < 1)
                        {
                            continue;
                        }
                        var curDetail = curDetails.First();
                        foreach (var stdel in stDetail.Tag)
                        {
                            IEnumerable<KeyValuePair<FamilyTag, bool>> curKvp = curDetail.Tag.Where(e => e.Key.Equals(stdel.Key));
                            if (curKvp == null || curKvp.Count() < 1)
                            {
                                continue;
                            }
                            var ft = curKvp.First();
                            // Only the stored bool is copied. The key stays the one already in the
                            // fresh detail.
                            curDetail.Tag[ft.Key] = stdel.Value;
                        }
                    }
                }
            }
        }

        void InitialElement()
        {
            // Tree levels are document → category → type → family tag. Nodes hold references to
            // the objects in elementTreeDatas.
            buildTreeData();
            for (int curDocCount = 0; curDocCount < elementTreeDatas.Count; curDocCount++)
            {

                RevitData data = RevitModel.FindRevtiDataById(elementTreeDatas.ElementAt(curDocCount).Key);
                //树型view的结构：项目----专业----family----type
                string str = "";
                // The first dictionary entry is labelled as the main model and every other entry
                // as a linked model with its project name. This labelling depends on the main
                // document's entry being enumerated first.
                if (curDocCount == 0)
                {
                    str = "主模型";
                }
                else
                {
                    str = "链接模型 - " + Utility.GetProjectName(data.Document);
                }
                TreeNode docNode = m_elementTree.AddNodeEx(str, false, null);
                m_elementTree.SelectedNode = docNode;
                // The document node's Tag is the KeyValuePair itself. GetSelectElement casts it
                // back to read the UniqueID, so this type must not change.
                docNode.Tag = elementTreeDatas.ElementAt(curDocCount);

                var dicCagories = elementTreeDatas.ElementAt(curDocCount); //专业

                foreach (var stInfo in dicCagories.Value)
                {
                    TreeNode catNode = m_elementTree.AddNodeEx(stInfo.Category, false, docNode);

                    catNode.Tag = stInfo;

                    foreach (var stDetail in stInfo.Detail)
                    {
                        // In visible-only mode this keeps just the tags that have an element in
                        // the active view. A type with no tags left gets no node.
                        Dictionary<FamilyTag, bool> stVisibleDic = GetVisibleFamilyTag(stDetail.Tag, elementTreeDatas.ElementAt(curDocCount).Key);
                        if (stVisibleDic.Count == 0)
                        {
                            continue;
                        }
                        TreeNode detailNode = m_elementTree.AddNodeEx(stDetail.Name, false, catNode);

                        detailNode.Tag = stDetail;

                        foreach (var stKvp in stVisibleDic)
                        {
                            // A tag whose Name already appears as the text of a sibling node
                            // (culture-sensitive, case-sensitive comparison) gets a parenthesised
                            // suffix. The first occurrence keeps the plain name.
                            bool bRepeat = false;
                            foreach (TreeNode stNode in detailNode.Nodes)
                            {
                                if (string.Compare(stNode.Text, stKvp.Key.Name) == 0)
                                {
                                    bRepeat = true;
                                    break;
                                }
                            }
                            TreeNode subNode = null;
                            if (!bRepeat)
                            {
                                subNode = m_elementTree.AddNodeEx(stKvp.Key.Name, false, detailNode);
                            }
                            else
                            {
                                // The suffix needs an element of the tag. PartSymbolTable is
                                // checked before SymbolTable, and a repeated tag with no elements
                                // in either table gets no node.
                                HashSet<Element> stHSElement = null;
                                if (data.PartSymbolTable.ContainsKey(stKvp.Key))
                                {
                                    stHSElement = data.PartSymbolTable[stKvp.Key];
                                }
                                else if (data.SymbolTable.ContainsKey(stKvp.Key))
                                {
                                    stHSElement = data.SymbolTable[stKvp.Key];
                                }
                                if (stHSElement == null || stHSElement.Count < 1)
                                {
                                    continue;
                                }

                                FamilyTag stTag = RevitController.Family(stHSElement.First());
                                string sFamilyType = stKvp.Key.SystemTypeName;
                                // When ProductName equals "GQI", the suffix is the tag's
                                // SystemTypeName cut at its last '[', so "Wall[3]" gives "(Wall)"
                                // and an empty name gives "()". Otherwise the suffix is the name
                                // of the family tag of the first element.
                                switch (RevitModel.Current().ProductName)
                                {
                                    case "GQI":
                                        if (!string.IsNullOrEmpty(sFamilyType))
                                        {
                                            var pos = sFamilyType.LastIndexOf("[");
                                            if (pos != -1)
                                            {
                                                sFamilyType = sFamilyType.Remove(pos);
                                            }
                                        }
                                        sFamilyType = "(" + sFamilyType + ")";
                                        break;
                                    default:
                                        sFamilyType = "(" + stTag.Name + ")";
                                        break;
                                }
                                subNode = m_elementTree.AddNodeEx(stKvp.Key.Name + sFamilyType, false, detailNode);

                            }

                            // Each leaf carries its own one-entry dictionary rather than the
                            // shared Detail map, so GetSelectElement can read a leaf's tag without
                            // touching elementTreeDatas.
                            var what = new Dictionary<FamilyTag, bool>();
                            what[stKvp.Key] = stKvp.Value;
                            subNode.Tag = what;

                            // The leaf's check state follows the stored or default flag, so
                            // earlier choices reappear. UpdateRelNodeState is then called for each
                            // leaf after its state is set.
                            if (stKvp.Value)
                            {
                                m_elementTree.CheckNode(subNode);
                            }
                            else
                            {
                                m_elementTree.UncheckNode(subNode);
                            }

                            m_elementTree.UpdateRelNodeState(subNode);
                        }
                    }

                    // Empty category and document nodes are removed, for example when the view
                    // filter or the missing-element skip drops every tag under them.
                    if (catNode.Nodes.Count == 0)
                        catNode.Remove();
                }

                if (docNode.Nodes.Count == 0)
                    docNode.Remove();
            }

            m_elementTree.ExpandAll();
        }
        Dictionary<FamilyTag, bool> GetVisibleFamilyTag(Dictionary<FamilyTag, bool> tag, int linkId)
        {
            // When exporting all, or when linkId is not -1, the same dictionary instance is
            // returned unfiltered.
            if (bExportAll || linkId != -1)
                return tag;
            Dictionary<FamilyTag, bool> visibleTag = new Dictionary<FamilyTag, bool>();
            foreach (var triple in tag)
            {
                HashSet<Element> elementHashSet = new HashSet<Element>(ElementComparer.Comparer);
                // Elements always come from the first RevitData in the collection. SymbolTable is
                // checked first, and PartSymbolTable only when the tag is absent from it.
                RevitData stData = RevitModel.Current().RevitDataCollection[0];
                if (stData.SymbolTable.ContainsKey(triple.Key))
                {
                    elementHashSet.UnionWith(stData.SymbolTable[triple.Key]);
                }
                else if (stData.PartSymbolTable.ContainsKey(triple.Key))
                {
                    elementHashSet.UnionWith(stData.PartSymbolTable[triple.Key]);
                }
                foreach (Element ele in elementHashSet)
                {
                    UIDocument curUIDoc = new UIDocument(RevitModel.Current().CurDocument);
                    // A tag is kept as soon as one of its elements is among the ids collected for
                    // the current document's active graphical view. Tags with no such element are
                    // left out.
                    var collector = new FilteredElementCollector(RevitModel.Current().CurDocument, curUIDoc.ActiveGraphicalView.Id);
                    if (collector.ToElementIds().Contains(ele.Id))
                    {
                        visibleTag.Add(triple.Key, triple.Value);
                        break;
                    }
                }
            }
            return visibleTag;
        }
        #endregion

        void InitialData(List<GFloor> floors)
        {
            // A single unchecked root holds every floor, so GetSelectFloor only has to read the
            // root and its direct children.
            TreeNode root = m_levelTree.AddNodeEx("楼层", false, null);
            m_levelTree.UncheckNode(root);
            m_levelTree.SelectedNode = root;

            foreach (GFloor stFloor in floors)
            {
                TreeNode stNode = null;

                // ExportElement, already set by loadExportData from the last stored floor choice,
                // decides each floor's starting check state.
                if (stFloor.ExportElement)
                {
                    stNode = m_levelTree.AddNodeEx(stFloor.Description, true, root);
                    m_levelTree.CheckNode(stNode);
                }
                else
                {
                    stNode = m_levelTree.AddNodeEx(stFloor.Description, false, root);
                    m_levelTree.UncheckNode(stNode);
                }

                stNode.Tag = stFloor;
            }

            m_levelTree.ExpandAll();

            // The element tree is built only after the floors are in place. Both trees are filled
            // once, from the Load event.
            InitialElement();
        }

        List<GFloor> GetSelectFloor()
        {
            // Besides returning the checked floors, this writes each floor's ExportElement back
            // from the tree and sets the tracking fields.
            bool bExportAllFloor = false;

            if (m_levelTree.Nodes.Count > 0)
            {
                if (TreeViewEx.GetNodeState(m_levelTree.Nodes[0]) == CheckState.Checked)
                {
                    UserTrackingAction.GetInstance().FloorSet = "全部楼层";
                    bExportAllFloor = true;
                }
            }

            List<GFloor> floorList = new List<GFloor>();

            foreach (TreeNode stNode in m_levelTree.Nodes)
            {
                // An unchecked root clears ExportElement on every floor known to GFloorManager,
                // not only those in the tree, and the returned list is empty.
                if (TreeViewEx.GetNodeState(stNode) == CheckState.Unchecked)
                {
                    foreach (var floor in GFloorManager.Instance().GFloors)
                        floor.ExportElement = false;
                    continue;
                }

                foreach (TreeNode cNode in stNode.Nodes)
                {
                    GFloor floor = cNode.Tag as GFloor;

                    // Each child's Tag is the GFloor attached in InitialData, and its flag is
                    // updated to match its check state.
                    if (TreeViewEx.GetNodeState(cNode) == CheckState.Unchecked)
                    {
                        floor.ExportElement = false;
                        continue;
                    }
                    floor.ExportElement = true;

                    floorList.Add(cNode.Tag as GFloor);
                }
            }
            // When only some floors are checked, the tracking text joins their descriptions in
            // reverse order. For floors F1, F2 and F3 it becomes "F3、F2、F1".
            if (!bExportAllFloor)
            {
                UserTrackingAction.GetInstance().IsExportAll = false;
                if (floorList.Count == 1)
                {
                    UserTrackingAction.GetInstance().FloorSet = floorList[0].Description;
                }
                else if (floorList.Count > 1)
                {
                    string strFloors = floorList.Last().Description;
                    for (int i = floorList.Count - 2; i >= 0; i--)
                    {
                        strFloors += ("、" + floorList[i].Description);
                    }
                    UserTrackingAction.GetInstance().FloorSet = strFloors;
                }
            }

            return floorList;
        }

        private Dictionary<int, Dictionary<FamilyTag, bool>> GetSelectElement()
        {
            // Returns, per document UniqueID, the tags of fully checked leaves, all set to true.
            // Any document node that is not unchecked adds an entry, even if the entry ends up
            // empty.
            Dictionary<int, Dictionary<FamilyTag, bool>> docTags = new Dictionary<int, Dictionary<FamilyTag, bool>>();
            foreach (TreeNode stNode in m_elementTree.Nodes)
            {
                Dictionary<FamilyTag, bool> tags = new Dictionary<FamilyTag, bool>();
                if (TreeViewEx.GetNodeState(stNode) == CheckState.Unchecked)
                {
                    continue;
                }
                // A partly checked document node marks the tracking data as not exporting all
                // elements.
                if (TreeViewEx.GetNodeState(stNode) != CheckState.Checked)
                {
                    UserTrackingAction.GetInstance().IsExportAll = false;
                    UserTrackingAction.GetInstance().ExportAllElement = "否";
                }

                foreach (TreeNode cNode in stNode.Nodes)
                {
                    if (TreeViewEx.GetNodeState(cNode) == CheckState.Unchecked)
                    {
                        continue;
                    }
                    foreach (TreeNode ccNode in cNode.Nodes)
                    {
                        if (TreeViewEx.GetNodeState(ccNode) == CheckState.Unchecked)
                        {
                            continue;
                        }
                        foreach (TreeNode cccNode in ccNode.Nodes)
                        {
                            // Leaves hold the one-entry dictionary from InitialElement. Only fully
                            // checked leaves add tags, and their value is forced to true whatever
                            // the stored flag was.
                            var triple = cccNode.Tag as Dictionary<FamilyTag, bool>;
                            if (TreeViewEx.GetNodeState(cccNode) == CheckState.Checked)
                            {
                                foreach (var stKvp in triple)
                                {
                                    tags[stKvp.Key] = true;
                                }
                            }
                        }
                    }
                }
                // The cast needs the KeyValuePair that InitialElement put on each document node.
                var root = (KeyValuePair<int, HashSet<QCElementInfo>>)stNode.Tag;
                docTags[root.Key] = tags;
            }

            return docTags;
        }

        #region Event Process
        /// <summary>
        /// 窗口初始化
        /// </summary>
        private void ExportFrm_Load(object sender, EventArgs e)
        {
            // Both trees are filled here, once the form loads and its controls exist.
            loadExportData();
        }

        /// <summary>
        /// 全选楼层
        /// </summary>
        private void m_levelSelectAllBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Check-all, uncheck-all and reverse apply to the whole tree through TreeViewEx.
                // Any exception is caught, so the dialog stays open in whatever state the tree
                // reached.
                m_levelTree.CheckAll();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 楼层全清
        /// </summary>
        private void m_levelUnSelectAllBtn_Click(object sender, EventArgs e)
        {
            try
            {
                m_levelTree.UnCheckAll();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 反选楼层
        /// </summary>
        private void m_levelRerverseSelectBtn_Click(object sender, EventArgs e)
        {
            try
            {
                m_levelTree.ReverseCheck();
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// 全选构件
        /// </summary>
        private void m_elementSelectAllBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Same handling as the level tree buttons, applied to the element tree.
                m_elementTree.CheckAll();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 构件全清
        /// </summary>
        private void m_elementUnSelectAllBtn_Click(object sender, EventArgs e)
        {
            try
            {
                m_elementTree.UnCheckAll();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 反选构件
        /// </summary>
        private void m_elementRerverseSelectBtn_Click(object sender, EventArgs e)
        {
            try
            {
                m_elementTree.ReverseCheck();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void m_exportBtn_Click(object sender, EventArgs e)
        {
            // The dialog closes with OK only when exportData finished. After a validation message
            // or a caught exception it stays open for another try.
            exportData();
            if (!bExportOk)
            {
                return;
            }
            DialogResult = DialogResult.OK;

            Close();
        }

        public void exportData()
        {
            try
            {
                // Reset first, so a failure at any step below leaves the flag false.
                bExportOk = false;
                //Step1: get and storage data from user interface. 
                List<GFloor> selectFloors = GetSelectFloor();
                // With no checked floor, a message is shown and nothing else changes.
                // GetSelectFloor has already written the floor flags at this point.
                if (selectFloors.Count == 0)
                {
                    TaskDialog.Show("提示", "没有选择楼层，请重新选择");
                    return;
                }

                Dictionary<int, Dictionary<FamilyTag, bool>> hsDicFamily = GetSelectElement();

                // The tracking data records linked models as present only when
                // ProjectInfoSettingTable has a non-empty "LinkIds" value.
                UserTrackingAction.GetInstance().HasLinkRevit = "否";
                if (RevitModel.Current().ProjectInfoSettingTable.ContainsKey("LinkIds"))
                {
                    if (!string.IsNullOrEmpty(RevitModel.Current().ProjectInfoSettingTable["LinkIds"]))
                    {
                        UserTrackingAction.GetInstance().HasLinkRevit = "是";
                    }
                }

                // This is empty only when every document node is unchecked. A partly checked
                // document with no checked leaf still passes with an empty tag map.
                if (hsDicFamily.Count == 0)
                {
                    TaskDialog.Show("提示", "没有选择构件，请重新选择");
                    return;
                }

                for (int i = 0; i < RevitModel.Current().RevitDataCollection.Count; i++)
                {
                    RevitData stData = RevitModel.Current().RevitDataCollection[i];
                    // Holds the tags selected for this document. It stays empty for documents that
                    // have no entry in the selection.
                    List<FamilyTag> tags = new List<FamilyTag>();
                    if (hsDicFamily.ContainsKey(stData.UniqueID))
                    {
                        foreach (var stTag in hsDicFamily[stData.UniqueID])
                        {
                            if (stTag.Value)
                            {
                                tags.Add(stTag.Key);
                            }
                        }
                    }
                    // Every tag in this document's tree data is rewritten to true if selected and
                    // false otherwise. Tags that had no leaf in the tree therefore become false,
                    // and this state is what gets stored.
                    if (elementTreeDatas.ContainsKey(stData.UniqueID))
                    {
                        foreach (var docInfo in elementTreeDatas[stData.UniqueID])
                        {
                            foreach (var kvpElement in docInfo.Detail)
                            {
                                // The copy is needed because Tag is cleared and refilled: changing
                                // a Dictionary while enumerating it throws
                                // InvalidOperationException.
                                Dictionary<FamilyTag, bool> dic = new Dictionary<FamilyTag, bool>(kvpElement.Tag);
                                kvpElement.Tag.Clear();
                                foreach (var kvp in dic)
                                {
                                    bool b = false;
                                    foreach (var tag in tags)
                                    {
                                        if (tag.Equals(kvp.Key))
                                        {
                                            b = true;
                                            break;
                                        }
                                    }
                                    if (b)
                                    {
                                        kvpElement.Tag[kvp.Key] = true;
                                    }
                                    else
                                    {
                                        kvpElement.Tag[kvp.Key] = false;
                                    }
                                }
                            }
                        }
                    }
                    // Elements of all selected tags are pooled, with SymbolTable preferred over
                    // PartSymbolTable for each tag.
                    HashSet<Element> elementHashSet = new HashSet<Element>(ElementComparer.Comparer);
                    foreach (FamilyTag tg in tags)
                    {
                        if (stData.SymbolTable.ContainsKey(tg))
                        {
                            elementHashSet.UnionWith(stData.SymbolTable[tg]);
                        }
                        else if (stData.PartSymbolTable.ContainsKey(tg))
                        {
                            elementHashSet.UnionWith(stData.PartSymbolTable[tg]);
                        }
                        // In visible-only mode, a non-linked document's pool is intersected after
                        // each tag with the elements collected from that document for the current
                        // document's active graphical view.
                        if (!bExportAll && !stData.Document.IsLinked)
                        {
                            UIDocument curUIDoc = new UIDocument(RevitModel.Current().CurDocument);
                            var collector = new FilteredElementCollector(stData.Document, curUIDoc.ActiveGraphicalView.Id);
                            elementHashSet.IntersectWith(collector.ToElements());
                        }
                    }

                    // SelectElement is rebuilt from scratch. Each FloorBelongTable floor that
                    // Equals a selected floor adds the pooled elements that also belong to that
                    // floor.
                    stData.SelectElement.Clear();
                    foreach (var floorEle in stData.FloorBelongTable)
                    {
                        bool bRepeat = false;
                        foreach (GFloor floor in selectFloors)
                        {
                            if (floor.Equals(floorEle.Key))
                            {
                                bRepeat = true;
                                break;
                            }
                        }

                        if (bRepeat)
                        {
                            // The pool is copied per floor so IntersectWith does not shrink
                            // elementHashSet before the next floor is checked.
                            HashSet<Element> tmpElesColl = new HashSet<Element>(ElementComparer.Comparer);
                            foreach (var ele in elementHashSet)
                            {
                                tmpElesColl.Add(ele);
                            }
                            var floorSet = floorEle.Value;
                            tmpElesColl.IntersectWith(floorSet);
                            stData.SelectElement.AddRange(tmpElesColl);
                        }
                    }
                }

                // Only full exports store the tree data and floor list for the next session.
                // Visible-only exports leave the stored selections unchanged.
                if (bExportAll)
                {
                    StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetExportElementData(elementTreeDatas);
                    StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetExportFloorData(selectFloors);

                }
                // Reached only when every document has been processed without an exception.
                bExportOk = true;

            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        private void m_cancelBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Closing with Cancel leaves every RevitData's SelectElement untouched by this
                // dialog.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Wired to the level tree's AfterSelect event. Selecting a node does nothing.
        /// </summary>
        private void m_levelTree_AfterSelect(object sender, TreeViewEventArgs e)
        {

        }

        public void loadExportData()
        {
            try
            {
                // Floors come from Utility.GetSavedFloors. When a stored floor list exists, each
                // floor's ExportElement becomes true exactly when it Equals a stored floor.
                // Without one, the flags stay as loaded.
                List<GFloor> cachIndex = Utility.GetSavedFloors();

                List<GFloor> lastFloors = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportFloorData();
                if (lastFloors != null)
                {
                    foreach (var curFloor in cachIndex)
                    {
                        if (lastFloors.Any(x => x.Equals(curFloor)))
                        {
                            curFloor.ExportElement = true;
                        }
                        else
                        {
                            curFloor.ExportElement = false;
                        }
                    }
                }
                // Builds the floor tree and then the element tree. An exception anywhere here is
                // caught, so the trees may be left partly filled or empty.
                InitialData(cachIndex);
            }
            catch (Exception ex)
            {
            }
        }
    }
}

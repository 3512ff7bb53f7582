/*
 * Runs a three-page export wizard that stacks five step controls in one content panel and shows or
 * hides them by a page index and the product name that RevitModel reports. Next and Back move the
 * index, swap the banner image and call the stepN helpers. Finish and setExportInfo validate and
 * apply the project info, gather export elements through the step controls, write storage data and
 * refresh the element visibility page. setExportInfo then rebuilds elementTreeDatas from the Revit
 * data (buildElementData) before buildExportInfo reads it to fill each document's SelectElement
 * from the chosen family tags and saved floors. Sub-forms opened by the step-2 controls are closed
 * before page changes, on finish and on close.
 */
using Revit2GFCCore;
using Revit2GFCModel;
using Revit2GFCModel.Floor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace Revit2GFCControls.NavigationPage
{
    /// <summary>
    /// Every product-specific branch reads RevitModel.Current().ProductName again at the moment it
    /// runs, so the "GQI" case and the default case each drive their own pair of step-0 and step-2
    /// controls; controlStep3 is shared by both.
    /// </summary>
    public class WizardFrom_SYBENEX : Form
    {
        /// <summary>
        /// Keyed by RevitData.UniqueID; each value is a set of category entries, each holding named
        /// details whose Tag maps a FamilyTag to its checked flag. buildElementData fills it,
        /// buildExportInfo rewrites the flags, and the result is saved through
        /// SetExportElementData.
        /// </summary>
        private Dictionary<int, HashSet<QCElementInfo>> elementTreeDatas = new Dictionary<int, HashSet<QCElementInfo>>();

        Button m_nextBtn;
        Button preBtn;
        Panel contentPanel;
        Step0 controlStep0_GMP;
        Step0_SYBENEX controlStep0_GQI;
        Step2 controlStep2_GMP;
        Step2_GQI controlStep2_GQI;
        Step3 controlStep3;
        /// <summary>
        /// Current page: it starts at 0, Next increments it and Back decrements it; when Next
        /// raises it to 3, the form closes with OK.
        /// </summary>
        int index = 0;
        Panel m_navigationPanel;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the designer controls and step pages first, then shows page 0; Image.FromFile
        /// throws if the banner file under WorkPath\Image is missing, so construction fails in that
        /// case.
        /// </summary>
        public WizardFrom_SYBENEX()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            this.FormClosed += new FormClosedEventHandler(WizardFrom_FormClosed);
            init();
            m_nextBtn.Enabled = true;
            string picturePath = Global.Current().WorkPath + "\\Image\\步骤1.png";
            m_navigationPanel.BackgroundImage = Image.FromFile(picturePath);
            m_navigationPanel.BackgroundImageLayout = ImageLayout.Zoom;
        }
        /// <summary>
        /// Page 0 layout: the product's step-0 control is shown through DoShow, and its step-2
        /// control and controlStep3 are hidden.
        /// </summary>
        private void step0()
        {
            this.Text = "Export GFC";
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    controlStep0_GQI.DoShow();
                    controlStep2_GQI.DoHidden();
                    break;
                default:
                    controlStep0_GMP.DoShow();
                    controlStep2_GMP.DoHidden();
                    break;
            }
            controlStep0_GQI.DoShow();
            controlStep2_GQI.DoHidden();
            controlStep3.DoHidden();
        }
        /// <summary>
        /// Hides the product's step-0 and step-2 controls and controlStep3, which leaves the
        /// content panel showing no step control.
        /// </summary>
        private void step1()
        {
            this.Text = "Export GFC";
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    controlStep0_GQI.DoHidden();
                    controlStep2_GQI.DoHidden();
                    break;
                default:
                    controlStep0_GMP.DoHidden();
                    controlStep2_GMP.DoHidden();
                    break;
            }
            controlStep3.DoHidden();
        }
        /// <summary>
        /// Page 1 layout: the product's step-2 control is shown and the step-0 control and
        /// controlStep3 are hidden.
        /// </summary>
        private void step2()
        {
            this.Text = "Export GFC";
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    controlStep0_GQI.DoHidden();
                    controlStep2_GQI.DoShow();
                    break;
                default:
                    controlStep0_GMP.DoHidden();
                    controlStep2_GMP.DoShow();
                    break;
            }
            controlStep0_GQI.DoHidden();
            controlStep2_GQI.DoShow();
            controlStep3.DoHidden();
        }
        /// <summary>
        /// Page 2 layout: only controlStep3 is shown.
        /// </summary>
        private void step3()
        {
            this.Text = "Export GFC";
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    controlStep0_GQI.DoHidden();
                    controlStep2_GQI.DoHidden();
                    break;
                default:
                    controlStep0_GMP.DoHidden();
                    controlStep2_GMP.DoHidden();
                    break;
            }
            controlStep0_GQI.DoHidden();
            controlStep2_GQI.DoHidden();
            controlStep3.DoShow();
        }

        /// <summary>
        /// Linear scan that returns the first entry whose Category equals name, ignoring case,
        /// through the ref argument; when nothing matches, info keeps whatever value the caller
        /// passed in.
        /// </summary>
        private bool HasElement(HashSet<QCElementInfo> infos, string name, ref QCElementInfo info)
        {
            bool bHas = false;
            foreach (var item in infos)
            {
                if (string.Compare(item.Category, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    info = item;
                    bHas = true;
                    break;
                }
            }

            return bHas;
        }

        /// <summary>
        /// Same search one level down, over info.Detail by Name and ignoring case; on no match,
        /// detail is left untouched and false is returned.
        /// </summary>
        private bool HasElement(QCElementInfo info, string name, ref QCElementDetail detail)
        {
            bool bHas = false;
            foreach (var item in info.Detail)
            {
                if (string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    detail = item;
                    bHas = true;
                    break;
                }
            }

            return bHas;
        }

        /// <summary>
        /// Rebuilds the category → type → tag tree for each document from the current family-type
        /// mapping, then overlays the check states saved in the current document's storage.
        /// </summary>
        private void buildElementData()
        {
            foreach (var revitData in RevitModel.Current().RevitDataCollection)
            {
                // Linked documents are skipped unless their UniqueID is in GetDocLinkIds;
                // documents that are not linked are always processed.
                if (!RevitController.GetDocLinkIds().Contains(revitData.UniqueID) && revitData.Document.IsLinked)
                    continue;

                HashSet<QCElementInfo> infos = new HashSet<QCElementInfo>(QCElementInfoComparer.Comparer);

                // Each key of the type table is expanded to its detail symbols when
                // DetailSymbolTable has an entry for it, otherwise the key itself is used; the
                // comparer-backed set removes duplicates.
                HashSet<FamilyTag> tags = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                foreach (var item in revitData.NORMERIXTypeTable)// 从总体族类型表中获取
                {
                    if (revitData.DetailSymbolTable.ContainsKey(item.Key))
                    {
                        tags.UnionWith(revitData.DetailSymbolTable[item.Key]);
                    }
                    else
                    {
                        tags.Add(item.Key);
                    }
                }

                foreach (var tag in tags)
                {
                    string bim360Category = string.Empty;
                    string bim360Type = string.Empty;

                    // A non-empty family-tag selection acts as a filter on tag ID; an empty
                    // selection lets every tag through.
                    if (RevitModel.Current().getSelFailyTag().Count != 0)
                    {
                        bool bIsHave = false;
                        foreach (var item in RevitModel.Current().getSelFailyTag())
                        {
                            if (item.ID == tag.ID)
                            {
                                bIsHave = true;
                                break;
                            }
                        }
                        if (!bIsHave)
                            continue;
                    }

                    // A tag with no mapping, or with an empty mapped category or type, is left out
                    // of the tree.
                    if (revitData.ElementTransData.ContainsKey(tag))
                    {
                        bim360Category = revitData.ElementTransData[tag].NormerixCategory;//族类型的映射名称
                        bim360Type = revitData.ElementTransData[tag].NormerixType;//族类型的映射名称
                    }

                    if (string.IsNullOrEmpty(bim360Type) || string.IsNullOrEmpty(bim360Category))
                        continue;

                    // Grouping example: tags A and B both mapped to category Wall and type W1 give
                    // one Wall entry with one W1 detail holding A=true and B=true; a tag C mapped
                    // to Wall and W2 adds a second detail to the same entry.
                    QCElementInfo info = null;
                    if (HasElement(infos, bim360Category, ref info))
                    {
                        QCElementDetail detail = null;
                        if (HasElement(info, bim360Type, ref detail))
                        {
                            detail.Tag[tag] = true;
                        }
                        else
                        {
                            detail = new QCElementDetail();
                            detail.Name = bim360Type;
                            detail.Tag[tag] = true;
                            info.Detail.Add(detail);
                        }
                    }

                    // info is still null only when no category matched, because HasElement assigns
                    // it only on success; new tags always start checked.
                    if (info == null)
                    {
                        info = new QCElementInfo();
                        info.Category = bim360Category;

                        QCElementDetail detail = new QCElementDetail();
                        detail.Name = bim360Type;
                        detail.Tag[tag] = true;
                        info.Detail.Add(detail);

                        infos.Add(info);
                    }
                }
                // Replaces any earlier tree for this document, so repeated calls do not accumulate
                // entries.
                elementTreeDatas[revitData.UniqueID] = infos;
            }

            // Second phase: restores saved check states, but only for documents, categories,
            // details and tags that exist in the fresh tree; saved entries that no longer exist
            // are dropped, and tags that are new since the save keep true.
            var stDatas = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetExportElementData();
            if (stDatas == null)
                return;

            foreach (var data in stDatas)
            {
                if (!elementTreeDatas.ContainsKey(data.Key))
                    continue;

                var elementDatas = data.Value;
                foreach (var element in data.Value)
                {
                    // Matching here goes through QCElementInfo.Equals and QCElementDetail.Equals,
                    // not the case-insensitive string compare used to build the tree.
                    var searches = elementTreeDatas[data.Key].Where(e => e.Equals(element));
                    if (searches.Count() < 1)
                        continue;

                    var searche = searches.FirstOrDefault();
                    foreach (QCElementDetail stDetail in element.Detail)
                    {
                        var detaiches = searche.Detail.Where(e => e.Equals(stDetail));
                        if (detaiches == null || detaiches.Count() < 1)
                            continue;

                        var detaiche = detaiches.First();
                        foreach (var stdel in stDetail.Tag)
                        {
                            var tags = detaiche.Tag.Where(e => e.Key.Equals(stdel.Key));
                            if (tags == null || tags.Count() < 1)
                                continue;

                            var tag = tags.First();
                            // Copies the saved flag onto the tag already in the fresh tree, so the
                            // key object stays the one built above.
                            detaiche.Tag[tag.Key] = stdel.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前选中导出族类型
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, Dictionary<FamilyTag, bool>> GetSelectElement()
        {
            // Returns, per processed document, the tags that are in the current family-tag
            // selection, each mapped to true. Unlike buildElementData, an empty selection here
            // yields an empty dictionary for every document instead of letting all tags pass.
            Dictionary<int, Dictionary<FamilyTag, bool>> eleIds = new Dictionary<int, Dictionary<FamilyTag, bool>>();
            foreach (var revitData in RevitModel.Current().RevitDataCollection)
            {
                if (!RevitController.GetDocLinkIds().Contains(revitData.UniqueID) && revitData.Document.IsLinked)
                    continue;

                HashSet<QCElementInfo> infos = new HashSet<QCElementInfo>(QCElementInfoComparer.Comparer);

                // Same tag expansion as in buildElementData, so both methods see the same
                // candidate tags for a document.
                HashSet<FamilyTag> tags = new HashSet<FamilyTag>(FamilyTagComparer.Comparer);
                foreach (var item in revitData.NORMERIXTypeTable)// 从总体族类型表中获取
                {
                    if (revitData.DetailSymbolTable.ContainsKey(item.Key))
                    {
                        tags.UnionWith(revitData.DetailSymbolTable[item.Key]);
                    }
                    else
                    {
                        tags.Add(item.Key);
                    }
                }
                Dictionary<FamilyTag, bool> category = new Dictionary<FamilyTag, bool>();
                foreach (var tag in tags)
                {
                    string bim360Category = string.Empty;
                    string bim360Type = string.Empty;

                    // 判断族类型的类别在当前已选中的类别中，是否被选中，即前一步中是否执行被选中状态
                    bool bIsHave = false;
                    // Membership is tested by comparing ID values, which costs one scan of the
                    // selection for each tag.
                    foreach (var item in RevitModel.Current().getSelFailyTag())
                    {
                        if (item.ID == tag.ID)
                        {
                            bIsHave = true;
                            break;
                        }
                    }
                    if (!bIsHave)
                        continue;
                    category.Add(tag, true);
                }
                // Every document that is not skipped gets an entry, even an empty one, so eleIds
                // is empty only when all documents were skipped.
                eleIds[revitData.UniqueID] = category;
            }
            return eleIds;
        }

        /// <summary>
        /// Turns the tag selection and the saved floors into each document's SelectElement list,
        /// rewrites the check flags in elementTreeDatas to match the selection, and stores both
        /// trees and floors; it needs buildElementData to have run first.
        /// </summary>
        private void buildExportInfo()
        {
            try
            {
                // With no saved floors it returns at once, before any flag, SelectElement list or
                // storage entry is touched.
                var floors = Utility.GetSavedFloors();
                if (floors.Count == 0)
                    return;

                var eleIds = GetSelectElement();
                // HasLinkRevit gets its second value only when the LinkIds project setting exists
                // and is non-empty.
                UserTrackingAction.GetInstance().HasLinkRevit = "否";

                if (RevitModel.Current().ProjectInfoSettingTable.ContainsKey("LinkIds"))
                {
                    if (!string.IsNullOrEmpty(RevitModel.Current().ProjectInfoSettingTable["LinkIds"]))
                        UserTrackingAction.GetInstance().HasLinkRevit = "是";
                }

                if (eleIds.Count == 0)
                    return;

                // Loops over all documents, including skipped linked ones; those have no eleIds
                // entry, so their stTags stays empty and their SelectElement ends up cleared.
                for (int i = 0; i < RevitModel.Current().RevitDataCollection.Count; ++i)
                {
                    var data = RevitModel.Current().RevitDataCollection[i];
                    List<FamilyTag> stTags = new List<FamilyTag>();
                    if (eleIds.ContainsKey(data.UniqueID))
                    {
                        foreach (var stTag in eleIds[data.UniqueID])
                        {
                            if (stTag.Value)
                            {
                                stTags.Add(stTag.Key);
                            }
                        }
                    }

                    if (elementTreeDatas.ContainsKey(data.UniqueID))
                    {
                        foreach (var stQCElement in elementTreeDatas[data.UniqueID])
                        {
                            foreach (var detail in stQCElement.Detail)
                            {
                                // The flags are copied out before clearing so the dictionary can
                                // be rewritten while the copy is iterated; each tag ends up true
                                // only when it is in stTags, which replaces the saved states
                                // restored in buildElementData.
                                Dictionary<FamilyTag, bool> tempTag = new Dictionary<FamilyTag, bool>(detail.Tag);
                                detail.Tag.Clear();
                                foreach (var t in tempTag)
                                {//类别是否被选中
                                    bool bIsSel = false;
                                    foreach (var stTag in stTags)
                                    {
                                        if (stTag.Equals(t.Key))
                                        {
                                            bIsSel = true;
                                            break;
                                        }
                                    }

                                    if (bIsSel)
                                    {
                                        detail.Tag[t.Key] = true;
                                    }
                                    else
                                    {
                                        detail.Tag[t.Key] = false;
                                    }
                                }
                            }
                        }
                    }

                    // Elements come from SymbolTable when it has the tag, otherwise from
                    // PartSymbolTable; a tag found in neither contributes nothing.
                    HashSet<Autodesk.Revit.DB.Element> stElements = new HashSet<Autodesk.Revit.DB.Element>(ElementComparer.Comparer);

                    foreach (var stTag in stTags)
                    {
                        if (data.SymbolTable.ContainsKey(stTag))
                        {
                            stElements.UnionWith(data.SymbolTable[stTag]);
                        }
                        else if (data.PartSymbolTable.ContainsKey(stTag))
                        {
                            stElements.UnionWith(data.PartSymbolTable[stTag]);
                        }
                    }

                    // SelectElement is rebuilt from scratch. Example: selected elements {e1, e2,
                    // e3}; saved floor F1 owns {e2, e4}, so e2 is added; floor F2 is not saved and
                    // is skipped.
                    data.SelectElement.Clear();
                    foreach (var belongTable in data.FloorBelongTable)
                    { //从stTags里面  筛选出在做错楼层选择里面勾选项 
                        bool bHave = false;
                        foreach (GFloor stFloor in floors)
                        {
                            if (stFloor.Equals(belongTable.Key))
                            {
                                bHave = true;
                                break;
                            }
                        }

                        if (bHave)
                        {//把stElements里面 归属到GFloor的favorEle里面temIds
                            // A fresh copy of the selected elements is made for each floor,
                            // because IntersectWith changes the set it is called on.
                            HashSet<Autodesk.Revit.DB.Element> temIds = new HashSet<Autodesk.Revit.DB.Element>(ElementComparer.Comparer);
                            foreach (var e in stElements)
                            {
                                temIds.Add(e);
                            }
                            HashSet<Autodesk.Revit.DB.Element> _symbolElement = belongTable.Value;
                            temIds.IntersectWith(_symbolElement);
                            data.SelectElement.AddRange(temIds); // 把族类型floor中ID相交的设置为导出元素
                        }
                    }
                }

                // The tree with its rewritten flags and the floor list are saved for the current
                // document, and buildElementData reads them back on its next run.
                StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetExportElementData(elementTreeDatas);
                StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetExportFloorData(floors);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void init()
        {
            step0();
        }

        /// <summary>
        /// Closes the TFForm and BMForm of the current product's step-2 control when they are open;
        /// it is called before page changes, on finish and cancel, and while the form is closing.
        /// </summary>
        private void closeSubFrm()
        {
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (controlStep2_GQI.TFForm != null || controlStep2_GQI.BMForm != null)
                    {
                        if (controlStep2_GQI.TFForm != null)
                            controlStep2_GQI.TFForm.Close();

                        if (controlStep2_GQI.BMForm != null)
                            controlStep2_GQI.BMForm.Close();
                    }
                    break;
                default:
                    if (controlStep2_GMP.TFForm != null || controlStep2_GMP.BMForm != null)
                    {
                        if (controlStep2_GMP.TFForm != null)
                            controlStep2_GMP.TFForm.Close();

                        if (controlStep2_GMP.BMForm != null)
                            controlStep2_GMP.BMForm.Close();
                    }
                    break;
            }
            
        }

        /// <summary>
        /// Sub-forms are closed when leaving page 1 or 2, then the index drops and the target
        /// page's banner, buttons and visibility are restored.
        /// </summary>
        private void preBtn_Click(object sender, EventArgs e)
        {

            if (index == 1)
            {
                closeSubFrm();
            }
            if (index == 2)
            {
                closeSubFrm();
            }

            index--;
            switch (index)
            {
                case 0:
                    // Back on page 0, only Next stays enabled, because there is no earlier page.
                    string picturePath = Global.Current().WorkPath + "\\Image\\步骤1.png";
                    m_navigationPanel.BackgroundImage = System.Drawing.Image.FromFile(picturePath);
                    m_navigationPanel.BackgroundImageLayout = ImageLayout.Zoom;
                    m_nextBtn.Enabled = true;
                    preBtn.Enabled = false;
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            controlStep0_GQI.Visible = true;
                            controlStep2_GQI.Visible = false;
                            break;
                        default:
                            controlStep0_GMP.Visible = true;
                            controlStep2_GMP.Visible = false;
                            break;
                    }
                    controlStep2_GQI.Visible = false;
                    controlStep3.Visible = false;
                    step0();
                    break;

                case 1:
                    // Returning to page 1 resets the button label, which was set to Export on page
                    // 2, and clears ProjectSetting.IsChanged.
                    string picturePath1 = Global.Current().WorkPath + "\\Image\\步骤2.png";
                    m_navigationPanel.BackgroundImage = System.Drawing.Image.FromFile(picturePath1);
                    m_navigationPanel.BackgroundImageLayout = ImageLayout.Zoom;
                    m_nextBtn.Enabled = true;
                    m_nextBtn.Text = "Next";
                    preBtn.Enabled = true;
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            controlStep0_GQI.Visible = false;
                            controlStep2_GQI.Visible = true;
                            controlStep3.Visible = false;
                            break;
                        default:
                            controlStep0_GMP.Visible = false;
                            controlStep2_GMP.Visible = false;
                            break;
                    }
                    controlStep2_GQI.Visible = true;
                    controlStep3.Visible = false;
                    //第二步进来重新走流程
                    ProjectSetting.IsChanged = false;
                    step2();
                    break;
                case 2:
                    // The index is 2 after the decrement only when it was 3 before.
                    m_nextBtn.Enabled = false;
                    preBtn.Enabled = true;
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            controlStep0_GQI.Visible = false;
                            controlStep2_GQI.Visible = false;
                            controlStep3.Visible = true;
                            break;
                        default:
                            controlStep0_GMP.Visible = false;
                            controlStep2_GMP.Visible = true;
                            break;
                    }
                    step2();
                    break;
            }


        }

        /// <summary>
        /// Validation failure returns and leaves the wizard open. Otherwise it applies the project
        /// info, gathers export elements, confirms through controlStep3 with progress shown, writes
        /// storage, sends tracking for the current page, closes with OK, enables the export menu
        /// button and reloads the visibility page.
        /// </summary>
        private void finishBtn_Click(object sender, EventArgs e)
        {
            // Sub-forms are closed first, so they are already shut even if validation then stops
            // the finish.
            closeSubFrm();

            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!controlStep0_GQI.InfoValidation())
                        return;
                    break;
                default:
                    if (!controlStep0_GMP.InfoValidation())
                        return;
                    break;
            }
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    controlStep0_GQI.ProjectInfoSetting();
                    controlStep2_GQI.ObtainExportElement();
                    controlStep2_GQI.ClearChangedElements();
                    break;
                default:
                    controlStep0_GMP.ProjectInfoSetting();
                    controlStep2_GMP.ObtainExportElement();
                    controlStep2_GMP.ClearChangedElements();
                    break;
            }

            controlStep3.ConfirmOperation(true);
            RevitModel.Current().IsFirstSetProject = false;
            StoragerManager stoMgr = StoragerManager.GetInstance(RevitModel.Current().CurDocument);
            stoMgr.WriteUniversalExtendData();

            // Each page index sends its own fixed pair of codes through the GMP step-2 control; an
            // index outside 0–3 sends nothing.
            switch (index)
            {
                case 0:
                    controlStep2_GMP.GetTransTrackingInfo("20208", "20210");
                    break;
                case 1:
                    controlStep2_GMP.GetTransTrackingInfo("20307", "20309");
                    break;
                case 2:
                    controlStep2_GMP.GetTransTrackingInfo("20410", "20412");
                    break;
                case 3:
                    controlStep2_GMP.GetTransTrackingInfo("20703", "20705");
                    break;
            }
            DialogResult = DialogResult.OK;
            this.Close();
            MenuData.ExportBtn.Item.Enabled = true;
            MenuData.ExportBtn.IsSetted = true;

            ElementVisibility.ElementVisibilityPage.Current().UpLoad(true);
            ElementVisibility.ElementVisibilityPage.Current().LoadData();
        }

        /// <summary>
        /// Validates the current page, applies its settings, then moves forward one page; on page 2
        /// the button reads Export, and pressing it closes the dialog with OK without exporting
        /// here.
        /// </summary>
        private void nextBtn_Click(object sender, EventArgs e)
        {
            // On page 0, leaving the page also depends on the GQI step-0 control's checkVaild.
            if (index == 0)
            {
                if (!controlStep0_GQI.checkVaild())
                {
                    index--;
                    return;
                }
            }

            if (index == 1)
            {
                closeSubFrm();
            }

            // InfoValidation runs on every Next, but ProjectInfoSetting is applied only when
            // leaving page 0.
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!controlStep0_GQI.InfoValidation())
                        return;
                    if (index == 0)
                    {
                        controlStep0_GQI.ProjectInfoSetting();
                    }
                    break;
                default:
                    if (!controlStep0_GMP.InfoValidation())
                        return;
                    if (index == 0)
                    {
                        controlStep0_GMP.ProjectInfoSetting();
                    }
                    break;
            }

            if (index == 2)
            {
                closeSubFrm();
            }

            index++;
            switch (index)
            {
                case 1:
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            // For the GQI product, selection changes are checked and the step-0
                            // input saved before the control is hidden.
                            controlStep0_GQI.IsSelectionChanged();
                            controlStep0_GQI.saveInfo();
                            controlStep0_GQI.Visible = false;
                            controlStep2_GQI.Visible = true;
                            controlStep3.Visible = false;

                            break;
                        default:
                            break;
                    }
                    m_nextBtn.Enabled = true;

                    preBtn.Enabled = true;
                    
                    controlStep2_GQI.Visible = true;
                    controlStep3.Visible = false;
                    string picturePath = Global.Current().WorkPath + "\\Image\\步骤2.png";
                    m_navigationPanel.BackgroundImage = Image.FromFile(picturePath);
                    m_navigationPanel.BackgroundImageLayout = ImageLayout.Zoom;

                    step2();
                    break;
                case 2:
                    m_nextBtn.Enabled = true;
                    preBtn.Enabled = true;
                    // On page 2 the Next button is relabelled Export; Back restores it to Next
                    // when returning to page 1.
                    m_nextBtn.Text = "Export";
                    switch (Revit2GFCModel.RevitModel.Current().ProductName)
                    {
                        case "GQI":
                            controlStep0_GQI.Visible = false;
                            controlStep2_GQI.Visible = false;
                            controlStep3.Visible = true;
                            break;
                        default:
                            controlStep0_GMP.Visible = false;
                            controlStep2_GMP.Visible = true;
                            break;
                    }
                    string picturePath2 = Global.Current().WorkPath + "\\Image\\步骤3.png";
                    m_navigationPanel.BackgroundImage = Image.FromFile(picturePath2);
                    m_navigationPanel.BackgroundImageLayout = ImageLayout.Zoom;
                    step3();
                    break;
                case 3:
                    // Index 3 is past the last page and only closes the form with OK.
                    DialogResult = DialogResult.OK;
                    this.Close();
                    break;
            }
        }

        /// <summary>
        /// Public route to the finish sequence without closing the form: bShowProess is passed to
        /// ConfirmOperation, and the element tree and export selection are rebuilt at the end.
        /// </summary>
        public void setExportInfo(bool bShowProess)
        {
            closeSubFrm();
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    if (!controlStep0_GQI.InfoValidation())
                        return;
                    break;
                default:
                    if (!controlStep0_GMP.InfoValidation())
                        return;
                    break;
            }

            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    controlStep0_GQI.ProjectInfoSetting();
                    controlStep2_GQI.ObtainExportElement();
                    controlStep2_GQI.ClearChangedElements();
                    break;
                default:
                    controlStep0_GMP.ProjectInfoSetting();
                    controlStep2_GMP.ObtainExportElement();
                    controlStep2_GMP.ClearChangedElements();
                    break;
            }

            controlStep3.ConfirmOperation(bShowProess);
            RevitModel.Current().IsFirstSetProject = false;
            StoragerManager stoMgr = StoragerManager.GetInstance(RevitModel.Current().CurDocument);
            stoMgr.WriteUniversalExtendData();
            switch (index)
            {
                case 0:
                    controlStep2_GMP.GetTransTrackingInfo("20208", "20210");
                    break;
                case 1:
                    controlStep2_GMP.GetTransTrackingInfo("20307", "20309");
                    break;
                case 2:
                    controlStep2_GMP.GetTransTrackingInfo("20410", "20412");
                    break;
                case 3:
                    controlStep2_GMP.GetTransTrackingInfo("20703", "20705");
                    break;
            }
            ElementVisibility.ElementVisibilityPage.Current().UpLoad(true);
            ElementVisibility.ElementVisibilityPage.Current().LoadData();

            // buildElementData must come before buildExportInfo, because the second reads and
            // rewrites the tree the first builds.
            buildElementData();
            buildExportInfo();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            // The tracking call gets the index before anything else changes, so it records the
            // page the user cancelled from.
            UserTrackingAction.GetInstance().SendNavigationTracking(index);
            closeSubFrm();
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Deletes the preview view held by the current product's step-2 control once the form has
        /// closed.
        /// </summary>
        private void WizardFrom_FormClosed(object sender, FormClosedEventArgs e)
        {
            switch (Revit2GFCModel.RevitModel.Current().ProductName)
            {
                case "GQI":
                    controlStep2_GQI.DeletePreviewView();
                    break;
                default:
                    controlStep2_GMP.DeletePreviewView();
                    break;
            }
        }

        /// <summary>
        /// Closes the sub-forms before the form closes, whatever path led to the closing.
        /// </summary>
        private void WizardFrom_FormClosing(object sender, FormClosingEventArgs e)
        {
            closeSubFrm();
        }

        /// <summary>
        /// Disposes the designer's component container if one was created, then lets the base Form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides the designer layout, this creates the five step controls hidden, sized and
        /// anchored like contentPanel and placed at its origin, so they overlap exactly and
        /// visibility alone decides which page shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.preBtn = new System.Windows.Forms.Button();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.m_nextBtn = new System.Windows.Forms.Button();
            this.m_navigationPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // preBtn
            // 
            this.preBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.preBtn.Enabled = false;
            this.preBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.preBtn.Location = new System.Drawing.Point(718, 466);
            this.preBtn.Name = "preBtn";
            this.preBtn.Size = new System.Drawing.Size(75, 23);
            this.preBtn.TabIndex = 0;
            this.preBtn.Text = "Back";
            this.preBtn.UseVisualStyleBackColor = true;
            this.preBtn.Click += new System.EventHandler(this.preBtn_Click);
            // 
            // contentPanel
            // 
            this.contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.contentPanel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.contentPanel.Location = new System.Drawing.Point(3, 47);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(875, 413);
            this.contentPanel.TabIndex = 5;
            // 
            // m_nextBtn
            // 
            this.m_nextBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_nextBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_nextBtn.Location = new System.Drawing.Point(799, 466);
            this.m_nextBtn.Name = "m_nextBtn";
            this.m_nextBtn.Size = new System.Drawing.Size(75, 23);
            this.m_nextBtn.TabIndex = 6;
            this.m_nextBtn.Text = "Next";
            this.m_nextBtn.UseVisualStyleBackColor = true;
            this.m_nextBtn.Click += new System.EventHandler(this.nextBtn_Click);
            // 
            // m_navigationPanel
            // 
            this.m_navigationPanel.Location = new System.Drawing.Point(3, 1);
            this.m_navigationPanel.Name = "m_navigationPanel";
            this.m_navigationPanel.Size = new System.Drawing.Size(875, 43);
            this.m_navigationPanel.TabIndex = 17;
            // 
            // WizardFrom_SYBENEX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(880, 493);
            this.Controls.Add(this.m_navigationPanel);
            this.Controls.Add(this.preBtn);
            this.Controls.Add(this.m_nextBtn);
            this.Controls.Add(this.contentPanel);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Location = new System.Drawing.Point(0, 1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardFrom_SYBENEX";
            this.Text = "WizardFrom";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardFrom_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WizardFrom_FormClosed);
            this.ResumeLayout(false);

            controlStep0_GMP = new Step0();
            controlStep0_GMP.Anchor = contentPanel.Anchor;
            controlStep0_GMP.Visible = false;
            controlStep0_GMP.Size = contentPanel.Size;
            controlStep0_GMP.Top = 0;
            controlStep0_GMP.Left = 0;
            contentPanel.Controls.Add(controlStep0_GMP);

            controlStep0_GQI = new Step0_SYBENEX();
            controlStep0_GQI.Anchor = contentPanel.Anchor;
            controlStep0_GQI.Visible = false;
            controlStep0_GQI.Size = contentPanel.Size;
            controlStep0_GQI.Top = 0;
            controlStep0_GQI.Left = 0;
            contentPanel.Controls.Add(controlStep0_GQI);

            controlStep2_GMP = new Step2();
            controlStep2_GMP.Anchor = contentPanel.Anchor;
            controlStep2_GMP.Visible = false;
            controlStep2_GMP.Size = contentPanel.Size;
            controlStep2_GMP.Top = 0;
            controlStep2_GMP.Left = 0;
            contentPanel.Controls.Add(controlStep2_GMP);

            controlStep2_GQI = new Step2_GQI();
            controlStep2_GQI.Anchor = contentPanel.Anchor;
            controlStep2_GQI.Visible = false;
            controlStep2_GQI.Size = contentPanel.Size;
            controlStep2_GQI.Top = 0;
            controlStep2_GQI.Left = 0;
            contentPanel.Controls.Add(controlStep2_GQI);

            controlStep3 = new Step3();
            controlStep3.Anchor = contentPanel.Anchor;
            controlStep3.Visible = false;
            controlStep3.Size = contentPanel.Size;
            controlStep3.Top = 0;
            controlStep3.Left = 0;
            contentPanel.Controls.Add(controlStep3);
        }
    }
}

/*
 * Shows the Revit levels of the current document and its links as a checkbox column, spaced by
 * elevation, and shows the floors built from the checked levels in floorGridView. For the GGJ and
 * GMP product names it also fills floorSetting with per-floor settings, which can be edited,
 * checked, copied to other floors or reset to defaults. The shared state lives in
 * FloorModel.Current(): the level list (RFloors), the built floors (GFloors), the column
 * definitions and the settings nodes. This control keeps only the filtered, sorted level list and
 * the id of the floor whose settings are shown. Load runs InitialFrm: the setting columns are
 * built first, because reLoadFloorSetting looks cells up by column name. Then initUI builds the
 * levels and calls loadData, which calls loadLevelData and loadFloorData. Every change to the
 * selection runs UpdateCurSelectState, then BuildGFloor, then loadFloorData, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Revit2GFCCore;
using Revit2GFCModel.Floor;
using Revit2GFCModel;
using System.Drawing.Text;

namespace Revit2GFCControls.NavigationPage
{
    //楼层转换界面
    public partial class Step1 : UserControl
    {
        private string m_stepName = "楼层转换";
        /// <summary>
        /// Base folder for images; InitialFrm appends "levelImg.png" directly, so this value must
        /// end with a path separator.
        /// </summary>
        private string m_strImagePath = Global.Current().ImgPath;

        /// <summary>
        /// The levels currently shown, sorted by elevation from highest to lowest; the checkboxes,
        /// m_labelList and the spacing all use this order.
        /// </summary>
        List<RFloor> curLevels = new List<RFloor>();
        Image levelImg = null;
        /// <summary>
        /// Pixels of vertical gap per whole unit of elevation difference between neighbouring
        /// levels; also sets the top offset of the first entry (3 units for checkboxes, 4 for
        /// labels).
        /// </summary>
        int m_nFix = 15;//1.5米基准高度
        int m_nCheckBoxHigh = 14;
        int m_nImgHigh = 15;
        /// <summary>
        /// Kept parallel to curLevels by index, so refreshText can place label i for level i.
        /// </summary>
        List<Label> m_labelList = new List<Label>();
        #region standardLevel
        /// <summary>
        /// These three texts are the combo items; they are compared with cboElevType.Text in
        /// loadData and with the stored floor type in initUI.
        /// </summary>
        private const string StructureLevel = "结构标高";
        private const string BuildLevel = "建筑标高";
        private const string AllLevel = "全部标高";
        #endregion
        /// <summary>
        /// Last known control height; Step1_SizeChanged applies the difference to levelPanel.
        /// </summary>
        private int m_nStep1Height = 0;
        /// <summary>
        /// Revit id of the floor whose settings are in floorSetting; -1 until reLoadFloorSetting
        /// first runs. CellEndEdit and CopyToOtherFloor_Click read and write settings under this
        /// id.
        /// </summary>
        int m_nCurGFloorLevelID = -1;
        /// <summary>
        /// First visible floor row, saved on scroll; -1 means no scroll yet, so loadFloorData
        /// leaves the position alone.
        /// </summary>
        private int _lastScrollPosition = -1;
        /// <summary>
        /// Thickness before the current edit, restored when the new value fails validation.
        /// </summary>
        int m_nPreThickness = 0;
        public Step1()
        {
            InitializeComponent();
            InitialData();
        }
        private void InitialData()
        {
            // Loading is deferred to the Load event, so the model is read only once the control is
            // being shown.
            this.Load += new System.EventHandler(this.Step1_Load);
        }
        private void InitialFrm()
        {
            // Builds the setting columns before initUI, because loading data can call
            // reLoadFloorSetting, which needs those columns.
            initFloorSettingGridView();
            levelImg = Image.FromFile(m_strImagePath + "levelImg.png");
            initUI();

            this.SizeChanged += new EventHandler(Step1_SizeChanged);
            m_nStep1Height = this.Size.Height;
            // Runs after initUI, so the model's floor type is overwritten with whatever item the
            // combo finally shows.
            FloorModel.Current().CurFloorType = cboElevType.Text;
            floorGridView.Scroll += new ScrollEventHandler(FloorGrid_Scroll);
        }
        public void Step1_Load(object sender, EventArgs e)
        {
            InitialFrm();
        }
        private void FloorGrid_Scroll(object sender, ScrollEventArgs e)
        {
            // Saved because loadFloorData clears and refills the rows, which would otherwise reset
            // the scroll to the top.
            _lastScrollPosition = floorGridView.FirstDisplayedScrollingRowIndex;
        }
        //初始化楼层信息
        private void initUI()
        {
            cboElevType.Items.Clear();
            // All three items are added first; loadElevType then removes the ones the current
            // levels cannot supply.
            cboElevType.Items.AddRange(new object[] { StructureLevel, BuildLevel, AllLevel });
            // Level data must exist before loadElevType counts building and structure levels.
            FloorModel.Current().BuildRFloor(RevitController.GetDocLinkIds());
            loadElevType(FloorModel.Current().RFloors);
            loadData();
            // The stored type is put into the model before the loop. When setting SelectedIndex
            // fires cboElevType_SelectedIndexChanged, the handler then sees equal texts and
            // returns, so it does not load a second time. If no item matches, the combo keeps
            // index 0 and nothing more is loaded.
            FloorModel.Current().CurFloorType = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetFloorType();
            for (int i = 0; i < cboElevType.Items.Count; ++i)
            {
                if (cboElevType.Items[i].ToString().CompareTo(FloorModel.Current().CurFloorType) == 0)
                {
                    cboElevType.SelectedIndex = i;
                    // Reloads because the combo text has just changed, and loadData filters by
                    // that text.
                    loadData();
                    break;
                }
            }
        }
        private void initFloorSettingGridView()
        {
            floorSetting.Columns.Clear();
            // The column set comes from the model. With no definitions the settings area is hidden
            // and the floor grid is enlarged instead.
            if (FloorModel.Current().ColumInfos.Count > 0)
            {
                foreach (ColumnInfo colInf in FloorModel.Current().ColumInfos)
                {
                    DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
                    // The integer fields of ColumnInfo are cast straight to the WinForms enums, so
                    // they must hold valid enum values.
                    DataGridViewColumn column = ColumnHelper.CreateColumn(colInf.ColumnType);
                    cellStyle.Alignment = (DataGridViewContentAlignment)colInf.Alignment;
                    column.Visible = colInf.Visible;
                    column.AutoSizeMode = (DataGridViewAutoSizeColumnMode)colInf.AutoSizeMode;
                    column.DefaultCellStyle = cellStyle;
                    column.HeaderText = colInf.HeaderText;
                    column.MinimumWidth = colInf.MinimumWidth;
                    column.Width = colInf.Width;
                    column.Name = colInf.Name;
                    column.ReadOnly = colInf.ReadOnly;
                    column.SortMode = (DataGridViewColumnSortMode)colInf.SortMode;
                    floorSetting.Columns.Add(column);
                }
            }
            else
            {
                hideFloorSetting();
            }
        }
        private void floorSetting_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only combo-box cells get the handlers. The grid reuses its editing control between
            // edits, so each handler is removed before being added; this keeps one subscription
            // instead of one per edit.
            if (floorSetting.CurrentCell.GetType().Name == "DataGridViewComboBoxCell")
            {
                (e.Control as ComboBox).SelectedIndexChanged -= comboBox_SelectedIndexChanged;
                (e.Control as ComboBox).SelectedIndexChanged += comboBox_SelectedIndexChanged;

                (e.Control as ComboBox).DropDown -= comboBox_DropDown;
                (e.Control as ComboBox).DropDown += comboBox_DropDown;
            }
        }
        private void floorSetting_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            int nColum = floorSetting.CurrentCell.ColumnIndex;
            string strColName = floorSetting.Columns[nColum].Name;
            // Only the thickness column needs its old value saved for a possible rollback in
            // CellEndEdit.
            if (strColName.CompareTo("ProLayerThickne") == 0)
            {
                DataGridViewCell cell = floorSetting.CurrentRow.Cells["ProLayerThickne"];
                m_nPreThickness = Int32.Parse(cell.Value.ToString());
            }
        }
        private void floorSetting_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            int nColum = floorSetting.CurrentCell.ColumnIndex;
            string strColName = floorSetting.Columns[nColum].Name;
            if (strColName.CompareTo("ProLayerThickne") == 0)
            {
                UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20305", "", "");
                DataGridViewCell thickCell = floorSetting.CurrentRow.Cells["ProLayerThickne"];
                int thick100 = 0;
                // Accepts whole numbers from 0 to 1000. For example "1200" or "12.5" shows the
                // message, puts the saved value back and skips the model update.
                if (!int.TryParse(thickCell.Value.ToString(), out thick100) || thick100 < 0 || thick100 > 1000)
                {
                    MessageBox.Show("请输入0-1000之间的整数!");
                    thickCell.Value = m_nPreThickness;
                    return;
                }
                // Marks the thickness as set by hand; comboBox_SelectedIndexChanged then stops
                // replacing it with a computed one.
                thickCell.Tag = true;
            }

            DataGridViewRow row = floorSetting.CurrentRow;
            // The hidden TypeId column keys the settings node inside the current floor's settings.
            DataGridViewCell cell = row.Cells["TypeId"];
            if (cell != null && cell.Value != null)
            {
                string strUniqueID = cell.Value.ToString();
                ElementSetNode nodes = FloorModel.Current().GetFloorSettingInfo(m_nCurGFloorLevelID, strUniqueID);
                bool bChange = false;
                for (int j = 0; j < floorSetting.Columns.Count; ++j)
                {
                    DataGridViewColumn column = floorSetting.Columns[j];
                    string strName = column.Name;
                    string strValue = "";
                    if (row.Cells[strName].Value != null)
                    {
                        strValue = row.Cells[strName].Value.ToString();
                    }
                    // The grade combo shows "C" plus the code, but the model stores the bare code.
                    // For example "C30" is stored as "30".
                    if (strName.CompareTo("Sfrc") == 0)
                    {
                        strValue = strValue.Replace("C", "");
                    }
                    object objOldValue = nodes.GetProperty(strName);
                    // A string is equal only to a string with the same text, so a stored
                    // non-string value counts as changed. The model is updated only when at least
                    // one column differs.
                    if (!strValue.Equals(objOldValue))
                    {
                        bChange = true;
                        nodes.UpdateProperty(strName, strValue);
                    }
                }
                if (bChange)
                {
                    FloorModel.Current().UpdateGFloorSettingInfo(m_nCurGFloorLevelID, nodes);
                }

            }
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nColum = floorSetting.CurrentCell.ColumnIndex;
            string strColName = floorSetting.Columns[nColum].Name;
            // Only a change in the grade column affects thickness.
            if (strColName.CompareTo("Sfrc") == 0)
            {
                ComboBox cb = sender as ComboBox;
                string strValue = cb.Text;
                strValue = strValue.Replace("C", "");
                DataGridViewCell cell = floorSetting.CurrentRow.Cells["ProLayerThickne"];
                DataGridViewCell celltypeId = floorSetting.CurrentRow.Cells["TypeId"];
                object tag = cell.Tag;
                // A thickness that was set by hand is kept as it is.
                if (tag != null && Convert.ToBoolean(tag))
                    return;

                if (cell != null && celltypeId != null)
                {
                    string typeId = celltypeId.Value.ToString();
                    // The text with "C" removed must be a whole number, as Convert.ToInt32 needs.
                    // For example "C35" becomes 35 and is passed with the row's type id.
                    int concrete = Convert.ToInt32(strValue);
                    int nThick = FloorModel.Current().TestThickne(typeId, concrete);
                    // -1 from TestThickne means no suggested thickness, so the cell keeps its
                    // value.
                    if (nThick != -1)
                    {
                        cell.Value = nThick;
                    }
                }
            }
        }

        private void comboBox_DropDown(object sender, EventArgs e)
        {
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20304", "", "");
        }
        private void hideFloorSetting()
        {
            panel1.Visible = false;
            CopyToOtherFloor.Visible = false;
            floorSetting.Visible = false;
            AsDefalutSetting.Visible = false;
            // The floor list takes over the room left by the hidden settings panel.
            floorPanel.Size = new System.Drawing.Size(565, 418);
            floorGridView.Size = new System.Drawing.Size(565, 418);
        }
        private void CopyToOtherFloor_Click(object sender, EventArgs e)
        {
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20306", "", "");

            List<FloorChooseInfo> choForm = new List<FloorChooseInfo>();

            for (int i = 0; i < floorGridView.Rows.Count; ++i)
            {
                DataGridViewRow row = floorGridView.Rows[i];
                // Skips the current row, so the user is offered every floor except the one whose
                // settings are being copied.
                if (row == floorGridView.CurrentRow)
                {
                    continue;
                }
                DataGridViewCell celltypeName = row.Cells[floorName.Name];
                DataGridViewCell cellLiveId = row.Cells[LiveID.Name];
                string strTypeName = celltypeName.Value.ToString();
                int nLiveId = Convert.ToInt32(cellLiveId.Value);

                FloorChooseInfo info = new FloorChooseInfo();
                info.FloorLevelId = nLiveId;
                info.FloorName = strTypeName;
                choForm.Add(info);

            }

            // The dialog edits the same list passed by ref; after OK, the bChoosed flag on each
            // entry says which floors were picked.
            GFloorSelect frm = new GFloorSelect(ref choForm);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                List<ElementSetNode> currentSetNodes = new List<ElementSetNode>();
                List<int> choosedFloor = new List<int>();
                foreach (FloorChooseInfo info in choForm)
                {
                    if (info.bChoosed)
                    {
                        choosedFloor.Add(info.FloorLevelId);
                    }
                }
                for (int i = 0; i < floorSetting.Rows.Count; ++i)
                {
                    DataGridViewRow row = floorSetting.Rows[i];
                    DataGridViewCell cell = row.Cells["TypeId"];
                    if (cell != null && cell.Value != null)
                    {
                        string strUniqueID = cell.Value.ToString();
                        ElementSetNode nodes = FloorModel.Current().GetFloorSettingInfo(m_nCurGFloorLevelID, strUniqueID);
                        for (int j = 0; j < floorSetting.Columns.Count; ++j)
                        {
                            DataGridViewColumn column = floorSetting.Columns[j];
                            string strName = column.Name;
                            // Every column value of each settings row is written back into the
                            // node before copying. This way the copy matches what is on screen,
                            // even if CellEndEdit did not record a value.
                            string strValue = row.Cells[strName].Value.ToString();
                            if (strName.CompareTo("Sfrc") == 0)
                            {
                                strValue = strValue.Replace("C", "");
                            }
                            nodes.UpdateProperty(strName, strValue);//放入缓存
                        }
                        currentSetNodes.Add(nodes);
                    }
                }
                // One call applies all collected nodes to every chosen floor id.
                FloorModel.Current().CopyGFloorSetInfoToAllGFloor(choosedFloor, currentSetNodes);
            }
        }
        private void AsDefalutSetting_Click(object sender, EventArgs e)
        {
            string strValue = "默认值";
            DataGridViewRow curRow = floorGridView.CurrentRow;
            DataGridViewCell cellId = curRow.Cells[LiveID.Name];
            if (cellId != null)
            {
                int nLevelId = Convert.ToInt32(cellId.Value);
                // Resets the selected floor row's settings in the model, then redraws them in
                // floorSetting from the model.
                FloorModel.Current().SetGFloorSetAsDefalt(nLevelId);
                reLoadFloorSetting(nLevelId);
            }
        }
        private void Step1_SizeChanged(object sender, EventArgs e)
        {
            // For example, if the height goes from 450 to 500, levelPanel grows by 50 px; a shrink
            // makes it smaller by the same amount.
            int height = this.Size.Height - m_nStep1Height;
            levelPanel.Height += height;
            m_nStep1Height = this.Size.Height;
        }
        private void levelContentPanel_Click(object sender, EventArgs e)
        {

        }
        //加载数据
        private void loadData()
        {
            // Levels are read from Revit again on every load. The result is then filtered by the
            // combo text into curLevels, with the building, structure or all levels kept.
            FloorModel.Current().BuildRFloor(RevitController.GetDocLinkIds());//从revit获取标高信息

            curLevels.Clear();
            if (cboElevType.Text == BuildLevel)
            {
                curLevels.AddRange(FloorModel.Current().RFloors.Where(floor => floor.IsBuildLevel).ToList());
            }
            else if (cboElevType.Text == StructureLevel)
            {
                curLevels.AddRange(FloorModel.Current().RFloors.Where(floor => floor.IsStructureLevel).ToList());
            }
            else
            {
                curLevels.AddRange(FloorModel.Current().RFloors);
            }

            // The filtered list replaces the model's RFloors, so later model steps see only the
            // chosen kind of level.
            FloorModel.Current().RFloors.Clear();
            FloorModel.Current().RFloors.AddRange(curLevels);

            curLevels.Clear();
            // Sorted highest first, so the top of the panel and the top of the floor grid show the
            // highest level.
            foreach (var floor in FloorModel.Current().RFloors.OrderByDescending(floor => floor.Elevation))
            {
                curLevels.Add(floor);
            }
            // Selection must be pushed to the model before BuildGFloor, because the floors are
            // built from the selected levels.
            FloorModel.Current().UpdateCurSelectState(curLevels);
            FloorModel.Current().BuildGFloor();

            loadLevelData();
            loadFloorData();
        }
        //加载标高类型
        private void loadElevType(List<RFloor> rFloors)
        {
            try
            {
                // With no building levels, both the building and the all-levels options are
                // removed; the structure check below does the same for structure levels.
                if (rFloors.Count(floor => floor.IsBuildLevel) == 0)
                {
                    cboElevType.Items.Remove(BuildLevel);
                    cboElevType.Items.Remove(AllLevel);
                }

                if (rFloors.Count(floor => floor.IsStructureLevel) == 0)
                {
                    cboElevType.Items.Remove(StructureLevel);
                    cboElevType.Items.Remove(AllLevel);
                }

                // If both checks removed every item, setting index 0 throws on the empty list and
                // the empty catch absorbs it, leaving nothing selected.
                cboElevType.SelectedIndex = 0;
            }
            catch (Exception)
            { }
        }
        //加载标高记录
        private void loadLevelData()
        {
            int topInd = 0;
            int loadInfoLeft = 5;
            // All labels, checkboxes and images are rebuilt from scratch on each load.
            levelContentPanel.Controls.Clear();
            m_labelList.Clear();
            int width = 0;
            for (int i = 0; i < curLevels.Count; ++i)
            {
                RFloor level = curLevels[i];
                Label la = new Label();
                m_labelList.Add(la);
                la.Text = "[" + level.Name + "]";
                la.Font = new Font("微软雅黑", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                levelContentPanel.Controls.Add(la);

                if (i == 0)
                {
                    topInd = topInd + 3 * m_nFix;
                }
                else
                {
                    // The gap uses the whole part of the elevation difference to the level above,
                    // capped at 100, times m_nFix, with a minimum of 10 px. For example, 2.7 gives
                    // 2*15 = 30 px; 0.5 gives 0, raised to 10; 150 is capped to 100, giving 1500
                    // px.
                    double dis = curLevels[i - 1].Elevation - level.Elevation;
                    if (dis > 100)
                        dis = 100;
                    int gap = (int)dis * m_nFix;
                    if (gap < 10)
                    {
                        gap = 10;
                    }
                    topInd = topInd + gap;
                }

                CheckBox cb = new CheckBox();
                cb.Click += new EventHandler(levelCheckBox_Click);
                cb.Height = m_nCheckBoxHigh;
                cb.Width = 90;
                // The checkbox carries its level, so levelCheckBox_Click can update that level's
                // Selected flag directly.
                cb.Tag = level;
                cb.CheckAlign = ContentAlignment.MiddleLeft;
                cb.TextAlign = ContentAlignment.TopLeft;
                // Elevation times 0.3048 (feet to metres), rounded to three decimals; for example
                // 10 becomes 3.048.
                cb.Text = Math.Round(level.Elevation * 0.3048, 3).ToString();
                cb.Top = topInd;
                // Each level takes a checkbox row and then an image row; refreshText moves the
                // same cursor in step to place the labels.
                topInd += m_nCheckBoxHigh;
                cb.Left = levelImg.Width / 3;
                cb.Checked = level.Selected;
                levelContentPanel.Controls.Add(cb);

                PictureBox pic = new PictureBox();
                pic.Width = levelImg.Width + 1;
                pic.Height = levelImg.Height + 1;
                pic.Image = (Image)levelImg.Clone();
                pic.Left = loadInfoLeft;
                pic.Top = topInd;
                levelContentPanel.Controls.Add(pic);
                topInd += m_nImgHigh;

                if (pic.Width + la.Width > width)
                {
                    width = pic.Width + la.Width;
                }
            }
            // The content panel is at least as tall as levelPanel, so the right-click menu and the
            // white area fill the visible region.
            if (topInd < levelPanel.Height)
            {
                topInd = levelPanel.Height;
            }
            levelContentPanel.Height = topInd;
            levelContentPanel.Width = width + 10;

            refreshText();
        }
        private void refreshText()
        {
            int topInd = 0;
            for (int index = 0; index < curLevels.Count; ++index)
            {
                RFloor level = curLevels[index];
                Label la = m_labelList[index];
                la.Visible = true;
                int left = levelImg.Width + 15;
                if (index == 0)
                {
                    // The offset is one m_nFix more than loadLevelData's 3 * m_nFix. For example,
                    // the first checkbox is at 45, its image at 45 + 14 = 59, and its label at 60,
                    // so each label sits beside its level's image.
                    topInd = topInd + 4 * m_nFix;
                }
                else
                {
                    double dis = curLevels[index - 1].Elevation - level.Elevation;
                    if (dis > 100)
                        dis = 100;
                    int gap = (int)dis * m_nFix;
                    if (gap < 10)
                    {
                        gap = 10;
                    }
                    topInd = topInd + gap;
                }

                la.Left = left;
                la.Top = topInd;

                topInd += m_nCheckBoxHigh;
                topInd += m_nImgHigh;
            }
        }

        //checkbox的时间。
        private void levelCheckBox_Click(object sender, EventArgs e)
        {
            CheckBox curCB = (CheckBox)sender;
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20303", "", "");
            RFloor level = (RFloor)curCB.Tag;
            if (level != null)
            {
                // Only the floor grid is rebuilt; the level checkboxes already show the new state.
                level.Selected = curCB.Checked;

                FloorModel.Current().UpdateCurSelectState(curLevels);
                FloorModel.Current().BuildGFloor();
                loadFloorData();
            }
        }
        //加载楼层数据
        private void loadFloorData()
        {
            floorGridView.Rows.Clear();//清空数据源
            double elevation = 0;
            double height = 0;
            double topElevation = 0;

            List<GFloor> gFloors = FloorModel.Current().GFloors;

            if (gFloors.Count == 0)
                return;
            GFloor firFloor = GetInitFirstFloor();
            // Adds all rows in one call instead of one at a time.
            floorGridView.Rows.Add(gFloors.Count);//预购楼层行数 性能

            for (int i = 0; i < gFloors.Count; ++i)
            {
                GFloor gFloor = gFloors[i];
                height = Math.Round(gFloor.Height, 3);
                elevation = Math.Round(gFloor.Elevation, 3);
                // The top elevation is the rounded bottom elevation plus the height. For example,
                // bottom 3.6 and height 3.0 give a top of 6.6.
                topElevation = Math.Round(elevation + height, 3);

                // Flags the floor GetInitFirstFloor picked as the default first floor.
                floorGridView.Rows[i].Cells[firstFloor.Name].Value = IsFirstFloor(gFloor, firFloor);
                if (i == gFloors.Count - 1)
                {
                    // The last row cannot be chosen as first floor; floorGridView_CellContentClick
                    // also refuses it.
                    floorGridView.Rows[i].Cells[firstFloor.Name].ReadOnly = true;
                }
                // The GFloor is kept on the checkbox cell, where first-floor clicks and
                // FirstFloorValidation read and update its FirstFloor flag.
                floorGridView.Rows[i].Cells[firstFloor.Name].Tag = gFloor;
                floorGridView.Rows[i].Cells[floorName.Name].Value = gFloor.Description;
                floorGridView.Rows[i].Cells[LiveID.Name].Value = gFloor.RevitId;


                floorGridView.Rows[i].Cells[bottomLevel.Name].Value = elevation;
                floorGridView.Rows[i].Cells[topLevel.Name].Value = topElevation;
                floorGridView.Rows[i].Cells[floorHeight.Name].Value = height;

                
            }
            if (floorGridView.Rows.Count > 0)
            {
                if (_lastScrollPosition != -1)
                {
                    // Restores the saved scroll row, clamped to the new row count. For example, a
                    // saved 12 with 5 rows scrolls to row 4.
                    floorGridView.FirstDisplayedScrollingRowIndex = Math.Min(_lastScrollPosition, floorGridView.Rows.Count - 1);
                }
                if (RevitModel.Current().ProductName.CompareTo("GGJ") == 0
                    || RevitModel.Current().ProductName.CompareTo("GMP") == 0)
                {
                    // For GGJ and GMP, the settings of the top floor row are shown after every
                    // reload.
                    DataGridViewRow row = floorGridView.Rows[0];
                    DataGridViewCell cell = row.Cells[LiveID.Name];
                    if (cell != null)
                    {
                        int nLevelId = Convert.ToInt32(cell.Value);
                        reLoadFloorSetting(nLevelId);
                    }
                }
            }
        }
        /// <summary>
        /// 没有选择，返回false
        /// </summary>
        /// <returns></returns>
        public bool FirstFloorValidation()
        {
            // An empty floor list passes. Otherwise at least one row's GFloor must have FirstFloor
            // set, read from the model object rather than the cell value.
            if (floorGridView.Rows.Count == 0)
                return true;
            for (int i = 0; i < floorGridView.Rows.Count; i++)
            {
                var cell = floorGridView.Rows[i].Cells[firstFloor.Name];
                var gFloor = cell.Tag as GFloor;
                if (gFloor == null)
                    continue;
                if (gFloor.FirstFloor)
                    return true;
            }
            MessageBox.Show("请选择首层", "提示");
            return false;
        }
        /// <summary>
        /// 获取标高绝对值最小的楼层（基础层除外）。
        /// </summary>
        /// <returns></returns>
        GFloor GetInitFirstFloor()
        {
            try
            {
                double minElevation = double.MaxValue;
                GFloor iniFloor = null;
                List<GFloor> lLeveles = new List<GFloor>();
                //基础层不参与首层判断
                foreach (GFloor gfloor in FloorModel.Current().GFloors)
                {
                    // Drops every floor with the same RevitId as the last floor in GFloors before
                    // choosing.
                    if (gfloor.RevitId != FloorModel.Current().GFloors.Last().RevitId)
                    {
                        lLeveles.Add(gfloor);
                    }
                }

                foreach (GFloor gfloor in lLeveles)
                {
                    // The smallest absolute elevation wins, and a tie keeps the earlier floor. For
                    // example, elevations -3.0, 0.0 and 3.6 give 0.0; with a single floor nothing
                    // is left and null is returned.
                    if (Math.Abs(gfloor.Elevation) < minElevation)
                    {
                        minElevation = Math.Abs(gfloor.Elevation);
                        iniFloor = gfloor;
                    }
                }
                return iniFloor;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 判断楼层是否为首层。
        /// 当前楼层，等于最小的标高层。
        /// </summary>
        /// <param name="oGFloor"></param>
        /// <param name="gFloor"></param>
        /// <returns></returns>
        private bool IsFirstFloor(GFloor oGFloor, GFloor gFloor)
        {
            try
            {
                bool bRes = false;
                var ltitle = RevitModel.Current().CurRevitData.FloorBelongTable.Keys.ToList<GFloor>();
                // On a match this sets FirstFloor and returns true; otherwise it returns false and
                // leaves the flag as it was.
                if (oGFloor.Equals(gFloor))
                {
                    oGFloor.FirstFloor = true;
                    return true;
                }
                return bRes;
            }
            catch (Exception)
            {
                return false;
            }

        }
        private void floorGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e == null)
                return;
            if (e.RowIndex == -1)
                return;
            // Refuses a first-floor click on the last row with a message.
            if (e.RowIndex == floorGridView.Rows.Count - 1 && floorGridView.CurrentCell.ColumnIndex == 0)
            {
                MessageBox.Show("基础层不能设置为首层", "提示");
                return;
            }
            //checkbox
            if (floorGridView.CurrentCell.ColumnIndex == 0)
            {
                for (int i = 0; i < floorGridView.Rows.Count; ++i)
                {
                    DataGridViewCheckBoxCell cb = (DataGridViewCheckBoxCell)floorGridView.Rows[i].Cells[0];
                    // The checkboxes are made read-only so the grid does not toggle them itself;
                    // this handler sets every value, so exactly the clicked row ends up checked,
                    // in both the cell and its GFloor.
                    cb.ReadOnly = true;
                    if (i == e.RowIndex)
                    {
                        cb.Value = true;
                        (cb.Tag as GFloor).FirstFloor = true;
                    }
                    else
                    {
                        cb.Value = false;
                        (cb.Tag as GFloor).FirstFloor = false;
                    }
                }
            }
        }
        //加载楼层设置信息
        private void reLoadFloorSetting(int nLevelId)
        {
            // Records which floor is being edited, for CellEndEdit and CopyToOtherFloor_Click.
            m_nCurGFloorLevelID = nLevelId;
            floorSetting.Rows.Clear();//清除内存数据。
            List<ElementSetNode> lselectNodes = FloorModel.Current().GetFloorSettingInfo(m_nCurGFloorLevelID);

            if (null == lselectNodes || lselectNodes.Count < 1)
                return;

            floorSetting.Rows.Add(lselectNodes.Count);//预约多少行

            for (int index = 0; index < lselectNodes.Count; ++index)
            {
                ElementSetNode node = lselectNodes[index];
                // Cells are filled by column name from ColumInfos, so the setting columns must
                // match these definitions; a missing property becomes an empty string.
                foreach (ColumnInfo col in FloorModel.Current().ColumInfos)
                {
                    string strTitle = col.Name;
                    string strValue = "";
                    object objValue = node.GetProperty(strTitle);
                    if (objValue != null)
                    {
                        strValue = objValue.ToString();
                    }
                    DataGridViewCell cell = floorSetting.Rows[index].Cells[strTitle];
                    if (col.Name.CompareTo("Sfrc") == 0
                        && col.ColumnType.CompareTo("DataGridViewComboBoxColumn") == 0)
                    {
                        // The stored code gets a "C" for display, and the cell's choice list is
                        // filled with "C" plus each concrete code. For example, 30 with codes 25
                        // and 30 shows "C30" with the choices "C25" and "C30".
                        strValue = "C" + strValue;
                        DataGridViewComboBoxCell comboboxCell = cell as DataGridViewComboBoxCell;
                        foreach (int concode in FloorModel.Current().ConcreteCode)
                        {
                            string strCode = "C" + concode;
                            comboboxCell.Items.Add(strCode);
                        }

                    }
                    cell.Value = strValue;
                }
            }
        }
        /// <summary>
        /// 楼层全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chooseAllL_Click(object sender, EventArgs e)
        {
            string actString = "Revit楼层全选";
            // Updates the models first. Setting Checked from code does not raise the checkboxes'
            // Click handler, so the floors are rebuilt only once, at the end.
            foreach (RFloor rf in curLevels)
            {
                rf.Selected = true;
            }

            foreach (Control c in levelContentPanel.Controls)
            {
                CheckBox cb = c as CheckBox;
                if (cb != null)
                {
                    cb.Checked = true;
                }
            }
            levelContentPanel.Refresh();
            FloorModel.Current().UpdateCurSelectState(curLevels);
            FloorModel.Current().BuildGFloor();
            loadFloorData();
        }
        //楼层全消
        private void cancelAllL_Click(object sender, EventArgs e)
        {
            string actString = "Revit楼层全消";
            // The mirror of chooseAllL_Click: clears every level and checkbox, then rebuilds the
            // floors once.
            foreach (RFloor rf in curLevels)
            {
                rf.Selected = false;
            }

            foreach (Control c in levelContentPanel.Controls)
            {
                CheckBox cb = c as CheckBox;
                if (cb != null)
                {
                    cb.Checked = false;
                }
            }
            levelContentPanel.Refresh();
            FloorModel.Current().UpdateCurSelectState(curLevels);
            FloorModel.Current().BuildGFloor();
            loadFloorData();
        }

        public void DoShow()
        {
            // Loads the page again only when ProjectSetting reports a change; otherwise the page
            // is just shown again.
            if (ProjectSetting.IsChanged)
            {
                this.Step1_Load(this, new System.EventArgs());
            }
            this.Visible = true;
        }
        public void DoHidden()
        {
            this.Visible = false;
        }
        private void floorGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e == null)
                return;
            if (e.RowIndex == -1)
                return;
            DataGridViewRow row = floorGridView.Rows[e.RowIndex];
            // Only the GGJ and GMP product names show per-floor settings for the clicked row.
            if (RevitModel.Current().ProductName.CompareTo("GGJ") == 0
                    || RevitModel.Current().ProductName.CompareTo("GMP") == 0)
            {
                DataGridViewCell cell = row.Cells[LiveID.Name];
                if (cell != null)
                {
                    int nLevelId = Convert.ToInt32(cell.Value);
                    reLoadFloorSetting(nLevelId);
                }
            }

        }
        /// <summary>
        /// 更改楼层归属
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void floorOwernSetting_Click(object sender, EventArgs e)
        {
            string actString = "打开楼层归属设置";
            // Opens the floor-belonging dialog as a modal window centered on this control.
            FloorBelongFrm fbf = new FloorBelongFrm();
            fbf.StartPosition = FormStartPosition.CenterParent;
            fbf.ShowDialog(this);


        }

        private void cboElevType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips reloading when the chosen type matches the model. That is what keeps initUI's
            // own SelectedIndex changes from loading twice.
            if (FloorModel.Current().CurFloorType.CompareTo(cboElevType.Text) == 0)
                return;
            // loadData reads the new combo text; the model's type is updated only after the
            // reload.
            loadData();
            FloorModel.Current().CurFloorType = cboElevType.Text;
        }
    }
}

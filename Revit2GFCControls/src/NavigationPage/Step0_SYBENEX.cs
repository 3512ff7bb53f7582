/*
 * Wizard page where the user picks which linked Revit models to export, sees the resulting floors
 * and chooses one reference floor. The Load handler in the designer half calls InitialFrm, which
 * fills the link tree first and then the floor grid. The floor grid is built from the link IDs
 * checked in that tree. Floor data lives in the shared FloorModel: RFloors are built from the
 * checked link IDs, turned into GFloors and shown one row per GFloor. Each row's first cell
 * carries its GFloor in Tag, and FirstFloorValidation and the checkbox click handler read the
 * GFloor from there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Revit2GFCCore;
using Revit2GFCModel;
using Revit2GFCModel.Floor;
using Revit2GFCCore.ElementTransformation;

using System.Drawing;
using System.Collections;
using System.Windows.Forms.Design;
using System.Windows.Forms.Integration;
using System.Web.Script.Serialization;

namespace Revit2GFCControls.NavigationPage
{
    public partial class Step0_SYBENEX : UserControl
    {
        // Represents the relative position of an element on the screen plus different levels of image to be loaded
        private List<RFloor> curLevels = new List<RFloor>();
        private string m_strImagePath = Global.Current().ImgPath;
        private Image levelImg = null;
        /// <summary>
        /// Vertical scale used by refreshText: pixels per whole unit of elevation difference
        /// between labels, and four times it (60) is the top of the first label.
        /// </summary>
        private int m_nFix = 15;
        private int m_nCheckBoxHigh = 14;
        private int m_nImgHigh = 15;
        private List<Label> m_labelList = new List<Label>();
        private int m_nStep1Height = 0;
        private int m_nCurGFloorLevelID = -1;

        List<string> concGrades = new List<string>();

        public Step0_SYBENEX()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs from the Load handler; initUI must come before anything that reads the link tree or
        /// floor grid.
        /// </summary>
        private void InitialFrm()
        {
            initUI();
            this.SizeChanged += Step1_SizeChanged;
            m_nStep1Height = this.Size.Height;

            floorGridView.Scroll += FloorGrid_Scroll;
        }


        public void init_linkDatad()
        {
            TreeNode root = InitData();

            // The table holds the project info stored in the document: saved link choices are
            // read back, and without them the link nodes come from InitProjectInfo.
            IDictionary<string, string> projDict = RevitModel.Current().ProjectInfoSettingTable;
            if (projDict != null && projDict.Count != 0)
            {
                ReadProjectInfo(projDict, root);
            }
            else
            {
                InitProjectInfo(root);
                // Without saved choices every link starts unchecked, whatever AddNodeEx set above.
                m_linkRevittree.UnCheckAll();
            }
            m_linkRevittree.ExpandAll();
        }

        private void FloorGrid_Scroll(object sender, ScrollEventArgs e)
        {
        }



        private void initUI()
        {
            // Order matters: reloadFloorloadData reads the checked link nodes through GetLinkIds,
            // so the tree has to be populated first.
            init_linkDatad();
            reloadFloorloadData();

        }

        private void ToolStripSelectAll_Click(object sender, EventArgs e)
        {
            // Checks every item in the element tree and flags the project as changed, since the
            // exported element set is now different.
            treeListViewGLDType.setCheckStatus(true);
            ProjectSetting.IsChanged = true;
        }

        private void ToolStripCancelAll_Click(object sender, EventArgs e)
        {
            treeListViewGLDType.setCheckStatus(false);
            ProjectSetting.IsChanged = true;
        }

        private void 展开ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            treeListViewGLDType.ExpandAll();
        }

        private void 折叠ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            treeListViewGLDType.CollapseAll();
        }

        private void Step1_SizeChanged(object sender, EventArgs e)
        {
        }

        // Initialize the linkfile status
        private TreeNode InitData()
        {
            
            TreeNode root = null;
            // A single RevitData means only the host model is loaded: the root is added with false
            // and the tree is disabled, so no link can be toggled.
            if (RevitModel.Current().RevitDataCollection.Count == 1)
            {
                root = m_linkRevittree.AddNodeEx("Linked Model", false);
                m_linkRevittree.Enabled = false;
            }
            else
            {
                root = m_linkRevittree.AddNodeEx("Linked Model", true);
            }
            // The returned root is where ReadLinkInfo or InitProjectInfo attach one node per
            // linked model.
            m_linkRevittree.SelectedNode = root;
            return root;
        }
       
        private void reloadFloorloadData()
        {
            // Floors are rebuilt only from the links currently checked, so unchecking a link drops
            // its levels.
            FloorModel.Current().BuildRFloor(GetLinkIds());
            // reload the data
            curLevels.Clear();
            curLevels.AddRange(FloorModel.Current().RFloors);
            FloorModel.Current().RFloors.Clear();
            FloorModel.Current().RFloors.AddRange(curLevels);

            curLevels.Clear();
            // Every floor is reselected on each reload, and curLevels ends up highest first, e.g.
            // elevations 0, 3.5, 7 become [7, 3.5, 0]; earlier level selections are not kept.
            foreach (RFloor floor in FloorModel.Current().RFloors.OrderByDescending(floor => floor.Elevation))
            {
                    floor.Selected = true;
                    curLevels.Add(floor);
            }

            FloorModel.Current().UpdateCurSelectState(curLevels);

            FloorModel.Current().BuildGFloor();

            loadFloorData();
        }


        private void refreshText()
        {
            // Lays out one label per level, so m_labelList needs at least curLevels.Count labels
            // and levelImg must be set before this runs.
            int height = 0;
            for (int i = 0; i < curLevels.Count; i++)
            {
                RFloor floor = curLevels[i];
                Label floorlabel = m_labelList[i];
                floorlabel.Visible = true;
                int nWidth = levelImg.Width + 15;
                if (i == 0)
                {
                    height = 4 * m_nFix;
                }
                else
                {
                    // The elevation gap is truncated to an int before scaling: levels at 7 and 3.5
                    // give 3*15=45, added to 60+14+15=89 for a top of 134, while a gap under 1
                    // gives 0 and is raised to 10.
                    int lVerInterval = ((int)(curLevels[i - 1].Elevation - floor.Elevation)) * m_nFix;
                    if (lVerInterval < 10) lVerInterval = 10;
                    height = height + lVerInterval;
                }

                floorlabel.Left = nWidth;
                floorlabel.Top = height;
                height = height + m_nCheckBoxHigh;
                height = height + m_nImgHigh;

            }
        }

        /// Box checking the levels and refreshing the ID loading of the Level requires reloading the building components
        private void levelCheckBox_Click(object sender, EventArgs e)
        {
            //Refresh the RFloor data set first
            CheckBox cb = (CheckBox)sender;
            UserTrackingAction.GetInstance().SendTrackingInfo(RevitModel.Current().CurDocument, "20303", "", "");

            // The checkbox Tag carries its RFloor; a null tag leaves the selection untouched, and
            // any other type makes the cast throw.
            RFloor floor = (RFloor)cb.Tag;
            if (floor != null)
            {
                floor.Selected = cb.Checked;
                FloorModel.Current().UpdateCurSelectState(curLevels);

                //Then update the display
                FloorModel.Current().BuildGFloor();
                // GFloors are rebuilt from the new RFloor selection before the grid is refilled,
                // so the rows always match the selected levels.
                loadFloorData();
            }
        }


        /// <summary>
        /// Load level data information from non-revit data
        /// </summary>
        private void loadFloorData()
        {
            floorGridView.Rows.Clear();
            double oldGFloorElevation = 0;
            double floorHeight = 0;
            double height = 0;
            List<GFloor> gFloors = FloorModel.Current().GFloors;
            // With no GFloors the grid stays empty, which FirstFloorValidation then accepts.
            if (gFloors.Count == 0) return;

            GFloor curFirstFloor = GetInitFirstFloor();
            floorGridView.Rows.Add(gFloors.Count);

            for (int i = 0; i < gFloors.Count; i++)
            {
                GFloor onefloor = gFloors[i];
                floorHeight = Math.Round(onefloor.Height, 3);
                oldGFloorElevation = Math.Round(onefloor.Elevation, 3);
                // Top elevation is bottom plus height, both rounded to three places; elevation 3.2
                // with height 3.6 shows bottom 3.2, top 6.8 and height 3.6.
                height = Math.Round(oldGFloorElevation + floorHeight, 3);
                // IsFirstFloor also sets FirstFloor on the matching GFloor, so the default
                // reference floor is recorded while the rows are filled.
                floorGridView.Rows[i].Cells[firstFloor.Name].Value = IsFirstFloor(onefloor, curFirstFloor);
                if (i == gFloors.Count - 1)
                {
                    // The last GFloor is the foundation floor and cannot become the reference
                    // floor, so its checkbox is locked.
                    floorGridView.Rows[i].Cells[firstFloor.Name].ReadOnly = true;
                }
                floorGridView.Rows[i].Cells[firstFloor.Name].Tag = onefloor;//Record at the column level
                floorGridView.Rows[i].Cells[floorName.Name].Value = onefloor.Description;
                floorGridView.Rows[i].Cells[LiveID.Name].Value = onefloor.RevitId;
                floorGridView.Rows[i].Cells[bottomLevel.Name].Value = oldGFloorElevation;
                floorGridView.Rows[i].Cells[topLevel.Name].Value = height;
                floorGridView.Rows[i].Cells[this.floorHeight.Name].Value = floorHeight;

            }

        }


        /// <summary>
        /// Called from checkVaild before the element check; passes when the grid is empty or any
        /// row's GFloor has FirstFloor set, otherwise it prompts and fails.
        /// </summary>
        public bool FirstFloorValidation()
        {
            if (floorGridView.Rows.Count == 0)
                return true;
            int rowCount = floorGridView.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                if (floorGridView.Rows[i].Cells[firstFloor.Name].Tag is GFloor gFloor)
                {

                    if (gFloor.FirstFloor == true)
                        return true;
                }
            }

            MessageBox.Show("Please select the reference floor", "Prompt");
            return false;
        }

        private GFloor GetInitFirstFloor()
        {
            try
            {
                double initMinNum = Double.MaxValue;
                GFloor initFirstFloor = null;

                List<GFloor> tempGFloors = new List<GFloor>();
                foreach (GFloor gFloor in FloorModel.Current().GFloors)
                {
                    // Every floor sharing the last floor's RevitId is left out, keeping the
                    // foundation floor from being picked as the default.
                    if (gFloor.RevitId != FloorModel.Current().GFloors.Last().RevitId)
                    {
                        tempGFloors.Add(gFloor);
                    }
                }

                foreach (GFloor gFloor in tempGFloors)
                {
                    // Strict less-than keeps the earlier floor on ties; elevations -3, 0.1, 4
                    // choose 0.1. Null comes back when only foundation floors exist or an
                    // exception occurs.
                    if (Math.Abs(gFloor.Elevation) < initMinNum)//获取离0最近的层
                    {
                        initMinNum = Math.Abs(gFloor.Elevation);
                        initFirstFloor = gFloor;
                    }

                }
                return initFirstFloor;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private bool IsFirstFloor(GFloor oGFloor, GFloor gFloor)
        {
            try
            {
                bool exist = false;
                List<GFloor> floors = RevitModel.Current().CurRevitData.FloorBelongTable.Keys.ToList();

                // Only the matching floor is marked; other floors keep whatever FirstFloor value
                // they already had.
                if (oGFloor.Equals(gFloor))
                {
                    oGFloor.FirstFloor = true;
                    return true;
                }
                else
                {
                    return exist;
                }

            }
            catch (Exception)
            {
                return false;
            }
        }




        private void floorGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row and carries no floor.
            if (e == null || e.RowIndex == -1)
                return;

            // The column is taken from CurrentCell rather than from the event arguments; a click
            // on the last row's checkbox only shows the prompt.
            if (e.RowIndex == floorGridView.Rows.Count - 1 && floorGridView.CurrentCell.ColumnIndex == 0 )
            {
                MessageBox.Show("The foundation floor cannot be set as the reference floor, please reset", "Prompt");
                return;
            }




            // Acts like a radio group: every reference checkbox is made read-only, and only the
            // clicked row is set to true with its GFloor marked FirstFloor, so exactly one
            // reference floor remains.
            if (floorGridView.CurrentCell.ColumnIndex == 0)
            {
                for (int i = 0; i < floorGridView.Rows.Count; i++)
                {
                    DataGridViewCheckBoxCell dgvCheckBox = (DataGridViewCheckBoxCell)floorGridView.Rows[i].Cells[0];
                    dgvCheckBox.ReadOnly = true;
                    if (i != e.RowIndex)
                    {
                        dgvCheckBox.Value = false;
                        (dgvCheckBox.Tag as GFloor).FirstFloor = false;
                    }
                    else
                    {
                        dgvCheckBox.Value = true;
                        (dgvCheckBox.Tag as GFloor).FirstFloor = true;
                    }
                }
            }

        }

        //所有选中按钮
        private void chooseAllL_Click(object sender, EventArgs e)
        {
            foreach (RFloor rFloor in curLevels)
            {
                rFloor.Selected = true;
            }
            // Same rebuild sequence as a single level click: update selection, rebuild GFloors,
            // refill the grid.
            FloorModel.Current().UpdateCurSelectState(curLevels);
            FloorModel.Current().BuildGFloor();            
            loadFloorData();
 
        }

        //所有取消按钮
        private void cancelAllL_Click(object sender, EventArgs e)
        {
            foreach (RFloor rFloor in curLevels)
            {
                rFloor.Selected = false;
            }

            // Clearing every level still goes through BuildGFloor, so the grid shows whatever
            // GFloors result from an empty selection.
            FloorModel.Current().UpdateCurSelectState(curLevels);
            FloorModel.Current().BuildGFloor();            
            loadFloorData();
        }

        public void DoShow()
        {
            this.Visible = true;
        }

        public void DoHidden()
        {
            this.Visible = false;
        }

        private void floorGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void floorOwernSetting_Click(object sender, EventArgs e)
        {
            // Opens the floor ownership dialog modally, centred on the form that owns this
            // control.
            FloorBelongFrm frm = new FloorBelongFrm();
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.ShowDialog(this);
        }



    }
}

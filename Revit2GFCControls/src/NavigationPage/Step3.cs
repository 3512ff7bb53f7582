/*
 * A wizard page that shows one of two floor-assignment panels according to the current product
 * name, lets the user show or hide a preview image, and, when confirmed, puts every element of
 * every RevitData into floors. ConfirmOperation copies the civil panel's settings into the
 * RevitModel singleton and initialises the floor manager from FloorModel's floors. It then builds
 * the relationship data, rebuilds each RevitData's FloorBelongTable type by type while advancing a
 * progress form, and finally adds an empty entry for each manager floor that received no elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Revit2GFCModel.Floor;
using Autodesk.Revit.DB;
using Revit2GFCModel;
using System.Drawing;

namespace Revit2GFCControls.NavigationPage
{
    public partial class Step3 : UserControl
    {
        private string m_stepName = "构件楼层归属";

        public Step3()
        {
            InitializeComponent();
            // Starts at offset (3000, 1000) in parent coordinates, which is off-screen for a
            // parent smaller than that.
            this.Left = 3000;
            this.Top = 1000;
            this.BackColor = Control.DefaultBackColor;
            this.contentPanel.BackColor = Control.DefaultBackColor;
            this.imgPanel.BackColor = Control.DefaultBackColor;
            // Handlers are attached here, but the panel choice and HiddenImageClick subscriptions
            // wait until the Load event, so they happen when the control is first loaded, not at
            // construction.
            this.SizeChanged += new EventHandler(Step3_SizeChanged);
            this.imgPanel.Paint += new PaintEventHandler(imgPanel_Paint);
            this.Load += new EventHandler(Step3_Load);
        }

        public void Step3_Load(object sender, System.EventArgs e)
        {
            // "GQI" shows the MEP panel; "GGJ", "GCL" and every other name, "GMP" included, show
            // the civil panel.
            switch (RevitModel.Current().ProductName)
            {
                case "GQI":
                    {
                        this.controlMEP.Visible = true;
                        this.controlCivil.Visible = false;
                        break;
                    }
                case "GGJ":
                case "GCL":
                    {
                        this.controlCivil.Visible = true;
                        this.controlMEP.Visible = false;
                        break;
                    }
                default:
                    {
                        this.controlCivil.Visible = true;
                        this.controlMEP.Visible = false;
                        break;
                    }
            }
            // Both panels fill contentPanel; the hidden one is skipped by docking layout, so the
            // visible one takes the whole area.
            this.controlCivil.Dock = DockStyle.Fill;
            this.controlMEP.Dock = DockStyle.Fill;
            // Either panel's HiddenImageClick goes to label_Click, which toggles the preview
            // panel.
            this.controlMEP.HiddenImageClick += new EventHandler(label_Click);
            this.controlCivil.HiddenImageClick += new EventHandler(label_Click);
        }

        public void DoShow()
        {
            this.Visible = true;
        }

        public void DoHidden()
        {
            this.Visible = false;
        }

        private void imgPanel_Paint(object sender, PaintEventArgs e)
        {
            Pen p = new Pen(System.Drawing.Color.Gray, 1);
            // Draws a gray left edge at x = 0 and a bottom edge at y = Height - 1, the last
            // visible row, because a line at y = Height would fall outside the panel.
            e.Graphics.DrawLine(p, new System.Drawing.Point(0, 0), new System.Drawing.Point(0, imgPanel.Height));
            e.Graphics.DrawLine(p, new System.Drawing.Point(0, imgPanel.Height - 1), new System.Drawing.Point(imgPanel.Width, imgPanel.Height - 1));
        }

        /// <summary>
        /// bShowProess only decides whether the progress form is shown; the form is always created,
        /// stepped and closed.
        /// </summary>
        public void ConfirmOperation(bool bShowProess)
        {
            // The settings are read from controlCivil whichever panel is visible.
            RevitModel.Current().BreakByFloor = controlCivil.GetBreakByFloor();
            RevitModel.Current().FloorBelongValue = controlCivil.GetFloorSetting();
            RevitExport.GMP.GFloorManager.Instance().init(FloorModel.Current().GFloors);

            // Counts SymbolTable entries across all RevitData, one progress step per type, not per
            // element; e.g. two RevitData with 3 and 5 types give Max = 8.
            int iStepMax = 0;
            foreach (RevitData revitData in RevitModel.Current().RevitDataCollection)
            {
                foreach (KeyValuePair<FamilyTag, HashSet<Element>> pair in revitData.SymbolTable)
                {
                    iStepMax++;
                }
            }
            ModelCheck.ProgressBarForm msgForm = null;
            msgForm = new ModelCheck.ProgressBarForm();
            msgForm.Text = "Exporting floor data";
            msgForm.Max = iStepMax;
            msgForm.Min = 0;
            msgForm.StartPosition = FormStartPosition.CenterScreen;
            if (bShowProess)
                msgForm.Show();

            // Both relationship builds run once, before any FloorBelongTable is cleared or filled.
            Revit2GFCOperation.ParentChildShip.Current().BuildParentChildShip(RevitModel.Current().RevitDataCollection);
            Revit2GFCCore.RevitController.BuildGQIRelationShip();

            foreach (RevitData revitData in RevitModel.Current().RevitDataCollection)
            {
                // Clearing first means a second confirmation rebuilds the table instead of adding
                // to the previous assignment.
                revitData.FloorBelongTable.Clear();
                foreach (KeyValuePair<FamilyTag, HashSet<Element>> pair in revitData.SymbolTable)
                {
                    // A failure in any type closes the progress form and rethrows the original
                    // exception, stopping the whole export; RevitData not yet reached keep their
                    // previous tables.
                    try
                    {
                        HashSet<Element> hashElems = pair.Value;
                        FamilyTag symbolID = pair.Key;

                        // In GQI, a type whose simplified name is in NoProfessionElements takes
                        // its NormerixCategory from the type of a connected curve. Only the first
                        // element of the set is inspected.
                        if (RevitModel.Current().ProductName == "GQI") //struct2imodel管线转型
                        {
                            if (revitData.ElementTransData.ContainsKey(symbolID))
                            {
                                if (hashElems.Count > 0)
                                {
                                    string normerixType = revitData.ElementTransData[symbolID].NormerixType;
                                    string normerixName = Revit2GFCCore.ElementTransformation.ElementTransformator.GetSimpleNormerixTypeName(normerixType);
                                    if (Revit2GFCCore.ElementTransformation.ElementTransformator.NoProfessionElements.Contains(normerixName))               
                                    {
                                        HashSet<MEPCurve> hashConnectEdo = new HashSet<MEPCurve>(ElementComparer.Comparer);
                                        HashSet<FamilyInstance> hashConnectEdoInst = new HashSet<FamilyInstance>(ElementComparer.Comparer);
                                        HashSet<FamilyInstance> hashValidIntesect = new HashSet<FamilyInstance>(ElementComparer.Comparer);
                                        // Curves connected by connectors are searched first; body
                                        // intersection is only tried when that finds no curve.
                                        EdoCommonOperation.GetConnectedEdoByConnector(revitData, hashElems.First(), ref hashConnectEdo, ref hashConnectEdoInst, ref hashValidIntesect);
                                        if (hashConnectEdo.Count == 0)
                                        {
                                            EdoCommonOperation.GetConnectedEdoByBodyIntersect(revitData, hashElems.First(), ref hashConnectEdo, ref hashValidIntesect);
                                        }
                                        if (hashConnectEdo.Count > 0)
                                        {
                                            // The category is taken from the type of whichever
                                            // curve the HashSet returns first, so with several
                                            // connected curves of different types the choice
                                            // follows set order.
                                            FamilyTag connectTag = Revit2GFCCore.RevitController.ElementType(hashConnectEdo.First());
                                            var elemTransInfo = revitData.ElementTransData[symbolID];
                                            if (revitData.ElementTransData.ContainsKey(connectTag))
                                            {
                                                elemTransInfo.NormerixCategory = revitData.ElementTransData[connectTag].NormerixCategory;
                                                // The changed entry is stored back under symbolID,
                                                // so every later lookup for this type sees the
                                                // borrowed category.
                                                revitData.ElementTransData[symbolID] = elemTransInfo;   
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        foreach (Element elem in hashElems)
                        {
                            GFloor gFloor;
                            // GQI and unknown product names place each element on exactly one
                            // floor from GetGQIFloor; GCL, GGJ and GMP use GetRanges with
                            // FloorBelongValue, so one element can join several floors, or none if
                            // the list is empty.
                            switch (RevitModel.Current().ProductName)
                            {
                                case "GQI": //直接从z坐标取值
                                    gFloor = GfcFloorRangeManager.GetGQIFloor(elem, revitData);
                                    if (revitData.FloorBelongTable.ContainsKey(gFloor))
                                    {
                                        revitData.FloorBelongTable[gFloor].Add(elem);
                                    }
                                    else
                                    {
                                        // Sets use ElementComparer.Comparer, so the same element
                                        // added twice to one floor is kept once.
                                        HashSet<Element> hashElem = new HashSet<Element>(ElementComparer.Comparer);
                                        hashElem.Add(elem);
                                        revitData.FloorBelongTable[gFloor] = hashElem;
                                    }
                                    break;
                                case "GCL":
                                case "GGJ":
                                case "GMP":
                                    List<GFloor> gFloorList = GfcFloorRangeManager.GetRanges(elem, revitData, RevitModel.Current().FloorBelongValue);
                                    foreach(GFloor gfloor in gFloorList)
                                    {
                                        if (revitData.FloorBelongTable.ContainsKey(gfloor))
                                        {
                                            revitData.FloorBelongTable[gfloor].Add(elem);
                                        }
                                        else
                                        {
                                            HashSet<Element> hashElem = new HashSet<Element>(ElementComparer.Comparer);
                                            hashElem.Add(elem);
                                            revitData.FloorBelongTable[gfloor] = hashElem;
                                        }
                                    }
                                    break;          
                                default:
                                    gFloor = GfcFloorRangeManager.GetGQIFloor(elem, revitData);
                                    if (revitData.FloorBelongTable.ContainsKey(gFloor))
                                    {
                                        revitData.FloorBelongTable[gFloor].Add(elem);
                                    }
                                    else
                                    {
                                        HashSet<Element> hashElem = new HashSet<Element>(ElementComparer.Comparer);
                                        hashElem.Add(elem);
                                        revitData.FloorBelongTable[gFloor] = hashElem;
                                    }
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        msgForm.Close();
                        throw;
                    }

                    if (null != msgForm)
                    {
                        // One step per type, matching how iStepMax was counted.
                        msgForm.Step(1); //进度提示
                    }
                }

                // Runs after each RevitData's types are done, so its table has a key, possibly
                // with an empty set, for every floor the manager holds.
                foreach (GFloor gFloor in RevitExport.GMP.GFloorManager.Instance().GFloors)
                {
                    if (!revitData.FloorBelongTable.ContainsKey(gFloor))
                    {
                        revitData.FloorBelongTable[gFloor] = new HashSet<Element>(ElementComparer.Comparer);
                    }
                }
            }
            // Closed on success whether or not it was shown.
            msgForm.Close();
        }

        public void CancelOperation()
        {
            string caption = "取消";
        }

        private void label_Click(object sender, System.EventArgs e)
        {
            // imgPanel.Visible is read before any change, so each click flips the panel to the
            // opposite state.
            bool isImgVisible = imgPanel.Visible;

            string caption = "示意图预览";

            if (isImgVisible)
            {
                imgPanel.Visible = false;
                // Hiding shrinks the control and widens contentPanel by imgPanel.Width; with the
                // designer sizes the control goes from 800 to 480 wide.
                this.Width = this.Width - imgPanel.Width;
                contentPanel.Width = contentPanel.Width + imgPanel.Width;
            }
            else
            {
                // Showing does the reverse, growing the control and narrowing contentPanel by the
                // same width.
                imgPanel.Visible = true;
                this.Width = this.Width + imgPanel.Width;
                contentPanel.Width = contentPanel.Width - imgPanel.Width;
            }
        }

        private void Step3_SizeChanged(object sender, EventArgs e)
        {
            // The repaint makes imgPanel_Paint redraw its border lines from the new Width and
            // Height.
            this.contentPanel.Refresh();
            this.imgPanel.Refresh();
        }
    }
}

/*
 * Revit external-event handler that shows and hides elements in the active graphical view. Callers
 * fill ShowElements and HideElements, then raise the event. Revit calls Execute in API context,
 * which unhides the first set and then hides the second inside one transaction. It then zooms the
 * matching open view and empties both sets once the transaction is committed or rolled back.
 * Because hiding runs after unhiding, an element in both sets ends up hidden.
 */
using Revit2GFCModel;
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace Revit2GFCControls.ElementVisibility
{
    public class VisibilityExternalEvent : IExternalEventHandler
	{
        /// <summary>
        /// Uses ElementComparer.Comparer, so elements that the comparer treats as equal are stored
        /// only once.
        /// </summary>
        private HashSet<Element> showElements = new HashSet<Element>(Revit2GFCModel.ElementComparer.Comparer);

        public HashSet<Element> ShowElements
        {
            get { return showElements; }
        }

        private HashSet<Element> hideElements = new HashSet<Element>(Revit2GFCModel.ElementComparer.Comparer);

        public HashSet<Element> HideElements
        {
            get { return hideElements; }
        }

        public void Execute(UIApplication app)
        {
            IList<UIView> views = app.ActiveUIDocument.GetOpenUIViews();
            View view = app.ActiveUIDocument.ActiveGraphicalView;
            UIView curView = null;
            // Finds the open UIView that shows the active graphical view. If none matches, curView
            // stays null and the zoom is skipped.
            foreach(var ui in views)
            {
                if (ui.ViewId.IntegerValue == view.Id.IntegerValue)
                {
                    curView = ui;
                    break;
                }
            }
            var activeDocument = app.ActiveUIDocument.Document;

            var t = new Autodesk.Revit.DB.Transaction(activeDocument, "Visible Elements");
            t.Start();
            try
            {
                // The detail level is switched to Coarse for the duration and restored before
                // commit, so the view's level is unchanged afterwards.
                var lastLevel = view.DetailLevel;
                view.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Coarse;

                #region 显示构件
                if (ShowElements.Count> 0)
                {
                    List<ElementId> resultID = new List<ElementId>();
                    foreach (var ele in showElements)
                    {
                        // Deleted or otherwise invalid elements are skipped rather than passed to
                        // the view.
                        if (ele.IsValidObject == false)
                            continue;

                        if (ele.CanBeHidden(view))
                        {
                            // For a curtain wall, its mullions and panels are added as well, so
                            // they follow the wall's visibility.
                            if (ele is Wall)
                            {
                                Wall wall = ele as Wall;
                                if (wall.CurtainGrid != null)
                                {
                                    CurtainGrid grid = wall.CurtainGrid;
                                    resultID.AddRange(grid.GetMullionIds());
                                    resultID.AddRange(grid.GetPanelIds());
                                }
                            }
                            resultID.Add(ele.Id);
                        }
                    }
                    view.UnhideElements(resultID);
                }
                #endregion

                #region 隐藏勾选的构件
                if (HideElements.Count> 0)
                {
                    List<ElementId> resultID = new List<ElementId>();
                    foreach (var ele in hideElements)
                    {
                        if (ele.IsValidObject == false)
                            continue;
                       
                        // Mirrors the show pass: the same validity, CanBeHidden and curtain-grid
                        // handling, but the collected ids go to HideElements.
                        if (ele.CanBeHidden(view))
                        {
                            if (ele is Wall)
                            {
                                Wall wall = ele as Wall;
                                if (wall.CurtainGrid != null)
                                {
                                    CurtainGrid grid = wall.CurtainGrid;
                                    resultID.AddRange(grid.GetMullionIds());
                                    resultID.AddRange(grid.GetPanelIds());
                                }
                            }
                            resultID.Add(ele.Id);
                        }
                    }
                    view.HideElements(resultID);
                }
                #endregion
                #region 缩放模型

                if (curView!= null)
                    curView.Zoom(1);
                #endregion


                view.DetailLevel = lastLevel;

            }
            catch (Exception ex)
            {
                // After the rollback the status is no longer Started, so the finally block does
                // not commit. The sets are cleared on either path.
                if (t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                    this.showElements.Clear();
                    this.hideElements.Clear();
                }
            }

            finally
            {
                if (t.GetStatus() == TransactionStatus.Started)
                {
                    t.Commit();
                    this.showElements.Clear();
                    this.hideElements.Clear();
                }
            }
        }

        /// <summary>
        /// Name Revit reports for this handler.
        /// </summary>
        public string GetName()
        {
            return "VisibilityExternalEvent";
        }
    }
}

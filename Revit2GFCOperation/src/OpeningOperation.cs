/*
 * Derives a 2D cross-section for a hosted family instance, such as a window, or for a wall
 * opening, so that its outline can be exported. GetPossibleSectionInfo calls GetSectionInfo, which
 * opens the family document and selects the matching type inside a transaction that is always
 * rolled back. The outline comes from the largest opening in the family, or else from the first
 * void extrusion. It is placed in a local frame and turned by ConstructProfile into UV loops
 * centred on U = 0 with the base at V = 0, then wrapped as a rectangle, circle or polygon section.
 * If anything throws, GetPossibleSectionInfo falls back to a rectangle sized from the width and
 * height parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitGeometryUtil;
using NORMERIXRevitAPI;

namespace Revit2GFCOperation
{
    #region Extensions

    public class OpeningOperation
    {
        #region New Added to support the

        /// <summary>
        /// New Added to Get the window place dir
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool GetWindowPlaceDir(FamilyInstance instance)
        {
            bool eFlip = false;

            // Instances not hosted by a wall, and walls without a location curve, are reported as
            // flipped (true).
            Wall wall = instance.Host as Wall;

            if(null == wall)
            {
                return true;
            }

            Curve curve = (wall.Location as LocationCurve).Curve;

            if(null == curve)
            {
                return true;
            }

            // Rotation stays 0 when the location is not a point, because reading it then throws
            // into the empty catch.
            double window_rotation_angle = 0;
            try 
            {
                window_rotation_angle = (instance.Location as LocationPoint).Rotation;
            }
            catch
            {
            }

            // AngleTo returns values in [0, π], so a rotation above π is folded into that range
            // before comparing; for example, 3π/2 becomes π/2.
            if (window_rotation_angle > Math.PI)
            {
                window_rotation_angle = Math.PI * 2 - window_rotation_angle;
            }
            // Each wall direction is compared with the folded rotation, and the closer one
            // decides. A wall from (0,0,0) to (10,0,0) gives 0 forward and π reversed, so rotation
            // 0 returns false and rotation π returns true.
            double curve_form_end0_to_end1_angle = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize().AngleTo(XYZ.BasisX);
            double curve_form_end1_to_end0_angle = (curve.GetEndPoint(0) - curve.GetEndPoint(1)).Normalize().AngleTo(XYZ.BasisX);

            double diff_1 = Math.Abs(curve_form_end0_to_end1_angle - window_rotation_angle);
            double diff_2 = Math.Abs(curve_form_end1_to_end0_angle - window_rotation_angle);
            // Ties within 1e-6 count as flipped. A wall along the Y axis gives π/2 for both
            // directions, so it always returns true.
            if (diff_1 > diff_2 || MathUtil.IsAlmostEqual(diff_1, diff_2, 0.000001))
            {
                eFlip = true;

            }         
            return eFlip;
            
        }



        /// <summary>
        /// Builds the rectangle as four two-point edges running counterclockwise from the
        /// bottom-left corner, centred on U = 0 with the base on V = 0. ConstructProfile shifts
        /// other outlines into this same frame. For example, height 2 and width 4 give corners
        /// (-2,0), (2,0), (2,2) and (-2,2).
        /// </summary>
        public static PolySection CreateRectSection(double height, double width)
        {
            RectSection rectSection = new RectSection();
            rectSection.Height = height;
            rectSection.Width = width;
            List<List<UV>> profile = new List<List<UV>>();
            double w = rectSection.Width / 2;
            double h = rectSection.Height;

            List<UV> pts = new List<UV>();
            pts.Add(new UV(-w, 0));
            pts.Add(new UV(w, 0));
            profile.Add(pts);

            pts = new List<UV>();
            pts.Add(new UV(w, 0));
            pts.Add(new UV(w, h));
            profile.Add(pts);

            pts = new List<UV>();
            pts.Add(new UV(w, h));
            pts.Add(new UV(-w, h));
            profile.Add(pts);

            pts = new List<UV>();
            pts.Add(new UV(-w, h));
            pts.Add(new UV(-w, 0));
            profile.Add(pts);

            rectSection.BoundaryUV = profile;
            return rectSection;
        }
        #endregion 

        /// <summary>
        /// Get the possible section info, no matter inplace family or randomly selected component, if can get section information, return the section information
        /// else return a default rect section info
        /// </summary>
        /// <param name="ins"></param>
        /// <returns></returns>
        public static PolySection GetPossibleSectionInfo(FamilyInstance ins)
        {
            PolySection ps = null;

            // Only an exception from GetSectionInfo selects the fallback below, so a null result
            // returned without an exception is passed back as is.
            try
            {
                ps = OpeningOperation.GetSectionInfo(ins);
            }
            catch (Exception)
            {
                // Width is read from the instance parameter first and then from its type. If
                // neither exists, it stays at 1000 mm converted to internal units.
                double width = UnitConverter.CovertToAPI(1000, "Millimeters");
                Parameter pWidth = MultiVersionFunctions.GetElementParameter(ins, "宽度");
                if (null == pWidth)
                {
                    pWidth = MultiVersionFunctions.GetElementParameter(ins.Symbol, "宽度");
                    if (null != pWidth)
                    {
                        width = pWidth.AsDouble();
                    }
                }
                else
                {
                    width = pWidth.AsDouble();
                }

                // Height uses the same instance-then-type lookup and the same 1000 mm default.
                double height = UnitConverter.CovertToAPI(1000, "Millimeters");
                Parameter pHeight = MultiVersionFunctions.GetElementParameter(ins, "高度");
                if (null == pHeight)
                {
                    pHeight = MultiVersionFunctions.GetElementParameter(ins.Symbol, "高度");
                    if (null != pHeight)
                    {
                        height = pHeight.AsDouble();

                    }
                }
                else
                {
                    height = pHeight.AsDouble();
                }

                ps = RectSection.CreateSection(width, height);
            }

            return ps;
        }

        /// <summary>
        /// Opens the family for editing and must close it again on every return path. It returns
        /// null when the family has no types or no usable boundary, and throws when the section
        /// cannot be built.
        /// </summary>
        public static PolySection GetSectionInfo(FamilyInstance ins)
        {
            FamilySymbol fs = ins.Symbol;
            Family family = fs.Family;
            Document doc = fs.Document;
            // EditFamily opens a separate family document, and every exit below closes it without
            // saving.
            Document familyDoc = doc.EditFamily(family);
            FamilyManager familyManager = familyDoc.FamilyManager;
            FamilyType curFamyType = null;

            // The family type whose name equals the symbol name is preferred. string.Compare here
            // is case-sensitive and culture-aware.
            if (familyManager.Types.Size > 0)
            {
                foreach (FamilyType filyType in familyManager.Types)
                {
                    
                    if (string.Compare(fs.Name, filyType.Name) == 0)
                    {
                        curFamyType = filyType;
                        break;
                    }
                }
            }

            // Without a name match, the first type in the family is used instead.
            if (curFamyType == null && familyManager.Types.Size > 0)
            {
                foreach (FamilyType filyType in familyManager.Types)
                {
                    curFamyType = filyType;
                    break;
                }
            }

            if (null == curFamyType)
            {
                familyDoc.Close(false);
                return null;
            }

            PolySection section = null;


            // Setting CurrentType changes the family document, so it needs an open transaction.
            // The transaction is never committed: every path rolls it back, and failures raised
            // during it are cleared with that rollback.
            Transaction trans = new Transaction(familyDoc, "Set The ElementType");

            FailureHandlingOptions options = trans.GetFailureHandlingOptions();      
            options.SetClearAfterRollback(true);      
            trans.SetFailureHandlingOptions(options);
            trans.Start();
            try
            {
                familyManager.CurrentType = curFamyType;

                // 获取族中的opening
                FilteredElementCollector openingCollector = new FilteredElementCollector(familyDoc);
                openingCollector.OfClass(typeof(Opening));
                IList<Element> openings = openingCollector.ToElements();

                double maxHeight = 0;
                Opening boundingOpening = null;
                BoundingBoxXYZ bd = null;
                // The opening with the largest bounding-box diagonal is kept, since
                // Max.DistanceTo(Min) measures the diagonal and not only the height. Ties keep the
                // first opening found, and zero-size boxes are never chosen.
                foreach (Element elem in openings)
                {
                    BoundingBoxXYZ bd_1 = elem.get_BoundingBox(null);
                    double curHeight = bd_1.Max.DistanceTo(bd_1.Min);
                    if (curHeight > maxHeight)
                    {
                        maxHeight = curHeight;
                        boundingOpening = elem as Opening;
                        bd = bd_1;
                    }
                }
                
                Transform trans2 = Transform.Identity;
                CurveArray curveAry = null;
                // For a wall-hosted opening, the local frame has its origin at (0, 0, bottom of
                // the opening box). X runs along the wall curve and is reversed when
                // GetWindowPlaceDir reports a flip, Z follows the wall orientation, and Y = Z × X.
                if (null != boundingOpening)
                {
                    Element host = boundingOpening.Host;
                    // An opening hosted by anything other than a wall throws, which sends
                    // GetPossibleSectionInfo to its rectangle fallback.
                    if (null == host || !(host is Wall))
                    {
                        throw new InvalidOperationException("获取门窗洞截面信息失败!");
                    }
                
                    Wall wall = host as Wall;
                    Curve curve = (wall.Location as LocationCurve).Curve;
                    XYZ midNewPoint = new XYZ(0, 0, bd.Min.Z);
                    XYZ normalNew = wall.Orientation.Normalize();
                    XYZ xVec = XYZ.Zero;
                    // 新的方法 考虑了   当前窗按照旋转角进行判断开口的方向，已经准确的解决了开窗方向的问题。
                    bool isflip = false;
                    // If the direction test throws, isflip stays false and the curve's own
                    // start-to-end direction is used.
                    try
                    {
                        isflip = GetWindowPlaceDir(ins);
                    }
                    catch
                    { }

                    if (isflip)
                    {
                        xVec = (curve.GetEndPoint(0) - curve.GetEndPoint(1)).Normalize()
;
                    }
                    else
                    {
                        xVec = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                    }
                    XYZ yVec = normalNew.CrossProduct(xVec);
                    trans2.Origin = midNewPoint;
                    trans2.set_Basis(0, xVec);
                    trans2.set_Basis(1, yVec);
                    trans2.set_Basis(2, normalNew);
                    curveAry = boundingOpening.BoundaryCurves;
                }
                else
                {
                    // 族中没有opening 直接用extrusion
                    FilteredElementCollector extrusionCollector = new FilteredElementCollector(familyDoc);
                    // With no openings, only void (non-solid) extrusions are considered. The first
                    // one supplies its first sketch profile loop and its sketch-plane axes.
                    var extrusions = extrusionCollector.OfClass(typeof(Extrusion)).ToElements()
                       .Where(extrusion => (extrusion is Extrusion) && !(extrusion as Extrusion).IsSolid);


                    if (extrusions.Count() > 0)
                    {
                        curveAry = (extrusions.First() as Extrusion).Sketch.Profile[0];
                        Plane plane = (extrusions.First() as Extrusion).Sketch.SketchPlane.GetPlane();
                        trans2.BasisX = plane.XVec;
                        trans2.BasisY = plane.YVec;
                        // Y × X is the opposite of the plane normal, so the frame's Z points
                        // against the sketch plane normal.
                        trans2.BasisZ = plane.YVec.CrossProduct(plane.XVec);
                        trans2.Origin = plane.Origin;
                    }
                }

                // When neither source gives a boundary, the method rolls back, closes and returns
                // null. The finally block then finds the transaction no longer started.
                if (null == curveAry)
                {
                    if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();

                    familyDoc.Close(false);
                    return null;
                }
                
                List<Curve> curves = new List<Curve>();
                // ConstructProfile fills curves with the transformed edges and returns the centred
                // UV loops that non-rectangular sections keep.
                List<List<UV>> profile = OpeningOperation.ConstructProfile(curveAry, trans2,ref curves);
                double xL = 0, yL = 0;
                // The rectangle test runs on the untransformed boundary. When it passes, only the
                // side lengths xL and yL are used, and the transformed curves and UV loops are not
                // attached.
                bool bRect = GeometryUtil.IsStrictRect(curveAry,ref xL,ref yL);
                if (bRect)
                {
                    section = RectSection.CreateSection(xL, yL);
                }
                else
                {
                    // A boundary made of a single arc becomes a CircleSection with that arc's
                    // radius, and anything else becomes a PolySection. Both store the transformed
                    // curves, the centred UV loops and the original edges.
                    if (curveAry.Size == 1 && curveAry[0] is Autodesk.Revit.DB.Arc)
                    {
                        section = new CircleSection();
                        (section as CircleSection).Radius = (curveAry.Cast<Autodesk.Revit.DB.Curve>().First() as Autodesk.Revit.DB.Arc).Radius;
                    }
                    else
                    {
                        section = new PolySection();
                    }
                    section.Profile = curves;
                    section.BoundaryUV = profile;
                    section.Edges = curveAry;
                }
            }
            catch (Exception)
            { 
                // Any failure here is passed on after the family is closed, so that
                // GetPossibleSectionInfo falls back on its default rectangle.
                if(TransactionStatus.Started == trans.GetStatus())
                    trans.RollBack();
                familyDoc.Close(false);
                throw;
            }
            finally
            {
                // On the normal path the transaction is still started here, so this rollback
                // discards the CurrentType change before the family closes below.
                if (TransactionStatus.Started == trans.GetStatus())
                    trans.RollBack();
            }
            familyDoc.Close(false);
            return section;
        }

        /// <summary>
        /// Obtain the rectangular section of this hosted opening.
        /// Openings without a rectangular boundary are not supported.
        /// </summary>
        public static RectSection GetSectionInfo(Opening opening)
        {
            BoundingBoxXYZ bd = opening.get_BoundingBox(null);
            XYZ min = bd.Min;
            XYZ max = bd.Max;
            XYZ tmpMid = (max + min) / 2;
            tmpMid = new XYZ(tmpMid.X,tmpMid.Y,min.Z);

            RectSection section = new RectSection();
            // BoundaryRect gives two opposite corners: height is their Z difference and width is
            // their horizontal distance. For example, corners (0,0,1) and (3,4,3) give height 2
            // and width 5.
            if (opening.IsRectBoundary)
            {
                XYZ pt0 = opening.BoundaryRect[0];
                XYZ pt1 = opening.BoundaryRect[1];

                section.Height = Math.Abs(pt1.Z - pt0.Z);
                section.Width = new XYZ(pt0.X, pt0.Y, 0).DistanceTo(new XYZ(pt1.X, pt1.Y, 0));
                // The UV profile and the edges are rebuilt from width and height alone, so the
                // opening's position and wall direction are not carried into the section.
                section.BoundaryUV = PolySection.CreateProfile(section.Width, section.Height);

                section.Edges = PolySection.CreateEdges(section.Width, section.Height);
            }
            else
            {
                throw new InvalidOperationException("不支持导出非矩形墙洞!");
            }
            return section;
        }


        /// <summary>
        /// Each boundary curve is transformed into the local frame, appended to profile and
        /// tessellated into UV points, with Z dropped. One point list is returned per curve, and
        /// all lists are shifted so the U range is centred on 0 and the lowest V is 0.
        /// </summary>
        public static List<List<UV>> ConstructProfile(CurveArray curveAry, Transform trans, ref List<Curve> profile)
        {
            List<List<UV>> pts = new List<List<UV>>();

            // A single curve, such as a circle, forms one loop. With fewer than three tessellated
            // points there is no normal to test and null is returned, though profile has already
            // received the curve.
            if (curveAry.Size == 1)
            {
                List<UV> pt = new List<UV>();
                Curve cur = curveAry[0].CreateTransformed(trans);
                profile.Add(cur);
                IList<XYZ> arrs = cur.Tessellate();
                if (arrs.Count < 3)
                {
                    return null;
                }
                // If the normal computed from the first three points has negative Z, the points
                // are taken in reverse so the loop runs the other way around.
                XYZ tmp =GeometryUtil.GetNormal(arrs[0], arrs[1], arrs[2]);
                if (tmp.Z < 0)
                {
                    int num = arrs.Count;
                    for (int i = num - 1; i >= 0; i--)
                    {
                        XYZ point = arrs[i];
                        pt.Add(new UV(point.X, point.Y));
                    }
                }
                else
                {

                    for (int i = 0, j = arrs.Count; i < j; i++)
                    {
                        XYZ point = arrs[i];
                        pt.Add(new UV(point.X, point.Y));
                    }
                }
                pts.Add(pt);
            }
            else
            {
                // With several curves, profile receives them in array order, while the UV lists
                // follow OrderCurves. Each entry of orders is a 1-based index whose negative sign
                // marks a reversed curve: {1, -3, 2} reads curve 0 forward, curve 2 backward, then
                // curve 1 forward.
                List<int> orders = new List<int>();
                foreach (Autodesk.Revit.DB.Curve cur in curveAry) 
                {
                    profile.Add(cur.CreateTransformed(trans));
                }
                GeometryUtil.OrderCurves(curveAry, orders, trans);
                for (int k = 0; k < orders.Count; k++)
                {
                    List<UV> cp = new List<UV>();

                    Curve cur = curveAry[Math.Abs(orders[k]) - 1].CreateTransformed(trans);
                    IList<XYZ> arrs = cur.Tessellate();
                    if (orders[k] < 0)
                    {
                        int num = arrs.Count;
                        for (int i = num - 1; i >= 0; i--)
                        {
                            XYZ point = arrs[i];
                            cp.Add(new UV(point.X, point.Y));
                        }
                    }
                    else
                    {
                        for (int i = 0, j = arrs.Count; i < j; i++)
                        {
                            XYZ point = arrs[i];
                            cp.Add(new UV(point.X, point.Y));
                        }
                    }
                    pts.Add(cp);
                }
            }

            // ds and dds collect every U and V value, and after sorting their first and last
            // entries give the overall range.
            List<double> ds = new List<double>(); // _u;
            List<double> dds = new List<double>(); //_v;

            foreach (List<UV> curs in pts)
            {
                foreach (UV cur in curs)
                {
                    ds.Add(cur.U);
                    dds.Add(cur.V);
                }
            }


            ds.Sort();
            dds.Sort();

            // The shift point is the U midpoint with the minimum V. U from 2 to 6 and V from 1 to
            // 4 give (4, 1), so point (2, 1) becomes (-2, 0). If no points were produced, First
            // throws InvalidOperationException.
            UV pDir = new UV((ds.First() + ds.Last()) / 2, dds.First());

            List<List<UV>> cc = new List<List<UV>>();
            foreach (List<UV> curs in pts)
            {
                List<UV> cu = new List<UV>();
                foreach (UV cur in curs)
                {
                    cu.Add(cur - pDir);
                }
                cc.Add(cu);
            }
            return cc;
        }
    }
    #endregion 
}

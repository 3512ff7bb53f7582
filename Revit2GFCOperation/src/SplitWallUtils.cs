/*
 * Splits a straight wall's exterior-face outline into pieces, with openings. CanSplit must run
 * first. It builds a local frame from the wall's location line and maps the exterior side-face
 * loops into it. It nests the loops by area and containment, keeps only the outermost ones, and
 * drops holes traced by faces of the wall's inserts. GenerateSplitWall then reads that instance
 * state (originTr, loops, m_bCanSplit). It either returns a loop whole with its matched face and
 * solid, or splits it with PolygonSplit and maps pieces and openings back to model coordinates.
 */
using Autodesk.Revit.DB;
using RevitGeometryUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class SplitWallUtils
    {
        /// <summary>
        /// For each insert of the wall, gathers the tessellated points of every face of the wall's
        /// fine-detail solids that Revit reports as generated by that insert. Points are keyed by
        /// element id and taken into the local frame. This depends on originTr already being set,
        /// which CanSplit does before calling it.
        /// </summary>
        Dictionary<int, List<XYZ>> anlysisOtherOutline(Wall wall)
        {
            //获取和制定墙相连接的实体
            var elementIds = wall.FindInserts(true, true, true, true);

            HashSet<int> connectEleId = new HashSet<int>();
            foreach (var eleId in elementIds)
            {
                connectEleId.Add(eleId.IntegerValue);
            }

            Dictionary<int, List<XYZ>> dic = new Dictionary<int, List<XYZ>>();
            Options opt = new Options();
            opt.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geoEle = wall.get_Geometry(opt);

            foreach (GeometryObject geoObj in geoEle)
            {
                if (null != geoObj && geoObj is Solid )
                {
                    Solid solidTemp = geoObj as Solid;
                    if (solidTemp.Faces.Size > 0 && solidTemp.Volume > 0)
                    {
                        foreach (Face f in solidTemp.Faces)
                        {
                            ICollection<ElementId> lists = wall.GetGeneratingElementIds(f);
                            foreach (var ele in lists)
                            {
                                List<XYZ> pts = new List<XYZ>();
                                // Faces generated by the wall itself are skipped; only faces made
                                // by its inserts matter.
                                if (ele.IntegerValue == wall.Id.IntegerValue)
                                {
                                    continue;
                                }

                                if (!connectEleId.Contains(ele.IntegerValue))
                                {
                                    continue;
                                }

                                IList<CurveLoop> loops = f.GetEdgesAsCurveLoops();
                                foreach (var loop in loops)
                                {
                                    foreach (var cur in loop)
                                    {
                                        //求相交时还原变换
                                        pts.AddRange(cur.CreateTransformed(originTr.Inverse).Tessellate());
                                    }
                                }

                                // An insert that generates several faces has all their points
                                // merged under one key.
                                if (dic.ContainsKey(ele.IntegerValue))
                                    dic[ele.IntegerValue].AddRange(pts);
                                else dic[ele.IntegerValue] = pts;
                            }
                        }
                    }
                }
            }

            return dic;
        }
        /// <summary>
        /// Returns false for a null wall, a wall with no exterior side-face loops, or a wall whose
        /// location is not a straight line; in those cases m_bCanSplit is left as it was.
        /// </summary>
        public bool CanSplit(Wall wall)
        {
            if (null == wall)
                return false;

            IList<CurveArray> collect = GetOutLine(wall);
            if (collect.Count < 1)
                return false;

            Location location = wall.Location;
            LocationCurve locCurve = location as LocationCurve;
            Curve cur = locCurve.Curve;

            if (!(cur is Line))
                return false;

            Line line = cur as Line;

            // Local frame: X runs along the wall line, Y is world up, Z is the wall orientation,
            // origin at the line origin. The exterior face contains the wall direction and is
            // vertical, so its loops vary only in local X and Y.
            originTr.BasisX = line.Direction;
            originTr.BasisY = XYZ.BasisZ;
            originTr.BasisZ = wall.Orientation;
            originTr.Origin = line.Origin;

            //分割墙的时候要注意到水平方向的变换问题
            IList<CurveArray> outLines = new List<CurveArray>();
            foreach (var array in collect)
            {
                CurveArray trans = new CurveArray();
                foreach (Curve item in array)
                {
                    trans.Append(item.CreateTransformed(originTr.Inverse));
                }

                outLines.Add(GeometryUtil.CombainLoop(trans));
            }

            foreach (CurveArray array in outLines)
            {
                SplitLoop loop = new SplitLoop();
                loop.Area = PolygonUtils.ComputePolygonArea(array);
                loop.Edges = array;
                // loops is an instance field, so calling CanSplit again on the same instance
                // appends to the loops already stored.
                loops.Add(loop);
            }

            // Sorting by ascending area puts every possible container after the loops it could
            // hold, which generateLoopRel depends on.
            loops.Sort(compareLoop);

            generateLoopRel(loops);

            // Recorded before children are removed: a single loop means the face has no holes, so
            // the insert analysis below is skipped.
            bool flag = (loops.Count == 1);

            // Loops with a parent are dropped from the list, leaving only outermost loops; their
            // holes stay reachable through Children.
            for (int i = 0; i < loops.Count; i++)
            {
                if (null != loops[i].Parent)
                {
                    loops.RemoveAt(i);
                    i -= 1;
                }
            }

            //分析和墙伴随的实体
            //这里只需要考虑通过面连接的实体
            //1 和墙的轮廓线共线的边
            //2 同一个实体内的两条边
            if (!flag)
            {
                // A hole is removed from Children when more than two of its points match, within
                // tolerance, points from one insert's faces. For example, a rectangular hole whose
                // four corners all meet a door's face points gives a count of 4, which is more
                // than 2, so GenerateSplitWall makes no SplitOpening for it.
                Dictionary<int, List<XYZ>> outlines = anlysisOtherOutline(wall);

                foreach (SplitLoop loop in loops)
                {
                    for (int i = 0; i < loop.Children.Count; i++)
                    {
                        CurveArray arrayTmp = loop.Children[i].Edges;

                        // The comparer uses a constant hash, so these set operations compare
                        // points one by one with IsAlmostEqualTo.
                        HashSet<XYZ> ptSrc = new HashSet<XYZ>(SplitXYZComparer.Comparer);
                        foreach (Curve curve in arrayTmp)
                        {
                            ptSrc.UnionWith(curve.Tessellate());
                        }

                        foreach (var val in outlines)
                        {
                            HashSet<XYZ> colls = new HashSet<XYZ>(SplitXYZComparer.Comparer);

                            colls.UnionWith(ptSrc);
                            colls.IntersectWith(val.Value);

                            if (colls.Count > 2)
                            {
                                loop.Children.RemoveAt(i);
                                i -= 1;
                                break;
                            }
                        }
                    }

                }
            }

            m_bCanSplit = true;
            return true;
        }

        /// <summary>
        /// Returns null unless CanSplit succeeded earlier on this instance, and it should be called
        /// with the same wall so that originTr and loops describe it.
        /// </summary>
        public IList<SplitWallExtend> GenerateSplitWall(Wall wall)
        {
            if (false == m_bCanSplit)
                return null;

            Options opt = new Options();
            opt.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geoEle = wall.get_Geometry(opt);

            List<Solid> solids = new List<Solid>();
            foreach (GeometryObject geoObj in geoEle)
            {
                if (null != geoObj )
                {
                    if(geoObj is Solid)
                    {
                        Solid solidTemp = geoObj as Solid;
                        if (solidTemp.Faces.Size > 0 && solidTemp.Volume > 0)
                            solids.Add(solidTemp);
                    }
                }
            }

            foreach (Solid solidTemp in solids)
            {
                // SplitVolumes breaks each solid into its separate volumes; splitSolids is a
                // field, so repeated calls keep adding to it.
                splitSolids.AddRange(SolidUtils.SplitVolumes(solidTemp));
            }

            IList<SplitWallExtend> lstOutLines = new List<SplitWallExtend>();
            foreach (SplitLoop loop in loops)
            {
                List<Face> optionFaces = null;
                List<Solid> optionSolids = null;
                analysisRefFaceAndSolid(loop, splitSolids, ref optionFaces, ref optionSolids);

                // A loop that its own CanSplit rejects is returned whole as a plain
                // SplitWallExtend, carrying only the matched faces and solids and no outlines.
                if (!loop.CanSplit())
                {
                    SplitWallExtend ext = new SplitWallExtend();
                    ext.Faces = optionFaces;
                    ext.Bodys = optionSolids;
                    ext.Wall = wall;

                    lstOutLines.Add(ext);

                    continue;
                }


                PolygonSplit polySplit = new PolygonSplit();

                IList<Line> collect = new List<Line>();
                foreach (var cur in loop.Edges)
                {
                    // PolygonSplit takes lines, so each edge is cast to Line; the loop is in the
                    // local frame, where the polygon lies in X and Y.
                    collect.Add(cur as Line);
                }

                IList<CurveArray> rsts = polySplit.Split(collect);

                SplitParaWallExtend rst = new SplitParaWallExtend();

                foreach (CurveArray rstItem in rsts)
                {
                    CurveArray trans = new CurveArray();
                    foreach (Curve cur in rstItem)
                    {
                        // Pieces come back in the local frame and are mapped to model coordinates
                        // with originTr.
                        trans.Append(cur.CreateTransformed(originTr));
                    }

                    rst.OutLines.Add(trans);
                }
                rst.Wall = wall;

                IList<SplitOpening> openings = new List<SplitOpening>();
                foreach (SplitLoop opening in loop.Children)
                {
                    SplitOpening sp = new SplitOpening();
                    // OutLine stays in the local frame, while VerOutLine is in model coordinates.
                    // SplitParaWallExtend uses VerOutLine for its bounding-box pass and InsertPt
                    // for projection.
                    sp.OutLine = CurveUtils.ConnectLoop(opening.Edges);
                    
                    CurveArray verOutLine = new CurveArray();

                    foreach (Curve cur in sp.OutLine)
                    {
                        verOutLine.Append(cur.CreateTransformed(originTr));
                    }

                    sp.VerOutLine = verOutLine;

                    sp.InsertPt = SplitOpening.GetInsertPt(opening.Edges, this.originTr);
                    // SecInsertPt is InsertPt taken back into the local frame.
                    sp.SecInsertPt = originTr.Inverse.OfPoint(sp.InsertPt);

                    openings.Add(sp);
                }
                rst.Openings = openings;

                lstOutLines.Add(rst);
            }

            return lstOutLines;
        }

        /// <summary>
        /// Orders loops by ascending area; equal areas return 1.
        /// </summary>
        int compareLoop(SplitLoop left, SplitLoop right)
        {
            if (left.Area < right.Area)
                return -1;

            return 1;
        }

        /// <summary>
        /// Gives each loop as its parent the first later loop that contains all of its tessellated
        /// points according to PolygonUtils.IsInside. After the ascending-area sort, that is the
        /// smallest such container. For areas 2, 4 and 100, a loop of area 2 lying outside the
        /// area-4 loop gets the area-100 loop as parent.
        /// </summary>
        void generateLoopRel(List<SplitLoop> loops)
        {
            for (int i = 0; i < loops.Count; i++)
            {
                var loop = loops[i];

                HashSet<XYZ> pts = new HashSet<XYZ>(SplitXYZComparer.Comparer);
                foreach (Curve cur in loop.Edges)
                {
                    foreach (var pt in cur.Tessellate())
                    {
                        pts.Add(pt);
                    }
                }

                for (int j = i + 1; j < loops.Count; j++)
                {
                    bool flag = true;
                    var loopTemp = loops[j];
                    foreach (var pt in pts)
                    {
                        if (!PolygonUtils.IsInside(pt, loopTemp.Edges))
                        {
                            flag = false;
                            break;
                        }
                    }

                    if (flag)
                    {
                        loop.Parent = loopTemp;
                        loopTemp.Children.Add(loop);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns every edge loop, outer and inner, of each exterior side face, in model
        /// coordinates. References that do not resolve to a Face are skipped.
        /// </summary>
        public IList<CurveArray> GetOutLine(Wall wall)
        {
            IList<CurveArray> outLines = new List<CurveArray>();
            IList<Reference> refs = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);
            foreach (var reference in refs)
            {
                GeometryObject geoObj = wall.GetGeometryObjectFromReference(reference);
                Face face = geoObj as Face;
                if (null == face)
                {
                    continue;
                }

                EdgeArrayArray arrayArray = face.EdgeLoops;

                foreach (EdgeArray array in arrayArray)
                {
                    CurveArray cur = new CurveArray();
                    foreach (Edge edge in array)
                    {
                        cur.Append(edge.AsCurve());
                    }

                    outLines.Add(cur);
                }
            }

            return outLines;
        }

        /// <summary>
        /// For each outer loop from GetSolidOuterLoop, maps its points to model space. It then
        /// takes the first solid with a face whose first edge loop has every point within tolerance
        /// of those points, so that ExceptWith leaves nothing. That face and solid are appended to
        /// the caller's lists, which are created if null.
        /// </summary>
        public void analysisRefFaceAndSolid(SplitLoop loop, IList<Solid> inSolids, ref List<Face> faces, ref List<Solid> solids)
        {
            if (null == faces)
                faces = new List<Face>();

            if (null == solids)
                solids = new List<Solid>();
            IList<CurveArray> outLoop = loop.GetSolidOuterLoop();

            foreach (CurveArray arrayTmp in outLoop)
            {
                HashSet<XYZ> ptSrc = new HashSet<XYZ>(SplitXYZComparer.Comparer);
                foreach (Curve cur in arrayTmp)
                {
                    ptSrc.UnionWith(cur.CreateTransformed(originTr).Tessellate());
                }

                //求loop对应的面
                foreach (Solid solid in inSolids)
                {
                    bool flag = false;
                    foreach (Face face in solid.Faces)
                    {
                        CurveArray array = new CurveArray();
                        // Only the face's first edge loop is compared.
                        EdgeArray arrTmp = face.EdgeLoops[0];

                        foreach (Edge val in arrTmp)
                        {
                            array.Append(val.AsCurve());
                        }

                        array = GeometryUtil.CombainLoop(array);
                        HashSet<XYZ> ptDst = new HashSet<XYZ>(SplitXYZComparer.Comparer);
                        foreach (Curve cur in array)
                        {
                            ptDst.UnionWith(cur.Tessellate());
                        }

                        ptDst.ExceptWith(ptSrc);

                        if (ptDst.Count < 1)
                        {
                            flag = true;
                            faces.Add(face);
                            solids.Add(solid);
                            break;
                        }

                    }

                    if (flag)
                    {
                        // Stops at the first matching solid for this loop.
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Set by CanSplit and stays Identity until then; read by anlysisOtherOutline,
        /// GenerateSplitWall and analysisRefFaceAndSolid.
        /// </summary>
        Transform originTr = Transform.Identity;

        /// <summary>
        /// After CanSplit this holds the outermost loops in the local frame, with their remaining
        /// holes in Children.
        /// </summary>
        List<SplitLoop> loops = new List<SplitLoop>();

        bool m_bCanSplit = false;

        /// <summary>
        /// Accumulates the separate volumes from each GenerateSplitWall call on this instance.
        /// </summary>
        List<Solid> splitSolids = new List<Solid>();
    }
}

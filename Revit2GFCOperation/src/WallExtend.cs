/*
 * Holds section geometry derived for one wall and reduces it to four corner points. CalVertextInfo
 * reads the boundary in Loop as an arc section, a triangle or a quadrilateral and takes the corner
 * points from its near-vertical lines. It then calls CorrectPoints, which needs Wall to be set and
 * orders the start and end pairs against the wall's location curve. TopCurve, BottomCurve and
 * IsRect only read Loop. CreateTransformed copies the loop, the points and the openings into a new
 * instance. SectionFace stores a side face's normal, origin and triangulation.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    public class SectionFace
    {
        public XYZ Normal { get; set; }

        public XYZ Origin { get; set; }

        /// <summary>
        /// Mesh from PlanarFace.Triangulate of the first side face, set in IsAbnormitySectionWall.
        /// </summary>
        public Mesh Triangulate { get; set; }
    }

    public class WallExtend
    {
        /// <summary>
        /// CalVertextInfo sets 1 for an arc section. IsAbnormitySectionWall sets 3 for a tilted
        /// wall and 2 otherwise. It stays 0 when nothing assigns it.
        /// </summary>
        public int SectionType { get; set; }

        /// <summary>
        /// Bottom section curve set by IsAbnormitySectionWall; GetWallCoreLocation uses it when the
        /// element has no LocationCurve.
        /// </summary>
        public Curve ActualCurve { get; set; }

        public SectionFace SeFace { get; set; }

        /// <summary>
        /// Assigned only on the arc-section path, where it is the single arc of Loop.
        /// </summary>
        public Arc ArcInfo { get; set; }

        /// <summary>
        /// Signed angle from vertical in radians, produced by GetTiltWallTilt.
        /// </summary>
        public double Tilt { get; set; }

        //墙体厚度
        public double Thickness { get; set; }

        //壁体横切面方向(壁体长边方向)
        public XYZ Orientation { get; set; }

        //顶线
        public Curve TopCurve
        {
            // Lines parallel to Z are dropped first. Among the rest, the curve whose higher
            // endpoint has the largest Z wins; on ties the first one is kept, because the
            // comparison is strict. The result is null when Loop holds only vertical lines.
            // Example: for a rectangle with its bottom at Z 0 and its top at Z 3, the top edge is
            // returned.
            get
            {
                IList<Curve> _curves = new List<Curve>();
                foreach (Curve curve in Loop)
                {
                    if (curve is Line)
                    {
                        Line line = curve as Line;
                        if (line.Direction.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero))
                        {
                            continue;
                        }
                        _curves.Add(curve);
                    }
                    else
                    {
                        _curves.Add(curve);
                    }   
                }
                Curve topCurve = null;
                double maxZ = double.MinValue;
                foreach (Curve curve in _curves)
                {
                    XYZ start = curve.GetEndPoint(0);
                    XYZ end = curve.GetEndPoint(1);
                    double higherZ = System.Math.Max(start.Z, end.Z);
                    if (maxZ < higherZ)
                    {
                        topCurve = curve;
                        maxZ = higherZ;
                    }
                }
                return topCurve;
            }
        }

        //底线
        public Curve BottomCurve
        {
            // Uses the same filtering as TopCurve but keeps the curve whose higher endpoint is
            // lowest. Example: a bottom edge rising from Z 0 to 1 and a top edge from Z 3 to 4
            // compare 1 against 4, so the bottom edge is returned.
            get
            {
                IList<Curve> _curves = new List<Curve>();
                foreach (Curve curve in Loop)
                {
                    if (curve is Line)
                    {
                        Line line = curve as Line;
                        if (line.Direction.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero))
                        {
                            continue;
                        }
                        _curves.Add(curve);
                    }
                    else
                    {
                        _curves.Add(curve);
                    }
                }
                Curve bottomCurve = null;
                double minZ = double.MaxValue;
                foreach (Curve curve in _curves)
                {
                    XYZ start = curve.GetEndPoint(0);
                    XYZ end = curve.GetEndPoint(1);
                    double higherZ = System.Math.Max(start.Z, end.Z);
                    if (higherZ < minZ)
                    {
                        bottomCurve = curve;
                        minZ = higherZ;
                    }
                }
                return bottomCurve;
            }
        }

        /// <summary>
        /// Closed section boundary. Every geometric member here reads it, and CalVertextInfo needs
        /// at least three curves in it.
        /// </summary>
        public CurveArray Loop { get; set; }

        /// <summary>
        /// The four corner points stay null until CalVertextInfo, GetDecorateFaceInfo or
        /// IsAbnormitySectionWall assigns them.
        /// </summary>
        public XYZ PtStBottom { get; set; }

        public XYZ PtEndBottom { get; set; }

        public XYZ PtStTop { get; set; }

        public XYZ PtEndTop { get; set; }

        /// <summary>
        /// Backing list that lets CreateTransformed fill a copy's openings, since Openings has no
        /// setter.
        /// </summary>
        private IList<SplitOpening> _openings = new List<SplitOpening>();

        public IList<SplitOpening> Openings { get { return _openings; } }

        public Element Wall { get; set; }

        #region Methods

        /// <summary>
        /// Makes the start pair the one nearer the start of the wall's location curve. Distance is
        /// measured to a vertical unbounded line through that start, so only plan distance counts.
        /// Example: with the location start at (0,0), PtStBottom at (5,0,0) and PtEndBottom at
        /// (1,0,0), 5 &gt; 1, so the bottom and top pairs both swap. A wall without a LocationCurve
        /// is left unchanged.
        /// </summary>
        public void CorrectPoints()
        {
            Location location = Wall.Location;
            if (location.GetType() != typeof(LocationCurve))
            {
                return;
            }
            Curve refCurve = (location as LocationCurve).Curve;
            Curve refLine = Line.CreateUnbound(refCurve.GetEndPoint(0), XYZ.BasisZ);
            IntersectionResult bottomStart = refLine.Project(PtStBottom);
            IntersectionResult bottomEnd = refLine.Project(PtEndBottom);
            if (bottomStart.Distance > bottomEnd.Distance)
            {
                XYZ temp = PtEndBottom;
                XYZ tempEnd = PtEndTop;
                PtEndBottom = PtStBottom;
                PtEndTop = PtStTop;
                PtStBottom = temp;
                PtStTop = tempEnd;
            }
        }

        /// <summary>
        /// Needs exactly four curves. Each curve is judged by the chord between its endpoints, so
        /// arcs count by their chords. The loop counts as a rectangle only with two chords parallel
        /// to Z and two whose dot product with Z is under 0.001.
        /// </summary>
        public bool IsRect()
        {
            if (Loop.Size != 4)
            {
                return false;
            }
            int horizontal_Line_Count = 0;
            int vertical_Line_Count = 0;
            foreach (Curve curve in Loop)
            {
                Line line = Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
                if (line.Direction.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero))
                {
                    horizontal_Line_Count++;
                }
                if (System.Math.Abs(line.Direction.DotProduct(XYZ.BasisZ)) < 0.001)
                {
                    vertical_Line_Count++;
                }
            } 
            if ( horizontal_Line_Count == 2  && vertical_Line_Count == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a bound line on the infinite extension of the given line, between the feet of
        /// PtStBottom and PtEndBottom after both are moved to the Z of the line's start. Example: a
        /// line from (0,0,2) along X, with PtStBottom at (1,5,0) and PtEndBottom at (4,5,0), gives
        /// the line from (1,0,2) to (4,0,2).
        /// </summary>
        public Curve GenerateLocation(Line line)
        {
            double z = line.GetEndPoint(0).Z;
            XYZ start = new XYZ(PtStBottom.X, PtStBottom.Y, z);
            XYZ end = new XYZ(PtEndBottom.X, PtEndBottom.Y, z);
            Line uLine = Line.CreateUnbound(line.GetEndPoint(0), line.Direction);
            XYZ startPoint = uLine.Project(start).XYZPoint;
            XYZ endPoint = uLine.Project(end).XYZPoint;
            return Line.CreateBound(startPoint, endPoint);
        }

        /// <summary>
        /// Carries over only Loop, the four points and the openings; SectionType, ActualCurve,
        /// Thickness, Orientation and the other properties keep their defaults. Each opening gets a
        /// transformed InsertPt, while OutLine and SecInsertPt are assigned as they stand.
        /// </summary>
        public WallExtend CreateTransformed(Transform tr)
        {
            WallExtend wallExtend = new WallExtend();
            CurveArray array = new CurveArray();
            foreach (Curve curve in Loop)
            {
                array.Append(curve.CreateTransformed(tr));
            }

            wallExtend.Loop = array;

            wallExtend.PtEndBottom = tr.OfPoint(PtEndBottom);
            wallExtend.PtEndTop = tr.OfPoint(PtEndTop);
            wallExtend.PtStBottom = tr.OfPoint(PtStBottom);
            wallExtend.PtStTop = tr.OfPoint(PtStTop);

            foreach (SplitOpening op in Openings)
            {
                SplitOpening copyOp = new SplitOpening();
                copyOp.OutLine = op.OutLine;
                copyOp.SecInsertPt = op.SecInsertPt;
                copyOp.InsertPt = tr.OfPoint(op.InsertPt);
                wallExtend._openings.Add(copyOp);
            }

            return wallExtend;
        }

        //计算壁体主要信息
        public bool CalVertextInfo()
        {
            // Fewer than three curves cannot enclose a section.
            if (Loop.Size < 3)
                return false;
            bool isArcSection = false;
            List<Curve> curves = Loop.Cast<Curve>().ToList();
            List<Arc> arcWallList = curves.Where(curve => curve is Arc).Cast<Arc>().ToList();
            // An arc whose normal is perpendicular to Z lies in a vertical plane, so the section
            // has a curved edge. Exactly one such arc selects the arc-section path.
            if (arcWallList.Count == 1 && GeometryUtil.IsPerpendicular(arcWallList[0].Normal, XYZ.BasisZ))
            {
                isArcSection = true;
            }
            if (isArcSection)
            {
                Arc arc = arcWallList[0];
                List<Line> lineList = curves.Where(curve => curve is Line).Cast<Line>().ToList();
                // The arc section must have four curves: the arc and three lines.
                if (!(curves.Count == 4 && arcWallList.Count == 1 && curves.Count == arcWallList.Count + lineList.Count))
                {
                    return false;
                }
                // Keeps the lines within 3 degrees (PI/60) of vertical. These become the start and
                // end edges, so exactly two are required.
                lineList = lineList.Where(line => GeometryUtil.IsParallel(line.Direction, XYZ.BasisZ, System.Math.PI / 60)).ToList();
                if (lineList.Count != 2)
                {
                    return false;
                }
                // Each vertical line is extended without bounds and intersected with the arc. More
                // than one hit for either line rejects the section.
                Curve lineClone = lineList[0].Clone();
                lineClone.MakeUnbound();
                IntersectionResultArray interArray1;
                arc.Intersect(lineClone, out interArray1);
                Curve lineClone1 = lineList[1].Clone();
                lineClone1.MakeUnbound();
                IntersectionResultArray interArray2;
                arc.Intersect(lineClone1, out interArray2);
                if (interArray1.Size > 1 || interArray2.Size > 1)
                {
                    return false;
                }

                Line line1 = lineList[0];
                Line line2 = lineList[1];

                // For each vertical edge the lower endpoint is the bottom point and the higher one
                // the top. The first line gives the start pair and the second the end pair.
                PtStBottom = line1.GetEndPoint(0).Z > line1.GetEndPoint(1).Z ? line1.GetEndPoint(1) : line1.GetEndPoint(0);
                PtStTop = line1.GetEndPoint(0).Z > line1.GetEndPoint(1).Z ? line1.GetEndPoint(0) : line1.GetEndPoint(1);
                PtEndBottom = line2.GetEndPoint(0).Z > line2.GetEndPoint(1).Z ? line2.GetEndPoint(1) : line2.GetEndPoint(0);
                PtEndTop = line2.GetEndPoint(0).Z > line2.GetEndPoint(1).Z ? line2.GetEndPoint(0) : line2.GetEndPoint(1);
                ArcInfo = arc;
                SectionType = 1;
            }
            else
            {
                // Outside the arc-section path, every arc in the loop must pass
                // GeometryUtil.IsHorizontalArc, or the section is rejected.
                if (Loop.Cast<Curve>().Where(curve=>curve.GetType()==typeof(Arc)).Any(curve=>!GeometryUtil.IsHorizontalArc(curve as Arc)))
                    return false;

                // Triangle: the first line parallel to Z gives the end pair. The first loop
                // endpoint equal to neither end point becomes both start points, collapsing the
                // start edge to one vertex. Example: vertices (0,0,0), (4,0,0) and (4,0,3) give
                // the end pair (4,0,0) and (4,0,3), and (0,0,0) as both start points.
                if (Loop.Size == 3)
                {
                    foreach (Curve curve in Loop)
                    {
                        if (curve.GetType() == typeof(Line))
                        {
                            Line line = curve as Line;
                            if (line.Direction.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero))
                            {
                                PtEndBottom = line.GetEndPoint(0).Z > line.GetEndPoint(1).Z
                                    ? line.GetEndPoint(1)
                                    : line.GetEndPoint(0);
                                PtEndTop = line.GetEndPoint(0).Z > line.GetEndPoint(1).Z
                                    ? line.GetEndPoint(0)
                                    : line.GetEndPoint(1);
                                break;
                            }      
                        }
                    }
                    if (PtEndBottom == null || PtEndTop == null)
                    {
                        return false;
                    }
                    foreach (Curve curve in Loop)
                    {
                        bool tag = false;
                        for (int i = 0; i < 2; i++)
                        {
                            if (curve.GetEndPoint(i).IsAlmostEqualTo(PtEndBottom) || curve.GetEndPoint(i).IsAlmostEqualTo(PtEndTop))
                            { 
                                continue;
                            }
                            else
                            {
                                PtStBottom = curve.GetEndPoint(i);
                                PtStTop = curve.GetEndPoint(i);
                                tag = true;
                                break;
                            }
                        }
                        if (tag)
                        {
                            break;
                        }
                    }
                }
                else if(Loop.Size == 4)
                {
                    int index = 0;
                    foreach (Curve curve in Loop)
                    {
                        if (curve.GetType() == typeof(Line))
                        {
                            Line line = curve as Line;
                            if (line.Direction.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero))
                            {
                                if (PtStBottom == null)
                                {
                                    PtStBottom = line.GetEndPoint(0).Z > line.GetEndPoint(1).Z ? line.GetEndPoint(1) : line.GetEndPoint(0);
                                    PtStTop = line.GetEndPoint(0).Z > line.GetEndPoint(1).Z ? line.GetEndPoint(0) : line.GetEndPoint(1);
                                }
                                else
                                {
                                    PtEndBottom = line.GetEndPoint(0).Z > line.GetEndPoint(1).Z ? line.GetEndPoint(1) : line.GetEndPoint(0);
                                    PtEndTop = line.GetEndPoint(0).Z > line.GetEndPoint(1).Z ? line.GetEndPoint(0) : line.GetEndPoint(1);
                                }
                                index++;
                                    
                            }
                        }
                    }
                }
            }

            // A null point here means no start or end edge was found. For non-arc loops of five or
            // more curves, no branch above assigns the points. CorrectPoints runs only after all
            // four points are set.
            if (PtEndBottom == null || PtEndTop == null || PtStTop == null || PtStBottom == null)
                return false;

            CorrectPoints();

            return true;
        }

        #endregion
    }
}

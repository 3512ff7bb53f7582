/*
 * Holds a cross-section profile in two forms: Edges, a Revit CurveArray, and BoundaryUV, a list of
 * 2D point runs in the section plane. PolySection supplies rectangle builders, a rotation of the
 * UV boundary about the origin, and width and height measured from the edges. RectSection fills
 * both forms from one width and height, while CircleSection only stores a radius. LineEdoProperty
 * is a plain carrier for a section face, path curves and flags, with no behaviour of its own.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public class PolySection
    {
        /// <summary>
        /// 构建轮廓的曲线
        /// </summary>
        public List<Curve> Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// 做出轮廓的实体
        /// </summary>
        public List<List<UV>> BoundaryUV
        {
            get { return boundaryUV; }
            set { boundaryUV = value; }
        }

        public CurveArray Edges
        {
            get { return edges; }
            set { edges = value; }
        }

        private CurveArray edges = new CurveArray(); //曲线数组
        private List<List<UV>> boundaryUV = new List<List<UV>>();
        private List<Curve> profile = new List<Curve>(); //构建轮廓的曲线

        /// <summary>
        /// Each subclass overrides this so callers can tell ePoly, eRect and eCircle sections apart
        /// without type checks.
        /// </summary>
        public virtual SectionType SectionType { get { return SectionType.ePoly; } }

        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="angle">弧度制的角度</param>
        /// <returns></returns>
        public List<List<UV>> Rotate(double angle)
        {
            //绕Z轴旋转
            Transform trans = Transform.CreateRotation(XYZ.BasisZ, angle);
            // Builds new lists and leaves boundaryUV unchanged; each point is lifted to Z = 0,
            // turned counter-clockwise about the Z axis through the origin, and dropped back to
            // UV. Example: angle π/2 maps (1, 0) to (0, 1).
            List<List<UV>> bds = new List<List<UV>>();
            foreach (List<UV> item in boundaryUV)
            {
                List<UV> bd = new List<UV>();
                foreach (UV uv in item)
                {
                    XYZ xyz = new XYZ(uv.U, uv.V, 0);
                    XYZ vv = trans.OfPoint(xyz);
                    bd.Add(new UV(vv.X, vv.Y));
                }
                bds.Add(bd);
            }

            return bds;
        }

        /// <summary>
        /// 生成长方形的曲线段
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static CurveArray CreateEdges(double width, double height)
        {
            // Corners run counter-clockwise from bottom-left, centred on X = 0 with the base on Y
            // = 0. Example: width 2, height 1 gives (-1,0), (1,0), (1,1), (-1,1), closed by the
            // fourth line. A zero width or height makes coincident endpoints, which
            // Line.CreateBound rejects.
            XYZ point1 = new XYZ(-width / 2, 0, 0);
            XYZ point2 = new XYZ(width / 2, 0, 0);
            XYZ point3 = new XYZ(width / 2, height, 0);
            XYZ point4 = new XYZ(-width / 2, height, 0);
            CurveArray edges = new CurveArray();
            edges.Append(Line.CreateBound(point1, point2));
            edges.Append(Line.CreateBound(point2, point3));
            edges.Append(Line.CreateBound(point3, point4));
            edges.Append(Line.CreateBound(point4, point1));

            return edges;
        }

        /// <summary>
        /// 生成长方形的真实的轮廓从而构成实体
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static List<List<UV>> CreateProfile(double width, double height)
        {
            // Same four corners as CreateEdges, stored as four two-point segments in the same
            // order, so BoundaryUV and Edges describe the same rectangle.
            UV uv1 = new UV(-width / 2, 0);
            UV uv2 = new UV(width / 2, 0);
            UV uv3 = new UV(width / 2, height);
            UV uv4 = new UV(-width / 2, height);
            List<List<UV>> profile = new List<List<UV>>();
            List<UV> temp1 = new List<UV>();
            temp1.Add(uv1);
            temp1.Add(uv2);
            profile.Add(temp1);
            List<UV> temp2 = new List<UV>();
            temp2.Add(uv2);
            temp2.Add(uv3);
            profile.Add(temp2);
            List<UV> temp3 = new List<UV>();
            temp3.Add(uv3);
            temp3.Add(uv4);
            profile.Add(temp3);
            List<UV> temp4 = new List<UV>();
            temp4.Add(uv4);
            temp4.Add(uv1);
            profile.Add(temp4);
            return profile;
        }

        /// <summary>
        /// PolySection 宽度
        /// 默认为竖直方向的宽度
        /// </summary>
        /// <returns></returns>
        public double PolyWidth(bool horizon = false)
        {
            // Measures this instance's Edges, giving 0 while Edges is empty.
            return GetPolyWidth(edges, horizon);
        }

        /// <summary>
        /// PolySection 高度
        /// 默认为竖直方向的高度
        /// </summary>
        /// <returns></returns>
        public double PolyHeight(bool horizon = false)
        {
            return GetPolyHeight(edges, horizon);
        }

        public static double GetPolyWidth(CurveArray edges, bool horizon = false)
        {
            // Null or empty edges return 0 before any list is read.
            if (edges == null || edges.Size < 1) return 0;
            // Both branches return the spread between the smallest and largest X; example:
            // CreateEdges(2, 1) gives |1 - (-1)| = 2.
            if (horizon)
            {
                List<double> values = new List<double>();
                foreach (Curve cur in edges)
                {
                    // Tessellation samples points along arcs and splines, so a curved edge bulging
                    // past its endpoints still counts toward the extent.
                    IList<XYZ> tessellates = cur.Tessellate();
                    foreach (XYZ tss in tessellates)
                    {
                        values.Add(tss.X);
                    }
                }
                values.Sort();
                return System.Math.Abs(values.Last() - values.First());
            }
            else
            {
                List<double> valuesX = new List<double>();
                List<double> valuesY = new List<double>();
                foreach (Curve cur in edges)
                {
                    IList<XYZ> tessellates = cur.Tessellate();
                    foreach (XYZ tss in tessellates)
                    {
                        valuesX.Add(tss.X);
                        valuesY.Add(tss.Y);
                    }
                }
                valuesX.Sort();
                valuesY.Sort();
                return System.Math.Abs(valuesX.Last() - valuesX.First());
            }
        }

        public static double GetPolyHeight(CurveArray edges, bool horizon = false)
        {
            if (edges == null || edges.Size < 1) return 0;
            // Only curve endpoints are used, so an arc's bulge is not measured. With horizon the Y
            // extent is returned, otherwise the Z extent; CreateEdges(2, 1) lies at Z = 0, so the
            // default gives 0 and horizon: true gives 1.
            if (horizon)
            {
                List<double> values = new List<double>();
                foreach (Curve cur in edges)
                {
                    values.Add(cur.GetEndPoint(0).Y); //start
                    values.Add(cur.GetEndPoint(1).Y); //end
                }
                values.Sort();
                return System.Math.Abs(values.Last() - values.First());
            }
            else
            {
                List<double> values = new List<double>();
                foreach (Curve cur in edges)
                {
                    values.Add(cur.GetEndPoint(0).Z); //start
                    values.Add(cur.GetEndPoint(1).Z); //end
                }
                values.Sort();
                return System.Math.Abs(values.Last() - values.First());
            }
        }
    }

    /// <summary>
    /// Rectangle section whose Width spans X/U and Height spans Y/V when built by CreateSection.
    /// </summary>
    public class RectSection : PolySection
    {
        /// <summary>
        /// 卷材的厚度
        /// </summary>
        public double Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        /// <summary>
        /// 卷材的宽度
        /// </summary>
        public double Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        /// <summary>
        /// These public fields back the properties directly; changing them later does not rebuild
        /// Edges or BoundaryUV.
        /// </summary>
        public double _Width = 0;
        public double _Height = 0;

        public override SectionType SectionType { get { return SectionType.eRect; } }


        /// <summary>
        /// 创建矩型截面段
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static RectSection CreateSection(double width, double height)
        {
            // Fills Edges and BoundaryUV from the same dimensions so both forms match; Profile
            // stays empty.
            RectSection section = new RectSection();
            section.Width = width;
            section.Height = height;
            section.Edges = CreateEdges(width, height);
            section.BoundaryUV = CreateProfile(width, height);

            return section;
        }
    }

    /// <summary>
    /// Only the radius is stored; Edges and BoundaryUV stay empty unless a caller sets them, so
    /// PolyWidth and PolyHeight return 0.
    /// </summary>
    public class CircleSection : PolySection
    {
        /// <summary>
        /// 卷材的半径
        /// </summary>
        public double Radius
        {
            get { return _Radius; }
            set { _Radius = value; }
        }

        public double _Radius = 0;

        public override SectionType SectionType { get { return SectionType.eCircle; } }
    }

    /// <summary>
    /// Carries data only: SectionFace and the curve properties start null, bTop and bHermiteSpline
    /// start true, and bBeamHaunching starts false.
    /// </summary>
    public class LineEdoProperty
    {
        public PlanarFace SectionFace { get; set; }  //截面平面

        public Curve ActualCurve { get; set; }

        public List<Curve> ActualCurves { get; set; }

        public int VaryingSectionHeight { get; set; }

        public bool bTop = true;
        public bool bHermiteSpline = true;
        public bool bBeamHaunching = false; //(夹角)梁托/牛腿/梁鞍/合脚
    }
}

/*
 * Reads a pile cap's geometry as a vertical prism and turns one of its horizontal faces into a
 * section shape. IsAbnormality accepts a single solid whose faces are all vertical or horizontal,
 * with exactly two horizontal faces at distinct origins. It hands back the top or bottom face and
 * the vertical distance between them. GetSectionByFace then transforms that face's edges and
 * classifies them as a rectangle, a circle or a general polygon, keeping a flattened outline of
 * each edge as well.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;
using System.Linq;
using Revit2GFCModel;

namespace Revit2GFCOperation
{
    public class GCLPileCapOperation
    {
        /// <summary>
        /// Returns true when the element cannot be read as a straight prism, and false after
        /// filling curFace and height. Each face normal decides the face's role: perpendicular to Z
        /// marks a side face, parallel to Z a cap face, and anything slanted makes the element
        /// abnormal.
        /// </summary>
        public static bool IsAbnormality(Element element, ref PlanarFace curFace, ref Transform trForm, ref double height, bool bTopFace = false)
        {
            List<Solid> listSolid = new List<Solid>();
            List<Mesh> listMesh = new List<Mesh>();
            RevitGeometryUtil.GeometryUtil.GetSolidsAndMeshs(element, ref listSolid, ref listMesh, false);

            // No solid or several solids count as abnormal.
            if (listSolid.Count != 1) return true;
            Solid solid = listSolid[0];

            List<PlanarFace> listPlanar = new List<PlanarFace>();
            List<Face> listPolyFace = new List<Face>();
            foreach (Face face in solid.Faces)
            {
                if (!(face is PlanarFace))
                {
                    // A curved face has no single normal, so the first triangle of its
                    // tessellation supplies one; only curved faces that stand vertical, such as
                    // the side of a round cap, are accepted.
                    Mesh mesh = face.Triangulate();
                    MeshTriangle curTri = mesh.get_Triangle(0);
                    XYZ p0 = curTri.get_Vertex(0);
                    XYZ p1 = curTri.get_Vertex(1);
                    XYZ p2 = curTri.get_Vertex(2);
                    XYZ polyNormal = (p1 - p0).CrossProduct(p2 - p0);
                    if (Math.Abs(polyNormal.DotProduct(XYZ.BasisZ)) < 0.001)
                    {
                        listPolyFace.Add(face);
                        continue;
                    }
                    return true;
                }
                PlanarFace thisFace = face as PlanarFace;
                XYZ normal = NORMERIXRevitAPI.MultiVersionFunctions.GetPlanceFaceNormal(thisFace);
                if (Math.Abs(normal.DotProduct(XYZ.BasisZ)) < 0.001)
                {
                    listPolyFace.Add(thisFace);
                }
                else if (normal.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero))
                {
                    listPlanar.Add(thisFace);
                }
                else
                {
                    return true;
                }
            }

            // A prism needs one top and one bottom; two cap faces with coinciding origins cannot
            // bound a height, so that case is abnormal too.
            if (listPlanar.Count != 2)
            {
                return true;
            }
            else if (listPlanar[0].Origin.IsAlmostEqualTo(listPlanar[1].Origin))
            {
                return true;
            }
            // The face whose origin has the higher Z is the top. Origins at Z 0 and 3 give the Z 3
            // face when bTopFace is set and the Z 0 face otherwise, with a height of 3 either way.
            if (bTopFace)
            {
                curFace = listPlanar[0].Origin.Z < listPlanar[1].Origin.Z ? listPlanar[1] : listPlanar[0];
            }
            else
            {
                curFace = listPlanar[0].Origin.Z < listPlanar[1].Origin.Z ? listPlanar[0] : listPlanar[1];
            }
            height = Math.Abs(listPlanar[0].Origin.Z - listPlanar[1].Origin.Z);
            return false;
        }
        /// <summary>
        /// 设置截面
        /// </summary>
        public static PolySection GetSectionByFace(Face face, Transform trForm)
        {
            PolySection section = null;
            // Edges of every loop, outer boundary and holes alike, are merged into one array after
            // applying trForm, so a face with openings has more than four curves and can never
            // qualify as a rectangle.
            CurveArray curveArr = new CurveArray();
            foreach (EdgeArray edgearr in face.EdgeLoops)
            {
                foreach (Edge edge in edgearr)
                {
                    curveArr.Append(edge.AsCurve().CreateTransformed(trForm));
                }
            }
            //判断是否矩形
            double width = 0;
            double height = 0;
            if (IsStrictRect(curveArr, ref width, ref height))
            {
                section = new RectSection();
                ((RectSection)section).Width = width;
                ((RectSection)section).Height = height;
            }
            else
            {
                // A closed circle comes back as one or more arc edges in a single loop sharing one
                // centre, so such curves are taken as a circle.
                Arc firstArc = curveArr.Size > 0 ? curveArr[0] as Arc : null;
                if (firstArc != null && face.EdgeLoops.Size == 1 && curveArr.Cast<Curve>().All(c => c is Arc && ((Arc)c).Center.IsAlmostEqualTo(firstArc.Center)))
                {
                    section = new CircleSection();
                    ((CircleSection)section).Radius = firstArc.Radius;
                }
                else
                {
                    section = new PolySection();
                }
            }
            // Every section kind, rectangle and circle included, keeps the transformed edges and
            // their flattened outline.
            section.Edges = curveArr;
            section.BoundaryUV = ConvertXYZ2UV(curveArr);
            return section;
        }

        /// <summary>
        /// Builds one point list per curve from its tessellation and drops Z, so the outline lies
        /// in the XY plane; a line contributes its two end points, an arc several points.
        /// </summary>
        private static List<List<UV>> ConvertXYZ2UV(CurveArray curves)
        {
            List<List<UV>> boundaryUV = new List<List<UV>>();

            foreach (Curve curve in curves)
            {

                List<UV> subBound = new List<UV>();
                IList<XYZ> points = curve.Tessellate();
                foreach (var p in points)
                {
                    subBound.Add(new UV(p.X, p.Y));
                }
                boundaryUV.Add(subBound);
            }

            return boundaryUV;
        }

        /// <summary>
        /// Accepts only four straight lines, two parallel to the X axis and two to the Y axis, so a
        /// rotated rectangle fails. Width is the length of an X-parallel line and height that of a
        /// Y-parallel one; an axis-aligned 2 by 1 outline yields width 2 and height 1.
        /// </summary>
        private static bool IsStrictRect(CurveArray curves, ref double width, ref double Heigt)
        {
            if (curves.Size != 4)
            {
                return false;
            }

            List<Line> widthList = new List<Line>();
            List<Line> HeigthList = new List<Line>();

            foreach (Curve curve in curves)
            {
                if (curve is Line)
                {
                    var line = curve as Line;
                    var dir = line.Direction;
                    if (dir.CrossProduct(XYZ.BasisX).IsAlmostEqualTo(XYZ.Zero))
                    {
                        widthList.Add(line);
                    }
                    else if (dir.CrossProduct(XYZ.BasisY).IsAlmostEqualTo(XYZ.Zero))
                    {
                        HeigthList.Add(line);
                    }
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }

            // Three X-parallel lines and one Y-parallel line also make four curves, so the
            // two-and-two split is checked here.
            if (widthList.Count != 2 || HeigthList.Count != 2)
                return false;

            width = widthList[0].Length;
            Heigt = HeigthList[0].Length;

            return true;
        }
    }
}

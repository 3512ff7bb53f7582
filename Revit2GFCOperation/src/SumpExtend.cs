/*
 * Collects geometry for a sump element and looks up stored results by element id.
 * GetSumpHostCurves clears and refills both lists on the instance passed in. For every top face it
 * records the triangulation vertices. For a planar top face it also records the curve loops of
 * each solid face that matches it. FindSumpExtend only reads
 * GlobalDocumentVar.curSumpHostExtendTable, so it returns non-null only after an entry has been
 * stored under the element's integer id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NORMERIXRevitAPI;
using RevitGeometryUtil;

namespace Revit2GFCOperation
{
    public class SumpExtend
    {
        #region Field

        /// <summary>
        /// One entry per matched face, holding that face's curve loops in the order GetLoopsList
        /// yields them.
        /// </summary>
        public List<List<CurveLoop>> Loops { get; set; }
        /// <summary>
        /// One entry per top face, in the order GetTopFaces returns them, holding that face's
        /// triangulation vertices.
        /// </summary>
        public List<List<XYZ>> TopFacesXyz { get; set; }

        #endregion

        /// <summary>
        /// sumpExtend must be non-null, because both lists are assigned through it. The only return
        /// is true, so the result gives no failure signal.
        /// </summary>
        public static bool GetSumpHostCurves(Element elem, ref SumpExtend sumpExtend)
        {
            sumpExtend.Loops = new List<List<CurveLoop>>();
            sumpExtend.TopFacesXyz = new List<List<XYZ>>();
            List<Face> faces =FaceUtils.GetTopFaces(elem, false);
            foreach (Face face in faces)
            {
                sumpExtend.TopFacesXyz.Add(face.Triangulate().Vertices.ToList());
                List<Face> matchFaces = new List<Face>();
                if (face is PlanarFace pFace)
                {
                    List<Solid> solids = FaceUtils.GetSolids(elem);
                    foreach (Solid  solid in solids)
                    {
                        foreach (Face f in solid.Faces)
                        {
                            // A solid face matches when it is planar and has the same normal and
                            // origin as the top face and an area equal within 1e-6. With only one
                            // top face the area test is dropped, so any face with that normal and
                            // origin matches.
                            if (f is PlanarFace surface
                                && MultiVersionFunctions.GetPlanceFaceNormal(surface).
                                    IsAlmostEqualTo(MultiVersionFunctions.GetPlanceFaceNormal(pFace))
                                && surface.Origin.IsAlmostEqualTo(pFace.Origin)
                                && (MathUtil.IsAlmostEqual(f.Area,pFace.Area,0.000001) || faces.Count==1) )
                            {                                                             
                                // Keeps a face from adding its loops twice for one top face;
                                // matches for different top faces are not checked against each
                                // other.
                                if (matchFaces.Contains(f))
                                {
                                    continue;
                                }
                                matchFaces.Add(f);
                            }
                        }
                    }
                }

                foreach (Face f in matchFaces)
                {
                    List<CurveLoop> list = new List<CurveLoop>();
                    list.AddRange(MultiVersionFunctions.GetLoopsList(f));
                    sumpExtend.Loops.Add(list);
                }                
            }
            return true;
        }

        public static SumpExtend FindSumpExtend(Element element)
        {
            // Null when the table has no entry for this element's integer id.
            if (GlobalDocumentVar.curSumpHostExtendTable.ContainsKey(element.Id.IntegerValue))
            {
                return GlobalDocumentVar.curSumpHostExtendTable[element.Id.IntegerValue];
            }
            return null;
        }
    }
}

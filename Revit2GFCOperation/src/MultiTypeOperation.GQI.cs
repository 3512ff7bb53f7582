/*
 * Decides whether an element's geometry is one prism swept along an axis curve. The element's
 * geometry must give exactly one solid with volume, and that solid must not split into separate
 * parts. Exactly two of its planar faces must have normals within 3 degrees of the curve's start
 * or end tangent, and those two faces must have equal area. The first of them must have a single
 * boundary loop. Its area times the longest edge parallel to the curve must then equal the solid's
 * volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RevitGeometryUtil;
using Revit2GFCModel;
using Revit2GFCCore;

using NORMERIXRevitAPI;

namespace Revit2GFCOperation
{
    public  class GCLColumnoperation
    {
        /// <summary>
        /// 是否满堂柱,或者联排
        /// </summary>
        /// <param name="element"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public static bool IsPodetium(Element element, Curve location = null)
        {
            if (location == null)
            {
                // With no curve given, the axis is a vertical unit line, so the two caps must be
                // horizontal faces.
                location = Line.CreateBound(XYZ.Zero, XYZ.BasisZ);
            }
            // BasisX of the derivatives is the tangent at each end; for a straight line both ends
            // give the same direction.
            XYZ axisDir = location.ComputeDerivatives(location.GetEndParameter(0), false).BasisX;
            XYZ axisValueverDir = location.ComputeDerivatives(location.GetEndParameter(1), false).BasisX;
            var solids = new List<Solid>();
            var meshs = new List<Mesh>();
            GeometryUtil.GetSolidsAndMeshs(element, ref solids, ref meshs, false);
            // Empty or zero-volume solids are skipped; only solids with volume and faces are kept.
            var passSolids = solids.Where(s => s.Volume > 0 && s.Faces.Size > 0).ToList();
            // SplitVolumes rejects a solid made of several disjoint pieces, such as separate
            // columns in one family.
            if (passSolids.Count == 1 && SolidUtils.SplitVolumes(passSolids[0]).Count == 1)
            {
                List<PlanarFace> planarFaces = new List<PlanarFace>();
                double maxlen = 0;
                foreach (Face f in passSolids[0].Faces)
                {
                    // Math.PI / 60 is a 3 degree tolerance between the face normal and either end
                    // tangent.
                    if (f is PlanarFace pf && (GeometryUtil.IsParallel(MultiVersionFunctions.GetPlanceFaceNormal(pf), axisDir, Math.PI / 60) || GeometryUtil.IsParallel(MultiVersionFunctions.GetPlanceFaceNormal(pf), axisValueverDir, Math.PI / 60)))
                    {
                        planarFaces.Add(pf);
                    }
                    foreach (EdgeArray curveArray in f.EdgeLoops)
                    {
                        foreach (Edge curve in curveArray)
                        {
                            var eve = curve.AsCurve();
                            // Only edges running along the axis count toward maxlen, which becomes
                            // the prism's height.
                            if (GeometryUtil.IsParallel(eve, location, null, Transform.Identity, null))
                            {
                                if (eve.Length > maxlen) maxlen = eve.Length;
                            }
                        }
                    }
                }
                // Side faces are excluded by the normal test, so a prism yields exactly two caps.
                if (planarFaces.Count != 2)
                {
                    return false;
                }
                else if (!MathUtil.IsAlmostEqual(planarFaces[0].Area, planarFaces[1].Area, 0.0001))
                {
                    return false;
                }
                else if (planarFaces[0].GetEdgesAsCurveLoops().Count > 1)
                {
                    // A cap with more than one loop has holes and is rejected.
                    return false;
                }
                else
                {
                    // Example: cap area 4 and longest axial edge 3 give 12, which must match the
                    // solid volume 12 within 0.001.
                    double vct = planarFaces[0].Area * maxlen;
                    return MathUtil.IsAlmostEqual(vct, passSolids[0].Volume, 0.001); 
                }

            }
            return false;
        }
    }
}

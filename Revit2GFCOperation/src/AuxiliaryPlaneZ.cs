/*
 * Builds a plane from the first two edges of a face after moving them by a transform, then gives
 * signed distances to that plane, projects points onto it, and tests whether a point lies inside
 * the face outline. The constructor fills the plane coefficients and unit normal that the other
 * methods read; IsInside also re-reads the stored edges and transform.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit2GFCOperation
{
    public class AuxiliaryPlaneZ
    {
        public AuxiliaryPlaneZ(CurveArray edges, Transform trForm)
        {
            if (edges.Size < 2)
            {
                throw new InvalidOperationException();
            }

            _edges = edges;
            _trForm = trForm;
            Curve pLineX = edges[0].CreateTransformed(_trForm);
            Curve pLineY = edges[1].CreateTransformed(_trForm);

            XYZ pEndPtx = pLineX.GetEndPoint(0);
            XYZ pEndPtx1 = pLineX.GetEndPoint(1);

            XYZ pEndPty = pLineY.GetEndPoint(0);
            XYZ pEndPty1 = pLineY.GetEndPoint(1);

            XYZ pDirX = (pEndPtx1 - pEndPtx).Normalize();
            XYZ pDirY = (pEndPty1 - pEndPty).Normalize();

            // The normal is the cross product of the first two edge directions, and D makes the
            // plane pass through the second edge's start: edges along X and Y at Z 5 give (0,0,1)
            // and D = -5, the plane Z = 5.
            XYZ pNormal = pDirX.CrossProduct(pDirY);
            _normal = pNormal.Normalize();
            double A = pNormal.X;
            double B = pNormal.Y;
            double C = pNormal.Z;
            double D = -pNormal.X * pEndPty.X - pNormal.Y * pEndPty.Y - pNormal.Z * pEndPty.Z;
            _A = A;
            _B = B;
            _C = C;
            _D = D;
        }

        public double getDis(XYZ pt)
        {
            // Signed distance, positive on the normal side; for the plane above, (0,0,8) gives 3.
            return (_A * pt.X + _B * pt.Y + _C * pt.Z + _D) / (Math.Sqrt(_A * _A + _B * _B + _C * _C));
        }

        public XYZ getPtPjt(XYZ pt)
        {
            // Moves the point back along the normal by its distance, so (0,0,8) lands on (0,0,5).
            double t = -1.0 * getDis(pt) / (Math.Sqrt(_A * _A + _B * _B + _C * _C));
            double X = pt.X + t * _A;
            double Y = pt.Y + t * _B;
            double Z = pt.Z + t * _C;

            return new XYZ(X, Y, Z);
        }

        public bool IsInside(XYZ pt)
        {
            Transform newTransForm = Transform.Identity;
            HashSet<XYZ> ptSet = new HashSet<XYZ>(SplitXYZComparer.Comparer);
            foreach (Curve cur in _edges)
            {
                Curve curform = cur.CreateTransformed(_trForm);
                XYZ pt1 = curform.GetEndPoint(0);
                XYZ pt2 = curform.GetEndPoint(1);

                pt1 = new XYZ(pt1.X, pt1.Y, 0);
                pt2 = new XYZ(pt2.X, pt2.Y, 0);
                ptSet.Add(pt1);
                ptSet.Add(pt2);
            }

            // Builds a local frame: X along the horizontal line between two flattened endpoints, Y
            // world up, Z the plane normal. An upright face then maps onto local XY, where the
            // planar ray test of PolygonUtils works.
            XYZ trPt = (ptSet.First() - ptSet.Last()).Normalize();
            newTransForm.BasisX = trPt;
            newTransForm.BasisY = XYZ.BasisZ;
            newTransForm.BasisZ = _normal;
            newTransForm.Origin = ptSet.First();

            CurveArray ca = new CurveArray();
            foreach (Curve cur in _edges)
            {
                ca.Append(cur.CreateTransformed(newTransForm.Inverse));
            }

            return PolygonUtils.IsInside(newTransForm.Inverse.OfPoint(pt), ca);
        }

        private double _A;
        private double _B;
        private double _C;
        private double _D;
        private Transform _trForm = Transform.Identity;
        private CurveArray _edges = null;
        private XYZ _normal = null;
    }
}

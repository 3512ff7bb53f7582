/*
 * Holds outlines and insertion points for an opening. GetInsertPt transforms every tessellated
 * point, taking a null transform as identity, and returns the bounding-box centre in X and Y at
 * the lowest Z. Points spanning X 0 to 2, Y 0 to 4 and Z 1 to 3 give (1, 2, 1). An empty curve
 * array makes First throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public class SplitOpening
    {
        public XYZ InsertPt
        {
            get;set;
        }

        public XYZ SecInsertPt
        {
            get; set;
        }
        public CurveArray VerOutLine
        {
            get; set;
        }

        public CurveArray OutLine
        {
            get; set;
        }

        public static XYZ GetInsertPt(CurveArray cvArray,Transform trForm)
        {
            if(trForm == null) trForm = Transform.Identity;
            List<double> xList = new List<double>();
            List<double> yList = new List<double>();
            List<double> zList = new List<double>();
            foreach (Curve cur in cvArray)
            {
                foreach(XYZ pt in cur.Tessellate())
                {
                    XYZ formtrPt =  trForm.OfPoint(pt);
                    xList.Add(formtrPt.X);
                    yList.Add(formtrPt.Y);
                    zList.Add(formtrPt.Z);
                }
            }

            // Each axis is sorted separately, so the corners are the box bounds and need not be
            // actual points.
            xList.Sort();
            yList.Sort();
            zList.Sort();

            XYZ minPt = new XYZ(xList.First(), yList.First(), zList.First());
            XYZ maxPt = new XYZ(xList.Last(), yList.Last(), zList.Last());

            XYZ cenPt = (maxPt + minPt) / 2.0;

            return new XYZ(cenPt.X, cenPt.Y, minPt.Z);
        }
    }
}

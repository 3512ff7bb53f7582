// Stand-in for Autodesk.Revit.DB.Transform, Plane, BoundingBoxXYZ, BoundingBoxUV and Outline (Revit
// API): an affine map (three basis vectors and an origin), planes and axis-aligned boxes.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Transform
    {
        internal Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        /// <summary>A new identity transform (a copy each time: its parts may be set).</summary>
        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public XYZ Origin { get; set; }

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }

        public void set_Basis(int index, XYZ basis)
        {
            switch (index)
            {
                case 0: BasisX = basis; break;
                case 1: BasisY = basis; break;
                case 2: BasisZ = basis; break;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        /// <summary>A rotation about an axis through the origin, counter-clockwise by the angle.</summary>
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            XYZ Rotate(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform(XYZ.Zero, Rotate(XYZ.BasisX), Rotate(XYZ.BasisY), Rotate(XYZ.BasisZ));
            t.Origin = origin - t.OfVector(origin);
            return t;
        }

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public XYZ OfVector(XYZ vec) => BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;

        public double Determinant => BasisX.TripleProduct(BasisY, BasisZ);

        public bool HasReflection => Determinant < 0;

        /// <summary>The inverse map (the inverse of the 3x3 part, by its adjugate).</summary>
        public Transform Inverse
        {
            get
            {
                double det = Determinant;
                if (Math.Abs(det) < 1e-300) throw new InvalidOperationException("The transform is not invertible.");
                // Rows of the inverse are the cross products of the columns divided by the determinant.
                XYZ r0 = BasisY.CrossProduct(BasisZ) / det;
                XYZ r1 = BasisZ.CrossProduct(BasisX) / det;
                XYZ r2 = BasisX.CrossProduct(BasisY) / det;
                var inv = new Transform(XYZ.Zero, new XYZ(r0.X, r1.X, r2.X), new XYZ(r0.Y, r1.Y, r2.Y), new XYZ(r0.Z, r1.Z, r2.Z));
                inv.Origin = inv.OfVector(Origin).Negate();
                return inv;
            }
        }

        /// <summary>This transform applied after the other one: (this * right)(p) = this(right(p)).</summary>
        public Transform Multiply(Transform right) =>
            new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));

        public override string ToString() => $"Origin {Origin} X {BasisX} Y {BasisY} Z {BasisZ}";
    }

    public class Plane
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec.Normalize();
            YVec = yVec.Normalize();
            Normal = XVec.CrossProduct(YVec).Normalize();
        }

        public XYZ Origin { get; }

        public XYZ XVec { get; }

        public XYZ YVec { get; }

        public XYZ Normal { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n).Normalize() : n.CrossProduct(XYZ.BasisX).CrossProduct(n).Normalize();
            return new Plane(origin, x, n.CrossProduct(x));
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) => new Plane(origin, basisX, basisY);
    }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ() { }

        internal BoundingBoxXYZ(XYZ min, XYZ max)
        {
            Min = min;
            Max = max;
        }

        public XYZ Min { get; set; } = XYZ.Zero;

        public XYZ Max { get; set; } = XYZ.Zero;

        /// <summary>The box around points (null for none).</summary>
        internal static BoundingBoxXYZ Around(IEnumerable<XYZ> points)
        {
            double x0 = double.MaxValue, y0 = double.MaxValue, z0 = double.MaxValue;
            double x1 = double.MinValue, y1 = double.MinValue, z1 = double.MinValue;
            bool any = false;
            foreach (var p in points)
            {
                any = true;
                x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); z0 = Math.Min(z0, p.Z);
                x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); z1 = Math.Max(z1, p.Z);
            }
            return any ? new BoundingBoxXYZ(new XYZ(x0, y0, z0), new XYZ(x1, y1, z1)) : null;
        }
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; }

        public UV Max { get; }
    }

    /// <summary>An axis-aligned box given by its two extreme corners.</summary>
    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public Outline(Outline outline) : this(outline.MinimumPoint, outline.MaximumPoint) { }

        public XYZ MinimumPoint { get; set; }

        public XYZ MaximumPoint { get; set; }

        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }

        /// <summary>True when the other box lies in this one; a positive tolerance lets it reach
        /// out by that much, a negative one asks it to stay that far inside.</summary>
        public bool ContainsOtherOutline(Outline outline, double tolerance)
        {
            for (int i = 0; i < 3; i++)
                if (outline.MinimumPoint[i] < MinimumPoint[i] - tolerance || outline.MaximumPoint[i] > MaximumPoint[i] + tolerance) return false;
            return true;
        }

        /// <summary>True when the boxes meet; a positive tolerance lets them be that far apart, a
        /// negative one asks them to overlap by that much.</summary>
        public bool Intersects(Outline outline, double tolerance)
        {
            for (int i = 0; i < 3; i++)
                if (outline.MinimumPoint[i] > MaximumPoint[i] + tolerance || MinimumPoint[i] > outline.MaximumPoint[i] + tolerance) return false;
            return true;
        }
    }
}

// Stand-in for the curves of Autodesk.Revit.DB (Revit API): Curve, Line, Arc, Ellipse,
// NurbSpline, HermiteSpline, CylindricalHelix, IntersectionResult(Array), SetComparisonResult,
// CurveArray, CurveArrArray and CurveLoop. A curve is a point function of a raw parameter over a
// bound range (or unbound); lines and arcs are solved exactly, the others numerically.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult
    {
        /// <summary>
        /// Revit's SetComparisonResult also has members for empty operands (LeftEmpty, RightEmpty,
        /// BothEmpty), which this stub leaves out.
        /// </summary>
        Disjoint = 8,
        Overlap = 16,
        Subset = 32,
        Superset = 64,
        Equal = 96
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point, double parameter, double distance, UV uv = null)
        {
            XYZPoint = point;
            Parameter = parameter;
            Distance = distance;
            UVPoint = uv;
        }

        /// <summary>
        /// Revit's IntersectionResult also carries EdgeObject and EdgeParameter for face
        /// intersections, which this stub does not have.
        /// </summary>
        public XYZ XYZPoint { get; set; }

        /// <summary>For a face, the point's UV; for two curves, the parameters on both.</summary>
        public UV UVPoint { get; set; }

        public double Parameter { get; set; }

        public double Distance { get; set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        public IntersectionResult get_Item(int index) => items[index];

        /// <summary>The same as get_Item (an indexer under another name, so that both compile).</summary>

        [System.Runtime.CompilerServices.IndexerName("ItemAt")]

        public IntersectionResult this[int index] => items[index];

        public void Append(IntersectionResult item) => items.Add(item);

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class Curve : GeometryObject
    {
        /// <summary>Distance below which two points of curves count as one.</summary>
        internal const double Tol = 1e-6;

        internal double p0, p1;

        public bool IsBound { get; internal set; } = true;

        public virtual bool IsCyclic => false;

        public virtual double Period => throw new InvalidOperationException("The curve is not cyclic.");

        /// <summary>The point at a raw parameter.</summary>
        internal abstract XYZ At(double t);

        /// <summary>The first derivative at a raw parameter.</summary>
        internal virtual XYZ D1(double t)
        {
            double h = 1e-5 * Math.Max(1, Math.Abs(p1 - p0));
            return (At(t + h) - At(t - h)) / (2 * h);
        }

        internal virtual XYZ D2(double t)
        {
            double h = 1e-4 * Math.Max(1, Math.Abs(p1 - p0));
            return (At(t + h) - At(t) * 2 + At(t - h)) / (h * h);
        }

        /// <summary>A copy with the same parameters.</summary>
        internal abstract Curve Copy();

        /// <summary>A copy mapped by the transform, keeping the parameters.</summary>
        internal abstract Curve Mapped(Transform transform);

        /// <summary>The parameter range used when the curve is unbound (for numeric work).</summary>
        internal virtual void UnboundRange(out double a, out double b) { a = p0; b = p1; }

        private void RequireBound()
        {
            if (!IsBound) throw new InvalidOperationException("The curve is unbound.");
        }

        public double Length => IsBound ? LengthBetween(p0, p1) : IsCyclic ? LengthBetween(0, Period) : double.PositiveInfinity;

        /// <summary>Arc length by Gauss-Legendre quadrature on 32 pieces.</summary>
        internal virtual double LengthBetween(double a, double b)
        {
            double[] x = { -0.9061798459386640, -0.5384693101056831, 0, 0.5384693101056831, 0.9061798459386640 };
            double[] w = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };
            const int n = 32;
            double h = (b - a) / n, sum = 0;
            for (int i = 0; i < n; i++)
            {
                double m = a + h * (i + 0.5);
                for (int k = 0; k < 5; k++) sum += w[k] * D1(m + x[k] * h / 2).GetLength();
            }
            return Math.Abs(sum * h / 2);
        }

        public XYZ GetEndPoint(int index)
        {
            RequireBound();
            return At(index == 0 ? p0 : p1);
        }

        public double GetEndParameter(int index)
        {
            RequireBound();
            return index == 0 ? p0 : p1;
        }

        public double ComputeRawParameter(double normalizedParameter)
        {
            RequireBound();
            return p0 + normalizedParameter * (p1 - p0);
        }

        private double Raw(double parameter, bool normalized) => normalized ? ComputeRawParameter(parameter) : parameter;

        public XYZ Evaluate(double parameter, bool normalized) => At(Raw(parameter, normalized));

        /// <summary>Origin: the point; BasisX: the first derivative; BasisY: the second
        /// derivative; BasisZ: the unit tangent crossed with the unit second derivative. With a
        /// normalized parameter the derivatives are taken with respect to it.</summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double t = Raw(parameter, normalized);
            double s = normalized ? p1 - p0 : 1;
            XYZ d1 = D1(t) * s, d2 = D2(t) * (s * s);
            return new Transform(At(t), d1, d2, d1.Normalize().CrossProduct(d2.Normalize()));
        }

        public bool IsInside(double parameter) => IsInside(parameter, out _);

        public bool IsInside(double parameter, out int end)
        {
            end = -1;
            if (!IsBound) return true;
            double eps = 1e-9 * Math.Max(1, Math.Abs(p1 - p0));
            if (Math.Abs(parameter - p0) <= eps) end = 0;
            else if (Math.Abs(parameter - p1) <= eps) end = 1;
            return parameter >= p0 - eps && parameter <= p1 + eps;
        }

        /// <summary>Points along the curve, at most 5° of turn (or 1/32 of a numeric curve) apart.</summary>
        public virtual IList<XYZ> Tessellate()
        {
            // Revit places tessellation points by a chord tolerance, whereas a numeric curve here
            // always gets 33 evenly spaced parameters.
            double a, b;
            if (IsBound) { a = p0; b = p1; } else UnboundRange(out a, out b);
            const int n = 32;
            var points = new List<XYZ>();
            for (int i = 0; i <= n; i++) points.Add(At(a + (b - a) * i / n));
            return points;
        }

        /// <summary>The nearest point of the curve (its bound part) to the point.</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            double a, b;
            if (IsBound) { a = p0; b = p1; } else UnboundRange(out a, out b);
            const int n = 200;
            int best = 0;
            double bestD = double.MaxValue;
            for (int i = 0; i <= n; i++)
            {
                double d = At(a + (b - a) * i / n).DistanceTo(point);
                if (d < bestD) { bestD = d; best = i; }
            }
            double lo = a + (b - a) * Math.Max(0, best - 1) / n, hi = a + (b - a) * Math.Min(n, best + 1) / n;
            for (int k = 0; k < 80; k++)
            {
                double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (At(m1).DistanceTo(point) < At(m2).DistanceTo(point)) hi = m2; else lo = m1;
            }
            double t = (lo + hi) / 2;
            XYZ p = At(t);
            return new IntersectionResult(p, t, p.DistanceTo(point));
        }

        public void MakeUnbound() => IsBound = false;

        public Curve Clone() => Copy();

        public Curve CreateTransformed(Transform transform) => Mapped(transform);

        /// <summary>The same curve run the other way.</summary>
        public Curve CreateReversed()
        {
            RequireBound();
            return Reversed();
        }

        internal abstract Curve Reversed();

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray) =>
            CurveIntersection.Intersect(this, curve, out resultArray);
    }

    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction, double t0, double t1, bool bound)
        {
            Origin = origin;
            Direction = direction;
            p0 = t0;
            p1 = t1;
            IsBound = bound;
        }

        /// <summary>The start point of a bound line, or the given origin of an unbound one.</summary>
        public XYZ Origin { get; }

        /// <summary>The unit direction.</summary>
        public XYZ Direction { get; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double len = endpoint1.DistanceTo(endpoint2);
            if (len < 0.00256) throw new ArgumentException("Curve length is too small for Revit's tolerance.");
            return new Line(endpoint1, (endpoint2 - endpoint1) / len, 0, len, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength()) throw new ArgumentException("The direction is zero.");
            return new Line(origin, direction.Normalize(), 0, 0, false);
        }

        internal override XYZ At(double t) => Origin + Direction * t;

        internal override XYZ D1(double t) => Direction;

        internal override XYZ D2(double t) => XYZ.Zero;

        internal override double LengthBetween(double a, double b) => Math.Abs(b - a);

        internal override void UnboundRange(out double a, out double b) { a = -1e5; b = 1e5; }

        internal override Curve Copy() => new Line(Origin, Direction, p0, p1, IsBound);

        internal override Curve Mapped(Transform transform)
        {
            XYZ o = transform.OfPoint(Origin), d = transform.OfVector(Direction);
            double s = d.GetLength();
            return new Line(o, d / s, p0 * s, p1 * s, IsBound);
        }

        public override IList<XYZ> Tessellate()
        {
            if (!IsBound) throw new InvalidOperationException("The curve is unbound.");
            return new List<XYZ> { At(p0), At(p1) };
        }

        public override IntersectionResult Project(XYZ point)
        {
            double t = (point - Origin).DotProduct(Direction);
            if (IsBound) t = Math.Max(p0, Math.Min(p1, t));
            XYZ p = At(t);
            return new IntersectionResult(p, t, p.DistanceTo(point));
        }

        internal override Curve Reversed() => CreateBound(GetEndPoint(1), GetEndPoint(0));
    }

    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double a0, double a1, bool bound)
        {
            Center = center;
            Radius = radius;
            XDirection = xDirection;
            YDirection = yDirection;
            p0 = a0;
            p1 = a1;
            IsBound = bound;
        }

        public XYZ Center { get; }

        public double Radius { get; }

        public XYZ XDirection { get; }

        public XYZ YDirection { get; }

        /// <summary>The axis about which the arc runs counter-clockwise.</summary>
        public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();

        public override bool IsCyclic => true;

        public override double Period => 2 * Math.PI;

        /// <summary>The arc from the first end to the second through the third point.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc;
            XYZ axb = a.CrossProduct(b);
            double d = 2 * axb.DotProduct(axb);
            if (d < 1e-18) throw new ArgumentException("The points are collinear.");
            XYZ center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(axb) / d;
            XYZ normal = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            double r = center.DistanceTo(end0);
            XYZ x = (end0 - center) / r;
            XYZ y = normal.CrossProduct(x);
            double end = Angle(end1 - center, x, y);
            if (end < 1e-12) end = 2 * Math.PI;
            return new Arc(center, r, x, y, 0, end, true);
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) =>
            Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            // The axes are normalized here and never checked for being perpendicular, while Revit
            // throws when xAxis and yAxis are not perpendicular unit vectors.
            if (endAngle <= startAngle || endAngle - startAngle > 2 * Math.PI + 1e-9)
                throw new ArgumentException("The angles do not give an arc.");
            return new Arc(center, radius, xAxis.Normalize(), yAxis.Normalize(), startAngle, endAngle, true);
        }

        internal static double Angle(XYZ v, XYZ x, XYZ y)
        {
            double a = Math.Atan2(v.DotProduct(y), v.DotProduct(x));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        internal override XYZ At(double t) => Center + XDirection * (Radius * Math.Cos(t)) + YDirection * (Radius * Math.Sin(t));

        internal override XYZ D1(double t) => XDirection * (-Radius * Math.Sin(t)) + YDirection * (Radius * Math.Cos(t));

        internal override XYZ D2(double t) => XDirection * (-Radius * Math.Cos(t)) + YDirection * (-Radius * Math.Sin(t));

        internal override double LengthBetween(double a, double b) => Math.Abs(b - a) * Radius;

        internal override void UnboundRange(out double a, out double b) { a = 0; b = 2 * Math.PI; }

        internal override Curve Copy() => new Arc(Center, Radius, XDirection, YDirection, p0, p1, IsBound);

        internal override Curve Mapped(Transform transform)
        {
            XYZ x = transform.OfVector(XDirection), y = transform.OfVector(YDirection);
            double s = x.GetLength();
            return new Arc(transform.OfPoint(Center), Radius * s, x / s, y / s, p0, p1, IsBound);
        }

        /// <summary>The angle of a point about the centre, put into the arc's range where it can be.</summary>
        internal double AngleOf(XYZ point)
        {
            double a = Angle(point - Center, XDirection, YDirection);
            while (a < p0 - 1e-9) a += 2 * Math.PI;
            while (a > p0 + 2 * Math.PI) a -= 2 * Math.PI;
            return a;
        }

        public override IList<XYZ> Tessellate()
        {
            double a = IsBound ? p0 : 0, b = IsBound ? p1 : 2 * Math.PI;
            int n = Math.Max(2, (int)Math.Ceiling((b - a) / (Math.PI / 36)));
            var points = new List<XYZ>();
            for (int i = 0; i <= n; i++) points.Add(At(a + (b - a) * i / n));
            return points;
        }

        public override IntersectionResult Project(XYZ point)
        {
            XYZ v = point - Center;
            XYZ inPlane = v - Normal * v.DotProduct(Normal);
            double t;
            if (inPlane.IsZeroLength()) t = IsBound ? p0 : 0;
            else
            {
                t = AngleOf(Center + inPlane);
                if (IsBound && t > p1)
                    t = At(p0).DistanceTo(point) <= At(p1).DistanceTo(point) ? p0 : p1;
            }
            XYZ p = At(t);
            return new IntersectionResult(p, t, p.DistanceTo(point));
        }

        /// <summary>Round the reversed normal from the old end: the new angle t' is the old p1 - t'.</summary>
        internal override Curve Reversed()
        {
            XYZ x = (At(p1) - Center).Normalize();
            return new Arc(Center, Radius, x, Normal.Negate().CrossProduct(x), 0, p1 - p0, true);
        }

        /// <summary>The arc moved sideways by the distance along tangent × reference.</summary>
        public Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            // Positive along tangent × reference: outward when the reference is the arc's normal.
            double sign = Normal.DotProduct(referenceVector) >= 0 ? 1 : -1;
            // Only arcs offer CreateOffset in this stub, and the offset only changes the radius,
            // while in Revit CreateOffset is a method of Curve, so lines and splines have it too.
            double r = Radius + sign * offsetDist;
            if (r <= 0) throw new ArgumentException("The offset gives no arc.");
            return new Arc(Center, r, XDirection, YDirection, p0, p1, IsBound);
        }
    }

    /// <summary>No model-file curve is an ellipse or a NURBS spline and nothing makes one: the
    /// add-in only asks whether a curve is one.</summary>
    public abstract class Ellipse : Curve
    {
        /// <summary>
        /// Revit's Ellipse and NurbSpline have CreateCurve factories and shape properties, while
        /// these classes have no members and cannot be constructed.
        /// </summary>
        private Ellipse() { }
    }

    public abstract class NurbSpline : Curve
    {
        private NurbSpline() { }
    }

    /// <summary>A cubic Hermite spline through points, with chord-length parameters and tangents
    /// from the neighbouring points.</summary>
    public class HermiteSpline : Curve
    {
        private readonly List<XYZ> points;
        private readonly List<XYZ> tangents;
        private readonly List<double> parameters;

        private HermiteSpline(IList<XYZ> controlPoints, bool periodic)
        {
            points = controlPoints.ToList();
            if (periodic && !points[0].IsAlmostEqualTo(points[points.Count - 1])) points.Add(points[0]);
            IsPeriodic = periodic;
            parameters = new List<double> { 0 };
            for (int i = 1; i < points.Count; i++) parameters.Add(parameters[i - 1] + Math.Max(1e-9, points[i].DistanceTo(points[i - 1])));
            tangents = new List<XYZ>();
            int n = points.Count;
            for (int i = 0; i < n; i++)
            {
                int a = i - 1, b = i + 1;
                if (periodic && (i == 0 || i == n - 1)) { a = n - 2; b = 1; }
                a = Math.Max(a, 0);
                b = Math.Min(b, n - 1);
                double dt = periodic && (i == 0 || i == n - 1)
                    ? parameters[n - 1] - parameters[n - 2] + parameters[1] - parameters[0]
                    : parameters[b] - parameters[a];
                XYZ pa = periodic && (i == 0 || i == n - 1) ? points[n - 2] : points[a];
                tangents.Add((points[b] - pa) / dt);
            }
            p0 = 0;
            p1 = parameters[n - 1];
        }

        /// <summary>
        /// Revit's HermiteSpline also exposes Tangents and Parameters, which this stub keeps
        /// private.
        /// </summary>
        public IList<XYZ> ControlPoints => points.ToList();

        public bool IsPeriodic { get; }

        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic)
        {
            if (controlPoints == null || controlPoints.Count < 2) throw new ArgumentException("A spline needs two points.");
            return new HermiteSpline(controlPoints, periodic);
        }

        internal override XYZ At(double t)
        {
            int i = 0;
            while (i < parameters.Count - 2 && t > parameters[i + 1]) i++;
            double h = parameters[i + 1] - parameters[i];
            double s = (t - parameters[i]) / h;
            double h00 = 2 * s * s * s - 3 * s * s + 1, h10 = s * s * s - 2 * s * s + s;
            double h01 = -2 * s * s * s + 3 * s * s, h11 = s * s * s - s * s;
            return points[i] * h00 + tangents[i] * (h10 * h) + points[i + 1] * h01 + tangents[i + 1] * (h11 * h);
        }

        internal override Curve Copy() => new HermiteSpline(points, IsPeriodic) { p0 = p0, p1 = p1, IsBound = IsBound };

        internal override Curve Reversed()
        {
            double end = parameters[parameters.Count - 1];
            return new HermiteSpline(points.AsEnumerable().Reverse().ToList(), IsPeriodic) { p0 = end - p1, p1 = end - p0 };
        }

        internal override Curve Mapped(Transform transform) =>
            new HermiteSpline(points.Select(transform.OfPoint).ToList(), IsPeriodic) { p0 = p0, p1 = p1, IsBound = IsBound };

        public override IList<XYZ> Tessellate()
        {
            var result = new List<XYZ>();
            for (int i = 0; i < parameters.Count - 1; i++)
                for (int k = 0; k < 8; k++)
                {
                    double t = parameters[i] + (parameters[i + 1] - parameters[i]) * k / 8;
                    if (t >= p0 - 1e-12 && t <= p1 + 1e-12) result.Add(At(t));
                }
            result.Add(At(p1));
            return result;
        }
    }

    /// <summary>A helix round an axis: base point, radius, X and Z directions, pitch (rise per turn).</summary>
    public class CylindricalHelix : Curve
    {
        private CylindricalHelix(XYZ basePoint, double radius, XYZ xVector, XYZ zVector, double pitch, double a0, double a1)
        {
            BasePoint = basePoint;
            Radius = radius;
            XVector = xVector;
            ZVector = zVector;
            Pitch = pitch;
            p0 = a0;
            p1 = a1;
        }

        public XYZ BasePoint { get; }

        public double Radius { get; }

        public XYZ XVector { get; }

        public XYZ YVector => ZVector.CrossProduct(XVector);

        public XYZ ZVector { get; }

        public double Pitch { get; }

        public static CylindricalHelix Create(XYZ basePoint, double radius, XYZ xVector, XYZ zVector, double pitch, double startAngle, double endAngle)
        {
            if (endAngle <= startAngle) throw new ArgumentException("The end angle must be greater than the start angle.");
            return new CylindricalHelix(basePoint, radius, xVector.Normalize(), zVector.Normalize(), pitch, startAngle, endAngle);
        }

        internal override XYZ At(double t) =>
            BasePoint + XVector * (Radius * Math.Cos(t)) + YVector * (Radius * Math.Sin(t)) + ZVector * (Pitch * t / (2 * Math.PI));

        internal override XYZ D1(double t) =>
            XVector * (-Radius * Math.Sin(t)) + YVector * (Radius * Math.Cos(t)) + ZVector * (Pitch / (2 * Math.PI));

        internal override XYZ D2(double t) => XVector * (-Radius * Math.Cos(t)) + YVector * (-Radius * Math.Sin(t));

        internal override Curve Copy() => new CylindricalHelix(BasePoint, Radius, XVector, ZVector, Pitch, p0, p1) { IsBound = IsBound };

        /// <summary>With the axis turned round, the new parameter -t is the old t.</summary>
        internal override Curve Reversed() => new CylindricalHelix(BasePoint, Radius, XVector, ZVector.Negate(), Pitch, -p1, -p0);

        internal override Curve Mapped(Transform transform) =>
            new CylindricalHelix(transform.OfPoint(BasePoint), Radius * transform.OfVector(XVector).GetLength(), transform.OfVector(XVector).Normalize(),
                transform.OfVector(ZVector).Normalize(), Pitch * transform.OfVector(ZVector).GetLength(), p0, p1) { IsBound = IsBound };
    }


    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> items = new List<Curve>();

        public int Size => items.Count;

        public void Append(Curve curve) => items.Add(curve);

        public Curve this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public void Clear() => items.Clear();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class CurveArrArray : IEnumerable
    {
        /// <summary>
        /// Revit's CurveArrArray also has Size and IsEmpty, while this one offers only Append, the
        /// indexer and enumeration.
        /// </summary>
        private readonly List<CurveArray> items = new List<CurveArray>();

        public void Append(CurveArray curves) => items.Add(curves);

        public CurveArray this[int index] => items[index];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A chain of curves, each starting where the one before ends.</summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        /// <summary>
        /// Revit's CurveLoop also has members such as Create, IsOpen, NumberOfCurves and
        /// GetExactLength, which this stub leaves out.
        /// </summary>
        private readonly List<Curve> curves = new List<Curve>();

        public void Append(Curve curve)
        {
            if (curves.Count > 0 && !curves[curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), 5e-4))
                throw new ArgumentException("The curve does not start where the loop ends.");
            curves.Add(curve);
        }

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }
}

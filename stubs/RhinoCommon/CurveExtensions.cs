// Stand-in for the RhinoCommon curve members that Rhino3dm 8.32.0 lacks: closest point on a curve, and a
// curve interpolated through points (a clamped NURBS curve with chord-length parameters and averaged knots).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class CurveExtensions
    {
        /// <summary>The parameter of the curve point nearest testPoint: a dense sample, then a golden-section refinement.</summary>
        public static bool ClosestPoint(this Curve curve, Point3d testPoint, out double t)
        {
            Interval d = curve.Domain;
            int n = Math.Max(64, Math.Min(4000, 50 * curve.SpanCount));
            double step = d.Length / n, best = double.MaxValue;
            t = d.T0;
            for (int i = 0; i <= n; i++)
            {
                double ti = d.T0 + i * step, di = curve.PointAt(ti).DistanceToSquared(testPoint);
                if (di < best) { best = di; t = ti; }
            }
            double lo = Math.Max(d.T0, t - step), hi = Math.Min(d.T1, t + step), g = (Math.Sqrt(5) - 1) / 2;
            for (int i = 0; i < 60; i++)
            {
                double a = hi - g * (hi - lo), b = lo + g * (hi - lo);
                if (curve.PointAt(a).DistanceToSquared(testPoint) < curve.PointAt(b).DistanceToSquared(testPoint)) hi = b;
                else lo = a;
            }
            double tr = (lo + hi) / 2;
            if (curve.PointAt(tr).DistanceToSquared(testPoint) < best) t = tr;
            return true;
        }

        extension(Curve)
        {
            /// <summary>A curve through the points (consecutive repeats dropped), or null for fewer than two.</summary>
            public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree)
            {
                var q = new List<Point3d>();
                foreach (Point3d p in points)
                    if (q.Count == 0 || q[q.Count - 1].DistanceTo(p) > 1e-12) q.Add(p);
                int n = q.Count;
                if (n < 2) return null;
                int deg = Math.Max(1, Math.Min(degree, n - 1));

                // Chord-length parameters and the averaged, clamped knot vector (n + deg + 1 knots).
                var u = new double[n];
                for (int k = 1; k < n; k++) u[k] = u[k - 1] + q[k].DistanceTo(q[k - 1]);
                var knots = new double[n + deg + 1];
                for (int j = 0; j <= deg; j++) knots[n + j] = u[n - 1];
                for (int j = 1; j < n - deg; j++)
                {
                    double s = 0;
                    for (int i = j; i < j + deg; i++) s += u[i];
                    knots[j + deg] = s / deg;
                }

                // Solve N * P = Q; N is banded (width deg), so elimination stays inside the band.
                var a = new double[n, n];
                for (int k = 0; k < n; k++)
                {
                    int span = Span(knots, n, deg, u[k]);
                    double[] basis = Basis(knots, deg, span, u[k]);
                    for (int j = 0; j <= deg; j++) a[k, span - deg + j] = basis[j];
                }
                var x = q.Select(p => p.X).ToArray();
                var y = q.Select(p => p.Y).ToArray();
                var z = q.Select(p => p.Z).ToArray();
                for (int c = 0; c < n; c++)
                    for (int r = c + 1; r < Math.Min(n, c + deg + 1); r++)
                    {
                        if (a[r, c] == 0) continue;
                        double f = a[r, c] / a[c, c];
                        for (int cc = c; cc < Math.Min(n, c + 2 * deg + 1); cc++) a[r, cc] -= f * a[c, cc];
                        x[r] -= f * x[c]; y[r] -= f * y[c]; z[r] -= f * z[c];
                    }
                for (int r = n - 1; r >= 0; r--)
                {
                    for (int cc = r + 1; cc < Math.Min(n, r + 2 * deg + 1); cc++)
                    {
                        x[r] -= a[r, cc] * x[cc]; y[r] -= a[r, cc] * y[cc]; z[r] -= a[r, cc] * z[cc];
                    }
                    x[r] /= a[r, r]; y[r] /= a[r, r]; z[r] /= a[r, r];
                }

                var curve = new NurbsCurve(3, false, deg + 1, n);
                for (int i = 0; i < n; i++) curve.Points.SetPoint(i, new Point3d(x[i], y[i], z[i]));
                // Rhino stores the knot vector without its first and last entries.
                for (int i = 0; i < n + deg - 1; i++) curve.Knots[i] = knots[i + 1];
                return curve;
            }
        }

        static int Span(double[] knots, int n, int deg, double t)
        {
            if (t >= knots[n]) return n - 1;
            int span = deg;
            while (span < n - 1 && t >= knots[span + 1]) span++;
            return span;
        }

        // The deg + 1 non-zero B-spline basis values at t (Cox-de Boor recurrence).
        static double[] Basis(double[] knots, int deg, int span, double t)
        {
            var nb = new double[deg + 1];
            var left = new double[deg + 1];
            var right = new double[deg + 1];
            nb[0] = 1;
            for (int j = 1; j <= deg; j++)
            {
                left[j] = t - knots[span + 1 - j];
                right[j] = knots[span + j] - t;
                double saved = 0;
                for (int r = 0; r < j; r++)
                {
                    double tmp = nb[r] / (right[r + 1] + left[j - r]);
                    nb[r] = saved + right[r + 1] * tmp;
                    saved = left[j - r] * tmp;
                }
                nb[j] = saved;
            }
            return nb;
        }
    }
}

// Stand-in for RhinoCommon's Intersection.MeshRay and Intersection.MeshLine, which Rhino3dm 8.32.0 lacks:
// ray and segment tests against every triangle of the mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public static class IntersectionExtensions
    {
        extension(Intersection)
        {
            /// <summary>The ray parameter of the first hit (point = Position + t * Direction), or -1 when the ray misses.</summary>
            public static double MeshRay(Mesh mesh, Ray3d ray)
            {
                double best = double.MaxValue;
                foreach (double t in Hits(mesh, ray.Position, ray.Direction))
                    if (t >= 0 && t < best) best = t;
                return best == double.MaxValue ? -1.0 : best;
            }

            /// <summary>The points where the segment crosses the mesh, ordered from line.From.</summary>
            public static Point3d[] MeshLine(Mesh mesh, Line line)
            {
                Vector3d dir = line.To - line.From;
                return Hits(mesh, line.From, dir).Where(t => t >= 0 && t <= 1).OrderBy(t => t)
                    .Select(t => line.From + dir * t).ToArray();
            }
        }

        // Parameters along origin + t * dir where it crosses a triangle (Moller-Trumbore).
        static IEnumerable<double> Hits(Mesh mesh, Point3d origin, Vector3d dir)
        {
            var pts = new Point3d[mesh.Vertices.Count];
            for (int i = 0; i < pts.Length; i++) pts[i] = mesh.Vertices[i];
            foreach (var (_, ia, ib, ic) in MeshExtensions.Triangles(mesh))
            {
                Vector3d e1 = pts[ib] - pts[ia], e2 = pts[ic] - pts[ia];
                Vector3d p = Vector3d.CrossProduct(dir, e2);
                double det = e1 * p;
                if (Math.Abs(det) < 1e-14) continue;
                Vector3d s = origin - pts[ia];
                double u = (s * p) / det;
                if (u < 0 || u > 1) continue;
                Vector3d qv = Vector3d.CrossProduct(s, e1);
                double v = (dir * qv) / det;
                if (v < 0 || u + v > 1) continue;
                yield return (e2 * qv) / det;
            }
        }
    }
}

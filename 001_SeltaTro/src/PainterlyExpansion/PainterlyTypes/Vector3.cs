using ILGPU.Algorithms;
using Rhino.Geometry;

namespace PainterlyExpansion.PainterlyTypes
{
    /// <summary>
    /// Single-precision vector that kernels and host code share. It holds only three floats, so
    /// arrays of it copy to and from ILGPU buffers as they are.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3(Point3d p) : this((float)p.X, (float)p.Y, (float)p.Z) { }
        public Vector3(Vector3d v) : this((float)v.X, (float)v.Y, (float)v.Z) { }
        public Vector3(Point3f p) : this(p.X, p.Y, p.Z) { }
        public Vector3(Vector3f v) : this(v.X, v.Y, v.Z) { }

        public float Length => XMath.Sqrt(X * X + Y * Y + Z * Z);

        public Point3d ToPoint3d() => new Point3d(X, Y, Z);
        public Vector3d ToVetor3d() => new Vector3d(X, Y, Z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator *(float s, Vector3 a) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).Length;

        /// <summary>Unit vector along v; a zero vector gives NaN components, as the callers expect.</summary>
        public static Vector3 Normalize(Vector3 v) => v / v.Length;

        /// <summary>
        /// Angle in radians (0 to 2π) that turns this vector onto other about the plane's normal, both
        /// measured in the plane.
        /// </summary>
        public float VectorAngle(Vector3 other, PlaneGPU plane)
        {
            Vector3 a = this - plane.Normal * Dot(this, plane.Normal);
            Vector3 b = other - plane.Normal * Dot(other, plane.Normal);
            float angle = XMath.Atan2(Dot(Cross(a, b), plane.Normal), Dot(a, b));
            return angle < 0 ? angle + 2 * XMath.PI : angle;
        }
    }

    /// <summary>Integer cell offset in a 3D grid.</summary>
    public struct int3
    {
        public int X;
        public int Y;
        public int Z;

        public int3(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}

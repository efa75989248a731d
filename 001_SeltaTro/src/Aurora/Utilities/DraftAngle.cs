/*
 * Colours mesh vertices by draft angle against a pull direction given by a plane's normal.
 * ComputeDraftAngle measures, in degrees, how far each vertex normal is from perpendicular to that
 * direction. ComputeGradient turns those angles into a blue-cyan-green-yellow-red ramp, with red
 * above the allowed angle. Each has one overload limited to the vertices in searchList, which
 * leaves other entries at zero or the default Color, and one that covers every vertex.
 */
namespace Aurora.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading.Tasks;
    using Rhino.Geometry;

    public class DraftAngle
    {
        public static float[] ComputeDraftAngle(Mesh m, Plane plane, double angle, List<int> searchList)
        {
            // The array is sized to the whole vertex count so searchList entries can index it
            // directly.
            float[] dA = new float[m.Vertices.Count];
            Vector3d pVec = new Vector3d();
            pVec = plane.Normal;
            Parallel.For(0, searchList.Count, (int i) =>
            {
                Point3d pt1 = m.Vertices[searchList[i]];
                Vector3d norm = m.Normals[searchList[i]];
                // The plane's x axis is the pull direction and its y axis leans toward the normal,
                // so VectorAngle measures the angle between them within that plane.
                Plane cplane = new Plane(pt1, pVec, norm);
                // Degrees minus 90, made absolute: a normal perpendicular to the pull direction
                // gives 0, a parallel one gives 90, and normals at 85° or 95° both give 5.
                float cangle = (float)Math.Abs((float)Vector3d.VectorAngle(pVec, norm, cplane) * 180 / Math.PI - 90);
                dA[searchList[i]] = cangle;
            });
            return dA;
        }

        public static float[] ComputeDraftAngle(Mesh m, Plane plane, double angle)
        {
            float[] dA = new float[m.Vertices.Count];
            Vector3d pVec = new Vector3d();
            pVec = plane.Normal;
            Parallel.For(0, m.Vertices.Count, (int i) =>
            {
                Point3d pt1 = m.Vertices[i];
                Vector3d norm = m.Normals[i];
                Plane cplane = new Plane(pt1, pVec, norm);
                float cangle = (float)Math.Abs((float)Vector3d.VectorAngle(pVec, norm, cplane) * 180 / Math.PI - 90);
                dA[i] = cangle;
            });
            return dA;
        }

        public static Color[] ComputeGradient(float[] dA, double angle, double minA, List<int> searchList)
        {
            Color[] cols = new Color[dA.Length];
            Parallel.For(0, searchList.Count, (int i) =>
            {
                // Access each vertex in the list
                double a = dA[searchList[i]];
                // Blue is the starting colour, and it stays for angles at or below minA.
                cols[searchList[i]] = Color.Blue;
                if (a > angle)
                { // Overdraft
                    Color tCol = Color.Red;
                    cols[searchList[i]] = tCol;
                }
                else if (a > minA)
                {
                    // The span above minA splits into four bands of width c = angle/4, ending at
                    // minA + c, minA + 2c, minA + 3c and angle, and each band ramps one channel.
                    // The tests are strict, so a value exactly on a boundary such as minA + c
                    // matches no band and stays blue.
                    double c = angle / 4;
                    if ((a > minA) && (a < (minA + (angle - (c * 3)))))
                    {
                        // With angle 8 and minA 0 (c = 2), a = 1 gives b = 127.5, which
                        // Convert.ToInt32 rounds to even as 128, so the colour is (0,128,255).
                        int b = Convert.ToInt32((255.0 / c) * (a - minA));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        Color tCol = Color.FromArgb(0, b, 255);
                        cols[searchList[i]] = tCol;
                    }
                    else if ((a > (minA + (angle - (c * 3)))) && (a < (minA + (angle - (c * 2)))))
                    {
                        // Second band, cyan to green: blue falls as b rises. With angle 8 and minA
                        // 0, a = 3 gives b = 128 and the colour (0,255,127).
                        int b = Convert.ToInt32((255.0 / c) * (a - (minA + (c * 1))));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        Color tCol = Color.FromArgb(0, 255, 255 - b);
                        cols[searchList[i]] = tCol;
                    }
                    else if ((a > (minA + (angle - (c * 2)))) && (a < (minA + (angle - (c * 1)))))
                    {
                        int b = Convert.ToInt32((255.0 / c) * (a - (minA + (c * 2))));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        // Third band, green to yellow: red rises.
                        Color tCol = Color.FromArgb(b, 255, 0);
                        cols[searchList[i]] = tCol;
                    }
                    else if ((a > (minA + (angle - (c * 1)))) && (a < angle))
                    {
                        int b = Convert.ToInt32((255.0 / c) * (a - (minA + (c * 3))));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        // Fourth band, yellow to red: green falls toward the red used above angle.
                        Color tCol = Color.FromArgb(255, 255 - b, 0);
                        cols[searchList[i]] = tCol;
                    }
                }
            });
            return cols;
        }

        public static Color[] ComputeGradient(float[] dA, double angle, double minA)
        {
            Color[] cols = new Color[dA.Length];
            Parallel.For(0, dA.Length, (int i) =>
            {
                // Access each vertex in the list
                double a = dA[i];
                // Same colour mapping as the searchList overload, applied to every entry of dA.
                cols[i] = Color.Blue;
                if (a > angle)
                { // Overdraft
                    Color tCol = Color.Red;
                    cols[i] = tCol;
                }
                else if (a > minA)
                {
                    double c = angle / 4;
                    if ((a > minA) && (a < (minA + (angle - (c * 3)))))
                    {
                        int b = Convert.ToInt32((255.0 / c) * (a - minA));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        Color tCol = Color.FromArgb(0, b, 255);
                        cols[i] = tCol;
                    }
                    else if ((a > (minA + (angle - (c * 3)))) && (a < (minA + (angle - (c * 2)))))
                    {
                        int b = Convert.ToInt32((255.0 / c) * (a - (minA + (c * 1))));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        Color tCol = Color.FromArgb(0, 255, 255 - b);
                        cols[i] = tCol;
                    }
                    else if ((a > (minA + (angle - (c * 2)))) && (a < (minA + (angle - (c * 1)))))
                    {
                        int b = Convert.ToInt32((255.0 / c) * (a - (minA + (c * 2))));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        Color tCol = Color.FromArgb(b, 255, 0);
                        cols[i] = tCol;
                    }
                    else if ((a > (minA + (angle - (c * 1)))) && (a < angle))
                    {
                        int b = Convert.ToInt32((255.0 / c) * (a - (minA + (c * 3))));
                        if (b > 255)
                        {
                            b = 255;
                        }

                        Color tCol = Color.FromArgb(255, 255 - b, 0);
                        cols[i] = tCol;
                    }
                }
            });
            return cols;
        }
    }
}

using System;
using PainterlyExpansion.PainterlyTypes;

namespace PainterlyExpansion.Utilities
{
    public class Analysis
    {
        /// <summary>
        /// Averages the angle between this vertex's normal and each neighbour's normal, then maps
        /// it to a 0..1 curvature. The result is stored in curvature[index] and returned. An index
        /// past the last vertex returns -1 and writes nothing.
        /// </summary>
        public static float CalculateCurvature(int index, Vector3[] verts, Vector3[] normals, VertexTopology vertexTopology, float[] curvature)
        {
            if (index >= verts.Length)
            {
                return -1;
            }
            Vector3 point = verts[index]; // 3d Position of the vertex

            Vector3 normal = normals[index]; // Normal of the vertex
            int valence = vertexTopology.Count[index];
            // Sized for at most 16 neighbours; a larger valence would overrun it.
            Vector3[] nNormals = new Vector3[16]; // Normals of the neighbouring vertices
            float theta = 0.0f;
            for (int i = 0; i < valence; i++) // For all connected vertices
            {
                if (vertexTopology.ConnectedVertices[index, i] != -1) // If the connected vertex is a valid vertex - hasn't been collapsed
                {
                    nNormals[i] = normals[vertexTopology.ConnectedVertices[index, i]]; // Normal vector stored at every neighbouring vertex
                    Vector3 axis = Vector3.Cross(normal, nNormals[i]);
                    PlaneGPU plane = new PlaneGPU(point, axis);
                    float angle = normal.VectorAngle(nNormals[i], plane);
                    // Near-zero angles are skipped, but they still count in the valence divisor,
                    // as do -1 neighbours.
                    if (angle > 1e-5f)
                        theta += angle / valence;
                }
            }
            // The degree conversion and the 1/180 cancel, leaving sqrt(theta)/π; a theta of 0.25
            // gives 0.5/π ≈ 0.159.
            float theta_out = (float)(MathGPU.Sqrt(theta) * (180 / Math.PI) / 180); // Converted to degrees and scaled by 1/180
            // Values at or under 0.001 become 0 and values over 1 are clamped, so the stored value
            // stays in [0, 1].
            if (theta_out > 0.001)
            {
                if (theta_out > 1.0f)
                    curvature[index] = 1.0f;
                else
                    curvature[index] = theta_out;
            }
            else
            {
                curvature[index] = 0;
            }
            return curvature[index];
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plankton;
using PlanktonGh;
using Rhino.Geometry;

namespace Aurora
{
    /// <summary>
    /// "Polish Behaviour": pulls the painted faces toward developable, piecewise-flat patches.
    /// CalculateEnergy gives each active face a target normal, the mean of its own normal and those
    /// of the neighbouring faces within the crease angle (weighted by how closely they agree, so
    /// creases stay sharp). PlanarizeMesh then moves each painted vertex toward the planes through its
    /// faces' centres with the target normals.
    /// </summary>
    public class Developability
    {
        public Vector3d[] TargetNormals;
        Point3d[] centres;
        bool[] measured;
        float strength;

        /// <summary>
        /// creaseAngle (radians): neighbours turned further are not blended; weight: how strongly
        /// vertices are moved later; sharpness: exponent on the neighbours' agreement; iterations:
        /// blending rounds.
        /// </summary>
        public void CalculateEnergy(Mesh mesh, Vector3f[] faceNormals, float creaseAngle, float weight, float sharpness, int iterations,
            int[,] adjacentFaces, int[,] faceVerts, int[] activeFaces)
        {
            int faceCount = faceNormals.Length;
            strength = weight;
            centres = new Point3d[faceCount];
            measured = new bool[faceCount];
            var targets = new Vector3d[faceCount];
            for (int f = 0; f < faceCount; f++) targets[f] = faceNormals[f];
            foreach (int f in activeFaces)
            {
                measured[f] = true;
                centres[f] = (new Point3d(mesh.Vertices[faceVerts[f, 0]]) + mesh.Vertices[faceVerts[f, 1]] + mesh.Vertices[faceVerts[f, 2]]) / 3.0;
            }

            double cosLimit = Math.Cos(creaseAngle);
            for (int it = 0; it < iterations; it++)
            {
                var next = (Vector3d[])targets.Clone();
                Parallel.For(0, activeFaces.Length, k =>
                {
                    int f = activeFaces[k];
                    Vector3d sum = targets[f];
                    for (int j = 0; j < adjacentFaces.GetLength(1); j++)
                    {
                        int g = adjacentFaces[f, j];
                        if (g < 0 || g >= faceCount) continue;
                        double agree = targets[f] * targets[g];
                        if (agree < cosLimit) continue;
                        sum += targets[g] * Math.Pow(Math.Max(agree, 0), sharpness);
                    }
                    double length = sum.Length;
                    if (length > 0) next[f] = sum / length;
                });
                targets = next;
            }
            TargetNormals = targets;
        }

        /// <summary>
        /// Moves each listed vertex with activity toward the target planes of its faces (the mean of its
        /// offsets to them), scaled by the weight and its activity, and faded near the border when
        /// activeEdge is set. Offsets are taken before any vertex moves. Returns the moved mesh.
        /// </summary>
        public PlanktonMesh PlanarizeMesh(Mesh mesh, PlanktonMesh pMesh, Vector3f[] faceNormals, bool activeEdge, double borderDist,
            List<double> edgeRange, int[,] vertexFaces, int[] searchIdx, float[] activeRange)
        {
            if (TargetNormals == null) return pMesh;
            var moves = new Vector3d[searchIdx.Length];
            Parallel.For(0, searchIdx.Length, k =>
            {
                int v = searchIdx[k];
                if (activeRange[v] <= 0) return;
                Point3d p = pMesh.Vertices[v].ToPoint3d();
                Vector3d sum = Vector3d.Zero;
                int count = 0;
                for (int j = 0; j < vertexFaces.GetLength(1); j++)
                {
                    int f = vertexFaces[v, j];
                    if (f < 0) break;
                    if (f >= TargetNormals.Length || !measured[f]) continue;
                    Vector3d t = TargetNormals[f];
                    sum -= t * ((p - centres[f]) * t);
                    count++;
                }
                if (count == 0) return;
                Vector3d move = sum / count * (strength * activeRange[v]);
                if (activeEdge && borderDist > 0) move *= Math.Min(edgeRange[v], borderDist) / borderDist;
                moves[k] = move;
            });
            for (int k = 0; k < searchIdx.Length; k++)
                if (moves[k].IsValid && moves[k] != Vector3d.Zero) pMesh.Vertices.MoveVertex(searchIdx[k], moves[k]);
            return pMesh;
        }
    }
}

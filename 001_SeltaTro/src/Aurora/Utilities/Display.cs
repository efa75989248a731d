/*
 * Builds display lines for a mesh's sharp edges, meaning edges whose two adjacent faces meet at an
 * angle of at least tolRad radians. It uses precomputed edge-to-face and edge-to-vertex tables
 * indexed by topology edge. One overload fills a new array for every edge; the other revisits only
 * the listed edges and rewrites them in the array it is given.
 */
namespace Aurora.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Grasshopper.Kernel.Types;
    using Rhino.Geometry;
    using Rhino.Geometry.Collections;

    public class Display
    {
        public static Line[] CalculateSharpEdges(Mesh mesh, int[,] topoFaces, int[,] topoVerts, double tolRad)
        {
            MeshTopologyEdgeList edgeList = mesh.TopologyEdges;
            MeshFaceNormalList faceNorms = mesh.FaceNormals;
            MeshVertexList verts = mesh.Vertices;
            Line[] _lines = new Line[edgeList.Count];
            _ = Parallel.For(0, edgeList.Count, (int ei) =>
                                {
                                    // Edges whose first face entry is -1 are skipped and keep the
                                    // default Line. Faces meeting at 90° give about 1.57, which
                                    // meets a tolRad of 0.785 and produces a line; coplanar faces
                                    // give 0.
                                    if (topoFaces[ei, 0] != -1)
                                    {
                                        Vector3d face1Norm = faceNorms[topoFaces[ei, 0]];
                                        Vector3d face2Norm = faceNorms[topoFaces[ei, 1]];
                                        double angle = Vector3d.VectorAngle(face1Norm, face2Norm);
                                        if (angle >= tolRad)
                                        {
                                            Point3d start = verts[topoVerts[ei, 0]];
                                            Point3d end = verts[topoVerts[ei, 1]];
                                            _lines[ei] = new Line(start, end);
                                        }
                                    }
                                });
            return _lines;
        }

        public static Line[] CalculateSharpEdges(Mesh mesh, Line[] lines, int[,] topoFaces, int[,] topoVerts, List<int> activeEdges, double tolRad)
        {
            MeshFaceNormalList faceNorms = mesh.FaceNormals;
            MeshVertexList verts = mesh.Vertices;
            // This is the passed array itself, so the caller's lines change in place and the same
            // array is returned.
            Line[] _lines = lines;
            _ = Parallel.For(0, activeEdges.Count,
                   (int i) =>
            {
                int ei = activeEdges[i];
                if (topoFaces[ei, 0] != -1)
                {
                    Vector3d face1Norm = faceNorms[topoFaces[ei, 0]];
                    Vector3d face2Norm = faceNorms[topoFaces[ei, 1]];
                    double angle = Vector3d.VectorAngle(face1Norm, face2Norm);
                    if (angle >= tolRad)
                    {
                        Point3d start = verts[topoVerts[ei, 0]];
                        Point3d end = verts[topoVerts[ei, 1]];
                        _lines[ei] = new Line(start, end);
                    }
                    else
                    {
                        // Resetting to the default Line removes a line left from an earlier call
                        // once the edge is no longer sharp.
                        _lines[ei] = new Line();
                    }
                }
            });
            return _lines;
        }
    }
}

// Stand-in for RhinoCommon's MeshUnsafeLock. Rhino3dm keeps its mesh arrays in native memory it does not
// hand out, so the lock hands out pinned copies and writes the changed entries back on Dispose.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public sealed unsafe class MeshUnsafeLock : IDisposable
    {
        /// <summary>The lock held on each mesh's face list, for AdjustFaceForWelding.</summary>
        internal static readonly ConditionalWeakTable<MeshFaceList, MeshUnsafeLock> Active = new ConditionalWeakTable<MeshFaceList, MeshUnsafeLock>();

        readonly Mesh _mesh;
        readonly bool _writable;
        internal readonly Point3f[] Original, Vertices;
        internal readonly Vector3f[] FaceNormals, Normals;
        readonly Vector3f[] _faceNormals0, _normals0;
        GCHandle _hv, _hf, _hn;

        internal MeshUnsafeLock(Mesh mesh, bool writable)
        {
            _mesh = mesh;
            _writable = writable;
            if (mesh.FaceNormals.Count != mesh.Faces.Count) mesh.FaceNormals.ComputeFaceNormals();
            if (mesh.Normals.Count != mesh.Vertices.Count) mesh.Normals.ComputeNormals();
            Original = new Point3f[mesh.Vertices.Count];
            for (int i = 0; i < Original.Length; i++) Original[i] = mesh.Vertices[i];
            _faceNormals0 = new Vector3f[mesh.FaceNormals.Count];
            for (int i = 0; i < _faceNormals0.Length; i++) _faceNormals0[i] = mesh.FaceNormals[i];
            _normals0 = new Vector3f[mesh.Normals.Count];
            for (int i = 0; i < _normals0.Length; i++) _normals0[i] = mesh.Normals[i];
            Vertices = (Point3f[])Original.Clone();
            FaceNormals = (Vector3f[])_faceNormals0.Clone();
            Normals = (Vector3f[])_normals0.Clone();
            _hv = GCHandle.Alloc(Vertices, GCHandleType.Pinned);
            _hf = GCHandle.Alloc(FaceNormals, GCHandleType.Pinned);
            _hn = GCHandle.Alloc(Normals, GCHandleType.Pinned);
            Active.Remove(mesh.Faces);
            Active.Add(mesh.Faces, this);
        }

        /// <summary>
        /// Unlike RhinoCommon, where this pointer reaches the mesh's own memory, writes through it
        /// reach the mesh only when a writable lock is disposed, and until then the mesh still
        /// reads its old values.
        /// </summary>
        public Point3f* VertexPoint3fArray(out int length)
        {
            length = Vertices.Length;
            return (Point3f*)_hv.AddrOfPinnedObject();
        }

        public Vector3f* FaceNormalsArray(ref int length)
        {
            length = FaceNormals.Length;
            return (Vector3f*)_hf.AddrOfPinnedObject();
        }

        public Vector3f* NormalVector3fArray(out int length)
        {
            length = Normals.Length;
            return (Vector3f*)_hn.AddrOfPinnedObject();
        }

        public void Dispose()
        {
            if (!_hv.IsAllocated) return;
            if (_writable)
            {
                for (int i = 0; i < Vertices.Length; i++)
                    if (Vertices[i] != Original[i]) _mesh.Vertices.SetVertex(i, Vertices[i]);
                for (int i = 0; i < FaceNormals.Length; i++)
                    if (FaceNormals[i] != _faceNormals0[i]) _mesh.FaceNormals.SetFaceNormal(i, FaceNormals[i]);
                for (int i = 0; i < Normals.Length; i++)
                    if (Normals[i] != _normals0[i]) _mesh.Normals.SetNormal(i, Normals[i]);
            }
            _hv.Free();
            _hf.Free();
            _hn.Free();
            Active.Remove(_mesh.Faces);
        }
    }
}

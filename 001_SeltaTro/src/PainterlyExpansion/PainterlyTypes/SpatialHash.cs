using System;
using System.Collections.Generic;
using Plankton;
using PlanktonGh;

namespace PainterlyExpansion.PainterlyTypes
{
    /// <summary>
    /// Uniform-grid spatial hash over mesh vertices. Each vertex's cell is hashed to a key below the
    /// vertex count; Indices lists the vertices sorted by key, HashKey the matching keys, and
    /// StartIndices[key] the first position of that key in Indices (-1 when no vertex has it). The
    /// kernels in PainterlyKernelCluster build and read the same layout on the device.
    /// </summary>
    public class SpatialHash
    {
        public int[] Indices;
        public int[] HashKey;
        public int[] StartIndices;
        public float CellSize;
        public Vector3 MinBounds;

        public static int3 Cell(Vector3 p, Vector3 min, float cellSize) =>
            new int3((int)Math.Floor((p.X - min.X) / cellSize), (int)Math.Floor((p.Y - min.Y) / cellSize), (int)Math.Floor((p.Z - min.Z) / cellSize));

        /// <summary>Hash of a cell, in 0 .. count-1. Kernels call it too, so it keeps to integer arithmetic.</summary>
        public static int HashCell(int x, int y, int z, int count)
        {
            int h = (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
            h %= count;
            return h < 0 ? h + count : h;
        }

        public void CreateSpatialHash(PlanktonMesh mesh, Vector3 min, float cellSize, int count)
        {
            CellSize = cellSize;
            MinBounds = min;
            Indices = new int[count];
            HashKey = new int[count];
            StartIndices = new int[count];
            for (int i = 0; i < count; i++)
            {
                int3 c = Cell(new Vector3(mesh.Vertices[i].ToPoint3f()), min, cellSize);
                Indices[i] = i;
                HashKey[i] = HashCell(c.X, c.Y, c.Z, count);
                StartIndices[i] = -1;
            }
            Array.Sort(HashKey, Indices);
            for (int i = count - 1; i >= 0; i--)
                StartIndices[HashKey[i]] = i;
        }

        public static List<int> SearchHashGrid(PlanktonMesh mesh, SpatialHash hash, Vector3 p, Vector3 min, float cellSize, int count, int3[] offsets) =>
            SearchHashGrid(mesh, hash, p, -1, min, cellSize, count, offsets);

        /// <summary>
        /// The vertices within cellSize of p, found in p's cell and the cells at the given offsets;
        /// selfIndex is left out.
        /// </summary>
        public static List<int> SearchHashGrid(PlanktonMesh mesh, SpatialHash hash, Vector3 p, int selfIndex, Vector3 min, float cellSize, int count, int3[] offsets)
        {
            var found = new List<int>();
            var seenKeys = new HashSet<int>();
            int3 c = Cell(p, min, cellSize);
            foreach (int3 o in offsets)
            {
                int key = HashCell(c.X + o.X, c.Y + o.Y, c.Z + o.Z, count);
                if (!seenKeys.Add(key)) continue;
                for (int j = hash.StartIndices[key]; j >= 0 && j < count && hash.HashKey[j] == key; j++)
                {
                    int v = hash.Indices[j];
                    if (v != selfIndex && Vector3.Distance(new Vector3(mesh.Vertices[v].ToPoint3f()), p) <= cellSize)
                        found.Add(v);
                }
            }
            return found;
        }
    }
}

/*
 * Computes a motion vector for each active mesh vertex that pushes crowded vertices apart, using a
 * sparse GPU grid that stores only 4x4x4-cell bricks near those vertices. InitializeFromVertices
 * fills Config, which Step needs for its cell size and origin. Step copies the active indices and
 * all positions to the CPU and lists the bricks: active ones first, then halo bricks. It builds an
 * open-addressed hash table from brick key to slot and uploads it. It then runs splat, pressure,
 * the blur passes and forces in that order. The brick list and active count are kept after Step so
 * BuildDebugWireBoxes can draw them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ILGPU;
using ILGPU.Algorithms;
using ILGPU.Runtime;
using PainterlyExpansion.PainterlyTypes;

namespace PainterlyExpansion.PainterlyGPU
{
    /// <summary>
    /// Sparse Eulerian expansion ("Sparse Eulerian" search). Space is cut into cells of
    /// Config.CellSize, grouped in bricks of 4x4x4 cells; only the bricks holding active vertices
    /// (active set) and a halo of HaloDilations cells around them (solve set) are stored. Each step
    /// counts the mesh vertices per cell, turns the excess over TargetCountPerCell into pressure,
    /// blurs it BlurIterations times, and gives every active vertex the force down the pressure
    /// gradient (plus a push out of its own cell) as its motion vector, with weight 1.
    /// </summary>
    public class EulerianExpansionSparseSolver
    {
        /// <summary>
        /// A cell's index inside its brick is (lx*B + ly)*B + lz, so each brick owns 64 consecutive
        /// cells.
        /// </summary>
        const int B = 4, CellsPerBrick = B * B * B;

        readonly Accelerator accelerator;
        public EulerianSparseGridConfig Config;
        /// <summary>
        /// Step sets LastOverflowed and the three counts; the counts are set before the overflow
        /// check, so they still report sizes when a step overflows.
        /// </summary>
        public bool LastOverflowed;
        public int LastBrickCount, LastActiveBrickCount, LastSolveBrickCount;

        /// <summary>
        /// A brick's position in this list is its slot, so brick b owns cells b*64 to b*64+63.
        /// </summary>
        List<(int x, int y, int z)> _bricks = new List<(int x, int y, int z)>();
        /// <summary>
        /// The number of leading entries of _bricks that hold active vertices.
        /// </summary>
        int _activeBricks;

        readonly Action<Index1D, ArrayView<Vector3>, ArrayView<long>, ArrayView<int>, ArrayView<float>, EulerianSparseGridConfig> splat;
        readonly Action<Index1D, ArrayView<float>, ArrayView<float>, EulerianSparseGridConfig> pressure;
        readonly Action<Index1D, ArrayView<float>, ArrayView<float>, ArrayView<int>, ArrayView<long>, ArrayView<int>> blur;
        readonly Action<Index1D, ArrayView<Vector3>, ArrayView<int>, ArrayView<float>, ArrayView<long>, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>, EulerianSparseGridConfig> forces;

        public EulerianExpansionSparseSolver(Accelerator accelerator)
        {
            this.accelerator = accelerator;
            // Each kernel is loaded once here, and Step reuses it on every call.
            splat = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<Vector3>, ArrayView<long>, ArrayView<int>, ArrayView<float>, EulerianSparseGridConfig>(Splat);
            pressure = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<float>, ArrayView<float>, EulerianSparseGridConfig>(Pressure);
            blur = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<float>, ArrayView<float>, ArrayView<int>, ArrayView<long>, ArrayView<int>>(Blur);
            forces = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<Vector3>, ArrayView<int>, ArrayView<float>, ArrayView<long>, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>, EulerianSparseGridConfig>(Forces);
        }

        /// <summary>Sets the grid up around the given vertices (the origin is their minimum corner).</summary>
        public void InitializeFromVertices(Vector3[] vertices, float cellSize, int boundaryThickness, float targetCountPerCell = 0.15f,
            float pressureGain = 6.1f, float gradientGain = 25.1f, float vertexStrength = 0.75f, int blurIterations = 8,
            float activeThreshold = 0f, int maxBricks = 262144, int hashCapacity = 1048576)
        {
            var origin = new Vector3(0, 0, 0);
            // A null or empty array leaves the origin at zero. Vertices that later move below the
            // origin get negative cell coordinates, which is why every cell lookup floors.
            if (vertices != null && vertices.Length > 0)
                origin = new Vector3(vertices.Min(v => v.X), vertices.Min(v => v.Y), vertices.Min(v => v.Z));
            Config = new EulerianSparseGridConfig
            {
                Origin = origin,
                CellSize = cellSize,
                InvCellSize = 1f / cellSize,
                TargetCountPerCell = targetCountPerCell,
                PressureGain = pressureGain,
                GradientGain = gradientGain,
                VertexStrength = vertexStrength,
                BlurIterations = blurIterations,
                HaloDilations = boundaryThickness,
                ActiveThreshold = activeThreshold,
                maxBricks = maxBricks,
                hashCapacity = hashCapacity
            };
            // Drops the previous brick list, so the debug boxes draw nothing until the next Step.
            _bricks.Clear();
            _activeBricks = 0;
        }

        /// <summary>
        /// Packs the low 21 bits of each brick coordinate into bits 42-62, 21-41 and 0-20. Bit 63
        /// stays clear, so a key is never negative and -1 can mark an empty slot. A negative
        /// coordinate such as -1 becomes 0x1FFFFF.
        /// </summary>
        static long Key(int x, int y, int z) => ((long)(x & 0x1FFFFF) << 42) | ((long)(y & 0x1FFFFF) << 21) | (long)(z & 0x1FFFFF);

        /// <summary>
        /// Multiplies the key by a 64-bit constant, with wrap-around, keeps the bits above 40, then
        /// masks. Capacity must be a power of two for the mask to act as a modulo.
        /// </summary>
        static int HashSlot(long key, int capacity) => (int)(((ulong)key * 0x9E3779B97F4A7C15UL) >> 40) & (capacity - 1);

        /// <summary>The index of the cell (x, y, z) in the cell arrays, or -1 when its brick is not stored.</summary>
        static int CellIndex(int x, int y, int z, ArrayView<long> keys, ArrayView<int> slots)
        {
            // Floor division sends negative cells to the lower brick: cell -1 lands in brick -1,
            // where integer division would give 0.
            int bx = (int)XMath.Floor(x / (float)B), by = (int)XMath.Floor(y / (float)B), bz = (int)XMath.Floor(z / (float)B);
            long key = Key(bx, by, bz);
            int capacity = (int)keys.Length;
            // Uses linear probing with wrap-around. An empty slot ends the search because entries
            // are never removed, and probing stops after capacity slots.
            for (int probe = 0, s = HashSlot(key, capacity); probe < capacity; probe++, s = (s + 1) & (capacity - 1))
            {
                if (keys[s] == -1) return -1;
                // For example, cell (5,2,9) lies in brick (1,0,2) at local offset (1,2,1), so its
                // index is slot*64 + (1*4+2)*4 + 1 = slot*64 + 25.
                if (keys[s] == key) return slots[s] * CellsPerBrick + ((x - bx * B) * B + (y - by * B)) * B + (z - bz * B);
            }
            return -1;
        }

        static int CellOf(float v, float origin, float invCell) => (int)XMath.Floor((v - origin) * invCell);

        /// <summary>
        /// Runs one thread per mesh vertex, not only the active ones, and counts each vertex into
        /// its cell atomically. Vertices whose brick is not stored are ignored.
        /// </summary>
        static void Splat(Index1D i, ArrayView<Vector3> verts, ArrayView<long> keys, ArrayView<int> slots, ArrayView<float> density, EulerianSparseGridConfig c)
        {
            Vector3 p = verts[i];
            int cell = CellIndex(CellOf(p.X, c.Origin.X, c.InvCellSize), CellOf(p.Y, c.Origin.Y, c.InvCellSize), CellOf(p.Z, c.Origin.Z, c.InvCellSize), keys, slots);
            if (cell >= 0) Atomic.Add(ref density[cell], 1f);
        }

        static void Pressure(Index1D i, ArrayView<float> density, ArrayView<float> pressureOut, EulerianSparseGridConfig c)
        {
            float d = density[i];
            // With the defaults, a cell holding 3 vertices gets 6.1*(3-0.15) = 17.385. A cell
            // below ActiveThreshold, or at or under the target, gets 0.
            pressureOut[i] = d < c.ActiveThreshold ? 0f : c.PressureGain * XMath.Max(0f, d - c.TargetCountPerCell);
        }

        /// <summary>Each cell becomes the mean of itself and its six neighbours (missing ones count as 0).</summary>
        static void Blur(Index1D i, ArrayView<float> source, ArrayView<float> target, ArrayView<int> brickCoords, ArrayView<long> keys, ArrayView<int> slots)
        {
            // Inverts CellIndex's local layout. For example, i = 89 is brick 1, local 25, which
            // gives local offset (25/16, (25/4)%4, 25%4) = (1,2,1).
            int brick = i / CellsPerBrick, local = i % CellsPerBrick;
            int x = brickCoords[brick * 3] * B + local / (B * B), y = brickCoords[brick * 3 + 1] * B + (local / B) % B, z = brickCoords[brick * 3 + 2] * B + local % B;
            float sum = source[i];
            for (int axis = 0; axis < 3; axis++)
                for (int sign = -1; sign <= 1; sign += 2)
                {
                    int n = CellIndex(x + (axis == 0 ? sign : 0), y + (axis == 1 ? sign : 0), z + (axis == 2 ? sign : 0), keys, slots);
                    if (n >= 0) sum += source[n];
                }
            // The divisor stays 7 even when neighbours are missing, so cells at the edge of the
            // solve set lose pressure on each pass.
            target[i] = sum / 7f;
        }

        static float PressureAt(int x, int y, int z, ArrayView<float> p, ArrayView<long> keys, ArrayView<int> slots)
        {
            int cell = CellIndex(x, y, z, keys, slots);
            return cell >= 0 ? p[cell] : 0f;
        }

        /// <summary>
        /// Runs one thread per active vertex. The gradient is a central difference of the blurred
        /// pressure over the neighbouring cells, with unstored cells read as 0.
        /// </summary>
        static void Forces(Index1D i, ArrayView<Vector3> verts, ArrayView<int> search, ArrayView<float> p, ArrayView<long> keys, ArrayView<int> slots,
            ArrayView<Vector3> motion, ArrayView<float> weights, EulerianSparseGridConfig c)
        {
            int v = search[i];
            Vector3 pos = verts[v];
            int x = CellOf(pos.X, c.Origin.X, c.InvCellSize), y = CellOf(pos.Y, c.Origin.Y, c.InvCellSize), z = CellOf(pos.Z, c.Origin.Z, c.InvCellSize);
            var gradient = new Vector3(
                PressureAt(x + 1, y, z, p, keys, slots) - PressureAt(x - 1, y, z, p, keys, slots),
                PressureAt(x, y + 1, z, p, keys, slots) - PressureAt(x, y - 1, z, p, keys, slots),
                PressureAt(x, y, z + 1, p, keys, slots) - PressureAt(x, y, z - 1, p, keys, slots)) * (0.5f * c.InvCellSize);
            // The centre of the vertex's cell in world space; the second term pushes the vertex
            // away from it.
            var centre = new Vector3((x + 0.5f) * c.CellSize + c.Origin.X, (y + 0.5f) * c.CellSize + c.Origin.Y, (z + 0.5f) * c.CellSize + c.Origin.Z);
            // For example, with neighbour pressures 4 and 2 along x and CellSize 0.5, the gradient
            // x is (4-2)*0.5*2 = 2, so the x force is -25.1*2 = -50.2, plus the push out of the
            // cell scaled by the cell's own pressure.
            Vector3 force = gradient * -c.GradientGain + (pos - centre) * (c.VertexStrength * PressureAt(x, y, z, p, keys, slots) * c.InvCellSize);
            // This is an assignment, so it replaces whatever was already in the motion and weight
            // entries of these vertices.
            motion[v] = force;
            weights[v] = force.Length > 0 ? 1f : 0f;
        }

        /// <summary>One solve over the bricks around the n active vertices in search; writes their motion vectors.</summary>
        public void Step(Aurora.PainterlyTypes.PainterlyMesh mesh, ArrayView<int> search, int n)
        {
            // Reset first so an early return without overflow reads as false.
            LastOverflowed = false;
            float inv = 1f / Config.CellSize;
            // Copies every vertex position to the CPU each step to find the active bricks.
            Vector3[] verts = mesh.deviceVerts.GetAsArray1D();
            var active = new int[n];
            if (n > 0) search.SubView(0, n).CopyToCPU(active);

            // Active bricks, then the solve set: the active bricks grown by the halo.
            var activeSet = new HashSet<(int, int, int)>();
            // Floors the cell first, then floors again after dividing by B, which matches
            // CellIndex on the GPU.
            foreach (int v in active)
                activeSet.Add(((int)Math.Floor(Math.Floor((verts[v].X - Config.Origin.X) * inv) / B),
                               (int)Math.Floor(Math.Floor((verts[v].Y - Config.Origin.Y) * inv) / B),
                               (int)Math.Floor(Math.Floor((verts[v].Z - Config.Origin.Z) * inv) / B)));
            // The halo in bricks is HaloDilations cells rounded up to whole bricks, at least 1.
            // For example, 0 gives 1, 5 gives 2 and 8 gives 2.
            int halo = Math.Max(1, (Config.HaloDilations + B - 1) / B);
            var solveSet = new HashSet<(int, int, int)>(activeSet);
            // Each active brick adds the (2h+1)^3 bricks around it; for example, h = 1 gives 27
            // for an isolated brick.
            foreach (var (x, y, z) in activeSet)
                for (int dx = -halo; dx <= halo; dx++)
                    for (int dy = -halo; dy <= halo; dy++)
                        for (int dz = -halo; dz <= halo; dz++)
                            solveSet.Add((x + dx, y + dy, z + dz));
            // Putting active bricks first lets the debug drawing tell them apart by index alone.
            _bricks = activeSet.Concat(solveSet.Except(activeSet)).ToList();
            _activeBricks = activeSet.Count;
            LastActiveBrickCount = activeSet.Count;
            LastSolveBrickCount = solveSet.Count;
            LastBrickCount = _bricks.Count;
            // With no active vertices nothing runs, and the mesh's motion vectors are left as they
            // were.
            if (_bricks.Count == 0) return;
            // Capacity is the smallest power of two at least twice the brick count, which keeps
            // the table at most half full. For example, 27 bricks give 64 slots.
            int capacity = 1;
            while (capacity < 2 * _bricks.Count) capacity <<= 1;
            // On overflow Step returns without writing any motion, so callers must check
            // LastOverflowed.
            if (_bricks.Count > Config.maxBricks || capacity > Config.hashCapacity)
            {
                LastOverflowed = true;
                return;
            }

            // Open-addressed table from brick key to brick slot, as the kernels probe it.
            var keys = Enumerable.Repeat(-1L, capacity).ToArray();
            var slots = new int[capacity];
            var coords = new int[_bricks.Count * 3];
            // Insertion uses the same hash and probe order as CellIndex, so the kernels find each
            // brick. Bricks come from a set, so no key repeats, and the half-empty table ensures
            // the probe loop finds a free slot.
            for (int b = 0; b < _bricks.Count; b++)
            {
                var (x, y, z) = _bricks[b];
                coords[b * 3] = x; coords[b * 3 + 1] = y; coords[b * 3 + 2] = z;
                long key = Key(x, y, z);
                int s = HashSlot(key, capacity);
                while (keys[s] != -1) s = (s + 1) & (capacity - 1);
                keys[s] = key;
                slots[s] = b;
            }

            // One thread per stored cell for the pressure and blur passes.
            int cells = _bricks.Count * CellsPerBrick;
            // All device buffers are disposed at the end of the step, so no grid state persists on
            // the device between steps.
            using (var dKeys = accelerator.Allocate1D(keys))
            using (var dSlots = accelerator.Allocate1D(slots))
            using (var dCoords = accelerator.Allocate1D(coords))
            using (var grid = new EulerianGridBuffers(accelerator, CellsPerBrick, _bricks.Count, 1))
            {
                var density = grid.CellDensityBuffer;
                // Zeroed because Splat only adds to it.
                density.MemSetToZero();
                splat(verts.Length, mesh.deviceVerts.View, dKeys.View, dSlots.View, density.View, Config);
                var from = grid.PressureA;
                var to = grid.PressureB;
                pressure(cells, density.View, from.View, Config);
                // The two buffers swap after each pass, so from always holds the latest result.
                // With zero iterations, forces read the unblurred pressure.
                for (int k = 0; k < Config.BlurIterations; k++)
                {
                    blur(cells, from.View, to.View, dCoords.View, dKeys.View, dSlots.View);
                    (from, to) = (to, from);
                }
                if (n > 0)
                    forces(n, mesh.deviceVerts.View, search, from.View, dKeys.View, dSlots.View,
                        mesh.MotionVectors.deviceMotionVectors.View, mesh.MotionVectors.deviceWeights.View, Config);
                // Waits for the kernels before the using blocks free the buffers they read.
                accelerator.Synchronize();
            }
        }

        /// <summary>
        /// Line boxes (12 edges, 24 vertices each) of half-size halfSizeScalar at the centres of the last
        /// step's active bricks, and of the rest of the solve set when includeSolveSet is given.
        /// </summary>
        public bool BuildDebugWireBoxes(bool includeSolveSet, float halfSizeScalar, out int vertexCount, out float[] positions, out float[] normals, out float[] colors)
        {
            // Either every brick of the last step or only the leading active ones.
            int boxes = includeSolveSet ? _bricks.Count : _activeBricks;
            vertexCount = boxes * 24;
            positions = new float[vertexCount * 3];
            normals = new float[vertexCount * 3];
            colors = new float[vertexCount * 4];
            // Corner bit 0 selects +x, bit 1 +y and bit 2 +z. The first four edges ring the low-z
            // face, the next four the high-z face, and the last four join them.
            int[,] edges = { { 0, 1 }, { 1, 3 }, { 3, 2 }, { 2, 0 }, { 4, 5 }, { 5, 7 }, { 7, 6 }, { 6, 4 }, { 0, 4 }, { 1, 5 }, { 2, 6 }, { 3, 7 } };
            // Boxes are centred on their bricks, but their extent comes from halfSizeScalar alone,
            // not from brickSize.
            float brickSize = B * Config.CellSize;
            int w = 0;
            for (int b = 0; b < boxes; b++)
            {
                var (x, y, z) = _bricks[b];
                float cx = Config.Origin.X + (x + 0.5f) * brickSize, cy = Config.Origin.Y + (y + 0.5f) * brickSize, cz = Config.Origin.Z + (z + 0.5f) * brickSize;
                bool isActive = b < _activeBricks;
                for (int e = 0; e < 12; e++)
                    for (int end = 0; end < 2; end++, w++)
                    {
                        int corner = edges[e, end];
                        positions[w * 3] = cx + ((corner & 1) != 0 ? halfSizeScalar : -halfSizeScalar);
                        positions[w * 3 + 1] = cy + ((corner & 2) != 0 ? halfSizeScalar : -halfSizeScalar);
                        positions[w * 3 + 2] = cz + ((corner & 4) != 0 ? halfSizeScalar : -halfSizeScalar);
                        // Every normal points along +Z; the arrays start zeroed, so only this
                        // component is set.
                        normals[w * 3 + 2] = 1f;
                        // Active bricks are drawn cyan (0,1,1) and halo bricks orange (1,0.5,0).
                        colors[w * 4] = isActive ? 0f : 1f;
                        colors[w * 4 + 1] = isActive ? 1f : 0.5f;
                        colors[w * 4 + 2] = isActive ? 1f : 0f;
                        colors[w * 4 + 3] = 1f;
                    }
            }
            // Returns false when there is nothing to draw, such as after a new initialization or
            // an empty step.
            return boxes > 0;
        }
    }
}

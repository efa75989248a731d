/*
 * Runs one solver iteration of the painterly expansion mesh on a background task, so Update
 * returns before any work is done. It copies a few static settings on the calling thread, then
 * inside the task does face splitting, force setup, edge forces, the active-vertex search (an
 * RTree query on the CPU path, a scan of activeRange on the GPU path), the GPU force kernel,
 * bending resistance and MoveVertices, in that order. It then rebuilds the Rhino display mesh:
 * through GPU face normals with a CPU face-list fallback, or as a full conversion. In polish mode
 * it also planarizes the mesh and recomputes sharp edges. Stage times go into the eight timing
 * slots, failures set error and eM, and asyncTest goes false at the call and true as the task's
 * last step.
 */
using ghgl;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using ILGPU;
using ILGPU.Algorithms;
using ILGPU.Runtime;
using ILGPU.Runtime.CPU;
using ILGPU.Runtime.Cuda;
using ILGPU.Runtime.OpenCL;
using ILGPU.Util;
using PainterlyExpansion;
using PainterlyExpansion.Behaviours;
using PainterlyExpansion.PainterlyTypes;
using PlanktonGh;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime.InteropWrappers;
using Rhino;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;
using Eto.Forms;
using Eto;
using DrawCommon = Eto.Drawing.Color;
using Eto.Drawing;
using Grasshopper.Plugin;
using Grasshopper.UI;
using Rhino.UI.Gumball;
using Aurora.PainterlyTypes.Behaviours;
using Rhino.Render.Fields;
using Rhino.Geometry.Intersect;
using System.Threading.Tasks;
using Rhino.Render;
using Aurora.Painterly.Dialogs;
using System.Drawing.Text;
using Aurora;
using Aurora.Utilities;
using Mesh = Rhino.Geometry.Mesh;
using Aurora.PainterlyTypes.Behaviours.Panels;
using Rhino.Runtime;
using BoundingBox = Rhino.Geometry.BoundingBox;
using Aurora.PainterlyTypes.PainterlyMeshTypes.Topology;
using Vector3d = Rhino.Geometry.Vector3d;
using Point3d = Rhino.Geometry.Point3d;
using Line = Rhino.Geometry.Line;
using Aurora.Geometry;
using Aurora.AnnotationHelpers;
using Aurora.Panels.Painterly;
using Aurora.PainterlyTypes.Behaviours.Panels.Analysis;
using Rhino.DocObjects;



namespace Aurora
{
    public partial class PainterlyBehaviors : GLShaderComponentBase
    {
        public partial class PainterlyExpansionMesh
        {
            /// <summary>
            /// Queues the iteration and returns at once. The list arguments are read later on the
            /// worker thread, so they stay shared with the task while it runs. On the GPU path
            /// samples and camDir are indexed together, so camDir needs at least samples.Count
            /// entries there. keys is both scanned for actions and passed whole to the kernel.
            /// </summary>
            public void Update(List<Point3d> samples, List<Curve> c, List<int> keys, List<Vector3d> camDir, bool enableGPU)
            {
                // error is cleared on the calling thread before the task starts, so a reader never
                // sees the previous iteration's failure flag after Update returns.
                PainterlyBehaviors.error = false;
                // These settings are copied into locals before Task.Run, so this iteration uses
                // the values as they stood at the call. Other static fields such as polish and
                // enableSplit are still read live inside the task.
                double moveForce = PainterlyBehaviors.pForce;
                bool paint = false;
                paint = PainterlyBehaviors.paintOnly;
                double borderDist = PainterlyBehaviors.borderRange;
                // Cleared here and set to true only as the task's final statement, so it can be
                // polled to tell when this iteration has completed.
                PainterlyBehaviors.asyncTest = false;
                bool kDown = PainterlyBehaviors.keydown;
                Task.Run(() =>
                {

                    // swA is restarted between stages and times each one into its own timing slot,
                    // while swTotal spans the whole task and fills timing[7]. Both only measure
                    // when DiagnosticsTimingsEnabled is set.
                    var swA = new DiagStopwatch(DiagnosticsTimingsEnabled);
                    var swTotal = new DiagStopwatch(DiagnosticsTimingsEnabled);
                    bool updatedRhinoMesh = true;
                    swTotal.Start();

                    // Paired with DiagVerboseCommitSnapshot at the end of the task; the
                    // DiagVerboseAppend calls in between add to the verbose text for this
                    // iteration.
                    PainterlyBehaviors.DiagVerboseReset();

                    try
                    {
                        // The grid resolution is a quarter of the target edge length. For example,
                        // edgeLength 2.0 gives 0.5.
                        float spatialHashResolution = (float)PainterlyBehaviors.edgeLength * 0.25f;


                        // The Eulerian grid is rebuilt from the current host vertices only when
                        // its configured cell size differs from the new resolution by more than
                        // 1e-6. Repeated calls with an unchanged edge length therefore reuse the
                        // existing grid.
                        if (PainterlyBehaviors.eulerianBehaviour && Math.Abs(pCompute.EulerianSolver.Config.CellSize - spatialHashResolution) > 0.000001f)
                        {
                            float cellSize = (float)PainterlyBehaviors.edgeLength * 0.25f;
                            int boundaryThickness = 6;
                            pCompute.EulerianSparseSolver.InitializeFromVertices(
                                pCompute.painterlyMesh.Vertices.hostVertices,
                                cellSize,
                                boundaryThickness);
                        }

                        // With no sample points the key-down flag is forced off for the rest of
                        // this iteration. An empty stroke then cannot trigger the pinned GPU
                        // solve, the polish device upload, the topology refresh or the key-down
                        // mesh refresh below.
                        if (samples.Count == 0)
                        {
                            kDown = false;
                        }

                        // A fresh list of eight zeroed slots per iteration: 0 split, 1 solver
                        // setup, 2 edge forces, 3 active search and GPU solve, 4 bending, 5 vertex
                        // move, 6 mesh refresh, 7 total. It is reassigned rather than cleared, so
                        // an earlier reference to the old list keeps the previous iteration's
                        // values.
                        timing = new List<int>();
                        timing.AddRange(new int[8]);
                        CurrentIteration++;
                        rTreeTest = true;
                        swA.Start();

                        // Splitting runs only in folding mode with splitting on and paint-only
                        // off. On the CPU path an empty RTree is built first, so the split step
                        // starts from a populated tree. The GPU path leaves the tree as it is.
                        if (!paint && updatedRhinoMesh && enableSplit && foldingBehaviour)
                        {
                            if (_rTree.Count == 0 && !enableGPU)
                            {
                                _rTree = InitRTree();
                            }

                            NewSplitFace(enableGPU, borderDist);

                        }
                        else if(PainterlyBehaviors.enableSplit == false)
                        {
                            // Without splitting, activeHE holds the single index 0. This is the
                            // list that reaches the GPU kernel as activeHE.ToArray(), so the
                            // kernel never receives an empty half-edge array.
                            activeHE = new List<int>();
                            activeHE.Add(0);
                        }


                        swA.Stop();
                        timing[0] = (int)swA.ElapsedMilliseconds;
                        swA.Restart();
                        //Set variables for solver
                        if (!paint && foldingBehaviour)
                        {
                            if (enableGPU)
                            {
                                // On the GPU path the collision distance and weight are packed
                                // into colDist here; the GPU solve below packs them again before
                                // the kernel call.
                                colDist[0] = (float)CollisionDistance;
                                colDist[1] = (float)CollisionWeight;
                                //Prefill paint velocities
                                if (Mesh.Vertices.Count > paintVecs.Count)
                                {
                                    // After splitting adds vertices, paintVecs is padded with zero
                                    // vectors so it has at least one entry per vertex. For
                                    // example, 1000 vertices and 940 vectors append 60 zero
                                    // entries.
                                    int diff = Mesh.Vertices.Count - paintVecs.Count;
                                    Vector3d[] newVels = new Vector3d[diff];
                                    paintVecs.AddRange(newVels);
                                }
                            }
                            else
                            {
                                // On the CPU path the force buffers are reset before EdgeForce and
                                // BendingResistance run later in this iteration.
                                ClearForces(false);
                            }
                        }
                        swA.Stop();
                        timing[1] = (int)swA.ElapsedMilliseconds;
                        swA.Restart();

                        // && binds tighter than ||, so this runs whenever paint-only is off, or
                        // when updatedRhinoMesh and folding are both set. Only the CPU path
                        // computes edge forces here; the GPU kernel does its own.
                        if (!paint || updatedRhinoMesh && foldingBehaviour)
                        {
                            if (!enableGPU)
                            {
                                EdgeForce();
                            }
                        }

                        swA.Stop();
                        timing[2] = (int)swA.ElapsedMilliseconds;
                        swA.Restart();

                        //Update Rtree
                        bool activeFound = false;

                        // activeFound counts vertices left active by the previous iteration as
                        // well as new samples, so a mesh still settling keeps being solved after
                        // the stroke ends.
                        if (activeCount > 0 || samples.Count > 0)
                        {
                            activeFound = true;
                        }
                        else
                        {
                            // With nothing active, the Eulerian wire preview buffers are dropped
                            // and marked dirty so that the wire preview's data is reset.
                            eulerianWireVertexCount = 0;
                            eulerianWirePositions = null;
                            eulerianWireColors = null;
                            eulerianWireNormals = null;
                            eulerianWireDirty = true;
                        }


                        List<int> searchIndices = new List<int>();
                        // CPU search: activeCount is reset and then set from the number of
                        // vertices found near the samples. An RTree emptied by the GPU path is
                        // rebuilt by InitRTree before the query.
                        if (!enableGPU & activeFound && foldingBehaviour && !paint)
                        {
                            activeCount = 0;
                            if (rTreeTest)
                            {
                                if (_rTree.Count == 0)
                                {
                                    _rTree = InitRTree();
                                }
                                searchIndices = ProcessRTree(samples);
                                swA.Stop();
                                timing[3] = (int)swA.ElapsedMilliseconds;
                                swA.Restart();
                            }
                            else
                            {
                                searchIndices = BuildRTree(samples);
                                swA.Stop();
                                timing[3] = (int)swA.ElapsedMilliseconds;
                                swA.Restart();
                            }
                            //Update singular values
                            activeCount = searchIndices.Count;


                            // Splitting can add vertices beyond those covered by gpuTopology. Only
                            // then is the topology extended: ProcessPartialTopology receives the
                            // existing count, and both output arrays replace the old ones
                            // together. For example, a count array of 500 entries and a mesh of
                            // 520 vertices triggers the update.
                            if (enableSplit && activeCount > 0)
                            {
                                int total = gpuTopology.Count.Length;
                                if (gpuTopology.Count.Length < Mesh.Vertices.Count)
                                {
                                    VertexTopology.ProcessPartialTopology(Mesh, gpuTopology.ConnectedVertices, total, out int[] newCounts, out int[,] newConnectedVertices);
                                    gpuTopology.ConnectedVertices = newConnectedVertices;
                                    gpuTopology.Count = newCounts;
                                }

                            }
                        }

                        bool pinToggled = false;
                        // With the GPU on, a key held down and paint-only off, the GPU solve below
                        // runs even when nothing is active.
                        if (enableGPU & kDown && !paint)
                        {
                            pinToggled = true;
                        }

                        //Start Main Solver
                        if (enableGPU && !paint & activeFound || pinToggled && foldingBehaviour)
                        {
                            int[] gpuStageTimes = new int[5];

                            var swB = new DiagStopwatch(DiagnosticsVerboseEnabled);
                            swB.Start();
                            // The GPU path empties the RTree. A later CPU iteration therefore
                            // rebuilds it from the current vertices through InitRTree instead of
                            // querying stale positions.
                            if (_rTree.Count > 0) _rTree = new RTree();
                            searchIndices = new List<int>();
                            activeCount = 0;
                            // activeRange is scanned in 32 slices. Each thread fills only its own
                            // list, so no locking is needed, and concatenating the lists in thread
                            // order keeps the indices ascending. For example, with 100 entries,
                            // thread 0 covers 0 to 2 (0*100/32 = 0 up to 1*100/32 = 3) and thread
                            // 31 covers 96 to 99.
                            int numThreads = 32;
                            var localSearchBuckets = new List<int>[numThreads];
                            for (int t = 0; t < numThreads; t++) localSearchBuckets[t] = new List<int>();

                            System.Threading.Tasks.Parallel.For(0, numThreads, t =>
                            {
                                int start = t * activeRange.Count / numThreads;
                                int end = (t + 1) * activeRange.Count / numThreads;
                                var localRes = localSearchBuckets[t];
                                for (int i = start; i < end; i++)
                                {
                                    if (activeRange[i] > 0f)
                                        localRes.Add(i);
                                }
                            });
                            for (int t = 0; t < numThreads; t++)
                            {
                                searchIndices.AddRange(localSearchBuckets[t]);
                            }
                            activeCount = searchIndices.Count;

                            int aLength = 1;

                            swB.Stop();
                            gpuStageTimes[0] = (int)swB.ElapsedMilliseconds;
                            swB.Restart();
                            // Kernel parameters are refreshed from the current settings on every
                            // GPU iteration, so edits to the collision, bending or edge-length
                            // weights take effect on the next call.
                            colDist[0] = (float)CollisionDistance;
                            colDist[1] = (float)CollisionWeight;
                            bendingWeights = new float[2];
                            bendingWeights[0] = (float)BendingResistanceWeight;
                            bendingWeights[1] = (float)EdgeLengthWeight;
                            if (enableSplit)
                            {
                                // Half-edges are converted to GPU structs only with splitting on,
                                // since only then can the topology change. Otherwise the halfedges
                                // array from an earlier iteration is passed again.
                                halfedges = new HalfEdgeGPU[Mesh.Halfedges.Count];
                                System.Threading.Tasks.Parallel.For(0, Mesh.Halfedges.Count, i =>
                                {
                                    halfedges[i] = new HalfEdgeGPU(Mesh.Halfedges[i]);
                                });
                            }






                            // Plankton vertex positions are copied into a new GPU-side array of
                            // the same length; each parallel iteration writes only its own index.
                            gpuVerts = new Vector3[Mesh.Vertices.Count];
                            System.Threading.Tasks.Parallel.For(0, Mesh.Vertices.Count, i =>
                            {
                                Point3d newPoint = Mesh.Vertices[i].ToPoint3d();
                                gpuVerts[i] = new Vector3(newPoint);
                            });


                            gpuActiveIndices = searchIndices.ToArray();

                            if (aLength > 0)
                            {
                                // load data into GPU
                                if (gpuActiveIndices.Length > 0)
                                {
                                    swB.Stop();
                                    gpuStageTimes[1] = (int)swB.ElapsedMilliseconds;
                                    swB.Restart();

                                    // The bounding box's minimum corner is the spatial hash origin
                                    // and is stored both in minBounds[0] and on gpuHash.
                                    Vector3 minBound = new Vector3(bbox.Min);

                                    minBounds[0] = minBound;
                                    gpuHash.MinBounds = minBound;

                                    // With splitting on, the vertex count can change between
                                    // iterations, so the hash index, key and start arrays are
                                    // reallocated at the current vertex count.
                                    if (enableSplit)
                                    {
                                        gpuHash.Indices = new int[Mesh.Vertices.Count];
                                        gpuHash.HashKey = new int[Mesh.Vertices.Count];
                                        gpuHash.StartIndices = new int[Mesh.Vertices.Count];
                                    }

                                    // The hash cell size is the collision distance, not the
                                    // quarter-edge resolution computed at the top of the task.
                                    gpuHash.CellSize = (float)CollisionDistance;

                                    swB.Stop();
                                    gpuStageTimes[2] = (int)swB.ElapsedMilliseconds;
                                    swB.Restart();

                                    // MouseForce
                                    int[] edgeIndices;
                                    // Slot layout: 0 mouse radius, 2 sculpting force, 3 pForce, 4
                                    // paint force. Slot 4 stays 0 unless mouseForce is set, and
                                    // slot 1 is always 0 here.
                                    float[] mForce = new float[5];
                                    mForce[0] = (float)mRad;
                                    mForce[2] = (float)sculptingForce;
                                    mForce[3] = (float)pForce;
                                    if (mouseForce)
                                    {
                                        mForce[4] = (float)paintforce;
                                    }

                                    // Each sample point is paired with the camera direction at the
                                    // same index. Both arrays have samples.Count entries, zero
                                    // when there is no stroke.
                                    Vector3[] pLines = new Vector3[samples.Count];
                                    Vector3[] pLineDirections = new Vector3[samples.Count];
                                    for (int ml = 0; ml < samples.Count; ml++)
                                    {
                                        pLines[ml] = new Vector3(samples[ml]);
                                        pLineDirections[ml] = new Vector3(camDir[ml]);
                                    }

                                    // load data into GPU
                                    pCompute.CalculateVectors(kernelCluster, gpuVerts, gpuActiveIndices, colDist, minBounds, gpuHash, offsets3D, halfedges, activeHE.ToArray(), bendingWeights, foldingBehaviour, pLines, mForce, vertexNeighbors, keys.ToArray(), pLineDirections, out edgeIndices);

                                    swB.Stop();
                                    gpuStageTimes[3] = (int)swB.ElapsedMilliseconds;
                                    swB.Restart();

                                    // get vectors
                                    swB.Stop();
                                    gpuStageTimes[4] = (int)swB.ElapsedMilliseconds;
                                    // The GPU timings come from the device-side counters on
                                    // pCompute. gpuStageTimes holds the host-side stage times in
                                    // milliseconds.
                                    gpuDiagnostics = "\n|  GPU Diagnostics  |\n Device Time: " + pCompute.deviceTime.ToString() + "ms\n SpatialHash Time: " + pCompute.kernelTime.ToString() + "ms" + pCompute.kernelDescription + pCompute.kernelSort + "\n Search Time: " + pCompute.searchTime.ToString() + "ms" + pCompute.eulerianVals + "\n Bending Calc Time: " + pCompute.bendingCalcTime.ToString() + "ms\n Host Time: " + pCompute.hostTime.ToString() + "ms\n Total GPU Compute: " + pCompute.deviceTotalTime.ToString() + "ms\nActive Half Edges: " + activeHE.Count.ToString() + "\n \n Halfedge: " + gpuStageTimes[0].ToString() + "ms\n load data: " + gpuStageTimes[1].ToString() + "ms\n spatial hash: " + gpuStageTimes[2].ToString() + "ms\n wait for gpu: " + gpuStageTimes[3].ToString() + "ms\n add vectors: " + gpuStageTimes[4].ToString() + "ms";

                                    // On the GPU path, timing[4] takes the device-reported bending
                                    // time. The CPU path fills the same slot from swA after
                                    // BendingResistance.
                                    timing[4] = (int)pCompute.bendingCalcTime;
                                }
                                else
                                {
                                    // With no active vertices no kernel runs. When polish is on or
                                    // a key is held, the copied positions are still pushed to the
                                    // device mesh so the device copy matches Mesh.
                                    if (PainterlyBehaviors.polish | kDown)
                                    {
                                        pCompute.painterlyMesh.updateMeshData(gpuVerts, _lastContext.GetAccelerator());
                                    }
                                }
                            }

                            // timing[3] is overwritten here with the whole GPU stage, measured
                            // from the last swA restart.
                            swA.Stop();
                            timing[3] = (int)swA.ElapsedMilliseconds;
                            swA.Restart();
                        }

                        // Reads as !foldingBehaviour && (polish | kDown). Outside folding mode no
                        // solver runs, but the device mesh still receives the current positions
                        // when polishing or while a key is held.
                        if (!foldingBehaviour && PainterlyBehaviors.polish | kDown)
                        {
                            gpuVerts = new Vector3[Mesh.Vertices.Count];
                            System.Threading.Tasks.Parallel.For(0, Mesh.Vertices.Count, i =>
                            {
                                Point3d newPoint = Mesh.Vertices[i].ToPoint3d();
                                gpuVerts[i] = new Vector3(newPoint);
                            });
                            pCompute.painterlyMesh.updateMeshData(gpuVerts, _lastContext.GetAccelerator());
                        }

                        //Bending Resistance
                        if (paint == false || updatedRhinoMesh && foldingBehaviour)
                        {
                            // The CPU path applies bending resistance here; on the GPU path the
                            // kernel has already done it.
                            if (!enableGPU)
                            {
                                BendingResistance();
                            }

                        }

                        swA.Stop();
                        // Only the CPU path writes its bending time here, so the device figure set
                        // on the GPU path is not overwritten.
                        if (!enableGPU)
                        {
                            timing[4] = (int)swA.ElapsedMilliseconds;
                        }
                        swA.Restart();
                        if (updatedRhinoMesh)
                        {
                            List<double> mVal = new List<double>();
                            if (enableSplit)
                            {
                                // The topology is extended to new vertices only while a key is
                                // held or curvature analysis is on, using the same partial update
                                // as the CPU search step.
                                if (kDown || cAnalysis)
                                {
                                    int total = gpuTopology.Count.Length;
                                    if (gpuTopology.Count.Length < Mesh.Vertices.Count)
                                    {
                                        VertexTopology.ProcessPartialTopology(Mesh, gpuTopology.ConnectedVertices, total, out int[] newCounts, out int[,] newConnectedVertices);
                                        gpuTopology.ConnectedVertices = newConnectedVertices;
                                        gpuTopology.Count = newCounts;
                                    }
                                }
                            }

                            // MoveVertices receives the search result, the captured settings and
                            // the empty mVal list.
                            MoveVertices(samples, searchIndices, keys, camDir, kDown, paint, enableGPU, moveForce, borderDist, mVal);
                            // activeCount is recounted from activeRange after the move, so the
                            // next call's activeFound test sees the range as it stands after this
                            // step.
                            activeCount = activeRange.Count(a => a > 0);
                        }

                        swA.Stop();

                        timing[5] = (int)swA.ElapsedMilliseconds;
                        swA.Restart();
                        // Records whether the RTree was rebuilt, with the time since the last
                        // restart, for display.
                        rTreeRebuild = "Rebuild: " + rTreeTest.ToString() + "\n Time: " + swA.ElapsedMilliseconds.ToString() + "ms";
                        //Check for representation change
                        bool bendingEnabled = false;
                        // Stops at the first key whose action is 2, 3 or 4. bendingEnabled then
                        // lets a paint-only iteration still refresh the display mesh.
                        for (int i = 0; i < keys.Count; i++)
                        {
                            int action = keys[i];
                            if (action == 3 || action == 4 || action == 2)
                            {
                                bendingEnabled = true;
                                break;
                            }
                        }

                        var sw = new DiagStopwatch(DiagnosticsVerboseEnabled);
                        string diag = "";
                        try
                        {
                            int[] updateStageTimes = new int[5];


                            // The display mesh is refreshed when vertices were active, a key is
                            // held, or an analysis update is pending. Reads as (Count > 0 | kDown)
                            // || updateAnalysis.
                            if (searchIndices.Count > 0 | kDown || updateAnalysis)
                            {
                                try
                                {
                                    if (!paint || bendingEnabled)
                                    {

                                        bool useGPU = true;
                                        // Three branches follow. Without polish, the GPU-normal
                                        // path runs when splitting is off and a full
                                        // UpdateRhinoMesh rebuild runs when it is on. Polish
                                        // without splitting uses the GPU-normal path with its CPU
                                        // list built in the catch. Polish with splitting converts
                                        // the whole mesh.
                                        if (!polish && useGPU)
                                        {
                                            if (enableSplit == false)
                                            {
                                                DiagVerboseAppend("\n\n| Mesh Update Diagnostics | ");
                                                sw.Start();
                                                // The vertex-face topology is rebuilt only when the
                                                // vertex count has outgrown it; it feeds the CPU
                                                // fallback face list.
                                                if (vFT.FaceCount.Length < Mesh.Vertices.Count)
                                                {
                                                    vFT = new VertexFaceTopology(Mesh);
                                                    sw.Stop();
                                                    DiagVerboseAppend("\nRebuild Face Topology: " + sw.ElapsedMilliseconds.ToString() + "ms");
                                                    sw.Restart();
                                                }

                                                int faceCount = Mesh.Faces.Count;

                                                int[] activeFaces = new int[0];
                                                bool skipCpuFallback = false;
                                                bool normalsCalculated = true; // assume success first


                                                try
                                                {
                                                    error = false;
                                                    if (searchIndices.Count > 0 && normalsCalculated)
                                                    {
                                                        // Normals are computed on the device for the active
                                                        // vertices only. The device also collects the
                                                        // indices of the affected faces and counts them with
                                                        // an atomic counter.
                                                        pCompute.CalculateNormals(kernelCluster, searchIndices.ToArray());

                                                        sw.Stop();
                                                        DiagVerboseAppend("\nFace Normal Calculation Time: " + sw.ElapsedMilliseconds.ToString() + "ms");
                                                        sw.Restart();

                                                        // Copy normals back
                                                        FaceNormals faceC = pCompute.painterlyMesh.FaceNormals;
                                                        faceC.deviceFaceNormals.CopyToCPU<PainterlyExpansion.PainterlyTypes.Vector3>(faceC.hostFaceNormals);

                                                        // Copy active face count
                                                        int[] hostActiveFaceIndices = faceC.deviceActiveFaceIndices.GetAsArray1D();
                                                        int[] activeFaceCountArray = new int[1];
                                                        faceC.deviceActiveFaceCount.CopyToCPU(activeFaceCountArray);

                                                        // The device-reported face count sets how many
                                                        // indices are copied; a negative count is raised to
                                                        // 0 first. For example, a count of 12 copies the
                                                        // first 12 entries of the device index array.
                                                        int actualActiveCount = activeFaceCountArray[0];
                                                        int normalCount = faceC.hostFaceNormals.Length;

                                                        // safety clamp
                                                        if (actualActiveCount < 0)
                                                            actualActiveCount = 0;

                                                        if (actualActiveCount > normalCount)
                                                            actualActiveCount = faceCount;

                                                        int[] copiedActiveFaces = new int[actualActiveCount];
                                                        Array.Copy(hostActiveFaceIndices, 0, copiedActiveFaces, 0, actualActiveCount);

                                                        // Reset atomic counter for next iteration
                                                        faceC.deviceActiveFaceCount.CopyFromCPU(new int[] { 0 });

                                                        activeFaces = copiedActiveFaces;
                                                        // skipCpuFallback is true when the GPU pass
                                                        // succeeded. That selects the
                                                        // UpdateMeshUnsafe overload that takes no explicit
                                                        // face list. If the pass fails or is skipped, the
                                                        // active faces are rebuilt on the CPU from
                                                        // vertex-face topology.
                                                        skipCpuFallback = true;

                                                        DiagVerboseAppend("\nActive Face Scan: " + sw.ElapsedMilliseconds.ToString() + "ms");
                                                        sw.Restart();
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    // Here eM is replaced by the error, while the polish
                                                    // branch appends to eM. The failure forces the
                                                    // CPU-built face list below.
                                                    eM = "\nNormal Calculation Error: " + ex.ToString();
                                                    error = true;
                                                    skipCpuFallback = false;
                                                }

                                                // Store for external use
                                                PainterlyBehaviors.activeFaces = activeFaces;
                                                updateVerts = searchIndices;
                                                //GPU path was not usable (short arrays / missing activeness),
                                                //so fall back to CPU active-face build.
                                                try
                                                {
                                                    if (skipCpuFallback)
                                                    {
                                                        // The GPU pass succeeded, so this overload is called
                                                        // without a face list and vFT is not needed.
                                                        UpdateMeshUnsafe(Mesh, tempMesh, searchIndices, true);
                                                    }
                                                    else
                                                    {
                                                        // The fallback derives the faces touching the active
                                                        // vertices from vFT, which is why vFT is rebuilt
                                                        // above when it is too small.
                                                        activeFaces = BuildActiveFacesFast(searchIndices, vFT, faceCount);
                                                        UpdateMeshUnsafe(Mesh, tempMesh, searchIndices, activeFaces, vFT);
                                                    }
                                                    // diag is cleared on success and holds the exception
                                                    // text on failure. The stage labels are appended to
                                                    // it at the end of the refresh.
                                                    diag = "";
                                                }
                                                catch (Exception ex)
                                                {
                                                    diag = ex.ToString();
                                                }

                                                sw.Stop();
                                                DiagVerboseAppend("\nMesh Buffer Update Time: " + sw.ElapsedMilliseconds.ToString() + "ms");
                                                sw.Restart();
                                                sw.Stop();
                                            }
                                            else
                                            {
                                                // With splitting on, the face set can change, so the
                                                // Rhino mesh is rebuilt through UpdateRhinoMesh and
                                                // faceInts lists every face index from 0 to
                                                // Faces.Count - 1.
                                                tempMesh = UpdateRhinoMesh(Mesh, tempMesh, pV, pF, searchIndices);
                                                faceInts = new int[Mesh.Faces.Count];
                                                System.Threading.Tasks.Parallel.For(0, faceInts.Length, i =>
                                                {
                                                    faceInts[i] = i;
                                                });
                                            }


                                        }
                                        else if (enableSplit == false && polish)
                                        {
                                            DiagVerboseAppend("\n\n| Mesh Update Diagnostics | ");
                                            sw.Start();
                                            int faceCount = Mesh.Faces.Count;

                                            int[] activeFaces = new int[0];
                                            bool skipCpuFallback = false;


                                            try
                                            {
                                                // The same device normal pass as the non-polish
                                                // branch, here run while polishing without
                                                // splitting.
                                                error = false;
                                                if (searchIndices.Count > 0)
                                                {
                                                    pCompute.CalculateNormals(kernelCluster, searchIndices.ToArray());

                                                    sw.Stop();
                                                    DiagVerboseAppend("\nFace Normal Calculation Time: " + sw.ElapsedMilliseconds.ToString() + "ms");
                                                    sw.Restart();

                                                    // Copy normals back
                                                    FaceNormals faceC = pCompute.painterlyMesh.FaceNormals;
                                                    faceC.deviceFaceNormals.CopyToCPU<PainterlyExpansion.PainterlyTypes.Vector3>(faceC.hostFaceNormals);

                                                    // Copy active face count
                                                    int[] hostActiveFaceIndices = faceC.deviceActiveFaceIndices.GetAsArray1D();
                                                    int[] activeFaceCountArray = new int[1];
                                                    faceC.deviceActiveFaceCount.CopyToCPU(activeFaceCountArray);

                                                    int actualActiveCount = activeFaceCountArray[0];
                                                    int normalCount = faceC.hostFaceNormals.Length;

                                                    // safety clamp
                                                    if (actualActiveCount < 0)
                                                        actualActiveCount = 0;

                                                    if (actualActiveCount > normalCount)
                                                        actualActiveCount = faceCount;

                                                    int[] copiedActiveFaces = new int[actualActiveCount];
                                                    Array.Copy(hostActiveFaceIndices, 0, copiedActiveFaces, 0, actualActiveCount);

                                                    // Reset atomic counter for next iteration
                                                    faceC.deviceActiveFaceCount.CopyFromCPU(new int[] { 0 });

                                                    activeFaces = copiedActiveFaces;
                                                    skipCpuFallback = true;

                                                    DiagVerboseAppend("\nActive Face Scan: " + sw.ElapsedMilliseconds.ToString() + "ms");
                                                    sw.Restart();
                                                }
                                                // In the polish path skipCpuFallback ends up true
                                                // even when no vertex was active, so only an
                                                // exception leads to the CPU-built face list.
                                                skipCpuFallback = true;
                                            }
                                            catch (System.Exception ex)
                                            {
                                                eM = eM + "\nNormal Calculation Error: " + ex.ToString();
                                                error = true;

                                                skipCpuFallback = false;
                                                // In this branch the fallback face list is built
                                                // inside the catch, so the overload below already
                                                // has it and needs no second build.
                                                activeFaces = BuildActiveFacesFast(searchIndices, vFT, faceCount);
                                            }


                                            // Store for external use
                                            PainterlyBehaviors.activeFaces = activeFaces;
                                            updateVerts = searchIndices;
                                            //GPU path was not usable (short arrays / missing activeness),
                                            //so fall back to CPU active-face build.
                                            try
                                            {
                                                if (skipCpuFallback)
                                                {
                                                    // polish is true in this branch and is passed to the
                                                    // overload that takes no explicit face list.
                                                    UpdateMeshUnsafe(Mesh, tempMesh, searchIndices, polish);
                                                }
                                                else
                                                {
                                                    UpdateMeshUnsafe(Mesh, tempMesh, searchIndices, activeFaces, vFT);
                                                }
                                                diag = "";
                                            }
                                            catch (Exception ex)
                                            {
                                                diag = ex.ToString();
                                            }

                                            sw.Stop();
                                            DiagVerboseAppend("\nMesh Buffer Update Time: " + sw.ElapsedMilliseconds.ToString() + "ms");
                                        }


                                        else
                                        {
                                            // Polish with splitting converts the whole Plankton
                                            // mesh, and faceInts again marks every face.
                                            tempMesh = ToRhinoMesh(Mesh);
                                            faceInts = new int[Mesh.Faces.Count];
                                            System.Threading.Tasks.Parallel.For(0, faceInts.Length, i =>
                                            {
                                                faceInts[i] = i;
                                            });
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // Vertex and face counts fall back to 0 when Mesh is null, so
                                    // building the message cannot throw a second time.
                                    var msgS = "Error Converting To Rhino Mesh: Null \nPlankton Mesh Details: \nVertices: " + (Mesh == null ? 0 : Mesh.Vertices.Count) + "\nFaces: " + (Mesh == null ? 0 : Mesh.Faces.Count);
                                    eM = "Error in Mesh Update: \n" + ex.Message + "\n" + msgS;
                                    error = true;
                                }

                                // A null result is flagged as an error even when no exception was
                                // thrown, and the message records the Plankton vertex, face and
                                // half-edge counts.
                                if (tempMesh == null)
                                {
                                    error = true;
                                    var countS = Mesh.Vertices.Count;
                                    var countF = Mesh.Faces.Count;
                                    var countE = Mesh.Halfedges.Count;
                                    eM = "Error Converting To Rhino Mesh: Null \nPlankton Mesh Details: \nVertices: " + countS + "\nFaces: " + countF + "\nEdges: " + countE;
                                }

                                if (searchIndices.Count > 0 | bendingEnabled || polish || updateAnalysis)
                                {
                                    sw.Restart();
                                    sw.Stop();
                                }

                                if (searchIndices.Count > 0 || updateAnalysis)
                                {

                                    sw.Restart();
                                    // _activeRange is pointed at the current activeRange for later
                                    // analysis, and the pending analysis request is cleared so it
                                    // is handled once.
                                    _activeRange = activeRange;
                                    if (updateAnalysis) updateAnalysis = false;
                                    sw.Stop();
                                }
                            }

                            // Polish post-processing runs only while some vertex is active.
                            if (polish && searchIndices.Count > 0)
                            {


                                // Topology is rebuilt in full once when requested, after which the
                                // flag is cleared. With splitting on, the face topologies are
                                // rebuilt on every polish iteration because faces may have been
                                // added.
                                if (calculateTopology)
                                {
                                    vFT = new VertexFaceTopology(Mesh);
                                    aFT = new AdjacentFaceTopology(Mesh);
                                    fV = new FaceVertices(Mesh);
                                    gpuTopology = new VertexTopology(Mesh);

                                    EdgeTopology.ConstructEdgeTopology(ref topoFaces, ref topoVerts, tempMesh);
                                    calculateTopology = false;
                                }
                                else if (enableSplit && searchIndices.Count > 0)
                                {
                                    vFT = new VertexFaceTopology(Mesh);
                                    aFT = new AdjacentFaceTopology(Mesh);
                                    fV = new FaceVertices(Mesh);

                                    EdgeTopology.ConstructEdgeTopology(ref topoFaces, ref topoVerts, tempMesh);

                                }

                                if (enableSplit)
                                {
                                    EdgeTopology.ConstructEdgeTopology(ref topoFaces, ref topoVerts, tempMesh);
                                }

                                // Energy is computed on a copy of the display mesh and its face
                                // normals, while PlanarizeMesh writes its result back into the
                                // Plankton Mesh.
                                Mesh meshClone = tempMesh.DuplicateMesh();
                                Developability developability = new Developability();
                                Vector3f[] faceNormals = tempMesh.FaceNormals.ToArray();



                                int numThreads = 32;
                                var localFaceBuckets = new List<int>[numThreads];
                                for (int t = 0; t < numThreads; t++) localFaceBuckets[t] = new List<int>();

                                int faceCount = Mesh.Faces.Count;

                                // Same 32-bucket pattern as the vertex scan. A face counts as
                                // active when any of its first three corners has a positive
                                // activeRange. For example, a face with corners (4, 9, 12) and
                                // activeRange[9] = 0.3 is included.
                                System.Threading.Tasks.Parallel.For(0, numThreads, t =>
                                {
                                    int start = t * faceCount / numThreads;
                                    int end = (t + 1) * faceCount / numThreads;
                                    var localRes = localFaceBuckets[t];
                                    for (int i = start; i < end; i++)
                                    {
                                        if (activeRange[fV.FaceVerts[i, 0]] > 0f || activeRange[fV.FaceVerts[i, 1]] > 0f || activeRange[fV.FaceVerts[i, 2]] > 0f)
                                        {
                                            localRes.Add(i);
                                        }
                                    }
                                });

                                var activeFacesArray = new List<int>();
                                for (int t = 0; t < numThreads; t++)
                                {
                                    activeFacesArray.AddRange(localFaceBuckets[t]);
                                }
                                developability.CalculateEnergy(meshClone, faceNormals, 1.2f, 1f, 1.6f, 1, aFT.AdjacentFaces, fV.FaceVerts, activeFacesArray.ToArray());

                                // Mesh is reassigned to the planarized result, so later steps and
                                // the next Update work on the planarized mesh.
                                Mesh = developability.PlanarizeMesh(meshClone, Mesh, faceNormals, activeEdge, borderDist, edgeRange, vFT.FaceVertices, searchIndices.ToArray(), activeRange.ToArray());

                                // Existing colours are cleared before cols is appended, so the
                                // colour count stays equal to the number of entries in cols rather
                                // than growing each iteration.
                                if (tempMesh.VertexColors.Count > 0)
                                {
                                    tempMesh.VertexColors.Clear();
                                }
                                tempMesh.VertexColors.AppendColors(cols.ToArray());
                                tempPreviewMesh = tempMesh.DuplicateMesh();

                                // π/6 radians, that is 30 degrees, passed as the sharp-edge angle
                                // tolerance.
                                double angleTol = (float)(Math.PI / 6);

                                List<int> activeEdgeList = new List<int>();


                                // Halfedges.Count / 2 is the edge count, since each edge has two
                                // half-edges.
                                activeEdgeList = PainterlyExpansion.PainterlyTypes.EdgeTopology.GetActiveEdges(topoVerts, activeRange, searchIndices, Mesh.Halfedges.Count / 2, tempMesh.Vertices.Count);



                                // Sharp edges are found on a duplicate of the display mesh, and
                                // the result replaces _SharpEdges.
                                _SharpEdges = Utilities.Display.CalculateSharpEdges(tempMesh.DuplicateMesh(), _SharpEdges, topoFaces, topoVerts, activeEdgeList, angleTol);
                            }
                            swA.Stop();

                            // timing[6] covers the whole refresh since the restart after the
                            // vertex move; Reset stops and zeroes swA.
                            timing[6] = (int)swA.ElapsedMilliseconds;
                            swA.Reset();

                            // Any exception text from the mesh update comes first, followed by the
                            // stage labels.
                            diag = diag + "\n Load Values" + updateStageTimes[0].ToString() + "\n Run Curvature Analysis" + updateStageTimes[1].ToString() + "\n Apply Color" + updateStageTimes[2].ToString();
                        }
                        catch (Exception ex)
                        {
                            // A refresh failure is recorded without rethrowing, so the total time
                            // and snapshot below are still written.
                            eM = "Error in Mesh Refresh: \n" + ex.ToString();
                            error = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures anywhere in the iteration end here. timing is assigned at the
                        // very start of the try, so the total-time write below has a list to write
                        // into.
                        eM = "Error in Update: \n" + e.ToString();
                        error = true;
                    }
                    // The total time and the snapshot are recorded even when a stage threw,
                    // because both catch blocks above record the exception without rethrowing it.
                    swTotal.Stop();

                    timing[7] = (int)swTotal.ElapsedMilliseconds;
                    PainterlyBehaviors.DiagVerboseCommitSnapshot();
                    // Set last, after the timings and the verbose snapshot, so a caller that sees
                    // true can read this iteration's complete results.
                    asyncTest = true;
                });
            }
        }
    }
}

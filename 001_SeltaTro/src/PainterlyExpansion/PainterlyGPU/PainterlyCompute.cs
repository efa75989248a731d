/*
 * Moves and analyses mesh vertices each frame on an ILGPU accelerator inside Rhino/Grasshopper:
 * vertex updates, face and vertex normals, brush input, motion vectors from either a spatial-hash
 * neighbour search or a sparse Eulerian solver, and curvature. Most methods upload host inputs
 * into temporary device buffers, launch kernels supplied through kernel-cluster objects against
 * long-lived buffers held in painterlyMesh, synchronize, read results back and dispose the
 * temporaries. Host state is shared through static PainterlyBehaviors members, whose painterlyMesh
 * supplies the Rhino mesh, active range and last mouse sample, and whose timingDiagnostics string
 * accumulates per-step timings. The painterlyMesh field here must be assigned before calling any
 * method except UpdateVecs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Runtime.CPU;
using PainterlyExpansion.PainterlyTypes;
using System.Drawing;
using Aurora.Utilities;
using Eto.Forms;
using Eto.Drawing;
using Color = Eto.Drawing.Color;
using Grasshopper.Kernel;
using PainterlyBehaviors = Aurora.PainterlyBehaviors;
using Aurora.PainterlyGPU;
using Rhino;
using Grasshopper;
using Rhino.Geometry;

namespace PainterlyExpansion.PainterlyGPU
{
    /// <summary>
    /// Holds one accelerator, the two Eulerian solvers built on it and the device mesh, and exposes
    /// timing fields that each method overwrites rather than accumulates.
    /// </summary>
    public class PainterlyCompute
    {
        /// <summary>
        /// Accelerator used for general processing Kernels
        /// </summary>
        Accelerator accelerator;

        /// <summary>
        /// Information regarding Mesh and its data
        /// </summary>
        public Aurora.PainterlyTypes.PainterlyMesh painterlyMesh;

        /// <summary>
        /// Performance diagnostics
        /// </summary>
        public double deviceTime;
        /// <summary>
        /// kernelTime is written only by UpdateVecs; deviceTime, searchTime, syncTime and hostTime
        /// are also reused by the folding CalculateVectors with different meanings and rounding.
        /// </summary>
        public double kernelTime;
        public string kernelDescription;
        /// <summary>
        /// Rebuilt after every Eulerian solve with the brick counts and the overflow flag.
        /// </summary>
        public string eulerianVals;
        public double searchTime;
        public double syncTime;
        public double hostTime;
        public double bendingCalcTime;
        /// <summary>
        /// A ready-to-display line holding the host sort time, or 0 on the Eulerian path where
        /// nothing is sorted.
        /// </summary>
        public string kernelSort;
        public double deviceTotalTime;
        /// <summary>
        /// Set to the total elapsed time when the spatial-hash path reaches the vector-clearing
        /// step.
        /// </summary>
        public double missingTime;
        public EulerianExpansionSolver EulerianSolver;
        /// <summary>
        /// Keeps its configuration between calls; the retry loop in the folding CalculateVectors
        /// grows its capacities in place.
        /// </summary>
        public EulerianExpansionSparseSolver EulerianSparseSolver;
        /// <summary>
        /// Both solvers are constructed on the accelerator passed in here, so their buffers live on
        /// the same device as the mesh buffers they later read.
        /// </summary>
        public PainterlyCompute(Accelerator accel)
        {
            accelerator = accel;
            EulerianSolver = new EulerianExpansionSolver(accelerator);
            EulerianSparseSolver = new EulerianExpansionSparseSolver(accelerator);
        }

        /// <summary>
        /// Uploads vecs, runs PainterlyKernel.UpdateVecs with one thread per element and returns a
        /// new host array read back from the device; its five timing fields are whole milliseconds
        /// because ElapsedMilliseconds truncates, unlike the other methods which round fractional
        /// milliseconds.
        /// </summary>
        public Vector3[] UpdateVecs(PainterlyTypes.Vector3[] vecs)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            var gpuVecs = accelerator.Allocate1D(vecs);
            timer.Stop();
            deviceTime = timer.ElapsedMilliseconds;

            timer.Reset();
            timer.Start();
            var kernel = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<PainterlyTypes.Vector3>>(PainterlyKernel.UpdateVecs);
            timer.Stop();
            kernelTime = timer.ElapsedMilliseconds;

            timer.Reset();
            timer.Start();
            // The launch returns before the work finishes, so searchTime here measures only the
            // enqueue; execution cost shows up in syncTime below.
            kernel(vecs.Length,
                gpuVecs.View);
            timer.Stop();
            searchTime = timer.ElapsedMilliseconds;

            timer.Reset();
            timer.Start();
            accelerator.Synchronize();
            timer.Stop();
            syncTime = timer.ElapsedMilliseconds;

            timer.Reset();
            timer.Start();



            // Reading back after Synchronize guarantees the kernel's writes are complete.
            vecs = gpuVecs.GetAsArray1D();

            timer.Stop();
            hostTime = timer.ElapsedMilliseconds;
            return vecs;
        }
        /// <summary>
        /// Recomputes face normals for all faces, vertex normals for the listed vertices and a
        /// compacted list of active faces, then copies only the vertex normals to the host; face
        /// normals, flags and active-face indices stay on the device.
        /// </summary>
        public void CalculateNormals(PainterlyKernelCluster pK, int[] activeVerts)
        {
            // The active-face counter is zeroed before any kernel runs so CompactActiveFaces
            // counts only this call's faces; _zero1 serves as the zero source.
            painterlyMesh.FaceNormals.deviceActiveFaceCount.CopyFromCPU(_zero1);
            int numFaces = painterlyMesh.FaceNormals.hostFaceNormals.Length;
            var gpuActiveVerts = accelerator.Allocate1D(activeVerts);

            painterlyMesh.FaceNormals.deviceActiveFaceCount.CopyFromCPU(new int[1]);
            // Enqueued first because VertexNormalKernel below is handed deviceFaceNormals, which
            // this kernel writes.
            pK.FaceNormalKernel(painterlyMesh.FaceNormals.hostFaceNormals.Length,
                painterlyMesh.Faces.deviceFaces.View,
                painterlyMesh.deviceVerts.View,
                painterlyMesh.FaceNormals.deviceFaceNormals.View,
                painterlyMesh.Normals.deviceVertexNormalFlags.View,
                painterlyMesh.FaceNormals.deviceFaceFlags.View
                );

            // One thread per entry of activeVerts, each reaching its vertex through gpuActiveVerts
            // and its faces through deviceConnectedFaces.
            pK.VertexNormalKernel(activeVerts.Length,
                gpuActiveVerts.View,
                painterlyMesh.Vertices.deviceConnectedFaces.View,
                painterlyMesh.FaceNormals.deviceFaceNormals.View,
                painterlyMesh.Normals.deviceVertexNormals.View
                );

            pK.CompactActiveFaces(
                numFaces,
                painterlyMesh.FaceNormals.deviceFaceFlags.View,
                painterlyMesh.FaceNormals.deviceActiveFaceIndices.View,
                painterlyMesh.FaceNormals.deviceActiveFaceCount.View
                );

            // Waits for all three kernels before the copy back and before freeing gpuActiveVerts,
            // which the vertex kernel reads.
            accelerator.Synchronize();

            painterlyMesh.Normals.deviceVertexNormals.CopyToCPU(painterlyMesh.Normals.hostVertexNormals);
            gpuActiveVerts.Dispose();
        }

        /// <summary>
        /// Runs the brush-input kernel over every vertex, then returns in rebuildIndices the
        /// ascending indices of vertices whose device flag ended up positive; it also updates the
        /// host vertex-normal flags, the host active range and the last mouse sample.
        /// </summary>
        public void CalculateUserInput(UserInputKernels userInputKernels, PainterlyTypes.Vector3[] verts, PainterlyTypes.Vector3[] mouseSamples, PainterlyTypes.Vector3[] camVecs, float[] userParams, int[] keys, out List<int> rebuildIndices)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            int[] dFlags = new int[verts.Length];

            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Pre-Kernel: EdgeFlag Processing Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();

            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Pre-Kernel: Vector Processing Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";
            timer.Restart();

            // A single sample is padded to two, the second being the previous call's last sample;
            // e.g. one new sample A with stored sample B uploads [A, B].
            if (mouseSamples.Length == 1)
            {
                var paddedSamples = new PainterlyTypes.Vector3[2];
                paddedSamples[0] = mouseSamples[0];
                try
                {
                    paddedSamples[1] = PainterlyBehaviors.painterlyMesh.lastSample[0];
                }
                catch
                {
                    PainterlyBehaviors.painterlyMesh.lastSample = new PainterlyTypes.Vector3[1];
                    PainterlyBehaviors.painterlyMesh.lastSample[0] = new PainterlyTypes.Vector3(0f, 0f, 0f);
                    paddedSamples[1] = new PainterlyTypes.Vector3(0f, 0f, 0f);
                }
                mouseSamples = paddedSamples;
            }
            var gpuMouseSamples = accelerator.Allocate1D(mouseSamples);

            // Ensures the allocation below has an array to upload.
            if (PainterlyBehaviors.painterlyMesh.lastSample == null)
            {
                PainterlyBehaviors.painterlyMesh.lastSample = new PainterlyTypes.Vector3[1];
            }
            var gpuLastSample= accelerator.Allocate1D(PainterlyBehaviors.painterlyMesh.lastSample);
            var gpuCamSamples = accelerator.Allocate1D(camVecs);

            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Pre-Kernel: Samples Processing Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();


            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Distance Sample Data Transfer Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();

            var gpuParams = accelerator.Allocate1D(userParams);
            var gpuKeyCode = accelerator.Allocate1D(keys);

            // With enableSplit set, the active range, vertex topology and distance field are
            // re-uploaded from the host mesh so the kernel reads device data matching the current
            // Rhino mesh.
            if (PainterlyBehaviors.enableSplit)
            {
                painterlyMesh.ActiveRange.updateActiveRangeData(PainterlyBehaviors.painterlyMesh.activeRange, accelerator);
                painterlyMesh.Vertices.UpdateVertexTopologyData(PainterlyBehaviors.painterlyMesh.gpuTopology, accelerator);
                painterlyMesh.InputVariables.UpdateDistanceField(PainterlyBehaviors.painterlyMesh.Mesh, accelerator);
            }
            // Aliases the long-lived device flag buffer rather than allocating one, so it is
            // neither created nor disposed here.
            var gpuVertFlags = painterlyMesh.Normals.deviceVertexNormalFlags;

            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Data Transfer Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";
            timer.Restart();

            // Launched with one thread per host vertex, so verts.Length must match the vertex
            // count of the device buffers; the trailing numbers mark argument positions.
            userInputKernels.ProcessUserInput(verts.Length, 
                painterlyMesh.deviceVerts.View,//0 
                painterlyMesh.MotionVectors.deviceSculptVectors.View,//1 
                painterlyMesh.MotionVectors.devicePaintVectors.View,//2 
                gpuMouseSamples.View,//3 
                gpuCamSamples.View,//4 
                gpuKeyCode.View, //5
                gpuParams.View,//6 
                painterlyMesh.InputVariables.deviceDistanceField.View, //7
                painterlyMesh.Vertices.deviceConnectedVertices.View, //8
                painterlyMesh.Vertices.deviceConnectedVertexCounts.View,  //9
                painterlyMesh.ActiveRange.deviceActiveRange.View, //10
                painterlyMesh.Vertices.deviceBorderRange.View,    //11
                gpuVertFlags.View,     //12
                painterlyMesh.Vertices.deviceOriginalVertices.View );  //13

            // Synchronize must come before the temporary buffers are disposed, because the kernel
            // reads them.
            accelerator.Synchronize();
            gpuMouseSamples.Dispose();
            gpuLastSample.Dispose();
            gpuCamSamples.Dispose();
            gpuParams.Dispose();
            gpuKeyCode.Dispose();
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Kernel Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();
            // dFlags now refers to the same array as hostVertexNormalFlags, read back after the
            // kernel wrote the flags.
            painterlyMesh.Normals.hostVertexNormalFlags = gpuVertFlags.GetAsArray1D();
            dFlags = painterlyMesh.Normals.hostVertexNormalFlags;
            PainterlyBehaviors.painterlyMesh.activeRange = painterlyMesh.ActiveRange.deviceActiveRange.GetAsArray1D().ToList();
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Flags/ActiveRange Retrieval Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();
            try
            {
                // Stores mouseSamples at index keys.Length - 1 as the next call's last sample; if
                // that index is outside mouseSamples, the catch resets lastSample to a one-element
                // array holding the default vector.
                PainterlyBehaviors.painterlyMesh.lastSample[0] = mouseSamples[keys.Length - 1];
            }
            catch (Exception ex) { PainterlyBehaviors.painterlyMesh.lastSample = new PainterlyTypes.Vector3[1]; }

            // — start multithreaded scan —
            int numThreads = 32;
            // Each of the 32 threads owns one bucket, so no list is shared between threads.
            var localVertexBuckets = new List<int>[numThreads];

            for (int i = 0; i < numThreads; i++)
            {
                localVertexBuckets[i] = new List<int>();
            }
            int vertCount = dFlags.Length;
            Parallel.For(0, numThreads, t =>
            {
                // Slice t covers [t*n/32, (t+1)*n/32): for n = 100, slice 0 is 0..2, slice 1 is
                // 3..5 and slice 31 ends at exactly 100, so slices neither overlap nor skip; for n
                // below 32 some slices are empty.
                int start = t * vertCount / numThreads;
                int end = (t + 1) * vertCount / numThreads;
                var bucket = localVertexBuckets[t];
                for (int v = start; v < end; v++)
                {
                    if (dFlags[v] > 0)
                        bucket.Add(v);
                }
            });

            // now merge all threads’ vertices into one List<int>

            var rebuildVertices = new List<int>();
            // Buckets are appended in slice order and each is filled in ascending order, so the
            // result is sorted with no duplicates, and empty when no flag is positive.
            for (int i = 0; i < numThreads; i++)
            {
                rebuildVertices.AddRange(localVertexBuckets[i]);
            }
            rebuildIndices = rebuildVertices;
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser PaintVecs & Input Flag Processing Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";
            timer.Restart();


            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Data 2D array Retrieval Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

        }
        /// <summary>
        /// Computes motion vectors for the vertices in moveList: under enableSplit it rebuilds the
        /// interior-vertex flags, then runs ProcessVectors and CombineVectors over the list and
        /// returns the whole device motion-vector buffer, also refreshing the host active range.
        /// </summary>
        public void CalculateVectors(UserInputKernels userInputKernels, int[] moveList, PainterlyTypes.Vector3[] verts, float[] userParams, out PainterlyTypes.Vector3[] moveVecs)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();

            // Starts all zero; only listed vertices can become 1, so every vertex not in moveList
            // is uploaded as 0.
            int[] edgeFlag = new int[verts.Length];

            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Pre-Kernel Processing Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";


            timer.Restart();
            if (PainterlyBehaviors.enableSplit)
            {
                painterlyMesh.Vertices.UpdateBorderRange(PainterlyBehaviors.painterlyMesh.edgeRange, accelerator);
                // Each iteration writes only edgeFlag[idx] for its own entry; a duplicate index
                // writes the same value twice. The unsigned cast rejects negative indices as well
                // as those past the end, since -1 becomes 4294967295.
                Parallel.For(0, moveList.Length, (i) =>
                {
                    int idx = moveList[i];
                    if ((uint)idx < (uint)edgeFlag.Length)
                    {
                        // A vertex with no naked edges gets 1; a vertex on a naked edge gets 0.
                        if (PainterlyBehaviors.painterlyMesh.Mesh.Vertices.NakedEdgeCount(idx) < 1)
                        {
                            edgeFlag[idx] = 1;
                        }
                        else
                        {
                            edgeFlag[idx] = 0;
                        }
                    }
                });
                // The old buffer is freed and replaced so its length tracks the current vertex
                // count; without enableSplit the previous buffer is reused unchanged.
                painterlyMesh.Vertices.deviceNakedVertices.Dispose();
                painterlyMesh.Vertices.deviceNakedVertices = accelerator.Allocate1D(edgeFlag);
            }

            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Edge Flagging Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();

            var gpuParams = accelerator.Allocate1D(userParams);
            var gpuMoveList = accelerator.Allocate1D(moveList);
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input Vector Data Transfer Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";
            timer.Restart();

            // One thread per moveList entry; CombineVectors is enqueued afterwards and is given
            // the motion vectors ProcessVectors writes, together with the paint and sculpt vectors
            // passed to ProcessUserInput.
            userInputKernels.ProcessVectors(moveList.Length,
                painterlyMesh.deviceVerts.View,//0
                painterlyMesh.MotionVectors.deviceMotionVectors.View,//1
                painterlyMesh.MotionVectors.deviceWeights.View,//2
                gpuParams.View,//3
                painterlyMesh.Vertices.deviceConnectedVertices.View,//4
                painterlyMesh.Vertices.deviceConnectedVertexCounts.View,//5
                painterlyMesh.ActiveRange.deviceActiveRange.View,//6
                painterlyMesh.Vertices.deviceBorderRange.View,//7
                gpuMoveList.View,//8
                painterlyMesh.Vertices.deviceNakedVertices.View //9
                );
            userInputKernels.CombineVectors(moveList.Length,//0
                gpuMoveList.View,//1
                gpuParams.View,//2
                painterlyMesh.deviceVerts.View,//3
                painterlyMesh.MotionVectors.deviceMotionVectors.View,//4
                painterlyMesh.MotionVectors.devicePaintVectors.View,//5
                painterlyMesh.MotionVectors.deviceSculptVectors.View, //6
                painterlyMesh.ActiveRange.deviceActiveRange.View, //7
                painterlyMesh.Vertices.deviceBorderRange.View);


            // Both kernels read gpuParams and gpuMoveList, so they are freed only after
            // Synchronize.
            accelerator.Synchronize();
            gpuParams.Dispose();
            gpuMoveList.Dispose();
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input: Vector Kernel Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();
            var tempActiveRange = painterlyMesh.ActiveRange.deviceActiveRange.GetAsArray1D();
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nP1_User Input: Active Range Retrieval Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();
            PainterlyBehaviors.painterlyMesh.activeRange = tempActiveRange.ToList();
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nP2_User Input: Active Range Retrieval Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

            timer.Restart();
            // Returns the full motion-vector buffer, one entry per device vertex, not just the
            // moved vertices.
            moveVecs = painterlyMesh.MotionVectors.deviceMotionVectors.GetAsArray1D();
            timer.Stop();
            PainterlyBehaviors.timingDiagnostics += "\nUser Input: Vector Data Retrieval Time: " + Math.Round(timer.Elapsed.TotalMilliseconds, 2).ToString() + "ms";

        }

        /// <summary>
        /// When foldingBehaviour is set, computes motion vectors for searchIndices with the sparse
        /// Eulerian solver if eulerianBehaviour is set, otherwise with a spatial-hash neighbour
        /// search followed by a bending pass; rebuildInts is always the single value 0, and with
        /// folding off only deviceTotalTime changes.
        /// </summary>
        public void CalculateVectors(PainterlyKernelCluster kernelCluster, 
            PainterlyTypes.Vector3[] verts, int[] searchIndices, 
            float[] collisionDistance, 
            PainterlyTypes.Vector3[] min, 
            PainterlyTypes.SpatialHash gpuHash, 
            PainterlyTypes.int3[] offsets3D, 
            PainterlyTypes.HalfEdgeGPU[] halfedges, 
            int[] activeHalfEdges, 
            float[] bendingWeight,                                                                                  
            bool foldingBehaviour, 
            PainterlyTypes.Vector3[] mouseSamples, 
            float[] mouseParams, 
            int[,] ConnectedVertices, 
            int[] keyCode, 
            PainterlyTypes.Vector3[] camDir,             
            out int[] rebuildInts)
        {

            int roundVar = 2;
            Stopwatch totalTimer = new Stopwatch();
            Stopwatch timer = new Stopwatch();
            totalTimer.Start();
            timer.Start();

            if (foldingBehaviour)
            {
                Stopwatch hostTimer = new Stopwatch();
                hostTimer.Start();

                // Refreshes device vertex positions from verts before any kernel or solver step
                // reads them.
                painterlyMesh.updateMeshData(verts, accelerator);
                var gpuSearchIndices = accelerator.Allocate1D(searchIndices);
                // Under enableSplit, motion-vector capacity is sized to verts.Length and
                // half-edges, spatial hash and active range are refreshed from the host mesh
                // before use.
                if (PainterlyBehaviors.enableSplit)
                {
                    painterlyMesh.MotionVectors.EnsureCapacity(verts.Length, accelerator);
                    painterlyMesh.HalfEdges.updateHalfEdgeData(halfedges, accelerator);
                    painterlyMesh.SpatialHash.UpdateSpatialHash(PainterlyBehaviors.painterlyMesh.Mesh, accelerator);
                    painterlyMesh.ActiveRange.updateActiveRangeData(PainterlyBehaviors.painterlyMesh.activeRange, accelerator);
                }
                var cDis = accelerator.Allocate1D(collisionDistance);
                var gpuRange = accelerator.Allocate1D(min);

                var gpuOffsets = accelerator.Allocate1D(offsets3D);
                var gpuActiveHalfEdges = accelerator.Allocate1D(activeHalfEdges);
                var gpuWeights = accelerator.Allocate1D(bendingWeight);

                hostTimer.Stop();
                // Here deviceTime is the upload cost, rounded to two decimals.
                deviceTime = Math.Round(hostTimer.Elapsed.TotalMilliseconds, roundVar);
                hostTimer.Restart();



                // The step is retried while it reports an overflow; each retry doubles maxBricks
                // and hashCapacity and re-initializes from the current vertices, so a capacity of
                // N becomes 2N, then 4N after a second overflow. Any exception ends the loop and
                // sets PainterlyBehaviors.error with its message instead of propagating.
                if (PainterlyBehaviors.eulerianBehaviour)
                {
                    var expRetry = true;
                    
                    while (expRetry)
                    {
                        try 
                        {
                            // These values are reassigned on every attempt, so changes made
                            // elsewhere do not reach the step; HaloDilations always comes out as
                            // BlurIterations + 1, i.e. 9.
                            EulerianSparseSolver.Config.PressureGain = 4f;
                            EulerianSparseSolver.Config.GradientGain = 4f;
                            EulerianSparseSolver.Config.BlurIterations = 8;
                            EulerianSparseSolver.Config.HaloDilations = EulerianSparseSolver.Config.BlurIterations + 1;
                            EulerianSparseSolver.Config.VertexStrength = 4f;
                            EulerianSparseSolver.Config.TargetCountPerCell = 0.001f; // we override to 0.001
                            EulerianSparseSolver.Step(painterlyMesh, gpuSearchIndices.View, (int)gpuSearchIndices.Length);
                            expRetry = EulerianSparseSolver.LastOverflowed;
                            if (expRetry)
                            {
                                EulerianSparseSolver.Config.maxBricks *= 2;
                                EulerianSparseSolver.Config.hashCapacity *= 2;
                                EulerianSparseSolver.InitializeFromVertices(PainterlyBehaviors.painterlyMesh.gpuVerts,
                                    EulerianSparseSolver.Config.CellSize,
                                    6,
                                    EulerianSparseSolver.Config.TargetCountPerCell,
                                    EulerianSparseSolver.Config.PressureGain,
                                    EulerianSparseSolver.Config.GradientGain,
                                    EulerianSparseSolver.Config.VertexStrength,
                                    EulerianSparseSolver.Config.BlurIterations,
                                    0f,
                                    EulerianSparseSolver.Config.maxBricks,
                                    EulerianSparseSolver.Config.hashCapacity
                                    );
                            }
                        }
                        catch(Exception ex)
                        {
                            PainterlyBehaviors.error = true;
                            PainterlyBehaviors.eM = "\nEulerian folding calculations is an experimental feature. It has encountered the following error:\n" + ex.Message;
                            expRetry = false;
                        }

                    }
                    // Boxes are sized at 2% of the cell size, e.g. a cell size of 0.5 gives 0.01;
                    // the output arrays and dirty flag are set only when BuildDebugWireBoxes
                    // returns true, so a failed build leaves the previous boxes in place.
                    if (PainterlyBehaviors.eulerianWireBoxes)
                    {
                        float cubeSize = EulerianSparseSolver.Config.CellSize * 0.02f;

                        if (EulerianSparseSolver.BuildDebugWireBoxes(
                                includeSolveSet: PainterlyBehaviors.eulerianWireIncludeSolve,
                                halfSizeScalar: cubeSize,
                                out int vCount,
                                out float[] pos,
                                out float[] nrm,
                                out float[] col))
                        {
                            PainterlyBehaviors.eulerianWireVertexCount = vCount;
                            PainterlyBehaviors.eulerianWirePositions = pos;
                            PainterlyBehaviors.eulerianWireNormals = nrm;
                            PainterlyBehaviors.eulerianWireColors = col;
                            PainterlyBehaviors.eulerianWireDirty = true;
                        }

                    }
                    // The half-edge, bending-weight and collision-distance buffers are not passed
                    // to the solver on this branch and are freed here.
                    accelerator.Synchronize();
                    gpuActiveHalfEdges.Dispose();
                    gpuWeights.Dispose();
                    cDis.Dispose();
                    eulerianVals = "\n| Eulerian Diagnostics |" +
                        $"\nLastBrickCount: {EulerianSparseSolver.LastBrickCount}" +
                        $"\nLastActiveBrickCount : {EulerianSparseSolver.LastActiveBrickCount}" +
                        $"\nLastSolveBrickCount : {EulerianSparseSolver.LastSolveBrickCount}" +
                        $"\nLastOverflowed : {EulerianSparseSolver.LastOverflowed}";
                    hostTimer.Stop();
                    searchTime = Math.Round(hostTimer.Elapsed.TotalMilliseconds, roundVar);
                    hostTimer.Restart();
                    kernelSort = "\n Sort Time: " + (0).ToString() + "ms";

                }
                else
                {



                    // One thread per device vertex, writing each vertex's hash key and index into
                    // the spatial-hash buffers.
                    kernelCluster.HashKeyKernel((int)painterlyMesh.deviceVerts.Length,
                        painterlyMesh.deviceVerts.View,
                        gpuRange.View,
                        painterlyMesh.SpatialHash.deviceIndices.View,
                        painterlyMesh.SpatialHash.deviceKey.View,
                        painterlyMesh.SpatialHash.deviceStartIndices.View,
                        cDis.View);


                    //We Sync as we need to pull the data back for a CPU based sort
                    accelerator.Synchronize();
                    Stopwatch sortTimer = new Stopwatch();
                    sortTimer.Start();

                    // Keys are sorted on the host with their indices carried along, then
                    // re-uploaded into fresh buffers of the same length; the kernels after this
                    // rely on the sorted order.
                    var cpuKey = painterlyMesh.SpatialHash.deviceKey.GetAsArray1D();
                    var cpuIndices = painterlyMesh.SpatialHash.deviceIndices.GetAsArray1D();

                    ParallelRadixSort.Sort(cpuKey, cpuIndices, 11, -1);
                    painterlyMesh.SpatialHash.deviceIndices.Dispose();
                    painterlyMesh.SpatialHash.deviceIndices = accelerator.Allocate1D(cpuIndices);
                    painterlyMesh.SpatialHash.deviceKey.Dispose();
                    painterlyMesh.SpatialHash.deviceKey = accelerator.Allocate1D(cpuKey);
                    // sortTimer is read while still running, so the figure includes the re-upload,
                    // not just the sort.
                    kernelSort = "\n Sort Time: " + Math.Round(sortTimer.Elapsed.TotalMilliseconds, roundVar).ToString() + "ms";





                    //After returning, we need to assign start indices for each unique hash key - this retrieves start points into the array
                    kernelCluster.StartIndicesKernel((int)painterlyMesh.deviceVerts.Length, painterlyMesh.SpatialHash.deviceIndices.View,
                        painterlyMesh.SpatialHash.deviceKey.View,
                        painterlyMesh.SpatialHash.deviceStartIndices.View);
                    accelerator.Synchronize();

                    hostTimer.Stop();
                    hostTimer.Restart();

                    timer.Stop();
                    // Records the total elapsed time so far, just before the search kernels are
                    // launched.
                    missingTime = Math.Round(totalTimer.Elapsed.TotalMilliseconds, roundVar);

                    //Clear Vectors
                    kernelCluster.ClearVectorsKernel((int)gpuSearchIndices.Length, gpuSearchIndices.View,
                        painterlyMesh.MotionVectors.deviceMotionVectors.View,
                        painterlyMesh.MotionVectors.deviceWeights.View);


                    // Each search index gets 27 threads, one per second-dimension slot, e.g. 1,000
                    // search indices launch 27,000 threads, all writing into the motion vectors
                    // and weights cleared above.
                    kernelCluster.LoadedKernel(new Index2D((int)gpuSearchIndices.Length, 27), 
                        painterlyMesh.deviceVerts.View, gpuSearchIndices.View,
                        painterlyMesh.MotionVectors.deviceMotionVectors.View, 
                        painterlyMesh.MotionVectors.deviceWeights.View, 
                        cDis.View, gpuRange.View, 
                        painterlyMesh.SpatialHash.deviceIndices.View,
                        painterlyMesh.SpatialHash.deviceKey.View,
                        painterlyMesh.SpatialHash.deviceStartIndices.View,
                        gpuOffsets.View);
                    accelerator.Synchronize();


                    hostTimer.Stop();
                    searchTime = Math.Round(hostTimer.Elapsed.TotalMilliseconds, roundVar);
                    hostTimer.Restart();
                    // One thread per pair of half-edges by integer division: 600 entries launch
                    // 300 threads, and 601 also gives 300.
                    kernelCluster.BendingKernel((int)painterlyMesh.HalfEdges.deviceHalfEdge.View.Length / 2, painterlyMesh.deviceVerts.View,
                        painterlyMesh.HalfEdges.deviceHalfEdge.View, gpuActiveHalfEdges.View,
                        painterlyMesh.MotionVectors.deviceMotionVectors.View,
                        painterlyMesh.MotionVectors.deviceWeights.View,
                        gpuWeights.View, cDis.View);

                    // The bending kernel reads the three buffers freed next, so Synchronize must
                    // come first.
                    accelerator.Synchronize();
                    gpuActiveHalfEdges.Dispose();
                    gpuWeights.Dispose();
                    cDis.Dispose();

                    hostTimer.Stop();
                    bendingCalcTime = Math.Round(hostTimer.Elapsed.TotalMilliseconds, roundVar);

                }

                // Allocated before the branch and used by both, so they are freed here once.
                gpuSearchIndices.Dispose();
                gpuRange.Dispose();
                gpuOffsets.Dispose();
                hostTimer.Restart();

                rebuildInts = new int[1] { 0 };

                hostTimer.Stop();

                hostTime = Math.Round(hostTimer.Elapsed.TotalMilliseconds, roundVar);
                totalTimer.Stop();
                deviceTotalTime = Math.Round(totalTimer.Elapsed.TotalMilliseconds, roundVar);
            }
            else { rebuildInts = new int[1] { 0 }; totalTimer.Stop(); deviceTotalTime = Math.Round(totalTimer.Elapsed.TotalMilliseconds, roundVar); }





        }


        /// <summary>
        /// One-element zero array shared by every instance as the source for resetting device
        /// counters.
        /// </summary>
        private static readonly int[] _zero1 = new int[1];

        /// <summary>
        /// Uploads verts, normals and a starting curvature array, runs curvatureKernel with one
        /// thread per normal against the connectivity buffers in painterlyMesh, and returns the
        /// read-back curvature as a new array in curvatureOut.
        /// </summary>
        public void CalculateCurvature(Action<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<int>, ArrayView<float>> curvatureKernel, 
            Vector3[] verts, 
            Vector3[] normals, 
            int[,] topology, 
            int[] neighbors, float[] gpuCurvature,
            out float[] curvatureOut )
        {

            var gpuVerts = accelerator.Allocate1D(verts);
            var gpuNormals= accelerator.Allocate1D(normals);
            var gpuCurves = accelerator.Allocate1D(gpuCurvature);
            curvatureKernel((int)gpuNormals.Length, gpuVerts.View, gpuNormals.View, (painterlyMesh.Vertices.deviceConnectedVertices.View), (painterlyMesh.Vertices.deviceConnectedVertexCounts.View), gpuCurves.View);
            // Synchronize before read-back and before the three temporary buffers are disposed.
            accelerator.Synchronize();
            gpuCurvature = gpuCurves.GetAsArray1D();
            gpuVerts.Dispose();
            gpuNormals.Dispose();
            gpuCurves.Dispose();
            curvatureOut = gpuCurvature;
        }
    }

}

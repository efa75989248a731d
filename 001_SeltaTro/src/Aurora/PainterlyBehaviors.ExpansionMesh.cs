/*
 * Holds the component's shared static runtime switches and diagnostics buffers, a small stopwatch
 * that costs nothing when disabled, and the constructor that turns a Rhino mesh into a
 * PainterlyExpansionMesh ready for GPU simulation. Construction runs in stages: clean the input
 * mesh and convert it to Plankton, fill host vertex and face lists and topology tables, build the
 * R-tree, spatial hash and sharp edges, then upload vertices and motion vectors and load kernels
 * on the accelerator from _lastContext. A stage string and status callback follow this path, and
 * the token is checked between stages. The viewport path then uploads a clip-matrix uniform, draws
 * guide curves and draws sharp edges in a colour chosen by the analysis flags.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Eto.Drawing;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;
using ghgl;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using PlanktonGh;

using Timer = System.Timers.Timer;

using Parallel = System.Threading.Tasks.Parallel;
using System.Collections.Concurrent;
using System.Collections.Immutable;

using System.Diagnostics;
using Eto.Forms;
using Aurora.PainterlyGPU;
using Rhino.Render;

using Plankton;
using Plankton.Core;

using ILGPU;
using ILGPU.Runtime;
using ILGPU.Algorithms;
using PainterlyExpansion;
using PainterlyExpansion.PainterlyGPU;
using PainterlyExpansion.PainterlyTypes;

using Rhino.Input;
using Rhino.Input.Custom;
using System.Text;



#endregion

namespace Aurora
{
    #region Public Class

    public partial class PainterlyBehaviors : GLShaderComponentBase
	{
		#region Runtime state moved from legacy ExpansionBehaviors

        public static bool eulerianWireBoxes = false;
        public static bool eulerianWireIncludeSolve = true;
        public static int eulerianWireVertexCount = 0;
        public static bool eulerianWireDirty = false;
        public static bool foldingBehaviour = true;

        // Diagnostics mode controls (persisted in UI as XML)
        // Precedence when multiple are enabled: Off > Advanced > Basic
        private static DiagnosticsMode s_diagnosticsMode = DiagnosticsMode.Basic;

        // Diagnostics buffers (UI kept in marshalled UI thread; we keep a sanitized snapshot and avoid locks on draw thread)
        private static readonly object s_diagLock = new object();
        private static readonly StringBuilder s_diagSb = new StringBuilder(4096);
        /// <summary>
        /// Readers on the draw thread read this reference without taking s_diagLock; publishing a
        /// new string replaces it whole, and volatile makes each read see the latest published
        /// reference.
        /// </summary>
        private static volatile string s_diagSnapshot = string.Empty;

        public static bool expirationCheck = false;
        public static DateTime expiration = new DateTime(2026, 2, 1);
        public static DisplayMaterial mat = new DisplayMaterial();
        public static string rTreeRebuild = "";
        public static string rTreeOld = "";
        public static bool run = false;
        public static bool runGPU = true;
        public static bool mouseForce = false;
        public static bool enableSplit = false;
        public static bool polish = false;
        public static bool updateAnalysis = true;
        public static bool eulerianBehaviour = false;
        public static bool stylizedStriations = false;
        public static bool noAnalysis = true;
        public static bool cAnalysis = false;
        public static bool dAnalysis = false;
        public static double minAngle = 0;
        public static double maxAngle = 35;
        public static List<string> devs = new List<string>();
        public static bool paintOnly = false;
        public static int keycount = 0;
        public static List<Curve> curves = new List<Curve>();
        public static List<Curve> fCurves = new List<Curve>();
        public static bool updateCol = false;
        public static bool error = false;
        public static string eM = "Test";
        public static List<Point3d> _displayPoints = new List<Point3d>();
        public static bool expireAsync = false;
        public static bool runAsync = true;
        public static bool reset = false;
        public static bool runReset = false;
        public static bool resetComplete = false;
        public static bool _isWarmingMesh = false;
        public static bool _isWarmComplete = false;
        /// <summary>
        /// State of the previous depth-based mouse sample; the point and direction stay Unset and
        /// the valid flag false until a first sample is stored.
        /// </summary>
        private static bool _prevDepthMouseValid = false;
        private static Point3d _prevDepthMouseSample = Point3d.Unset;
        private static Vector3d _prevDepthMouseDir = Vector3d.Unset;
        private static int _prevDepthMouseTick = 0;

        // Minimal timer abstraction to avoid noisy instrumentation
        private struct DiagStopwatch
        {
            /// <summary>
            /// When false, Start, Stop and Restart leave the counters alone and ElapsedMilliseconds
            /// reports 0, so timing code can stay in place at no cost.
            /// </summary>
            private readonly bool _enabled;
            /// <summary>
            /// Raw Stopwatch timestamp of the latest Start; meaningful only while _running is true.
            /// </summary>
            private long _start;
            /// <summary>
            /// Ticks summed over finished Start/Stop intervals.
            /// </summary>
            private long _elapsed;
            private bool _running;

            public DiagStopwatch(bool enabled)
            {
                _enabled = enabled;
                _start = 0;
                _elapsed = 0;
                _running = false;
            }

            /// <summary>
            /// Returns an already running stopwatch; when disabled it is returned inert.
            /// </summary>
            public static DiagStopwatch StartNew(bool enabled)
            {
                var sw = new DiagStopwatch(enabled);
                sw.Start();
                return sw;
            }

            public void Start()
            {
                if (!_enabled)
                    return;
                // A second Start while running is ignored so the open interval keeps its first
                // timestamp.
                if (_running)
                    return;
                _running = true;
                _start = Stopwatch.GetTimestamp();
            }

            public void Stop()
            {
                if (!_enabled)
                    return;
                // Stop without a matching Start does nothing, so repeated Stops never add time
                // twice.
                if (!_running)
                    return;
                var now = Stopwatch.GetTimestamp();
                // Adds only the closing interval; earlier intervals are already in _elapsed, so
                // Start/Stop pairs accumulate.
                _elapsed += (now - _start);
                _running = false;
            }

            /// <summary>
            /// Clears all counters even when disabled and leaves the watch stopped.
            /// </summary>
            public void Reset()
            {
                _running = false;
                _start = 0;
                _elapsed = 0;
            }

            /// <summary>
            /// Unlike Reset, this starts a fresh interval at once; a disabled watch is cleared and
            /// stays stopped.
            /// </summary>
            public void Restart()
            {
                if (!_enabled)
                {
                    _running = false;
                    _start = 0;
                    _elapsed = 0;
                    return;
                }
                _elapsed = 0;
                _start = Stopwatch.GetTimestamp();
                _running = true;
            }

            public long ElapsedMilliseconds
            {
                get
                {
                    if (!_enabled)
                        return 0;
                    // Includes the open interval when running, so the value can be read
                    // mid-measurement.
                    long total = _elapsed;
                    if (_running)
                        total += (Stopwatch.GetTimestamp() - _start);
                    // Converts ticks to milliseconds through the platform frequency; with a
                    // frequency of 10,000,000 and 25,000,000 ticks the result is 2500.
                    return (long)((total * 1000.0) / Stopwatch.Frequency);
                }
            }
        }

        public partial class PainterlyExpansionMesh
        {
            public PlanktonMesh Mesh;
            public int CurrentIteration;

            List<Point3f> pV;
            List<MeshFace> pF;
            public bool Grow;
            public int MaxVertexCount;

            public Point3d Attractor;
            public bool UseRTree;

            public RTree _rTree;

            public double EdgeLengthWeight = 1;
            public double CollisionDistance = 20;
            public double CollisionWeight = 1;
            public double BendingResistanceWeight = 2.5;

            public int activeCount;
            public List<int> activeHE;
            public List<bool> visitedVert;

            /// <summary>
            /// Static, so one array is shared by every instance; each constructor replaces it with
            /// one flag per vertex of the newest mesh.
            /// </summary>
            public static bool[] activeFlags;

            public List<float> activeRange;

            public List<System.Drawing.Color> cols;
            public List<double> edgeRange;

            //Curvature analysis
            public List<float> curvature;
            public float[] curvatureA;
            public float[] curvatureB;

            //Mouse indices
            public List<int>[] mouseIndices;
            public Vector3[] lastSample;

            public int lastSampleIndex;
            public int maxSamples;

            // High-performance topology structures (pure arrays for ILGPU)
            public bool calculateTopology;
            public VertexFaceTopology vFT;
            public AdjacentFaceTopology aFT;
            public FaceVertices fV;
            public List<Vector3d> totalWeightedMoves;

            public List<Vector3d> paintVecs;
            public List<double> totalWeights;

            List<Vector3d> velocities;

            //GPU Diagnostic Data
            public string? gpuDiagnostics;
            /// <summary>
            /// Eight labels paired by index with the eight entries of timing.
            /// </summary>
            public List<string> diagnosticTitles = new List<string>
    {
        
        "SplitFace: ","ClearForces: ","EdgeForce: ", "SpatialSearch: ", "BendingResistance: ","MoveVertices: ", "BuildMesh: ", "Update Total: "
    };
            public List<int> timing = new List<int> { 0, 0, 0, 0, 0, 0, 0, 0 };

            //GPU Data
            public List<Point3d> points = new List<Point3d>();
            public SpatialHash gpuHash;
            public List<Point3d>? ptBounds;

            public Vector3[]? minBounds;

            //Attractors
            public SpatialHash attHash;
            public List<Point3d>? attBounds;

            public Vector3[]? minAttBounds;
            public Vector3[]? attNormals;
            public Vector3[]? attVerts;
            public bool enableAtt;
            /// <summary>
            /// The 27 integer offsets of a 3×3×3 block of cells, from (-1,-1,-1) to (1,1,1),
            /// including (0,0,0).
            /// </summary>
            public int3[]? offsets3D = new int3[]
            {
                new int3(-1, -1, -1), new int3(-1, -1, 0), new int3(-1, -1, 1),
                new int3(-1, 0, -1), new int3(-1, 0, 0), new int3(-1, 0, 1),
                new int3(-1, 1, -1), new int3(-1, 1, 0), new int3(-1, 1, 1),
                new int3(0, -1, -1), new int3(0, -1, 0), new int3(0, -1, 1),
                new int3(0, 0, -1), new int3(0, 0, 0), new int3(0, 0, 1),
                new int3(0, 1, -1), new int3(0, 1, 0), new int3(0, 1, 1),
                new int3(1, -1, -1), new int3(1, -1, 0), new int3(1, -1, 1),
                new int3(1, 0, -1), new int3(1, 0, 0), new int3(1, 0, 1),
                new int3(1, 1, -1), new int3(1, 1, 0), new int3(1, 1, 1)
            };
            private BoundingBox bbox;

            public Vector3[]? gpuVerts;
            public float[] gpuActiveRange;
            public int[]? gpuActiveIndices;
            public Vector3[]? gpuVecs;
            public float[]? gpuWeights;
            public float[]? colDist;
            public float[]? bendingWeights;
            public HalfEdgeGPU[]? halfedges;
            public List<Vector3> normals;
            public float[]? averageCurvature;

            public VertexTopology gpuTopology;

            //New Topo Calculation - Pure arrays for ILGPU
            public int[,] vertexNeighbors;
            public int[] vertexNeighborCount;
            public int[,] adjacentFaces;
            public int[,] vertexFaces;
            public int[] vertexFaceCount;
            public int[,] faceVertices;
            public int[,] topoFaces;
            public int[,] topoVerts;

            private PainterlyKernelCluster kernelCluster;

            /// <summary>
            /// This knows all kernels that do stuff relating to user input.
            /// </summary>
            private PainterlyGPU.UserInputKernels userInputKernels;

            public PainterlyCompute pCompute;
            private Action<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<int>, ArrayView<float>> curvatureKernel;

            /// <summary>
            /// Fixed seed, so the random sequence is the same on every run.
            /// </summary>
            private Random random = new Random(0);

            public List<(int origFaceIndex, int newFaceIndex)> SplitFaceMap = new List<(int, int)>();
            public List<int> splitFaceList = new List<int>();
            public List<int> updateVertexList = new List<int>(); // Track vertices that need updating
            private int[] _faceStamp;
            private int _faceStampEpoch;

            /// <summary>
            /// The startingMesh argument is modified in place and then kept in
            /// PainterlyBehaviors.tempMesh; attMesh is not read in this constructor.
            /// </summary>
            public PainterlyExpansionMesh(Mesh startingMesh, Mesh attMesh, System.Threading.CancellationToken token, Action<string> statusUpdate = null)
            {
                _faceStampEpoch = 1;
                CurrentIteration = 0; // Wrap everything in try-catch
                // Updated before each stage so the general catch below can report where
                // construction failed.
                string stage = "Start";
                var totalStopwatch = System.Diagnostics.Stopwatch.StartNew();
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    if (statusUpdate != null)
                        statusUpdate("Converting mesh to Plankton...");
                    token.ThrowIfCancellationRequested();
                    // Convert Mesh to PlanktonMesh
                    try
                    {
                        // Defensive: clean up the mesh before conversion
                        stage = "Plankton Start";
                        // Compacting, culling degenerate faces and unused vertices and extracting
                        // non-manifold edges all change startingMesh itself, so the later
                        // index-based reads of its vertices and normals see the cleaned mesh.
                        startingMesh.Compact();
                        startingMesh.Faces.CullDegenerateFaces();
                        startingMesh.ExtractNonManifoldEdges(false);
                        startingMesh.Vertices.CullUnused();
                        Mesh = startingMesh.ToPlanktonMesh();
                        Mesh.Compact();
                        PainterlyBehaviors.tempMesh = startingMesh;
                        stage = "Plankton End";
                    }
                    catch (Exception ex)
                    {
                        PainterlyBehaviors.eM = $"Error converting to Plankton Mesh: \n{ex.Message}";
                        PainterlyBehaviors.error = true;
                    }
                    stopwatch.Stop();
                    _ResetTimer = $"\nPlanktonMesh Build Time: {stopwatch.ElapsedMilliseconds:F2}";
                    stopwatch.Restart();
                    stage = "Topology Start";
                    calculateTopology = true;
                    if (statusUpdate != null)
                        statusUpdate("Initializing mesh topology and vertex arrays...");
                    token.ThrowIfCancellationRequested();
                    velocities = new List<Vector3d>();
                    activeHE = new List<int>();
                    activeCount = 0;
                    pV = new List<Point3f>();
                    pF = new List<MeshFace>();
                    // Pre-sizing with default entries lets the parallel loop assign by index, each
                    // iteration writing its own slot with no Add and no shared growth.
                    pV.AddRange(new Point3f[Mesh.Vertices.Count]);
                    stage = "Topology Start2";
                    // This loop runs over Mesh.Vertices.Count and reads Mesh.Vertices, so its
                    // indices follow the Plankton vertex set.
                    Parallel.For(0, Mesh.Vertices.Count, i =>
                    {
                        pV[i] = Mesh.Vertices[i].ToPoint3f();
                    });
                    stage = "Topology Start3";
                    pF.AddRange(new MeshFace[Mesh.Faces.Count]);
                    Parallel.For(0, Mesh.Faces.Count, i =>
                    {
                        try
                        {
                            stage = "Topology Start4";
                            int[] verts = Mesh.Faces.GetFaceVertices(i);
                            // Only triangles and quads are written; faces with any other vertex
                            // count keep the default MeshFace from the pre-sized list.
                            if (verts.Length == 3)
                            {
                                pF[i] = new MeshFace(verts[0], verts[1], verts[2]);
                            }
                            else if (verts.Length == 4)
                            {
                                pF[i] = new MeshFace(verts[0], verts[1], verts[2], verts[3]);
                            }
                        }
                        catch (Exception)
                        {
                            // Used when reading face vertices throws; three halfedges are walked
                            // from the face's first halfedge and their start vertices form a
                            // triangle.
                            var start = Mesh.Halfedges[Mesh.Faces[i].FirstHalfedge].StartVertex;
                            var next = Mesh.Halfedges[Mesh.Halfedges[Mesh.Faces[i].FirstHalfedge].NextHalfedge].StartVertex;
                            var nextnext = Mesh.Halfedges[Mesh.Halfedges[Mesh.Halfedges[Mesh.Faces[i].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
                            pF[i] = new MeshFace(start, next, nextnext);
                        }
                    });
                    activeFlags = new bool[Mesh.Vertices.Count];
                    stage = "Topology Start5";

                    vFT = new VertexFaceTopology(Mesh);

                    stage = "Topology Start6";
                    aFT = new AdjacentFaceTopology(Mesh);
                    stage = "Topology Start7";
                    fV = new FaceVertices(Mesh);
                    stage = "Topology End";
                    if (statusUpdate != null)
                        statusUpdate("Initializing GPU data arrays...");
                    token.ThrowIfCancellationRequested();
                    stage = "GPU Start";

                    totalWeightedMoves = new List<Vector3d>();

                    // Sets capacity only; the list still has zero entries after this line.
                    paintVecs = new List<Vector3d>(Mesh.Vertices.Count);

                    totalWeights = new List<double>();
                    visitedVert = new List<bool>();
                    // Replaces the initial list with exactly eight zeros so indices stay aligned
                    // with diagnosticTitles.
                    timing = new();
                    timing.AddRange(new int[8]);
                    var aR = new List<float>();
                    aR.AddRange(new float[Mesh.Vertices.Count]);
                    activeRange = aR;
                    if (PainterlyBehaviors.activeEdge)
                    {
                        edgeRange = PainterlyBehaviors.openEdge(startingMesh);
                    }
                    else
                    {
                        edgeRange = PainterlyBehaviors.openEdge(startingMesh);
                    }
                    _rTree = new RTree();
                    _rTree = InitRTree();
                    cols = new List<System.Drawing.Color>();
                    // One white colour per vertex, so colour indices match vertex indices from the
                    // start.
                    cols.AddRange(Enumerable.Repeat(System.Drawing.Color.White, Mesh.Vertices.Count));


                    normals = new List<Vector3>();
                    normals.AddRange(new Vector3[Mesh.Vertices.Count]);

                    stage = "GPU End";
                    if (statusUpdate != null)
                        statusUpdate("Running curvature analysis...");
                    token.ThrowIfCancellationRequested();
                    curvature = new List<float>();
                    // Zero-filled, so the average stored below is 0 until curvature is computed;
                    // with zero vertices Average throws and construction fails at stage "Curvature
                    // Start".
                    curvature.AddRange(new float[Mesh.Vertices.Count]);
                    averageCurvature = new float[1];

                    stage = "Curvature Start";
                    averageCurvature[0] = curvature.Average();
                    if (statusUpdate != null)
                        statusUpdate("Preparing spatial hash and GPU topology...");
                    stage = "Hash Start";
                    token.ThrowIfCancellationRequested();
                    colDist = new float[4];
                    ptBounds = new List<Point3d>();
                    ptBounds.AddRange(new Point3d[Mesh.Vertices.Count]);
                    // The loop below indexes gpuVerts, normals and ptBounds with startingMesh
                    // indices while normals and ptBounds are sized from the Plankton mesh, so both
                    // meshes must have the same vertex count and order.
                    gpuVerts = new Vector3[startingMesh.Vertices.Count];
                    stage = "Hash Start2";
                    gpuTopology = new();
                    // Normals are read by index from startingMesh. They are computed first when the
                    // mesh does not carry one normal per vertex.
                    if (startingMesh.Normals.Count != startingMesh.Vertices.Count)
                        startingMesh.Normals.ComputeNormals();
                    for (int i = 0; i < startingMesh.Vertices.Count; i++)
                    {
                        normals[i] = new(startingMesh.Normals[i]);
                        gpuVerts[i] = new(startingMesh.Vertices[i]);
                        ptBounds[i] = Mesh.Vertices[i].ToPoint3d();
                    }
                    stage = "Hash Start3";
                    gpuTopology = new(Mesh);
                    stage = "Hash Start4";
                    gpuTopology.UpdateTopology(Mesh, true);
                    minBounds = new Vector3[2];
                    gpuHash = new();
                    // Scaling by 1.1 about the centre pads the box; an x range of 0 to 100 (centre
                    // 50) becomes -5 to 105, and the padded minimum corner is the hash origin.
                    BoundingBox box = new BoundingBox(ptBounds);
                    box.Transform(Transform.Scale(box.Center, 1.1));
                    Vector3 min = new Vector3(box.Min);
                    minBounds[0] = min;
                    // Hash cells are sized by CollisionDistance, 20 by default.
                    gpuHash.CreateSpatialHash(Mesh, min, (float)CollisionDistance, Mesh.Vertices.Count);
                    var ang = 0.5235987901687622; // thirty degrees in radians
                    stage = "Hash Start5";
                    // Fills topoFaces and topoVerts by reference; the sharp-edge search on the
                    // next line depends on them being built first.
                    EdgeTopology.ConstructEdgeTopology(ref topoFaces, ref topoVerts, startingMesh);
                    PainterlyBehaviors._SharpEdges = Aurora.Utilities.Display.CalculateSharpEdges(startingMesh, topoFaces, topoVerts, ang);
                    stage = "Hash Start6";
                    stage = "Kernel Start";
                    if (statusUpdate != null)
                        statusUpdate("Loading GPU kernels...");
                    token.ThrowIfCancellationRequested();
                    stage = "Kernel Start: Create Context";
                    // Every GPU object below uses the accelerator of _lastContext, which must
                    // already exist.
                    pCompute = new(_lastContext.GetAccelerator());
                    pCompute.painterlyMesh = new(Mesh, activeRange, gpuTopology, _lastContext.GetAccelerator());
                    // The buffer created with painterlyMesh is freed before its replacement is
                    // allocated, so device vertices come from gpuVerts, the startingMesh
                    // positions.
                    pCompute.painterlyMesh.deviceVerts.Dispose();
                    pCompute.painterlyMesh.deviceVerts = _lastContext.GetAccelerator().Allocate1D(gpuVerts);
                    pCompute.painterlyMesh.Vertices.UpdateNakedVertices(Mesh, _lastContext.GetAccelerator());
                    pCompute.painterlyMesh.Vertices.UpdateBorderRange(edgeRange, _lastContext.GetAccelerator());
                    pCompute.painterlyMesh.updateMeshData(pCompute.painterlyMesh.Vertices.hostVertices, _lastContext.GetAccelerator());
                    pCompute.painterlyMesh.Vertices.BuildBorderRange(startingMesh, _lastContext.GetAccelerator());
                    // Motion vectors start at zero for every vertex and are uploaded so the device
                    // buffer matches the vertex count.
                    totalWeightedMoves.Clear();
                    totalWeightedMoves.AddRange(new Vector3d[Mesh.Vertices.Count]);
                    gpuVecs = new Vector3[Mesh.Vertices.Count];
                    Parallel.For(0, Mesh.Vertices.Count, i =>
                    {
                        gpuVecs[i] = new(totalWeightedMoves[i]);
                    });
                    pCompute.painterlyMesh.MotionVectors.updateMotionVectorData(gpuVecs, _lastContext.GetAccelerator());
                    stopwatch.Stop();
                    _ResetTimer += $"\nVariable Build Time: {stopwatch.ElapsedMilliseconds:F2}";
                    stopwatch.Restart();
                    // Voxels are a quarter of the edge length; an edgeLength of 2 gives 0.5.
                    var voxelSize = (float)PainterlyBehaviors.edgeLength * 0.25f;
                    var springIters = 6;
                    pCompute.EulerianSparseSolver.InitializeFromVertices(
                        pCompute.painterlyMesh.Vertices.hostVertices,
                        voxelSize,
                        springIters,
                        0.15f,
                        6.1f,
                        25.1f,
                        .75f,
                        8,
                        0.0f,
                        262144,
                        1048576
                        );

                    // Ensure larger brick capacity to cover large deforms
                    pCompute.EulerianSparseSolver.Config.maxBricks = 262144;
                    // Config keeps the same brick and hash capacities that were passed as the last
                    // two arguments above.
                    pCompute.EulerianSparseSolver.Config.hashCapacity = 1048576;

                    stopwatch.Stop();
                    _ResetTimer += $"\nEulerian Build Time: {stopwatch.ElapsedMilliseconds:F2}";

                    stage = "Kernel Start: Spatial Kernels";
                    kernelCluster = new(_lastContext.GetAccelerator());
                    stage = "Kernel Start: User Input Kernels";
                    userInputKernels = new(_lastContext.GetAccelerator());
                    stage = "Kernel Start: Analysis Kernels";
                    // An auto-grouped stream kernel is launched with only the index extent; the
                    // accelerator chooses the group size.
                    curvatureKernel = _lastContext.GetAccelerator().LoadAutoGroupedStreamKernel<
                        Index1D,
                        ArrayView<Vector3>,
                        ArrayView<Vector3>,
                        ArrayView2D<int, Stride2D.DenseX>,
                        ArrayView<int>,
                        ArrayView<float>>(PainterlyKernel.CalculateCurvature);

                    totalStopwatch.Stop();
                    _ResetTimer += $"\n\nReset Build Time: {totalStopwatch.ElapsedMilliseconds:F2}\n\n";
                    if (statusUpdate != null)
                        statusUpdate("Painterly mesh initialized.");
                }
                catch (OperationCanceledException)
                {
                    if (statusUpdate != null)
                        statusUpdate("Painterly mesh initialization cancelled.");
                    throw;
                }
                catch (Exception ex)
                {
                    PainterlyBehaviors.eM = $"Error creating PainterlyExpansionMesh: \nStage: {stage}\n{ex.Message}";
                    PainterlyBehaviors.error = true;
                    if (statusUpdate != null)
                        statusUpdate(PainterlyBehaviors.eM);
                    throw;
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds the shader uniform only when every step succeeds; a null pipeline, a matrix without
        /// 16 entries or a singular matrix each leave the uniform unset without error.
        /// </summary>
        private void TryAddClipToWorldUniform(GLSLViewModel.UniformsAndAttributes ua, Rhino.Display.DisplayPipeline display)
        {
            try
            {
                if (display == null)
                    return;

                // NOTE: `DisplayPipeline.GetOpenGLWorldToClip` can lag one frame after viewport/camera changes.
                // Cache the current-frame view-projection and reuse it.
                UpdateClipToWorldCache(display);

                var m = display.GetOpenGLWorldToClip(true);
                if (m == null || m.Length != 16)
                    return;

                // Rhino returns OpenGL 4x4 matrices in column-major order.
                // `Rhino.Geometry.Transform` stores elements in row-major order (M00,M01,...).
                // Convert explicitly instead of copying the raw array.
                Transform clipToWorld = OpenGLColumnMajorToTransform(m);
                // The uploaded matrix is the inverse of the converted pipeline matrix.
                if (!clipToWorld.TryGetInverse(out Transform worldToClip))
                    return;

                // GLSLViewModel uses Grasshopper's Mat4 type, not OpenTK.
                ua.AddUniform("_clipToWorld", new Mat4[] { new Mat4(worldToClip) }, 0);
                // Success clears the shared error flag, which any earlier failure may have set.
                error = false;

            }

            catch (Exception ex)
            {
                error = true;
                // Each failure appends another line to the component message, so it grows with
                // repeated failures.
                Message += "\n" + ex.Message;
            }
        }

        /// <summary>
        /// Transposes into Rhino's row-major layout; OpenGL's translation in m[12], m[13] and m[14]
        /// lands in M03, M13 and M23, Rhino's translation column.
        /// </summary>
        private static Transform OpenGLColumnMajorToTransform(float[] m)
        {
            // OpenGL (column-major):
            // [ m0  m4  m8   m12 ]
            // [ m1  m5  m9   m13 ]
            // [ m2  m6  m10  m14 ]
            // [ m3  m7  m11  m15 ]
            //
            // Rhino Transform (row-major):
            // [ M00 M01 M02 M03 ]
            // [ M10 M11 M12 M13 ]
            // [ M20 M21 M22 M23 ]
            // [ M30 M31 M32 M33 ]
            var t = Transform.Identity;
            t.M00 = m[0]; t.M01 = m[4]; t.M02 = m[8];  t.M03 = m[12];
            t.M10 = m[1]; t.M11 = m[5]; t.M12 = m[9];  t.M13 = m[13];
            t.M20 = m[2]; t.M21 = m[6]; t.M22 = m[10]; t.M23 = m[14];
            t.M30 = m[3]; t.M31 = m[7]; t.M32 = m[11]; t.M33 = m[15];
            return t;
        }

        /// <summary>
        /// Any exception while updating uniforms or in the base draw returns at once, so guide
        /// curves and sharp edges are skipped for that frame.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Keep embedded shader uniforms & geometry in sync.
            try
            {
                // Brush uniforms are refreshed before the base draw so the shader uses this
                // frame's values.
                UpdateBrushUniforms(args.Display);
                base.DrawViewportWires(args);
            }
            catch (Exception) { return; }

            // Guide curves draw only while the key is held with the mouse active, no reset pending
            // and the last reset complete.
            if (keydown && activeMouse && !reset && resetComplete)
            {
                if (guideCurves.Count > 0 && resetComplete)
                {
                    foreach (var curve in guideCurves)
                    {
                        
                        args.Display.DrawCurve(curve.curve, curve.color, curve.thickness);
                    }
                }
            }

            // Refreshes the edge set used for display from the latest computed sharp edges unless
            // a reset is pending.
            if (asyncTest && !reset)
            {
                 _DisplaySharpEdges = _SharpEdges;
            }

            // The test looks at _SharpEdges, but the lines drawn come from _DisplaySharpEdges.
            if (polish && _SharpEdges != null && _SharpEdges.Length > 0)
            {
                var col = System.Drawing.Color.LightBlue;
                int thickness = 5;
                if (cAnalysis || stylizedStriations)
                {
                    col = System.Drawing.Color.DeepPink;
                    thickness = 4;
                }
                // Checked last, so dAnalysis overrides the colour and width chosen for cAnalysis
                // or stylized striations: white at 6 instead of deep pink at 4, against light blue
                // at 5 otherwise.
                if (dAnalysis)
                {
                    col = System.Drawing.Color.White;
                    thickness = 6;
                }
                args.Display.DrawLines(_DisplaySharpEdges, col, thickness);
            }

        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Aurora_24px_Transparent;

        #region Exposure
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("032a526e-d3a9-47a7-b1a3-5168aec02d41");

        #endregion
    }
    #endregion
}

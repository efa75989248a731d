/*
 * Declares the state and constructor of a Grasshopper component, derived from
 * GLShaderComponentBase, that draws through a shader model inherited from that base. Most fields
 * are public statics, so one value is shared by every instance of the component and other classes
 * can read or set it without a reference to an instance. Per-instance fields hold the stream
 * objects and float buffers for the main mesh, an Eulerian wire debug stream and a HUD stream,
 * along with diagnostics settings and state for cancellable reset and warm-mesh tasks. The
 * constructor sets the inherited model to draw depth-tested triangles and then loads the built-in
 * shader code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Special;
using ghgl;
using static ghgl.GLSLViewModel;
using Rhino.Geometry;
using Rhino.Display;
using WinForms = System.Windows.Forms;
using Typography = Rhino.Geometry.Typography;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Attributes;
using PainterlyExpansion;
using PainterlyExpansion.Behaviors;
using PainterlyExpansion.Renderer;
using blockExport;
using Eto.Drawing;
using Grasshopper.GUI.Gradient;
using PainterlyExpansion.Utils;
using PainterlyExpansion.PainterlyGPU;
using PainterlyExpansion.Components;
using System.Threading.Tasks;
using Rhino;
using Plankton;
using Plankton.GH.Bases;
using System.Timers;
using PlanktonGh;
using GH_IO.Serialization;
using Aurora.Utilities;


namespace Aurora
{
    [Guid("032a526e-d3a9-47a7-b1a3-5168aec02d41")]
    public partial class PainterlyBehaviors : GLShaderComponentBase
    {
        // Fields
        // = = = = = = = = = = = = = = = = = = = =
        // State
        private StreamMeshData _stream;
        /// <summary>
        /// Index buffer and flat float arrays for position, normal and color data that go with
        /// _stream.
        /// </summary>
        private int[] _indices;
        private float[] _pos;
        private float[] _nrm;
        private float[] _col;

        // Eulerian wire debug stream
        private StreamMeshData _eulerianWireStream;
        private float[] _eWirePos;
        private float[] _eWireNrm;
        private float[] _eWireCol;

        /// <summary>
        /// These wire arrays are static and shared by all instances, unlike the per-instance _eWire
        /// arrays above.
        /// </summary>
        public static float[] eulerianWirePositions;
        public static float[] eulerianWireNormals;
        public static float[] eulerianWireColors;

        // Keyboard shortcuts handled by this component
        private Aurora.Utilities.AuroraShortcutController _shortcuts;
        private bool _isPainterlyActive;

        // Diagnostics
        private long _lastDiagnosticsPostTick;
        /// <summary>
        /// Diagnostics start in Basic mode with a 100 ms poll interval.
        /// </summary>
        private DiagnosticsMode _diagnosticsMode = DiagnosticsMode.Basic;
        private int _diagnosticsPollMs = 100;
        private string _lastDiagnosticsMessage = string.Empty;

        public static bool rTreeTest;
        public static double pForce;
        public static int analysisMode;
        public static double[] updateAnalysisCheck;
        public static Plane dPlane;
        public static int iteration;
        public static Mesh mesh;
        public static Mesh previewMesh;
        public static Mesh tempMesh;
        public static int[] previewFaceInts;
        public static int[] faceInts;
        public static List<Curve> mousePaths;
        public static List<Point3d> mousePositions;
        public static List<int> mouseIterations;
        /// <summary>
        /// Both edge arrays start empty rather than null, so code that reads them before any
        /// assignment sees zero lines.
        /// </summary>
        public static Line[] _SharpEdges = new Line[] { };
        public static Line[] _DisplaySharpEdges = new Line[] { };
        public static List<System.Drawing.Color> _color;
        public static List<float> _activeRange;
        public static bool updatePreviewColor;
        public static PainterlyExpansionMesh painterlyMesh;
        public static PainterlyExpansion.PainterlyGPU.PGPU _lastContext = default;
        public static PainterlyExpansion.PainterlyTypes.Vector3[] _lastVecs;
        public static PainterlyExpansion.PainterlyTypes.Vector3[] _AsynclastVecs;
        public static bool activeMouse;
        public static Point3d mouseSample;
        public static double mRad;
        public static double sculptingForce;
        public static double eFalloff;
        public static bool edgeMode;
        public static double paintforce;
        public static List<Point3d> mSampleToProcess;
        public static bool asyncTest;

        public static bool meshUpdated;
        List<PainterlyExpansion.PainterlyTypes.GuideCurve> guideCurves;

        int frameCount;
        List<int> frameSpan;

        public int keyCount;
        public int keycode;
        /// <summary>
        /// Windows virtual-key codes, starting with the three modifier constants declared below.
        /// </summary>
        public List<int> vk_keys = new List<int> { vk_control, vk_alt, vk_shift, 0x50, 0x58, 0x31, 0x32, 0x33, 0xBB, 0x6D };
        public List<int> vk_Combos;
        /// <summary>
        /// Holds ten flags, the same count as the ten codes in vk_keys.
        /// </summary>
        public List<bool> vk_bools = new List<bool> { false, false, false, false, false, false, false, false, false, false };
        /// <summary>
        /// The vk_keys initializer above can use these constants even though they are declared
        /// later, because const values are resolved at compile time.
        /// </summary>
        public const int vk_control = 0x11;
        public const int vk_alt = 0x12;
        public const int vk_shift = 0x10;
        public static bool keydown;
        public static List<Vector3d> camDirections;
        public static bool coolActive;
        public static bool activeEdge;
        public static double borderRange;
        public static int activeVertices;
        public static double edgeLength;
        public static int maxVertexCount;
        public static bool activeFold;
        public static double fForce;
        public static double fDist;
        public static double fFall;

        public static List<string> _diagnostics;
        public static List<int> _timing;
        public static string timingDiagnostics;
        public static string _ResetTimer;

        /// <summary>
        /// Starts at -1, so it differs from any non-negative index value.
        /// </summary>
        private int _lastIndexValue = -1;
        private System.Threading.CancellationTokenSource _resetCancellation;
        private System.Threading.Tasks.Task _resetTask;
        private string _resetStatus = "";
        /// <summary>
        /// Dedicated object for lock statements guarding the reset state.
        /// </summary>
        private object _resetLock = new object();
        public static Mesh intersectMesh;
        private System.Threading.Tasks.Task<Mesh> _warmMeshTask;
        /// <summary>
        /// Starts at -1, so it differs from any non-negative iteration count.
        /// </summary>
        private int _lastWarmIteration = -1;
        private System.Threading.CancellationTokenSource _warmMeshCTS;
        public static Mesh tempPreviewMesh;
        public static List<int> updateVerts;
        public static int[] activeFaces;

        // STRI (screen-space thickness) reference prototype.
        // Verts are stored in a viewport-centered frame: position is
        // (worldPos - _striCenter) * _striPosScale so that after the
        // model-to-world transform in the vertex shader they end up world-relative.
        private const float _striReferenceMM = 500f;
        /// <summary>
        /// With the starting center at the origin and a scale of 1, stored positions equal world
        /// positions. With center (4,0,0) and scale 1, a vertex at world (10,0,0) is stored as
        /// (6,0,0).
        /// </summary>
        private Point3f _striCenter    = new Point3f(0, 0, 0);
        private float   _striPosScale  = 1.0f;
        /// <summary>
        /// Defaults to the world Z axis.
        /// </summary>
        private Vector3d _latestBrushCamDir = Vector3d.ZAxis;

        /// <summary>
        /// Both clip-to-world transforms start as Identity. _clipToWorldPrevValid stays false until
        /// the previous transform holds a real earlier value instead of this starting value.
        /// </summary>
        private Transform _clipToWorldPrev = Transform.Identity;
        private Transform _clipToWorldCurr = Transform.Identity;
        private bool      _clipToWorldPrevValid = false;

        // HUD (camera-space borders, caps, bristles)
        private StreamMeshData _hudStream;
        private float[]        _hudPos;
        private float[]        _hudNrm;
        private float[]        _hudCol;

        // Constructor
        // = = = = = = = = = = = = = = = = = = = =
        public PainterlyBehaviors()
            : base("PainterlyBehaviors", "PB",
            "Paint a series of mesh based multi-agent behaviors",
            "Aurora", "Behaviors")
        {
            // The base call passes Grasshopper's name, nickname, description, category and
            // subcategory. The model stores its draw mode as a uint, so the enum is cast. Depth
            // testing and depth writing are both turned on so nearer triangles hide farther ones.
            _model.DrawMode = (uint)StreamDataDrawMode.Triangles;
            _model.DepthTestingEnabled = true;
            _model.DepthWritingEnabled = true;

            // Load built-in shader code
            ApplyBuiltInShaderCode();
        }
    }
}

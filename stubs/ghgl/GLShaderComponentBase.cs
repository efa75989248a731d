// Stand-in for ghgl's GLSL shader component base. There is no OpenGL here: the shader code, draw state,
// uniforms and streamed meshes are kept in the model, and drawing only takes the streamed buffers as uploaded.
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace ghgl
{
    public abstract class GLShaderComponentBase : GH_Component
    {
        protected GLSLViewModel _model = new GLSLViewModel();

        protected GLShaderComponentBase(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory)
        {
        }

        /// <summary>Makes the viewport's GL context current; there is none here.</summary>
        public static bool ActivateGlContext() => false;

        /// <summary>
        /// Starts a solve's uniform set afresh, and turns the inputs from startIndex on into uniforms
        /// named after them.
        /// </summary>
        protected void SolveInstanceHelper(IGH_DataAccess data, int startIndex)
        {
            _model.ResetUniformsAndAttributes();
            var uniforms = _model.GetUniformsAndAttributes(0);
            for (int i = startIndex; i < Params.Input.Count; i++)
            {
                double value = 0;
                if (data.GetData(i, ref value)) uniforms.AddUniform(Params.Input[i].Name, new[] { (float)value });
            }
        }

        /// <summary>Draws the streamed meshes: their dirty buffers count as uploaded.</summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (var stream in _model.GetUniformsAndAttributes(0).StreamMeshes)
                stream.PositionsDirty = stream.NormalsDirty = stream.ColorsDirty = false;
        }
    }

    /// <summary>A 4x4 matrix as a GLSL mat4 uniform takes it.</summary>
    public struct Mat4
    {
        public readonly float[] Values;

        public Mat4(Transform xform)
        {
            Values = new float[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    Values[r * 4 + c] = (float)xform[r, c];
        }
    }

    /// <summary>Reads the depth the component drew in the previous frame; nothing is drawn here, so there is none.</summary>
    public static class DepthReadbackHelper
    {
        public static bool TryReadPreviousDepthAtPixel(GLShaderComponentBase component, int x, int y, int width, int height, out float depth01, int radius)
        {
            depth01 = 1f;
            return false;
        }
    }

    public class GLSLViewModel
    {
        readonly Dictionary<int, UniformsAndAttributes> _iterations = new Dictionary<int, UniformsAndAttributes>();

        public string VertexShaderCode { get; set; }
        public string FragmentShaderCode { get; set; }
        public string GeometryShaderCode { get; set; }
        public string TessellationControlCode { get; set; }
        public string TessellationEvalualtionCode { get; set; }
        public string TransformFeedbackShaderCode { get; set; }
        public uint DrawMode { get; set; }
        public bool DepthTestingEnabled { get; set; }
        public bool DepthWritingEnabled { get; set; }

        public UniformsAndAttributes GetUniformsAndAttributes(int iteration)
        {
            lock (_iterations)
            {
                if (!_iterations.TryGetValue(iteration, out var ua)) _iterations[iteration] = ua = new UniformsAndAttributes();
                return ua;
            }
        }

        internal void ResetUniformsAndAttributes()
        {
            lock (_iterations) _iterations.Clear();
        }

        /// <summary>OpenGL primitive modes.</summary>
        public enum StreamDataDrawMode : uint { Points = 0, Lines = 1, LineLoop = 2, LineStrip = 3, Triangles = 4 }

        public class UniformsAndAttributes
        {
            public Dictionary<string, object> Uniforms { get; } = new Dictionary<string, object>();
            public List<StreamMeshData> StreamMeshes { get; } = new List<StreamMeshData>();

            void Set(string name, object value) { lock (Uniforms) Uniforms[name] = value; }

            public void AddUniform(string name, int[] value, int arrayLength = 0) => Set(name, value);
            public void AddUniform(string name, float[] value, int arrayLength = 0) => Set(name, value);
            public void AddUniform(string name, Point3f[] value, int arrayLength = 0) => Set(name, value);
            public void AddUniform(string name, Mat4[] value, int arrayLength = 0) => Set(name, value);

            public void AddStreamMesh(StreamMeshData mesh)
            {
                lock (StreamMeshes) StreamMeshes.Add(mesh);
            }
        }

        /// <summary>Vertex buffers streamed to the GPU each frame; the Dirty flags mark what needs uploading.</summary>
        public class StreamMeshData
        {
            public StreamMeshData(int vertexCount) { VertexCount = vertexCount; }
            public StreamMeshData(int vertexCount, int indexCount) : this(vertexCount) { Indices = new int[indexCount]; }

            public int VertexCount { get; }
            public int[] Indices { get; set; }
            public float[] Positions { get; set; }
            public float[] Normals { get; set; }
            public float[] Colors { get; set; }
            public bool PositionsDirty { get; set; }
            public bool NormalsDirty { get; set; }
            public bool ColorsDirty { get; set; }
            public uint VertexVbo { get; set; }
            public uint NormalVbo { get; set; }
            public uint ColorVbo { get; set; }
            public uint TriangleIndexBuffer { get; set; }
            /// <summary>A primitive mode for this stream only; 0 keeps the model's.</summary>
            public uint DrawModeOverride { get; set; }
            public int PassId { get; set; }
        }
    }
}

// A ghgl namespace the component imports without using any of its types.
namespace ghgl.External { internal static class NamespaceMarker { } }

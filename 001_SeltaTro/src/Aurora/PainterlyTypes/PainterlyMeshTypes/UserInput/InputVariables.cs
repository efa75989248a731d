/*
 * Keeps a float distance field with one row per vertex and mouseSampleDepth columns, both on the
 * host and as a dense-X 2D buffer on the accelerator. Each constructor and UpdateDistanceField
 * allocate a new zero-filled host array and copy it into a new device buffer. The update methods
 * free the old device buffer first.
 */
using ILGPU;
using ILGPU.Runtime;
using Plankton;
using PlanktonGh;
using PainterlyExpansion.PainterlyTypes;
using Rhino.Geometry;

namespace Aurora.PainterlyTypes.PainterlyMeshTypes.UserInput
{
    public class InputVariables
    {
        public float[,] hostDistanceField;
        public MemoryBuffer2D<float, Stride2D.DenseX> deviceDistanceField;
        /// <summary>
        /// Only this constructor takes the column count; the other constructors and both update
        /// methods always use 25.
        /// </summary>
        public InputVariables(int VertexCount, Accelerator accelerator, int mouseSampleDepth = 25)
        {
            hostDistanceField = new float[VertexCount, mouseSampleDepth];
            deviceDistanceField = accelerator.Allocate2DDenseX<float>(hostDistanceField);
        }
        public InputVariables(PlanktonMesh pMesh, Accelerator accelerator)
        {
            int vertexCount = pMesh.Vertices.Count;
            int mouseSampleDepth = 25;
            hostDistanceField = new float[vertexCount, mouseSampleDepth];
            deviceDistanceField = accelerator.Allocate2DDenseX<float>(hostDistanceField);
        }

        public void UpdateDistanceField(PlanktonMesh pMesh, Accelerator accelerator)
        {
            // Any values written into the field are discarded, since the new arrays start at zero.
            this.deviceDistanceField.Dispose();
            int vertexCount = pMesh.Vertices.Count;
            int mouseSampleDepth = 25;
            hostDistanceField = new float[vertexCount, mouseSampleDepth];
            deviceDistanceField = accelerator.Allocate2DDenseX<float>(hostDistanceField);
        }
        public InputVariables(int vertexCount, Accelerator accelerator)
        {
            int mouseSampleDepth = 25;
            hostDistanceField = new float[vertexCount, mouseSampleDepth];
            deviceDistanceField = accelerator.Allocate2DDenseX<float>(hostDistanceField);
        }

        public void UpdateDistanceField(int vertexCount, Accelerator accelerator)
        {
            this.deviceDistanceField.Dispose();
            int mouseSampleDepth = 25;
            hostDistanceField = new float[vertexCount, mouseSampleDepth];
            deviceDistanceField = accelerator.Allocate2DDenseX<float>(hostDistanceField);
        }

        public void Dispose()
        {
            // Frees only the device buffer; the host array stays referenced.
            deviceDistanceField.Dispose();
        }
        
    }
}

using PainterlyExpansion.PainterlyTypes;

namespace PainterlyExpansion.PainterlyGPU

{
    /// <summary>
    /// Holds the configuration for the active‐grid simulation.
    /// </summary>
    public struct EulerianGridConfig
    {
        /// <summary>
        /// Per-cell occupancy is compared against TargetCountPerCell. The excess, scaled by
        /// PressureGain, becomes pressure, and its gradient, scaled by GradientGain, becomes a
        /// force on the vertices.
        /// </summary>
        public Vector3 Origin;       // world‐space position of grid’s min corner

        public int DimX;         // number of cells along X
        public int DimY;         // number of cells along Y
        public int DimZ;         // number of cells along Z

        public float CellSize;     // world‐units per cell (edge length)
        /// <summary>
        /// Kept alongside CellSize so kernels can multiply instead of divide. It must be updated
        /// whenever CellSize changes.
        /// </summary>
        public float InvCellSize;  // = 1 / CellSize

        public float TargetCountPerCell;  // desired vertex count per cell

        public float PressureGain;   // scalar to convert excess into pressure
        public float GradientGain;   // scalar to scale pressure‐gradient force
        public float VertexStrength; // extra push per vertex

        public int BlurIterations;  // number of blur iterations
        public int HaloDilations;    // number of halo dilation iterations

        public float ActiveThreshold; // minimum density to consider a cell “active”
    }


    /// <summary>
    /// Sparse‐voxel grid configuration. 
    /// </summary>
    public struct EulerianSparseGridConfig
    {
        public Vector3 Origin;
        public float CellSize, InvCellSize;
        public float TargetCountPerCell;
        public float PressureGain;
        public float GradientGain;
        public float VertexStrength;
        public int BlurIterations;
        public int HaloDilations;
        public float ActiveThreshold;

        /// <summary>
        /// Brick storage is fixed at this count.
        /// </summary>
        public int maxBricks;     // upper limit on how many bricks can be stored
        /// <summary>
        /// Size of the hash table that maps brick coordinates to slots. It has to be able to hold
        /// maxBricks entries.
        /// </summary>
        public int hashCapacity;  // total slots in the hash table
    }

}

using ILGPU.Runtime;

namespace PainterlyExpansion.PainterlyGPU
{
    /// <summary>
    /// Dense-grid counterpart of EulerianExpansionSparseSolver; the component reads only its
    /// configuration (CellSize stays 0 until a dense grid is set up).
    /// </summary>
    public class EulerianExpansionSolver
    {
        readonly Accelerator accelerator;
        public EulerianGridConfig Config;

        public EulerianExpansionSolver(Accelerator accelerator)
        {
            this.accelerator = accelerator;
        }
    }
}

using System.Linq;
using ILGPU;
using ILGPU.Algorithms;
using ILGPU.Runtime;

namespace PainterlyExpansion.PainterlyGPU
{
    /// <summary>
    /// The ILGPU context and the accelerator the Painterly kernels run on: the GPU at the given index,
    /// or, where there is none and CPU fallback is allowed, ILGPU's CPU accelerator.
    /// </summary>
    public class PGPU
    {
        readonly Context context;
        readonly Accelerator accelerator;

        public PGPU(int device, bool allowCpuFallback)
        {
            context = Context.Create(builder => builder.Default().EnableAlgorithms());
            var gpus = context.Devices.Where(d => d.AcceleratorType != AcceleratorType.CPU).ToList();
            if (device < gpus.Count)
                accelerator = gpus[device].CreateAccelerator(context);
            else if (allowCpuFallback)
                accelerator = context.GetPreferredDevice(preferCPU: true).CreateAccelerator(context);
            else
                throw new System.InvalidOperationException($"No GPU at index {device}.");

            Aurora.PainterlyBehaviors.devs.Clear();
            Aurora.PainterlyBehaviors.devs.Add(accelerator.Name);
        }

        public Accelerator GetAccelerator() => accelerator;
    }
}

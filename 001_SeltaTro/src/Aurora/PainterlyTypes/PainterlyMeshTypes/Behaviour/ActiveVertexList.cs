/*
 * Declares a class with only an empty constructor, so an instance stores nothing on the host or
 * the device.
 */
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Algorithms;
using Rhino;
using Rhino.Geometry;
using Plankton;
using PainterlyExpansion.PainterlyTypes;


namespace Aurora.PainterlyTypes.PainterlyMeshTypes.Behaviour
{
    public class ActiveVertexList
    {
        public ActiveVertexList()
        {
            
        }
    }
}

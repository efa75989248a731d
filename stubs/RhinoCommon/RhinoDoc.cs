// Stand-in for RhinoCommon's host parts: the active document with one view, and the application's Idle event and InvokeOnUiThread.
// There is no Rhino here; the program that plays the host drives them.
using System;
using Rhino.Display;

namespace Rhino
{
    public class RhinoDoc
    {
        static RhinoDoc _active = new RhinoDoc();

        /// <summary>Rhino always has an active document; the stand-in has one with a single perspective view.</summary>
        public static RhinoDoc ActiveDoc => _active;

        public ViewTable Views { get; } = new ViewTable();
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
    }

    public class ViewTable
    {
        public RhinoView ActiveView { get; set; } = new RhinoView();
    }

    public static class RhinoApp
    {
        public static event EventHandler Idle;

        /// <summary>Raised by the host loop whenever it has nothing else to do, as Rhino's message loop does.</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>Rhino runs the method on its UI thread. The stand-in has no UI thread of its own (the host's
        /// loop is GH_Document.ProcessSolutions), so it runs the method at once on the calling thread.</summary>
        public static void InvokeOnUiThread(Delegate method, params object[] args) => method.DynamicInvoke(args);
    }
}

namespace Rhino.UI
{
    using Rhino.Geometry;

    public static class MouseCursor
    {
        /// <summary>Cursor position in screen pixels; the host program sets it.</summary>
        public static Point2d Location { get; set; }
    }
}

// Namespaces the component imports without using any of their types.
namespace Rhino.UI.Gumball { internal static class NamespaceMarker { } }
namespace Rhino.UI.Controls { internal static class NamespaceMarker { } }
namespace Rhino.Input.Custom { internal static class NamespaceMarker { } }
namespace Rhino.Commands { internal static class NamespaceMarker { } }
namespace Rhino.Render.Fields { internal static class NamespaceMarker { } }
namespace Rhino.Geometry.Typography { internal static class NamespaceMarker { } }

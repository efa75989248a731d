// Stand-in for RhinoCommon's Rhino.Display: a view with a perspective camera, and a display pipeline
// that draws nothing (there is no renderer here).
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class RhinoView
    {
        public RhinoView()
        {
            ActiveViewport = new RhinoViewport(this);
        }

        public RhinoViewport ActiveViewport { get; }

        /// <summary>Where the view's client area sits on the screen.</summary>
        public Rectangle ScreenRectangle { get; set; } = new Rectangle(0, 0, 800, 600);

        public Point2d ScreenToClient(Point2d screenPoint) =>
            new Point2d(screenPoint.X - ScreenRectangle.X, screenPoint.Y - ScreenRectangle.Y);

        public System.Drawing.Point ScreenToClient(System.Drawing.Point screenPoint) =>
            new System.Drawing.Point(screenPoint.X - ScreenRectangle.X, screenPoint.Y - ScreenRectangle.Y);
    }

    /// <summary>A perspective camera looking from CameraLocation at a target, sized like its view.</summary>
    public class RhinoViewport
    {
        Point3d _target = Point3d.Origin;

        internal RhinoViewport(RhinoView parent)
        {
            ParentView = parent;
            CameraLocation = new Point3d(0, 0, 100);
        }

        public RhinoView ParentView { get; }
        public Point3d CameraLocation { get; private set; }
        public Vector3d CameraDirection => _target - CameraLocation;
        public bool IsParallelProjection => false;
        /// <summary>Vertical field of view in radians.</summary>
        public double FieldOfView { get; set; } = Math.PI / 4;
        public Rectangle Bounds => new Rectangle(0, 0, ParentView.ScreenRectangle.Width, ParentView.ScreenRectangle.Height);

        public void SetCameraLocations(Point3d targetLocation, Point3d cameraLocation)
        {
            _target = targetLocation;
            CameraLocation = cameraLocation;
        }

        // Right, up and forward unit vectors of the camera; up follows world Z unless the camera looks along it.
        void Frame(out Vector3d right, out Vector3d up, out Vector3d forward)
        {
            forward = CameraDirection / CameraDirection.Length;
            Vector3d worldUp = Math.Abs(forward.Z) > 0.999 ? Vector3d.YAxis : Vector3d.ZAxis;
            right = Vector3d.CrossProduct(forward, worldUp);
            right /= right.Length;
            up = Vector3d.CrossProduct(right, forward);
        }

        double Near => CameraDirection.Length * 0.01;
        double Far => CameraDirection.Length * 100.0;

        /// <summary>The line through a client pixel from the near to the far clipping plane.</summary>
        public Line ClientToWorld(Point2d clientPoint)
        {
            Frame(out Vector3d right, out Vector3d up, out Vector3d forward);
            double w = Bounds.Width, h = Bounds.Height;
            double tan = Math.Tan(FieldOfView / 2);
            double nx = 2.0 * (clientPoint.X + 0.5) / w - 1.0;
            double ny = 1.0 - 2.0 * (clientPoint.Y + 0.5) / h;
            Vector3d dir = forward + right * (nx * tan * w / h) + up * (ny * tan);
            return new Line(CameraLocation + dir * Near, CameraLocation + dir * Far);
        }

        /// <summary>Projection times view, as OpenGL expects it (column-major).</summary>
        internal float[] WorldToClip()
        {
            Frame(out Vector3d r, out Vector3d u, out Vector3d f);
            Vector3d e = CameraLocation - Point3d.Origin;
            double[,] view =
            {
                { r.X, r.Y, r.Z, -(r * e) },
                { u.X, u.Y, u.Z, -(u * e) },
                { -f.X, -f.Y, -f.Z, f * e },
                { 0, 0, 0, 1 }
            };
            double n = Near, fa = Far, t = 1.0 / Math.Tan(FieldOfView / 2), aspect = (double)Bounds.Width / Bounds.Height;
            double[,] proj =
            {
                { t / aspect, 0, 0, 0 },
                { 0, t, 0, 0 },
                { 0, 0, (fa + n) / (n - fa), 2 * fa * n / (n - fa) },
                { 0, 0, -1, 0 }
            };
            var m = new float[16];
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 4; col++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += proj[row, k] * view[k, col];
                    m[col * 4 + row] = (float)s;
                }
            return m;
        }
    }

    public class DisplayPipelineAttributes
    {
        public bool ShadingEnabled { get; set; }
        public bool ShadeVertexColors { get; set; }
    }

    /// <summary>One frame's drawing context; there is no renderer, so curves and lines are not drawn.</summary>
    public class DisplayPipeline
    {
        public DisplayPipeline(RhinoViewport viewport)
        {
            Viewport = viewport;
        }

        public RhinoViewport Viewport { get; }
        public DisplayPipelineAttributes DisplayPipelineAttributes { get; } = new DisplayPipelineAttributes();

        public float[] GetOpenGLWorldToClip(bool includeModelTransform) => Viewport.WorldToClip();

        public void DrawCurve(Curve curve, Color color, int thickness) { }

        public void DrawLines(IEnumerable<Line> lines, Color color, int thickness) { }
    }

    public class DisplayMaterial
    {
        public double Shine { get; set; }
        public double Transparency { get; set; }
        public Color Specular { get; set; }
        public Color Diffuse { get; set; }
        public Color BackDiffuse { get; set; }
        public bool IsTwoSided { get; set; }
    }
}

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aurora;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using Xunit;

namespace SeltaTro.Tests.Painterly
{
    /// <summary>
    /// Plays Grasshopper's part for the tests: the component in a document with its inputs set, reset
    /// on a mesh, and then one solution (and one growth step) at a time.
    /// </summary>
    sealed class PainterlyHost : IDisposable
    {
        public const string NoNative = "Rhino3dm's native library does not load here (its arm64 build needs glibc 2.38); these tests run on x86-64.";
        public static readonly bool NativeLoads = Probe();
        public const int Ctrl = 0x11, Alt = 0x12, Push = 0x32;

        public readonly PainterlyBehaviors Component = new PainterlyBehaviors();
        public readonly GH_Document Doc = new GH_Document();

        static bool Probe()
        {
            try { using (new Mesh()) return true; }
            catch (Exception) { return false; }
        }

        public PainterlyHost(Mesh mesh, double mouseRadius = 25, double edgeLength = 12)
        {
            // The component keeps its state and menu choices in statics: each test starts from the defaults.
            PainterlyBehaviors.iteration = 0;
            PainterlyBehaviors.runGPU = PainterlyBehaviors.foldingBehaviour = true;
            PainterlyBehaviors.paintOnly = PainterlyBehaviors.polish = PainterlyBehaviors.eulerianBehaviour = PainterlyBehaviors.activeEdge = false;
            User32.Keyboard.ReleaseAll();
            Doc.AddObject(Component, false);
            Set(2, mesh);
            Set(3, mouseRadius);
            Set(4, edgeLength);
            Solve();
            Wait(() => PainterlyBehaviors.resetComplete && Component.Message == "Geometry Processed");
            Solve();
        }

        public static PainterlyBehaviors.PainterlyExpansionMesh Expansion => PainterlyBehaviors.painterlyMesh;

        public void Set(int input, object value) => ((GH_Param)Component.Params.Input[input]).SetPersistentData(value);

        public void Solve()
        {
            Component.ExpireSolution(false);
            Doc.NewSolution(false);
        }

        /// <summary>One growth step with Run on; the key (if any) is held, with the cursor over 'at', during its solve.</summary>
        public void Step(int key = -1, Point3d at = default)
        {
            if (key >= 0)
            {
                var viewport = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
                viewport.SetCameraLocations(at, at + new Vector3d(0, 0, 200));
                MouseCursor.Location = new Point2d(viewport.Bounds.Width / 2.0 - 0.5, viewport.Bounds.Height / 2.0 - 0.5);
                User32.Keyboard.SetKeyDown(key, true);
            }
            Set(0, true);
            Solve();
            User32.Keyboard.ReleaseAll();
            Wait(() => PainterlyBehaviors.asyncTest);
        }

        public Mesh Output()
        {
            Set(0, false);
            Solve();
            return (Mesh)Component.Params.Output[0].VolatileData;
        }

        /// <summary>Clicks a component menu item, found by its text along the given path.</summary>
        public void Click(params string[] path)
        {
            var menu = new ToolStripDropDownMenu();
            Component.AppendAdditionalMenuItems(menu);
            ToolStripItemCollection items = menu.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            item.PerformClick();
        }

        static void Wait(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalMinutes > 10) throw new TimeoutException(PainterlyBehaviors.eM);
                Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            Wait(() => PainterlyBehaviors.asyncTest);
            Doc.RemoveObject(Component, false);
            User32.Keyboard.ReleaseAll();
        }

        /// <summary>A grid of n by n quads, spacing apart, centred on the origin; z from the height function, inner points jittered.</summary>
        public static Mesh Grid(int n, double spacing, double jitter = 0, Func<double, double, double> height = null)
        {
            Skip.IfNot(NativeLoads, NoNative);
            var mesh = new Mesh();
            var random = new Random(1);
            double Shift(int i) => i == 0 || i == n ? 0 : (random.NextDouble() - 0.5) * jitter * spacing;
            for (int y = 0; y <= n; y++)
                for (int x = 0; x <= n; x++)
                {
                    double px = (x - n / 2.0) * spacing + Shift(x), py = (y - n / 2.0) * spacing + Shift(y);
                    mesh.Vertices.Add(px, py, height?.Invoke(px, py) ?? 0);
                }
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                    mesh.Faces.AddFace(y * (n + 1) + x, y * (n + 1) + x + 1, (y + 1) * (n + 1) + x + 1, (y + 1) * (n + 1) + x);
            mesh.Normals.ComputeNormals();
            return mesh;
        }

        public static Point3d[] Points(Mesh mesh) => Enumerable.Range(0, mesh.Vertices.Count).Select(i => (Point3d)mesh.Vertices[i]).ToArray();
    }
}

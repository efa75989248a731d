/*
 * Exercises the painting and growth component end to end through PainterlyHost. Each test builds a
 * grid mesh and resets the component on it. It then steps solutions, some with a key held over a
 * point, and inspects activity, vertex positions and colours. Activity is read from the shared
 * static expansion mesh, and movement is judged by index against the starting points, so the tests
 * depend on vertex order staying fixed. Menu options are toggled through the component's own menu,
 * and each host first restores the static flags to their defaults. Tests that need the native
 * geometry library are skipped when it does not load.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aurora;
using GH_IO.Serialization;
using Grasshopper.Kernel.Special;
using Rhino;
using Rhino.Geometry;
using Xunit;
using static SeltaTro.Tests.Painterly.PainterlyHost;

namespace SeltaTro.Tests.Painterly
{
    public class PainterlyBehaviorsTests
    {
        /// <summary>
        /// Grid centres its meshes on the origin, so a brush here sits over the middle vertex.
        /// </summary>
        static readonly Point3d Centre = new Point3d(0, 0, 0);

        /// <summary>
        /// A vertex counts as painted once its activity is above zero.
        /// </summary>
        static int[] Painted() => Enumerable.Range(0, Expansion.activeRange.Count).Where(i => Expansion.activeRange[i] > 0).ToArray();

        /// <summary>
        /// Compares vertex i before and after by index; a vertex counts as moved only if it shifted
        /// by more than the tolerance.
        /// </summary>
        static int[] Moved(Point3d[] before, Mesh after, double tolerance = 1e-4) =>
            Enumerable.Range(0, before.Length).Where(i => before[i].DistanceTo(after.Vertices[i]) > tolerance).ToArray();

        [SkippableFact]
        public void Reset_BuildsTheExpansionMeshTheGridImplies()
        {
            // 4 x 4 quads, 10 apart, folded into a roof along x = 0 (45 degree slopes).
            using (var host = new PainterlyHost(Grid(4, 10, 0, (x, y) => Math.Abs(x))))
            {
                // A 4 by 4 grid has 25 vertices. Its 16 quads become 32 triangles, with 20 + 20
                // grid edges plus 16 diagonals, giving 56 edges.
                var m = Expansion;
                Assert.Equal(25, m.Mesh.Vertices.Count);
                Assert.Equal(32, m.Mesh.Faces.Count);
                Assert.Equal(2 * 56, m.Mesh.Halfedges.Count);
                // Each edge appears in the neighbour lists of both of its ends, so the counts sum
                // to 2 × 56.
                Assert.Equal(2 * 56, m.gpuTopology.Count.Sum());
                // Each triangle adds one to the face count of each of its 3 corners.
                Assert.Equal(3 * 32, m.vFT.FaceCount.Sum());
                // Nine is the number of interior vertices, 3 by 3, out of 25.
                Assert.Equal(9, m.pCompute.painterlyMesh.Vertices.hostNakedVertices.Count(flag => flag == 1));
                // The centre is 20 from the nearest border (y = +-20); border vertices are 0 from it.
                Assert.Equal(20, m.edgeRange[12], 3);
                // Vertex 12 is row 2, column 2 of the 5 by 5 vertices, which is the centre.
                Assert.Equal(20, m.pCompute.painterlyMesh.Vertices.hostBorderRange[12], 3);
                Assert.Equal(0, m.edgeRange[0], 3);
                // Only the four ridge edges turn by more than 30 degrees.
                var sharp = PainterlyBehaviors._SharpEdges.Where(l => l.Length > 0).ToArray();
                Assert.Equal(4, sharp.Length);
                // Each sharp line must lie on the ridge at x = 0.
                Assert.All(sharp, l => Assert.True(Math.Abs(l.From.X) < 1e-6 && Math.Abs(l.To.X) < 1e-6));
            }
        }

        [SkippableFact]
        public void GpuPass_PaintsUnderTheBrushAndGrowsThePaintedRegion()
        {
            // 11 by 11 = 121 vertices spanning −50 to 50. The border is not jittered and the inner
            // points move by at most 0.2 × 10 = 2.
            Mesh grid = Grid(10, 10, 0.4);
            Point3d[] before = Points(grid);
            using (var host = new PainterlyHost(grid))
            {
                host.Step(Ctrl, Centre);
                host.Step(Ctrl, Centre);
                // Steps with no key held do not paint; they only let the painted region grow.
                for (int i = 0; i < 4; i++) host.Step();
                int[] painted = Painted();
                Mesh output = host.Output();
                Assert.NotEmpty(painted);
                // Painted vertices must lie within the default mouse radius of 25, plus a margin
                // of 5.
                Assert.All(painted, i => Assert.True(before[i].DistanceTo(Centre) < 25 + 5));
                Assert.NotEmpty(Moved(before, output).Intersect(painted));
                // Movement is limited to painted vertices, and at least one of them has moved.
                Assert.Empty(Moved(before, output).Except(painted));
                // The GPU brush paints activity only; the output keeps its colours.
                Assert.All(Enumerable.Range(0, output.VertexColors.Count), i => Assert.Equal(Color.White.ToArgb(), output.VertexColors[i].ToArgb()));
                // The CPU brush finds its vertices again in the R-tree that the GPU pass dropped.
                host.Click("GPU Acceleration");
                // Paint Only keeps the CPU brush from moving vertices during this check.
                host.Click("Paint Only");
                host.Step(Ctrl, new Point3d(40, 40, 0));
                // The point (40, 40) falls on column 9, row 9, and 9 × 11 + 9 = 108.
                Assert.Contains(108, Painted());
            }
        }

        [SkippableFact]
        public void CpuPass_GpuAccelerationOff_PaintsActivityAndColourThenGrows()
        {
            Mesh grid = Grid(10, 10, 0.4);
            using (var host = new PainterlyHost(grid))
            {
                host.Click("GPU Acceleration");
                // The click toggles GPU off from its default of on.
                Assert.False(PainterlyBehaviors.runGPU);
                host.Step(Ctrl, Centre);
                int[] painted = Painted();
                Mesh output = host.Output();
                Assert.NotEmpty(painted);
                // One sample adds at most 0.125; the CPU brush darkens green as activity rises.
                Assert.All(painted, i => Assert.InRange(Expansion.activeRange[i], 0f, 0.125f));
                Assert.All(painted, i => Assert.True(output.VertexColors[i].G < 255));
                // The painted region grows once the key is let go.
                for (int i = 0; i < 3; i++) host.Step();
                Assert.NotEmpty(Moved(Points(output), host.Output()).Intersect(painted));
            }
        }

        [SkippableFact]
        public void CpuPush_MovesThePaintedVerticesAlongTheCameraRay()
        {
            using (var host = new PainterlyHost(Grid(10, 10)))
            {
                host.Click("GPU Acceleration");
                // Input 3 is the mouse radius. A radius of 12 on the unjittered grid paints the
                // centre and its four neighbours, which are 10 away.
                host.Set(3, 12.0);
                host.Step(Ctrl, Centre);
                int[] painted = Painted();
                // The push is made with a wider radius than the painting.
                host.Set(3, 25.0);
                host.Step(Push, Centre);
                Point3d[] after = Points(host.Output());
                // The camera looks down -Z; a vertex under the brush centre goes (1/6) * (edge length 12 / 2.5) * (strength 1 / 10) down it.
                Assert.Equal(5, painted.Length);
                // Vertex 60 is row 5, column 5, the centre.
                Assert.Equal(-0.08, after[60].Z, 3);
                // Exactly the vertices within 25 of the centre go down, not only the five painted
                // ones, so the push follows the current brush radius.
                Assert.All(Enumerable.Range(0, after.Length), i => Assert.True(after[i].DistanceTo(Centre) < 25 == after[i].Z < -1e-6, $"{i}: {after[i]}"));
            }
        }

        [SkippableFact]
        public void EraseKey_TakesBackWhatThePaintKeyGave()
        {
            using (var host = new PainterlyHost(Grid(10, 10, 0.4)))
            {
                // Four samples of at most 0.125 each give the centre vertex up to 0.5 of activity.
                for (int i = 0; i < 4; i++) host.Step(Ctrl, Centre);
                float painted = Expansion.activeRange[60];
                host.Step(Alt, Centre);
                float erased = Expansion.activeRange[60];
                Assert.True(painted > 0.3f, $"painted {painted}");
                // A single erase step must remove more than 0.1 of that activity.
                Assert.True(erased < painted - 0.1f, $"painted {painted}, erased {erased}");
            }
        }

        [SkippableFact]
        public void PaintOnly_KeepsThePaintedVerticesInPlace()
        {
            Mesh grid = Grid(10, 10, 0.4);
            Point3d[] before = Points(grid);
            using (var host = new PainterlyHost(grid))
            {
                host.Click("Paint Only");
                host.Step(Ctrl, Centre);
                host.Step(Ctrl, Centre);
                for (int i = 0; i < 4; i++) host.Step();
                Assert.NotEmpty(Painted());
                // With Paint Only on, no vertex moves even after four growth steps.
                Assert.Empty(Moved(before, host.Output()));
            }
        }

        [SkippableFact]
        public void SparseEulerian_MovesThePaintedRegionThroughItsBricks()
        {
            Mesh grid = Grid(10, 10, 0.4);
            Point3d[] before = Points(grid);
            using (var host = new PainterlyHost(grid))
            {
                // The item is found by path: the Spatial Search submenu, then Sparse Eulerian.
                host.Click("Spatial Search", "Sparse Eulerian");
                host.Step(Ctrl, Centre);
                host.Step(Ctrl, Centre);
                for (int i = 0; i < 3; i++) host.Step();
                Assert.True(PainterlyBehaviors.eulerianBehaviour);
                // A positive brick count shows that the sparse solver actually ran on this step.
                Assert.True(Expansion.pCompute.EulerianSparseSolver.LastActiveBrickCount > 0);
                Assert.NotEmpty(Moved(before, host.Output()).Intersect(Painted()));
            }
        }

        [SkippableFact]
        public void Polish_FlattensThePaintedBumps()
        {
            // A bumpy grid; with folding off nothing moves the painted vertices but polishing.
            Mesh grid = Grid(10, 10, 0, (x, y) => Math.Sin(x * 0.7) * Math.Cos(y * 0.9) * 3);
            using (var host = new PainterlyHost(grid))
            {
                // Folding starts on, so this click turns it off.
                host.Click("Folding Behaviour");
                host.Step(Ctrl, Centre);
                host.Step(Ctrl, Centre);
                int[] painted = Painted();
                Point3d[] before = Points(host.Output());
                // This key-free step shows that, with folding off, nothing moves yet, so any
                // movement after Polish comes from polishing.
                host.Step();
                Assert.Empty(Moved(before, host.Output()));
                host.Click("Polish Behaviour");
                host.Step();
                host.Step();
                Mesh after = host.Output();
                Assert.NotEmpty(Moved(before, after));
                // Bumps sums |z| over the painted vertices only.
                double Bumps(Point3d[] p) => painted.Sum(i => Math.Abs(p[i].Z));
                Assert.True(Bumps(Points(after)) < Bumps(before), $"{Bumps(Points(after))} >= {Bumps(before)}");
            }
        }

        [SkippableFact]
        public void FreezeBorder_HoldsTheBorderWhileTheRestGrows()
        {
            Mesh grid = Grid(10, 10, 0.4);
            // This point is the middle of the bottom border at y = −50.
            var edge = new Point3d(0, -50, 0);
            using (var host = new PainterlyHost(grid))
            {
                Point3d[] start = Points(host.Output());
                // The border is never jittered, so an exact y = −50 test works. The |x| < 25 limit
                // keeps only the border vertices under the brush.
                int[] border = Enumerable.Range(0, start.Length).Where(i => Math.Abs(start[i].Y + 50) < 1e-6 && Math.Abs(start[i].X) < 25).ToArray();
                host.Click("Freeze Border");
                host.Step(Ctrl, edge);
                host.Step(Ctrl, edge);
                for (int i = 0; i < 3; i++) host.Step();
                Point3d[] frozen = Points(host.Output());
                Assert.Empty(Moved(start, host.Output()).Intersect(border));
                Assert.NotEmpty(Moved(start, host.Output()).Intersect(Painted()));
                // Clicking again turns Freeze Border off.
                host.Click("Freeze Border");
                for (int i = 0; i < 3; i++) host.Step();
                // After unfreezing, movement is measured from the frozen positions, so the border
                // must now move.
                Assert.NotEmpty(Moved(frozen, host.Output()).Intersect(border));
            }
        }

        [SkippableFact]
        public void ShortcutCtrlPageUp_ScalesTheSliderWiredToMouseRadius()
        {
            using (var host = new PainterlyHost(Grid(4, 10)))
            {
                // The slider starts at 30 out of 100 and is wired to input 3, the mouse radius.
                var slider = new GH_NumberSlider();
                slider.Slider.Maximum = 100;
                slider.SetSliderValue(30);
                host.Doc.AddObject(slider, false);
                ((Grasshopper.Kernel.GH_Param)host.Component.Params.Input[3]).AddSource(slider);
                host.Step();
                User32.Keyboard.SetKeyDown((int)Keys.ControlKey, true);
                User32.Keyboard.SetKeyDown((int)Keys.PageUp, true);
                // The keys are read during an idle event, so both are pressed before it is raised
                // and released after it.
                RhinoApp.RaiseIdle();
                User32.Keyboard.ReleaseAll();
                // The test runs up to 20 solution passes until the slider leaves 30, then expects
                // 33.
                for (int i = 0; i < 20 && slider.CurrentValue == 30; i++) host.Doc.ProcessSolutions(50);
                Assert.Equal(33.0, (double)slider.CurrentValue, 6);
            }
        }

        [Fact]
        public void WriteRead_CarryTheDiagnosticsChoices()
        {
            // This test uses no mesh, so it runs even without the native library.
            var source = new PainterlyBehaviors();
            var menu = new ToolStripDropDownMenu();
            source.AppendAdditionalMenuItems(menu);
            Item(menu, "Diagnostics: Info", "Extended").PerformClick();
            Item(menu, "Diagnostics: Report Rate", "60 fps (16ms)").PerformClick();
            var chunk = new GH_Chunk("component");
            // The choices are written to a chunk and read into a new instance. Its rebuilt menu
            // must show the same checks and no longer show the default Info choice.
            Assert.True(source.Write(chunk));

            var copy = new PainterlyBehaviors();
            Assert.True(copy.Read(chunk));
            var copied = new ToolStripDropDownMenu();
            copy.AppendAdditionalMenuItems(copied);
            Assert.True(Item(copied, "Diagnostics: Info", "Extended").Checked);
            Assert.True(Item(copied, "Diagnostics: Report Rate", "60 fps (16ms)").Checked);
            Assert.False(Item(copied, "Diagnostics: Info", "Basic").Checked);
        }

        [Fact]
        public void PartialTopology_RebuildsTheRowsOfTheVerticesASplitTouches()
        {
            // Two triangles over a unit square; splitting their diagonal 0-2 adds vertex 4.
            var mesh = new Plankton.PlanktonMesh();
            mesh.Vertices.Add(0, 0, 0);
            mesh.Vertices.Add(1, 0, 0);
            mesh.Vertices.Add(1, 1, 0);
            mesh.Vertices.Add(0, 1, 0);
            mesh.AddFaces(new[] { new[] { 0, 1, 2 }, new[] { 0, 2, 3 } });
            var topology = new PainterlyExpansion.PainterlyTypes.VertexTopology(mesh);
            // The code finds the halfedge running from 0 to 2 and splits it; the new vertex gets
            // index 4.
            mesh.Halfedges.SplitEdge(Enumerable.Range(0, mesh.Halfedges.Count).First(h => mesh.Halfedges.GetVertices(h).SequenceEqual(new[] { 0, 2 })));

            PainterlyExpansion.PainterlyTypes.VertexTopology.ProcessPartialTopology(mesh, topology.ConnectedVertices, 4, out int[] count, out int[,] rows);
            // For each of the five vertices, the rebuilt count and row must match the mesh's own
            // neighbours.
            for (int v = 0; v < 5; v++)
            {
                int[] neighbours = mesh.Vertices.GetVertexNeighbours(v);
                Assert.Equal(neighbours.Length, count[v]);
                // Each row holds 16 slots, with −1 marking an unused slot, so the row is filtered
                // and sorted before comparing.
                Assert.Equal(neighbours.OrderBy(n => n), Enumerable.Range(0, 16).Select(j => rows[v, j]).Where(n => n != -1).OrderBy(n => n));
            }
        }

        /// <summary>
        /// Single makes the lookup throw if a menu text is missing or appears twice.
        /// </summary>
        static ToolStripMenuItem Item(ToolStripDropDownMenu menu, string parent, string text) =>
            menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == parent).DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
    }
}

// Plays Grasshopper's part for the Painterly component: puts it in a document, wires a mesh (a grid, or an
// OBJ file named on the command line) and its number inputs, solves through the reset and a number of
// running passes with Ctrl (paint) held and the mouse over the mesh, then reports the output mesh.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Aurora;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;

static class Program
{
    static int Main(string[] args)
    {
        // Arguments: an OBJ file and/or the number of passes to paint (and then to grow).
        string obj = args.FirstOrDefault(a => !int.TryParse(a, out _));
        int passes = args.Where(a => int.TryParse(a, out _)).Select(int.Parse).DefaultIfEmpty(20).First();
        Mesh input = obj != null ? ReadObj(obj) : Grid(20, 10.0);
        Point3d[] original = Enumerable.Range(0, input.Vertices.Count).Select(i => (Point3d)input.Vertices[i]).ToArray();
        BoundingBox box = input.GetBoundingBox(true);

        var component = new PainterlyBehaviors();
        var doc = new GH_Document();
        doc.AddObject(component, false);
        Set(component, 0, false);                 // Run
        Set(component, 2, input);                 // Mesh
        Set(component, 3, box.Diagonal.Length / 8); // Mouse Radius
        Set(component, 4, 12.0);                  // Edge Length
        var clock = Stopwatch.StartNew();

        // First solve starts the reset; the reset expires the component again when it is done.
        component.ExpireSolution(true);
        Mesh reset = RunUntil(doc, component, () => component.Params.Output[0].VolatileData as Mesh);
        Console.WriteLine($"Reset: {reset.Vertices.Count} vertices, {reset.Faces.Count} faces, \"{component.Message}\" ({clock.ElapsedMilliseconds} ms)");

        // A camera above the mesh; the cursor starts over its centre and strokes along X.
        RhinoViewport viewport = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
        viewport.SetCameraLocations(box.Center, box.Center + new Vector3d(0, 0, box.Diagonal.Length));
        var centre = new Point2d(viewport.Bounds.Width / 2.0, viewport.Bounds.Height / 2.0);

        User32.Keyboard.SetKeyDown(PainterlyBehaviors.vk_control, true);   // Ctrl: paint
        Set(component, 0, true);
        component.ExpireSolution(true);
        // Each growth step runs in the background; the solutions in between only queue brush samples.
        int Steps() => PainterlyBehaviors.painterlyMesh.CurrentIteration;
        for (int pass = 0; Steps() < passes; pass++)
        {
            MouseCursor.Location = centre + new Vector2d((pass % 20) * 4 - 40, 0);
            doc.ProcessSolutions(1000);
            Draw(component, viewport);
        }
        User32.Keyboard.SetKeyDown(PainterlyBehaviors.vk_control, false);
        // Growth goes on in the painted region after the key is let go.
        while (Steps() < 2 * passes)
            doc.ProcessSolutions(1000);

        Set(component, 0, false);
        component.ExpireSolution(true);
        Mesh output = RunUntil(doc, component, () => PainterlyBehaviors.asyncTest ? component.Params.Output[0].VolatileData as Mesh : null);

        BoundingBox outBox = output.GetBoundingBox(true);
        var painted = PainterlyBehaviors.painterlyMesh.activeRange;
        int moved = 0, paintedMoved = 0, recoloured = 0;
        double maxMove = 0;
        for (int i = 0; i < output.Vertices.Count && i < original.Length; i++)
        {
            double d = original[i].DistanceTo(output.Vertices[i]);
            if (d > 1e-6) moved++;
            if (d > 1e-6 && painted[i] > 0) paintedMoved++;
            maxMove = Math.Max(maxMove, d);
            if (output.VertexColors.Count > i && output.VertexColors[i].ToArgb() != System.Drawing.Color.White.ToArgb()) recoloured++;
        }
        Console.WriteLine($"Growth: {Steps()} steps in {PainterlyBehaviors.iteration - 1} running solutions on {string.Join(", ", PainterlyBehaviors.devs)} (GPU path: {PainterlyBehaviors.runGPU})");
        Console.WriteLine($"Output: {output.Vertices.Count} vertices, box {outBox.Min} to {outBox.Max}");
        Console.WriteLine($"Painted: {painted.Count(a => a > 0)} vertices, of which {paintedMoved} moved; moved in all: {moved} (up to {maxMove:F3}); colour changed: {recoloured}");
        Console.WriteLine($"Time: {clock.ElapsedMilliseconds} ms");
        return moved > 0 && paintedMoved > 0 ? 0 : 1;
    }

    static void Set(GH_Component component, int input, object value) =>
        ((GH_Param)component.Params.Input[input]).SetPersistentData(value);

    static void Draw(GH_Component component, RhinoViewport viewport)
    {
        var args = new GH_PreviewArgs(new DisplayPipeline(viewport));
        component.DrawViewportMeshes(args);
        component.DrawViewportWires(args);
    }

    static T RunUntil<T>(GH_Document doc, GH_Component component, Func<T> result) where T : class
    {
        var clock = Stopwatch.StartNew();
        T value;
        while ((value = result()) == null)
        {
            if (clock.Elapsed.TotalMinutes > 30) throw new TimeoutException(component.Message);
            doc.ProcessSolutions(1000);
        }
        return value;
    }

    /// <summary>
    /// A flat grid of n by n quads centred on the origin, its inner points shifted a little at random
    /// (on an exact lattice the neighbours' pushes cancel out).
    /// </summary>
    static Mesh Grid(int n, double spacing)
    {
        var mesh = new Mesh();
        var random = new Random(1);
        double Jitter(int i) => i == 0 || i == n ? 0 : (random.NextDouble() - 0.5) * 0.4 * spacing;
        for (int y = 0; y <= n; y++)
            for (int x = 0; x <= n; x++)
                mesh.Vertices.Add((x - n / 2.0) * spacing + Jitter(x), (y - n / 2.0) * spacing + Jitter(y), 0);
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
                mesh.Faces.AddFace(y * (n + 1) + x, y * (n + 1) + x + 1, (y + 1) * (n + 1) + x + 1, (y + 1) * (n + 1) + x);
        mesh.Normals.ComputeNormals();
        return mesh;
    }

    /// <summary>Vertices ("v x y z") and faces ("f a b c [d]", 1-based) of an OBJ file.</summary>
    static Mesh ReadObj(string path)
    {
        var mesh = new Mesh();
        foreach (string line in File.ReadLines(path))
        {
            string[] p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length >= 4 && p[0] == "v")
                mesh.Vertices.Add(double.Parse(p[1], CultureInfo.InvariantCulture), double.Parse(p[2], CultureInfo.InvariantCulture), double.Parse(p[3], CultureInfo.InvariantCulture));
            else if (p.Length >= 4 && p[0] == "f")
            {
                int[] v = p.Skip(1).Select(t => int.Parse(t.Split('/')[0]) - 1).ToArray();
                if (v.Length == 3) mesh.Faces.AddFace(v[0], v[1], v[2]);
                else mesh.Faces.AddFace(v[0], v[1], v[2], v[3]);
            }
        }
        mesh.Normals.ComputeNormals();
        return mesh;
    }
}

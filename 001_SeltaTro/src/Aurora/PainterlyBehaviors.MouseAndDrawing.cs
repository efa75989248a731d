/*
 * Turns mouse input into per-vertex paint on a mesh and draws the result through a GLSL shader
 * component. The cursor's world point comes from one of two sources. It can come from a depth
 * readback of the previous frame, cached for 200 ms. Failing that, it comes from a pick ray cast
 * against the mesh. mousePainter raises or lowers each vertex's activeRange near the brush
 * samples, tints its green channel and nudges its paint vector, while cooldown lets activeRange
 * fall back toward zero. The Unsafe update methods copy positions, normals and colors into the
 * Rhino mesh, and the Pack methods fill float arrays for GPU streams, storing activeRange as a
 * negative alpha. These methods share static and instance state such as mesh, mouseSample,
 * activeMouse, updateCol and the depth-mouse cache, and DrawViewportMeshes ties the per-frame work
 * together.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Plankton;
using PlanktonGh;
using Grasshopper.Kernel.Attributes;
using System.Threading.Tasks;
using Rhino.UI;
using System.Linq;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI.Gumball;
using Rhino.Display;
using Rhino.Geometry.Collections;
using Rhino.Runtime;

using ghgl; 

namespace Aurora
{
    public partial class PainterlyBehaviors : GLShaderComponentBase
    {
        //mouse functions

        public static void CreateMousePaths(List<Point3d> pts, List<int> ints)
        {
        // Consecutive sample keys closer than this gap stay in one stroke; meshes over 50000
        // vertices use a tighter gap of 2.
        int threshold = 5;
        if(mesh.Vertices.Count > 50000)
        {
            threshold = 2;
        }
        // Branch number of the stroke being filled; it only grows, so strokes keep their input
        // order.
        int key = 0;
        DataTree<Point3d> _pts = new DataTree<Point3d>();
        _pts.EnsurePath(0);
        // Assumes ints has at least as many entries as pts, since ints[i] is read for every i.
        // Example with threshold 5: keys 10, 12, 20 put the first two points in branch 0 (gap 2)
        // and the third in branch 1 (gap 8).
        for (int i = 0; i < pts.Count;i++)
        {
            if(i > 0)
            {
                if(ints[i] - ints[i-1] < threshold)
                {
                    GH_Path gh_p = new GH_Path(key);
                    _pts.Add(pts[i], gh_p);
                }
                else  
                {
                        key++;
                        GH_Path gh_p = new GH_Path(key);
                        _pts.Add(pts[i], gh_p);
                }
  
            }
            else
            {
                GH_Path gh_path = new GH_Path(0);
                _pts.Add(pts[0], gh_path);
            }   
        }

        // Each non-empty branch becomes a degree-3 interpolated curve appended to mousePaths;
        // CreateInterpolatedCurve returning null (for example too few points) just drops that
        // stroke.
        for(int i = 0; i < _pts.BranchCount; i++)
        {
            if(_pts.Branch(i).Count() > 0)
            {
                Curve path = Curve.CreateInterpolatedCurve( _pts.Branch(i), 3);
                if (path != null)
                    mousePaths.Add(path);
            }
        }
        }  

        public static Vector3d mousePosition(bool PErun, Mesh prevMesh)
        {
        // Prefers the point found by the depth readback in DrawViewportMeshes while it is under
        // 200 ms old; age >= 0 rejects a cached tick from before Environment.TickCount wrapped
        // around.
        if (_prevDepthMouseValid)
        {
            int age = Environment.TickCount - _prevDepthMouseTick;
            if (age >= 0 && age < 200)
            {
                mouseSample = _prevDepthMouseSample;
                activeMouse = true;
                return _prevDepthMouseDir;
            }
        }
            // Stays the zero vector when PErun is false or the ray misses, so callers get a zero
            // direction in both cases.
            Vector3d pRay = new Vector3d(0,0,0);
                Line brushRay = new Line();
                RhinoDoc document = RhinoDoc.ActiveDoc;
                Point3d camPos = document.Views.ActiveView.ActiveViewport.CameraLocation;
        if(PErun)
                        {   
                        Point2d mPosition = MouseCursor.Location;
                        Point2d prMousePos = document.Views.ActiveView.ScreenToClient(mPosition);
                        RhinoViewport aView = document.Views.ActiveView.ActiveViewport;
                        camPos = aView.CameraLocation;
                        // Rays hit intersectMesh when it is set and valid, otherwise the main
                        // mesh.
                        Mesh brushHitMesh = ((intersectMesh != null) && intersectMesh.IsValid) ? intersectMesh : mesh;
                        brushRay = aView.ClientToWorld(prMousePos);
                        Point3d startPt;
                        Vector3d pVec;
                        // ClientToWorld returns a segment through the view frustum whose ends may
                        // come in either order; the end nearer the camera becomes the start so the
                        // ray always points away from the camera.
                        if (brushRay.From.DistanceToSquared(camPos) <= brushRay.To.DistanceToSquared(camPos))
                        {
                            startPt = brushRay.From;
                            pVec = brushRay.To - brushRay.From;
                        }
                        else
                        {
                            startPt = brushRay.To;
                            pVec = brushRay.From - brushRay.To;
                        }
                        pVec.Unitize();
                        // Backs the start off by 0.001 along the ray so a surface lying exactly at
                        // the start point still counts as a hit.
                        startPt -= pVec * 0.001;
                        Ray3d pickRay = new Ray3d(startPt, pVec);

                        double t = Rhino.Geometry.Intersect.Intersection.MeshRay(brushHitMesh, pickRay);
                        // MeshRay gives a negative parameter on a miss; only a hit updates
                        // mouseSample, and the returned direction then runs from the shifted start
                        // to the hit point.
                        if(t >= 0)
                        {
                            mouseSample = pickRay.PointAt(t);
                            activeMouse = true;
                            pRay = mouseSample - startPt;
                            pRay.Unitize();
                        }
                        else
                        {
                            // When PErun is false activeMouse is left as it was; only an actual
                            // miss clears it.
                            activeMouse = false;
                        }
                        }
            return pRay;
        }

        /// <summary>
        /// Applies sample h to vertex i: key 0 raises activeRange, key 1 lowers it, key 13 raises
        /// it using distance to the stroke curves c, and any other key leaves the vertex untouched.
        /// </summary>
        public static void mousePainter(int i, int h, PainterlyExpansionMesh painterlymesh, List<Point3d> samples, List<int> keys, Curve[] c)
        {
            bool erase = false;
            if(keys[h] == 13)
            {
                erase = true;
            }
            if(keys[h] == 0 || keys[h] == 1 || keys[h] == 13)
            {
                // erase is true only for key 13, so this branch is the curve-distance path.
                if(erase == true)
                {
                   Point3d mVertex = new Point3d(painterlymesh.Mesh.Vertices[i].ToPoint3d());
                   Point3d mSample = samples[h];
                   double dist = mSample.DistanceTo(mVertex);
                   double radius = mRad;
                   // Only vertices within mRad of the current sample are affected, but the falloff
                   // below is measured from the nearest curve, not from the sample.
                   if (dist < radius)
                        {
                            // Starts at MaxValue so an empty curve array ends up capped to the
                            // radius below, giving a falloff of 0.
                            double cDist = double.MaxValue;
                            for(int k = 0; k < c.Length; k++)
                            {
                                Curve crv = c[k];
                                double t = -1;
                                crv.ClosestPoint(mVertex, out t);
                                mSample = crv.PointAt(t);
                                double newDist = mSample.DistanceTo(mVertex);
                                if(newDist < cDist)
                                {
                                    cDist = newDist;
                                }
                            }
                            // Capping at the radius keeps the falloff from going negative for
                            // vertices far from every curve.
                            if(cDist > radius)
                            {
                                cDist = radius;
                            }
                            // Linear falloff scaled to at most 1/8 per call; a vertex at half the
                            // radius gets (1 - 0.5) / 8 = 0.0625.
                            double cDist01 = (1- (cDist/ radius)) / 8;
                            // Always true inside this branch, so key 13 adds the falloff here and
                            // again after the block: 2 * 0.0625 = 0.125 for the half-radius
                            // example.
                            if(keys[h] == 13)
                            {
                                painterlymesh.activeRange[i] += (float)cDist01;   
                                if(h-1 >= 0)
                                {
                                    // The stroke direction needs a previous sample, so the first
                                    // sample (h = 0) adds no paint vector.
                                    Vector3d strokeDir = samples[h] - samples[h-1];
                                    strokeDir.Unitize();
                                    painterlymesh.paintVecs[i] = painterlymesh.paintVecs[i] + strokeDir * (1- dist/radius) * 0.05;
                                }                           
                            }
                            painterlymesh.activeRange[i] += (float)cDist01;
                            // activeRange is kept within 0 to 1 after every change.
                            if(painterlymesh.activeRange[i] < 0)
                            {
                                painterlymesh.activeRange[i] = 0;
                            }
                            if(painterlymesh.activeRange[i] > 1)
                            {
                                painterlymesh.activeRange[i] = 1;
                            }
                            // Green is scaled from the vertex's current green value rather than a
                            // stored original, so repeated calls keep darkening it: G = 200 with
                            // activeRange 0.25 becomes round(0.75 * 200) = 150.
                            int g = Convert.ToInt32(Math.Round((1- painterlymesh.activeRange[i]) * painterlymesh.cols[i].G));
                            if(g < 0)
                            {
                                g = 0;
                            }
                            else if(g>255)
                            {
                                g = 255;
                            }
                            int r = painterlymesh.cols[i].R;
                            int b = painterlymesh.cols[i].B;
                            // Red and blue are kept; FromArgb with three channels makes the color
                            // fully opaque.
                            painterlymesh.cols[i] = Color.FromArgb(r, g, b);
                            // updateCol tells the other parts of the class that vertex colors
                            // changed.
                            updateCol = true;
                        
                        }
                }
                else
                {
                Point3d mVertex = new Point3d(painterlymesh.Mesh.Vertices[i].ToPoint3d());
                Point3d mSample = samples[h];
                double dist = mSample.DistanceTo(mVertex);
                double radius = mRad;
                if (dist < radius)
                {
                    // Same 1/8-scaled linear falloff, here measured from the sample itself.
                    double cDist01 = (1- (dist/ radius)) / 8;
                    if(keys[h] == 0)
                    {
                        painterlymesh.activeRange[i] += (float)cDist01;
                        if(h-1 >= 0)
                        {
                            Vector3d strokeDir = samples[h] - samples[h-1];
                            strokeDir.Unitize();
                            // Paint vectors accumulate small steps along the stroke, stronger near
                            // the brush center, up to 0.05 per call.
                            painterlymesh.paintVecs[i] = painterlymesh.paintVecs[i] + strokeDir *0.05 * (1- dist/radius);
                        }
                    }
                    else if(keys[h] == 1)
                    {
                        // Key 1 subtracts the falloff and records no stroke direction.
                        painterlymesh.activeRange[i] -= (float)cDist01;
                    }
                    if(painterlymesh.activeRange[i] < 0)
                    {
                        painterlymesh.activeRange[i] = 0;
                    }
                    if(painterlymesh.activeRange[i] > 1)
                    {
                        painterlymesh.activeRange[i] = 1;
                    }
                    // Same green recolor as the key 13 path; with activeRange at 0 the green value
                    // is left as it was.
                    int g = Convert.ToInt32(Math.Round((1- painterlymesh.activeRange[i]) * painterlymesh.cols[i].G));
                    if(g < 0)
                    {
                        g = 0;
                    }
                    else if(g>255)
                    {
                        g = 255;
                    }
                    int r = painterlymesh.cols[i].R;
                    int b = painterlymesh.cols[i].B;
                    painterlymesh.cols[i] = Color.FromArgb(r, g, b);
                    updateCol = true;
                }
                }

            }
        }

        /// <summary>
        /// Decays activeRange by 0.0025 per call, so a vertex at 1 needs 400 calls to reach 0;
        /// vertices already at 0 are skipped and do not set updateCol.
        /// </summary>
        public static void cooldown(int i, PainterlyExpansionMesh painterlymesh)
        {
            if(painterlymesh.activeRange[i] > 0)
            {
            painterlymesh.activeRange[i] = painterlymesh.activeRange[i] - 0.0025f;
            // The step can undershoot 0; clamping here is also the one moment the paint vector can
            // be reset, so it resets only on the call where the vertex runs out.
            if(painterlymesh.activeRange[i] < 0)
            {
                painterlymesh.activeRange[i] = 0;
                if(mouseForce)
                {
                // The bounds check guards the paintVecs write when the vertex index does not fit
                // that list.
                if(i >= 0 && i < painterlymesh.paintVecs.Count)
                {
                painterlyMesh.paintVecs[i] = new Vector3d(0,0,0);
                }
                }
            }
            updateCol = true;
            }
            

        }

        /// <summary>
        /// Returns an empty default box unless the mesh exists and has more than one vertex.
        /// </summary>
        public static BoundingBox CreateDefaultBox(Mesh mesh)
        {
          BoundingBox result = new BoundingBox();

          if ((mesh != null) && (mesh.Vertices.Count > 1))
          {
            result = mesh.GetBoundingBox(false);
          }

          return result;
        }

        public override BoundingBox ClippingBox
        {
        get
          {
            // Widens the base component's clipping box with the painted mesh so the viewport does
            // not clip it away.
            BoundingBox box = CreateDefaultBox(mesh);
            return BoundingBox.Union(base.ClippingBox, box);
          }
        }

        /// <summary>
        /// Writes the active vertices' positions and normals and the active faces' normals from
        /// pMesh into rhinoMesh in place, and replaces all vertex colors from painterlyMesh.cols.
        /// </summary>
        public unsafe void UpdateMeshUnsafe(Mesh pMesh, Mesh rhinoMesh, IReadOnlyList<int> activeVertices, int[] activeFaces)
        {
            // Switching off double-precision vertices makes the single-precision Point3f buffer
            // written below the one Rhino reads.
            rhinoMesh.Vertices.UseDoublePrecisionVertices = false;
            int[] vIndices = activeVertices as int[] ?? activeVertices.ToArray();

            int vCountRhino = rhinoMesh.Vertices.Count;
            int vCountPl = pMesh.Vertices.Count;
            // Positions are copied only for indices present in both meshes.
            int maxV = Math.Min(vCountRhino, vCountPl);

            // Colors are replaced as a whole list, so painterlyMesh.cols should hold one entry per
            // rhinoMesh vertex.
            rhinoMesh.VertexColors.Clear();
            rhinoMesh.VertexColors.AppendColors(painterlyMesh.cols.ToArray());

            // The lock is opened writable so the raw arrays below can be changed; they are valid
            // only inside this using block.
            using (MeshUnsafeLock mL = rhinoMesh.GetUnsafeLock(true))
            {
                int _ignore;
                var vp = mL.VertexPoint3fArray(out _ignore);
                var fn = mL.FaceNormalsArray(ref _ignore);
                var vn = mL.NormalVector3fArray(out _ignore);

                // Parallel.For is used only above 256 vertices or 64 faces, where its setup cost
                // pays off; each iteration writes just the slot for its own index.
                if (vIndices.Length > 256)
                    Parallel.For(0, vIndices.Length, i => { Process(i); });
                else
                    for (int i = 0; i < vIndices.Length; i++) Process(i);

                if (activeFaces.Length > 64)
                    Parallel.For(0, activeFaces.Length, k => { ProcessFace(k); });
                else
                    for (int k = 0; k < activeFaces.Length; k++) ProcessFace(k);

                // Normals run as a third pass after positions and face normals.
                if (vIndices.Length > 256)
                    Parallel.For(0, vIndices.Length, i => { ProcessNormal(i); });
                else
                    for (int i = 0; i < vIndices.Length; i++) ProcessNormal(i);

                // Copies one vertex into the Rhino buffer; each k writes only its own slot.
                void Process(int k)
                {
                    int vertexIndex = vIndices[k];
                    // The unsigned compare rejects negative indices and indices at or past maxV in one test.
                    if ((uint)vertexIndex >= (uint)maxV)
                    {
                        return;
                    }

                    Point3f source = pMesh.Vertices[vertexIndex];
                    Point3f* target = vp + vertexIndex;
                    (*target).X = source.X;
                    (*target).Y = source.Y;
                    (*target).Z = source.Z;
                }

                // Copies one face normal; faces outside rhinoMesh's face count are skipped.
                void ProcessFace(int k)
                {
                    int faceIndex = activeFaces[k];
                    if ((uint)faceIndex >= (uint)rhinoMesh.Faces.Count)
                    {
                        return;
                    }

                    fn[faceIndex] = pMesh.FaceNormals[faceIndex];
                }

                // Copies one vertex normal; only rhinoMesh's vertex count is checked here, so
                // pMesh.Normals must have an entry for every active index.
                void ProcessNormal(int k)
                {
                    int vertexIndex = vIndices[k];
                    if ((uint)vertexIndex >= (uint)vCountRhino)
                    {
                        return;
                    }

                    vn[vertexIndex] = pMesh.Normals[vertexIndex];
                }
            }
        }
        /// <summary>
        /// Positions-only version of UpdateMeshUnsafe for a subset of vertices: normals are left as
        /// they were, while colors are still fully replaced.
        /// </summary>
        public static unsafe void UpdateMeshVerticesUnsafe(Mesh pMesh, Mesh rhinoMesh, IReadOnlyList<int> activeVertices)
        {
                rhinoMesh.Vertices.UseDoublePrecisionVertices = false;
                int[] vIndices = activeVertices as int[] ?? activeVertices.ToArray();

                int vCountRhino = rhinoMesh.Vertices.Count;
                int vCountPl = pMesh.Vertices.Count;
                int maxV = Math.Min(vCountRhino, vCountPl);

                rhinoMesh.VertexColors.Clear();
                rhinoMesh.VertexColors.AppendColors(painterlyMesh.cols.ToArray());

                using (MeshUnsafeLock mL = rhinoMesh.GetUnsafeLock(true))
                {
                    int _ignore;
                    var vp = mL.VertexPoint3fArray(out _ignore);

                    // Same 256-vertex threshold for switching to Parallel.For.
                    if (vIndices.Length > 256)
                        Parallel.For(0, vIndices.Length, i => { Process(i); });
                    else
                        for (int i = 0; i < vIndices.Length; i++) Process(i);

                    void Process(int k)
                    {
                        int vertexIndex = vIndices[k];
                        if ((uint)vertexIndex >= (uint)maxV)
                        {
                            return;
                        }

                        Point3f source = pMesh.Vertices[vertexIndex];
                        Point3f* target = vp + vertexIndex;
                        (*target).X = source.X;
                        (*target).Y = source.Y;
                        (*target).Z = source.Z;
                    }
                }
            }

            /// <summary>
            /// Copies every shared vertex position from pMesh, with no index list; colors are again
            /// replaced from painterlyMesh.cols.
            /// </summary>
            public static unsafe void UpdateMeshVerticesUnsafe(Mesh pMesh, Mesh rhinoMesh)
            {
                rhinoMesh.Vertices.UseDoublePrecisionVertices = false;

                int vCountRhino = rhinoMesh.Vertices.Count;
                int vCountPl = pMesh.Vertices.Count;
                int maxV = Math.Min(vCountRhino, vCountPl);

                rhinoMesh.VertexColors.Clear();
                rhinoMesh.VertexColors.AppendColors(painterlyMesh.cols.ToArray());
                int _ignore;
                using (MeshUnsafeLock mL = rhinoMesh.GetUnsafeLock(true))
                {
                    var vp = mL.VertexPoint3fArray(out _ignore);
                    // Iterates over rhinoMesh's vertex count; indices beyond pMesh's count fall
                    // out in Process through the maxV check.
                    if (vCountRhino > 256)
                        Parallel.For(0, vCountRhino, i => { Process(i); });
                    else
                        for (int i = 0; i < vCountRhino; i++) Process(i);

                    void Process(int k)
                    {
                        int vertexIndex = k;
                        if ((uint)vertexIndex >= (uint)maxV)
                        {
                            return;
                        }

                        Point3f source = pMesh.Vertices[vertexIndex];
                        Point3f* target = vp + vertexIndex;
                        (*target).X = source.X;
                        (*target).Y = source.Y;
                        (*target).Z = source.Z;
                    }
                }
            }


        /// <summary>
        /// Flattens faces into a triangle index list, three indices per triangle and six per quad
        /// split along A-C.
        /// </summary>
        static int[] BuildTriangleIndices(Mesh mesh)
        {
            var faces = mesh.Faces;

            // A quad counts as two triangles: 10 triangles and 5 quads give 20 triangles and 60
            // indices.
            int triCount = faces.TriangleCount + 2 * faces.QuadCount;
            int[] indices = new int[triCount * 3];

            int write = 0;

            try
            {
                // Somehow this causes Rhino to crash hard, Try/Catch does not work properly here.
                Parallel.For(0, faces.Count, i =>
                {
                    MeshFace face = faces[i];
                    // The parallel path gives each face a fixed block of six slots so iterations
                    // never share a write position.
                    int baseIndex = i * 6;

                    indices[baseIndex + 0] = face.A;
                    indices[baseIndex + 1] = face.B;
                    indices[baseIndex + 2] = face.C;

                    if (face.IsQuad)
                    {
                        indices[baseIndex + 3] = face.C;
                        indices[baseIndex + 4] = face.D;
                        indices[baseIndex + 5] = face.A;
                    }
                });
            }
            catch (Exception)
            {
                // The sequential path packs indices back to back with a running write cursor,
                // skipping unused slots for triangles.
                foreach (MeshFace face in faces)
                {
                    indices[write++] = face.A;
                    indices[write++] = face.B;
                    indices[write++] = face.C;

                    if (face.IsQuad)
                    {
                        indices[write++] = face.C;
                        indices[write++] = face.D;
                        indices[write++] = face.A;
                    }
                }
            }
            return indices;
        }

        /// <summary>
        /// Only zeroes the handle fields on the stream.
        /// </summary>
        private void ReleaseGpuResources()
        {
            if (_stream != null)
            {
                _stream.VertexVbo = 0;
                _stream.NormalVbo = 0;
                _stream.ColorVbo = 0;
                _stream.TriangleIndexBuffer = 0;
            }
        }
        public override void RemovedFromDocument(GH_Document document)
        {
            // No GL context is guaranteed here; only zero handles.
            ReleaseGpuResources();
            base.RemovedFromDocument(document);
            // Shortcuts are disposed after base removal and the field is nulled so a second
            // removal does nothing.
            _shortcuts?.Dispose();
            _shortcuts = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static float Clamp01(float x) => x < 0f ? 0f : (x > 1f ? 1f : x);

        /// <summary>
        /// Fills flat float arrays for the GPU: 3 floats per vertex for positions and normals and 4
        /// for colors, so the arrays need at least n*3 and n*4 entries, and mesh.Normals needs n
        /// entries.
        /// </summary>
        private void PackVertexData(Mesh mesh, float[] positions, float[] normals, float[] colors)
        {
            int n = mesh.Vertices.Count;
            // Authored colors are used only if there is exactly one per vertex; otherwise every
            // vertex gets white.
            bool hasColors = mesh.VertexColors != null && mesh.VertexColors.Count == n;
            // Paint mode needs an activeRange value for every mesh vertex.
            bool paintShaderMode =
                painterlyMesh != null &&
                painterlyMesh.activeRange != null &&
                painterlyMesh.activeRange.Count >= n;

            Parallel.For(0, n, i =>
            {
                var p = mesh.Vertices[i];
                positions[i * 3 + 0] = p.X;
                positions[i * 3 + 1] = p.Y;
                positions[i * 3 + 2] = p.Z;

                var nV = mesh.Normals[i];
                normals[i * 3 + 0] = nV.X;
                normals[i * 3 + 1] = nV.Y;
                normals[i * 3 + 2] = nV.Z;                 
                // In paint mode only alpha is written and RGB keeps whatever the array held.
                if (paintShaderMode)
                {
                    float r01 = Clamp01(painterlyMesh.activeRange[i]);
                    // Shader: clr stored as negative in attributedColor.a => activeRange = -_attributedColor.a
                    colors[i * 4 + 3] = -(r01 + 1e-6f);
                }
                else
                {
                    // Keep existing authored vertex colors.
                    var c = hasColors ? mesh.VertexColors[i] : System.Drawing.Color.White;
                    colors[i * 4 + 0] = c.R / 255f;
                    colors[i * 4 + 1] = c.G / 255f;
                    colors[i * 4 + 2] = c.B / 255f;
                    // Bytes are mapped to 0 to 1, for example 255 to 1.0 and 128 to about 0.502.
                    colors[i * 4 + 3] = c.A / 255f;
                }
            });
        }
        /// <summary>
        /// Same packing as PackVertexData but only for the listed vertex indices, leaving every
        /// other slot as it was; this works only on arrays already filled once for the whole mesh.
        /// </summary>
        private void PartialPackVertexData(
            List<int> activeVerts,
            Mesh mesh,
            float[] positions,
            float[] normals,
            float[] colors)
        {
            int n = mesh.Vertices.Count;
            bool hasColors = mesh.VertexColors != null && mesh.VertexColors.Count == n;
            bool paintShaderMode =
                painterlyMesh != null &&
                painterlyMesh.activeRange != null &&
                painterlyMesh.activeRange.Count >= n;

            // Indices in activeVerts must be within the mesh's vertex count; each one writes only
            // its own slots, so repeated indices write the same values.
            Parallel.For(0, activeVerts.Count, i =>
            {
                int idx = activeVerts[i];

                var p = mesh.Vertices[idx];
                positions[idx * 3 + 0] = p.X;
                positions[idx * 3 + 1] = p.Y;
                positions[idx * 3 + 2] = p.Z;

                var nV = mesh.Normals[idx];
                normals[idx * 3 + 0] = nV.X;
                normals[idx * 3 + 1] = nV.Y;
                normals[idx * 3 + 2] = nV.Z;

                if (paintShaderMode)
                {
                    float r01 = Clamp01(painterlyMesh.activeRange[idx]);
                    colors[idx * 4 + 3] = -(r01 + 1e-6f);
                }
                else
                {
                    var c = hasColors ? mesh.VertexColors[idx] : System.Drawing.Color.White;
                    colors[idx * 4 + 0] = c.R / 255f;
                    colors[idx * 4 + 1] = c.G / 255f;
                    colors[idx * 4 + 2] = c.B / 255f;
                    colors[idx * 4 + 3] = c.A / 255f;
                }
            });
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (mesh != null && resetComplete)
            {
                // When a background result is ready, the preview is refreshed before drawing and
                // meshUpdated is set.
                if (asyncTest && !reset && tempMesh != null)
                {
                    if (enableSplit)
                    {
                            // Split mode previews a copy of tempMesh rather than the live object.
                            previewMesh = tempMesh.DuplicateMesh();
                    }
                    else if (polish && tempPreviewMesh != null && tempPreviewMesh.IsValid)
                    {
                            previewFaceInts = faceInts;
                    }
                    else
                    {
                        previewFaceInts = faceInts;
                    }
                    meshUpdated = true;
                }

                // Vertex colors are turned on so the per-vertex paint tint shows in the shaded
                // preview.
                args.Display.DisplayPipelineAttributes.ShadingEnabled = true;
                args.Display.DisplayPipelineAttributes.ShadeVertexColors = true;
            }
            // Brush uniforms are set before the base draw so the shader sees this frame's brush.
            UpdateBrushUniforms(args.Display);

            base.DrawViewportMeshes(args);
            // Depth is read back only while a key is held; the GL context is made current first,
            // and any failure clears the cache so mousePosition falls back to casting rays.
            if (keydown)
            {
                try
                {
                    ghgl.GLShaderComponentBase.ActivateGlContext();
                    TryUpdateMouseSampleFromPrevSelfDepth(args.Display);
                }
                catch
                {
                    ClearPrevDepthMouseCache();
                }
            }
        }     
        /// <summary>
        /// Rebuilds the line stream for the wire boxes from the static position, normal and color
        /// arrays.
        /// </summary>
        private void UpdateEulerianWireStreamFromStatic()
        {
            // With the feature off or no data, an existing stream is emptied and marked dirty
            // before being dropped, so the renderer stops showing the old lines.
            if (!eulerianWireBoxes || eulerianWireVertexCount <= 0 || eulerianWirePositions == null || eulerianWireColors == null)
            {
                if (_eulerianWireStream != null)
                {
                    _eulerianWireStream.Positions = Array.Empty<float>();
                    _eulerianWireStream.Normals = Array.Empty<float>();
                    _eulerianWireStream.Colors = Array.Empty<float>();
                    _eulerianWireStream.PositionsDirty = true;
                    _eulerianWireStream.NormalsDirty = true;
                    _eulerianWireStream.ColorsDirty = true;
                }
                _eulerianWireStream = null;
                _eWirePos = _eWireNrm = null;
                _eWireCol = null;
                return;
            }

            // The stream and its arrays are reallocated only when the vertex count changes and are
            // reused otherwise.
            if (_eulerianWireStream == null || _eulerianWireStream.VertexCount != eulerianWireVertexCount)
            {
                _eulerianWireStream = new GLSLViewModel.StreamMeshData(eulerianWireVertexCount)
                {
                    DrawModeOverride = (uint)GLSLViewModel.StreamDataDrawMode.Lines,
                    PassId = 2,
                };
                _eWirePos = new float[eulerianWireVertexCount * 3];
                _eWireNrm = new float[eulerianWireVertexCount * 3];
                _eWireCol = new float[eulerianWireVertexCount * 4];
            }

            // The source arrays must hold at least vertexCount*3 positions and vertexCount*4
            // colors, since BlockCopy copies the full destination length.
            Buffer.BlockCopy(eulerianWirePositions, 0, _eWirePos, 0, _eWirePos.Length * sizeof(float));

            // Normals are copied only if the source is long enough; otherwise every wire vertex
            // gets the +Z normal.
            if (eulerianWireNormals != null && eulerianWireNormals.Length >= _eWireNrm.Length)
                Buffer.BlockCopy(eulerianWireNormals, 0, _eWireNrm, 0, _eWireNrm.Length * sizeof(float));
            else
            {
                for (int i = 0; i < _eWireNrm.Length; i += 3)
                {
                    _eWireNrm[i] = 0f;
                    _eWireNrm[i + 1] = 0f;
                    _eWireNrm[i + 2] = 1f;
                }
            }

            Buffer.BlockCopy(eulerianWireColors, 0, _eWireCol, 0, _eWireCol.Length * sizeof(float));

            _eulerianWireStream.Positions = _eWirePos;
            _eulerianWireStream.Normals = _eWireNrm;
            _eulerianWireStream.Colors = _eWireCol;
            // Every buffer is marked dirty on each call, so all three are sent again.
            _eulerianWireStream.PositionsDirty = true;
            _eulerianWireStream.NormalsDirty = true;
            _eulerianWireStream.ColorsDirty = true;
        }

        /// <summary>
        /// Builds, once, a single triangle that covers the whole clip square.
        /// </summary>
        private void EnsureHudStream()
        {
            if (_hudStream != null)
                return;

            // Corners at (-1,-1), (3,-1) and (-1,3) enclose the square from -1 to 1 in x and y,
            // and the z of 0.999999 places it just inside the far plane.
            _hudPos = new float[]
            {
                -1f, -1f, 0.999999f,
                 3f, -1f, 0.999999f,
                -1f,  3f, 0.999999f,
            };
            _hudNrm = new float[9];
            _hudCol = new float[12];
            _hudStream = new GLSLViewModel.StreamMeshData(3)
            {
                Positions = _hudPos,
                Normals = _hudNrm,
                Colors = _hudCol,
                PositionsDirty = true,
                NormalsDirty = true,
                ColorsDirty = true
            };
        }

        /// <summary>
        /// Stores the bounding-box center and a scale that maps the mesh's longest side to 500
        /// millimetres expressed in model units.
        /// </summary>
        private void UpdateStriationScaleFromMesh(Mesh m)
        {
            if (m == null || !m.IsValid || m.Vertices.Count == 0)
            {
                // Without a usable mesh the center falls back to the origin and the scale to 1.
                _striCenter = new Point3f(0f, 0f, 0f);
                _striPosScale = 1f;
                return;
            }
            var bbox = m.GetBoundingBox(true);
            _striCenter = new Point3f((float)bbox.Center.X, (float)bbox.Center.Y, (float)bbox.Center.Z);
            Vector3d ext = bbox.Max - bbox.Min;
            double longestSide = Math.Max(ext.X, Math.Max(ext.Y, ext.Z));
            double baseSide500 = 500.0;
            var doc = RhinoDoc.ActiveDoc;
            if (doc != null)
                baseSide500 *= RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem);
            // The 1e-9 floor keeps a mesh with zero extent from dividing by zero.
            _striPosScale = (float)(baseSide500 / Math.Max(longestSide, 1e-9));
        }

        static void ClearPrevDepthMouseCache()
        {
            // Resetting the tick along with the flag makes mousePosition cast a ray again on its
            // next call.
            _prevDepthMouseValid = false;
            _prevDepthMouseSample = Point3d.Unset;
            _prevDepthMouseDir = Vector3d.Unset;
            _prevDepthMouseTick = 0;
        }

        static void SetPrevDepthMouseCache(Point3d sample, Vector3d dir)
        {
            // The cache counts as valid only when both values are valid and the direction is
            // nonzero.
            _prevDepthMouseValid = sample.IsValid && dir.IsValid && dir.Length > 0.0;
            _prevDepthMouseSample = sample;
            _prevDepthMouseDir = dir;
            // This tick starts the 200 ms window checked by mousePosition.
            _prevDepthMouseTick = Environment.TickCount;
        }

        /// <summary>
        /// Caches the inverse of the viewport's world-to-clip matrix, keeping the previous frame's value.
        /// </summary>
        private void UpdateClipToWorldCache(DisplayPipeline display)
        {
            if (display == null)
                return;
            float[] worldToClipMat = display.GetOpenGLWorldToClip(true);
            if (worldToClipMat == null || worldToClipMat.Length != 16)
                return;
            // The 16 floats are read as a column-major matrix and then inverted; a singular matrix
            // leaves both cached values untouched.
            Transform clipToWorldNow = OpenGLColumnMajorToTransform(worldToClipMat);
            if (!clipToWorldNow.TryGetInverse(out Transform newCurr))
                return;
            // The current value moves into prev before being replaced, so prev always holds the
            // last frame's transform, matching the previous-frame depth read later.
            _clipToWorldPrev = _clipToWorldCurr;
            _clipToWorldPrevValid = _clipToWorldCurr.IsValid;
            _clipToWorldCurr = newCurr;
        }

        /// <summary>
        /// Reads the previous frame's depth under the cursor and unprojects it with the previous clip-to-world transform to update the mouse sample.
        /// </summary>
        private bool TryUpdateMouseSampleFromPrevSelfDepth(DisplayPipeline display)
        {
            try
            {
                if (display == null)
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }
                // The depth read comes from the last frame, so it needs that frame's transform to
                // be unprojected correctly.
                if (!_clipToWorldPrevValid || !_clipToWorldPrev.IsValid)
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }
                RhinoView parentView = display.Viewport?.ParentView;
                if (parentView == null)
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }

                // The cursor is taken in screen coordinates and converted to the view's client
                // pixels.
                System.Drawing.Point clientPoint = parentView.ScreenToClient(System.Windows.Forms.Control.MousePosition);
                int viewportWidth = display.Viewport.Bounds.Width;
                int viewportHeight = display.Viewport.Bounds.Height;
                if (viewportWidth <= 0 || viewportHeight <= 0)
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }

                int glReadX = clientPoint.X;
                // GL rows count up from the bottom, so the Y is flipped: in a 600-pixel-tall view
                // client row 0 becomes GL row 599.
                int glReadY = viewportHeight - clientPoint.Y - 1;
                // A cursor outside the viewport clears the cache instead of reading an
                // out-of-range pixel.
                if (glReadX < 0 || glReadX >= viewportWidth || glReadY < 0 || glReadY >= viewportHeight)
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }

                if (!ghgl.DepthReadbackHelper.TryReadPreviousDepthAtPixel(
                        this,
                        glReadX,
                        glReadY,
                        viewportWidth,
                        viewportHeight,
                        out float viewportDepth01,
                        1))
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }

                if (!TryUnprojectMouseFromDepth(
                        glReadX,
                        glReadY,
                        viewportWidth,
                        viewportHeight,
                        viewportDepth01,
                        _clipToWorldPrev,
                        out Point3d unprojectedPosition))
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }

                Vector3d rayDirection;
                try
                {
                    // Parallel views use the camera direction; perspective views use the line from
                    // the camera to the hit point.
                    rayDirection = display.Viewport.IsParallelProjection
                        ? display.Viewport.CameraDirection
                        : (unprojectedPosition - display.Viewport.CameraLocation);
                }
                catch
                {
                    rayDirection = unprojectedPosition - display.Viewport.CameraLocation;
                }
                // A zero-length or failed unitize clears the cache so no sample is stored with an
                // unusable direction.
                if (!rayDirection.IsValid || rayDirection.Length <= RhinoMath.ZeroTolerance || !rayDirection.Unitize())
                {
                    ClearPrevDepthMouseCache();
                    return false;
                }

                // On success the same shared state that mousePosition sets is filled here, plus
                // the cached camera direction.
                mouseSample = unprojectedPosition;
                activeMouse = true;
                _latestBrushCamDir = rayDirection;
                SetPrevDepthMouseCache(unprojectedPosition, rayDirection);
                return true;
            }
            catch
            {
                // Could crash Rhino without this, even if the error messege does not appear when this part ran.
                ClearPrevDepthMouseCache();
                return false;
            }
        }

        /// <summary>
        /// GL window coordinates to world: <paramref name="clipToWorld"/> is <c>(P*V)⁻¹</c>.
        /// Pixel centers are mapped to NDC with <c>ndc = 2 * ((pixel + 0.5) / size) - 1</c>.
        /// </summary>
        private bool TryUnprojectMouseFromDepth(
            double mouseX,
            double mouseY,
            int viewportWidth,
            int viewportHeight,
            float depth01,
            Transform clipToWorld,
            out Point3d hitWorld)
        {
            // Starts unset so any early return leaves no stale point in the output.
            hitWorld = Point3d.Unset;
            if (!clipToWorld.IsValid)
                return false;
            if (viewportWidth <= 0 || viewportHeight <= 0)
                return false;
            // Background / no opaque mesh at this pixel: far-plane depth. OpenGL depth can round to ~0.99999988 here; do not treat that as valid or the depth path takes over and the brush "follows" camera motion.
            if (depth01 >= 0.999999f)
                return false;
            if (depth01 < 0.0f)
                return false;

            // Pixel center to normalized window coordinates.
            double u = (mouseX + 0.5) / viewportWidth;
            // Example: in an 800-pixel-wide view, pixel 399 gives u = 0.5 and ndcX = 0, the
            // screen's center column.
            double v = (mouseY + 0.5) / viewportHeight;
            if (u < 0.0 || u > 1.0 || v < 0.0 || v > 1.0)
                return false;
            double ndcX = u * 2.0 - 1.0;
            double ndcY = v * 2.0 - 1.0;
            // The 0 to 1 depth is mapped to the -1 to 1 NDC range: depth 0.5 gives ndcZ 0.
            double ndcZ = (depth01 * 2.0) - 1.0;

            // The point is multiplied by the clip-to-world matrix by hand as a 4-component vector
            // so the W term is kept for the divide.
            Point4d clip = new Point4d(ndcX, ndcY, ndcZ, 1.0);
            Point4d world = new Point4d(
                clipToWorld.M00 * clip.X + clipToWorld.M01 * clip.Y + clipToWorld.M02 * clip.Z + clipToWorld.M03 * clip.W,
                clipToWorld.M10 * clip.X + clipToWorld.M11 * clip.Y + clipToWorld.M12 * clip.Z + clipToWorld.M13 * clip.W,
                clipToWorld.M20 * clip.X + clipToWorld.M21 * clip.Y + clipToWorld.M22 * clip.Z + clipToWorld.M23 * clip.W,
                clipToWorld.M30 * clip.X + clipToWorld.M31 * clip.Y + clipToWorld.M32 * clip.Z + clipToWorld.M33 * clip.W);

            // A W near zero would push the divided point toward infinity, so it is rejected.
            if (Math.Abs(world.W) < 1e-10)
                return false;
            // The perspective divide by W gives the world point.
            hitWorld = new Point3d(world.X / world.W, world.Y / world.W, world.Z / world.W);
            return true;
        }

        private void UpdateBrushUniforms(DisplayPipeline display = null)
        {
            // Writes brush and HUD uniforms into the model's first uniform set every frame.
            var uniforms = _model.GetUniformsAndAttributes(0);

            bool enabled = true;

            // Grey is the brush color when no key is held or the keycode has no color of its own.
            Color brushColor = Color.FromArgb(120, 120, 120);
            if (keydown)
            {
                if (keycode == 0)
                    brushColor = Color.CornflowerBlue;
                else if (keycode == 1)
                    brushColor = Color.DeepPink;
                else if (keycode == 2)
                    brushColor = Color.ForestGreen;
                else if (keycode == 5)
                    brushColor = Color.Orange;
            }

            // The shader radius is mRad divided by 1.9 with a tiny floor: mRad 3.8 gives 2.0.
            float brushRadius = Math.Max((float)mRad / 1.9f, 0.0001f);
            uniforms.AddUniform("_brushEnabled", new[] { enabled ? 1 : 0 });
            uniforms.AddUniform("_brushRadius", new[] { brushRadius });
            // Math.Max of two constants always gives 3.6.
            uniforms.AddUniform("_brushRingWidth", new[] { Math.Max(3.6f, 0.005f) });
            uniforms.AddUniform("_brushFillOpacity", new[] { 0.32f });
            uniforms.AddUniform("_brushColor", new[] { new Point3f(brushColor.R / 255f, brushColor.G / 255f, brushColor.B / 255f) });
            // Shell and camera offsets grow with the radius but never drop below 0.05 and 0.02: a
            // radius of 2 gives 0.05 and 0.04.
            uniforms.AddUniform("_brushShellOffset", new[] { Math.Max(brushRadius * 0.01f, 0.05f) });
            uniforms.AddUniform("_brushCamOffset", new[] { Math.Max(brushRadius * 0.02f, 0.02f) });
            uniforms.AddUniform("_brushRingBoost", new[] { 0.1f });

            uniforms.AddUniform("_hudEnabled", new[] { 1 });
            uniforms.AddUniform("_hudRingWidthPx", new[] { 2.25f });
            uniforms.AddUniform("_hudAlpha", new[] { 0.8f });
            uniforms.AddUniform("_hudRefWorld", new[] { _striCenter });
            // The clip-to-world uniform is added only when a display pipeline is passed in.
            if (display != null)
                TryAddClipToWorldUniform(uniforms, display);
        }
    }

}

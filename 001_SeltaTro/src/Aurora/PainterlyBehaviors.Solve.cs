/*
 * Drives one interactive mesh-growth and sculpting session inside a Grasshopper GL shader
 * component. SolveInstance reads the inputs and pushes per-frame shader uniforms. On reset or the
 * first iteration it hands mesh preparation to a background task, which builds the
 * PainterlyExpansionMesh and the GL stream and then expires the solution from the UI thread. While
 * running, each solve reads keyboard and mouse state, passes the batched samples to
 * painterlyMesh.Update, repacks the vertex buffers, posts diagnostics and schedules another solve
 * 8 ms later; when stopped, the grown mesh and the recorded mouse paths go to the outputs. The
 * WarmMeshAsync overloads and WarmMeshRayCache keep the static intersectMesh copy in step with the
 * preview mesh, and all of these share state through fields such as iteration, reset,
 * resetComplete, runReset, tempMesh and previewMesh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Aurora;
using Gl = ghgl.GLSLViewModel;
using Grasshopper.Kernel;
using PainterlyExpansion;
using PainterlyExpansion.PainterlyGPU;
using PainterlyExpansion.PainterlyTypes;
using Polyline = Rhino.Geometry.Polyline;

namespace Aurora
{
    public partial class PainterlyBehaviors : ghgl.GLShaderComponentBase
    {
        #region Base Methods

        /// <summary>
        /// Each call ends in one of four ways. It returns early when the first iteration has no
        /// mesh. It starts a background reset and returns. It advances one running step and
        /// schedules the next solve. Or it converts the expansion mesh back to a Rhino mesh and
        /// sets outputs 0 and 1. Any exception in the main body expires the solution with
        /// recompute, so the component tries again on a new solve.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Times the whole solve for the "Solve Time" diagnostics line; it is stopped just
            // before the diagnostics text is assembled.
            Stopwatch overallTime = new Stopwatch();
            overallTime.Start();
            bool PErun = false;
            SolveInstanceHelper(DA, Params.Input.Count);
            bool readAttractionMesh = false;

            // attractionMesh stays empty and readAttractionMesh stays false here, so the reset
            // receives an empty attraction mesh and every running step sets
            // painterlyMesh.enableAtt to false.
            Mesh attractionMesh = new Mesh();
            // These defaults are assigned again on every solve before any input is read, so the
            // values from the previous solve are not carried forward.
            mRad = 15;
            eFalloff = 5;
            edgeLength = 20;
            coolActive = true;
            edgeMode = false;
            curves = new List<Curve>();
            sculptingForce = 1;
            fDist = 1;
            fForce = 1;
            fFall = 1;
            // readPaintForce holds mouseForce as it is at the start of the solve; input 7 is read
            // only when it is set, and otherwise paintforce stays 0.
            bool readPaintForce = mouseForce;

            paintforce = 0;

            // On the first iteration, a missing mesh on input 2 leaves an empty mesh and ends the
            // solve before any other input is read, so nothing starts until a mesh is connected.
            if (iteration == 0 && !DA.GetData(2, ref mesh))
            {
                mesh = new Mesh();
                return;
            }

            // Input indices: 0 run toggle, 1 reset, 3 mRad, 4 edgeLength, 5 sculpting force, 6
            // pForce, 8 borderRange; input 2 is read again only in the reset branch below.
            DA.GetData(0, ref PErun);
            DA.GetData(1, ref reset);
            DA.GetData(3, ref mRad);
            DA.GetData(4, ref edgeLength);
            DA.GetData(5, ref sculptingForce);
            DA.GetData(6, ref pForce);
            DA.GetData(8, ref borderRange);

            // dPlane and the angle range fall back to world XY and 0 to 45 degrees unless inputs
            // 9, 10 and 11 supply values.
            dPlane = Plane.WorldXY;
            minAngle = 0;
            maxAngle = 45;

            // origMin and origMax read the same inputs (9 and 10) as minAngle and maxAngle, and
            // these are the values written into updateAnalysisCheck below.
            double origMin = 0;   // store what we had
            double origMax = 45;

            DA.GetData(9, ref minAngle);
            DA.GetData(9, ref origMin);

            DA.GetData(10, ref maxAngle);
            DA.GetData(10, ref origMax);

            DA.GetData(11, ref dPlane);

            // ----------------------------------------------------
            // SOLVE INSTANCE UPDATE ANALYSIS

            if (reset || iteration == 0 || !PErun)
            {
                // On a reset, on the first iteration or whenever the run toggle is off, any
                // pending warm-mesh token is cancelled and disposed and the warming flag is
                // cleared, so a later warm starts from a clean state.
                _lastWarmIteration = 0;
                _warmMeshCTS?.Cancel();
                _warmMeshCTS?.Dispose();
                _warmMeshCTS = null;
                _isWarmingMesh = false;
            }
            if (reset || iteration == 0)
            {
                // The check array is seeded with {0, 35}. With the default maxAngle of 45, the
                // comparison below sees 45 != 35, so updateAnalysis is set and slot 1 becomes 45.
                updateAnalysis = true;
                updateAnalysisCheck = new double[] { 0, 35 };
            }
           

            // A change to either draft angle raises updateAnalysis, which later forces a full
            // repack of the GL stream. Only the slot that changed is overwritten: with stored {0,
            // 45} and a new maxAngle of 60, slot 1 becomes 60 and slot 0 stays 0.
            if (updateAnalysisCheck[0] != minAngle || updateAnalysisCheck[1] != maxAngle)
            {
                updateAnalysis = true;
                if (updateAnalysisCheck[0] != minAngle)
                {
                    updateAnalysisCheck[0] = origMin;
                }


                if (updateAnalysisCheck[1] != maxAngle)
                {
                    updateAnalysisCheck[1] = origMax;
                }
            }

            if (readPaintForce)
            {
                // Input 7 is read only in mouse-force mode, so with mouseForce off the brush force
                // sent to the mesh stays 0.
                DA.GetData(7, ref paintforce);
            }


            // run holds the toggle for this solve; it controls whether the Eulerian wire stream is
            // cleared below.
            run = PErun;


            // dist, surface and bend are fixed weights that each running step copies into
            // painterlyMesh. eFalloff is always half of mRad, so an mRad of 20 gives a falloff of
            // 10.
            var dist = 3; //good val 3
            double surface = 2;
            eFalloff = mRad / 2;
            var bend = 15; //good val 15




            // Per-frame uniforms, regenerated each solve.
            var _auroraUA = _model.GetUniformsAndAttributes(0);
            // Boolean switches reach the shader as integer 0/1 uniforms, next to fixed float
            // tuning values for the aurora shading.
            _auroraUA.AddUniform("_draftEnabled", new[] { dAnalysis ? 1 : 0 }, 0);
            _auroraUA.AddUniform("_curvEnabled", new[] { cAnalysis ? 1 : 0 }, 0);
            _auroraUA.AddUniform("_auroraCycles", new[] { 0.75f }, 0);
            _auroraUA.AddUniform("_auroraPhaseBlur", new[] { 0.09f }, 0);
            _auroraUA.AddUniform("_auroraNormalBlend", new[] { 0.1f }, 0);
            _auroraUA.AddUniform("_auroraVibrance", new[] { 1.15f }, 0);
            _auroraUA.AddUniform("_stylizedEnabled", new[] { stylizedStriations ? 1 : 0 }, 0);
            // Unitize returns false for a zero-length vector; in that case the contour axis falls
            // back to world Z and the growth direction to world X, so the shader never receives a
            // zero vector.
            Vector3d _axisDir = dPlane.Normal;
            if (!_axisDir.Unitize())
            {
                _axisDir = Vector3d.ZAxis;
            }
            Vector3d _growthDir = dPlane.XAxis;
            if (!_growthDir.Unitize())
            {
                _growthDir = Vector3d.XAxis;
            }
            _auroraUA.AddUniform("_contourAxis", new[] { new Point3f((float)_axisDir.X, (float)_axisDir.Y, (float)_axisDir.Z) }, 0);
            _auroraUA.AddUniform("_growthVisDir", new[] { new Point3f((float)_growthDir.X, (float)_growthDir.Y, (float)_growthDir.Z) }, 0);
            // _striCenter and _striPosScale are sent on every solve; the reset branch refreshes
            // the scale from the input mesh through UpdateStriationScaleFromMesh.
            _auroraUA.AddUniform("_striCenter", new[] { _striCenter }, 0);
            _auroraUA.AddUniform("_striPosScale", new[] { _striPosScale }, 0);
            // Draft uniforms are sent only while draft analysis is on. The pull direction is the
            // plane normal after Unitize, with no fallback, and the angles are narrowed to float
            // for the shader.
            if (dAnalysis)
            {
                Vector3d _pullDir = dPlane.Normal;
                _pullDir.Unitize();
                _auroraUA.AddUniform("_draftPullDir", new[] { new Point3f((float)_pullDir.X, (float)_pullDir.Y, (float)_pullDir.Z) }, 0);
                _auroraUA.AddUniform("_draftMinAngle", new[] { (float)minAngle }, 0);
                _auroraUA.AddUniform("_draftMaxAngle", new[] { (float)maxAngle }, 0);
            }
            // Brush uniforms are refreshed before the reset branch, so the shader has them even on
            // solves that return early.
            UpdateBrushUniforms(null);


            if (reset || iteration == 0)
            {
                // mRad and the mesh are read again here, so the reset works on the current input
                // values and not on the defaults above.
                DA.GetData(3, ref mRad);

                DA.GetData(2, ref mesh);
                UpdateStriationScaleFromMesh(mesh); // blockout stride: one field pixel across the mesh

                // Passes the reset flag, the mesh, the empty attraction mesh, mRad and fCurves;
                // CheckAndStartReset starts a new task only under its own conditions, and
                // otherwise only the status message changes.
                CheckAndStartReset(reset, mesh, attractionMesh, mRad, fCurves);
                    
                    // Sets iteration count to 1 to finish preview render
                    // instead of jumping straight to full solve
                    reset = false;
                    // The reset flag is cleared and iteration set to 1, so the next solve does not
                    // enter this branch again while the background task runs. asyncTest selects
                    // the batched sampling path for the running steps that follow.
                    iteration = 1;
                    meshUpdated = false;
                    PErun = false;
                    asyncTest = true;
                return;
            }
            // The shader draws the main mesh stream and the HUD stream on every solve, and the
            // wire-box stream only when that toggle is on and a stream exists.
            _auroraUA.AddStreamMesh(_stream);
            EnsureHudStream();
            _auroraUA.AddStreamMesh(_hudStream);
            if (eulerianWireBoxes && _eulerianWireStream != null)
            {
                _auroraUA.AddStreamMesh(_eulerianWireStream);
            }
            if (!run || !eulerianWireBoxes)
            {
                // Turning the toggle off (or a static re-solve without run) clears the stream so it
                // disappears immediately.
                if (_eulerianWireStream != null)
                {
                    // Emptying the wire buffers and raising the dirty flag lets
                    // UpdateEulerianWireStreamFromStatic push an empty stream; the flag is lowered
                    // right after.
                    eulerianWireVertexCount = 0;
                    eulerianWirePositions = null;
                    eulerianWireColors = null;
                    eulerianWireNormals = null;
                    eulerianWireDirty = true;
                    UpdateEulerianWireStreamFromStatic();
                    eulerianWireDirty = false;
                }
            }





            UpdateBrushUniforms(null);
            // Everything from here on runs inside a try whose catch expires the solution with
            // recompute.
            try
            {

                // Running steps happen only after the background reset has finished, that is with
                // resetComplete set and runReset cleared. Until then the else branch outputs
                // whatever painterlyMesh currently holds.
                if (resetComplete && !runReset)
                {
                    if (!reset)
                    {
                        if (PErun)
                        {
                            // iteration and frameCount advance only on running solves; frameCount
                            // goes back to 0 when a new mesh update is taken in batched mode.
                            iteration++;
                            frameCount++;

                            // Solver settings are copied into painterlyMesh on every step.
                            // CollisionDistance takes the edgeLength input, and MaxVertexCount
                            // takes the value set during reset.
                            painterlyMesh.enableAtt = readAttractionMesh;
                            painterlyMesh.Grow = PErun;
                            painterlyMesh.MaxVertexCount = maxVertexCount;
                            painterlyMesh.UseRTree = true;
                            painterlyMesh.BendingResistanceWeight = bend;
                            painterlyMesh.CollisionWeight = surface;
                            painterlyMesh.EdgeLengthWeight = dist;
                            painterlyMesh.CollisionDistance = edgeLength;
                            coolActive = true;
                            activeMouse = false;


                            // CheckKeys returns whether a tracked key is held and writes back the
                            // updated vk_bools list and keyCount, which ProcessKeys later turns
                            // into a key-combo code.
                            keydown = KeyboardControls.CheckKeys(vk_keys, vk_bools, keydown, out keyCount, out vk_bools);
                            // The shortcut controller is created once and reused; each step syncs
                            // it with the current mRad and edgeLength and enables it only while
                            // running.
                            if (_shortcuts == null)
                            {
                                _shortcuts = new Aurora.Utilities.AuroraShortcutController(this, 3, 4)
                                {
                                    UseBracketShortcuts = true
                                };
                            }
                            _shortcuts.SyncFromSolveInstance(mRad, edgeLength);
                            _shortcuts.SetEnabled(PErun);




                            // In batched mode, a pending mesh update with no key held restarts
                            // frameCount, and meshUpdated is cleared only once a previewMesh
                            // exists.
                            if (meshUpdated && !keydown)
                            {
                                if (asyncTest == true)
                                {
                                    frameCount = 0;

                                    if (previewMesh != null)
                                    {
                                        meshUpdated = false;
                                    }
                                }
                            }



                            // mSampleTime and meshUpdateTime keep the time spent sampling and
                            // updating for the diagnostics text; they stay 0 when those steps do
                            // not run.
                            Stopwatch mouseSampleTime = new Stopwatch();
                            int mSampleTime = 0;
                            int meshUpdateTime = 0;

                            // Non-batched path. The camera direction is sampled only when
                            // meshUpdated is set. activeMouse was set false earlier in this step,
                            // so the sample, iteration, key combo and frame are recorded only if
                            // it is true after mousePosition has run; otherwise mouseSample is
                            // reset to the origin.
                            if (keydown && asyncTest == false)
                            {
                                keycount++;
                                mouseSampleTime.Start();
                                if (meshUpdated)
                                {
                                    Vector3d camDirection = mousePosition(PErun, previewMesh);
                                    camDirections.Add(camDirection);
                                    _latestBrushCamDir = camDirection;
                                }
                                mouseSampleTime.Stop();
                                mSampleTime = (int)mouseSampleTime.ElapsedMilliseconds;

                                if (activeMouse)
                                {
                                    mSampleToProcess.Add(mouseSample);
                                    mousePositions.Add(mouseSample);
                                    mouseIterations.Add(iteration);

                                    keycode = KeyboardControls.ProcessKeys(vk_bools, keyCount);
                                    vk_Combos.Add(keycode);
                                    frameSpan.Add(frameCount);
                                }
                                else
                                {
                                    mouseSample = new Point3d();
                                }
                                UpdateBrushUniforms(null);
                            }
                            // Batched path. Samples taken while a key is held are queued, and then
                            // the whole queue is handed to painterlyMesh.Update in one call.
                            if (asyncTest == true)
                            {
                                // Each held-key solve adds one camera direction, and one mouse
                                // sample, iteration and key combo when activeMouse is set, so the
                                // queued lists grow together.
                                if (keydown)
                                {
                                    keycount++;
                                    mouseSampleTime.Start();
                                    Vector3d camDirection = mousePosition(PErun, previewMesh);
                                    camDirections.Add(camDirection);
                                    _latestBrushCamDir = camDirection;
                                    mouseSampleTime.Stop();
                                    mSampleTime = (int)mouseSampleTime.ElapsedMilliseconds;

                                    if (activeMouse)
                                    {
                                        mSampleToProcess.Add(mouseSample);
                                        mousePositions.Add(mouseSample);
                                        mouseIterations.Add(iteration);


                                        keycode = KeyboardControls.ProcessKeys(vk_bools, keyCount);
                                        vk_Combos.Add(keycode);
                                    }
                                    UpdateBrushUniforms(null);
                                }

                                // Update receives copies, and the shared queues are cleared before
                                // the call, so each sample is processed once even if new samples
                                // are queued during the update.
                                List<Point3d> newMousePos = new List<Point3d>();
                                List<int> newVK_Combos = new List<int>();
                                List<Vector3d> newCamDir = new List<Vector3d>();

                                newCamDir.AddRange(camDirections);
                                newVK_Combos.AddRange(vk_Combos);
                                newMousePos.AddRange(mSampleToProcess);

                                int sampleCount = mSampleToProcess.Count;
                                int globalCount = vk_Combos.Count;


                                mSampleToProcess.Clear();
                                vk_Combos.Clear();
                                camDirections.Clear();

                                if (tempMesh != null)
                                {
                                    mouseSampleTime.Start();
                                    mouseSampleTime.Stop();
                                    meshUpdateTime = (int)mouseSampleTime.ElapsedMilliseconds;
                                }

                                // tempMesh, filled by the stopped branch or by the reset, becomes
                                // the preview mesh whose vertices feed the GL buffers.
                                Mesh m = tempMesh;

                                previewMesh = m;
                                // A full rebuild happens when split is enabled, when no stream
                                // exists yet, when the vertex count changed or when analysis is
                                // flagged. It allocates 3 floats per vertex for positions and
                                // normals and 4 for colors, so 1000 vertices give 3000, 3000 and
                                // 4000 floats. Otherwise only updateVerts are rewritten into the
                                // existing arrays, which relies on the vertex count check above.
                                if (enableSplit || _stream == null || _stream.VertexCount != m.Vertices.Count || updateAnalysis)
                                {
                                    _indices = BuildTriangleIndices(m);
                                    _stream = new Gl.StreamMeshData(m.Vertices.Count, _indices.Length) { Indices = _indices };
                                    _pos = new float[m.Vertices.Count * 3];
                                    _nrm = new float[m.Vertices.Count * 3];
                                    _col = new float[m.Vertices.Count * 4];
                                    PackVertexData(m, _pos, _nrm, _col);
                                }
                                else
                                {
                                    PartialPackVertexData(updateVerts, m, _pos, _nrm, _col);
                                }
                                // The arrays are attached again and all three dirty flags are
                                // raised on every step so the GL side uploads the new data.
                                _stream.Positions = _pos;
                                _stream.Normals = _nrm;
                                _stream.Colors = _col;
                                _stream.PositionsDirty = true;
                                _stream.NormalsDirty = true;
                                _stream.ColorsDirty = true;

                                // The wire-box stream is rebuilt from static data only when it is
                                // enabled and marked dirty, and it is dropped entirely once the
                                // toggle is off.
                                if (eulerianWireBoxes && eulerianWireDirty)
                                {
                                    UpdateEulerianWireStreamFromStatic();
                                    eulerianWireDirty = false;
                                }
                                else if (!eulerianWireBoxes && _eulerianWireStream != null)
                                {
                                    _eulerianWireStream = null;
                                }

                                // Update takes the batched mouse positions, the curve list
                                // (emptied at the top of every solve), the key combos and the
                                // camera directions; runGPU selects the GPU route.
                                painterlyMesh.Update(newMousePos, curves, newVK_Combos, newCamDir, runGPU);
                                string deviceNames = "";
                                foreach (var dev in devs)
                                {
                                    deviceNames += "\n" + dev + ": Active";
                                }
                                string titles = string.Empty;
                                // Maintain a reference to the current buffers
                                _diagnostics = painterlyMesh.diagnosticTitles;
                                _timing = painterlyMesh.timing;

                                // Per-stage timings appear only in Detailed mode or higher. The
                                // loop runs to the shorter of the two lists, so 5 titles and 4
                                // timings give 4 lines of the form title, time, "ms".
                                if (_diagnosticsMode >= DiagnosticsMode.Detailed && painterlyMesh.diagnosticTitles != null && painterlyMesh.timing != null)
                                {
                                    int count = Math.Min(painterlyMesh.diagnosticTitles.Count, painterlyMesh.timing.Count);
                                    var sb = new StringBuilder(count * 24);
                                    for (int i = 0; i < count; i++)
                                    {
                                        sb.Append("\n").Append(painterlyMesh.diagnosticTitles[i])
                                          .Append(painterlyMesh.timing[i]).Append("ms");
                                    }
                                    titles = sb.ToString();
                                }

                                // When the GPU is not in use its diagnostics text is emptied, so
                                // an earlier GPU report is not shown again.
                                if (!runGPU) painterlyMesh.gpuDiagnostics = "";

                                overallTime.Stop();
                                // The message grows with the mode. Off posts nothing. Below
                                // Detailed it shows the iteration and any error text. Detailed
                                // adds key state and timings. Extended also appends
                                // DiagVerboseSnapshot, since the nested check sits inside the
                                // Detailed branch.
                                if (_diagnosticsMode != DiagnosticsMode.Off)
                                {
                                    var dsb = new StringBuilder(2048);
                                    dsb.Append("Expansion Processing");
                                    if (_diagnosticsMode >= DiagnosticsMode.Detailed && !
                                        string.IsNullOrEmpty(_ResetTimer)) dsb.Append(' ').Append(_ResetTimer);
                                    dsb.Append("\nIteration ").Append(iteration);
                                    if (_diagnosticsMode >= DiagnosticsMode.Detailed)
                                    {
                                        dsb.Append("\nKeydown: ").Append(keydown).Append("\n").Append(keycode);
                                        dsb.Append("\nKeyboard Count: ").Append(keycount);
                                        dsb.Append("\nSolve Time: ").Append(overallTime.ElapsedMilliseconds).Append("ms");
                                        if (!string.IsNullOrEmpty(painterlyMesh.gpuDiagnostics)) dsb.Append("\n").Append(painterlyMesh.gpuDiagnostics);
                                        dsb.Append("\n\nMesh Update: ").Append(meshUpdateTime).Append("ms");
                                        dsb.Append("\nMouseSample: ").Append(mSampleTime).Append("ms");
                                        if (!string.IsNullOrEmpty(titles)) dsb.Append(titles);
                                        if (!string.IsNullOrEmpty(eM)) dsb.Append("\n\n").Append(eM);
                                        if (_diagnosticsMode >= DiagnosticsMode.Extended)
                                        {
                                            string verbose = DiagVerboseSnapshot();
                                            if (!string.IsNullOrEmpty(verbose)) dsb.Append("\n\n").Append(verbose);
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(eM))
                                    {
                                        dsb.Append("\n").Append(eM);
                                    }
                                    PostDiagnosticsMessage(dsb.ToString(), false);
                                }

                            }
                            else
                            {
                                // Outside batched mode the timing text is built from the buffers
                                // kept by the last batched step.
                                string timings = "";
                                for (int i = 0; i < _diagnostics.Count; i++)
                                {
                                    timings += "\n" + _diagnostics[i] + _timing[i] + "ms";
                                }
                            }
                        }
                    }


                    // Stopped: the expansion mesh is turned back into a Rhino mesh, its vertex
                    // colors are replaced, a copy is kept for the next batched step, and outputs 0
                    // and 1 are set before returning.
                    if (PErun == false)
                    {
                        mesh = painterlyMesh.ToRhinoMesh(painterlyMesh.Mesh);
                        if (mesh != null || mesh.IsValid)
                        {
                            var startPoint = new Point3d(0, 0, 0);
                            var alignDir = new Point3d(0, 0, 1);
                            var ln = new Line(startPoint, alignDir);
                            Rhino.Geometry.Intersect.Intersection.MeshLine(mesh, ln);
                        }

                        if (painterlyMesh.activeRange.Count > 0)
                        {
                            // Existing colors are cleared first because AppendColors adds to the
                            // list; the result then holds exactly the colors from
                            // painterlyMesh.cols.
                            if (mesh.VertexColors.Count > 0)
                            {
                                mesh.VertexColors.Clear();
                            }
                            mesh.VertexColors.AppendColors(painterlyMesh.cols.ToArray());
                        }

                        // tempMesh gets its own copy, so the renderer's preview mesh and the mesh
                        // sent to output 0 are separate objects.
                        tempMesh = mesh.DuplicateMesh();

                        // If duplication yields null, the output falls back to a copy of the last
                        // preview mesh.
                        if (tempMesh == null)
                        {
                            mesh = previewMesh.DuplicateMesh();

                            var startPoint = new Point3d(0, 0, 0);
                            var alignDir = new Point3d(0, 0, 1);
                            var ln = new Line(startPoint, alignDir);
                            Rhino.Geometry.Intersect.Intersection.MeshLine(mesh, ln);
                        }

                        try
                        {
                            // Paths are rebuilt from every recorded position and its iteration. If
                            // CreateMousePaths throws, only the mesh is output and output 1 is not
                            // set on this solve.
                            mousePaths.Clear();
                            if (mousePositions.Count > 0)
                            {
                                CreateMousePaths(mousePositions, mouseIterations); //rename to draft paths
                            }
                        }
                        catch (Exception ex)
                        {
                            DA.SetData(0, mesh);
                            return;
                        }
                        DA.SetDataList(1, mousePaths);
                        DA.SetData(0, mesh);
                        return;
                    }

                    // Only continue if things are going well...
                    if (PErun && !reset)
                    {
                        // ...send a signal to the component that it needs to expire and solve again.
                        // Underutilizes cpu/gpu but allows for visual feedback.
                        var doc = OnPingDocument();
                        // The next solve is scheduled 8 ms after this one. Inside the callback,
                        // PErun is the local captured on this solve, so only a change to the reset
                        // field can stop the re-expiry.
                        if (doc != null)
                        {
                            doc.ScheduleSolution(8, d =>
                           {

                               if (PErun && !reset)
                               {
                                   // Expiring without recompute is enough here, because the
                                   // scheduled solution runs the recompute once the callback
                                   // returns.
                                   ExpireSolution(false);
                               }
                           });
                        }
                        return;
                    }
                }
                else
                {
                    // Reached while the background reset has not completed; it outputs the current
                    // painterlyMesh in the same way as the stopped branch.
                    mesh = painterlyMesh.ToRhinoMesh(painterlyMesh.Mesh);
                    if (mesh != null || mesh.IsValid)
                    {
                        var startPoint = new Point3d(0, 0, 0);
                        var alignDir = new Point3d(0, 0, 1);
                        var ln = new Line(startPoint, alignDir);
                        Rhino.Geometry.Intersect.Intersection.MeshLine(mesh, ln);
                    }

                    if (painterlyMesh.activeRange.Count > 0)
                    {
                        if (mesh.VertexColors.Count > 0)
                        {
                            mesh.VertexColors.Clear();
                        }
                        mesh.VertexColors.AppendColors(painterlyMesh.cols.ToArray());
                    }

                    tempMesh = mesh.DuplicateMesh();

                    if (tempMesh == null)
                    {
                        mesh = previewMesh.DuplicateMesh();

                        var startPoint = new Point3d(0, 0, 0);
                        var alignDir = new Point3d(0, 0, 1);
                        var ln = new Line(startPoint, alignDir);
                        Rhino.Geometry.Intersect.Intersection.MeshLine(mesh, ln);
                    }

                    try
                    {
                        mousePaths.Clear();
                        if (mousePositions.Count > 0)
                        {
                            CreateMousePaths(mousePositions, mouseIterations); //rename to draft paths
                        }
                    }
                    catch (Exception ex)
                    {
                        DA.SetData(0, mesh);
                        return;
                    }
                    DA.SetDataList(1, mousePaths);
                    DA.SetData(0, mesh);
                }

            }
            catch (Exception ex)
            {
                ExpireSolution(true);
                return;
            }
        }
        /// <summary>
        /// Rebuilds all interactive state from the input mesh on a thread-pool thread while holding
        /// _resetLock. It clears the input queues, creates the GPU context and display material,
        /// cleans the mesh, builds PainterlyExpansionMesh, warms the ray mesh and builds the GL
        /// stream, then expires the solution on the UI thread. Each stage writes its status to
        /// Message, and the token is checked between stages so a cancellation stops it before the
        /// next one.
        /// </summary>
        private async Task RunResetAsync(Mesh inputMesh, Mesh attMesh, double mRadLocal, List<Curve> fCurvesLocal, CancellationToken token)
        {
            Task.Run(() =>
            {
                try
                {
                    // The lock keeps these field writes from interleaving with any other code that
                    // takes _resetLock.
                    lock (_resetLock)
                    {
                        _resetStatus = "Resetting: Preparing...";
                        Message = _resetStatus;

                        _eulerianWireStream = null;
                        _eWirePos = _eWireNrm = null;
                        _eWireCol = null;
                        camDirections = new List<Vector3d>();
                        keydown = false;
                        updatePreviewColor = false;
                        error = false;
                        eM = "";
                        keycount = 0;
                        // vk_bools is replaced by a list of the same length with every entry
                        // false, so later key indexing keeps its size.
                        bool[] boolarr = new bool[vk_bools.Count];
                        vk_bools = new List<bool>();
                        vk_bools.AddRange(boolarr);
                        vk_Combos = new List<int>();
                        frameSpan = new List<int>();
                        guideCurves = new List<GuideCurve>();

                        // A cancellation here, or at the later checkpoints, jumps to the
                        // OperationCanceledException handler, which leaves resetComplete false.
                        token.ThrowIfCancellationRequested();

                        _resetStatus = "Resetting: Initializing GPU Context...";
                        Message = _resetStatus;
                        // A new GPU context replaces _lastContext on every reset.
                        _lastContext = new PGPU(0, true);

                        token.ThrowIfCancellationRequested();

                        _resetStatus = "Resetting: Creating Material...";
                        Message = _resetStatus;
                        mat = new Rhino.Display.DisplayMaterial
                        {
                            Shine = 15,
                            Transparency = 0,
                            Specular = System.Drawing.Color.FromArgb(150, 150, 150),
                            Diffuse = System.Drawing.Color.FromArgb(120, 120, 120),
                            BackDiffuse = System.Drawing.Color.FromArgb(80, 80, 80),
                            IsTwoSided = true
                        };

                        mSampleToProcess = new List<Point3d>();

                        // A null input becomes an empty mesh. Unused vertices and degenerate faces
                        // are removed before normals are unified and rebuilt, so the normals match
                        // the final topology.
                        Mesh _mesh = inputMesh ?? new Mesh();
                        _mesh.Faces.ConvertQuadsToTriangles();

                        // maxVertexCount is later copied into painterlyMesh.MaxVertexCount, so
                        // this reset sets no vertex cap on growth.
                        maxVertexCount = int.MaxValue;
                        runReset = true;
                        _mesh.VertexColors.Clear();
                        _mesh.Vertices.CullUnused();
                        _mesh.Faces.CullDegenerateFaces();
                        _mesh.UnifyNormals();
                        _mesh.RebuildNormals();

                        token.ThrowIfCancellationRequested();

                        _resetStatus = "Resetting: Creating Painterly Mesh...";
                        Message = _resetStatus;
                        _SharpEdges = null;
                        _DisplaySharpEdges = null;
                        // tempMesh, tempPreviewMesh and previewMesh all refer to the same cleaned
                        // mesh object.
                        tempMesh = _mesh;
                        tempPreviewMesh = _mesh;
                        previewMesh = _mesh;

                        // The constructor receives the token and a callback that routes its
                        // progress messages into _resetStatus and the component Message.
                        painterlyMesh = new PainterlyExpansionMesh(_mesh, attMesh, token, msg =>
                        {
                            _resetStatus = msg;
                            Message = _resetStatus;
                        });

                        mousePaths = new List<Rhino.Geometry.Curve>();
                        mousePositions = new List<Point3d>();
                        mouseIterations = new List<int>();
                        activeVertices = 0;
                        iteration = 0;
                        // The expansion mesh's starting colors are appended to the cleaned mesh so
                        // the first preview shows them; _activeRange keeps the same list that
                        // painterlyMesh uses.
                        _mesh.VertexColors.AppendColors(painterlyMesh.cols.ToArray());
                        _activeRange = painterlyMesh.activeRange;

                        meshUpdated = false;
                        // faceInts holds every face index in order, so 4 faces give {0, 1, 2, 3};
                        // each Parallel.For iteration writes only its own slot, and
                        // previewFaceInts shares the same array.
                        faceInts = new int[previewMesh.Faces.Count];
                        Parallel.For(0, faceInts.Length, i => faceInts[i] = i);
                        previewFaceInts = faceInts;

                        // resetComplete set and runReset cleared are exactly what SolveInstance
                        // checks before running steps; iteration 1 keeps the reset branch from
                        // starting again.
                        reset = false;
                        resetComplete = true;
                        runReset = false;
                        iteration = 1; // keep single preview pass

                        try
                        {
                            // intersectMesh gets its own copy of the preview mesh. NormalAt is
                            // evaluated at the mesh point nearest the bounding-box center within
                            // 50 units. Any exception here is only stored as text in eM, and the
                            // reset goes on.
                            intersectMesh = previewMesh.DuplicateMesh();
                            WarmMeshRayCache(intersectMesh);
                            BoundingBox bbx = previewMesh.GetBoundingBox(false);
                            var centre = previewMesh.ClosestMeshPoint(bbx.Center, 50);
                            previewMesh.NormalAt(centre);
                            mesh.NormalAt(mesh.ClosestMeshPoint(bbx.Center, 50));

                            _isWarmComplete = true;
                            _isWarmingMesh = false;
                        }
                        catch (Exception ex)
                        {
                            eM = "Error during reset: " + ex.Message;
                        }

                        // Build Gl stream so PainterlyBehaviors renders the mesh
                        _indices = BuildTriangleIndices(previewMesh);
                        // The stream is sized to the preview mesh, with the same layout as the
                        // full repack in SolveInstance.
                        _stream = new Gl.StreamMeshData(previewMesh.Vertices.Count, _indices.Length) { Indices = _indices };
                        _pos = new float[previewMesh.Vertices.Count * 3];
                        _nrm = new float[previewMesh.Vertices.Count * 3];
                        _col = new float[previewMesh.Vertices.Count * 4];
                        PackVertexData(previewMesh, _pos, _nrm, _col);
                        _stream.Positions = _pos;
                        _stream.Normals = _nrm;
                        _stream.Colors = _col;
                        _stream.PositionsDirty = true;
                        _stream.NormalsDirty = true;
                        _stream.ColorsDirty = true;



                        _model.GetUniformsAndAttributes(0);
                        

                        _resetStatus = "Geometry Processed";

                        // trigger next solve to draw mesh, on the UI thread
                        RhinoApp.InvokeOnUiThread((Action)(() =>
                        {
                            // Setting Message and expiring must run on the UI thread; expiring
                            // with recompute triggers the solve that first draws the prepared
                            // mesh.
                            Message = _resetStatus;
                            ExpireSolution(true);
                        }));
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancelling clears both flags, so SolveInstance stays in the output branch
                    // until another reset starts.
                    resetComplete = false;
                    runReset = false;
                    _resetStatus = "Reset cancelled.";
                    Message = _resetStatus;
                }
                catch (Exception ex)
                {
                    // Any other failure sets error and shows the stored reset message in the
                    // component status.
                    error = true;
                    resetComplete = false;
                    runReset = false;
                    _resetStatus = "Error during reset.\n" + eM;
                    Message = _resetStatus;
                }
            });
        }

        /// <summary>
        /// Starts a reset when one is requested and no earlier reset task is pending, or whenever
        /// iteration is 0. The previous token is cancelled before a new source is created, so an
        /// older task stops at its next checkpoint. Clearing resetComplete and raising runReset
        /// keep SolveInstance out of running steps until the task sets them back.
        /// </summary>
        private void CheckAndStartReset(bool resetRequested, Mesh mesh, Mesh attMesh, double mRadVal, List<Curve> fCurvesVal)
        {
            if ((resetRequested && (_resetTask == null || _resetTask.IsCompleted)) || iteration == 0)
            {
                _resetCancellation?.Cancel();
                _resetCancellation = new CancellationTokenSource();
                resetComplete = false;
                runReset = true;

                // Fire and forget
                _resetTask = RunResetAsync(mesh, attMesh, mRadVal, fCurvesVal, _resetCancellation.Token);
            }

            // While the reset task is pending, the latest stage text stays visible on the
            // component.
            if (_resetTask != null && !_resetTask.IsCompleted)
            {
                Message = _resetStatus;
            }
        }

        

        /// <summary>
        /// Returns, for each vertex, the distance to the nearest naked-edge polyline, so a vertex 2
        /// units from one edge and 5 from another gets 2. If GetNakedEdges returns null, every
        /// value stays 0. The work scales with vertices times edge polylines.
        /// </summary>
        public static List<double> openEdge(Mesh m)
        {
            var vals = new List<double>();
            var count = m.Vertices.Count;
            // The list is filled with zeros first so the parallel loop can write by index, with
            // each iteration touching only its own slot.
            vals.AddRange(new double[count]);

            var edge = m.GetNakedEdges();
            if (edge != null)
            {
                Parallel.For(0, m.Vertices.Count, i =>
                      {
                          double minDist = double.MaxValue;
                          for (int j = 0; j < edge.Length; j++)
                          {
                              var closePoint = edge[j].ClosestPoint(m.Vertices[i]);
                              var d = closePoint.DistanceTo(m.Vertices[i]);
                              if (d < minDist)
                              {
                                  minDist = d;
                              }
                          }
                          vals[i] = minDist;
                      });
            }

            return vals;
        }

        /// <summary>
        /// Returns at once when _prevDepthMouseValid is true. Otherwise it marks warming in
        /// progress and, on a background task, either builds intersectMesh from a fresh copy after
        /// a camera ray test or, if a valid one exists and split is disabled, replaces it with a
        /// new copy of the input.
        /// </summary>
        public static void WarmMeshAsync(Mesh inputMesh)
        {
            if (_prevDepthMouseValid)
            {
                return;
            }

            _isWarmingMesh = true;
            _isWarmComplete = false;

            // enableSplit is read before Task.Run, so the task uses the value from when the call
            // was made.
            bool rebuildMesh = !PainterlyBehaviors.enableSplit;

            Task.Run(() =>
            {
                if (inputMesh != null && inputMesh.IsValid)
                {
                    if (intersectMesh == null || !intersectMesh.IsValid)
                    {
                        var newMesh = inputMesh.DuplicateMesh();
                        var bbx = newMesh.GetBoundingBox(false);
                        // The ray runs from the active view's camera toward the bounding-box
                        // center; if the camera sits exactly at the center the zero vector cannot
                        // be unitized, and the ray falls back to pointing down world Z.
                        var camPos = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraLocation;
                        var direction = bbx.Center - camPos;
                        if (!direction.Unitize())
                            direction = -Vector3d.ZAxis;

                        var ray = new Ray3d(camPos, direction);
                        var intersectPoint = Intersection.MeshRay(newMesh, ray);
                        Point3d worldPt = new Point3d(0, 0, 0);

                        if (intersectPoint >= 0)
                        {
                            worldPt = ray.PointAt(intersectPoint);
                        }
                        // NormalAt is evaluated at the input-mesh point nearest the last mouse
                        // sample, searching within 50 units.
                        var centre = inputMesh.ClosestMeshPoint(mouseSample, 50);
                        inputMesh.NormalAt(centre);
                        intersectMesh = newMesh;
                    }
                    else 
                    {
                        if (rebuildMesh)
                        {
                            intersectMesh = inputMesh.DuplicateMesh();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Runs only when _prevDepthMouseValid is true, the opposite case of the overload above.
        /// When intersectMesh is valid, RebuildMesh chooses between a full copy and an in-place
        /// vertex copy through UpdateMeshVerticesUnsafe. Both paths of the final try mark warming
        /// done and complete.
        /// </summary>
        public static void WarmMeshAsync(Mesh inputMesh, bool RebuildMesh)
        {
            if (_prevDepthMouseValid)
            {
                _isWarmComplete = false;
                _isWarmingMesh = true;
                bool rebuildMesh = enableSplit;

                Task.Run(() =>
                {
                    if (inputMesh != null && inputMesh.IsValid)
                    {
                        if (intersectMesh == null || !intersectMesh.IsValid)
                        {
                            var mesh = inputMesh.DuplicateMesh();
                            var bbx = mesh.GetBoundingBox(false);
                            var camPos = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraLocation;
                            var direction = bbx.Center - camPos;
                            if (!direction.Unitize())
                                direction = -Vector3d.ZAxis;

                            var ray = new Ray3d(camPos, direction);
                            var intersectPoint = Intersection.MeshRay(mesh, ray);
                            Point3d worldPt = new Point3d(0, 0, 0);

                            if (intersectPoint >= 0)
                            {
                                worldPt = ray.PointAt(intersectPoint);
                            }
                            var centre = inputMesh.ClosestMeshPoint(mouseSample, 50);
                            inputMesh.NormalAt(centre);
                        }
                        else
                        {
                            // A full duplicate suits a changed topology, while the in-place copy
                            // keeps the existing intersectMesh object and rewrites its vertices
                            // from the input.
                            if (RebuildMesh == true)
                            {
                                intersectMesh = inputMesh.DuplicateMesh();
                            }
                            else
                            {
                               UpdateMeshVerticesUnsafe(intersectMesh, inputMesh);
                            }
                        }

                        try
                        {
                            _isWarmingMesh = false;
                            _isWarmComplete = true;                      

                        }
                        catch
                        {
                            _isWarmingMesh = false;
                            _isWarmComplete = true;
                        }
                    }
                });
                return;
            }
            return;
            
        }

        /// Async mesh warmup respecting active vertices for partial updates
        public static void WarmMeshAsync(Mesh inputMesh, IReadOnlyList<int> activeVerts)
        {
            // Like the bool overload, but only the vertices listed in activeVerts are copied into
            // the existing intersectMesh, and a null or empty list copies all of them. A freshly
            // duplicated mesh is assigned to intersectMesh only at the end, together with the
            // completion flags.
            if (_prevDepthMouseValid)
            {
                _isWarmingMesh = true;
                _isWarmComplete = false;
                bool rebuild = enableSplit;
                Task.Run(() =>
                {
                    if (inputMesh != null && inputMesh.IsValid)
                    {
                        // rayMesh is either a new copy of the input or the current intersectMesh
                        // itself, and in the second case the vertex update happens in place.
                        Mesh rayMesh;
                        if (intersectMesh == null || !intersectMesh.IsValid)
                        {
                            rayMesh = inputMesh.DuplicateMesh();
                            var bb = rayMesh.GetBoundingBox(false);
                            var camPos = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraLocation;
                            var dir = bb.Center - camPos;
                            if (!dir.Unitize()) dir = -Vector3d.ZAxis;
                            var ray = new Ray3d(camPos, dir);
                            double t = Intersection.MeshRay(rayMesh, ray);
                            Point3d hit = (t >= 0) ? ray.PointAt(t) : new Point3d(0, 0, 0);
                            var centre = rayMesh.ClosestMeshPoint(mouseSample, 50);
                            inputMesh.NormalAt(centre);
                        }
                        else
                        {
                            rayMesh = intersectMesh;
                            if (activeVerts != null && activeVerts.Count > 0)
                            {
                                UpdateMeshVerticesUnsafe(rayMesh, inputMesh, activeVerts);
                            }
                            else
                            {
                                UpdateMeshVerticesUnsafe(rayMesh, inputMesh);
                            }
                        }
                        try
                        {
                            _isWarmingMesh = false;
                            // _isWarmingMesh is cleared before intersectMesh is assigned and
                            // _isWarmComplete is set after it, so a reader that sees completion
                            // also sees the assigned mesh.
                            intersectMesh = rayMesh;
                            _isWarmComplete = true;
                        }
                        catch
                        {
                            _isWarmingMesh = false;
                            intersectMesh = rayMesh;
                            _isWarmComplete = true;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Runs synchronously on the caller's thread. It casts a ray from the active view's camera
        /// toward the bounding-box center, with a fallback to down world Z, then evaluates NormalAt
        /// at the point nearest the last mouse sample within 50 units. A null, invalid or unbounded
        /// mesh returns without doing any of this.
        /// </summary>
        private static void WarmMeshRayCache(Mesh m)
        {
            if (m == null || !m.IsValid) return;
            var bb = m.GetBoundingBox(false);
            if (!bb.IsValid) return;
            Point3d camPos = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraLocation;
            Vector3d dir = bb.Center - camPos;
            if (!dir.Unitize()) dir = -Vector3d.ZAxis;
            var ray = new Ray3d(camPos, dir);
            double t = Intersection.MeshRay(m, ray);
            Point3d hit = (t >= 0) ? ray.PointAt(t) : new Point3d(0, 0, 0);
            m.NormalAt(m.ClosestMeshPoint(mouseSample, 50));
        }

        #endregion

    }
}

/*
 * Builds the PainterlyBehaviors component's context menus, registers its inputs and outputs, and
 * runs its diagnostics reporting and saving. Most menu handlers only flip instance flags that
 * other parts of the class read. Shading and wirebox handlers also set updateAnalysis or
 * eulerianWireDirty to mark work for later. The diagnostics mode is kept both in an instance field
 * and in a static mirror, and the static verbose helpers read the mirror, so they follow whichever
 * component set it last. Verbose text is collected under a lock and then committed to a snapshot
 * string. Write and Read store the diagnostics mode and poll interval only after base
 * serialization succeeds.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Drawing.Imaging;
using Grasshopper.Kernel;
using Rhino.Geometry;
using GH_IO.Serialization;
using Grasshopper.Kernel.Geometry;
using ghgl.External;

namespace Aurora
{
    public partial class PainterlyBehaviors : ghgl.GLShaderComponentBase
    {
        /// <summary>
        /// Each item's Checked state is copied from its flag when the menu is built. The simple
        /// toggle handlers below only invert their field and do not call ExpireSolution themselves,
        /// so the new value is picked up by whatever reads it next.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            var gpuItem = new System.Windows.Forms.ToolStripMenuItem("GPU Acceleration");
            gpuItem.Checked = runGPU;
            gpuItem.Click += (s, e) => { runGPU = !runGPU; };
            menu.Items.Add(gpuItem);

            var paintOnlyItem = new System.Windows.Forms.ToolStripMenuItem("Paint Only");
            paintOnlyItem.Checked = paintOnly;
            paintOnlyItem.Click += (s, e) => { paintOnly = !paintOnly; };
            menu.Items.Add(paintOnlyItem);

            var mouseMomentumItem = new System.Windows.Forms.ToolStripMenuItem("Mouse Momentum");
            mouseMomentumItem.Checked = mouseForce;
            mouseMomentumItem.Click += (s, e) => { mouseForce = !mouseForce; };
            menu.Items.Add(mouseMomentumItem);

            var polishItem = new System.Windows.Forms.ToolStripMenuItem("Polish Behaviour");
            polishItem.Checked = polish;
            polishItem.Click += (s, e) => { polish = !polish; };
            menu.Items.Add(polishItem);

             var foldingItem = new System.Windows.Forms.ToolStripMenuItem("Folding Behaviour");
            foldingItem.Checked = foldingBehaviour;
            foldingItem.Click += (s, e) => { foldingBehaviour = !foldingBehaviour; };
            menu.Items.Add(foldingItem);

            // top-level menu
            var spatialSearchItem = new System.Windows.Forms.ToolStripMenuItem("Spatial Search");

            // submenu 1
            var miSpatialHash = new System.Windows.Forms.ToolStripMenuItem("Spatial Hash");

            // submenu 2
            var miSparseEulerian = new System.Windows.Forms.ToolStripMenuItem("Sparse Eulerian");

            // Keeps the two Spatial Search submenu checks opposite each other. When spatial
            // hashing is active, it also forces wireboxes off and marks them dirty. Example: with
            // eulerianBehaviour false and eulerianWireBoxes true, eulerianWireBoxes becomes false
            // and eulerianWireDirty becomes true; if wireboxes were already off, nothing else
            // changes.
            Action RefreshSpatialSearchChecks = () =>
            {
                miSpatialHash.Checked = !eulerianBehaviour;
                miSparseEulerian.Checked = eulerianBehaviour;

                if (!eulerianBehaviour && eulerianWireBoxes)
                {
                    eulerianWireBoxes = false;
                    eulerianWireDirty = true;
                }
                
            };

            miSpatialHash.Click += (s, e) =>
            {
                eulerianBehaviour = false;
                RefreshSpatialSearchChecks();
            };

            miSparseEulerian.Click += (s, e) =>
            {
                eulerianBehaviour = true;
                RefreshSpatialSearchChecks();
            };

            spatialSearchItem.DropDownItems.Add(miSpatialHash);
            spatialSearchItem.DropDownItems.Add(miSparseEulerian);

            menu.Items.Add(spatialSearchItem);

            // Called once at build time so the submenu checks start out matching
            // eulerianBehaviour, and so the wirebox clamp also applies when no submenu item is
            // clicked.
            RefreshSpatialSearchChecks();

            var freezeBorderItem = new System.Windows.Forms.ToolStripMenuItem("Freeze Border");
            freezeBorderItem.Checked = activeEdge;
            freezeBorderItem.Click += (s, e) => { activeEdge = !activeEdge; };
            menu.Items.Add(freezeBorderItem);

            menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());

            var shaderModeItem = new System.Windows.Forms.ToolStripMenuItem("Shader Mode");

            var cAnalysisItemParent = new System.Windows.Forms.ToolStripMenuItem("Curvature")
            {
                Checked = cAnalysis
            };
            // Toggles curvature shading and keeps it exclusive with draft angle and striations.
            // Example: with curvature off and draft on, a click turns curvature on and turns
            // draft, striations and noAnalysis off. A second click turns curvature off, and since
            // draft is now off as well, noAnalysis becomes true.
            cAnalysisItemParent.Click += (s, e) =>
            {
                updateAnalysis = true;
                cAnalysis = !cAnalysis;

                if (cAnalysis)
                    stylizedStriations = false;

                if (cAnalysis && dAnalysis)
                    dAnalysis = false;

                if (cAnalysis && noAnalysis)
                    noAnalysis = false;

                // noAnalysis is set back to true whenever both analysis modes end up off, so
                // turning off the last analysis falls back to that state.
                if (!dAnalysis && !cAnalysis)
                    noAnalysis = true;

                // Every shading change marks the wire data dirty, the same as the wirebox items
                // do.
                eulerianWireDirty = true;
            };
            shaderModeItem.DropDownItems.Add(cAnalysisItemParent);

            var dAnalysisItemParent = new System.Windows.Forms.ToolStripMenuItem("Draft Angle")
            {
                Checked = dAnalysis
            };
            // Mirrors the curvature handler with the roles of dAnalysis and cAnalysis swapped.
            dAnalysisItemParent.Click += (s, e) =>
            {
                updateAnalysis = true;
                dAnalysis = !dAnalysis;
                if (dAnalysis)
                    stylizedStriations = false;

                if (dAnalysis && cAnalysis)
                    cAnalysis = false;

                if (dAnalysis && noAnalysis)
                    noAnalysis = false;

                if (!dAnalysis && !cAnalysis)
                    noAnalysis = true;

                eulerianWireDirty = true;
            };
            shaderModeItem.DropDownItems.Add(dAnalysisItemParent);

            var paintStriationsItem = new System.Windows.Forms.ToolStripMenuItem("Painterly Striations")
            {
                Checked = stylizedStriations
            };
            // Turning striations on clears both analyses and noAnalysis. Turning it off sets only
            // noAnalysis and does not restore whichever analysis was active before.
            paintStriationsItem.Click += (s, e) =>
            {
                updateAnalysis = true;
                stylizedStriations = !stylizedStriations;
                if (stylizedStriations)
                {
                    cAnalysis = false;
                    dAnalysis = false;
                    noAnalysis = false;
                }
                else
                {
                    noAnalysis = true;
                }

                eulerianWireDirty = true;
            };
            shaderModeItem.DropDownItems.Add(paintStriationsItem);

            var eulerianWireItem = new System.Windows.Forms.ToolStripMenuItem("Eulerian");

            // The three wirebox items act as a radio group built from two flags: off, on with
            // eulerianWireIncludeSolve false, and on with it true. The Off item leaves
            // eulerianWireIncludeSolve untouched, but neither of the other checks can be true
            // while eulerianWireBoxes is false.
            var eulerianNoWireItem = new System.Windows.Forms.ToolStripMenuItem("Wireboxes Off")
            {
                Checked = !eulerianWireBoxes
            };
            eulerianNoWireItem.Click += (s, e) =>
            {
                eulerianWireBoxes = false;
                eulerianWireDirty = true;
            };

            var eulerianActiveWireItem = new System.Windows.Forms.ToolStripMenuItem("Wire Boxes: Active Bricks")
            {
                Checked = eulerianWireBoxes && !eulerianWireIncludeSolve
            };
            eulerianActiveWireItem.Click += (s, e) =>
            {
                eulerianWireBoxes = true;
                eulerianWireIncludeSolve = false;
                eulerianWireDirty = true;
            };

            var eulerianSolveWireItem = new System.Windows.Forms.ToolStripMenuItem("Wire Boxes: Active + Solve Bricks")
            {
                Checked = eulerianWireBoxes && eulerianWireIncludeSolve
            };
            eulerianSolveWireItem.Click += (s, e) =>
            {
                eulerianWireBoxes = true;
                eulerianWireIncludeSolve = true;
                eulerianWireDirty = true;
            };

            eulerianWireItem.DropDownItems.Add(eulerianNoWireItem);
            eulerianWireItem.DropDownItems.Add(eulerianActiveWireItem);
            eulerianWireItem.DropDownItems.Add(eulerianSolveWireItem);
            shaderModeItem.DropDownItems.Add(new System.Windows.Forms.ToolStripSeparator());
            shaderModeItem.DropDownItems.Add(eulerianWireItem);

            menu.Items.Add(shaderModeItem);
        }

        /// <summary>
        /// Registration order sets each input's index: Run 0, Reset 1, Mesh 2, Mouse Radius 3, Edge
        /// Length 4, Sculpting Strength 5, Folding Force 6, Mouse Momentum 7, Border Range 8, Min
        /// Angle 9, Max Angle 10, Draft Plane 11. Mesh is the only input registered without a
        /// default value.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Run", "Run", "Toggle true to run the script", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Reset", "Reset", "Toggle true to reset persistant data", GH_ParamAccess.item, false);
            pManager.AddMeshParameter("Mesh", "Mesh", "triangulated mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("Mouse Radius", "Mouse Radius", "set radius of mouse", GH_ParamAccess.item, 10.0);
            pManager.AddNumberParameter("Edge Length", "Edge Length", "set target length of mesh edges", GH_ParamAccess.item, 100.0);
            pManager.AddNumberParameter("Sculpting Strength", "Sculpting Strength", "Force multiplier for sculpting. This impacts smoothing and painting deformation.", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Folding Force", "Folding Force", "Distance per iteration", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Mouse Momentum", "Distance per iteration", "Distance per iteration", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Border Range", "Border Range", "Border Range", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Min Angle", "Min Angle", "Minimum absolute angle of draft angle analysis", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Max Angle", "Max Angle", "Maximum absolute angle of draft angle analysis", GH_ParamAccess.item, 45.0);
            pManager.AddPlaneParameter("Draft Plane", "Draft Plane", "Draft Angle Plane", GH_ParamAccess.item, Plane.WorldXY);
        }

        /// <summary>
        /// Output index 0 is the mesh item, and index 1 is the list of mouse path curves.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh growth", GH_ParamAccess.item);
            pManager.AddCurveParameter("Mouse Paths", "Mouse Paths", "Recorded Mouse Paths", GH_ParamAccess.list);
        }

        /// <summary>
        /// These comparisons depend on the numeric order of DiagnosticsMode, the same order that
        /// Read relies on when it clamps between Off and Extended.
        /// </summary>
        private static bool DiagnosticsTimingsEnabled => s_diagnosticsMode >= DiagnosticsMode.Detailed;
        private static bool DiagnosticsVerboseEnabled => s_diagnosticsMode >= DiagnosticsMode.Extended;
        /// <summary>
        /// Converts the poll interval from milliseconds to Stopwatch ticks. Example: with a
        /// 10,000,000 Hz frequency, 200 ms gives 10,000,000 × 0.2 = 2,000,000 ticks.
        /// </summary>
        private long DiagnosticsPollTicks => (long)(Stopwatch.Frequency * ((double)_diagnosticsPollMs / 1000.0));

        /// <summary>
        /// Throttles diagnostics posts to at most one per poll interval and records the time of
        /// each accepted post. A zero interval lets every call through without updating the
        /// timestamp. After _lastDiagnosticsPostTick is reset to 0, the next call normally passes
        /// at once.
        /// </summary>
        private bool ShouldPostDiagnosticsNow()
        {
            if (_diagnosticsMode == DiagnosticsMode.Off) return false;
            long now = Stopwatch.GetTimestamp();
            long pollTicks = DiagnosticsPollTicks;
            if (pollTicks <= 0L) return true;
            if (now - _lastDiagnosticsPostTick < pollTicks) return false;
            _lastDiagnosticsPostTick = now;
            return true;
        }

        private void PostDiagnosticsMessage(string message, bool force = false)
        {
            if (_diagnosticsMode == DiagnosticsMode.Off) return;
            if (!force && !ShouldPostDiagnosticsNow()) return;
            // Repeating the previous text is skipped even when force is true, so the component's
            // Message is assigned only when it changes.
            if (string.Equals(_lastDiagnosticsMessage, message, StringComparison.Ordinal)) return;
            _lastDiagnosticsMessage = message;
            Message = message;
        }

        /// <summary>
        /// Clearing the throttle timestamp and the last message lets the first message in the new
        /// mode show immediately. ExpireSolution(true) then triggers a recompute so that message is
        /// produced.
        /// </summary>
        private void SetDiagnosticsMode(DiagnosticsMode mode)
        {
            _diagnosticsMode = mode;
            s_diagnosticsMode = mode;
            _lastDiagnosticsPostTick = 0L;
            _lastDiagnosticsMessage = string.Empty;
            ExpireSolution(true);
        }

        /// <summary>
        /// Adds one diagnostics mode choice. Its check reflects the instance's mode at the time the
        /// menu is built.
        /// </summary>
        private void AppendDiagnosticsMenuItem(System.Windows.Forms.ToolStripMenuItem parent, string label, DiagnosticsMode mode)
        {
            var item = new System.Windows.Forms.ToolStripMenuItem(label)
            {
                Checked = _diagnosticsMode == mode
            };
            item.Click += (s, e) => SetDiagnosticsMode(mode);
            parent.DropDown.Items.Add(item);
        }

        private void AppendDiagnosticsPollItem(System.Windows.Forms.ToolStripMenuItem parent, string label, int pollMs)
        {
            var item = new System.Windows.Forms.ToolStripMenuItem(label)
            {
                Checked = _diagnosticsPollMs == pollMs
            };
            item.Click += (s, e) =>
            {
                // Math.Max keeps the interval non-negative. The handler resets the throttle and
                // recomputes in the same way SetDiagnosticsMode does.
                _diagnosticsPollMs = Math.Max(0, pollMs);
                _lastDiagnosticsPostTick = 0L;
                _lastDiagnosticsMessage = string.Empty;
                ExpireSolution(true);
            };
            parent.DropDown.Items.Add(item);
        }

        /// <summary>
        /// The verbose helpers are static, so every instance shares one builder; s_diagLock
        /// serializes access to it. Each helper does nothing unless the static mode is Extended.
        /// </summary>
        private static void DiagVerboseReset()
        {
            if (!DiagnosticsVerboseEnabled) return;
            lock (s_diagLock)
            {
                s_diagSb.Clear();
            }
        }

        private static void DiagVerboseAppend(string line)
        {
            if (!DiagnosticsVerboseEnabled) return;
            lock (s_diagLock)
            {
                s_diagSb.Append(line);
            }
        }

        /// <summary>
        /// Copies the accumulated builder text into s_diagSnapshot, so DiagVerboseSnapshot returns
        /// the last committed text rather than a partly built one. When verbose mode is off, the
        /// snapshot is cleared instead.
        /// </summary>
        private static void DiagVerboseCommitSnapshot()
        {
            if (!DiagnosticsVerboseEnabled)
            {
                s_diagSnapshot = string.Empty;
                return;
            }
            lock (s_diagLock)
            {
                s_diagSnapshot = s_diagSb.ToString();
            }
        }

        private static string DiagVerboseSnapshot()
        {
            if (!DiagnosticsVerboseEnabled) return string.Empty;
            return s_diagSnapshot;
        }

        /// <summary>
        /// Adds the diagnostics mode and report-rate submenus after a separator, below whatever the
        /// base class appends.
        /// </summary>
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            // GH_DocumentObject.Menu_AppendSeparator to add space between the base items and the ones you just created
            GH_DocumentObject.Menu_AppendSeparator(menu);

            var diagnosticsModeItem = new System.Windows.Forms.ToolStripMenuItem("Diagnostics: Info");
            AppendDiagnosticsMenuItem(diagnosticsModeItem, "Off", DiagnosticsMode.Off);
            AppendDiagnosticsMenuItem(diagnosticsModeItem, "Basic", DiagnosticsMode.Basic);
            AppendDiagnosticsMenuItem(diagnosticsModeItem, "Detailed", DiagnosticsMode.Detailed);
            AppendDiagnosticsMenuItem(diagnosticsModeItem, "Extended", DiagnosticsMode.Extended);
            menu.Items.Add(diagnosticsModeItem);

            var diagnosticsRateItem = new System.Windows.Forms.ToolStripMenuItem("Diagnostics: Report Rate");
            // Each label's rate is roughly 1000 divided by its interval; for example, 200 ms gives
            // 5 posts per second.
            AppendDiagnosticsPollItem(diagnosticsRateItem, "5 fps (200ms)", 200);
            AppendDiagnosticsPollItem(diagnosticsRateItem, "10 fps (100ms)", 100);
            AppendDiagnosticsPollItem(diagnosticsRateItem, "20 fps (50ms)", 50);
            AppendDiagnosticsPollItem(diagnosticsRateItem, "60 fps (16ms)", 16);
            menu.Items.Add(diagnosticsRateItem);
        }

        /// <summary>
        /// Both diagnostics values are written only when base serialization succeeds, under keys
        /// that Read must match exactly.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            bool result = base.Write(writer);
            if (result)
            {
                writer.SetInt32("PainterlyBehaviors.DiagnosticsMode", (int)_diagnosticsMode);
                writer.SetInt32("PainterlyBehaviors.DiagnosticsPollMs", _diagnosticsPollMs);
            }
            return result;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            bool result = base.Read(reader);
            if (result)
            {
                // The locals start from the current values, so if a key is missing, the field
                // keeps its present value.
                int diag = (int)_diagnosticsMode;
                if (reader.TryGetInt32("PainterlyBehaviors.DiagnosticsMode", ref diag))
                {
                    // Clamps the stored integer into the enum range: a saved 7 becomes Extended,
                    // and -1 becomes Off. The static mirror is updated too, so the shared verbose
                    // helpers follow the loaded mode.
                    _diagnosticsMode = (DiagnosticsMode)Math.Max((int)DiagnosticsMode.Off, Math.Min((int)DiagnosticsMode.Extended, diag));
                    s_diagnosticsMode = _diagnosticsMode;
                }

                int poll = _diagnosticsPollMs;
                if (reader.TryGetInt32("PainterlyBehaviors.DiagnosticsPollMs", ref poll))
                {
                    _diagnosticsPollMs = Math.Max(0, poll);
                }
                // Runs after every successful base read, whether or not either diagnostics key was
                // found.
                ApplyBuiltInShaderCode();
            }
            return result;
        }
    }
}

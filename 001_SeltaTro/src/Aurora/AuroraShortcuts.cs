/*
 * Turns modifier-plus-key presses into multiplicative steps on two numeric inputs of a Grasshopper
 * component, by driving the number sliders wired into those inputs. Once enabled, the controller
 * polls the keyboard from Rhino's idle event. It collects the requested Mouse Radius and Edge
 * Length in pending fields, starting from the values last synced by the component's solve. It then
 * schedules one document solution whose callback writes the pending values into the sliders,
 * clamped to their limits. The owner should call SyncFromSolveInstance on each solve, and Dispose
 * or SetEnabled(false) to detach the idle handler.
 */
#nullable enable
namespace Aurora.Utilities
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Grasshopper;
    using Grasshopper.Kernel;
    using Grasshopper.Kernel.Special;
    using Rhino;

    /// <summary>
    /// Keyboard shortcuts for the owner component: PageUp/PageDown adjust Mouse Radius, Home/End adjust
    /// Edge Length, plus an optional bracket pair that also adjusts Mouse Radius.
    /// </summary>
    internal sealed class AuroraShortcutController : IDisposable
    {
        private readonly GH_Component _owner;
        private readonly int _mouseRadiusInputIndex;
        private readonly int _edgeLengthInputIndex;

        private double _currentMouseRadius;
        private double _currentEdgeLength;

        // Pending values written by the keyboard handler; applied on the next solution run.
        private double _pendingMouseRadius;
        private double _pendingEdgeLength;
        /// <summary>
        /// Set once a key step has produced a value that is not yet written to a slider; later
        /// steps then build on the pending value instead of the baseline.
        /// </summary>
        private bool _hasPendingMouse;
        private bool _hasPendingEdge;
        private bool _enabled;
        /// <summary>
        /// Keeps at most one scheduled callback outstanding; it is cleared in that callback's
        /// finally block.
        /// </summary>
        private bool _solutionScheduled;
        private long _lastPollTicks;

        // Per-key repeat state.
        private readonly WinKeyState.RepeatKey _brushUp = new WinKeyState.RepeatKey(Keys.PageUp);
        private readonly WinKeyState.RepeatKey _brushDown = new WinKeyState.RepeatKey(Keys.PageDown);
        private readonly WinKeyState.RepeatKey _edgeUp = new WinKeyState.RepeatKey(Keys.Home);
        private readonly WinKeyState.RepeatKey _edgeDown = new WinKeyState.RepeatKey(Keys.End);
        private readonly WinKeyState.RepeatKey _brushUpAlt = new WinKeyState.RepeatKey(Keys.OemCloseBrackets);
        private readonly WinKeyState.RepeatKey _brushDownAlt = new WinKeyState.RepeatKey(Keys.OemOpenBrackets);
        /// <summary>
        /// Both delays are passed to each key's Consume with the poll time: 200 ms before a held
        /// key repeats, then 35 ms between repeats.
        /// </summary>
        private const int InitialRepeatDelayMs = 200;
        private const int RepeatDelayMs = 35;
        private const int TargetHz = 60;

        public AuroraShortcutController(GH_Component owner, int mouseRadiusInputIndex, int edgeLengthInputIndex)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _mouseRadiusInputIndex = mouseRadiusInputIndex;
            _edgeLengthInputIndex = edgeLengthInputIndex;
        }

        /// <summary>Switches the bracket shortcuts for Mouse Radius on or off.</summary>
        public bool UseBracketShortcuts
        {
            get; set;
        }

        /// <summary>
        /// Lets the next key step scale the value the solve actually used. For example, a slider
        /// moved by hand to 10 makes Ctrl+PageUp give 11 rather than a step off an older value.
        /// </summary>
        public void SyncFromSolveInstance(double mouseRadius, double edgeLength)
        {
            _currentMouseRadius = mouseRadius;
            _currentEdgeLength = edgeLength;
        }

        public void SetEnabled(bool enabled)
        {
            // Returning on an unchanged state stops the idle handler from being subscribed twice,
            // which would apply every step twice.
            if (enabled == _enabled)
            {
                return;
            }

            _enabled = enabled;
            if (_enabled)
            {
                // Resetting to zero lets the first idle event after enabling poll without waiting
                // out the frame interval.
                _lastPollTicks = 0;
                RhinoApp.Idle += OnRhinoIdle;
            }
            else
            {
                RhinoApp.Idle -= OnRhinoIdle;
                // A callback that is already scheduled then finds nothing pending, so steps
                // collected before disabling are never written.
                ClearPending();
            }
        }

        private void ClearPending()
        {
            _pendingMouseRadius = 0.0;
            _pendingEdgeLength = 0.0;
            _hasPendingMouse = false;
            _hasPendingEdge = false;
        }

        private void OnRhinoIdle(object? sender, EventArgs e)
        {
            if (!_enabled) return;

            // Poll at 60 Hz.
            long nowTicks = DateTime.UtcNow.Ticks;
            if (_lastPollTicks != 0)
            {
                // 166,666 ticks of 100 ns is about 16.7 ms, so at most about 60 polls per second
                // get past this check.
                long minFrameTicks = 166_666L;
                if (nowTicks - _lastPollTicks < minFrameTicks) return;
            }
            _lastPollTicks = nowTicks;

            // A null document means the owner no longer sits in a document, so the controller
            // unsubscribes itself.
            GH_Document? doc = _owner.OnPingDocument();
            if (doc is null)
            {
                SetEnabled(false);
                return;
            }

            bool ctrl = WinKeyState.IsDown(Keys.ControlKey);
            bool alt = WinKeyState.IsDown(Keys.Menu);
            bool shift = WinKeyState.IsDown(Keys.ShiftKey);
            if (!ctrl && !alt && !shift) return;

            // Ctrl alone multiplies by 1.1 for radius and 1.06 for edge length. Alt wins over
            // Shift and gives 1.02 for both. Shift gives 1.25 and 1.15.
            double stepBrushSq = 1.1;
            double stepEdgeLen = 1.06;
            if (alt) { stepBrushSq = 1.02; stepEdgeLen = 1.02; }
            else if (shift) { stepBrushSq = 1.25; stepEdgeLen = 1.15; }

            bool brushUp = _brushUp.Consume(nowTicks, InitialRepeatDelayMs, RepeatDelayMs);
            bool brushDown = _brushDown.Consume(nowTicks, InitialRepeatDelayMs, RepeatDelayMs);
            bool edgeUp = _edgeUp.Consume(nowTicks, InitialRepeatDelayMs, RepeatDelayMs);
            bool edgeDown = _edgeDown.Consume(nowTicks, InitialRepeatDelayMs, RepeatDelayMs);
            // The bracket keys are OR-ed into the PageUp/PageDown results, so ']' and PageUp held
            // together still count as one step up.
            if (UseBracketShortcuts)
            {
                brushUp |= _brushUpAlt.Consume(nowTicks, InitialRepeatDelayMs, RepeatDelayMs);
                brushDown |= _brushDownAlt.Consume(nowTicks, InitialRepeatDelayMs, RepeatDelayMs);
            }
            if (!brushUp && !brushDown && !edgeUp && !edgeDown) return;

            // Up and down in the same poll cancel out: 10 × 1.1 ÷ 1.1 gives 10 again. Across
            // several polls before the solution runs, steps compound on the pending value: 10 → 11
            // → 12.1.
            if (brushUp)
            {
                _pendingMouseRadius = (_hasPendingMouse ? _pendingMouseRadius : _currentMouseRadius) * stepBrushSq;
                _hasPendingMouse = true;
            }
            if (brushDown)
            {
                _pendingMouseRadius = (_hasPendingMouse ? _pendingMouseRadius : _currentMouseRadius) / stepBrushSq;
                _hasPendingMouse = true;
            }
            if (edgeUp)
            {
                _pendingEdgeLength = (_hasPendingEdge ? _pendingEdgeLength : _currentEdgeLength) * stepEdgeLen;
                _hasPendingEdge = true;
            }
            if (edgeDown)
            {
                _pendingEdgeLength = (_hasPendingEdge ? _pendingEdgeLength : _currentEdgeLength) / stepEdgeLen;
                _hasPendingEdge = true;
            }

            ScheduleApply(doc);
        }

        private void ScheduleApply(GH_Document? doc)
        {
            if (_solutionScheduled) return;
            if (doc is null) return;
            _solutionScheduled = true;
            // The callback runs after 1 ms. The finally block clears the flag even if applying
            // throws, so later key presses can schedule again.
            doc.ScheduleSolution(1, d =>
            {
                try { ApplyPending(); }
                finally { _solutionScheduled = false; }
            });
        }

        private void ApplyPending()
        {
            if (!_hasPendingMouse && !_hasPendingEdge) return;

            if (_hasPendingMouse)
            {
                // The baseline takes the requested value even when no slider is connected or the
                // slider clamps it; the next SyncFromSolveInstance replaces it.
                TryApplyToInput(_mouseRadiusInputIndex, _pendingMouseRadius);
                _currentMouseRadius = _pendingMouseRadius;
                _hasPendingMouse = false;
            }
            if (_hasPendingEdge)
            {
                TryApplyToInput(_edgeLengthInputIndex, _pendingEdgeLength);
                _currentEdgeLength = _pendingEdgeLength;
                _hasPendingEdge = false;
            }
        }

        /// <summary>
        /// Locates the connected number slider on input[inputIndex] and pushes the new value, clamped to
        /// the slider's limits. If no slider is connected the value is not applied.
        /// </summary>
        private void TryApplyToInput(int inputIndex, double newValue)
        {
            if (inputIndex < 0 || inputIndex >= _owner.Params.Input.Count) return;
            IGH_Param? input = _owner.Params.Input[inputIndex];
            if (input is null) return;

            if (GhSliderBinding.TryGetConnectedNumberSlider(input, out GH_NumberSlider? slider) && slider is not null)
            {
                if (GhSliderBinding.TryGetSliderLimits(slider, out double min, out double max))
                {
                    if (newValue < min) newValue = min;
                    if (newValue > max) newValue = max;
                }
                if (GhSliderBinding.TrySetSliderValue(slider, newValue))
                {
                    // Expiring with false marks the slider and its downstream objects stale
                    // without starting another solution, so the solution this callback runs in
                    // recomputes them.
                    slider.ExpireSolution(false);
                }
            }
        }

        public void Dispose()
        {
            SetEnabled(false);
        }
    }

    internal static class GhSliderBinding
    {
        public static bool TryGetConnectedNumberSlider(IGH_Param? input, out GH_NumberSlider? slider)
        {
            slider = null;
            if (input is null) return false;
            if (input.Sources is null || input.Sources.Count == 0) return false;
            slider = input.Sources.OfType<GH_NumberSlider>().FirstOrDefault();
            return slider is not null;
        }

        public static bool TryGetSliderValue(GH_NumberSlider? slider, out double value)
        {
            value = 0.0;
            if (slider is null) return false;
            try
            {
                // CurrentValue is tried first; if converting it throws, the inner slider's Value
                // is tried before returning false.
                value = Convert.ToDouble(slider.CurrentValue);
                return true;
            }
            catch
            {
                try
                {
                    value = Convert.ToDouble(slider.Slider.Value);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static bool TryGetSliderLimits(GH_NumberSlider? slider, out double min, out double max)
        {
            min = double.NegativeInfinity;
            max = double.PositiveInfinity;
            if (slider is null) return false;
            try
            {
                min = Convert.ToDouble(slider.Slider.Minimum);
                max = Convert.ToDouble(slider.Slider.Maximum);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool TrySetSliderValue(GH_NumberSlider? slider, double newValue)
        {
            if (slider is null) return false;
            try
            {
                if (TryGetSliderLimits(slider, out double min, out double max))
                {
                    if (newValue < min) newValue = min;
                    if (newValue > max) newValue = max;
                }
                // The decimal cast throws for NaN, infinities and magnitudes beyond decimal's
                // range, and the catch then turns that into a false result.
                slider.SetSliderValue((decimal)newValue);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

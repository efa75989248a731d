/*
 * Builds the component's built-in GLSL program by writing vertex and fragment shader source text
 * into _model and emptying the other four stage strings. The vertex stage handles two kinds of
 * input: vertices whose normal is near zero are treated as a HUD triangle already in clip space,
 * and all other vertices are transformed by _worldToClip. The fragment stage first handles the
 * wire-box stream pass and then the HUD ring. Otherwise it colours the mesh in one of four modes
 * picked by int uniforms, lights the result and draws a brush cursor found from the previous
 * frame's depth. Uniform names in these strings must match the names the host sets, or those
 * values stay at their GLSL defaults.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using Eto;
using Eto.Forms;
using Eto.Drawing;

namespace Aurora
{
    public partial class PainterlyBehaviors : ghgl.GLShaderComponentBase
    {
        /// <summary>
        /// Replaces all six stage strings on _model in one call, so any shader text already there
        /// is lost. The vertex and fragment strings form one program: they share the varyings vPos,
        /// vNormal and vCol and the flat floats vHudShow and vHudRadiusPx. Renaming or retyping one
        /// of these in a single string breaks linking. _brushRadius, _hudEnabled, _mousePosition,
        /// _viewportSize, _cameraDirection, _selfPrevDepthBuffer and _selfPrevDepthValid are
        /// declared in both strings, so they must keep the same type in each.
        /// </summary>
        private void ApplyBuiltInShaderCode()
        {
            // In the HUD path (normal length below 0.5), vHudShow becomes 1 whenever the cursor is
            // not over the mesh in the previous frame's depth, including when that depth is
            // invalid. Because the outputs are flat, one value per triangle reaches the fragment
            // stage. The pixel radius projects _hudRefWorld and that point plus right times
            // _brushRadius. For example, on a 1000 px wide viewport, NDC x of 0 and 0.1 map to 500
            // and 550 px, which gives a 50 px radius. up switches to the X axis when |camDir.z| ≥
            // 0.9, so the cross product stays non-degenerate. HUD vertices pass through with w =
            // 1.
            _model.VertexShaderCode = @"#version 330
in vec3 _meshVertex;
in vec3 _meshNormal;
in vec4 _meshVertexColor;

uniform mat4 _worldToClip;

// GHGL built-ins (declare here because we use them in the HUD path)
uniform sampler2D _selfPrevDepthBuffer;
uniform int _selfPrevDepthValid;
uniform vec2 _mousePosition;
uniform vec2 _viewportSize;
uniform vec3 _cameraDirection;

// HUD controls (set from C#)
uniform int   _hudEnabled;
uniform vec3  _hudRefWorld;     // e.g. bbox center
uniform float _brushRadius;     // world radius (you already set this)

out vec3 vPos;
out vec3 vNormal;
out vec4 vCol;

flat out float vHudShow;
flat out float vHudRadiusPx;

void main()
{
  // HUD pass is tagged by zero normals
  float nLen = length(_meshNormal);
  bool isHud = (nLen < 0.5);

  vHudShow = 0.0;
  vHudRadiusPx = 0.0;

  if (isHud)
  {
    // Decide if cursor is over mesh (sample depth ONCE here; flat varying)
    vec2 uv = (_mousePosition + vec2(0.5)) / _viewportSize;
    float depth = 1.0;
    if (_selfPrevDepthValid != 0)
      depth = texture(_selfPrevDepthBuffer, uv).r;

    bool mouseOverMesh = (_selfPrevDepthValid != 0) && (depth < 0.999999);
    vHudShow = mouseOverMesh ? 0.0 : 1.0;

    // Compute screen-space radius in pixels for your WORLD brush radius,
    // using a stable reference depth (bbox center) so it scales with zoom.
    // Project ref point and ref+right*R into clip then to pixels.

    vec3 camDir = normalize(_cameraDirection);
    vec3 up = (abs(camDir.z) < 0.9) ? vec3(0,0,1) : vec3(1,0,0);
    vec3 right = normalize(cross(up, camDir));

    vec4 c0 = _worldToClip * vec4(_hudRefWorld, 1.0);
    vec4 c1 = _worldToClip * vec4(_hudRefWorld + right * _brushRadius, 1.0);

    vec2 ndc0 = c0.xy / c0.w;
    vec2 ndc1 = c1.xy / c1.w;

    vec2 px0 = (ndc0 * 0.5 + 0.5) * _viewportSize;
    vec2 px1 = (ndc1 * 0.5 + 0.5) * _viewportSize;

    vHudRadiusPx = length(px1 - px0);

    // For HUD triangle, treat _meshVertex as already in clip/NDC
    vPos = vec3(0.0);
    vNormal = vec3(0.0);
    vCol = _meshVertexColor;
    gl_Position = vec4(_meshVertex.xy, _meshVertex.z, 1.0);
    return;
  }

  // Normal mesh path (unchanged)
  vPos    = _meshVertex;
  vNormal = _meshNormal;
  vCol    = _meshVertexColor;
  gl_Position = _worldToClip * vec4(_meshVertex, 1.0);
}";

            // main checks its cases in a fixed order: the wire-box stream pass (2), then the HUD
            // ring, then draft, curvature and stylized modes, with painterly growth as the
            // default. activeRange comes from a negative vertex alpha. An alpha of −0.6 yields 0.6
            // − 1e-6, and any alpha ≥ 0 yields 0, which makes every active overlay a no-op. ndotl
            // uses abs, so back-facing surfaces light as brightly as front-facing ones. In draft
            // mode, deg is |angle − 90|. With a minimum of 0 and a maximum of 8, the quarter width
            // is 2, so deg 3 gives (0, 1, 0.5). In PinkAurora, t = 0.5 mixes stops2 and stops3
            // equally. The brush unprojects the depth at the cursor through _clipToWorld. The
            // final colour is clamped to [0,1].
            _model.FragmentShaderCode = @"#version 330
uniform int _streamPass;
uniform vec3 _lightDirection[4];
uniform mat3 _worldToCameraNormal;

uniform int   _draftEnabled;
uniform vec3  _draftPullDir;
uniform float _draftMaxAngle;
uniform float _draftMinAngle;

uniform float _auroraCycles;        // e.g. 2.0 to 4.0
uniform float _auroraPhaseBlur;     // e.g. 0.00 to 0.10
uniform float _auroraNormalBlend;   // e.g. 0.35 to 0.65
uniform float _auroraVibrance;      // e.g. 1.2 to 1.6

uniform int _stylizedEnabled;

// add this (so curvature mode can disable the combined mode)
uniform int   _curvEnabled;

// stylistic controls for the combined painterly mode
uniform vec3  _growthVisDir;   // stylized flow direction (can use dPlane.XAxis)
uniform vec3  _contourAxis;    // contour band axis (can use dPlane.Normal)

// --- Striation reference-space scaling ---
// C# should set these from the RESET bbox:
// _striCenter   = bbox.Center (model units)
// _striPosScale = referenceExtent / max(bbox.SizeX,SizeY,SizeZ)   (model units)
uniform vec3  _striCenter;
uniform float _striPosScale;


uniform int   _brushEnabled;
uniform float _brushRadius;      // world-space radius
uniform float _brushRingWidth;   // world-space ring thickness
uniform float _brushFillOpacity; // 0..1
uniform vec3  _brushColor;       // cursor color

uniform int   _hudEnabled;
uniform float _hudRingWidthPx;
uniform float _hudAlpha;

uniform float _brushShellOffset; // world units
uniform float _brushCamOffset;   // world units (shape bias only)
uniform float _brushRingBoost;   // optional brightness boost

// GHGL built-ins used for screen-space depth picking
uniform sampler2D _selfPrevDepthBuffer;
uniform int _selfPrevDepthValid;
uniform vec2 _mousePosition;
uniform vec2 _viewportSize;
uniform vec3 _cameraLocation;
uniform vec3 _cameraDirection;
uniform int  _parallelViewport;

// Custom uniform from C# (inverse of GHGL _worldToClip)
uniform mat4 _clipToWorld;






in vec3 vPos;
in vec3 vNormal;
in vec4 vCol;

flat in float vHudShow;
flat in float vHudRadiusPx;

out vec4 fragment_color;






// ------------------------------------------------------------
// Existing aurora ramp (kept, but now used as overlay)
// ------------------------------------------------------------
vec3 PinkAurora(float t)
{
  t = clamp(t, 0.0, 1.0);

  // Pink -> violet -> blue only (no green/cyan)
  vec3 stops0 = vec3(1.00, 0.00, 1.00); // hot magenta
  vec3 stops1 = vec3(0.84, 0.06, 1.00); // pink-violet
  vec3 stops2 = vec3(0.58, 0.10, 0.98); // violet
  vec3 stops3 = vec3(0.28, 0.14, 0.94); // indigo
  vec3 stops4 = vec3(0.08, 0.20, 0.88); // deep blue
  vec3 stops5 = vec3(0.30, 0.26, 0.86); // blue-violet (no white endpoint)

  if (t <= 0.0) return stops0;
  if (t >= 1.0) return stops5;

  float scaled = t * 5.0;
  float idx = floor(scaled);
  float f = scaled - idx;

  vec3 a; vec3 b;
  if (idx < 1.0)      { a = stops0; b = stops1; }
  else if (idx < 2.0) { a = stops1; b = stops2; }
  else if (idx < 3.0) { a = stops2; b = stops3; }
  else if (idx < 4.0) { a = stops3; b = stops4; }
  else                { a = stops4; b = stops5; }

  return mix(a, b, f);
}

// ------------------------------------------------------------
// Draft angle colors (your existing mode)
// ------------------------------------------------------------
vec3 DraftAngleColor(float deg, float angleMax, float angleMin)
{
  vec3 colBlue = vec3(0.0, 0.0, 1.0);
  vec3 colRed  = vec3(1.0, 0.0, 0.0);

  vec3 col = colBlue;
  if (deg > angleMax) return colRed;

  if (deg > angleMin)
  {
    float num2 = (angleMax - angleMin) / 4.0;
    if (num2 < 1e-6) return colBlue;

    float b1 = angleMax - num2 * 3.0;
    float b2 = angleMax - num2 * 2.0;
    float b3 = angleMax - num2 * 1.0;

    if (deg > angleMin && deg < b1)
    {
      float g = clamp((deg - angleMin) / num2, 0.0, 1.0);
      col = vec3(0.0, g, 1.0);
    }
    else if (deg > b1 && deg < b2)
    {
      float t = clamp((deg - (angleMin + num2)) / num2, 0.0, 1.0);
      col = vec3(0.0, 1.0, 1.0 - t);
    }
    else if (deg > b2 && deg < b3)
    {
      float r = clamp((deg - (angleMin + num2 * 2.0)) / num2, 0.0, 1.0);
      col = vec3(r, 1.0, 0.0);
    }
    else if (deg > b3 && deg < angleMax)
    {
      float t = clamp((deg - (angleMin + num2 * 3.0)) / num2, 0.0, 1.0);
      col = vec3(1.0, 1.0 - t, 0.0);
    }
  }

  return col;
}

// ------------------------------------------------------------
// Combined Painterly Growth mode helpers
// ------------------------------------------------------------
float CurvatureLike(vec3 camN)
{
  // screen-space normal variation (visual only, not analytic curvature)
  vec3 dx = dFdx(camN);
  vec3 dy = dFdy(camN);
  float k = length(dx) + length(dy);

  // tune for your scene / viewport scale
  k *= 3.0;
  return clamp(k, 0.0, 1.0);
}

float ContourLines(vec3 pos, vec3 axis, float spacing, float widthFrac)
{
  float a2 = dot(axis, axis);
  if (a2 < 1e-8) axis = vec3(0.0, 0.0, 1.0);
  else axis = normalize(axis);

  float u = dot(pos, axis) / max(spacing, 1e-4);
  float f = fract(u);
  float d = abs(f - 0.5);

  float aa = fwidth(u) * 0.75 + 1e-4;
  float lineHalfWidth = clamp(widthFrac * 0.5, 0.001, 0.49);

  // 1.0 at line center, 0.0 away from line
  return 1.0 - smoothstep(lineHalfWidth, lineHalfWidth + aa, d);
}

float FlowStripe(vec3 pos, vec3 nWorld, vec3 flowDir, float freq)
{
  if (dot(flowDir, flowDir) < 1e-8) flowDir = vec3(1.0, 0.0, 0.0);
  flowDir = normalize(flowDir);

  // project flow direction to tangent plane for surface-aligned grain
  vec3 tdir = flowDir - nWorld * dot(flowDir, nWorld);
  float tlen = length(tdir);

  // fallback tangent if flowDir aligns with normal
  if (tlen < 1e-5)
  {
    tdir = cross(nWorld, vec3(0.0, 0.0, 1.0));
    if (length(tdir) < 1e-5)
      tdir = cross(nWorld, vec3(0.0, 1.0, 0.0));
    tdir = normalize(tdir);
  }
  else
  {
    tdir /= tlen;
  }

  float s = sin(dot(pos, tdir) * freq);
  // convert sine to soft stripe mask
  float stripe = 0.5 + 0.5 * s;
  return smoothstep(0.35, 0.85, stripe);
}


float DecodeActiveRange(vec4 col, float eps)
{
  if (col.a < 0.0)
    return max(0.0, -col.a - eps);
  return 0.0;
}


vec3 StriPos(vec3 p)
{
  // map into reference space (e.g. “as if the object was scaled into a 500mm box”)
  float s = max(_striPosScale, 1e-8);
  return (p - _striCenter) * s;
}


// Subtle analysis-mode active overlay (keeps the analysis colors readable)
vec3 ApplyActiveAnalysisShift(vec3 base, float activeRange)
{
  if (activeRange <= 0.0) return base;

  float aMask = smoothstep(0.001, 0.02, activeRange);
  //float amt   = clamp(aMask * (0.14 + 0.42 * activeRange), 0.0, 0.60);
    float amt = clamp(aMask * (0.22 + 0.65 * activeRange), 0.0, 1.00);
  // Aurora-derived tint, softened so it doesn't overwhelm draft/curvature read
  vec3 aur = PinkAurora(1.0 - activeRange);
  vec3 tint = mix(vec3(1.0), aur, 0.75);

  // Multiplicative hue shift + slight additive lift
  base *= mix(vec3(1.0), tint, amt);
  //base += aur * (0.02 + 0.04 * activeRange) * aMask;
    base += aur * (0.25 * activeRange) * aMask;
  return clamp(base, 0.0, 1.0);
}

// Curvature display ramp: purple = low curvature, orange = high curvature
vec3 CurvatureOrangePurple(float k)
{
  k = clamp(k, 0.0, 1.0);

  vec3 purpleLow = vec3(0.34, 0.10, 0.72);
  vec3 mid       = vec3(0.66, 0.22, 0.68);
  vec3 orangeHi  = vec3(1.00, 0.48, 0.02);

  if (k < 0.5)
    return mix(purpleLow, mid, k * 2.5);
  else
    return mix(mid, orangeHi, (k - 0.5) * 4.2);
}




float Luma(vec3 c)
{
  return dot(c, vec3(0.299, 0.587, 0.114));
}

vec3 BoostSaturation(vec3 c, float sat)
{
  vec3 g = vec3(Luma(c));
  return clamp(mix(g, c, sat), 0.0, 1.0);
}

// World-normal orientation color (stable, ""normal shader"" style)
// signed normal -> RGB in [0,1]
vec3 WorldNormalColor(vec3 nWorld)
{
  vec3 n = normalize(nWorld);
  return 0.5 + 0.5 * n;
}

// Convert world normal direction to a stable phase seed [0..1]
// Uses spherical-ish mapping for smooth phase continuity.
float WorldNormalPhase(vec3 nWorld)
{
  vec3 n = normalize(nWorld);

  // azimuth in [0,1]
  float az = atan(n.y, n.x) * 0.15915494309189535 + 0.5; // 1 / (2*pi)

  // elevation contribution in [0,1]
  float el = n.z * 0.5 + 0.5;

  // weighted combination for a pleasant distribution
  return fract(az + 0.22 * el);
}

// Palette blur around phase (softens banding without spatial blur)
vec3 PinkAuroraBlurred(float phase, float blurWidth)
{
  // blurWidth should be small (0.0 to ~0.12)
  float w = clamp(blurWidth, 0.0, 0.2);

  if (w < 1e-5)
    return PinkAurora(fract(phase));

  // 5-tap weighted blur in phase space
  vec3 c0 = PinkAurora(fract(phase - 2.0 * w));
  vec3 c1 = PinkAurora(fract(phase - 1.0 * w));
  vec3 c2 = PinkAurora(fract(phase));
  vec3 c3 = PinkAurora(fract(phase + 1.0 * w));
  vec3 c4 = PinkAurora(fract(phase + 2.0 * w));

  // gaussian-ish weights
  return (c0 * 0.10 +
          c1 * 0.20 +
          c2 * 0.40 +
          c3 * 0.20 +
          c4 * 0.10);
}
// ------------------------------------------------------------
// Natural aurora palette (green/cyan/blue/violet/magenta fringe)
// Cyclic and blurred for smooth striation gradients
// ------------------------------------------------------------
vec3 NaturalAuroraStriationRamp(float t)
{
  t = fract(t);
  float x = t * 8.0;
  float i = floor(x);
  float f = x - i;

  // Natural aurora-inspired stops:
  // deep blue -> cyan -> green -> lime-green -> cyan-blue -> violet -> magenta fringe -> deep blue
  vec3 c0 = vec3(0.04, 0.10, 0.36); // deep midnight blue
  vec3 c1 = vec3(0.06, 0.34, 0.90); // electric blue
  vec3 c2 = vec3(0.04, 0.78, 1.00); // cyan
  vec3 c3 = vec3(0.08, 0.98, 0.66); // aurora green-teal
  vec3 c4 = vec3(0.45, 1.00, 0.20); // yellow-green fringe
  vec3 c5 = vec3(0.06, 0.72, 0.94); // back toward cyan-blue
  vec3 c6 = vec3(0.36, 0.18, 0.92); // violet
  vec3 c7 = vec3(0.86, 0.12, 0.78); // magenta fringe
  vec3 c8 = vec3(0.05, 0.12, 0.42); // return to deep blue

  vec3 a; vec3 b;
  if (i < 1.0)      { a = c0; b = c1; }
  else if (i < 2.0) { a = c1; b = c2; }
  else if (i < 3.0) { a = c2; b = c3; }
  else if (i < 4.0) { a = c3; b = c4; }
  else if (i < 5.0) { a = c4; b = c5; }
  else if (i < 6.0) { a = c5; b = c6; }
  else if (i < 7.0) { a = c6; b = c7; }
  else              { a = c7; b = c8; }

  return mix(a, b, f);
}

vec3 NaturalAuroraStriationRampBlurred(float phase, float blurWidth)
{
  float w = clamp(blurWidth, 0.0, 0.12);
  if (w < 1e-5) return NaturalAuroraStriationRamp(phase);

  vec3 c0 = NaturalAuroraStriationRamp(phase - 2.0 * w);
  vec3 c1 = NaturalAuroraStriationRamp(phase - 1.0 * w);
  vec3 c2 = NaturalAuroraStriationRamp(phase);
  vec3 c3 = NaturalAuroraStriationRamp(phase + 1.0 * w);
  vec3 c4 = NaturalAuroraStriationRamp(phase + 2.0 * w);

  return (c0 * 0.08 +
          c1 * 0.22 +
          c2 * 0.40 +
          c3 * 0.22 +
          c4 * 0.08);
}




// Active aurora colour:
// - anchored to world normal orientation
// - cycles through palette as activeRange decreases
// - blended with world normal color for a ""normal shader"" feel
vec3 AuroraActiveColorWorldNormal(vec3 nWorld, float activeRange)
{
  float a = clamp(activeRange, 0.0, 1.0);

  vec3 nCol = WorldNormalColor(nWorld);
  nCol = BoostSaturation(nCol, 1.15); // keep orientation colors vivid

  // Stable base phase from world normal
  float phase0 = WorldNormalPhase(nWorld);

  // As active cools down, advance phase through multiple aurora cycles
  float coolT = 1.0 - a;
  float phase = fract(phase0 + coolT * _auroraCycles);

  // Blurred aurora palette sample (softens harsh transitions)
  vec3 aur = PinkAuroraBlurred(phase, _auroraPhaseBlur);

  // Blend in the world-normal colour so it reads like a normal orientation shader
  // but still feels aurora-like
  float rbMix = 0.5 * (nCol.r + nCol.b);

vec3 nBias = vec3(
  0.82 + 0.62 * nCol.r,   // magenta/red influence
  0.84 + 0.18 * rbMix,    // neutral-ish middle (no direct green push)
  0.88 + 0.72 * nCol.b    // blue influence
);

vec3 aurBiased = mix(aur, aur * nBias, _auroraNormalBlend);
aurBiased = clamp(aurBiased, 0.0, 1.0);

  // Vibrance control
  aurBiased = BoostSaturation(aurBiased, _auroraVibrance);

  return clamp(aurBiased, 0.0, 1.0);
}


vec3 DraftActiveGlowEmissive(vec3 draftBase, vec3 camN, float activeRange)
{
    
    float _draftGlowStrength = 0.28;   // e.g. 0.18 - 0.45
    float _draftGlowRim = 0.1;        // e.g. 0.05 - 0.20
    float _draftGlowWhiteLift = 0.025;  // e.g. 0.01 - 0.06

  if (activeRange <= 0.0) return vec3(0.0);

  float aMask = smoothstep(0.001, 0.02, activeRange);
  float hot   = smoothstep(0.10, 0.85, activeRange);

  // Rim component makes it feel more ""glow"" than flat brightness
  float rim = pow(1.0 - clamp(abs(camN.z), 0.0, 1.0), 2.5);

  // Same-hue emissive (no hue shift)
  vec3 e = draftBase * (_draftGlowStrength * (0.35 + 0.85 * hot)) * aMask;

  // Extra rim glow
  e += draftBase * (_draftGlowRim * rim) * aMask;

  // Small white lift reads as bloom/light without changing hue much
  e += vec3(1.0) * (_draftGlowWhiteLift * (0.2 + 0.8 * hot)) * aMask;

  return e;
}
// Forward declarations (needed if functions are defined later)
vec3 StylizedStriationRamp(float t);
vec3 StylizedStriationRampBlurred(float phase, float blurWidth);
vec3 NaturalAuroraStriationRamp(float t);
vec3 NaturalAuroraStriationRampBlurred(float phase, float blurWidth);
vec3 AuroraActiveColorWorldNormalNatural(vec3 nWorld, float activeRange);

vec3 ActiveStriatedBandColor(
  vec3 pos,
  vec3 nWorld,
  float activeRange
)
{
  const float TAU     = 6.28318530718;
  const float INV_TAU = 0.15915494309;

  vec3 nW = normalize(nWorld);

  vec3 gDir = _growthVisDir;
  if (dot(gDir, gDir) < 1e-8) gDir = vec3(1.0, 0.0, 0.0);
  gDir = normalize(gDir);

  vec3 aDir = _contourAxis;
  if (dot(aDir, aDir) < 1e-8) aDir = vec3(0.0, 0.0, 1.0);
  aDir = normalize(aDir);

  // Orientation-driven coordinates (normal space)
  float az = atan(nW.y, nW.x) * INV_TAU + 0.5; // [0..1]
  float el = nW.z * 0.5 + 0.5;                 // [0..1]
  float dg = dot(nW, gDir) * 0.5 + 0.5;        // [0..1]
  float da = dot(nW, aDir) * 0.5 + 0.5;        // [0..1]

  // Subtle positional warp (prevents static lat/long look)
  //float pWarp = dot(pos, normalize(gDir + 0.35 * aDir)) * 0.006;
vec3 pS = StriPos(pos);
float pWarp = dot(pS, normalize(gDir + 0.35 * aDir)) * 0.006;

  // Layered sinusoidal fields (similar feel to stylized mode)
  float w1 = sin(TAU * (az * 2.2 + el * 0.9 + dg * 1.1 + pWarp));
  float w2 = sin(TAU * (el * 3.1 - az * 1.3 + da * 1.6 - pWarp * 0.7));
  float w3 = sin(TAU * (dg * 2.4 + da * 1.7 + az * 0.6));
  float w4 = sin(TAU * (az * 5.2 * (0.65 + 0.35 * da) + el * 1.4));

  float a = clamp(activeRange, 0.0, 1.0);
  float coolT = 1.0 - a;

  // Palette phase (stylized-like, but animated subtly through cooldown)
  float phaseRaw =
      az * 1.05 +
      el * 0.70 +
      dg * 0.34 +
      da * 0.22 +
      0.22 * w1 +
      0.14 * w2 +
      0.08 * w3 +
      0.06 * w4 +
      coolT * (_auroraCycles * 0.35);

  float phase = fract(phaseRaw);

  // Anti-shimmer palette blur (phase-space blur)
  float aa = clamp(fwidth(phaseRaw) * 0.85 + 0.010 + _auroraPhaseBlur * 0.15, 0.0, 0.12);
  //vec3 ramp = StylizedStriationRampBlurred(phase, aa);
    vec3 ramp = NaturalAuroraStriationRampBlurred(phase, aa);

  // Internal striation contrast (still smooth)
  float stripeCoordA =
      az * 4.0 +
      el * 5.8 +
      dg * 3.0 +
      da * 2.0 +
      0.75 * w1 + 0.35 * w2;

  float stripeCoordB =
      az * 2.3 -
      el * 3.7 +
      dg * 1.8 +
      0.45 * w3 + 0.25 * w4;

  float stripeA = 0.5 + 0.5 * sin(TAU * stripeCoordA);
  float stripeB = 0.5 + 0.5 * sin(TAU * stripeCoordB);
  float stripe  = mix(stripeA, stripeB, 0.38);
  float stripeMask = smoothstep(0.10, 0.90, stripe);


    vec3 stripeDark = ramp * vec3(0.66, 0.70, 0.78);
vec3 stripeLite = ramp * vec3(1.28, 1.22, 1.14);
  //vec3 stripeDark = ramp * vec3(0.72, 0.74, 0.78);
  //vec3 stripeLite = ramp * vec3(1.24, 1.18, 1.10);
  vec3 band = mix(stripeDark, stripeLite, stripeMask);

  // Make active paint more vibrant than base mode
  float hot = smoothstep(0.08, 0.85, a);
  band = BoostSaturation(band, 1.20 + 0.45 * hot);

  // Slight world-normal tint so form orientation still reads
  vec3 nCol = BoostSaturation(WorldNormalColor(nW), 1.05);
  band = mix(band, band * mix(vec3(0.94), nCol, 0.22), 0.16);

  return clamp(band, 0.0, 1.0);
}


vec3 AuroraActiveColorWorldNormalNatural(vec3 nWorld, float activeRange)
{
  float a = clamp(activeRange, 0.0, 1.0);

  vec3 nCol = WorldNormalColor(nWorld);
  nCol = BoostSaturation(nCol, 1.10);

  float phase0 = WorldNormalPhase(nWorld);

  float coolT = 1.0 - a;
  float phase = fract(phase0 + coolT * _auroraCycles);

  // Use the natural aurora palette instead of PinkAurora
  vec3 aur = NaturalAuroraStriationRampBlurred(phase, max(_auroraPhaseBlur, 0.02));

  // Bias by world normal, tuned for green/cyan/blue/violet instead of pink-only
  float gbMix = 0.5 * (nCol.g + nCol.b);

  vec3 nBias = vec3(
    0.88 + 0.20 * nCol.r,   // keep red subdued (magenta fringe only)
    0.86 + 0.70 * nCol.g,   // strong green influence
    0.88 + 0.62 * nCol.b    // strong blue influence
  );

  vec3 aurBiased = mix(aur, aur * nBias, _auroraNormalBlend);
  aurBiased = clamp(aurBiased, 0.0, 1.0);

  // Small cyan-green lift for natural aurora glow
  aurBiased += vec3(0.00, 0.03, 0.02) * (0.25 + 0.75 * gbMix) * a;

  aurBiased = BoostSaturation(aurBiased, _auroraVibrance * 1.05);

  return clamp(aurBiased, 0.0, 1.0);
}



vec3 PainterlyGrowthCombined(
  vec3 pos,
  vec3 nWorld,
  vec3 camN,
  float ndotl,
  float activeRange
)
{
  // neutral clay base (readable default)
  vec3 clayAlbedo = vec3(0.96, 0.95, 0.94);
vec3 shadowTint = vec3(0.87, 0.89, 0.92);
vec3 lightTint  = vec3(1.00, 0.995, 0.985);

  float lambert = pow(clamp(ndotl, 0.0, 1.0), 0.85);
  vec3 base = clayAlbedo * mix(shadowTint, lightTint, lambert);

  // subtle curvature-like accent (screen-space)
  float k = CurvatureLike(camN);
  base *= (1.0 - 0.35 * k);                      // slight cavity darken
  base += vec3(1, 0.1, 0.9) * (0.15 * k);   // warm edge tint

  // stylized directional grain (flow stripes)
  //float grain = FlowStripe(pos, normalize(nWorld), _growthVisDir, 0.15);

// stronger but still soft
//float grainMask = smoothstep(0.30, 0.45, grain);
//vec3 grainDark  = base * vec3(0.8, 0.8, 0.8);
//vec3 grainLight = base * vec3(0.9, 0.80, 0.9);

//base = mix(grainDark, grainLight, grainMask);

  // contour bands (topographic read)
  //float contour = ContourLines(pos, _contourAxis, 5.0, 0.09); // spacing in model units
  //base = mix(base, base * 0.62, contour * 0.92);

  // fresnel / rim (helps dense forms read)
  float fres = pow(1.0 - clamp(abs(camN.z), 0.0, 1.0), 3.5);
  base += vec3(0.62, 0.72, 1.00) * (0.10 * fres); // cool rim tint
  base += vec3(1.00) * (0.05 * fres);              // white lift

    vec3 basePreActive = base;

  // active growth overlay (replaces old ""full pinkaurora"" base mode)
  if (activeRange > 0.0)
{
  vec3 nW = normalize(nWorld);

  float aMask = smoothstep(0.001, 0.02, activeRange);
  float hot   = smoothstep(0.10, 0.85, activeRange);
  float cool  = 1.0 - hot;

  // Tail fade so cooldown ends as the simple grayscale base
  float tailFade  = smoothstep(0.03, 0.14, activeRange);
  float tailFade2 = tailFade * tailFade;

  // Keep a little aurora logic for depth, but favor vibrant stylized striations
  //vec3 aur     = AuroraActiveColorWorldNormal(nW, activeRange);
  vec3 aur     = AuroraActiveColorWorldNormalNatural(nW, activeRange);
  vec3 bandCol = ActiveStriatedBandColor(pos, nW, activeRange);
  vec3 activeCol = mix(aur, bandCol, 0.82);

  vec3 gdir = _growthVisDir;
  if (dot(gdir, gdir) < 1e-8) gdir = vec3(1.0, 0.0, 0.0);
  gdir = normalize(gdir);

  vec3 adir = _contourAxis;
  if (dot(adir, adir) < 1e-8) adir = vec3(0.0, 0.0, 1.0);
  adir = normalize(adir);

  const float TAU = 6.28318530718;

  // Orientation-driven pulse so it feels painterly, not flat
  float dg = dot(nW, gdir) * 0.5 + 0.5;
  float da = dot(nW, adir) * 0.5 + 0.5;
  float pulse = 0.90 + 0.10 * sin(TAU * (dg * 1.7 + da * 1.1 + (1.0 - activeRange) * 1.6));
  pulse = mix(1.0, pulse, tailFade);

  // Overlay strengths
  float tintAmt = aMask * (0.10 + 0.34 * cool) * pulse;
  float mixAmt  = aMask * (0.22 + 0.74 * hot)  * pulse;

  // Fade overlay strength in the cooldown tail
  tintAmt *= tailFade;
  mixAmt  *= tailFade2;

  vec3 activeTint = mix(vec3(1.0), activeCol, 0.60);
  base *= mix(vec3(1.0), activeTint, clamp(tintAmt, 0.0, 0.72));

  // Main vibrant colored banding blend (painted regions)
  base = mix(base, activeCol, clamp(mixAmt, 0.0, 0.95));

  // Extra striation readability while hot
  float bandBoost = aMask * (0.05 + 0.16 * hot) * pulse * tailFade2;
  base += bandCol * bandBoost;

  // Small light lift so it reads as active, without washing out the pattern
  base += vec3(1.0, 0.96, 1.0) * (0.03 * hot * hot) * aMask * tailFade2;

  base = clamp(base, 0.0, 1.0);

  // Explicit blend back to the original grayscale/clay base in cooldown tail
  base = mix(basePreActive, base, tailFade);
}



  return clamp(base, 0.0, 1.0);
}


// Draft-like but softer multi-color ramp for stylized striations
vec3 StylizedStriationRamp(float t)
{
  t = fract(t);
  float x = t * 7.0;
  float i = floor(x);
  float f = x - i;

  vec3 c0 = vec3(0.08, 0.20, 0.98); // blue
  vec3 c1 = vec3(0.05, 0.72, 1.00); // cyan
  vec3 c2 = vec3(0.07, 0.92, 0.52); // green-teal
  vec3 c3 = vec3(0.98, 0.95, 0.15); // yellow
  vec3 c4 = vec3(1.00, 0.52, 0.08); // orange
  vec3 c5 = vec3(0.98, 0.14, 0.48); // magenta
  vec3 c6 = vec3(0.62, 0.14, 0.95); // violet
  vec3 c7 = vec3(0.10, 0.22, 0.98); // back to blue

  vec3 a; vec3 b;
  if (i < 1.0)      { a = c0; b = c1; }
  else if (i < 2.0) { a = c1; b = c2; }
  else if (i < 3.0) { a = c2; b = c3; }
  else if (i < 4.0) { a = c3; b = c4; }
  else if (i < 5.0) { a = c4; b = c5; }
  else if (i < 6.0) { a = c5; b = c6; }
  else              { a = c6; b = c7; }

  return mix(a, b, f);
}

vec3 ApplySaturation(vec3 color, float sat)
{
  // perceptual luminance
  float luma = dot(color, vec3(0.2126, 0.7152, 0.0722));
  vec3 gray = vec3(luma);
  return mix(gray, color, sat);
}

vec3 StylizedStriationRampBlurred(float phase, float blurWidth)
{
  float w = clamp(blurWidth, 0.0, 0.12);
  if (w < 1e-5) return StylizedStriationRamp(phase);

  vec3 c0 = StylizedStriationRamp(phase - 2.0 * w);
  vec3 c1 = StylizedStriationRamp(phase - 1.0 * w);
  vec3 c2 = StylizedStriationRamp(phase);
  vec3 c3 = StylizedStriationRamp(phase + 1.0 * w);
  vec3 c4 = StylizedStriationRamp(phase + 2.0 * w);

  return (c0 * 0.08 +
          c1 * 0.22 +
          c2 * 0.40 +
          c3 * 0.22 +
          c4 * 0.08);
}

vec3 StylizedDirectionalStriationMaterial(
  vec3 pos,
  vec3 nWorld,
  vec3 camN,
  float ndotl,
  float activeRange
)
{
  const float TAU     = 6.28318530718;
  const float INV_TAU = 0.15915494309;

  vec3 nW = normalize(nWorld);

  vec3 gDir = _growthVisDir;
  if (dot(gDir, gDir) < 1e-8) gDir = vec3(1.0, 0.0, 0.0);
  gDir = normalize(gDir);

  vec3 aDir = _contourAxis;
  if (dot(aDir, aDir) < 1e-8) aDir = vec3(0.0, 0.0, 1.0);
  aDir = normalize(aDir);

  // ------------------------------------------------------------
  // ORIENTATION-DRIVEN COORDINATES (instead of world-position bands)
  // ------------------------------------------------------------
  // spherical-ish coordinates from normal direction
  float az = atan(nW.y, nW.x) * INV_TAU + 0.5;   // [0..1]
  float el = nW.z * 0.5 + 0.5;                   // [0..1]

  // direction alignment terms (also [0..1])
  float dg = dot(nW, gDir) * 0.5 + 0.5;
  float da = dot(nW, aDir) * 0.5 + 0.5;

  // small positional warp only (prevents overly static ""lat-long"" look)
  // keep this subtle so the pattern is still driven by normal orientation
  vec3 pS = StriPos(pos);
float pWarp = dot(pS, normalize(gDir + 0.35 * aDir)) * 0.006;

  // layered orientation-space waves (nonlinear, curved patterning)
  float w1 = sin(TAU * (az * 2.2 + el * 0.9 + dg * 1.1 + pWarp));
  float w2 = sin(TAU * (el * 3.1 - az * 1.3 + da * 1.6 - pWarp * 0.7));
  float w3 = sin(TAU * (dg * 2.4 + da * 1.7 + az * 0.6));
  float w4 = sin(TAU * (az * 5.2 * (0.65 + 0.35 * da) + el * 1.4));

  // phase for palette lookup (now mostly normal-orientation based)
  float phaseRaw =
      az * 1.10 +
      el * 0.70 +
      dg * 0.35 +
      da * 0.22 +
      0.22 * w1 +
      0.14 * w2 +
      0.08 * w3 +
      0.06 * w4;

  float phase = fract(phaseRaw);

  // screen-space adaptive blur for smoother transitions
  float aa = clamp(fwidth(phaseRaw) * 0.85 + 0.010, 0.0, 0.10);
  vec3 ramp = StylizedStriationRampBlurred(phase, aa);

  // ------------------------------------------------------------
  // STRIATION MASK (also orientation-space, not straight world bands)
  // ------------------------------------------------------------
  float stripeCoordA =
      az * 4.0 +
      el * 5.8 +
      dg * 3.0 +
      da * 2.0 +
      0.75 * w1 + 0.35 * w2;

  float stripeCoordB =
      az * 2.3 -
      el * 3.7 +
      dg * 1.8 +
      0.45 * w3 + 0.25 * w4;

  float stripeA = 0.5 + 0.5 * sin(TAU * stripeCoordA);
  float stripeB = 0.5 + 0.5 * sin(TAU * stripeCoordB);

  // blend two stripe fields to avoid repetitive parallel bands
  float stripe = mix(stripeA, stripeB, 0.38);
  float stripeMask = smoothstep(0.10, 0.90, stripe);

  vec3 stripeDark = ramp * vec3(0.72, 0.74, 0.78);
  vec3 stripeLite = ramp * vec3(1.08, 1.06, 1.02);
  vec3 base = mix(stripeDark, stripeLite, stripeMask);

  // Slight normal tint keeps orientation readable but preserves palette
  vec3 nCol = BoostSaturation(WorldNormalColor(nW), 1.10);
  base = mix(base, base * mix(vec3(0.92), nCol, 0.32), 0.22);

  // Material lighting response
  float lambert = pow(clamp(ndotl, 0.0, 1.0), 0.82);
  base *= mix(vec3(0.58, 0.60, 0.66), vec3(1.00), lambert);

  float fres = pow(1.0 - clamp(abs(camN.z), 0.0, 1.0), 3.0);
  base += vec3(1.0) * (0.045 * fres);

// Active response: no hue overlay, only saturation increase
// Inactive = 80% saturation, active = 100% saturation
float satActive = smoothstep(0.0, 0.9, activeRange);
float satAmount = mix(0.5, 1.00, satActive);

base = ApplySaturation(base, satAmount);

  return clamp(base, 0.0, 1.0);
}


// ------------------------------------------------------------
// Mouse Display Brush (single-pass color overlay only)
// Screen-space mouse XY + depth buffer -> world-space brush center
// ------------------------------------------------------------

bool TryMouseHitFromDepth(out vec3 hitWorld, out vec3 rayDir)
{
  vec2 uv = (_mousePosition + vec2(0.5)) / _viewportSize;

  // Mouse outside viewport
  if (uv.x < 0.0 || uv.x > 1.0 || uv.y < 0.0 || uv.y > 1.0)
    return false;

  // First frame (or after recompile/reset) may not have previous self depth yet
  if (_selfPrevDepthValid == 0)
    return false;

  float depth = texture(_selfPrevDepthBuffer, uv).r;

  // No geometry in previous-frame self depth at cursor
  if (depth >= 0.999999)
    return false;

  // OpenGL depth [0,1] -> NDC [-1,1]
  vec2 ndcXY = uv * 2.0 - 1.0;
  float ndcZ = depth * 2.0 - 1.0;

  vec4 clipPos = vec4(ndcXY, ndcZ, 1.0);
  vec4 worldH  = _clipToWorld * clipPos;

  if (abs(worldH.w) < 1e-8)
    return false;

  hitWorld = worldH.xyz / worldH.w;

  if (_parallelViewport != 0)
    rayDir = normalize(_cameraDirection);
  else
    rayDir = normalize(hitWorld - _cameraLocation);

  return true;
}

void ApplyBrushOverlay(vec3 pos, vec3 nWorld, inout vec3 litColor)
{
  if (_brushEnabled == 0) return;

  vec3 brushCenter;
  vec3 brushRayDir;
  if (!TryMouseHitFromDepth(brushCenter, brushRayDir))
    return;

  vec3 nW = normalize(nWorld);
  vec3 toCamera = -normalize(brushRayDir);

  float R = max(_brushRadius, 1e-5);

  // Fill footprint on actual surface
  float dFill = length(pos - brushCenter);

  // Ring footprint on a slightly offset shell (shape only)
  vec3 posRing = pos
               + nW * _brushShellOffset
               + toCamera * _brushCamOffset;

  float dRing = length(posRing - brushCenter);

  float aaFill = max(fwidth(dFill), R * 0.0015);
  float aaRing = max(fwidth(dRing), R * 0.0015);

  // ---- FILL (independent) ----
  float insideFill = 1.0 - smoothstep(R - aaFill, R + aaFill, dFill);

  float t = clamp(dFill / R, 0.0, 1.0);
  float fill = pow(1.0 - t, 1.6) * max(insideFill, 0.0);

  // ---- RING (independent: DO NOT gate by insideFill) ----
  float w = clamp(_brushRingWidth, aaRing * 2.0, R);

  float outer = 1.0 - smoothstep(R - aaRing, R + aaRing, dRing);
  float inner = 1.0 - smoothstep((R - w) - aaRing, (R - w) + aaRing, dRing);
  float ring = clamp(outer - inner, 0.0, 1.0);

  float fillMask = fill * _brushFillOpacity;
  float ringMask = ring;

  // If neither contributes, early-out
  if (fillMask <= 1e-5 && ringMask <= 1e-5)
    return;

  // Optional stipple in fill to preserve form readability
  float h = fract(sin(dot(floor(gl_FragCoord.xy), vec2(12.9898, 78.233))) * 43758.5453);
  float fillPattern = mix(0.86, 1.0, h);
  fillMask *= fillPattern;

  // Fill: soft overlay
  vec3 fillTarget = mix(litColor, _brushColor, 0.55);
  litColor = mix(litColor, fillTarget, clamp(0.40 * fillMask, 0.0, 1.0));

  // Ring: near-solid
  vec3 ringColor = _brushColor * (1.0 + _brushRingBoost);
  litColor = mix(litColor, ringColor, clamp(0.92 * ringMask, 0.0, 1.0));

  // Tiny emissive lift
  litColor += _brushColor * (0.10 * ringMask);

  litColor = clamp(litColor, 0.0, 4.0);
}

// ------------------------------------------------------------
// main
// ------------------------------------------------------------
void main()
{
  // Stream pass override (set per StreamMeshData via GLSLViewModel_Fix)
  // 0 = main mesh, 1 = HUD, 2 = Eulerian wire boxes
  //if (_streamPass == 2)
  //{
  //  fragment_color = vec4(vCol.rgb, 1.0);
  //  return;
  //}
//    if (_streamPass == 2)
//{
//    float z = gl_FragCoord.z;            // 0..1 after projection
//    float a = mix(1.0, 0.15, smoothstep(0.2, 0.95, z));
//    fragment_color = vec4(vCol.rgb, vCol.a * a);
//    return;
//}

if (_streamPass == 2)
{
  // Wirebox pass: use vertex color directly.
  // Apply a cheap camera-depth fade to reduce clutter in the distance.
  float z = gl_FragCoord.z; // 0..1
  float depthFade = mix(0.55, 0.20, smoothstep(0.2, 1.0, z));

  float a = clamp(vCol.a * depthFade, 0.0, 1.0);
  vec3 c = vCol.rgb * (0.65 + 0.35 * a);
  fragment_color = vec4(c, a);
  return;
}



  // ---- HUD PASS (fullscreen triangle tagged by vNormal == 0) ----
  if (length(vNormal) < 0.5)
  {
    if (_hudEnabled == 0 || vHudShow < 0.5)
      discard;

    float R = max(vHudRadiusPx, 1.0);
    float w = max(_hudRingWidthPx, 1.0);

    float d = length(gl_FragCoord.xy - _mousePosition);

    // quick reject
    if (d > R + w + 2.0) discard;

    float aa = max(fwidth(d), 1.0);

    float outer = 1.0 - smoothstep(R - aa, R + aa, d);
    float inner = 1.0 - smoothstep((R - w) - aa, (R - w) + aa, d);
    float ring = clamp(outer - inner, 0.0, 1.0);

    if (ring <= 0.001) discard;

    fragment_color = vec4(_brushColor, ring * _hudAlpha);
    return;
  }


  vec3 l = normalize(-_lightDirection[0]);

  vec3 camN = normalize(_worldToCameraNormal * vNormal);
  camN = -camN;
  float ndotl = abs(dot(camN, l));

  vec3 extraEmissive = vec3(0.0);

  vec3 base;
  const float kEps = 1e-6;

  // Decode once so all modes can use it
  float activeRange = DecodeActiveRange(vCol, kEps);

  if (_draftEnabled != 0)
  {
    vec3 n = normalize(vNormal);
    vec3 p = normalize(_draftPullDir);

    float ang = degrees(acos(clamp(dot(p, n), -1.0, 1.0)));
    float deg = abs(ang - 90.0);

    base = DraftAngleColor(deg, _draftMaxAngle, _draftMinAngle);
    extraEmissive += DraftActiveGlowEmissive(base, camN, activeRange);
    base = mix(base, base * 0.92, smoothstep(0.02, 0.25, activeRange));
    // base = ApplyActiveAnalysisShift(base, activeRange);
  }
  else if (_curvEnabled != 0)
  {
    // current CurvatureLike(camN) is a screen-space-ish proxy
    float k = CurvatureLike(camN);

    // Orange = high curvature, Purple = low curvature
    base = CurvatureOrangePurple(k);

    // active overlay on top
    base = ApplyActiveAnalysisShift(base, activeRange);
  }
  else if (_stylizedEnabled != 0)
  {
    base = StylizedDirectionalStriationMaterial(vPos, vNormal, camN, ndotl, activeRange);
  }
  else
  {
    // Combined painterly growth mode (default)
    base = PainterlyGrowthCombined(vPos, vNormal, camN, ndotl, activeRange);
  }

  // final lighting
  vec3 ambient = 0.08 * base;
  vec3 lit = ambient + base * ndotl + extraEmissive;

// Brush cursor overlay (shader-side, color only)
ApplyBrushOverlay(vPos, vNormal, lit);

  fragment_color = vec4(clamp(lit, 0.0, 1.0), 1.0);
}";

            // Empties the geometry stage source. The vertex shader writes its varyings for direct
            // use by the fragment stage, so any geometry stage put here would have to forward
            // vPos, vNormal, vCol and both flat HUD values unchanged.
            _model.GeometryShaderCode = string.Empty;
            // Empties the tessellation control source. It is cleared together with the evaluation
            // source on the next line, because one of these stages is of no use without the other.
            _model.TessellationControlCode = string.Empty;
            // The property name TessellationEvalualtionCode is used exactly as the model declares
            // it. Emptying it here matches the control stage above, so the vertex output goes
            // straight on toward the fragment stage.
            _model.TessellationEvalualtionCode = string.Empty;
            // Empties the transform-feedback source as well, so after this method runs the vertex
            // and fragment strings are the only shader text left on _model.
            _model.TransformFeedbackShaderCode = string.Empty;
        }
    }
}

/*
 * Holds a stroke curve whose colour and thickness fade over 30 updates. It also splits a recorded
 * point sequence into degree-3 interpolated curves wherever a long frame gap or a key breaks the
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace PainterlyExpansion.PainterlyTypes
{
    /// <summary>
    /// Represents a guide curve for painting.
    /// </summary>
    public class GuideCurve
    {
        public Curve curve;
        public Color color;
        public int thickness;
        /// <summary>
        /// Updates left before the curve has fully faded; it starts at 30 and stops at 0.
        /// </summary>
        public int age;

        public GuideCurve(Curve _curve, Color _color, int _thickness)
        {
            curve = _curve;
            color = _color;
            thickness = _thickness;
            age = 30;
        }

        /// <summary>
        /// Scales by the new age over 30 and applies the scale to the already reduced values, so
        /// the fade compounds. Thickness 10 stays 10 at age 29 (9.67 rounds up) and becomes 9 at
        /// age 28. At age 0 both thickness and alpha reach 0, and later calls change nothing.
        /// </summary>
        public void UpdateCurve()
        {
            if (age > 0)
            {
                age--;
                // update color and thickness
                double t = age / 30.0;
                thickness = (int)Math.Round(thickness * t);
                color = Color.FromArgb((int)(color.A * t), color);
            }
        }

        /// <summary>
        /// A point continues the current segment when its frameSpan is under 10 and its key is 0;
        /// otherwise the segment [start,end) closes and a new one starts at that point. For
        /// frameSpan {0,3,20,4} with zero keys this gives segments [0,2) and [2,4). keys must be as
        /// long as frameSpan.
        /// </summary>
        public static List<GuideCurve> CreateGuideCurves(List<Point3d> points, List<int> frameSpan, List<int> keys, Color col, int thickness)
        {
            List<GuideCurve> guideCurves = new List<GuideCurve>();

            if (points.Count < 2)
                return guideCurves;

            int startIndex = 0;
            int endIndex = 0;
            List<int> startIndices = new List<int>();
            List<int> endIndices = new List<int>();
            for (int i = 0; i < frameSpan.Count; i++)
            {
                if (frameSpan[i] < 10 && keys[i] == 0)
                    endIndex++;
                else
                {
                    startIndices.Add(startIndex);
                    endIndices.Add(endIndex);
                    startIndex = i;
                    endIndex = i + 1;
                }
                if (i == frameSpan.Count - 1)
                {
                    startIndices.Add(startIndex);
                    endIndices.Add(endIndex);
                }
            }
            Curve[] curves = new Curve[startIndices.Count];
            for(int i=0; i< startIndices.Count;i++)
            {
                int cnt = endIndices[i]-startIndices[i];
                curves[i] = Curve.CreateInterpolatedCurve(points.GetRange(startIndices[i], cnt), 3);
            }

            foreach(Curve c in curves)
            {
                // A segment that gives no curve comes back null and is dropped.
                if (c == null)
                    continue;
                guideCurves.Add(new GuideCurve(c, col, thickness));
            }

            return guideCurves;
        }
    }

}

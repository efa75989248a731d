/*
 * Turns a value t into an RGB colour along one of three fixed gradients. Each method clamps t to
 * [0, 1], finds the pair of stops around it and blends each channel linearly, truncating the
 * result to an int.
 */
using ILGPU.Runtime;
using ILGPU.Runtime.CPU;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Drawing;
using System.Linq;
using System.Xml.Schema;

namespace Aurora.PainterlyTypes
{
    /// <summary>
    /// use these methods to paint your mesh a specific colour.
    /// </summary>
    public class Painting
    {
        public static Color AuroraColor(float t)
        {
            // Five colours form four segments of width 0.25, chosen by the branches below, and lt
            // is t's position inside its segment. Example: t 0.625 falls in the third segment with
            // lt 0.5, giving (60, 255, 100).
            t = Math.Max(0f, Math.Min(1f, t));

            Color c0, c1;
            float lt;

            //aurora color gradient

            if (t < 0.25f) { c0 = Color.FromArgb(180, 0, 255); c1 = Color.FromArgb(0, 100, 255); lt = t / 0.25f; }
            else if (t < 0.50f) { c0 = Color.FromArgb(0, 100, 255); c1 = Color.FromArgb(0, 255, 200); lt = (t - 0.25f) / 0.25f; }
            else if (t < 0.75f) { c0 = Color.FromArgb(0, 255, 200); c1 = Color.FromArgb(120, 255, 0); lt = (t - 0.50f) / 0.25f; }
            else { c0 = Color.FromArgb(120, 255, 0); c1 = Color.FromArgb(255, 255, 255); lt = (t - 0.75f) / 0.25f; }

            int R = (int)(c0.R + (c1.R - c0.R) * lt);
            int G = (int)(c0.G + (c1.G - c0.G) * lt);
            int B = (int)(c0.B + (c1.B - c0.B) * lt);

            return Color.FromArgb(R, G, B);
        }

        public static Color RedAuroraColor(float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));




            Color[] stops =
            {
                Color.FromArgb(255, 105, 180),//pink
                Color.FromArgb(255, 165, 0),
                Color.FromArgb(255, 0, 0),//red
                Color.FromArgb(128, 0, 128),
                Color.FromArgb(0, 0, 255),
                Color.FromArgb(173, 216, 230),
                Color.FromArgb(255, 255, 255),
            };

            // Seven stops give six equal segments. Example: t 0.5 gives scaled 3, i 3 and lt 0, so
            // the fourth stop (128, 0, 128) comes out unchanged.
            int segments = stops.Length - 1;
            float scaled = t * segments;
            int i = (int)Math.Floor(scaled);
            float lt = scaled - i;

            // After clamping, only t equal to 1 reaches here; without this return, stops[i + 1]
            // would index past the array.
            if(i >=segments) return stops[segments];

            Color a = stops[i];
            Color b = stops[i + 1];

            int r = (int)(a.R + (b.R - a.R) * lt);
            int g = (int)(a.G + (b.G - a.G) * lt);
            int bc = (int)(a.B + (b.B - a.B) * lt);

            return Color.FromArgb(r, g, bc);
        }
        public static Color PinkAuroraColor(float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));


            //pink aurora color gradient
            Color[] stops =
            {
                Color.FromArgb(255, 0, 255),
                Color.FromArgb(180, 0, 255),
                Color.FromArgb(0, 100, 255),
                Color.FromArgb(0, 255, 200),
                Color.FromArgb(173, 216, 230),
                Color.FromArgb(255, 255, 255),
            };
            // Six stops give five segments. Example: t 0.5 gives i 2 and lt 0.5 between (0, 100,
            // 255) and (0, 255, 200), and 177.5 and 227.5 truncate to (0, 177, 227).
            int segments = stops.Length - 1;
            float scaled = t * segments;
            int i = (int)Math.Floor(scaled);
            float lt = scaled - i;
            if (i >= segments) return stops[segments];
            Color a = stops[i];
            Color b = stops[i + 1];
            int r = (int)(a.R + (b.R - a.R) * lt);
            int g = (int)(a.G + (b.G - a.G) * lt);
            int bc = (int)(a.B + (b.B - a.B) * lt);
            return Color.FromArgb(r, g, bc);

            }
    }
}

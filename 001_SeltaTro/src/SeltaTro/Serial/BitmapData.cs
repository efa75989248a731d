/*
 * Holds an image as one bit per dot, together with its width and height.
 */
using System.Collections;

namespace SeltaTro.Serial
{
    public class BitmapData
    {
        public BitmapData()
        {
        }

        public BitArray Dots { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }
    }
}

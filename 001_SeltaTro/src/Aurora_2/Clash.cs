using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aurora_2
{
    /// <summary>
    /// The flash where two stars hit, or a star hits a sun. Its texture is picked from the two
    /// colours; it shrinks away in about half a second.
    /// </summary>
    public class Clash
    {
        public Clash(Vector2 pos, float size, Color a, Color b)
        {
            Position = pos;
            Scale = size;
            Rotation = (float)(Aurora.rand.NextDouble() * MathHelper.TwoPi);
            ClashTex = Aurora.colorsToClashTex(a, b);
        }

        /// <summary>
        /// Returns false once the flash has shrunk away.
        /// </summary>
        public bool Update()
        {
            Scale *= 0.9f;
            return Scale > 0.05f;
        }

        public Texture2D ClashTex { get; private set; }
        public Vector2 Position { get; private set; }
        public float Rotation { get; private set; }
        public float Scale { get; private set; }
    }
}

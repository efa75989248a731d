using Microsoft.Xna.Framework;

namespace Aurora_2
{
    /// <summary>
    /// The glow around a selected star. The star moves and fades its own highlight; after an
    /// order the old highlight is sent off toward the order target and fades on its way.
    /// </summary>
    public class StarHighlight
    {
        private Vector2 velocity = Vector2.Zero;

        public StarHighlight(Vector2 pos)
        {
            Position = pos;
        }

        /// <summary>
        /// Aims the highlight at target, to get there in the 50 frames it takes to fade.
        /// </summary>
        public void setDirection(Vector2 target)
        {
            velocity = (target - Position) / 50f;
        }

        /// <summary>
        /// Returns false once the highlight has faded out.
        /// </summary>
        public bool Update()
        {
            Position += velocity;
            Alpha -= 0.02f;
            return Alpha > 0;
        }

        public Vector2 Position { get; set; }
        public float Alpha { get; set; }
    }
}

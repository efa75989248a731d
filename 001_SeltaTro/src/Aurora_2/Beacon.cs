using Microsoft.Xna.Framework;

namespace Aurora_2
{
    /// <summary>
    /// Shows an order: a ring that leaves the drag origin, flies to the target while it shrinks
    /// and fades, and is gone in under a second.
    /// </summary>
    public class Beacon
    {
        private Vector2 target;

        public Beacon(Vector2 from, Vector2 to)
        {
            Position = from;
            target = to;
            Alpha = 1;
            Scale = 1;
        }

        /// <summary>
        /// Returns false once the beacon has faded out.
        /// </summary>
        public bool Update()
        {
            Position += (target - Position) * 0.15f;
            Scale += (0.2f - Scale) * 0.05f;
            Alpha -= 0.02f;
            return Alpha > 0;
        }

        public Vector2 Position { get; private set; }
        public float Alpha { get; private set; }
        public float Scale { get; private set; }
    }
}

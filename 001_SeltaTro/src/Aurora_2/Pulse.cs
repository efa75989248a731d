using Microsoft.Xna.Framework;

namespace Aurora_2
{
    /// <summary>
    /// A ring that grows and fades where it was placed. The game draws and updates the pulses
    /// list but never adds one.
    /// </summary>
    public class Pulse
    {
        /// <summary>
        /// Returns false once the ring has faded out.
        /// </summary>
        public bool Update()
        {
            Scale += 0.05f;
            PulseColor *= 0.95f;
            return PulseColor.A > 0;
        }

        public Vector2 Position { get; set; }
        public Color PulseColor { get; set; }
        public float Scale { get; set; }
    }
}

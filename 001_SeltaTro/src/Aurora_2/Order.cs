using Microsoft.Xna.Framework;

namespace Aurora_2
{
    /// <summary>
    /// Where a group of stars is sent: a point, and the sun or seed there if there is one.
    /// Oncomers counts the stars still bound to it.
    /// </summary>
    public class Order
    {
        public Order(Vector2 pos)
        {
            Position = pos;
        }

        public Vector2 Position { get; set; }
        public Sun TargetSun { get; set; }
        public Seed TargetSeed { get; set; }
        public int Oncomers { get; set; }
    }
}

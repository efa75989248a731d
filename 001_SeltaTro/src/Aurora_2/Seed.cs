using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Aurora_2
{
    /// <summary>
    /// A place where a sun can be built. It starts with a neutral (white) owner and 0 growth.
    /// The owner's stars raise Growth; other stars lower it, and at 0 or below the seed changes
    /// hands. At 100 growth Update returns false and the seed fades out, and the game puts a sun
    /// of the owner there. A seed left by a dead sun shows that sun fading away.
    /// </summary>
    public class Seed
    {
        private Vector2 position;
        private float radius;
        private int maxPower;

        public Faction dyingFaction;
        public float dyingScale = 0;
        public float dyingAlpha = 0;
        public float glowAlpha = 0;
        public float alpha = 1;
        public float buildingAlpha = 0;
        public float backgroundHighlightAlpha = 0;
        public float rotation;
        public int stepsFromFront = 1000000;
        public List<Star> toTargetNewSun = new List<Star>();

        public Seed(Vector2 pos, float radius, int maxPower)
            : this(pos, radius, (float)(Aurora.rand.NextDouble() * Math.PI * 2), maxPower)
        {
            dyingAlpha = 0;
            alpha = 1;
        }

        /// <summary>
        /// Used where a sun died: the seed fades in while the dead sun's image fades out.
        /// </summary>
        public Seed(Vector2 pos, float radius, float rotation, int maxPower)
        {
            position = pos;
            this.radius = radius;
            this.rotation = rotation;
            this.maxPower = maxPower;
            MyFaction = new Faction(Color.White);
            dyingFaction = MyFaction;
            dyingAlpha = 1;
            alpha = 0;
        }

        /// <summary>
        /// Returns false once the seed is fully grown; alpha then falls to exactly 0.
        /// </summary>
        public bool Update(long frame)
        {
            rotation += 0.002f;
            rotation %= MathHelper.TwoPi;
            glowAlpha = MathHelper.Clamp(glowAlpha - 0.01f, 0f, 1f);
            dyingAlpha = MathHelper.Clamp(dyingAlpha - 0.01f, 0f, 1f);
            backgroundHighlightAlpha = MathHelper.Clamp(backgroundHighlightAlpha + (Targeted ? 0.1f : -0.1f), 0f, 1f);
            // The owner's sun shows through as the seed grows.
            buildingAlpha += (MathHelper.Clamp(Growth / 100f, 0f, 1f) - buildingAlpha) * 0.1f;

            if (Growth >= 100)
            {
                buildingAlpha = 1;
                alpha = MathHelper.Clamp(alpha - 0.02f, 0f, 1f);
                return false;
            }
            alpha = MathHelper.Clamp(alpha + 0.02f, 0f, 1f);
            return true;
        }

        public Vector2 Position
        {
            get
            {
                return position;
            }
        }
        public float Radius
        {
            get
            {
                return radius;
            }
        }
        public float RadiusSquared
        {
            get
            {
                return radius * radius;
            }
        }
        public int MaxPower
        {
            get
            {
                return maxPower;
            }
        }
        public Vector2 Origin
        {
            get
            {
                return new Vector2(256, 256);
            }
        }
        public float Scale
        {
            get
            {
                return 1f;
            }
        }
        public Faction MyFaction { get; set; }
        public int Growth { get; set; }
        public bool Targeted { get; set; }
    }
}

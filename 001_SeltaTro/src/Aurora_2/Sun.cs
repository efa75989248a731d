using System;
using Microsoft.Xna.Framework;

namespace Aurora_2
{
    /// <summary>
    /// A sun makes stars for its faction, Power of them on every half beat (every eighth beat in
    /// speed mode). Friendly stars heal it up to 100 health and then fill Growth; at 100 growth it
    /// is upgraded, one Power step up to MaxPower. Enemy stars take health, and a sun at 0 health
    /// is dead: Update then returns false. Radius is how far it reaches its neighbours.
    /// </summary>
    public class Sun
    {
        private Vector2 position;
        private float radius;
        private Faction myFaction;
        private float rotation;
        private int maxPower;

        public float backgroundHighlightAlpha = 0;
        public float outerRingDisplayAlpha = 0;
        public int idlenearbyfriendlystrength = 0;
        public int neighboringenemystrength = 0;

        public Sun(Vector2 pos, float radius, Faction f, int maxPower)
            : this(pos, radius, f, (float)(Aurora.rand.NextDouble() * Math.PI * 2), maxPower)
        {
        }

        public Sun(Vector2 pos, float radius, Faction f, float rotation, int maxPower)
        {
            position = pos;
            this.radius = radius;
            myFaction = f;
            this.rotation = rotation;
            this.maxPower = maxPower;
            Scale = ScaleStatic;
        }

        /// <summary>
        /// Returns false once the sun is dead. Otherwise completes an upgrade, makes stars on the
        /// beat and moves the display values toward their targets.
        /// </summary>
        public bool Update(long frame)
        {
            if (Health <= 0)
                return false;

            if (Growth >= NextGrowthCost && Power < MaxPower)
            {
                Power++;
                Growth = 0;
                // An upgrade is a sun-power point on the statistics graph, drawn with the arrow.
                if (!Aurora.endingfinale)
                {
                    if (myFaction.FactionColor == Color.Red || myFaction.FactionColor == Color.Yellow)
                    {
                        Aurora.scoreData.redCurrentSunPower++;
                        if (Aurora.scoreData.redCurrentSunPower > Aurora.scoreData.redPeakSunPower)
                            Aurora.scoreData.redPeakSunPower = Aurora.scoreData.redCurrentSunPower;
                        Aurora.redSunScores.Add(new Vector3(Aurora.beats, Aurora.scoreData.redCurrentSunPower, 1));
                    }
                    else if (myFaction.FactionColor == Color.Green || myFaction.FactionColor == Color.DarkMagenta)
                    {
                        Aurora.scoreData.greenCurrentSunPower++;
                        if (Aurora.scoreData.greenCurrentSunPower > Aurora.scoreData.greenPeakSunPower)
                            Aurora.scoreData.greenPeakSunPower = Aurora.scoreData.greenCurrentSunPower;
                        Aurora.greenSunScores.Add(new Vector3(Aurora.beats, Aurora.scoreData.greenCurrentSunPower, 1));
                    }
                    else
                    {
                        Aurora.scoreData.blueCurrentSunPower++;
                        if (Aurora.scoreData.blueCurrentSunPower > Aurora.scoreData.bluePeakSunPower)
                            Aurora.scoreData.bluePeakSunPower = Aurora.scoreData.blueCurrentSunPower;
                        Aurora.blueSunScores.Add(new Vector3(Aurora.beats, Aurora.scoreData.blueCurrentSunPower, 1));
                    }
                }
            }

            // The same beat that counts a graph sample makes the stars.
            if (Aurora.beatHalf || (Aurora.speedModeOn && Aurora.beatEighth))
            {
                for (int i = 0; i < Power; i++)
                    spawnStar(frame, Aurora.rand.NextDouble() * 2 * Math.PI);
            }

            rotation += 0.002f;
            rotation %= MathHelper.TwoPi;
            Scale += (ScaleStatic - Scale) * 0.05f;

            backgroundHighlightAlpha = Fade(backgroundHighlightAlpha, Targeted, 0.1f);
            outerRingDisplayAlpha = Fade(outerRingDisplayAlpha, true, 0.01f);
            // No health bar at full health, and no growth bar on a sun that can't grow.
            HealthAlpha = Fade(HealthAlpha, Health < MaxHealth, 0.05f);
            GrowthAlpha = Fade(GrowthAlpha, Growth > 0 && Power < MaxPower, 0.05f);

            return true;
        }

        private static float Fade(float alpha, bool up, float step)
        {
            return MathHelper.Clamp(up ? alpha + step : alpha - step, 0f, 1f);
        }

        /// <summary>
        /// Makes one star of this faction at the sun's edge, heading out along angle. Star IDs key
        /// the fight partner lists, so each star takes the next number of starCounter.
        /// </summary>
        public void spawnStar(long frame, double angle)
        {
            Vector2 dir = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            Star star = new Star(position + dir * 256 * ScaleStatic, dir * 2, myFaction, 1, Aurora.starCounter++);
            myFaction.Stars.Add(star);

            if (!Aurora.endingfinale)
            {
                if (myFaction.FactionColor == Color.Red || myFaction.FactionColor == Color.Yellow)
                {
                    Aurora.scoreData.redCurrentStrength++;
                    Aurora.scoreData.redBuiltStrength++;
                    if (Aurora.scoreData.redCurrentStrength > Aurora.scoreData.redPeakStrength)
                        Aurora.scoreData.redPeakStrength = Aurora.scoreData.redCurrentStrength;
                }
                else if (myFaction.FactionColor == Color.Green || myFaction.FactionColor == Color.DarkMagenta)
                {
                    Aurora.scoreData.greenCurrentStrength++;
                    Aurora.scoreData.greenBuiltStrength++;
                    if (Aurora.scoreData.greenCurrentStrength > Aurora.scoreData.greenPeakStrength)
                        Aurora.scoreData.greenPeakStrength = Aurora.scoreData.greenCurrentStrength;
                }
                else
                {
                    Aurora.scoreData.blueCurrentStrength++;
                    Aurora.scoreData.blueBuiltStrength++;
                    if (Aurora.scoreData.blueCurrentStrength > Aurora.scoreData.bluePeakStrength)
                        Aurora.scoreData.bluePeakStrength = Aurora.scoreData.blueCurrentStrength;
                }
            }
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
        public int MaxHealth
        {
            get
            {
                return 100;
            }
        }
        /// <summary>
        /// Growth needed for the next upgrade; the growth bar is 100 points long.
        /// </summary>
        public int NextGrowthCost
        {
            get
            {
                return 100;
            }
        }
        public Faction MyFaction
        {
            get
            {
                return myFaction;
            }
        }
        public float Rotation
        {
            get
            {
                return rotation;
            }
        }
        public Vector2 Origin
        {
            get
            {
                return new Vector2(256, 256);
            }
        }
        /// <summary>
        /// Drawn size of the sun body: 0.4 at power 1, larger with each upgrade. Scale eases
        /// toward it.
        /// </summary>
        public float ScaleStatic
        {
            get
            {
                return 0.4f + 0.1f * (Power - 1);
            }
        }
        public int Power { get; set; } = 1;
        public int Health { get; set; } = 100;
        public int Growth { get; set; }
        public bool Targeted { get; set; }
        public int DistanceFromEnemySun { get; set; } = 1000000;
        public float Scale { get; private set; }
        public float HealthAlpha { get; private set; }
        public float GrowthAlpha { get; private set; }
    }
}

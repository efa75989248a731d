using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Aurora_2
{
    /// <summary>
    /// One side of a match: its suns, its stars and its own collision grid. The computer factions
    /// read Strategy and CautiousRating; nothing changes them, so every faction plays the Regular
    /// strategy with a caution of 20.
    /// </summary>
    public class Faction
    {
        private Color factionColor;
        private List<Sun> suns = new List<Sun>();
        private List<Star> stars = new List<Star>();

        public LinkedList<Star>[,] CDGrid;
        public AiStrategy Strategy = AiStrategy.Regular;
        public int CautiousRating = 20;

        public Faction(Color color)
        {
            factionColor = color;
        }

        /// <summary>
        /// Colour-blind palette: red and yellow swap, green and dark magenta swap, blue stays.
        /// These are the colours the texture pickers know.
        /// </summary>
        public void switchColor()
        {
            if (factionColor == Color.Red)
                factionColor = Color.Yellow;
            else if (factionColor == Color.Yellow)
                factionColor = Color.Red;
            else if (factionColor == Color.Green)
                factionColor = Color.DarkMagenta;
            else if (factionColor == Color.DarkMagenta)
                factionColor = Color.Green;
        }

        public Color FactionColor
        {
            get
            {
                return factionColor;
            }
        }
        /// <summary>
        /// A lighter tint of the faction colour, for glows, highlights and beacons.
        /// </summary>
        public Color FactionColorBright
        {
            get
            {
                return Color.Lerp(factionColor, Color.White, 0.5f);
            }
        }
        public List<Sun> Suns
        {
            get
            {
                return suns;
            }
        }
        public List<Star> Stars
        {
            get
            {
                return stars;
            }
            set
            {
                stars = value;
            }
        }
    }
}

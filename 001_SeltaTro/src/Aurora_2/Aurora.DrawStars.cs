/*
 * Declares the menu and AI strategy enums, a per-faction score struct, and the static fields the
 * partial Aurora game class shares for grid, input, camera, transitions, music beats and live game
 * objects. DrawStars reads the factions list and draws every living star in two passes: first the
 * highlight glows whose alpha is above zero, then the star sprites. Both passes rely on
 * toScreenVector, colorToStarTex and the current zoom, so camera state must be updated before
 * drawing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace Aurora_2
{
    //===============================================
    //Enum types
    public enum MenuState
    {
        Playing,
        Title,
        Credits,
        Exiting,
        EasyMenu,
        MediumMenu,
        HardMenu,
        ImpossibleMenu
    }
    public enum AiStrategy
    {
        Winning,
        Regular,
        Losing,
        Aggressive
    }
    //===============================================
    //Structs
    public struct StatData
    {
        /// <summary>
        /// Each statistic is kept three times, once per faction colour (blue, green, red), as
        /// current, built and peak values for strength and sun power.
        /// </summary>
        public int blueCurrentStrength;
        public int greenCurrentStrength;
        public int redCurrentStrength;
        public int blueBuiltStrength;
        public int greenBuiltStrength;
        public int redBuiltStrength;
        public int bluePeakStrength;
        public int greenPeakStrength;
        public int redPeakStrength;
        public int blueCurrentSunPower;
        public int greenCurrentSunPower;
        public int redCurrentSunPower;
        public int blueBuiltSunPower;
        public int greenBuiltSunPower;
        public int redBuiltSunPower;
        public int bluePeakSunPower;
        public int greenPeakSunPower;
        public int redPeakSunPower;
        public double levelTime;
        public double blueDefeated;
        public double greenDefeated;
        public double redDefeated;
    }
    public partial class Aurora : Microsoft.Xna.Framework.Game
    {
        //Grid
        public static double totalGridSize = 0;
        public static int numGridSquares = 0;
        public static int gridSquareSize = 250;
        public static int starsSuckedIn;
        public static int beats = 0;
        public static bool speedModeOn = false;
		public static bool speedModeEnabled = false;
        //random number generator
        public static System.Random rand = new Random();
        /// <summary>
        /// A mouse snapshot is taken once when the class is first initialised, so it holds a valid
        /// value before any frame refreshes it.
        /// </summary>
        public static MouseState mouse = Mouse.GetState();
        public static Vector2 orderSource = Vector2.Zero;
        public static bool leftReleased = false;
        public static bool rightReleased = false;
        public static bool leftPressed = false;
        public static bool rightPressed = false;
        public static bool mouseHeldDown = false;
        public static Vector2 cursorPos = Vector2.Zero;
        public static bool endingfinale = false;
        public static int endingcountdown = 0;
        public static bool gamePaused = false;

        //win screen data
        public static List<Vector3> blueSunScores = new List<Vector3>();
        public static List<Vector3> greenSunScores = new List<Vector3>();
        public static List<Vector3> redSunScores = new List<Vector3>();
        public static StatData scoreData = new StatData();

        public static bool titleBumped = false;
        //this bool check if state changing is in process or not
        public static bool stateChanging = true;
        /// <summary>
        /// Starts as Title, the same as menuState, while stateChanging starts true, so the game
        /// opens in the middle of a transition to the title screen.
        /// </summary>
        public static MenuState newState = MenuState.Title;

        //this int measures how zoom/fade times (how many seconds) on transitioning between menus
        public static int transitionUp = 1;
        public static int transitionDown = 50;
        public static int transitionHold = 10;
        /// <summary>
        /// Each countdown starts at its matching duration above (Down 50, Hold 10), except the up
        /// countdown, which starts at 0.
        /// </summary>
        public static int transitionCountdownUp = 0;
        public static int transitionCountdownDown = 50;
        public static int transitionCountdownHold = 10;

        public static MenuState menuState = MenuState.Title;

        public static long frame = 0;
        public static long starCounter = 0;
        public static int Xresolution = 1440;
        public static int Yresolution = 960;
        public static float mouseSelectionRadius = 120;
        /// <summary>
        /// zoom is the current value and zoomTarget the value it moves toward; minZoom and maxZoom
        /// below give the allowed range 1 to 12.
        /// </summary>
        public static double zoom = 1;
        public static double zoomTarget = 1;
        public static double maxZoomSpeed = 0.2;
        public static double zoomSpeed = 0.2;
        public static Vector2 centerTarget = new Vector2(0, 0);
        public static double centerSpeed = 0.1;
        //this governs how close in players can zoom at maximum
        public static double maxZoom = 12;
        //this governs how far out players can zoom at maximum
        public static double minZoom = 1;
        public static float maxViewRadius = 6250f;
        public static Vector2 center = new Vector2(0, 0);

		/// <summary>
		/// One flag per note length, from whole beats down to sixteenths.
		/// </summary>
		public static bool beatFull = false;
        public static bool beatHalf = false;
        public static bool beatQuarter = false;
		public static bool beatEighth = false;
        public static bool beatSixteenth = false;
		public static bool sunSoundStarting = false;
		public static bool sunGrowSoundStarting = false;
		public static bool sunHitSoundStarting = false;
		public static bool starSoundStarting = false;
		
        public static float zoomVolumeCoefficient = 1;
		
		public static int currentSixteenthNum = 0;

		public static List<SoundEffect[]> battleSequences = new List<SoundEffect[]>();
		public static List<SoundEffect[]> winningSequences = new List<SoundEffect[]>();
		public static List<SoundEffect[]> losingSequences = new List<SoundEffect[]>();

		public static List<Faction> factions = new List<Faction>();
		public static List<Clash> clashes = new List<Clash>();
		public static List<Pulse> pulses = new List<Pulse>();
		public static List<Beacon> beacons = new List<Beacon>();
		public static List<StarHighlight> starHighlights = new List<StarHighlight>();
		public static List<Seed> seeds = new List<Seed>();

		public static float backgroundFlashAlpha = 0f;

        //the function for drawing everything associated with a star.
        public void DrawStars()
        {
            foreach (Faction f in factions)
            {
                foreach (Star s in f.Stars)
                {
                    // A highlight with alpha 0 would be invisible, so it is skipped along with
                    // stars of dead or removed factions' dead stars.
                    if (!s.dead && s.Highlight.Alpha > 0f)
                    {
                        // The scale is Power * 1.5 / zoom * zoom^0.25, which is Power * 1.5 *
                        // zoom^-0.75, so the glow shrinks more slowly than the camera zooms in;
                        // for example Power 2 gives scale 3 at zoom 1 and 0.375 at zoom 16.
                        spriteBatch.Draw(tStarHighlight, toScreenVector(s.Position), null, f.FactionColorBright * s.Highlight.Alpha, 0f, new Vector2(32, 32), s.Power * 1.5f / (float)zoom * (float)Math.Pow(zoom, .25), SpriteEffects.None, 0f);
                    }
                }
            }
			//this is just to fix a bug where the larger star's sprite would 
            //draw over the lighten star's super glow
            foreach (Faction f in factions)
            {
                foreach (Star s in f.Stars)
                {
                    if (!s.dead)
                    {
                        // Above zoom 6 the sprite scale is frozen at its zoom-6 value, so stars
                        // stop shrinking as the player zooms further in; both branches agree at
                        // exactly 6.
                        if (zoom > 6)
                        {
                            // Scale Power / 6, for example Power 3 gives 0.5 at zoom 8 or 12, the
                            // same as Power 3 at zoom 6 in the other branch.
                            spriteBatch.Draw(colorToStarTex(f.FactionColor), toScreenVector(s.Position), null, Color.White, s.Rotation, s.Origin, s.Power * 1.0f / 6.0f, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            // Scale Power / zoom, so at zoom 1 a star draws at its full Power and
                            // at zoom 3 a star of Power 3 draws at scale 1.
                            spriteBatch.Draw(colorToStarTex(f.FactionColor), toScreenVector(s.Position), null, Color.White, s.Rotation, s.Origin, s.Power * 1f / (float)zoom, SpriteEffects.None, 0f);
                        }
                    }
                }
            }
        }
    }
}

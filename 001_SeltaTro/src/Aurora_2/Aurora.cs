/*
 * Sets up the display, loads and saves the player's scores and settings, and builds the starting
 * layout of three levels for the Aurora game. The constructor first tries fullscreen at the
 * desktop resolution and falls back to a 1280x800 window; either way it fills the static
 * resolution and resOffset that other code reads. Initialize reads two binary files in Content, or
 * creates them with zeroed records, and saveHighScores writes both back in the same field order,
 * so the two methods must change together. Each level loader replaces factions, seeds and the
 * static player, then rebuilds the per-faction collision grid, then spawns stars and resets
 * scoreData, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Aurora_2
{
    public partial class Aurora : Game
    {
        /// <summary>
        /// Tries fullscreen at the desktop mode first; only a NoSuitableGraphicsDeviceException
        /// moves on to the windowed attempt, and any other exception is rethrown.
        /// </summary>
        public Aurora()
        {
            try
            {
                graphics = new GraphicsDeviceManager(this);
                Content.RootDirectory = "Content";

                // Using the adapter's current desktop mode lets the fullscreen back buffer match
                // the monitor's native size.
                DisplayMode display = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

                Xresolution = display.Width;
                Yresolution = display.Height;

                graphics.PreferredBackBufferWidth = Xresolution;
                graphics.PreferredBackBufferHeight = Yresolution;

                // resOffset is the screen centre, computed with integer division before
                // conversion, so 1366x768 gives (683, 384).
                resOffset = new Vector2(Xresolution / 2, Yresolution / 2);

                resolution = new Vector2(Xresolution, Yresolution);

                // ApplyChanges is where device creation can fail, which sends control to the
                // windowed fallback below.
                graphics.IsFullScreen = true;
                graphics.ApplyChanges();
            }
            catch (NoSuitableGraphicsDeviceException)
            {
                try
                {
                    // The fallback uses a fixed 1280x800 window, so resOffset becomes (640, 400)
                    // whatever the monitor size is.
                    Xresolution = 1280;
                    Yresolution = 800;
                    graphics.PreferredBackBufferWidth = Xresolution;
                    graphics.PreferredBackBufferHeight = Yresolution;

                    resOffset = new Vector2(Xresolution / 2, Yresolution / 2);

                    resolution = new Vector2(Xresolution, Yresolution);

                    graphics.IsFullScreen = false;
                    graphics.ApplyChanges();
                }
                catch (NoSuitableGraphicsDeviceException)
                {

                    // If the windowed attempt also fails, a message box is the only response and
                    // construction carries on to the lines below.
                    MessageBox.Show("NoSuitableGraphicsDeviceException\n\n-----\n\nIf you are using a dual monitor setup, try running the game from the primary monitor.\n\nOtherwise, please contact the developer with this error message at developer@mail.example");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            catch (Exception e) { throw e; }

            // The system cursor is hidden for the whole game.
            IsMouseVisible = false;


            // The 12000d literal forces double division; the limit shrinks as screens grow taller,
            // e.g. 12000 / 1080 ≈ 11.1 and 12000 / 800 = 15.
            maxZoom = 12000d / Yresolution;
        }

        /// <summary>
        /// Resets the back buffer and the shared resolution fields from the current desktop mode,
        /// the same values the constructor's first attempt uses.
        /// </summary>
        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            DisplayMode display = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            graphics.PreferredBackBufferHeight = display.Height;
            graphics.PreferredBackBufferWidth = display.Width;

            Xresolution = display.Width;
            Yresolution = display.Height;

            resOffset = new Vector2(Xresolution / 2, Yresolution / 2);

            resolution = new Vector2(Xresolution, Yresolution);
        }

        /// <summary>
        /// Runs before the base call so scores and settings are in memory before content loading
        /// and the first update.
        /// </summary>
        protected override void Initialize()
        {
            // menuFaction gets one sun at the origin with a 0f second argument, unlike the 3500
            // used by the level loaders.
            menuFaction.Suns.Add(new Sun(Vector2.Zero, 0f, menuFaction, 1));
            // Sizes the grid for a 6000 view radius: 6000 * 2 + 6000 = 18000 world units per side.
            ResetCDGrid(6000);


            //open highscore file
            string scorePath = "Content\\aurorascores.data";
            string scorePath2 = "Content\\aurorascores2.data";
            string speedPath = "Content\\SpeedModeEnabled";

            try
            {
                // Speed mode is unlocked by the marker file's existence alone; its contents are
                // never read.
                speedModeEnabled = File.Exists(speedPath);

                
                // The second file holds slots 15–17, each an Int32 score then a one-byte bool, 3 ×
                // 5 = 15 bytes in all.
                if (File.Exists(scorePath2))
                {
                    FileStream scoreFile = File.Open(scorePath2, FileMode.Open, FileAccess.Read);
                    BinaryReader reader = new BinaryReader(scoreFile);

                    for (int i = 15; i < 18; i++)
                    {
                        highscores[i] = reader.ReadInt32();
                        beaten[i] = reader.ReadBoolean();
                    }

                    reader.Close();
                    scoreFile.Close();
                }
                else
                {

                    // When the file is missing it is created with zeroed records in the same
                    // layout the read branch expects, and the in-memory slots are zeroed to match.
                    FileStream scoreFile = File.Create(scorePath2);
                    BinaryWriter writer = new BinaryWriter(scoreFile);

                    for (int i = 15; i < 18; i++)
                    {
                        writer.Write(0);
                        highscores[i] = 0;

                        writer.Write(false);
                        beaten[i] = false;

                    }

                    writer.Close();
                    scoreFile.Close();

                }

                
                // Main file layout, in order: menuHintsShown, lastSelectedMenu as Int32,
                // speedModeOn, selection radius as Int32, numGamesWon, then 15 score and beaten
                // records, 92 bytes in total.
                if (File.Exists(scorePath))
                {
                    FileStream scoreFile = File.Open(scorePath, FileMode.Open, FileAccess.Read);
                    BinaryReader reader = new BinaryReader(scoreFile);

                    menuHintsShown = reader.ReadInt32();
                    lastSelectedMenu = (MenuState)reader.ReadInt32();
                    speedModeOn = reader.ReadBoolean();
                    // The radius is stored as a whole number, so any fraction set at runtime is
                    // dropped across a save and reload.
                    mouseSelectionRadius = (float)reader.ReadInt32();
                    numGamesWon = reader.ReadInt32();
                    // Twenty or more recorded wins unlock speed mode even without the marker file.
                    if (numGamesWon >= 20)
                        speedModeEnabled = true;


                    for (int i = 0; i < 15; i++)
                    {
                        highscores[i] = reader.ReadInt32();
                        beaten[i] = reader.ReadBoolean();
                    }

                    reader.Close();
                    scoreFile.Close();
                }
                else
                {
                    // The new file records the current field values for hints and last menu, false
                    // for speed mode, a 120 radius and zero wins. The in-memory radius and win
                    // count are set to the same values.
                    FileStream scoreFile = File.Create(scorePath);
                    BinaryWriter writer = new BinaryWriter(scoreFile);

                    writer.Write(menuHintsShown);
                    writer.Write((int)lastSelectedMenu);
                    writer.Write(false);
                    writer.Write(120);
                    writer.Write(0);
                    numGamesWon = 0;
                    mouseSelectionRadius = 120f;

                    for (int i = 0; i < 15; i++)
                    {
                        writer.Write(0);
                        highscores[i] = 0;

                        writer.Write(false);
                        beaten[i] = false;

                    }

                    writer.Close();
                    scoreFile.Close();

                }

            }
            catch
            {
                // Any failure, such as a truncated file ending mid-record, is only logged. Values
                // already read stay in the fields and the rest keep their previous values.
                System.Console.WriteLine("Highscore File Load Error");
            }
            

            base.Initialize();
        }

        /// <summary>
        /// Rewrites both score files from scratch with File.Create, using exactly the field order
        /// Initialize reads, so a new field has to be added to both methods in the same position.
        /// </summary>
        void saveHighScores()
        {
            string scorePath = "Content\\aurorascores.data";
            string scorePath2 = "Content\\aurorascores2.data";
            string speedPath = "Content\\SpeedModeEnabled";
            
            try
            {
                FileStream scoreFile2 = File.Create(scorePath2);
                BinaryWriter writer2 = new BinaryWriter(scoreFile2);

                for (int i = 15; i < 18; i++)
                {
                    writer2.Write(highscores[i]);
                    writer2.Write(beaten[i]);
                }

                writer2.Close();
                scoreFile2.Close();

                // Once wins reach 20 the marker file is written, so the unlock still holds if the
                // main score file is later deleted or reset.
                if (numGamesWon >= 20)
                {
                    FileStream markerFile = File.Create(speedPath);
                    StreamWriter sw = new StreamWriter(markerFile);

                    // Only the file's existence matters to Initialize; this text is never read
                    // back.
                    sw.WriteLine("What are you doing poking around here? How silly. Thanks for playing my game, though.");

                    sw.Close();
                    markerFile.Close();
                }

                // The main file is written after the second file and the marker. A failure here
                // leaves those earlier files already updated.
                FileStream scoreFile = File.Create(scorePath);
                BinaryWriter writer = new BinaryWriter(scoreFile);

                writer.Write(menuHintsShown);
                writer.Write((int)lastSelectedMenu);
                writer.Write(speedModeOn);
                // Truncated to an int to match the Int32 that Initialize reads back as a float.
                writer.Write((int)mouseSelectionRadius);
                writer.Write(numGamesWon);

                for (int i = 0; i < 15; i++)
                {
                    writer.Write(highscores[i]);
                    writer.Write(beaten[i]);
                }

                writer.Close();
                scoreFile.Close();
            }
            catch
            {
                // Save failures are only logged to the console, and the game keeps its in-memory
                // scores.
                System.Console.WriteLine("Highscore File Save Error");
            }
        }

        #region Variables n' Stuff
        #region Graphics/Sounds
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        private Texture2D tStarWhite, tStarBlue, tStarRed, tStarGreen,
            tSunBlue, tSunRed, tSunGreen, tStarRedcb, tStarGreencb, tSunRedcb, tSunGreencb,
            tSunHighlight, tStarHighlight, tSeed,
            tPulse, tSelectionArea, tSelectionAreaBold, tWhiteSun, tPixel, tBeacon, tTwinkle, tSunRing,
            tPauseText, tHint1, tHint2, tHint3, tSunburst, tDot, tGraphOutline,
            tBlueSunIcon, tRedSunIcon, tGreenSunIcon, tArrowIcon, tPlusIcon, tCrossIcon;
        /// <summary>
        /// These four clash textures are static, so every Aurora instance shares them.
        /// </summary>
        private static Texture2D tClash, tCyanClash, tMagentaClash, tYellowClash;
        /// <summary>
        /// The effects are public and static, so other classes can reach them without an Aurora
        /// reference.
        /// </summary>
        public static SoundEffect sSunDeath, sSunUpgrade, sHealSun, sHitSun, sBassPulse,
            c1, d1, e1, f1, g1, a2, b2, c2, c2s, d2, e2, f2, g2, a3, b3, c3,
            d1s, g1s, a2s, d2s;

		public static SoundEffect currentSixteenth;

        private SoundEffect[] currentBattleSequence;

        private List<Song> backgroundSongs = new List<Song>();

        private bool colorBlindMode = false;

        private Song rooftop1, rooftop2, rooftop3, rooftop4, rooftop5, rooftop7, rooftop8, rooftop9;

        private bool speedModeJustUnlocked = false;

        #endregion

        #region Game logic
        /// <summary>
        /// Written by the constructor and by graphics_PreparingDeviceSettings; resOffset is always
        /// half of resolution.
        /// </summary>
        public static Vector2 resolution, resOffset;

        private int menuHintsShown = 0;

        private double timeGameStarted = 0;
        /// <summary>
        /// Loaded from and saved to the main score file; at 20 or more it unlocks speed mode.
        /// </summary>
        private int numGamesWon = 0;

        private double cursorIdleTime = 0;

        private double elapsedSeconds = 0;
        private double elapsedOffset = 0;
        private double beatPortion = 0;
        private double halfPortion = 0;
        private double quarterPortion = 0;
        private double eighthPortion = 0;
        private double sixteenthPortion = 0;
        private double beatSeconds = 2.0;

		private int currentLevel = 0;

        private float scoreDisplayAlpha = 0;
        private float pauseDisplayAlpha = 0;

        //the general Faction variable for the player
        public static Faction player;

        #endregion

        #region Testing and Debug
        SpriteFont testfont, oratorfont, oratorfont2, hintfont;

        #endregion

        #region Main Menu
        private double hintTimer = 0;
        private int hintStage = 0;
        private string currentMenuHint = "";
        private float hintColor = 0;

        bool hint1done = false, hint2done = false;

        Texture2D currentHint;

        private MenuState lastSelectedMenu = MenuState.EasyMenu;
        private float speedmodeBackgroundAlpha = 0;
        private float clickToContinueAlpha = 0;
        private float stateTransitionAlpha = 0;
        private Color stateTransitionColor = Color.Black;

        /// <summary>
        /// Used only for the menu backdrop; Initialize gives it a single sun at the origin.
        /// </summary>
        private Faction menuFaction = new Faction(Color.Blue);
        private List<Star> mainMenuStars = new List<Star>();
        private List<string> MenuHints = new List<string>();

        Texture2D menuTitleTex, menuTitleEdgeFade,
            levelTriangleTex, levelCircleTex, 
            levelGridTex, level3ringsTex, levelArmsTex, 
            levelBallTex, levelBrawlTex, levelDartTex, levelHubTex,
            levelLineTex, levelRayTex, levelRocketTex, levelSTex,
            levelStarTex, levelXTex, levelSelectOutlineTex,
            menuCreditsTextTex, menuExitTextTex,
            menuCreditsTex, menuButton, tMenuCheckmark;
        #endregion

        #region mouse/keyboard input
        /// <summary>
        /// These input states are captured by field initializers when the game object is
        /// constructed, before any update runs.
        /// </summary>
        MouseState newMouseState = Mouse.GetState();

        KeyboardState keyboardState = Keyboard.GetState();

        /// <summary>
        /// Starting wheel value, so scrolling can be measured as a change from this baseline.
        /// </summary>
        int scrollValue = Mouse.GetState().ScrollWheelValue;

        double orderZoom = 1;
        bool hintsOn = true;

        float cursorScale = 1, cursorAlpha = 1;
        #endregion

        //place to store win highscores in the stats

        List<int> greenScores = new List<int>();
        List<int> blueScores = new List<int>();
        List<int> redScores = new List<int>();

        List<Vector2> greenDisplayScores = new List<Vector2>();
        List<Vector2> blueDisplayScores = new List<Vector2>();
        List<Vector2> redDisplayScores = new List<Vector2>();

        /// <summary>
        /// Slots 0–14 are stored in aurorascores.data and 15–17 in aurorascores2.data; beaten is a
        /// parallel array with the same indices.
        /// </summary>
        int[] highscores = new int[18];
        bool[] beaten = new bool[18];

        #region Misc
        double resolutionMenuScaleAdjustment = 0;
        #endregion
        #endregion

        #region xna front end functions

        #region Initialization Stuff

        /// <summary>
        /// Gives every faction in the current factions list a fresh, empty grid, so any stars
        /// already filed in an old grid are dropped. Level loaders therefore call it after filling
        /// factions and before spawning stars. For a radius of 5000, totalGridSize is 16000 and the
        /// square count per side is 16000 / gridSquareSize, truncated.
        /// </summary>
        private void ResetCDGrid(float newMaxViewRadius)
        {
            maxViewRadius = newMaxViewRadius;
            totalGridSize = maxViewRadius * 2 + 6000;
            numGridSquares = (int)(totalGridSize / gridSquareSize);

            foreach (Faction f in factions)
            {
                f.CDGrid = new LinkedList<Star>[numGridSquares, numGridSquares];

                for (int x = 0; x < numGridSquares; x++)
                {
                    for (int y = 0; y < numGridSquares; y++)
                    {
                        f.CDGrid[x, y] = new LinkedList<Star>();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a three-armed Y. Each arm starts 1250 units from the origin, has a seed there, a
        /// sun at 3750 and a seed at 6250, and the arms point at -150°, -30° and 90°.
        /// </summary>
        private void LoadYLevel()
        {
            currentLevel = 0;
            scoreDisplayAlpha = 0;
            //Loads the scoreData properly
            scoreData = new StatData();
			
			factions = new List<Faction>();
            seeds = new List<Seed>();
			// player is static, so reassigning it here is how the rest of the game sees the new
			// level's blue faction.
			player = new Faction(Color.Blue);

			Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            seeds.Add(new Seed(new Vector2(-1083, -625), 3500, 2));
            player.Suns.Add(new Sun(new Vector2(-3248, -1875), 3500, player, 2));
            seeds.Add(new Seed(new Vector2(-5413, -3125), 3500, 3));

            seeds.Add(new Seed(new Vector2(1083, -625), 3500, 2));
            red.Suns.Add(new Sun(new Vector2(3248, -1875), 3500, red, 2));
            seeds.Add(new Seed(new Vector2(5413, -3125), 3500, 3));

            seeds.Add(new Seed(new Vector2(0, 1250), 3500, 2));
            green.Suns.Add(new Sun(new Vector2(0, 3750), 3500, green, 2));
            seeds.Add(new Seed(new Vector2(0, 6250), 3500, 3));
            
            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            // Colours are switched before stars are spawned.
            if (colorBlindMode)
            {
                foreach (Faction f in factions)
                {
                    f.switchColor();
                }
            }
            
            // 6250 matches the distance of the outermost seeds, so the grid covers every placed
            // object.
            ResetCDGrid(6250);

            foreach (Faction f in factions)
            {
                foreach (Sun s in f.Suns)
                {
                    // Each starting sun gets 100 stars at random angles in [0, 2π), using the
                    // current frame value.
                    for (int i = 0; i < 100; i++)
                        s.spawnStar(frame, rand.NextDouble() * 2 * Math.PI);
                }
            }

            // Each faction starts with exactly one sun and 100 stars, which is why every starting
            // strength is 100.
            scoreData.blueCurrentStrength = 100;
            scoreData.redCurrentStrength = 100;
            scoreData.greenCurrentStrength = 100;

            scoreData.blueCurrentSunPower = 1;
            scoreData.redCurrentSunPower = 1;
            scoreData.greenCurrentSunPower = 1;

            scoreData.bluePeakSunPower = 1;
            scoreData.redPeakSunPower = 1;
            scoreData.greenPeakSunPower = 1;

            scoreData.blueBuiltStrength = 0;
            scoreData.redBuiltStrength = 0;
            scoreData.greenBuiltStrength = 0;

            scoreData.redDefeated = 0;
            scoreData.greenDefeated = 0;
            scoreData.blueDefeated = 0;
        }
        /// <summary>
        /// Places 12 points every 30° on a circle of radius 4500. Suns sit at 90°, 210° and 330°,
        /// each 120° from the next, and the seeds in between alternate 1 and 2 in their last
        /// argument.
        /// </summary>
        private void LoadCircleLevel()
        {
            currentLevel = 1;
            scoreDisplayAlpha = 0;
            //Loads the scoreData properly
            scoreData = new StatData();

            factions = new List<Faction>();
            seeds = new List<Seed>();
            player = new Faction(Color.Blue);

            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            

            seeds.Add(new Seed((new Vector2((float)Math.Cos(0), (float)Math.Sin(0))) * 4500, 3500, 1));
            seeds.Add(new Seed((new Vector2((float)Math.Cos(Math.PI / 6), (float)Math.Sin(Math.PI / 6))) * 4500, 3500, 2));
            seeds.Add(new Seed((new Vector2((float)Math.Cos(Math.PI / 3), (float)Math.Sin(Math.PI / 3))) * 4500, 3500, 1));
            player.Suns.Add(new Sun((new Vector2((float)Math.Cos(Math.PI / 2), (float)Math.Sin(Math.PI / 2))) * 4500, 3500, player, 3));
            seeds.Add(new Seed((new Vector2((float)Math.Cos(2 * Math.PI / 3), (float)Math.Sin(2 * Math.PI / 3))) * 4500, 3500, 1));
            seeds.Add(new Seed((new Vector2((float)Math.Cos(5 * Math.PI / 6), (float)Math.Sin(5 * Math.PI / 6))) * 4500, 3500, 2));
            seeds.Add(new Seed((new Vector2((float)Math.Cos(Math.PI), (float)Math.Sin(Math.PI))) * 4500, 3500, 1));
            red.Suns.Add(new Sun((new Vector2((float)Math.Cos(7 * Math.PI / 6), (float)Math.Sin(7 * Math.PI / 6))) * 4500, 3500, red, 3));  
            seeds.Add(new Seed((new Vector2((float)Math.Cos(4 * Math.PI / 3), (float)Math.Sin(4 * Math.PI / 3))) * 4500, 3500, 1));
            seeds.Add(new Seed((new Vector2((float)Math.Cos(3 * Math.PI / 2), (float)Math.Sin(3 * Math.PI / 2))) * 4500, 3500, 2));
            seeds.Add(new Seed((new Vector2((float)Math.Cos(5 * Math.PI / 3), (float)Math.Sin(5 * Math.PI / 3))) * 4500, 3500, 1));
            green.Suns.Add(new Sun((new Vector2((float)Math.Cos(11 * Math.PI / 6), (float)Math.Sin(11 * Math.PI / 6))) * 4500, 3500, green, 3));

            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
            {
                foreach (Faction f in factions)
                {
                    f.switchColor();
                }
            }

            // A 5000 view radius leaves a 500-unit margin beyond the 4500 ring.
            ResetCDGrid(5000);

            foreach (Faction f in factions)
            {
                foreach (Sun s in f.Suns)
                {

                    for (int i = 0; i < 100; i++)
                        s.spawnStar(frame, rand.NextDouble() * 2 * Math.PI);
                }
            }

            scoreData.blueCurrentStrength = 100;
            scoreData.redCurrentStrength = 100;
            scoreData.greenCurrentStrength = 100;

            scoreData.blueCurrentSunPower = 1;
            scoreData.redCurrentSunPower = 1;
            scoreData.greenCurrentSunPower = 1;

            scoreData.bluePeakSunPower = 1;
            scoreData.redPeakSunPower = 1;
            scoreData.greenPeakSunPower = 1;

            scoreData.blueBuiltStrength = 0;
            scoreData.redBuiltStrength = 0;
            scoreData.greenBuiltStrength = 0;

            scoreData.redDefeated = 0;
            scoreData.greenDefeated = 0;
            scoreData.blueDefeated = 0;
        }

        /// <summary>
        /// Lays out a triangular lattice of ten points scaled by 2500, with rows of 4, 3, 2 and 1
        /// at y = -1.3, -0.433, 0.433 and 1.3. The three suns take the corners, and the centre seed
        /// at (0, -0.433) gets 3 in its last argument.
        /// </summary>
        private void LoadTriangleLevel()
        {
            currentLevel = 2;
            scoreDisplayAlpha = 0;
            //Loads the scoreData properly
            scoreData = new StatData();
            
            factions = new List<Faction>();
            seeds = new List<Seed>();
            player = new Faction(Color.Blue);

            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);



            // Scaled, the player's corner is (-3750, -3250), about 4962 units from the origin.
            player.Suns.Add(new Sun((new Vector2(-1.5f, -1.3f)) * 2500, 3500, player, 2));
            seeds.Add(new Seed((new Vector2(-.5f, -1.3f)) * 2500, 3500, 1));
            seeds.Add(new Seed((new Vector2(.5f, -1.3f)) * 2500, 3500, 1));
            red.Suns.Add(new Sun((new Vector2(1.5f, -1.3f)) * 2500, 3500, red, 2));
            seeds.Add(new Seed((new Vector2(-1f, -.433f)) * 2500, 3500, 1));
            seeds.Add(new Seed((new Vector2(0, -.433f)) * 2500, 3500, 3));
            seeds.Add(new Seed((new Vector2(1, -.433f)) * 2500, 3500, 1));
            seeds.Add(new Seed((new Vector2(-.5f, .433f)) * 2500, 3500, 1));
            seeds.Add(new Seed((new Vector2(.5f, .433f)) * 2500, 3500, 1));
            green.Suns.Add(new Sun((new Vector2(0, 1.3f)) * 2500, 3500, green, 2));

            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
            {
                foreach (Faction f in factions)
                {
                    f.switchColor();
                }
            }

            // A 5000 radius just covers the farthest corners, which are about 4962 units out.
            ResetCDGrid(5000);


            foreach (Faction f in factions)
            {
                foreach (Sun s in f.Suns)
                {

                    for (int i = 0; i < 100; i++)
                        s.spawnStar(frame, rand.NextDouble() * 2 * Math.PI);
                }
            }

            // Starting strength is 100 because each faction starts with one sun that spawned 100
            // stars.
            scoreData.blueCurrentStrength = 100;
            scoreData.redCurrentStrength = 100;
            scoreData.greenCurrentStrength = 100;

            scoreData.blueCurrentSunPower = 1;
            scoreData.redCurrentSunPower = 1;
            scoreData.greenCurrentSunPower = 1;

            scoreData.bluePeakSunPower = 1;
            scoreData.redPeakSunPower = 1;
            scoreData.greenPeakSunPower = 1;

            scoreData.blueBuiltStrength = 0;
            scoreData.redBuiltStrength = 0;
            scoreData.greenBuiltStrength = 0;

            scoreData.redDefeated = 0;
            scoreData.greenDefeated = 0;
            scoreData.blueDefeated = 0;
        }
        #endregion
        #endregion
    }
}

/*
 * Loads the textures, sounds, songs and fonts that the rest of the game reads from shared fields,
 * and prepares the main-menu star animation. LoadContent fills those fields, builds the note
 * sequences and the background playlist, and then calls setupMenuStarTargets. That call has to
 * come after the title, level-outline, credits and exit textures are loaded, because it may sample
 * their pixels. setupMenuStarTargets builds the menu faction's collision grid and creates 950
 * menu-faction stars and 500 main-menu stars. Their target points are either read from a cached
 * binary file or regenerated from texture pixels and then written back to that file.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;
#endregion

namespace Aurora_2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Aurora : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds the menu faction's grid, then creates two groups of stars with target positions.
        /// It adds 950 stars to menuFaction.Stars, each with one Order target, and 500 stars to
        /// mainMenuStars, each with eight named target positions. The targets come from
        /// starposs.data when that file exists. Otherwise they are sampled from texture pixels and
        /// the file is written, so later runs skip the sampling.
        /// </summary>
        private void setupMenuStarTargets()
        {
            maxViewRadius = 5000;
            // With maxViewRadius at 5000, the total is 5000 * 2 + 6000 = 16000 units. The cast on
            // the next line truncates 16000 / gridSquareSize to a whole number of squares per
            // side.
            totalGridSize = (maxViewRadius * 2) + 6000;
            numGridSquares = (int)(totalGridSize / gridSquareSize);
            // The grid is square, numGridSquares by numGridSquares. Every cell gets its own empty
            // list, so code indexing the grid never finds a null cell.
            menuFaction.CDGrid = new LinkedList<Star>[numGridSquares, numGridSquares];
            int i, j;
            for (i = 0; i < numGridSquares; i++)
            {
                for (j = 0; j < numGridSquares; j++)
                {
                    menuFaction.CDGrid[i, j] = new LinkedList<Star>();
                }
            }
            // This is a relative path, so it is resolved against the process's current directory.
            String fileName = "Content\\starposs.data";
            // One catch covers both branches. Any exception, including a short or truncated file,
            // prints a message and ends the method. Stars added before the failure stay in their
            // lists.
            try
            {
                if (File.Exists(fileName))
                {
                    // The file holds raw floats with no header. It has 950 X/Y pairs, then 500
                    // groups of eight X/Y pairs: 1900 + 8000 = 9900 floats, or 39600 bytes.
                    FileStream fs = File.Open(fileName,FileMode.Open,FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);
                    for (int y = 0; y < 950; y++)
                    {
                        // The start point lies on an ellipse 1.2 times wider than it is tall,
                        // scaled by 1664 (1280 * 1.3). The exponent .85 pushes radii outward; for
                        // example, a draw of 0.5 gives a factor of about 0.555 rather than 0.5.
                        double randTheta = Math.PI * 2 * rand.NextDouble();
                        Star star = new Star(new Vector2((float)Math.Cos(randTheta) * 1.2f, (float)Math.Sin(randTheta)) * 1280f * 1.3f * (float)Math.Pow(rand.NextDouble(), .85), Vector2.Zero, menuFaction, 1, starCounter);
                        menuFaction.Stars.Add(star);
                        // C# evaluates arguments left to right, so the first ReadSingle is X and
                        // the second is Y. This matches the write order further down.
                        star.MyOrder = new Order(new Vector2(br.ReadSingle(), br.ReadSingle()));
                    }
                    for (int x = 0; x < 500; x++)
                    {
                        // These stars all start at the origin with zero velocity. They differ only
                        // in the eight targets read below.
                        Star star = new Star(Vector2.Zero, Vector2.Zero, menuFaction, 1, starCounter);
                        mainMenuStars.Add(star);
                        // The eight positions must be read in the same order they are written in
                        // the regeneration branch. Reordering either side would swap targets
                        // between menu screens.
                        star.topLeftPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                        star.topMidPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                        star.topRightPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                        star.bottomLeftPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                        star.bottomMidPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                        star.bottomRightPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                        star.creditsPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                        star.exitPos = new Vector2(br.ReadSingle(), br.ReadSingle());
                    }
                    // Closing the BinaryReader also closes the FileStream beneath it.
                    br.Close();
                }
                else
                {
                    Console.WriteLine("starposs.data missing; regenerating...");
                    for (int y = 0; y < 950; y++)
                    {
                        double randTheta = Math.PI * 2 * rand.NextDouble();
                        // Unlike the file branch, the spread here scales by Xresolution rather
                        // than a fixed 1280.
                        Star star = new Star(new Vector2((float)Math.Cos(randTheta) * 1.2f, (float)Math.Sin(randTheta)) * Xresolution * 1.3f * (float)Math.Pow(rand.NextDouble(), .85), Vector2.Zero, menuFaction, 1, starCounter);
                        menuFaction.Stars.Add(star);
                        // The array is sized 700 by 200, and rows are indexed with a stride of
                        // 700. The texture's pixels are copied again for each of the 950 stars.
                        Color[] pixels = new Color[700 * 200];
                        menuTitleTex.GetData<Color>(pixels);
                        Vector2 testPos = new Vector2((float)(rand.NextDouble() * 700), (float)(rand.NextDouble() * 200));
                        // This is row-major indexing. For example, a sample of (412.7, 63.2)
                        // truncates to index 700 * 63 + 412 = 44512.
                        Color testCol = pixels[700 * (int)testPos.Y + (int)testPos.X];
                        // Rejection sampling: the loop redraws until a pixel has a nonzero red,
                        // green or blue byte. Alpha is not checked, so each target lands on a lit
                        // part of the title image.
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 700), (float)(rand.NextDouble() * 200));
                            testCol = pixels[700 * (int)testPos.Y + (int)testPos.X];
                        }
                        // Subtracting half the image size centres the sampled point on the origin.
                        // For example, (412.7, 63.2) becomes (62.7, -36.8).
                        testPos -= new Vector2(350, 100);
                        star.MyOrder = new Order(testPos);
                    }
                    for (int x = 0; x < 500; x++)
                    {
                        Star star = new Star(Vector2.Zero, Vector2.Zero, menuFaction, 1, starCounter);
                        mainMenuStars.Add(star);
                        // The same rejection sampling runs six times per star on the 250 by 250
                        // level-select outline. One point is drawn for each of the six level
                        // slots.
                        Color[] pixels = new Color[250 * 250];
                        levelSelectOutlineTex.GetData<Color>(pixels);
                        Vector2 testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                        Color testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                            testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        }
                        // After centring, each point lies within about ±125 of the origin before
                        // the slot offset is added.
                        testPos -= new Vector2(125, 125);
                        // The six slots form a grid of three columns, at x = -300, 0 and 300, and
                        // two rows, at y = -250 and 0. This is the top-left slot.
                        star.topLeftPos = testPos + new Vector2(-300, -250);
                        pixels = new Color[250 * 250];
                        levelSelectOutlineTex.GetData<Color>(pixels);
                        testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                        testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                            testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        }
                        testPos -= new Vector2(125, 125);
                        // This is the top-middle slot, at (0, -250).
                        star.topMidPos = testPos + new Vector2(0, -250);
                        pixels = new Color[250 * 250];
                        levelSelectOutlineTex.GetData<Color>(pixels);
                        testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                        testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                            testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        }
                        testPos -= new Vector2(125, 125);
                        // This is the top-right slot, at (300, -250).
                        star.topRightPos = testPos + new Vector2(300, -250);
                        pixels = new Color[250 * 250];
                        levelSelectOutlineTex.GetData<Color>(pixels);
                        testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                        testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                            testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        }
                        testPos -= new Vector2(125, 125);
                        // This is the bottom-left slot, at (-300, 0).
                        star.bottomLeftPos = testPos + new Vector2(-300, 0);
                        pixels = new Color[250 * 250];
                        levelSelectOutlineTex.GetData<Color>(pixels);
                        testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                        testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                            testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        }
                        testPos -= new Vector2(125, 125);
                        // The bottom-middle slot has a zero offset, so it stays centred on the
                        // origin.
                        star.bottomMidPos = testPos + new Vector2(0, 0);
                        pixels = new Color[250 * 250];
                        levelSelectOutlineTex.GetData<Color>(pixels);
                        testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                        testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 250), (float)(rand.NextDouble() * 250));
                            testCol = pixels[250 * (int)testPos.Y + (int)testPos.X];
                        }
                        testPos -= new Vector2(125, 125);
                        // This is the bottom-right slot, at (300, 0).
                        star.bottomRightPos = testPos + new Vector2(300, 0);
                        // The credits text is sampled as a 518 by 90 image with a row stride of
                        // 518. It is centred by subtracting (259, 45) and then placed at (300,
                        // 280).
                        pixels = new Color[518 * 90];
                        menuCreditsTextTex.GetData<Color>(pixels);
                        testPos = new Vector2((float)(rand.NextDouble() * 518), (float)(rand.NextDouble() * 90));
                        testCol = pixels[518 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 518), (float)(rand.NextDouble() * 90));
                            testCol = pixels[518 * (int)testPos.Y + (int)testPos.X];
                        }
                        testPos -= new Vector2(259, 45);
                        star.creditsPos = testPos + new Vector2(300, 280);
                        pixels = new Color[518 * 90];
                        // The exit text uses the same 518 by 90 sampling and centring, but is
                        // placed at (-300, 280), mirroring the credits position.
                        menuExitTextTex.GetData<Color>(pixels);
                        testPos = new Vector2((float)(rand.NextDouble() * 518), (float)(rand.NextDouble() * 90));
                        testCol = pixels[518 * (int)testPos.Y + (int)testPos.X];
                        while (testCol.B <= 0 && testCol.R <= 0 && testCol.G <= 0)
                        {
                            testPos = new Vector2((float)(rand.NextDouble() * 518), (float)(rand.NextDouble() * 90));
                            testCol = pixels[518 * (int)testPos.Y + (int)testPos.X];
                        }
                        testPos -= new Vector2(259, 45);
                        star.exitPos = testPos + new Vector2(-300, 280);
                    }
                    // File.Create makes a new file or truncates an existing one. The layout
                    // written here is exactly the one the read branch expects.
                    FileStream fs = File.Create(fileName);
                    BinaryWriter bw = new BinaryWriter(fs);
                    // The writer reads menuFaction.Stars by index 0 to 949. The stars created
                    // above must therefore be that list's first 950 entries for the file to hold
                    // their targets.
                    for (int x = 0; x < 950; x++)
                    {
                        bw.Write(menuFaction.Stars[x].MyOrder.Position.X);
                        bw.Write(menuFaction.Stars[x].MyOrder.Position.Y);
                    }
                    for (int x = 0; x < 500; x++)
                    {
                        bw.Write(mainMenuStars[x].topLeftPos.X);
                        bw.Write(mainMenuStars[x].topLeftPos.Y);
                        bw.Write(mainMenuStars[x].topMidPos.X);
                        bw.Write(mainMenuStars[x].topMidPos.Y);
                        bw.Write(mainMenuStars[x].topRightPos.X);
                        bw.Write(mainMenuStars[x].topRightPos.Y);
                        bw.Write(mainMenuStars[x].bottomLeftPos.X);
                        bw.Write(mainMenuStars[x].bottomLeftPos.Y);
                        bw.Write(mainMenuStars[x].bottomMidPos.X);
                        bw.Write(mainMenuStars[x].bottomMidPos.Y);
                        bw.Write(mainMenuStars[x].bottomRightPos.X);
                        bw.Write(mainMenuStars[x].bottomRightPos.Y);
                        bw.Write(mainMenuStars[x].creditsPos.X);
                        bw.Write(mainMenuStars[x].creditsPos.Y);
                        bw.Write(mainMenuStars[x].exitPos.X);
                        bw.Write(mainMenuStars[x].exitPos.Y);
                    }
                    // Closing the writer flushes the buffered floats and closes the file.
                    bw.Close();
                }
            }
            catch
            {
                // The message is the only sign of failure. Targets that were never assigned keep
                // whatever defaults Star gives them.
                Console.WriteLine("PositionReadError");
            }
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The title, credits and exit textures loaded here are sampled pixel by pixel when
            // setupMenuStarTargets regenerates the star file. They must stay loaded before that
            // call.
            menuTitleTex = Content.Load<Texture2D>("menuTitle");
            menuTitleEdgeFade = Content.Load<Texture2D>("titleedgefade");
            menuCreditsTextTex = Content.Load<Texture2D>("menuCreditsText");
            menuExitTextTex = Content.Load<Texture2D>("menuExitText");

            levelTriangleTex = Content.Load<Texture2D>("trianglelevel");
            levelCircleTex = Content.Load<Texture2D>("circlelevel");
            levelGridTex = Content.Load<Texture2D>("gridlevel");
            level3ringsTex = Content.Load<Texture2D>("menu3ringslevel");
            levelArmsTex = Content.Load<Texture2D>("menuarmslevel");
            levelBallTex = Content.Load<Texture2D>("menuballlevel");
            levelBrawlTex = Content.Load<Texture2D>("menubrawllevel");
            levelDartTex = Content.Load<Texture2D>("menudartlevel");
            levelHubTex = Content.Load<Texture2D>("menuhublevel");
            levelLineTex = Content.Load<Texture2D>("menulinelevel");
            levelRayTex = Content.Load<Texture2D>("menuraylevel");
            levelRocketTex = Content.Load<Texture2D>("menurocketlevel");
            levelSTex = Content.Load<Texture2D>("menuSlevel");
            levelStarTex = Content.Load<Texture2D>("menustarlevel");
            levelXTex = Content.Load<Texture2D>("menuXlevel");

            // This outline is the 250 by 250 image sampled six times per main-menu star during
            // regeneration.
            levelSelectOutlineTex = Content.Load<Texture2D>("levelselectoutline");
            menuCreditsTex = Content.Load<Texture2D>("credits");
            menuButton = Content.Load<Texture2D>("menubutton");

            tMenuCheckmark = Content.Load<Texture2D>("bluecheck");
            tStarRedcb = Content.Load<Texture2D>("redstarcb");
            tStarGreencb = Content.Load<Texture2D>("greenstarcb");
            tSunRedcb = Content.Load<Texture2D>("redsuncb");
            tSunGreencb = Content.Load<Texture2D>("greensuncb");

            tStarWhite = Content.Load<Texture2D>("whitestar");
            tStarBlue = Content.Load<Texture2D>("bluestar");
            tStarGreen = Content.Load<Texture2D>("greenstar");
            tStarRed = Content.Load<Texture2D>("redstar");
            tSunBlue = Content.Load<Texture2D>("bluesun");
            tSunRed = Content.Load<Texture2D>("redsun");
            tSunGreen = Content.Load<Texture2D>("greensun");
            tSunHighlight = Content.Load<Texture2D>("whitesunhighlight");
            tStarHighlight = Content.Load<Texture2D>("whitestarhighlight");
            tClash = Content.Load<Texture2D>("clash");
            tCyanClash = Content.Load<Texture2D>("cyanClash");
            tMagentaClash = Content.Load<Texture2D>("magentaClash");
            tYellowClash = Content.Load<Texture2D>("yellowClash");
            tPulse = Content.Load<Texture2D>("pulse");
            tSelectionArea = Content.Load<Texture2D>("selectionArea");
            tSelectionAreaBold = Content.Load<Texture2D>("selectionAreaBold");
            tSeed = Content.Load<Texture2D>("seed");
            tWhiteSun = Content.Load<Texture2D>("whitesun");
            tPixel = Content.Load<Texture2D>("pixel");
            tBeacon = Content.Load<Texture2D>("beacon");
            tTwinkle = Content.Load<Texture2D>("startwinkle");
            tSunRing = Content.Load<Texture2D>("sunring");
            tPauseText = Content.Load<Texture2D>("pauseText");
            tHint1 = Content.Load<Texture2D>("hint1");
            tHint2 = Content.Load<Texture2D>("hint2");
            tHint3 = Content.Load<Texture2D>("hint3");
            tSunburst = Content.Load<Texture2D>("sunburst");
            tDot = Content.Load<Texture2D>("dot");
            tGraphOutline = Content.Load<Texture2D>("graphOutline");
            tBlueSunIcon = Content.Load<Texture2D>("bluesunicon");
            tRedSunIcon = Content.Load<Texture2D>("redsunicon");
            tGreenSunIcon = Content.Load<Texture2D>("greensunicon");
            tArrowIcon = Content.Load<Texture2D>("arrowicon");
            tPlusIcon = Content.Load<Texture2D>("plusicon");
            tCrossIcon = Content.Load<Texture2D>("crossicon");

            // The hint display starts on the first hint texture.
            currentHint = tHint1;

            sSunDeath = Content.Load<SoundEffect>("destruction");
            sSunUpgrade = Content.Load<SoundEffect>("upgrade");
            sHealSun = Content.Load<SoundEffect>("buildup");
            sHitSun = Content.Load<SoundEffect>("hitsun");
            sBassPulse = Content.Load<SoundEffect>("cymbal");

            // Each of these named sounds is loaded once and shared by reference in the note
            // sequences built below.
            c1 = Content.Load<SoundEffect>("c1");
            d1 = Content.Load<SoundEffect>("d1");
            e1 = Content.Load<SoundEffect>("e1");
            f1 = Content.Load<SoundEffect>("f1");
            g1 = Content.Load<SoundEffect>("g1");
            a2 = Content.Load<SoundEffect>("a2");
            b2 = Content.Load<SoundEffect>("b2");
            c2 = Content.Load<SoundEffect>("c2");
            d2 = Content.Load<SoundEffect>("d2");
            e2 = Content.Load<SoundEffect>("e2");
            f2 = Content.Load<SoundEffect>("f2");
            g2 = Content.Load<SoundEffect>("g2");
            a3 = Content.Load<SoundEffect>("a3");
            b3 = Content.Load<SoundEffect>("b3");
            c3 = Content.Load<SoundEffect>("c3");

            d1s = Content.Load<SoundEffect>("d1s");
            g1s = Content.Load<SoundEffect>("g1s");
            a2s = Content.Load<SoundEffect>("a2s");
            c2s = Content.Load<SoundEffect>("c2s");
            d2s = Content.Load<SoundEffect>("d2s");

            // Each battle, winning and losing sequence holds exactly 16 sound effects. Entries may
            // repeat the same note object.
            battleSequences.Add(new SoundEffect[] { g2, d2, e2, f2, e2, d2, g2, d2, e2, a2, b2, c2, d2, e2, b2, c2 });
            battleSequences.Add(new SoundEffect[] { c2, a2, c2, a2, c2, d2, e2, g2, c2, d2, e2, g2, c3, b3, a3, g2 });
            battleSequences.Add(new SoundEffect[] { f1, c2, a2, c2, a2, f1, a2, c2, d2, c2, d2, e2, f2, g2, e2, c2 });

            winningSequences.Add(new SoundEffect[] { c1, c1, e1, g1, c2, c2, e2, g2, c3, c3, g2, e2, c2, c2, g1, e1 });
            winningSequences.Add(new SoundEffect[] { g1, g1, g1, c2, e2, g2, g2, e2, g2, c3, c3, g2, e2, c2, g1, e1 });

            losingSequences.Add(new SoundEffect[] { g1, a2s, c2, d2, c2, a2s, a2, g1, a2, f1, f1, g1, g1, d1s, d1, c1 });
            losingSequences.Add(new SoundEffect[] { f2, g2, c2s, d2, g2, f2, c2, c2s, d2, c2s, c2, a2s, g1, c2, a2s, g1 });

            // The first battle sequence is active at start-up. Other code may replace it later.
            currentBattleSequence = battleSequences[0];

            rooftop1 = this.Content.Load<Song>("01 - Mamishy");
            rooftop2 = this.Content.Load<Song>("02 - Frenookluh");
            rooftop3 = this.Content.Load<Song>("03 - Pujoo");
            rooftop4 = this.Content.Load<Song>("04 - Qwastah");
            rooftop5 = this.Content.Load<Song>("05 - Koobreej");
            rooftop7 = this.Content.Load<Song>("07 - Hookram");
            rooftop8 = this.Content.Load<Song>("08 - Katana");
            rooftop9 = this.Content.Load<Song>("09 - Loop Latrash");
            // Six of the loaded songs form the background playlist. The list returned by MixList
            // replaces the original list.
            backgroundSongs.Add(rooftop2);
            backgroundSongs.Add(rooftop4);
            backgroundSongs.Add(rooftop5);
            backgroundSongs.Add(rooftop7);
            backgroundSongs.Add(rooftop8);
            backgroundSongs.Add(rooftop9);
            backgroundSongs = MixList(backgroundSongs);
            // rooftop1 is appended after MixList returns, so it always sits last in the playlist.
            // It is also the song started at the end of this method.
            backgroundSongs.Add(rooftop1);
            // This must follow the texture loads above, because regeneration reads menuTitleTex,
            // levelSelectOutlineTex, menuCreditsTextTex and menuExitTextTex.
            setupMenuStarTargets();


            testfont = Content.Load<SpriteFont>("testfont");
            oratorfont = Content.Load<SpriteFont>("displayfont");
            oratorfont2 = Content.Load<SpriteFont>("displayfont2");
            hintfont = Content.Load<SpriteFont>("hintfont");

            // The list holds 20 entries. Entry 0 is an empty string, and some hints appear more
            // than once; the control-radius hint appears three times.
            MenuHints.Add("");
            MenuHints.Add("Hint: Use the + and - keys or the Z and X keys to change the size of your control radius");
            MenuHints.Add("Hint: Suns are highlighted when you are targeting them for attack");
            MenuHints.Add("Hint: The red bar underneath a sun indicates its health - you can heal damaged suns");
            MenuHints.Add("Hint: Suns with no health bar underneath them are at perfect health");
            MenuHints.Add("Hint: The blue bar underneath a sun indicates how close it is to upgrading");
            MenuHints.Add("Hint: The number of units a sun produces is directly related to how many times it has been upgraded");
            MenuHints.Add("Hint: The number of rings around a sun indicates how many times you can upgrade it");
            MenuHints.Add("Hint: Speed Mode becomes available after you beat the hardest three levels");
            MenuHints.Add("Hint: It takes the same number of units to destroy a sun no matter how many times it has been upgraded");
            MenuHints.Add("Hint: Press Escape to pause the game at any time during play");
            MenuHints.Add("Hint: The enemy's artificial intelligence is the same for all levels");
            MenuHints.Add("Hint: Use the + and - keys or the Z and X keys to change the size of your control radius");
            MenuHints.Add("Hint: The red bar underneath a sun indicates its health - you can heal damaged suns");
            MenuHints.Add("Hint: Suns with no health bar underneath them are at perfect health");
            MenuHints.Add("Hint: The number of units a sun produces is directly related to how many times it has been upgraded");
            MenuHints.Add("Hint: Press Escape to pause the game at any time during play");
            MenuHints.Add("Hint: It takes the same number of units to destroy a sun no matter how many times it has been upgraded");
            MenuHints.Add("Hint: The enemy's artificial intelligence is the same for all levels");
            MenuHints.Add("Hint: Use the + and - keys or the Z and X keys to change the size of your control radius");
            // Music starts as soon as loading finishes, with rooftop1 playing through MediaPlayer.
            MediaPlayer.Play(rooftop1);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }
    }
}

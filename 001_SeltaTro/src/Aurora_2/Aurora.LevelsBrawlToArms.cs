/*
 * Builds the starting state for nine skirmish maps, each a method of the partial game class that
 * overwrites the same shared fields: the level number, the score display's alpha, a fresh
 * statistics record, and new faction and seed lists. Every loader follows one fixed order. It
 * creates the blue player and the red and green rivals, then places one sun per faction plus
 * neutral seeds and registers the factions. It then applies the colour-blind switch, resets the
 * grid with a map-sized value, pre-spawns stars around each sun and writes the score baselines.
 * The loaders differ in the level number, body positions, the numeric arguments given to each Seed
 * and Sun, and the grid value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;

namespace Aurora_2
{
    public partial class Aurora : Game
    {
        #region levelLoaders

        /// <summary>
        /// Brawl map: six bodies alternate on a hexagon of radius 2000, so each of the three suns
        /// sits between two seeds. Position k is (cos(k·π/3), sin(k·π/3))·2000. For example, k=0
        /// gives (2000, 0), k=1 about (1000, 1732) and k=3 about (-2000, 0), so red, player and
        /// green sit at k=1, 3 and 5, 120 degrees apart.
        /// </summary>
        private void LoadBrawlLevel()
        {

            // Each loader writes its own number here: the nine loaders use 3 to 9, 15 and 17, no
            // two alike.
            currentLevel = 3;

            // Alpha 0 makes the score display start fully transparent on the new map.
            scoreDisplayAlpha = 0;

            // A new StatData replaces the previous map's record, and the writes at the end of this
            // method set its starting values explicitly.
            scoreData = new StatData();
            


            // Fresh lists are assigned rather than the old ones cleared, so the previous map's
            // factions, suns and seeds are all dropped together.
            factions = new List<Faction>();
            seeds = new List<Seed>();

            // The player is created as the blue faction in every loader here; red and green are
            // always the two rivals.
            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            // Seeds sit at k=0, 2 and 4: (2000, 0), about (-1000, 1732) and about (-1000, -1732).
            seeds.Add(new Seed(new Vector2((float)Math.Cos(0 * Math.PI / 3), (float)Math.Sin(0 * Math.PI / 3)) * 2000.0f, 3600, 3));
            // Each Sun is handed its owning faction and is also added to that same faction's Suns
            // list, so keep both references pointing at one faction when editing.
            red.Suns.Add(new Sun(new Vector2((float)Math.Cos(1 * Math.PI / 3), (float)Math.Sin(1 * Math.PI / 3)) * 2000.0f, 3600, red, 3));

            // This seed alone gets 3700 as its second argument where the other two get 3600, the
            // one asymmetry in this map.
            seeds.Add(new Seed(new Vector2((float)Math.Cos(2 * Math.PI / 3), (float)Math.Sin(2 * Math.PI / 3)) * 2000.0f, 3700, 3));
            player.Suns.Add(new Sun(new Vector2((float)Math.Cos(3 * Math.PI / 3), (float)Math.Sin(3 * Math.PI / 3)) * 2000.0f, 3600, player, 3));

            seeds.Add(new Seed(new Vector2((float)Math.Cos(4 * Math.PI / 3), (float)Math.Sin(4 * Math.PI / 3)) * 2000.0f, 3600, 3));
            green.Suns.Add(new Sun(new Vector2((float)Math.Cos(5 * Math.PI / 3), (float)Math.Sin(5 * Math.PI / 3)) * 2000.0f, 3600, green, 3));
          
            // Factions are registered player first, then red, then green; the colour-blind pass
            // and the star pre-spawn below both walk this list, so a faction left out of it would
            // get neither.
            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            // switchColor runs only after the factions are in the list; moved above the Add calls,
            // it would iterate an empty list and leave every faction in its construction colour.
            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();

            // The grid reset comes after every sun and seed is placed and before any star is
            // spawned, the order all nine loaders use; 4000 is twice the hexagon radius of 2000.
            ResetCDGrid(4000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    // 100 stars per sun; each loader here gives every faction exactly one sun, so
                    // each load spawns 300 stars.
                    for (k = 0; k < 100; k++)
                    {
                        // 2π·NextDouble() lies in [0, 2π); a draw of 0.25 gives π/2. The shared
                        // rand is drawn 300 times, so the angles differ from load to load.
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
                }
            }

            // Every faction starts at strength 100 regardless of map layout.
            scoreData.blueCurrentStrength = 100;
            scoreData.redCurrentStrength = 100;
            scoreData.greenCurrentStrength = 100;

            // Current and peak sun power are both set to 1, so each peak starts equal to its
            // current value.
            scoreData.blueCurrentSunPower = 1;
            scoreData.redCurrentSunPower = 1;
            scoreData.greenCurrentSunPower = 1;

            scoreData.bluePeakSunPower = 1;
            scoreData.redPeakSunPower = 1;
            scoreData.greenPeakSunPower = 1;

            // Built strength and defeat counts start at zero for all three colours.
            scoreData.blueBuiltStrength = 0;
            scoreData.redBuiltStrength = 0;
            scoreData.greenBuiltStrength = 0;

            scoreData.redDefeated = 0;
            scoreData.greenDefeated = 0;
            scoreData.blueDefeated = 0;


        }


        /// <summary>
        /// Impossible Brawl uses LoadBrawlLevel's hexagon and positions, but the three seeds and
        /// the player's sun get 1 as their third argument instead of 3, while the red and green
        /// suns keep 3.
        /// </summary>
        private void LoadImpossibleBrawlLevel()
        {

            // 15 keeps this variant's number distinct from Brawl's 3 even though the layout and
            // grid value match.
            currentLevel = 15;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();



            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            seeds.Add(new Seed(new Vector2((float)Math.Cos(0 * Math.PI / 3), (float)Math.Sin(0 * Math.PI / 3)) * 2000.0f, 3600, 1));
            red.Suns.Add(new Sun(new Vector2((float)Math.Cos(1 * Math.PI / 3), (float)Math.Sin(1 * Math.PI / 3)) * 2000.0f, 3600, red, 3));

            // The 3700 second argument is carried over unchanged from the Brawl layout.
            seeds.Add(new Seed(new Vector2((float)Math.Cos(2 * Math.PI / 3), (float)Math.Sin(2 * Math.PI / 3)) * 2000.0f, 3700, 1));
            // The player's sun takes 1 against 3 for both rival suns; this is the only Sun
            // argument that differs from LoadBrawlLevel.
            player.Suns.Add(new Sun(new Vector2((float)Math.Cos(3 * Math.PI / 3), (float)Math.Sin(3 * Math.PI / 3)) * 2000.0f, 3600, player, 1));

            seeds.Add(new Seed(new Vector2((float)Math.Cos(4 * Math.PI / 3), (float)Math.Sin(4 * Math.PI / 3)) * 2000.0f, 3600, 1));
            green.Suns.Add(new Sun(new Vector2((float)Math.Cos(5 * Math.PI / 3), (float)Math.Sin(5 * Math.PI / 3)) * 2000.0f, 3600, green, 3));

            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();

            // The grid value 4000 is the same as Brawl's, since the bodies still lie on the
            // radius-2000 hexagon.
            ResetCDGrid(4000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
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
        /// Three Rings map: a centre seed, three suns about 1500 from the origin and six outer
        /// seeds about 2893 from it. For instance, (1300, 750) has length √(1300²+750²) ≈ 1500.8,
        /// and (-1931, -2154) has length ≈ 2892.8.
        /// </summary>
        private void Load3RingsLevel()
        {

            currentLevel = 4;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();



            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);


            seeds.Add(new Seed(new Vector2(0.0f, 0.0f), 2000, 1));
            // (1300, 750) and (-1300, 750) sit at 30 and 150 degrees and (0, -1500) at 270, so the
            // three suns are 120 degrees apart around the centre seed.
            green.Suns.Add(new Sun(new Vector2(-1300.0f, 750.0f), 2500, green, 2));
            red.Suns.Add(new Sun(new Vector2(1300.0f, 750.0f), 2500, red, 2));
            player.Suns.Add(new Sun(new Vector2(0.0f, -1500.0f), 2500, player, 2));

            // Outer seeds come in pairs centred on the bisector between two suns. (±900, 2750) sit
            // at about 72 and 108 degrees, either side of 90, between the red and green suns.
            seeds.Add(new Seed(new Vector2(-900.0f, 2750.0f), 2500, 2));
            seeds.Add(new Seed(new Vector2(900.0f, 2750.0f), 2500, 2));
            // This pair lies at about 192 and 228 degrees, around 210, between green and the
            // player; the next pair mirrors it in x.
            seeds.Add(new Seed(new Vector2(-2832.0f, -596.0f), 2500, 2));
            seeds.Add(new Seed(new Vector2(-1931.0f, -2154.0f), 2500, 2));

            seeds.Add(new Seed(new Vector2(2832.0f, -596.0f), 2500, 2));
            seeds.Add(new Seed(new Vector2(1931.0f, -2154.0f), 2500, 2));

            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();

            // 5000 exceeds the outer ring radius of about 2893.
            ResetCDGrid(5000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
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
        /// Star map: the three suns share the row y = -3000 at x = -2000, 0 and 2000, with the
        /// player in the middle. The seeds fill rows of three at y = -1000, four at y = 1000 and
        /// one at y = 3000.
        /// </summary>
        private void LoadStarLevel()
        {

            currentLevel = 5;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();



            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            green.Suns.Add(new Sun(new Vector2(-2000, -3000.0f), 3000, green, 2));
            red.Suns.Add(new Sun(new Vector2(2000, -3000.0f), 3000, red, 2));
            player.Suns.Add(new Sun(new Vector2(0, -3000.0f), 3000, player, 2));

            // This first seed row sits directly in front of the three suns at the same x values.
            seeds.Add(new Seed(new Vector2(-2000, -1000.0f), 2500, 1));
            seeds.Add(new Seed(new Vector2(0, -1000.0f), 2500, 1));
            seeds.Add(new Seed(new Vector2(2000, -1000.0f), 2500, 1));

            // The four seeds at x = ±1000 and ±3000 fall between the x values of the row before,
            // as does the last seed at x = 0.
            seeds.Add(new Seed(new Vector2(-3000, 1000.0f), 2500, 1));
            seeds.Add(new Seed(new Vector2(-1000, 1000.0f), 2500, 1));
            seeds.Add(new Seed(new Vector2(1000, 1000.0f), 2500, 1));
            seeds.Add(new Seed(new Vector2(3000, 1000.0f), 2500, 1));

            // The far seed is the only one on this map given 2 as its third argument; every other
            // seed gets 1.
            seeds.Add(new Seed(new Vector2(0, 3000.0f), 2500, 2));



            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();


            // 5000 exceeds the largest coordinate used, 3000.
            ResetCDGrid(5000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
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
        /// Line map: the player's sun sits at (0, -3600), below a centre seed and a hexagon of six
        /// seeds at radius 2000. Green and red face each other on the x axis at ±4000, each backed
        /// by two seeds.
        /// </summary>
        private void LoadLineLevel()
        {

            currentLevel = 6;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();


            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            
            // The player's sun takes 3 here against 2 for each rival; LoadImpossibleLineLevel
            // moves this sun and lowers that argument.
            player.Suns.Add(new Sun(new Vector2(0, -3600), 2500, player, 3));




            // The centre seed uses 3000 and 2, unlike the ring seeds' 2500 and 1.
            seeds.Add(new Seed(new Vector2(0, 0), 3000, 2));

            // The ring uses the Brawl angle formula; k=0 gives (2000, 0) and k=3 about (-2000, 0),
            // so the ring's east and west seeds lie on the line joining the two rival suns.
            seeds.Add(new Seed(new Vector2((float)Math.Cos(0 * Math.PI / 3), (float)Math.Sin(0 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(1 * Math.PI / 3), (float)Math.Sin(1 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(2 * Math.PI / 3), (float)Math.Sin(2 * Math.PI / 3)) * 2000.0f, 2500, 1));

            seeds.Add(new Seed(new Vector2((float)Math.Cos(3 * Math.PI / 3), (float)Math.Sin(3 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(4 * Math.PI / 3), (float)Math.Sin(4 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(5 * Math.PI / 3), (float)Math.Sin(5 * Math.PI / 3)) * 2000.0f, 2500, 1));



            green.Suns.Add(new Sun(new Vector2(-4000.0f, 0), 2500, green, 2));
            red.Suns.Add(new Sun(new Vector2(4000.0f, 0), 2500, red, 2));

            // Each rival's backing seeds are 1000 farther out in x and 1000 off the axis on either
            // side; for example, green at (-4000, 0) is backed by seeds at (-5000, 1000) and
            // (-5000, -1000).
            seeds.Add(new Seed(new Vector2(-5000.0f, 1000.0f), 2200, 1));
            seeds.Add(new Seed(new Vector2(5000.0f, 1000.0f), 2200, 1));
            seeds.Add(new Seed(new Vector2(-5000.0f, -1000.0f), 2200, 1));
            seeds.Add(new Seed(new Vector2(5000.0f, -1000.0f), 2200, 1));

            



            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();


            // 6000 exceeds the outermost x of 5000.
            ResetCDGrid(6000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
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
        /// Impossible Line: LoadLineLevel's layout with the player's sun and the centre seed
        /// swapped, so the player starts at the origin inside the seed hexagon and a seed takes the
        /// old (0, -3600) spot.
        /// </summary>
        private void LoadImpossibleLineLevel()
        {

            currentLevel = 17;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();


            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            // With the sun at the origin, every ring seed is 2000 from it; k=1 at about (1000,
            // 1732) has length 2000. Its third argument is 1 where Line's player sun had 3.
            player.Suns.Add(new Sun(new Vector2(0, 0), 2500, player, 1));



            // This seed keeps the 3000 second argument of Line's centre seed but takes 1 instead
            // of 2.
            seeds.Add(new Seed(new Vector2(0, -3600), 3000, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(0 * Math.PI / 3), (float)Math.Sin(0 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(1 * Math.PI / 3), (float)Math.Sin(1 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(2 * Math.PI / 3), (float)Math.Sin(2 * Math.PI / 3)) * 2000.0f, 2500, 1));


            seeds.Add(new Seed(new Vector2((float)Math.Cos(3 * Math.PI / 3), (float)Math.Sin(3 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(4 * Math.PI / 3), (float)Math.Sin(4 * Math.PI / 3)) * 2000.0f, 2500, 1));
            seeds.Add(new Seed(new Vector2((float)Math.Cos(5 * Math.PI / 3), (float)Math.Sin(5 * Math.PI / 3)) * 2000.0f, 2500, 1));



            // The rival suns and their backing seeds are unchanged from LoadLineLevel.
            green.Suns.Add(new Sun(new Vector2(-4000.0f, 0), 2500, green, 2));
            red.Suns.Add(new Sun(new Vector2(4000.0f, 0), 2500, red, 2));

            seeds.Add(new Seed(new Vector2(-5000.0f, 1000.0f), 2200, 1));
            seeds.Add(new Seed(new Vector2(5000.0f, 1000.0f), 2200, 1));
            seeds.Add(new Seed(new Vector2(-5000.0f, -1000.0f), 2200, 1));
            seeds.Add(new Seed(new Vector2(5000.0f, -1000.0f), 2200, 1));





            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();


            // 6000 again exceeds the outermost x of 5000.
            ResetCDGrid(6000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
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
        /// X map: the player sits at the origin and the other bodies lie on the two diagonals in
        /// steps of 1250. The y = -x diagonal has seeds at ±(1250, -1250) and ±(2500, -2500),
        /// ending in green at (-3750, 3750) and red at (3750, -3750). The y = x diagonal has seeds
        /// at all three steps, out to ±(3750, 3750).
        /// </summary>
        private void LoadXLevel()
        {

            currentLevel = 7;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();


            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);

            player.Suns.Add(new Sun(new Vector2(0, 0), 3000, player, 2));


            green.Suns.Add(new Sun(new Vector2(-3750.0f, 3750.0f), 3000, green, 2));
            // Red and green are point reflections of each other through the player, each 3750·√2 ≈
            // 5303 from it.
            red.Suns.Add(new Sun(new Vector2(3750.0f, -3750.0f), 3000, red, 2));



            seeds.Add(new Seed(new Vector2(1250.0f, 1250.0f), 3000, 1));
            seeds.Add(new Seed(new Vector2(1250.0f, -1250.0f), 3000, 1));
            seeds.Add(new Seed(new Vector2(-1250.0f, 1250.0f), 3000, 1));
            seeds.Add(new Seed(new Vector2(-1250.0f, -1250.0f), 3000, 1));

            seeds.Add(new Seed(new Vector2(2500.0f, 2500.0f), 3000, 1));
            seeds.Add(new Seed(new Vector2(2500.0f, -2500.0f), 3000, 1));
            seeds.Add(new Seed(new Vector2(-2500.0f, 2500.0f), 3000, 1));
            seeds.Add(new Seed(new Vector2(-2500.0f, -2500.0f), 3000, 1));

            // These two seeds fill the corners the suns leave free, so every arm of the X ends in
            // a body about 5303 from the origin.
            seeds.Add(new Seed(new Vector2(-3750.0f, -3750.0f), 3000, 1));
            seeds.Add(new Seed(new Vector2(3750.0f, 3750.0f), 3000, 1));


            



            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();


            // 5000 exceeds the largest single coordinate used, 3750.
            ResetCDGrid(5000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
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
        /// S map: the player sits at the origin and every other body is paired with its reflection
        /// (-x, -y). Green at (-2750, -2750) and red at (2750, 2750) form one such pair, so the
        /// rivals face matching surroundings.
        /// </summary>
        private void LoadSLevel()
        {
            currentLevel = 8;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();


            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);


            player.Suns.Add(new Sun(new Vector2(0, 0), 3000, player, 2));



            // The pairs are (∓1500, ∓1500), (∓5250, ∓250) and (∓4000, ∓1500); changing one seed
            // without its partner breaks the symmetry between red and green.
            seeds.Add(new Seed(new Vector2(-1500f, -1500f), 3000, 1));
            seeds.Add(new Seed(new Vector2(1500f, 1500f), 3000, 1));

            seeds.Add(new Seed(new Vector2(-5250f, -250f), 3000, 1));
            seeds.Add(new Seed(new Vector2(5250f, 250f), 3000, 1));

            seeds.Add(new Seed(new Vector2(-4000f, -1500f), 3000, 1));
            seeds.Add(new Seed(new Vector2(4000f, 1500f), 3000, 1));

            green.Suns.Add(new Sun(new Vector2(-2750f, -2750f), 3000, green, 2));
            red.Suns.Add(new Sun(new Vector2(2750f, 2750f), 3000, red, 2));

            // These two seeds are the only ones on this map with 3 as their third argument; they
            // still follow the (x, y) to (-x, -y) pairing.
            seeds.Add(new Seed(new Vector2(4750f, -4000f), 3000, 3));
            seeds.Add(new Seed(new Vector2(-4750f, 4000f), 3000, 3));

            seeds.Add(new Seed(new Vector2(5250f, -2250f), 3000, 1));
            seeds.Add(new Seed(new Vector2(-5250f, 2250f), 3000, 1));




            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();

            // 6000 exceeds the largest coordinate used, 5250.
            ResetCDGrid(6000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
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
        /// Arms map: mirror-symmetric about the y axis, with seeds pairing (x, y) with (-x, y).
        /// Green at (-4000, -4000) and red at (4000, -4000) sit at the bottom corners, and the
        /// player's sun is on the axis at (0, 3000).
        /// </summary>
        private void LoadArmsLevel()
        {

            currentLevel = 9;

            scoreDisplayAlpha = 0;

            scoreData = new StatData();


            factions = new List<Faction>();
            seeds = new List<Seed>();

            player = new Faction(Color.Blue);
            Faction red = new Faction(Color.Red);
            Faction green = new Faction(Color.Green);



            // Four seeds form a square of side 2000 around the origin, between the player and both
            // rivals.
            seeds.Add(new Seed(new Vector2(-1000, -1000), 3000, 1));
            seeds.Add(new Seed(new Vector2(-1000, 1000), 3000, 1));
            seeds.Add(new Seed(new Vector2(1000, -1000), 3000, 1));
            seeds.Add(new Seed(new Vector2(1000, 1000), 3000, 1));
            // The seeds at (±2500, -2500) lie on the diagonals from the centre square toward each
            // rival sun, 1500·√2 ≈ 2121 short of it.
            seeds.Add(new Seed(new Vector2(2500, -2500), 3000, 1));
            seeds.Add(new Seed(new Vector2(-2500, -2500), 3000, 1));

            green.Suns.Add(new Sun(new Vector2(-4000, -4000), 3000, green, 2));
            red.Suns.Add(new Sun(new Vector2(4000, -4000), 3000, red, 2));

            // These two seeds flank the player's sun at (0, 3000), 2500 to either side on the same
            // row.
            seeds.Add(new Seed(new Vector2(2500, 3000), 3000, 1));
            seeds.Add(new Seed(new Vector2(-2500, 3000), 3000, 1));

            // The player's sun takes 3 here while both rival suns take 2.
            player.Suns.Add(new Sun(new Vector2(0, 3000), 3000, player, 3));

           



            factions.Add(player);
            factions.Add(red);
            factions.Add(green);

            if (colorBlindMode)
                foreach (Faction f in factions)
                    f.switchColor();


            // 6000 exceeds the largest coordinate used, 4000.
            ResetCDGrid(6000.0f);
            int k;

            foreach (Faction f in factions) //set the starting buffer so you get immediate light
            {
                foreach (var s in f.Suns)
                {
                    for (k = 0; k < 100; k++)
                    {
                        s.spawnStar(frame, 2 * Math.PI * rand.NextDouble());
                    }
                }
            }

            // This baseline is written out separately in all nine loaders, so a change to starting
            // strength, sun power or counts has to be repeated in each of them.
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


    }
}

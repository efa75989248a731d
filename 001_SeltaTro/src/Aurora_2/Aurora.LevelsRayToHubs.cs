/*
 * Builds the starting state of six skirmish maps; each Load method replaces the shared fields
 * currentLevel, scoreDisplayAlpha, scoreData, factions, seeds and player with new objects. Every
 * method runs the same sequence: create a blue player faction and red and green opponents, give
 * each one sun, place seeds that are built without any faction, register the factions in the order
 * player, red, green, optionally switch their colours, reset the collision grid, spawn 100 stars
 * around every sun and set the score record. The maps differ only in level number, sun and seed
 * coordinates and constructor arguments, and the size passed to ResetCDGrid. The colour and star
 * loops walk the factions list, so it must be filled before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Aurora_2
{
    public partial class Aurora : Game
    {
        /// <summary>
        /// Ray map, level 10: the player's sun is alone at (0,-3500) and the green and red suns sit
        /// at (-3000,-500) and (3000,-500), each sqrt(3000² + 3000²) ≈ 4243 units from the player;
        /// the seeds are mirrored in x around a central one.
        /// </summary>
        private void LoadRayLevel()
        {
            currentLevel = 10;
            scoreDisplayAlpha = 0;
            // A new StatData is created here, and the fields set at the end of the method are
            // written on this new object rather than on the previous level's record.
            scoreData = new StatData();
            //reset declared list
            factions = new List<Faction>();
            // Both lists are replaced, not cleared, so any other reference still held to the old
            // lists keeps the previous level's objects.
            seeds = new List<Seed>();
            //create players
            player = new Faction(Color.Blue);
            // b holds the red faction and g the green one; these locals end with the method, so
            // afterwards the method's code leaves them reachable only through the factions list.
            Faction b = new Faction(Color.Red);
            Faction g = new Faction(Color.Green);
            //create player suns
            player.Suns.Add(new Sun(new Vector2(0f,-3500f),  2000, player, 2));
            g.Suns.Add(new Sun(    new Vector2(-3000f,-500f),2500, g, 2));
            b.Suns.Add(new Sun(    new Vector2(3000f,-500f),2500, b, 2));
            //create seeds
            seeds.Add(new Seed(new Vector2(0f,0), 3000, 1));
            seeds.Add(new Seed(new Vector2(0f,-2000),2500,1));
            seeds.Add(new Seed(new Vector2(1500f,-1000f),2500,1));
            seeds.Add(new Seed(new Vector2(-1500f,-1000f),2500,1));
            seeds.Add(new Seed(new Vector2(1750f,500f),2500,1));
            seeds.Add(new Seed(new Vector2(-1750f,500f),2500,1));
            seeds.Add(new Seed(new Vector2(1000f,1750f),2500,1));
            seeds.Add(new Seed(new Vector2(-1000f,1750f),2500,1));
            seeds.Add(new Seed(new Vector2(0f,3500f),2500,2));
            //fill factions list
            factions.Add(player);
            factions.Add(b);
            factions.Add(g);
            //reassign faction colors
            if(colorBlindMode)
            {
                // This loop visits factions through the list, so it must come after the three Add
                // calls; a faction left out of the list would keep its first colour.
                foreach(Faction f in factions)
                {
                    f.switchColor();
                }
            }
            //set up collision detection grid
            ResetCDGrid(6000f);
            //add initial stars to game
            foreach(Faction f in factions)
            {
                foreach(Sun s in f.Suns)
                {
                    // Three factions with one sun each gives 300 stars when the level loads.
                    for(int i = 0; i < 100; i++)
                    {
                        // The angle is uniform in [0, 2π): a NextDouble of 0.25 gives 0.25 · 2π =
                        // π/2. The spawns happen after ResetCDGrid was called with 6000 on this
                        // map.
                        s.spawnStar(frame,rand.NextDouble() * Math.PI * 2);
                    }
                }
            }
            //reset scoring data
            scoreData.blueCurrentStrength = 100;
            // Every colour starts at strength 100, current and peak sun power 1, and zero built
            // and defeated; the values are the same for all three colours on every map in this
            // file.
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
        /// Dart map, level 11: the player's sun is alone at the far left (-3750,0) and the green
        /// and red suns are together at the far right; between them seeds stand in columns at x =
        /// -1750, 0, 2000 and 4000, with the two middle columns taking 2 as the third argument and
        /// the outer columns 1.
        /// </summary>
        private void LoadDartLevel()
        {
            currentLevel = 11;
            scoreDisplayAlpha = 0f;
            scoreData = new StatData();
            //reset declared list
            factions = new List<Faction>();
            seeds = new List<Seed>();
            //create players
            player = new Faction(Color.Blue);
            Faction b = new Faction(Color.Red);
            Faction g = new Faction(Color.Green);
            //create player suns
            player.Suns.Add(new Sun(new Vector2(-3750f,0f),  3000, player, 2));
            // Suns and seeds are interleaved here, but that does not change the order of the seeds
            // list, since suns go to faction lists; every sun and seed on this map uses 3000 as
            // its second argument.
            seeds.Add(new Seed(new Vector2(-1750f,0), 3000, 1));
            seeds.Add(new Seed(new Vector2(0,-1250f),3000,2));
            seeds.Add(new Seed(new Vector2(0f,1250f),3000,2));
            seeds.Add(new Seed(new Vector2(2000,-1250f),3000,2));
            seeds.Add(new Seed(new Vector2(2000,1250f),3000,2));
            seeds.Add(new Seed(new Vector2(4000f,-1250f),3000,1));
            seeds.Add(new Seed(new Vector2(4000f,1250f),3000,1));
            // Green's sun is at y -2500 and red's at y 2500, both 5750 - (-3750) = 9500 units from
            // the player in x.
            g.Suns.Add(new Sun(    new Vector2(5750f,-2500f),3000, g, 2));
            b.Suns.Add(new Sun(    new Vector2(5750f,2500f) ,3000, b, 2));
            //fill factions list
            factions.Add(player);
            factions.Add(b);
            factions.Add(g);
            //reassign faction colors
            if(colorBlindMode)
            {
                foreach(Faction f in factions)
                {
                    f.switchColor();
                }
            }
            //set up collision detection grid
            ResetCDGrid(6000f);
            //add initial stars to game
            foreach(Faction f in factions)
            {
                foreach(Sun s in f.Suns)
                {
                    for(int i = 0; i < 100; i++)
                    {
                        // Same star spawning as the other maps, after ResetCDGrid(6000f).
                        s.spawnStar(frame,rand.NextDouble() * Math.PI * 2);
                    }
                }
            }
            //reset scoring data
            scoreData.blueCurrentStrength = 100;
            // Score values match the other maps even though this layout puts the player alone
            // against two adjacent opponents.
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
        /// Rocket map, level 12: the player's sun starts at (-4000,0) while the green and red suns
        /// sit in the middle at (0,-1000) and (0,1000); two seeds lie between the player and the
        /// opponents at x = -2000 and five lie beyond the opponents at x = 2000 and 4000.
        /// </summary>
        private void LoadRocketLevel()
        {
            currentLevel = 12;
            scoreDisplayAlpha = 0f;
            scoreData = new StatData();
            //reset declared list
            factions = new List<Faction>();
            seeds = new List<Seed>();
            //create players
            player = new Faction(Color.Blue);
            Faction b = new Faction(Color.Red);
            Faction g = new Faction(Color.Green);
            //create player suns
            player.Suns.Add(new Sun(new Vector2(-4000f,0f),  3000, player, 2));
            seeds.Add(new Seed(new Vector2(-2000f,-1000f), 3000, 1));
            seeds.Add(new Seed(new Vector2(-2000,1000f),3000,1));
            // Each opponent sun is sqrt(4000² + 1000²) ≈ 4123 units from the player's sun and 2000
            // units from the other opponent's sun.
            g.Suns.Add(new Sun(    new Vector2(0,-1000f),3000, g, 2));
            b.Suns.Add(new Sun(    new Vector2(0,1000f) ,3000, b, 2));
            seeds.Add(new Seed(new Vector2(2000,-1000f),3000,1));
            seeds.Add(new Seed(new Vector2(2000,1000f),3000,1));
            // Of the three seeds at x = 4000, the outer two at y = ±2000 take 2 as the third
            // argument and the one at y = 0 takes 1.
            seeds.Add(new Seed(new Vector2(4000,-2000f),3000,2));
            seeds.Add(new Seed(new Vector2(4000f,0f),3000,1));
            seeds.Add(new Seed(new Vector2(4000f,2000f),3000,2));
            //fill factions list
            factions.Add(player);
            factions.Add(b);
            factions.Add(g);
            //reassign faction colors
            if(colorBlindMode)
            {
                foreach(Faction f in factions)
                {
                    f.switchColor();
                }
            }
            //set up collision detection grid
            ResetCDGrid(6000f);
            //add initial stars to game
            foreach(Faction f in factions)
            {
                foreach(Sun s in f.Suns)
                {
                    for(int i = 0; i < 100; i++)
                    {
                        s.spawnStar(frame,rand.NextDouble() * Math.PI * 2);
                    }
                }
            }
            //reset scoring data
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
        /// Ball map, level 13: the three suns form a triangle about 1250 units from the origin at
        /// 120° spacing, e.g. sqrt(1083² + 625²) ≈ 1250, and nine seeds ring them at radius 3250.
        /// </summary>
        private void LoadBallLevel()
        {
            currentLevel = 13;
            scoreDisplayAlpha = 0f;
            scoreData = new StatData();
            //reset declared list
            factions = new List<Faction>();
            seeds = new List<Seed>();
            //create players
            player = new Faction(Color.Blue);
            Faction b = new Faction(Color.Red);
            Faction g = new Faction(Color.Green);
            //create player suns
            player.Suns.Add(new Sun(new Vector2(-1083,-625f), 2500, player, 2));
            g.Suns.Add(new Sun(    new Vector2(1083,-625f), 2500, g, 2));
            b.Suns.Add(new Sun(    new Vector2(0,1250f),       2500, b, 2));
            // Seed k (k = 0..8) sits at angle θ = 2πk/9 and is stored as (sin θ, cos θ) · 3250, so
            // k = 0 gives (0, 3250) on the positive y axis and k = 1, θ ≈ 0.698 rad, gives about
            // (2089, 2490); the angles step 40° and the last is 320°.
            seeds.Add(new Seed(new Vector2((float)Math.Sin(0),(float)Math.Cos(0))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((2*Math.PI)/9),(float)Math.Cos((2*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((4*Math.PI)/9),(float)Math.Cos((4*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((6*Math.PI)/9),(float)Math.Cos((6*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((8*Math.PI)/9),(float)Math.Cos((8*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((10*Math.PI)/9),(float)Math.Cos((10*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((12*Math.PI)/9),(float)Math.Cos((12*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((14*Math.PI)/9),(float)Math.Cos((14*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((16*Math.PI)/9),(float)Math.Cos((16*Math.PI)/9))*3250,2500,1));
            //fill factions list
            factions.Add(player);
            factions.Add(b);
            factions.Add(g);
            //reassign faction colors
            if(colorBlindMode)
            {
                foreach(Faction f in factions)
                {
                    f.switchColor();
                }
            }
            //set up collision detection grid
            ResetCDGrid(5000f);
            //add initial stars to game
            foreach(Faction f in factions)
            {
                // Stars spawn after ResetCDGrid(5000f), the size this map shares with the
                // impossible variant and below the 6000 of the Ray, Dart and Rocket maps.
                foreach(Sun s in f.Suns)
                {
                    for(int i = 0; i < 100; i++)
                    {
                        s.spawnStar(frame,rand.NextDouble() * Math.PI * 2);
                    }
                }
            }
            //reset scoring data
            scoreData.blueCurrentStrength = 100;
            // Score values are the same as on every other map.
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
        /// Impossible ball map, level 16: sun and seed coordinates, sizes and the ResetCDGrid value
        /// match LoadBallLevel; the only change is the suns' last argument, 1 for the player and 3
        /// for green and red instead of 2 for all three.
        /// </summary>
        private void LoadImpossibleBallLevel()
        {
            currentLevel = 16;
            scoreDisplayAlpha = 0f;
            scoreData = new StatData();
            //reset declared list
            factions = new List<Faction>();
            seeds = new List<Seed>();
            //create players
            player = new Faction(Color.Blue);
            Faction b = new Faction(Color.Red);
            Faction g = new Faction(Color.Green);
            //create player suns
            player.Suns.Add(new Sun(new Vector2(-1083,-625f), 2500, player, 1));
            g.Suns.Add(new Sun(    new Vector2(1083,-625f), 2500, g, 3));
            b.Suns.Add(new Sun(    new Vector2(0,1250f),       2500, b, 3));
            // The seed ring is identical to LoadBallLevel's: nine points 40° apart at radius 3250,
            // all taking 2500 and 1.
            seeds.Add(new Seed(new Vector2((float)Math.Sin(0),(float)Math.Cos(0))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((2*Math.PI)/9),(float)Math.Cos((2*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((4*Math.PI)/9),(float)Math.Cos((4*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((6*Math.PI)/9),(float)Math.Cos((6*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((8*Math.PI)/9),(float)Math.Cos((8*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((10*Math.PI)/9),(float)Math.Cos((10*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((12*Math.PI)/9),(float)Math.Cos((12*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((14*Math.PI)/9),(float)Math.Cos((14*Math.PI)/9))*3250,2500,1));
            seeds.Add(new Seed(new Vector2((float)Math.Sin((16*Math.PI)/9),(float)Math.Cos((16*Math.PI)/9))*3250,2500,1));
            //fill factions list
            factions.Add(player);
            factions.Add(b);
            factions.Add(g);
            //reassign faction colors
            if(colorBlindMode)
            {
                foreach(Faction f in factions)
                {
                    f.switchColor();
                }
            }
            //set up collision detection grid
            ResetCDGrid(5000f);
            //add initial stars to game
            foreach(Faction f in factions)
            {
                foreach(Sun s in f.Suns)
                {
                    for(int i = 0; i < 100; i++)
                    {
                        s.spawnStar(frame,rand.NextDouble() * Math.PI * 2);
                    }
                }
            }
            //reset scoring data
            scoreData.blueCurrentStrength = 100;
            // Score starts equal for every colour, unlike the sun arguments above.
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
        /// Hubs map, level 14: three hub centres lie 4000 units from the point (0,1000) at 120°
        /// spacing, and each hub carries one sun and two seeds on a triangle of radius 1000 around
        /// it.
        /// </summary>
        private void LoadHubsLevel()
        {
            currentLevel = 14;
            scoreDisplayAlpha = 0f;
            scoreData = new StatData();
            //reset declared list
            factions = new List<Faction>();
            seeds = new List<Seed>();
            //create players
            player = new Faction(Color.Blue);
            Faction b = new Faction(Color.Red);
            Faction g = new Faction(Color.Green);
            //create player suns
            Vector2 hubOne = new Vector2((float)Math.Sin(0),-(float)Math.Cos(0))*4000+new Vector2(0,1000);
            Vector2 hubTwo = new Vector2((float)Math.Sin((2*Math.PI)/3),-(float)Math.Cos((2*Math.PI)/3))*4000+new Vector2(0,1000);
            Vector2 hubThree = new Vector2((float)Math.Sin((4*Math.PI)/3),-(float)Math.Cos((4*Math.PI)/3))*4000+new Vector2(0,1000);
            // Offsets (0,-1000), (866,500) and (-866,500) each have length about 1000 and point
            // 120° apart; each sun takes the offset pointing away from (0,1000), so the player's
            // sun ends at (0,-4000), green's near (4330,3500) and red's near (-4330,3500). All
            // three suns take 3 as the last argument.
            player.Suns.Add(new Sun(new Vector2(0,-1000) + hubOne, 2500, player, 3));
            g.Suns.Add(new Sun(    new Vector2(866,500) + hubTwo, 2500, g, 3));
            b.Suns.Add(new Sun(    new Vector2(-866,500) + hubThree, 2500, b, 3));
            // Each hub's two seeds take the two offsets its sun did not use, e.g. hubOne's land at
            // (-866,-2500) and (866,-2500); all six seeds here use 6500 and 2.
            seeds.Add(new Seed(new Vector2(-866f,500) + hubOne,6500, 2));
            seeds.Add(new Seed(new Vector2(866f,500) + hubOne,6500, 2));
            seeds.Add(new Seed(new Vector2(0f,-1000) + hubTwo,6500, 2));
            seeds.Add(new Seed(new Vector2(-866f,500) + hubTwo,6500, 2));
            seeds.Add(new Seed(new Vector2(0f,-1000) + hubThree,6500, 2));
            seeds.Add(new Seed(new Vector2(866f,500) + hubThree,6500,2));
            //fill factions list
            factions.Add(player);
            factions.Add(b);
            factions.Add(g);
            //reassign faction colors
            if(colorBlindMode)
            {
                foreach(Faction f in factions)
                {
                    f.switchColor();
                }
            }
            //set up collision detection grid
            ResetCDGrid(8000f);
            //add initial stars to game
            foreach(Faction f in factions)
            {
                // ResetCDGrid got 8000 on this map, the largest value in the file, and the suns
                // here reach about 4330 units out in x.
                foreach(Sun s in f.Suns)
                {
                    for(int i = 0; i < 100; i++)
                    {
                        s.spawnStar(frame,rand.NextDouble() * Math.PI * 2);
                    }
                }
            }
            //reset scoring data
            scoreData.blueCurrentStrength = 100;
            // Score values are identical to the other maps.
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
    }
}

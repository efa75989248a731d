/*
 * Turns player mouse drags into movement orders for the player's stars, and gives the AI helpers
 * that pick stars, map a front-line distance over overlapping suns and seeds, and hand out orders.
 * It also converts between screen and game coordinates, picks textures by faction colour, and
 * rescales the recorded score lists into pixel points for the end graph. Player and AI orders both
 * go through the shared Order object, whose Oncomers field counts the stars assigned to it. The AI
 * distance pass writes DistanceFromEnemySun and stepsFromFront, which the neighbour queries and
 * order helpers can then work from.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;
using System.Windows;

#endregion

namespace Aurora_2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Aurora : Game
    {
        /// <summary>
        /// Stars of the player within the selection radius of the drag start `source` are ordered
        /// towards `dest`. A targeted sun (searched across all factions first) takes precedence,
        /// then a targeted seed, then the plain point. Each case adds a beacon and swaps out the
        /// highlights of targeted stars, and only one case runs per call.
        /// </summary>
        private void IssuePlayerOrder(Vector2 source, Vector2 dest, GameTime gameTime)
        { // for now let's just assume the mouse press was a valid interaction with the starfield
            // Hint 1: drag a star
            if (!hint1done && Vector2.Distance(source, dest) > 1000&&hintColor>=1&&hintStage==1) {
                hint1done = true;
                if (hintStage == 1){
                    hintStage++;
                    hintTimer = 0;
                }
            }
            // One Order is shared by every selected star. Its position starts at dest and is moved
            // onto the target only when at least one star is picked up.
            Order o = new Order(dest);
            foreach (Faction f in factions)
            {
                foreach (Sun s in f.Suns)
                {
                    if (s.Targeted)
                    {
                        // Hint 2 completes only when the targeted sun belongs to the player and
                        // more than 10 seconds have passed since timeGameStarted.
                        if ((!hint2done) && hintStage == 2 && hintColor > 0 && f.Equals(player))
                        {
                            if (gameTime.TotalGameTime.TotalSeconds - timeGameStarted > 10) // give them some time to explore with dragging
                            {
                                hint2done = true;
                                if (hintStage == 2)
                                {
                                    hintStage++;
                                    hintTimer = 0;
                                }
                            }
                        }
                        // The selection radius is multiplied by zoom because game units per screen
                        // pixel grow with zoom (see toGameVector), so the circle stays the same
                        // size on screen.
                        foreach (Star st in player.Stars){
                            if(Vector2.Distance(st.Position,source)<mouseSelectionRadius*zoom)
                            {
                                if (st.MyOrder != null)     // orders that were overwritten should be considered invalid/non binding
                                {                           // under assumption. if that assumption is wrong we can modify oncomers here
                                    --st.MyOrder.Oncomers;
                                }
                                // Decrementing the old order first and incrementing the new one
                                // keeps Oncomers equal to the number of stars currently holding
                                // each order.
                                st.MyOrder = o;
                                ++o.Oncomers;
                                o.TargetSun = s;
                                o.Position = s.Position;
                            }
                        }
                        // If no star was in range, o.Position is still dest, so the beacon marks
                        // the drag end rather than the sun.
                        beacons.Add(new Beacon(orderSource, o.Position));
                        foreach( Star star in player.Stars)
                        { // star outlining.
                            if (star.Targeted)
                            {
                                // The star's current highlight is aimed at the target, set fully
                                // visible and handed to starHighlights. The star then gets a fresh
                                // highlight with the same alpha, 1, so the handed-off one is no
                                // longer tied to it.
                                star.Highlight.Position = star.Position;
                                star.Highlight.setDirection(o.Position);
                                star.Highlight.Alpha = 1;
                                starHighlights.Add(star.Highlight);
                                StarHighlight freshHighlight = new StarHighlight(star.Position);
                                freshHighlight.Alpha = star.Highlight.Alpha;
                                star.Highlight = freshHighlight;
                            }
                        }
                        // Returning here means the first targeted sun found ends the search, and
                        // seeds and plain positions are not considered.
                        return;
                    }
                }
            }
            // Same assignment as the sun branch, but the order carries TargetSeed and sits on the
            // seed's position.
            foreach( Seed seed in seeds)
            {
                if(seed.Targeted)
                {
                    foreach(Star s in player.Stars)
                    {
                        if(Vector2.Distance(s.Position,source)<mouseSelectionRadius*zoom)
                        {
                            if (s.MyOrder != null)     // orders that were overwritten should be considered invalid/non binding
                            {                           // under assumption. if that assumption is wrong we can modify oncomers here
                                --s.MyOrder.Oncomers;
                            }
                            s.MyOrder = o;
                            ++o.Oncomers;
                            o.TargetSeed = seed;
                            o.Position = seed.Position;
                        }
                    }
                    beacons.Add(new Beacon(orderSource, o.Position));
                    foreach (Star star in player.Stars)
                    { // star outlining.
                        if (star.Targeted)
                        {
                            star.Highlight.Position = star.Position;
                            star.Highlight.setDirection(o.Position);
                            star.Highlight.Alpha = 1;
                            starHighlights.Add(star.Highlight);
                            StarHighlight freshHighlight = new StarHighlight(star.Position);
                            freshHighlight.Alpha = star.Highlight.Alpha;
                            star.Highlight = freshHighlight;
                        }
                    }
                    return;
                }
            }
            // i counts selected stars so that the first 101 (i from 0 to 100) share one order
            // point.
            int i = 0;
            foreach (Star st in player.Stars){ // inefficient but doesn't need to be fast because the starpool isn't that big and we're not in a tight loop
                if (Vector2.Distance(st.Position, source) < mouseSelectionRadius * zoom)
                {
                    // Each later star gets its own Order pushed off dest in a random direction by
                    // (i-100)^0.725 units. For example, i=101 lands 1 unit away and i=200 about 28
                    // units away, so large groups fan out instead of stacking on one point.
                    if (i > 100)  // if there's more than 101 things in this order, distribute them
                    {
                        double angle = rand.NextDouble() * System.Math.PI * 2;
                        Vector2 dirVector = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                        dirVector *= (float)Math.Pow(i-100, .725);
                        Order o2 = new Order(dest+dirVector);
                        if (st.MyOrder != null)     // orders that were overwritten should be considered invalid/non binding
                        {                           // under assumption. if that assumption is wrong we can modify oncomers here
                            --st.MyOrder.Oncomers;
                        }
                        st.MyOrder = o2;
                        ++o2.Oncomers;
                    }
                    else
                    {
                        if (st.MyOrder != null)     // orders that were overwritten should be considered invalid/non binding
                        {                           // under assumption. if that assumption is wrong we can modify oncomers here
                            --st.MyOrder.Oncomers;
                        }
                        st.MyOrder = o;
                        ++o.Oncomers;
                    }
                    ++i;
                }
            }
            // The plain-point beacon and highlights aim at the current mouse position converted to
            // game space, not at dest.
            beacons.Add(new Beacon(orderSource, toGameVector(new Vector2(Mouse.GetState().X, Mouse.GetState().Y))));
            foreach (Star star in player.Stars)
            { // star outlining.
                if (star.Targeted)
                {
                    star.Highlight.Position = star.Position;
                    star.Highlight.setDirection(toGameVector(new Vector2(Mouse.GetState().X, Mouse.GetState().Y)));
                    star.Highlight.Alpha = 1;
                    starHighlights.Add(star.Highlight);
                    StarHighlight freshHighlight = new StarHighlight(star.Position);
                    freshHighlight.Alpha = star.Highlight.Alpha;
                    star.Highlight = freshHighlight;
                }
            }
            
        }

        /// <summary>
        /// Takes stars in list order until their summed Power reaches totalPower, including the
        /// star that crosses it. With powers 3, 4, 5 and totalPower 6, it returns the first two
        /// (sum 7). If the total is never reached, every star is returned; an empty list gives an
        /// empty result.
        /// </summary>
        static private List<Star> AiSelectAttackingForce(List<Star> sourceStars, int totalPower)
        {
            List<Star> result = new List<Star>();
            int powerSoFar = 0;
            foreach (Star s in sourceStars)
            {
                result.Add(s);
                powerSoFar += s.Power;
                if (powerSoFar >= totalPower)
                    break;
            }
            return result;
        }
        /// <summary>
        /// Gathers stars of the faction whose NearestFriendlySun is the given sun, skipping stars
        /// with no nearest sun.
        /// </summary>
        static private List<Star> AiGetFriendlyStarsAroundSun(Sun target, Faction myfaction)
        {
            List<Star> result = new List<Star>();
            foreach (Star s in myfaction.Stars)
            {
                if(s.NearestFriendlySun != null && s.NearestFriendlySun.Equals(target) )
                {
                    result.Add(s);
                }
            }
            return result;
        }
        /// <summary>
        /// As AiGetFriendlyStarsAroundSun, but keeps only stars with no current order.
        /// </summary>
        static private List<Star> AiGetIdleFriendlyStarsAroundSun(Sun target, Faction myfaction)
        {
            List<Star> result = new List<Star>();
            foreach (Star s in myfaction.Stars)
            {
                if (s.MyOrder == null && s.NearestFriendlySun != null && s.NearestFriendlySun.Equals(target))
                {
                    result.Add(s);
                }
            }
            return result;
        }
        /// <summary>
        /// Gathers stars of every other faction whose NearestEnemySun is the given sun.
        /// </summary>
        static private List<Star> AiGetEnemyStarsAroundSun(Sun target, Faction myfaction)
        {
            List<Star> result = new List<Star>();
            foreach (Faction f in factions)
            {
                if (!f.Equals(myfaction))
                {
                    foreach (Star enemystar in f.Stars)
                    {
                        if (enemystar.NearestEnemySun != null && enemystar.NearestEnemySun.Equals(target))
                        {
                            result.Add(enemystar);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Floods a step count outward from the contact line with each enemy: a friendly sun
        /// overlapping an enemy sun gets 1, and each further overlap adds one, across both suns and
        /// seeds. The recursion only enters cells whose stored value exceeds the next step, so
        /// values can only drop and must start large for the pass to reach cells.
        /// </summary>
        static private void AiSetupDistancesFromEnemies(Faction myfaction) // to be called without changing the sun list
        {
            foreach (Faction f in factions) // for each faction
            {
                if (!f.Equals(myfaction)) //Ai execution only applies to ai, so if it's not us it's one of them
                {
                    foreach (Sun enemysun in f.Suns)// for each enemy sun
                    {
                        foreach (Sun suni in myfaction.Suns) // for each one of our suns
                        {
                            // Overlap here means the enemy sun's centre lies inside our sun's
                            // radius, compared squared to avoid a square root.
                            if (Vector2.DistanceSquared(enemysun.Position, suni.Position) < suni.RadiusSquared) // if they're overlapping
                            {
                                AiSetupDistancesFromEnemiesRecurse(suni, 1); // run recursion from origin cell
                            }
                        }
                        foreach (Seed seed in seeds) // using a seperate procedure for seeds would mean avoiding overhead, but it also means redundant code and a tragic lack of easily readable code
                        {
                            // For seeds the test uses the enemy sun's radius, so a seed gets step
                            // 1 when it sits inside that enemy sun.
                            if (Vector2.DistanceSquared(enemysun.Position, seed.Position) < enemysun.RadiusSquared)
                            {
                                AiSetupDistancesFromEnemiesRecurseSeedVariant(myfaction, seed, 1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Depth-first, a cell can be reached first by a longer path and later lowered by a shorter
        /// one. For example, sun A touching an enemy gets 1, sun B overlapping A gets 2, and a seed
        /// inside B gets 3.
        /// </summary>
        static private void AiSetupDistancesFromEnemiesRecurse(Sun sun, int dist) // travels internal cell network
        {
            sun.DistanceFromEnemySun = dist;
            foreach (Sun suni in sun.MyFaction.Suns)
            {
                // The loop also meets the sun itself, but its stored value equals dist, which is
                // not greater than dist+1, so it never recurses into itself.
                if (Vector2.DistanceSquared(sun.Position, suni.Position) < suni.RadiusSquared&&
                    suni.DistanceFromEnemySun>dist+1)// if this touches the suni and doesn't intersect anything closer
                {
                    AiSetupDistancesFromEnemiesRecurse(suni, dist+1);
                }
            }
            foreach (Seed seed in seeds) //inevitable redundancy
            {
                // Seeds are reached when their centre lies inside this sun's radius; seeds are not
                // owned by the faction, so the faction is passed along.
                if (Vector2.DistanceSquared(seed.Position, sun.Position) < sun.RadiusSquared && 
                    seed.stepsFromFront > dist + 1)
                {
                    AiSetupDistancesFromEnemiesRecurseSeedVariant(sun.MyFaction, seed, dist + 1);
                }
            }
        }
        /// <summary>
        /// Mirror of the sun recursion with a seed as the current cell. It uses the neighbour sun's
        /// radius for suns and this seed's radius for other seeds.
        /// </summary>
        static private void AiSetupDistancesFromEnemiesRecurseSeedVariant(Faction f, Seed seed, int dist) // travels internal cell network
        {
            seed.stepsFromFront = dist;
            foreach (Sun suni in f.Suns)
            {
                if (Vector2.DistanceSquared(seed.Position, suni.Position) < suni.RadiusSquared &&
                    suni.DistanceFromEnemySun > dist + 1)// if this touches the suni and doesn't intersect anything closer
                {
                    AiSetupDistancesFromEnemiesRecurse(suni, dist + 1);
                }
            }
            foreach (Seed seedi in seeds) //inevitable redundancy
            {
                if (Vector2.DistanceSquared(seed.Position, seedi.Position) < seed.RadiusSquared &&
                    seedi.stepsFromFront > dist + 1)
                {
                    AiSetupDistancesFromEnemiesRecurseSeedVariant(f, seedi, dist + 1);
                }
            }
        }
        /// <summary>
        /// Returns seeds whose centre lies inside the sun's radius.
        /// </summary>
        static private List<Seed> AiGetNeighborSeeds(Sun sun)
        {
            List<Seed> result = new List<Seed>();
            foreach (Seed seed in seeds)
            {
                if (Vector2.DistanceSquared(seed.Position, sun.Position) < sun.RadiusSquared) // and they intersect
                {
                    result.Add(seed);
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the given sun's radius. The sun itself is included whenever its radius is positive,
        /// since its distance to itself is zero.
        /// </summary>
        static private List<Sun> AiGetNeighborFriendlySuns(Sun sun)
        {
            List<Sun> result = new List<Sun>();
            foreach (Sun suni in sun.MyFaction.Suns)
            {
                if (Vector2.DistanceSquared(suni.Position, sun.Position) < sun.RadiusSquared) // and they intersect
                {
                    result.Add(suni);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns suns of other factions whose centre lies inside this sun's radius.
        /// </summary>
        static private List<Sun> AiGetNeighborEnemySuns(Sun sun)
        {
            List<Sun> result = new List<Sun>();
            foreach (Faction f in factions)
            {
                if (!f.Equals(sun.MyFaction))
                {
                    foreach (Sun suni in f.Suns) // for each enemy
                    {
                        if (Vector2.DistanceSquared(suni.Position, sun.Position) < sun.RadiusSquared) // and they intersect
                        {
                            result.Add(suni);
                        }
                    }
                }
            }
            return result;
        }
        #region orders
        /// <summary>
        /// Each AI order helper builds one Order, gives it to every listed star and raises Oncomers
        /// once per star; an empty list leaves the order unassigned.
        /// </summary>
        void AiAttackSunOrder(List<Star> stars, Sun target)
        {
            Order o = new Order(target.Position);
            foreach(Star star in stars)
            {
                star.MyOrder = o;
                ++o.Oncomers;
                o.TargetSun = target;
                o.Position = target.Position;
            }
        }
        void AiUpgradeSeedOrder(List<Star> stars, Seed target)
        {
            Order o = new Order(target.Position);
            foreach (Star star in stars)
            {
                star.MyOrder = o;
                ++o.Oncomers;
                o.TargetSeed = target;
                o.Position = target.Position;
            }
        }
        void AiAttackPosOrder(List<Star> stars, Vector2 target)
        {
            Order o = new Order(target);
            foreach (Star star in stars)
            {
                star.MyOrder = o;
                ++o.Oncomers;
            }
        }
        void AiUpgradeSunOrder(List<Star> stars, Sun target)
        {
            Order o = new Order(target.Position);
            foreach (Star star in stars)
            {
                star.MyOrder = o;
                ++o.Oncomers;
                o.TargetSun = target;
                o.Position = target.Position;
            }
        }
        #endregion
        public static Vector2 toScreenVector(Vector2 v)
        {
            // Inverse of toGameVector. With center (0,0), zoom 2 and resOffset (400,300), the game
            // point (200,100) maps to (100,50)+(400,300) = (500,350).
            return(v+center)/(float)zoom+resOffset;
        }
        public static Vector2 toGameVector(Vector2 v)
        {
            // Undoes toScreenVector: (500,350) with the same values gives (100,50)*2 = (200,100).
            return (v - resOffset) * (float)zoom - center;
        }
        Texture2D colorToStarTex(Color color)
        {
            // Exact colour match only; any other colour falls through to the white texture.
            if (color == Color.Blue)
                return tStarBlue;
            if (color == Color.Green)
                return tStarGreen;
            if (color == Color.Red)
                return tStarRed;
            if (color == Color.DarkMagenta)
                return tStarGreencb;
            if (color == Color.Yellow)
                return tStarRedcb;
            return tStarWhite;
        }
        Texture2D colorToSunTex(Color color)
        {
            // Same colour mapping as colorToStarTex, but for sun textures.
            if (color == Color.Blue)
                return tSunBlue;
            if (color == Color.Green)
                return tSunGreen;
            if (color == Color.Red)
                return tSunRed;
            if (color == Color.DarkMagenta)
                return tSunGreencb;
            if (color == Color.Yellow)
                return tSunRedcb;
            return tWhiteSun;
        }
        public static Texture2D colorsToClashTex(Color c1, Color c2)
        {
            // The tests run in order, and the first shared zero channel decides. Red (255,0,0)
            // with Green (0,128,0) both have zero blue, so they get the yellow clash. Red with
            // Blue share zero green and get magenta. Green with Blue share zero red and get cyan.
            if (c1 == c2)
                return tClash;
            if (c1.B == 0 && c2.B == 0)
                return tYellowClash;
            if (c1.G == 0 && c2.G == 0)
                return tMagentaClash;
            if (c1.R == 0 && c2.R == 0)
                return tCyanClash;
            return tClash;
        }

        // Takes a list and returns it in random order
        private List<E> MixList<E>(List<E> inputList)
        {
            // Each step moves a uniformly chosen remaining element to the result, which gives a
            // uniform shuffle. The caller's list is emptied along the way.
            List<E> result = new List<E>();
            Random randomNum = new Random();
            int pick = 0;

            while (inputList.Count > 0)
            {
                pick = randomNum.Next(0, inputList.Count);
                result.Add(inputList[pick]);
                inputList.RemoveAt(pick);
            }

            return result;
        }

        // turns the scores into display-friendly locations for the graph
        private void convertScoreListsToDisplayStyle()
        {
            // Scales the three score histories into pixel points for a 600 by 200 graph and fills
            // in vertical gaps. It then moves each sun marker onto its curve. Red and green scores
            // are indexed by the blue count, so they need at least as many entries as blue.
            int displayW = 600;
            double displayH = 200;// pixels
            double largest = 0; // also the maximum of the scale

            // The largest score over all three lists sets the top of the shared vertical scale.
            foreach (int p in blueScores)
            {
                if (p > largest)
                    largest = p;
            }
            foreach (int p in redScores)
            {
                if (p > largest)
                    largest = p;
            }
            foreach (int p in greenScores)
            {
                if (p > largest)
                    largest = p;
            }

            // Slot k receives sample floor(k*ratio). With 1500 samples the ratio is 2.5, so slots
            // take samples 0, 2, 5, 7, 10 and so on. Because ratio exceeds 1, each read index is
            // at or ahead of the write index, so no source is overwritten before it is read.
            // Entries past slot 599 stay in the lists but are not drawn.
            if (blueScores.Count > displayW) // lossily roll down to displayWidth entries, maintaining spacing
            {
                double keepRatio = (double)blueScores.Count / (double)displayW; // keep every x entries
                double index = 0;
                for (int i = 0; i < displayW; i++)
                {
                    blueScores[i] = blueScores[(int)index];
                    redScores[i] = redScores[(int)index];
                    greenScores[i] = greenScores[(int)index];
                    index += keepRatio;
                }
            }

            // count is the number of drawn columns: 600 after downsampling, fewer for a short
            // game.
            int count = displayW;
            if (blueScores.Count < count)   // if we have too few samples, lower our display resolution
                count = blueScores.Count;   // to match the number of samples

            // roundConst is the score change that spans 2 pixels. Dividing a jump by it gives how
            // many in-between points to add.
            double roundConst = 2 * largest / displayH;

            int height = 0;
            int newHeight = 0;
            double toCarve = 0;
            for (int i = 0; i < count; i++)
            {
                newHeight = blueScores[i];
                // Example: with largest 1000, roundConst is 10. A jump from 0 to 50 gives toCarve
                // 5, so column i gets points at 0, 2, 4, 6, 8 and 10 pixels. When toCarve is 0,
                // the j/toCarve term is avoided and one point is plotted. Height starts at 0, so
                // the first column rises from the axis.
                toCarve = System.Math.Abs(newHeight - height) / roundConst;

                for (int j = 0; j <= toCarve; j++)                          // fills in to smooth any incontinuities
                {
                    blueDisplayScores.Add(new Vector2(i, ((height + (newHeight - height) * (float)(toCarve == 0 ? 0 : (double)j / toCarve)) / (float)largest) * (float) displayH));
                }

                height = newHeight;
            }
            // Each curve restarts from zero height so it does not join onto the previous colour's
            // last value.
            height = 0;
            for (int i = 0; i < count; i++)
            {
                newHeight = redScores[i];
                toCarve = System.Math.Abs(newHeight - height) / roundConst;

                for (int j = 0; j <= toCarve; j++)
                {
                    redDisplayScores.Add(new Vector2(i, ((height + (newHeight - height) * (float)(toCarve == 0 ? 0 : (double)j / toCarve)) / (float)largest) * (float) displayH));
                }

                height = newHeight;
            }
            height = 0;
            for (int i = 0; i < count; i++)
            {
                newHeight = greenScores[i];
                toCarve = System.Math.Abs(newHeight - height) / roundConst;

                for (int j = 0; j <= toCarve; j++)
                {
                    greenDisplayScores.Add(new Vector2(i, ((height + (newHeight - height) * (float)(toCarve == 0 ? 0 : (double)j / toCarve)) / (float)largest) * (float) displayH));
                }

                height = newHeight;
            }
            int column;
            // A marker's X holds a raw sample index. It is mapped to a drawn column, its Y is set
            // to the curve height there, and X is rescaled to display width. With 1500 samples,
            // X=750 gives column 300; slot 300 holds sample floor(300*2.5)=750, so the marker
            // lands on the matching point and its X becomes 300.
            for (int i = 0; i < blueSunScores.Count; i++)
            {
                Vector3 marker = blueSunScores[i];
                column = (int)(marker.X * displayW / blueScores.Count); // loses resolution here
                if (blueScores.Count < displayW)
                    column = (int)marker.X;
                // Clamping keeps the column inside both the 600-column display and the blue list's
                // length.
                if (column >= displayW) // these shouldn't be needed, but present at 2am.
                    column = displayW-1;
                if (column >= blueScores.Count)
                    column = blueScores.Count - 1;
                marker.Y = ((float)blueScores[column] * (float)displayH / (float)largest);
                if (blueScores.Count > displayW)
                    marker.X *= ((float)displayW / (float)blueScores.Count);
                blueSunScores[i] = marker;
            }
            for (int i = 0; i < redSunScores.Count; i++)
            {
                Vector3 marker = redSunScores[i];
                column = (int)(marker.X * displayW / blueScores.Count); // loses resolution here
                if (blueScores.Count < displayW)
                    column = (int)marker.X;
                if (column >= displayW) // these shouldn't be needed, but present at 2am.
                    column = displayW - 1;
                if (column >= blueScores.Count)
                    column = blueScores.Count - 1;
                marker.Y = ((float)redScores[column] * (float)displayH / (float)largest);
                if (blueScores.Count > displayW)
                    marker.X *= ((float)displayW / (float)blueScores.Count);
                redSunScores[i] = marker;
            }
            for (int i = 0; i < greenSunScores.Count; i++)
            {
                Vector3 marker = greenSunScores[i];
                column = (int)(marker.X * displayW / blueScores.Count); // loses resolution here
                if (blueScores.Count < displayW)
                    column = (int)marker.X;
                if (column >= displayW) // these shouldn't be needed, but present at 2am.
                    column = displayW - 1;
                if (column >= blueScores.Count)
                    column = blueScores.Count - 1;
                marker.Y = ((float)greenScores[column] * (float)displayH / (float)largest);
                if (blueScores.Count > displayW)
                    marker.X *= ((float)displayW / (float)blueScores.Count);
                greenSunScores[i] = marker;
            }
        }
    }
}

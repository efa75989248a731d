/*
 * Runs part of each frame of the game: faction AI decisions, timing flags locked to the music, and
 * mouse and keyboard control of the camera and player orders. AiThink first resets the seed and
 * sun distance fields and rebuilds them per faction through AiSetupDistancesFromEnemies. It then
 * lets the player's faction defend its suns on its own, and gives the other factions a Regular,
 * Losing or Winning policy that spends idle star power on repairs, growth, seeds, attacks or
 * moves. UpdateOnBeats finds beat boundaries by comparing this frame's phase with the phase it
 * stored last frame. UpdateInput eases zoom and center toward targets that persist across frames,
 * then ties music volume to zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Aurora_2
{
    public partial class Aurora : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Issues orders for one AI step. Each branch reads power sums from the AiGet…AroundSun
        /// helpers and ends in AiUpgradeSunOrder, AiUpgradeSeedOrder, AiAttackSunOrder or
        /// AiAttackPosOrder, or gives no order. A continue moves on to the faction's next sun. A
        /// break ends that faction's sun loop for this call. A return leaves AiThink, so factions
        /// later in the list give no orders this call.
        /// </summary>
        private void AiThink()
        {
            // Distances are rebuilt from scratch on every call. The seed reset runs inside the
            // faction loop, so stepsFromFront values left by one faction's
            // AiSetupDistancesFromEnemies are set back to 1000000 before the next faction's call.
            // Only the current faction's suns get their DistanceFromEnemySun reset.
            foreach (Faction f in factions)
            {
                foreach (Seed s in Aurora_2.Aurora.seeds)
                {
                    s.stepsFromFront = 1000000;
                }
                foreach (Sun s in f.Suns)
                {
                    s.DistanceFromEnemySun = 1000000;
                }
                AiSetupDistancesFromEnemies(f);
            }

            // The second pass runs only after all distances are rebuilt, because the branches
            // below compare DistanceFromEnemySun between neighbouring suns. The player's faction
            // gets automatic defence only. The other factions act according to their Strategy
            // value.
            foreach (Faction f in factions)
            {
                // Automatic defence for the player's suns. Idle player stars are moved toward a
                // sun only when enough enemy stars have orders aimed close to it.
                if (f.Equals(player))
                {
                    foreach (Sun s in f.Suns)
                    {
                        List<Star> enemyStars = AiGetEnemyStarsAroundSun(s, f);
                        List<Star> idleStars = AiGetIdleFriendlyStarsAroundSun(s, f);

                        int numberOfAttackers = 0;
                        Vector2 centralPosition = Vector2.Zero;
                        foreach (Star star in enemyStars)
                        {
                            // An enemy star counts as an attacker only if its order point lies
                            // within 700 units of this sun (700² compared with squared distance).
                            // Its current position is averaged into centralPosition, so the
                            // defence faces where the attackers are now.
                            if (star.MyOrder != null && Vector2.DistanceSquared(star.MyOrder.Position, s.Position) < 700 * 700)
                            {
                                numberOfAttackers++;
                                centralPosition += star.Position;
                            }
                        }
                        centralPosition /= (float)numberOfAttackers;

                        // Health / 3 is integer division. With Health 9 the threshold is 3, so 4
                        // or more attackers trigger the defence.
                        if (numberOfAttackers > s.Health / 3)
                        {

                            // The defend point lies 400 units from the sun, on the line toward the
                            // attackers' centroid.
                            Vector2 defendPoint = centralPosition - s.Position;
                            defendPoint.Normalize();
                            defendPoint *= 400;
                            defendPoint += s.Position;

                            int num = 0;
                            foreach (Star star in idleStars)
                            {
                                // Only idle stars within 1000 units of the sun are drafted. Those
                                // already within 300 of the defend point still count toward num
                                // but keep their current order.
                                if (Vector2.DistanceSquared(star.Position, s.Position) < 1000 * 1000)
                                {
                                    num++;
                                    if (Vector2.DistanceSquared(star.Position, defendPoint) > 300 * 300)
                                    {
                                        star.MyOrder = new Order(defendPoint);
                                    }

                                    // Drafting stops once num exceeds 2.5 times the attacker
                                    // count. With 4 attackers the loop breaks at num 11, so at
                                    // most 11 stars are counted.
                                    if (num > numberOfAttackers * 2.5)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Regular policy. For each sun it tries, in order: repair, retreat or defend,
                    // then a frontier plan or an interior plan.
                    if (f.Strategy == AiStrategy.Regular)
                    {

                        foreach (Sun s in f.Suns)
                        {
                            List<Star> idleStars = AiGetIdleFriendlyStarsAroundSun(s, f);

                            // idlefriendlystrength sums Power over the idle stars only.
                            // friendlyStrength below sums every friendly star around the sun, so
                            // it is at least as large.
                            int idlefriendlystrength = 0;
                            foreach (Star star in idleStars)
                            {
                                idlefriendlystrength += star.Power;
                            }

                            List<Star> friendlyStars = AiGetFriendlyStarsAroundSun(s, f);
                            int friendlyStrength = 0;
                            foreach (Star star in friendlyStars)
                            {
                                friendlyStrength += star.Power;
                            }

                            // The idle sum is stored on the sun before the gate below, so it is
                            // updated even when this sun gives no orders.
                            s.idlenearbyfriendlystrength = idlefriendlystrength;

                            // Suns with 20 or less idle power give no orders this call.
                            if (idlefriendlystrength > 20)
                            {
                                List<Star> enemyStars = AiGetEnemyStarsAroundSun(s, f);

                                // A damaged sun is repaired before anything else. The continue
                                // skips the threat checks for this sun.
                                if(s.Health < s.MaxHealth)
                                {
                                    AiUpgradeSunOrder(idleStars, s);
                                    continue;
                                }

                                int numberOfAttackers = 0;
                                int totalEnemyPower = 0;
                                Vector2 centralPosition = Vector2.Zero;
                                foreach (Star star in enemyStars)
                                {
                                    // This policy uses a 300-unit radius around the sun for
                                    // attackers, narrower than the player's 700. Attackers' power
                                    // is summed into totalEnemyPower.
                                    if (star.MyOrder != null && Vector2.DistanceSquared(star.MyOrder.Position, s.Position) < 300 * 300)
                                    {
                                        numberOfAttackers++;
                                        centralPosition += star.Position;
                                        totalEnemyPower += star.Power;
                                    }
                                }
                                centralPosition /= (float)numberOfAttackers;

                                if (totalEnemyPower > 0)
                                {
                                    // Enemy power is weighed against the local stars plus
                                    // Health*Power plus 20. With friendly 100, Health 5 and Power
                                    // 4 the bar is 140, so an enemy power of 150 leads to a
                                    // pull-back.
                                    if (totalEnemyPower > friendlyStrength + s.Health * s.Power + 20)
                                    {
                                        List<Sun> neighboringFriendlySuns = AiGetNeighborFriendlySuns(s);
                                        bool retreat = false;
                                        Sun retreatingTowards = s;
                                        // The retreat target is the first neighbouring friendly
                                        // sun that is farther from enemy suns than this one. If
                                        // there is none, retreatingTowards stays this sun and
                                        // retreat stays false.
                                        foreach (Sun sun in neighboringFriendlySuns)
                                        {
                                            if (sun.DistanceFromEnemySun > s.DistanceFromEnemySun)
                                            {
                                                retreatingTowards = sun;
                                                retreat = true;
                                                break;
                                            }
                                        }

                                        // Every faction star whose nearest friendly sun is this
                                        // one, or whose order aims within 300 of it, gets the new
                                        // order. This includes busy stars, not only idle ones.
                                        foreach (Star star in f.Stars)
                                        {
                                            if (star.NearestFriendlySun.Equals(s) || (star.MyOrder != null && Vector2.DistanceSquared(s.Position, star.MyOrder.Position) < 300 * 300))
                                            {
                                                star.MyOrder = new Order(retreatingTowards.Position);
                                            }
                                        }
                                        // When no farther neighbour existed, the stars were
                                        // ordered to this sun itself, and control falls through to
                                        // the defence check.
                                        if (retreat)
                                        {
                                            continue;
                                        }
                                    }
                                    // The defence triggers when enemy power exceeds a third of the
                                    // local friendly power. The defend point sits 500 units from
                                    // the sun toward the attackers.
                                    if (totalEnemyPower > friendlyStrength / 3)
                                    {
                                        Vector2 defendPoint = centralPosition - s.Position;
                                        defendPoint.Normalize();
                                        defendPoint *= 500;
                                        defendPoint += s.Position;

                                        int num = 0;
                                        foreach (Star star in idleStars)
                                        {
                                            // num counts stars while the limit is totalEnemyPower,
                                            // a power sum. So at most totalEnemyPower + 1 idle
                                            // stars are drafted, whatever their Power. Stars
                                            // already within 300 of the point keep their orders
                                            // but still count.
                                            num++;
                                            if (Vector2.DistanceSquared(star.Position, defendPoint) > 300 * 300)
                                            {
                                                star.MyOrder = new Order(defendPoint);
                                            }

                                            if (num > totalEnemyPower * 1)
                                            {
                                                break;
                                            }
                                        }
                                        continue;
                                    }
                                }
                                // A DistanceFromEnemySun of 1 or less marks a sun that borders
                                // enemy suns. Such a sun weighs attacks against neighbouring enemy
                                // suns. Other suns take the interior plan further down.
                                if (s.DistanceFromEnemySun <= 1)
                                {
                                    List<Sun> neighboringSuns = AiGetNeighborEnemySuns(s);
                                    int totalSelfEnemyPower = 0;
                                    int lowestEnemyPower = 1000000;
                                    int highestEnemyPower = 0;
                                    Sun sunWithLowestEnemyPower = neighboringSuns[0];
                                    Sun sunWithHighestEnemyPower = neighboringSuns[0];
                                    // Each neighbouring enemy sun's strength is the power of its
                                    // own faction's stars around it. The loop tracks the total,
                                    // the weakest and the strongest. Both picks start at the first
                                    // neighbour, so ties keep the earlier sun.
                                    foreach (Sun se in neighboringSuns)
                                    {
                                        int seFriendlyStr = 0;
                                        List<Star> seFriendlyStars = AiGetFriendlyStarsAroundSun(se, se.MyFaction);
                                        foreach (Star star in seFriendlyStars)
                                        {
                                            seFriendlyStr += star.Power;
                                        }
                                        totalSelfEnemyPower += seFriendlyStr;
                                        if (seFriendlyStr < lowestEnemyPower)
                                        {
                                            lowestEnemyPower = seFriendlyStr;
                                            sunWithLowestEnemyPower = se;
                                        }
                                        if (seFriendlyStr > highestEnemyPower)
                                        {
                                            highestEnemyPower = seFriendlyStr;
                                            sunWithHighestEnemyPower = se;
                                        }
                                    }
                                    // Enemy stars around this sun are added to the total. The
                                    // stored neighboringenemystrength therefore covers both the
                                    // neighbours' garrisons and local intruders.
                                    int totalFriendlyEnemyPower = 0;
                                    List<Star> friendlyEnemyStars = AiGetEnemyStarsAroundSun(s, f);
                                    foreach (Star star in friendlyEnemyStars)
                                    {
                                        totalFriendlyEnemyPower += star.Power;
                                    }
                                    totalSelfEnemyPower += totalFriendlyEnemyPower;
                                    s.neighboringenemystrength = totalSelfEnemyPower;
                                    // An attack needs idle power above the weakest neighbour plus
                                    // 2×CautiousRating plus 100, and above the per-neighbour
                                    // average. With neighbours at 80 and 200, 40 local enemies and
                                    // CautiousRating 10, the total is 320 and the average 160.
                                    // Idle 210 passes both bars (200 and 160) and targets the 80
                                    // sun, with lowest + 100 + CautiousRating = 190 passed to
                                    // AiSelectAttackingForce.
                                    if (idlefriendlystrength > lowestEnemyPower + f.CautiousRating * 2 + 100 && idlefriendlystrength > totalSelfEnemyPower / neighboringSuns.Count)
                                    {
                                        AiAttackSunOrder(AiSelectAttackingForce(idleStars, lowestEnemyPower + 100 + f.CautiousRating), sunWithLowestEnemyPower);
                                    }
                                    else
                                    {
                                        // With more than 200 idle power there is a 0.25% chance
                                        // per call of a raid on a random neighbouring enemy sun,
                                        // passing 10000 to AiSelectAttackingForce.
                                        if (idlefriendlystrength > 200 && rand.NextDouble() < 0.0025)
                                        {
                                            Sun randomSun = neighboringSuns[rand.Next() % neighboringSuns.Count];
                                            AiAttackSunOrder(AiSelectAttackingForce(idleStars, 10000), randomSun);
                                        }
                                        else
                                        {
                                            List<Seed> neighboringSeeds = AiGetNeighborSeeds(s);
                                            // While the sun is below MaxPower, growth needs idle
                                            // power above the remaining growth cost
                                            // (NextGrowthCost − Growth) plus CautiousRating. It
                                            // also needs idle power above the neighbour average
                                            // minus 50.
                                            if (s.Power < s.MaxPower)
                                            {
                                                if (idlefriendlystrength > s.NextGrowthCost - s.Growth + f.CautiousRating && idlefriendlystrength > totalSelfEnemyPower / neighboringSuns.Count - 50)
                                                {
                                                    if (neighboringSeeds.Count > 0)
                                                    {
                                                        Seed seed = neighboringSeeds[rand.Next() % neighboringSeeds.Count];
                                                        int cautiousness = f.CautiousRating;
                                                        // A seed owned by another faction raises the
                                                        // required power by that seed's Growth. A seed owned
                                                        // by this faction adds nothing.
                                                        if (!seed.MyFaction.Equals(f))
                                                        {
                                                            cautiousness += seed.Growth;
                                                        }
                                                        if (idlefriendlystrength > 100 + cautiousness)
                                                        {
                                                            // With enough power for the seed, 40% of the time
                                                            // the seed is upgraded and otherwise the sun. The
                                                            // continue stops the fallback sun upgrade below from
                                                            // running as well.
                                                            if (rand.NextDouble() < 0.4)
                                                            {
                                                                AiUpgradeSeedOrder(AiSelectAttackingForce(idleStars, 100 + cautiousness), seed);
                                                            }
                                                            else
                                                            {
                                                                AiUpgradeSunOrder(idleStars, s);

                                                            }
                                                            continue;
                                                        }
                                                    }
                                                    // Reached when there are no seeds or the seed bar
                                                    // was not met. The sun upgrade is the fallback.
                                                    AiUpgradeSunOrder(idleStars, s);
                                                }
                                            }
                                            else
                                            {
                                                // At full power a frontier sun spends on a random
                                                // neighbouring seed. If it has no seeds, it may
                                                // attack instead.
                                                if (neighboringSeeds.Count > 0)
                                                {
                                                    Seed seed = neighboringSeeds[rand.Next() % neighboringSeeds.Count];
                                                    int cautiousness = f.CautiousRating;
                                                    if (!seed.MyFaction.Equals(f))
                                                    {
                                                        cautiousness += seed.Growth;
                                                    }
                                                    if (idlefriendlystrength > 100 + cautiousness)
                                                    {
                                                        AiUpgradeSeedOrder(AiSelectAttackingForce(idleStars, 100 + cautiousness), seed);
                                                    }
                                                }
                                                else
                                                {
                                                    // Attacks from a full sun without seeds need more
                                                    // than 3×CautiousRating + 200 idle power. The target
                                                    // is a random neighbour, replaced 30% of the time by
                                                    // the strongest one, with 50 + CautiousRating passed
                                                    // as the force argument.
                                                    if (idlefriendlystrength > f.CautiousRating * 3 + 200)
                                                    {
                                                        Sun destSun = neighboringSuns[rand.Next() % neighboringSuns.Count];
                                                        if (rand.NextDouble() < 0.3)
                                                        {
                                                            destSun = sunWithHighestEnemyPower;
                                                        }
                                                        AiAttackSunOrder(AiSelectAttackingForce(idleStars, 50 + f.CautiousRating), destSun);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Interior plan for suns not bordering an enemy. It tries a
                                    // seed, then sun growth, then a move toward the front.
                                    List<Sun> neighboringFriendlySuns = AiGetNeighborFriendlySuns(s);
                                    List<Seed> neighboringSeeds = AiGetNeighborSeeds(s);
                                    if (neighboringSeeds.Count > 0)
                                    {
                                        Seed seed = neighboringSeeds[rand.Next() % neighboringSeeds.Count];
                                        // Interior suns use half the CautiousRating, so they take
                                        // seeds more readily than frontier suns.
                                        int cautiousness = f.CautiousRating / 2;
                                        if (!seed.MyFaction.Equals(f))
                                        {
                                            cautiousness += seed.Growth;
                                        }
                                        if (idlefriendlystrength > 100 + cautiousness)
                                        {
                                            // With enough power for the seed, a sun still below
                                            // MaxPower upgrades itself instead 25% of the time.
                                            if (rand.NextDouble() < 0.25 && s.Power < s.MaxPower)
                                            {
                                                AiUpgradeSunOrder(idleStars, s);
                                                continue;
                                            }
                                            AiUpgradeSeedOrder(AiSelectAttackingForce(idleStars, 100 + cautiousness), seed);
                                            continue;
                                        }
                                    }
                                    // The growth bar also uses half caution. With NextGrowthCost
                                    // 100, Growth 30 and CautiousRating 20, idle power must exceed
                                    // 80.
                                    if (s.Power < s.MaxPower && idlefriendlystrength > s.NextGrowthCost - s.Growth + f.CautiousRating / 2)
                                    {
                                        AiUpgradeSunOrder(idleStars, s);
                                        continue;
                                    }
                                    // Only a full-power sun with no seeds moves its idle stars.
                                    // The target is the neighbouring friendly sun with the
                                    // smallest DistanceFromEnemySun, and this sun stays the target
                                    // if none is smaller.
                                    if (neighboringSeeds.Count <= 0 && s.Power >= s.MaxPower)
                                    {
                                        Sun moveTarget = s;
                                        foreach (Sun sun in neighboringFriendlySuns)
                                        {
                                            if (sun.DistanceFromEnemySun < moveTarget.DistanceFromEnemySun)
                                            {
                                                moveTarget = sun;
                                            }
                                        }
                                        // This threshold counts stars (more than 25), not power.
                                        // No move is issued when this sun is already the
                                        // frontmost.
                                        if (s.Power >= s.MaxPower && idleStars.Count > 25)
                                        {
                                            if (!s.Equals(moveTarget))
                                            {
                                                AiAttackPosOrder(idleStars, moveTarget.Position);
                                            }
                                            continue;
                                        }
                                    }
                                    continue;
                                }
                            }
                        }
                    }
                    else if (f.Strategy == AiStrategy.Losing)
                    {
                        // Losing policy. Attacks need a large surplus, and weak frontier suns move
                        // their idle stars to the sun farther from the enemy.
                        foreach (Sun s in f.Suns)
                        {
                            List<Star> idleStars = AiGetIdleFriendlyStarsAroundSun(s, f);
                            int idlefriendlystrength = 0;
                            foreach (Star star in idleStars)
                            {
                                idlefriendlystrength += star.Power;
                            }
                            s.idlenearbyfriendlystrength = idlefriendlystrength;
                            if (idlefriendlystrength > 10)
                            {
                                List<Star> enemyStars = AiGetEnemyStarsAroundSun(s, f);
                                // Repair happens only while at most 20 enemy stars are near the
                                // sun. The break ends this faction's loop, so its later suns give
                                // no orders this call.
                                if (idlefriendlystrength > 20 && s.Health < s.MaxHealth && enemyStars.Count <= 20)
                                {
                                    AiUpgradeSunOrder(idleStars, s);
                                    break;
                                }

                                List<Sun> neighboringFriendlySuns = AiGetNeighborFriendlySuns(s);
                                // The frontier branch here rates each neighbouring enemy sun by
                                // the stars hostile to this faction around it. Regular rates them
                                // by the stars of the sun's own owner.
                                if (s.DistanceFromEnemySun <= 1)
                                {
                                    List<Sun> neighboringSuns = AiGetNeighborEnemySuns(s);
                                    int totalEnemyPower = 0;
                                    int lowestEnemyPower = 1000000;
                                    Sun sunWithLowestEnemyPower = neighboringSuns[0];
                                    foreach (Sun se in neighboringSuns)
                                    {
                                        int seEnemyStr = 0;
                                        List<Star> seEnemyStars = AiGetEnemyStarsAroundSun(se, f);
                                        foreach (Star star in seEnemyStars)
                                        {
                                            seEnemyStr += star.Power;
                                        }
                                        totalEnemyPower += seEnemyStr;
                                        if (seEnemyStr < lowestEnemyPower)
                                        {
                                            lowestEnemyPower = seEnemyStr;
                                            sunWithLowestEnemyPower = se;
                                        }
                                    }
                                    int totalFriendlyEnemyPower = 0;
                                    List<Star> friendlyEnemyStars = AiGetEnemyStarsAroundSun(s, f);

                                    foreach (Star star in friendlyEnemyStars)
                                    {
                                        totalFriendlyEnemyPower += star.Power;
                                    }
                                    totalEnemyPower += totalFriendlyEnemyPower;
                                    s.neighboringenemystrength = totalEnemyPower;

                                    // Attacking the weakest neighbour needs idle power above the
                                    // whole total plus CautiousRating plus 200. The return then
                                    // ends AiThink for this call.
                                    if (idlefriendlystrength > totalEnemyPower + f.CautiousRating + 200)
                                    {
                                        AiAttackSunOrder(AiSelectAttackingForce(idleStars, lowestEnemyPower + 100 + f.CautiousRating / 2), sunWithLowestEnemyPower);
                                        return;
                                    }
                                    // When idle power is below half the total, the idle stars go
                                    // to the neighbouring friendly sun with the largest
                                    // DistanceFromEnemySun. This happens only with more than 15
                                    // idle power and when that sun is not this one.
                                    if (idlefriendlystrength < totalEnemyPower / 2)
                                    {
                                        Sun moveTarget = s;
                                        foreach (Sun sun in neighboringFriendlySuns)
                                        {
                                            if (sun.DistanceFromEnemySun > moveTarget.DistanceFromEnemySun)
                                            {
                                                moveTarget = sun;
                                            }
                                        }
                                        if (idlefriendlystrength > 15 && !moveTarget.Equals(s))
                                        {
                                            AiAttackPosOrder(idleStars, moveTarget.Position);
                                        }
                                    }
                                    // Growth needs idle power above NextGrowthCost + 150 and above
                                    // total − 150. A successful order returns from AiThink.
                                    if (s.Power < s.MaxPower)
                                    {
                                        if (idlefriendlystrength > s.NextGrowthCost + 150 && idlefriendlystrength > totalEnemyPower - 150)
                                        {
                                            AiUpgradeSunOrder(AiSelectAttackingForce(idleStars, 100), s);
                                            return;
                                        }
                                    }
                                    else if (idlefriendlystrength > 200)
                                    {
                                        // At full power with more than 200 idle power there is a
                                        // 1% chance per call of attacking the weakest neighbour
                                        // with 10000 passed as the force argument.
                                        if (rand.NextDouble() < 0.01)
                                        {
                                            AiAttackSunOrder(AiSelectAttackingForce(idleStars, 10000), sunWithLowestEnemyPower);
                                            return;
                                        }
                                        continue;
                                    }
                                    continue;
                                }
                                else
                                {
                                    // The interior branch picks the neighbouring seed closest to
                                    // the sun by squared distance, not a random seed.
                                    List<Seed> neighboringSeeds = AiGetNeighborSeeds(s);
                                    if (neighboringSeeds.Count > 0)
                                    {
                                        Seed closestSeed = neighboringSeeds[0];
                                        float closestSeedsDistance = float.PositiveInfinity;
                                        foreach (Seed seed in neighboringSeeds)
                                        {
                                            if (Vector2.DistanceSquared(seed.Position, s.Position) < closestSeedsDistance)
                                            {
                                                closestSeedsDistance = Vector2.DistanceSquared(seed.Position, s.Position);
                                                closestSeed = seed;
                                            }
                                        }
                                        int cautiousness = f.CautiousRating;
                                        if (!closestSeed.MyFaction.Equals(f))
                                        {
                                            cautiousness += closestSeed.Growth;
                                        }
                                        // The seed bar here is 150 + cautiousness. The break ends
                                        // the faction's sun loop after one seed order.
                                        if (idlefriendlystrength > 150 + cautiousness)
                                        {
                                            AiUpgradeSeedOrder(AiSelectAttackingForce(idleStars, 150 + cautiousness), closestSeed);
                                            break;
                                        }
                                    }
                                    // The sun upgrade passes the remaining growth cost
                                    // (NextGrowthCost − Growth) as the force argument.
                                    if (s.Power < s.MaxPower && idlefriendlystrength > s.NextGrowthCost - s.Growth + f.CautiousRating)
                                    {
                                        AiUpgradeSunOrder(AiSelectAttackingForce(idleStars, s.NextGrowthCost - s.Growth), s);
                                        return;
                                    }
                                    // The move needs full power and more than 200 idle stars. The
                                    // destination is offset 110 units along X from the frontmost
                                    // neighbouring friendly sun, or from this sun if none is
                                    // closer to the enemy.
                                    Sun moveTarget = s;
                                    foreach (Sun sun in neighboringFriendlySuns)
                                    {
                                        if (sun.DistanceFromEnemySun < moveTarget.DistanceFromEnemySun)
                                        {
                                            moveTarget = sun;
                                        }
                                    }
                                    if (s.Power >= s.MaxPower && idleStars.Count > 200)
                                    {
                                        AiAttackPosOrder(idleStars, moveTarget.Position + new Vector2(110, 0));
                                        break;
                                    }

                                }
                            }
                        }
                    }
                    else if (f.Strategy == AiStrategy.Winning)
                    {
                        // Winning policy. It has the same repair rule as Losing, attacks with
                        // everything it can select, and sends help to neighbouring friendly suns
                        // under pressure.
                        foreach (Sun s in f.Suns)
                        {
                            List<Star> idleStars = AiGetIdleFriendlyStarsAroundSun(s, f);
                            int idlefriendlystrength = 0;
                            foreach (Star star in idleStars)
                            {
                                idlefriendlystrength += star.Power;
                            }
                            s.idlenearbyfriendlystrength = idlefriendlystrength;
                            if (idlefriendlystrength > 10)
                            {
                                List<Star> enemyStars = AiGetEnemyStarsAroundSun(s, f);
                                if (idlefriendlystrength > 20 && s.Health < s.MaxHealth && enemyStars.Count <= 20)
                                {
                                    AiUpgradeSunOrder(idleStars, s);
                                    break;
                                }
                                if (s.DistanceFromEnemySun <= 1)
                                {
                                    List<Sun> neighboringSuns = AiGetNeighborEnemySuns(s);
                                    int totalEnemyPower = 0;
                                    int lowestEnemyPower = 1000000;
                                    Sun sunWithLowestEnemyPower = neighboringSuns[0];
                                    foreach (Sun se in neighboringSuns)
                                    {
                                        int seEnemyStr = 0;
                                        List<Star> seEnemyStars = AiGetEnemyStarsAroundSun(se, f);
                                        foreach (Star star in seEnemyStars)
                                        {
                                            seEnemyStr += star.Power;
                                        }
                                        totalEnemyPower += seEnemyStr;
                                        if (seEnemyStr < lowestEnemyPower)
                                        {
                                            lowestEnemyPower = seEnemyStr;
                                            sunWithLowestEnemyPower = se;
                                        }
                                    }
                                    int totalFriendlyEnemyPower = 0;
                                    List<Star> friendlyEnemyStars = AiGetEnemyStarsAroundSun(s, f);

                                    foreach (Star star in friendlyEnemyStars)
                                    {
                                        totalFriendlyEnemyPower += star.Power;
                                    }
                                    totalEnemyPower += totalFriendlyEnemyPower;
                                    s.neighboringenemystrength = totalEnemyPower;

                                    // Attacks use the same surplus rule as Losing but pass 100000
                                    // to AiSelectAttackingForce, so the force argument does not
                                    // shrink with the target's strength.
                                    if (idlefriendlystrength > totalEnemyPower + f.CautiousRating + 200)
                                    {
                                        AiAttackSunOrder(AiSelectAttackingForce(idleStars, 100000), sunWithLowestEnemyPower);
                                        return;
                                    }
                                    // Frontier growth tolerates more enemy power here (total −
                                    // 200) than under Losing.
                                    if (s.Power < s.MaxPower && idlefriendlystrength > s.NextGrowthCost + 150 && idlefriendlystrength > totalEnemyPower - 200)
                                    {
                                        AiUpgradeSunOrder(AiSelectAttackingForce(idleStars, 100), s);
                                        return;
                                    }

                                    List<Seed> neighboringSeeds = AiGetNeighborSeeds(s);
                                    if (neighboringSeeds.Count > 0)
                                    {
                                        Seed closestSeed = neighboringSeeds[0];
                                        float closestSeedsDistance = float.PositiveInfinity;
                                        foreach (Seed seed in neighboringSeeds)
                                        {
                                            if (Vector2.DistanceSquared(seed.Position, s.Position) < closestSeedsDistance)
                                            {
                                                closestSeedsDistance = Vector2.DistanceSquared(seed.Position, s.Position);
                                                closestSeed = seed;
                                            }
                                        }
                                        int cautiousness = f.CautiousRating;
                                        if (!closestSeed.MyFaction.Equals(f))
                                        {
                                            cautiousness += closestSeed.Growth;
                                        }
                                        // A frontier sun takes the closest seed only above 200 +
                                        // cautiousness, but passes just 100 + cautiousness as the
                                        // force argument.
                                        if (idlefriendlystrength > 200 + cautiousness)
                                        {
                                            AiUpgradeSeedOrder(AiSelectAttackingForce(idleStars, 100 + cautiousness), closestSeed);
                                            break;
                                        }
                                    }
                                    continue;

                                }
                                // Before its own plans, an interior sun checks its neighbouring
                                // friendly suns. For each it sums hostile power and friendly power
                                // around that sun.
                                List<Sun> neighbors = AiGetNeighborFriendlySuns(s);
                                foreach (Sun sun in neighbors)
                                {
                                    int totalEnemyPower = 0;
                                    List<Star> friendlyEnemyStars = AiGetEnemyStarsAroundSun(sun, f);

                                    foreach (Star star in friendlyEnemyStars)
                                    {
                                        totalEnemyPower += star.Power;
                                    }
                                    int totalFriendlyPower = 0;
                                    List<Star> friendlyFriendlyStars = AiGetFriendlyStarsAroundSun(sun, f);
                                    foreach (Star star in friendlyFriendlyStars)
                                    {
                                        totalFriendlyPower += star.Power;
                                    }
                                    // Help is sent when friendly power is below enemy power minus
                                    // half the neighbour's Health. With enemy 120 and Health 40,
                                    // friendly below 100 draws all idle stars to a point 110 units
                                    // along X from that sun, and AiThink returns.
                                    if (totalFriendlyPower < totalEnemyPower - sun.Health/2)
                                    {
                                        AiAttackPosOrder(idleStars, sun.Position + new Vector2(110, 0));
                                        return;
                                    }
                                }
                                List<Seed> neighborSeeds = AiGetNeighborSeeds(s);
                                if (neighborSeeds.Count > 0)
                                {
                                    Seed closestSeed = neighborSeeds[0];
                                    float closestSeedsDistance = float.PositiveInfinity;
                                    foreach (Seed seed in neighborSeeds)
                                    {
                                        if (Vector2.DistanceSquared(seed.Position, s.Position) < closestSeedsDistance)
                                        {
                                            closestSeedsDistance = Vector2.DistanceSquared(seed.Position, s.Position);
                                            closestSeed = seed;
                                        }
                                    }
                                    // Winning interior suns ignore CautiousRating for seeds. Only
                                    // a foreign seed's Growth raises the bar.
                                    int cautiousness = 0;
                                    if (!closestSeed.MyFaction.Equals(f))
                                    {
                                        cautiousness += closestSeed.Growth;
                                    }
                                    if (idlefriendlystrength > 100 + cautiousness)
                                    {
                                        AiUpgradeSeedOrder(AiSelectAttackingForce(idleStars, 150 + cautiousness), closestSeed);
                                        break;
                                    }
                                }
                                // Interior growth needs a 200-power margin above the remaining
                                // cost plus CautiousRating.
                                if (s.Power < s.MaxPower && idlefriendlystrength > s.NextGrowthCost - s.Growth + f.CautiousRating + 200)
                                {
                                    AiUpgradeSunOrder(AiSelectAttackingForce(idleStars, s.NextGrowthCost - s.Growth), s);
                                    return;
                                }
                                Sun moveTarget = s;
                                foreach (Sun sun in neighbors)
                                {
                                    if (sun.DistanceFromEnemySun < moveTarget.DistanceFromEnemySun)
                                    {
                                        moveTarget = sun;
                                    }
                                }
                                // With more than 150 idle stars at full power, 50 is passed to
                                // AiSelectAttackingForce and the selected stars move to the
                                // frontmost neighbour, offset 110 along X.
                                if (s.Power >= s.MaxPower && idleStars.Count > 150)
                                {
                                    AiAttackPosOrder(AiSelectAttackingForce(idleStars, 50), moveTarget.Position + new Vector2(110, 0));
                                    break;
                                }
                                
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the world position with toScreenVector and tests it against the window size.
        /// The comparisons are strict, so a point exactly on an edge (X 0 or Xresolution) counts as
        /// off-screen.
        /// </summary>
        public static bool isOnScreen(Vector2 pos)
        {
            Vector2 location;
            location = toScreenVector(pos);
            return (location.X > 0 && location.X < Xresolution && location.Y > 0 && location.Y < Yresolution);
        }

        /// <summary>
        /// Starts a timed transition to another menu state. A hold below 1 is raised to 1, so zero
        /// or negative input still gives a one-unit hold phase. The countdowns and the stored
        /// durations start with equal values, alpha starts at 0, and stateChanging is set last.
        /// </summary>
        private void changeState(MenuState myState, Color myColor, int up, int hold, int down)
        {
            if (hold < 1)
            {
                hold = 1;
            }
            newState = myState;
            stateTransitionColor = myColor;
            stateTransitionAlpha = 0;
            transitionCountdownUp = up;
            transitionCountdownHold = hold;
            transitionCountdownDown = down;
            transitionUp = up;
            transitionHold = hold;
            transitionDown = down;
            stateChanging = true;
        }

        /// <summary>
        /// Sets one-frame flags for beat subdivisions. elapsedSeconds is game time plus an offset
        /// that re-syncs to the music position on each full beat.
        /// </summary>
        private void UpdateOnBeats(GameTime gameTime)
        {
            elapsedSeconds = gameTime.TotalGameTime.TotalSeconds + elapsedOffset;

            // Each value is the time since the last boundary of that subdivision. Halving the
            // period repeatedly gives half, quarter, eighth and sixteenth beats.
            double thisBeatPortion = elapsedSeconds % beatSeconds;
            double thisHalfPortion = elapsedSeconds % (beatSeconds / 2);
            double thisQuarterPortion = elapsedSeconds % (beatSeconds / 4);
            double thisEighthPortion = elapsedSeconds % (beatSeconds / 8);
            double thisSixteenthPortion = elapsedSeconds % (beatSeconds / 16);
            // The sound-start flags and beat flags are cleared first, so each stays true only for
            // the frame in which it is set.
            sunSoundStarting = false;
            sunGrowSoundStarting = false;
            sunHitSoundStarting = false;
            starSoundStarting = false;
            beatFull = false;
            beatHalf = false;
            beatQuarter = false;
            beatEighth = false;
            beatSixteenth = false;
            // A boundary is detected when the phase drops below last frame's phase. With
            // beatSeconds 0.5, a previous phase of 0.49 and a current one of 0.01, the wrap means
            // a new beat began.
            if (thisBeatPortion < beatPortion)
            {
                beatFull = true;
                // On each full beat the offset becomes music position minus game time. Later
                // frames then measure beats from MediaPlayer.PlayPosition, which keeps drift from
                // building up.
                elapsedOffset = MediaPlayer.PlayPosition.TotalSeconds - gameTime.TotalGameTime.TotalSeconds;
            }
            if (thisHalfPortion < halfPortion)
            {
                beatHalf = true;
            }
            if (thisQuarterPortion < quarterPortion)
            {
                beatQuarter = true;
            }
            if (thisEighthPortion < eighthPortion)
            {
                beatEighth = true;
            }
            // currentSixteenthNum counts sixteenths from 0 to 15 and wraps after 15.
            if (thisSixteenthPortion < sixteenthPortion)
            {
                beatSixteenth = true;
                currentSixteenthNum++;
                if (currentSixteenthNum > 15)
                {
                    currentSixteenthNum = 0;
                }
                // A beat boundary normally coincides with a sixteenth boundary. So at each beat
                // the counter resets to 0 and a new 16-step pattern is chosen.
                if (beatFull)
                {

                    currentSixteenthNum = 0;
                    int myStrength = 0;
                    int enemyStrength = 0;
                    int myStarNum = 0;
                    int enemyStarNum = 0;
                    foreach (Faction f in factions)
                    {
                        if (f.Equals(player))
                        {
                            myStarNum += f.Stars.Count;
                            foreach (Sun s in f.Suns)
                            {
                                myStrength += s.Power;
                            }
                        }
                        else
                        {
                            enemyStarNum += f.Stars.Count;
                            foreach (Sun s in f.Suns)
                            {
                                enemyStrength += s.Power;
                            }
                        }
                    }
                    // Winning and losing both need a two- or three-fold gap in sun Power and star
                    // count together. With my power 10 against 4 and 50 stars against 20, both
                    // exceed double, so a winning sequence is drawn.
                    bool winning = (myStrength > enemyStrength * 2 && myStarNum > enemyStarNum * 2);
                    bool losing = (myStrength * 3 < enemyStrength && myStarNum * 3 < enemyStarNum);
                    if (winning)
                    {
                        currentBattleSequence = winningSequences[rand.Next() % winningSequences.Count];
                    }
                    else if (losing)
                    {
                        currentBattleSequence = losingSequences[rand.Next() % losingSequences.Count];
                    }
                    else
                    {
                        currentBattleSequence = battleSequences[rand.Next() % battleSequences.Count];
                    }
                }

                // The counter ranges from 0 to 15, so each sequence list must hold at least 16
                // entries.
                currentSixteenth = currentBattleSequence[currentSixteenthNum];
            }
            // The phases are saved so the next frame's wrap comparisons have a previous value.
            beatPortion = thisBeatPortion;
            halfPortion = thisHalfPortion;
            quarterPortion = thisQuarterPortion;
            eighthPortion = thisEighthPortion;
            sixteenthPortion = thisSixteenthPortion;
        }

        /// <summary>
        /// Reads input for one frame, then moves the camera and sets music volume.
        /// </summary>
        private void UpdateInput(GameTime gameTime)
        {
            MouseState currentMouseState = Mouse.GetState();
            // The scroll change is the difference from the wheel value stored last frame. A
            // positive change lowers the zoom target further down.
            double signedScrollChange = (double)currentMouseState.ScrollWheelValue - (double)scrollValue;
            scrollValue = Mouse.GetState().ScrollWheelValue;
            if (signedScrollChange != 0)
            {
                Console.WriteLine(signedScrollChange);
            }
            // Holding W or S adds ±20 per frame to the scroll change, so the keys zoom like the
            // wheel.
            if (keyboardState.IsKeyDown(Keys.W))
            {
                signedScrollChange += 20;
            }
            if (keyboardState.IsKeyDown(Keys.S))
            {
                signedScrollChange -= 20;
            }

            if(hintsOn)
            {
                // The first hint stage advances only on zoom input once hintTimer exceeds 5, and
                // then the timer restarts.
                if(hintStage == 0 && hintTimer > 5 && signedScrollChange != 0 && hintColor >= 1)
                {
                    hintStage++;
                    hintTimer = 0;
                    if (hintColor == 0)
                    {
                        if (hint1done)
                        {
                            hintStage++;
                        }
                        currentHint = tHint2;
                        if(hintStage == 2)
                        {
                            if (hint2done)
                            {
                                hintStage++;
                            }
                            currentHint = tHint3;
                        }
                        if (hintStage == 3)
                        {
                            hintStage++;
                        }
                    }
                }
            }

            if (!endingfinale)
            {
                // On press, the world position under the cursor and the current zoom are recorded
                // as the order's source.
                if (rightPressed || leftPressed)
                {
                    orderSource = toGameVector(cursorPos);
                    orderZoom = zoom;
                }

                // On release, the order's destination is the mouse position converted to world
                // space.
                if (rightReleased || leftReleased)
                {
                    MouseState mState = Mouse.GetState();
                    Vector2 mousePosition = toGameVector(new Vector2(mState.X, Mouse.GetState().Y));

                    // Destinations beyond maxViewRadius + 3000 are pulled in along the same
                    // direction. With a limit of 8000, (10000, 0) becomes (8000, 0).
                    if (mousePosition.Length() > maxViewRadius + 3000)
                    {
                        mousePosition.Normalize();
                        mousePosition *= (maxViewRadius + 3000);
                    }

                    IssuePlayerOrder(orderSource, mousePosition, gameTime);
                }

                // cursorRange is compared with squared distances, so it is a squared radius. At
                // zoom 1 it is 40000, a radius of 200. At zoom 16, 16^0.75 = 8 gives 320000, a
                // radius of about 566.
                float cursorRange = (float)(40000 * Math.Pow(zoom, .75));
                foreach (Faction f in factions)
                {
                    foreach (Sun s in f.Suns)
                    {
                        float distSquaredFromCursor = Vector2.DistanceSquared(toGameVector(cursorPos), s.Position);
                        if (distSquaredFromCursor < cursorRange)
                        {
                            // Suns in range are highlighted if they are enemy suns or player suns
                            // lacking Power or Health. Full, healthy player suns are cleared.
                            if (!s.MyFaction.Equals(player) || s.Power < s.MaxPower || s.Health < s.MaxHealth)
                            {
                                s.Targeted = true;
                            }
                            else
                            {
                                s.Targeted = false;
                            }

                        }
                        else
                        {
                            s.Targeted = false;
                        }
                    }
                }
                // Seeds in range are highlighted whoever owns them.
                foreach (Seed s in seeds)
                {
                    float distSquaredFromCursor = Vector2.DistanceSquared(toGameVector(cursorPos), s.Position);
                    if (distSquaredFromCursor < cursorRange)
                    {
                        s.Targeted = true;
                    }
                    else
                    {
                        s.Targeted = false;
                    }
                }
            }


            // During the ending, the center shrinks 1% per frame toward the origin. Zoom moves 1%
            // of the way toward 10 each frame: zoom 110 becomes 109. zoomTarget follows, so no
            // easing fights it.
            if (endingfinale && !stateChanging)
            {
                center *= (float)0.99;
                zoom -= 10;
                zoom *= .99f;
                zoom += 10;
                zoomTarget = zoom;
            }
            else
            {
                // Larger zoom means a wider view, as the edge-pan speed 5 + 5·zoom and the volume
                // 1/(zoom + 1) show. A wheel change of 120 lowers zoomTarget by 0.6. From rest the
                // step is 0.6/15 = 0.04, capped at maxZoomSpeed. zoomSpeed is recomputed only when
                // input arrives.
                if (signedScrollChange != 0)
                {
                    centerTarget = toGameVector(cursorPos);
                    zoomTarget -= signedScrollChange / 200;
                    zoomSpeed = Math.Abs(zoomTarget - zoom)/15;
                    if (zoomSpeed > maxZoomSpeed)
                    {
                        zoomSpeed = maxZoomSpeed;
                    }
                }
                // Each zoom step moves center by dirToCenter scaled by zoomSpeed/zoom, with the
                // sign following the zoom direction. The shift therefore grows with the relative
                // size of the step.
                Vector2 dirToCenter = centerTarget + center;
                // Within one step of the target, the target is set to the current zoom instead of
                // jumping, so easing ends there.
                if(Math.Abs(zoomTarget - zoom) < zoomSpeed)
                {
                    zoomTarget = zoom;
                }
                else if (zoom < zoomTarget)
                {
                    zoom += zoomSpeed;
                    center += dirToCenter * (float)(zoomSpeed / zoom);
                }
                else if (zoom > zoomTarget)
                {
                    zoom -= zoomSpeed;
                    center -= dirToCenter * (float)(zoomSpeed / zoom);
                }
                
                // Zoom limits are skipped while a state transition runs, so zoom can leave the
                // range during one.
                if (!stateChanging)
                {
                    if (zoom < minZoom)
                    {
                        zoom = minZoom;
                    }
                    if (zoom > maxZoom)
                    {
                        zoom = maxZoom;
                    }
                    if (zoomTarget < minZoom)
                    {
                        zoomTarget = minZoom;
                    }
                    if (zoomTarget > maxZoom)
                    {
                        zoomTarget = maxZoom;
                    }
                }

                // A 50-pixel border pans the view by 5 + 5·zoom per frame; at zoom 2 that is 15.
                // The right and bottom edges decrease center, the left and top edges increase it.
                if (cursorPos.X > Xresolution - 50)
                {
                    center.X -= (5 + 5 * (float)zoom);
                }
                if (cursorPos.X < 50)
                {
                    center.X += (5 + 5 * (float)zoom);
                }
                if (cursorPos.Y > Yresolution - 50)
                {
                    center.Y -= (5 + 5 * (float)zoom);
                }
                if (cursorPos.Y < 50)
                {
                    center.Y += (5 + 5 * (float)zoom);
                }

                // Arrow keys pan by 10 + 5·zoom per frame, with the same signs as edge panning.
                if (keyboardState.IsKeyDown(Keys.Up))
                {
                    center.Y += (10 + 5 * (float)zoom);
                }
                if (keyboardState.IsKeyDown(Keys.Down))
                {
                    center.Y -= (10 + 5 * (float)zoom);
                }
                if (keyboardState.IsKeyDown(Keys.Right))
                {
                    center.X -= (10 + 5 * (float)zoom);
                }
                if (keyboardState.IsKeyDown(Keys.Left))
                {
                    center.X += (10 + 5 * (float)zoom);
                }



            }

            // Volume falls as zoom rises: zoom 3 gives 0.25 + 0.05 = 0.3. Zoom 0 gives 1.05, which
            // is clamped to 1.
            zoomVolumeCoefficient = (float)(1f / (zoom + 1));
            zoomVolumeCoefficient += 0.05f;
            if (zoomVolumeCoefficient > 1)
            {
                zoomVolumeCoefficient = 1;
            }
            if (zoomVolumeCoefficient < 0)
            {
                zoomVolumeCoefficient = 0;
            }

            // Volume is left alone during state transitions.
            if (!stateChanging)
            {
                MediaPlayer.Volume = zoomVolumeCoefficient;
            }


            // Each axis of center is clamped to ±maxViewRadius separately, so the camera is
            // bounded by a square. Order destinations are bounded by a circle instead.
            if (center.Y < -maxViewRadius)
            {
                center.Y = -maxViewRadius;
            }
            if (center.Y > maxViewRadius)
            {
                center.Y = maxViewRadius;
            }
            if (center.X < -maxViewRadius)
            {
                center.X = -maxViewRadius;
            }
            if (center.X > maxViewRadius)
            {
                center.X = maxViewRadius;
            }
        }
    }
}

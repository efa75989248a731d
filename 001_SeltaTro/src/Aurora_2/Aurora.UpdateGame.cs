/*
 * Advances one frame of a match and reads the mouse. UpdateGame handles key presses for pause,
 * quit and selection radius first. While unpaused it checks for conquest, steps the ending
 * countdown through fade, score screen and return to menu, runs hints, and updates suns, stars,
 * seeds and effect lists while logging score history by colour. It calls AiThink on half beats.
 * Key and button presses are found by comparing with keyboardState and mouse from the previous
 * frame, so each is overwritten only after its comparisons; UpdateMouse supplies the leftPressed
 * and rightPressed flags the score screen waits on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Security.Cryptography;

using Color = Microsoft.Xna.Framework.Color;
namespace Aurora_2
{
  public partial class Aurora : Game
    {
        #region updategame
        void UpdateGame(GameTime gameTime)
        {
            #region pause logic
            // Set when Escape is pressed during the ending, so that Escape works like a click to
            // leave the score screen.
            bool justLostToPause = false;
            // A press is counted only on the frame the key goes down: it is down now and was up in
            // keyboardState, which still holds last frame's state here.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) && keyboardState.IsKeyUp( Keys.Escape)) //pause game
            {
                gamePaused = !gamePaused;
                if (endingfinale)
                    justLostToPause = true;
            }
            // The ending cannot be paused; Escape there only sets justLostToPause.
            if (endingfinale)
                gamePaused = false;
            // Each press widens the selection radius by 10 up to 250, e.g. 240 becomes 250 and
            // further presses do nothing; changing it also resets the idle time, so the cursor
            // fades back in.
            if ((Keyboard.GetState().IsKeyDown(Keys.X)  && keyboardState.IsKeyUp(Keys.X)) || (Keyboard.GetState().IsKeyDown(Keys.OemPlus) && keyboardState.IsKeyUp(Keys.OemPlus)))
                if (mouseSelectionRadius < 250)
                {
                    mouseSelectionRadius += 10;
                    cursorIdleTime = 0;
                }
            // Narrows the radius by 10 down to 50, under the same press check and cursor wake-up
            // as widening.
            if ((Keyboard.GetState().IsKeyDown(Keys.Z) && keyboardState.IsKeyUp(Keys.Z)) ||( Keyboard.GetState().IsKeyDown(Keys.OemMinus)) && keyboardState.IsKeyUp(Keys.OemMinus))
                if (mouseSelectionRadius > 50)
                {
                    mouseSelectionRadius -= 10;
                    cursorIdleTime = 0;
                }
            // Saved only after all three press checks, since they compare against the previous
            // frame; saving earlier would make every check see the key as already down.
            keyboardState = Keyboard.GetState();
            if (gamePaused)
            {
                // The pause overlay fades in by 0.05 per frame, so it reaches full opacity in 20
                // frames.
                pauseDisplayAlpha += .05f;
                if (pauseDisplayAlpha > 1)
                    pauseDisplayAlpha = 1;
                // Q is read as held rather than as a new press, but the game is unpaused in the
                // same frame, so it acts once.
                if (keyboardState.IsKeyDown(Keys.Q))
                {
                    sBassPulse.Play();
                    changeState(lastSelectedMenu, Color.Black, 50, 50, 100);
                    saveHighScores();
                    gamePaused = false;
                    // Quitting still counts as a win if the player more than doubles all other
                    // factions combined in both total sun power and star count.
                    int totalPlayerSunPower = 0;
                    int totalEnemySunPower = 0;
                    int totalPlayerStars = 0; 
                    int totalEnemyStars = 0;
                    foreach (Faction f in factions)
                    {
                        if (f.Equals(player))
                        {
                            totalPlayerStars += f.Stars.Count;
                            foreach (Sun s in f.Suns)
                                totalPlayerSunPower += s.Power;
                        }
                        else
                        {
                            totalEnemyStars += f.Stars.Count;
                            foreach (Sun s in f.Suns)
                                totalEnemySunPower += s.Power;
                        }
                    }
                    // Both comparisons are strict: player power 10 against enemy power 4 passes
                    // (10 > 8), but 8 against 4 does not.
                    if (totalPlayerSunPower > totalEnemySunPower * 2 && totalPlayerStars > totalEnemyStars*2)
                    {
                        numGamesWon++;
                        beaten[currentLevel] = true;

                        // Once levels 6, 7 and 8 are all beaten, numGamesWon jumps to 20 and speed
                        // mode is enabled.
                        if (beaten[6] && beaten[7] && beaten[8])
                        {
                            numGamesWon = 20;
                            speedModeEnabled = true;
                        }
                        saveHighScores();
                    }
                }
        }
            else
            {
                pauseDisplayAlpha -= .05f;
                if (pauseDisplayAlpha < 0)
                    pauseDisplayAlpha = 0;
                #endregion
            // Everything from here to the frame counter runs only while unpaused, so the world,
            // the ending countdown and the frame counter stand still during a pause.
            UpdateInput(gameTime);
            starsSuckedIn = 0;
            if (!endingfinale)
            {
                scoreData.levelTime += gameTime.ElapsedGameTime.TotalSeconds;
                // Starts true and is cleared by any non-player faction that still has suns. A
                // faction outside the green and red colour groups with no suns sets it back to
                // true and ends the loop, so factions after it are not checked.
                bool conquored = true;
                foreach (Faction f in factions)
                {
                    if (!f.Equals(player) && f.Suns.Count > 0)
                    {
                        conquored = false;
                        continue;
                    }
                    else if (f.FactionColor == Color.Green || f.FactionColor == Color.DarkMagenta)
                    {
                        if (scoreData.greenDefeated == 0)
                            scoreData.greenDefeated = scoreData.levelTime;
                    }
                    else if (f.FactionColor == Color.Red || f.FactionColor == Color.Yellow)
                    {
                        if (scoreData.redDefeated == 0)
                            scoreData.redDefeated = scoreData.levelTime;
                    }
                    else if (f.Suns.Count == 0)
                    {
                        if (scoreData.blueDefeated == 0)
                            scoreData.blueDefeated = scoreData.levelTime;
                        conquored = true;
                        break;
                    }
                }

                if (conquored) // start ending stuff
                {
                    // Starts the ending at countdown 300. The first 50 frames run the final else,
                    // which lowers scoreDisplayAlpha. Frames from 249 to 101 fade the scores in,
                    // and at 100 the countdown waits for input.
                    convertScoreListsToDisplayStyle();
                    endingfinale = true;
                    endingcountdown = 300;
                    Faction winner = player;
                    // The winner is the faction with the most suns. A strictly greater count is
                    // needed, so the player keeps ties: 3 suns against 3 leaves the player as
                    // winner.
                    foreach (Faction f in factions)
                        if (f.Suns.Count > winner.Suns.Count)
                            winner = f;
                    if (winner.Equals(player))
                    {
                        
                        int highscore = highscores[currentLevel];
                        // The score is the later of the green and red defeat times, i.e. how long
                        // it took to finish both.
                        double currentScore = scoreData.greenDefeated;
                        if (scoreData.redDefeated > currentScore)
                            currentScore = scoreData.redDefeated;
                        // In speed mode the time, truncated to whole seconds, replaces the record
                        // if it is lower or if no record exists (zero): 95.7 becomes 95 and
                        // replaces a stored 120.
                        if (speedModeOn)
                        {
                            if ((int)currentScore < highscore || highscore == 0)
                                highscores[currentLevel] = (int)currentScore;
                        }
                        else
                            beaten[currentLevel] = true;
                        numGamesWon++;
                        // speedModeJustUnlocked is set only on the win that first enables speed
                        // mode.
                        speedModeJustUnlocked = false;
                        if (beaten[6] && beaten[7] && beaten[8])
                        {
                            numGamesWon = 20;
                            if (!speedModeEnabled)
                                speedModeJustUnlocked = true;
                            speedModeEnabled = true;                      
                        }
                    }
                    saveHighScores();
                    // All remaining seeds pass to the winner at full growth.
                    foreach (Seed s in seeds)
                    {
                        s.MyFaction = winner;
                        s.Growth = 100;
                    }
                    foreach (Faction f in factions)
                        foreach (Sun s in f.Suns)
                        {
                            // Every sun under its maximum power is set one step below it, with its
                            // growth already at the next cost, and each sun is fully healed.
                            if (s.Power < s.MaxPower)
                            {
                                s.Power = s.MaxPower - 1;
                                s.Growth = s.NextGrowthCost;
                            }
                            s.Health = s.MaxHealth;
                        }
                }
            }
            else if (endingfinale && endingcountdown > 100 && endingcountdown < 250) //black screen out
            {
                scoreDisplayAlpha += .01f; 
                if (scoreDisplayAlpha > 1)
                    scoreDisplayAlpha = 1;
                endingcountdown--;
                cursorAlpha -= .01f;
                if (endingcountdown == 249)
                {
                    foreach (Faction f in factions)
                        foreach (Star s in f.Stars)
                            s.UpdateNearestFriendlySun();
                }
            }
            else if (endingfinale && endingcountdown == 100) // display scores
            {
                scoreDisplayAlpha += .01f;
                if (scoreDisplayAlpha > 1)
                {
                      scoreDisplayAlpha = 1;
                         
                }
                if (rightPressed || leftPressed || justLostToPause) // wait for a click to continue
                {
                    sSunDeath.Play();
                    foreach (Faction f in factions) // everything flies out crazily
                        foreach (Star s in f.Stars)
                        {
                            s.dead = false;
                            s.MyOrder = null;
                            double angle = rand.NextDouble()*2*Math.PI;
                            Vector2 v = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                            if (speedModeOn)
                                s.Speed = 30 * v;
                            else
                                s.Speed = 100 * v;
                        }
                    // Moving to 99 hands control to the final else, which counts down to 0 while
                    // fading the scores out by 0.02 per frame.
                    endingcountdown--;
                }
            }
            else if (endingcountdown <= 0 && !stateChanging) // back to menu
            {
                changeState(lastSelectedMenu, Color.Black, 50, 50, 100);
                sBassPulse.Play();
            }
           
            else
            {
                scoreDisplayAlpha -= .02f;
                endingcountdown--;
            }

            if (hintsOn)
            {
                // suncaptured is true if any player sun is below its maximum power; stage 2 waits
                // for that before showing its hint.
                if (hintStage <= 3 || hintColor >= 0)
                {
                    bool suncaptured = false;
                    foreach (Sun s in player.Suns)
                        if (s.Power < s.MaxPower)
                        {
                            suncaptured = true;
                            break;
                        }
                    // After more than 10 seconds of hint time, the hint fades in by 0.01 per
                    // frame. Otherwise the timer runs and the hint fades out.
                    if (hintTimer > 10 && (hintStage < 2 || hintStage == 2 && suncaptured == true))
                    {
                        if (hintColor < 1)
                            hintColor += .01f;
                    }
                    else
                    {
                        hintTimer += gameTime.ElapsedGameTime.TotalSeconds;
                        if (hintColor >= 0)
                        {
                            hintColor -= .01f;
                            if (hintColor < 0)
                                hintColor = 0;
                            // When the fade-out reaches zero the stage advances. The checks are
                            // separate ifs, so one frame can move stage 1 on through 2 and 3 if
                            // hint1done and hint2done are both set.
                            if (hintColor == 0)
                            {
                                if (hintStage == 1)
                                {
                                    if (hint1done)
                                        hintStage++;
                                    currentHint = tHint2;
                                }
                                if (hintStage == 2)
                                {
                                    if(hint2done)
                                    hintStage++;
                                    currentHint = tHint3;
                                }
                                if (hintStage == 3)
                                    hintStage++;
                            }

                        }
                    }
                }
            }
            // beats counts half beats, or eighth beats in speed mode; it is the time axis of the
            // score history.
            if (beatHalf || (speedModeOn && beatEighth))
                beats++;
            foreach (Faction f in factions)
            {
                // Index loops step back after each removal so the element that slides into the gap
                // is not skipped.
                for (int i = 0; i < f.Suns.Count; i++)
                {
                    Sun s = f.Suns[i];
                    if (s.Update(frame) == false)
                    {
                        f.Suns.Remove(s);
                        i--;
                        if (!endingfinale)
                        {
                            if (s.MyFaction.FactionColor == Color.Red || s.MyFaction.FactionColor == Color.Yellow)
                            {
                                // A lost sun takes its whole Power off its colour group's total.
                                // The entry is (beats, new total, -1), where -1 in Z marks a loss
                                // and 0 marks a build. For example, red 12 losing a power-3 sun
                                // logs (beats, 9, -1).
                                scoreData.redCurrentSunPower = scoreData.redCurrentSunPower - s.Power;
                                redSunScores.Add(new Vector3(beats, scoreData.redCurrentSunPower, -1));
                            }
                            else if (s.MyFaction.FactionColor == Color.Green || s.MyFaction.FactionColor == Color.DarkMagenta)
                            {
                                scoreData.greenCurrentSunPower = scoreData.greenCurrentSunPower - s.Power;
                                greenSunScores.Add(new Vector3(beats, scoreData.greenCurrentSunPower, -1));
                            }
                            else
                            {
                                scoreData.blueCurrentSunPower = scoreData.blueCurrentSunPower - s.Power;
                                blueSunScores.Add(new Vector3(beats, scoreData.blueCurrentSunPower, -1));
                            }
                        }
                    }
                }

                // Each dead star lowers its colour group's current strength by one while the game
                // is not in its ending.
                for (int i = 0; i < f.Stars.Count; i++)
                {
                    Star s = f.Stars[i];
                    if (s.Update(frame) == false)
                    {
                        f.Stars.Remove(s);
                        i--;
                        if (!endingfinale)
                        {
                            if (s.MyFaction.FactionColor == Color.Red || s.MyFaction.FactionColor == Color.Yellow)
                                scoreData.redCurrentStrength--;
                            else if (s.MyFaction.FactionColor == Color.Green || s.MyFaction.FactionColor == Color.DarkMagenta)
                                scoreData.greenCurrentStrength--;
                            else
                                scoreData.blueCurrentStrength--;
                        }
                    }
                }
                // Once per beat each faction's star count is appended to its colour group's list,
                // so two factions in the same group add two entries that beat.
                if(!endingfinale)
                if (beatHalf || (speedModeOn && beatEighth))
                {
                    if (f.FactionColor == Color.Red || f.FactionColor == Color.Yellow)
                        redScores.Add(f.Stars.Count);
                    else if (f.FactionColor == Color.Green || f.FactionColor == Color.DarkMagenta)
                        greenScores.Add(f.Stars.Count);
                    else
                        blueScores.Add(f.Stars.Count);
                }
                   
                 
            }

            for (int i = 0; i < seeds.Count; i++)
            {
                Seed s = seeds[i];
                // A seed becomes a sun only when its update reports it finished and it has fully
                // faded to alpha 0.
                if (s.Update(frame) == false&& s.alpha == 0)
                {
                    seeds.RemoveAt(i);
                    i--;
                    // The new sun takes the seed's position, radius, faction, rotation and maximum
                    // power.
                    Sun ns = new Sun(s.Position, s.Radius, s.MyFaction, s.rotation, s.MaxPower);
                    s.MyFaction.Suns.Add(ns);
                    // During the ending, new suns start one step below full power, like the
                    // existing suns were.
                    if (endingfinale && ns.MaxPower > 1)
                    {
                        ns.Power = ns.MaxPower - 1;
                        ns.Growth = ns.NextGrowthCost;
                    }
                    if (!endingfinale)
                    {
                        if (s.MyFaction.FactionColor == Color.Red || s.MyFaction.FactionColor == Color.Yellow)
                        {
                            // A build adds 1 to built, current and peak sun power, whatever the
                            // new sun's power, and logs the total with marker 0.
                            scoreData.redBuiltSunPower++;
                            scoreData.redCurrentSunPower++;
                            if (scoreData.redCurrentSunPower > scoreData.redPeakSunPower)
                                scoreData.redPeakSunPower = scoreData.redCurrentSunPower;
                            redSunScores.Add(new Vector3(beats, scoreData.redCurrentSunPower, 0));
                        }
                        else if (s.MyFaction.FactionColor == Color.Green || s.MyFaction.FactionColor == Color.DarkMagenta)
                        {
                            scoreData.greenBuiltSunPower++;
                            scoreData.greenCurrentSunPower++;
                            if (scoreData.greenCurrentSunPower > scoreData.greenPeakSunPower)
                                scoreData.greenPeakSunPower = scoreData.greenCurrentSunPower;
                            greenSunScores.Add(new Vector3(beats, scoreData.greenCurrentSunPower, 0));
                        }
                        else
                        {
                            scoreData.blueBuiltSunPower++;
                            scoreData.blueCurrentSunPower++;
                            if (scoreData.blueCurrentSunPower > scoreData.bluePeakSunPower)
                                scoreData.bluePeakSunPower = scoreData.blueCurrentSunPower;
                            blueSunScores.Add(new Vector3(beats, scoreData.blueCurrentSunPower, 0));
                        }
                    }
                    // Stars waiting on this seed are ordered to the new sun's position with it as
                    // their target.
                    foreach (Star st in s.toTargetNewSun)
                    {
                        Order o = new Order(ns.Position);
                        o.TargetSun = ns;
                        st.MyOrder = o;
                    }

                }
            }

            // Clashes, pulses, star highlights and beacons are each dropped from their lists once
            // their Update returns false.
            for (int i = 0; i < clashes.Count; i++)
            {
                Clash c = clashes[i];
                if (!c.Update())
                {
                    clashes.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < pulses.Count; i++)
            {
                Pulse p = pulses[i];
                if (!p.Update())
                {
                    pulses.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < starHighlights.Count; i++)
            {
                StarHighlight s = starHighlights[i];
                if (!s.Update())
                {
                    starHighlights.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < beacons.Count; i++)
            {
                Beacon b = beacons[i];
                if (!b.Update())
                {
                    beacons.RemoveAt(i);
                    i--;
                }
            }

            // The AI acts only on half beats, not every frame.
            if (beatHalf)
                AiThink();
            
            // frame advances only while unpaused, and is what suns, stars and seeds receive in
            // their updates.
            frame++;
            }
            // Runs even while paused; after two wins the hint stays hidden.
            if (numGamesWon >= 2)
                hintColor = 0;

        }
        #endregion

        #region updatemouse
        void UpdateMouse(GameTime gameTime)
        {
            newMouseState = Mouse.GetState();
            // Released and pressed flags hold only for the single frame a button changes, by
            // comparing the new state with mouse before it is overwritten.
            leftReleased = (newMouseState.LeftButton == ButtonState.Released && mouse.LeftButton == ButtonState.Pressed);
            rightReleased = (newMouseState.RightButton == ButtonState.Released && mouse.RightButton == ButtonState.Pressed);
            leftPressed = (mouse.LeftButton == ButtonState.Released && newMouseState.LeftButton == ButtonState.Pressed);
            rightPressed = (mouse.RightButton == ButtonState.Released && newMouseState.RightButton == ButtonState.Pressed);
            mouse = newMouseState;

            // Holding either button shrinks the cursor by 0.075 per frame down to 0.15 (12 frames
            // from 1) and keeps the idle time near zero. Releasing grows it back to 1.
            mouseHeldDown = mouse.LeftButton == ButtonState.Pressed || mouse.RightButton == ButtonState.Pressed;

            if (mouseHeldDown)
            {
                cursorScale -= .075f;
                if (cursorScale < .15f)
                    cursorScale = .15f;
                cursorIdleTime = 0;
            }
            else
            {
                cursorScale += .075f;
                if (cursorScale > 1) cursorScale = 1;
            }
                

            Vector2 newCursorPos = new Vector2(mouse.X, mouse.Y);

            // Idle time builds up only while the cursor does not move.
            if (newCursorPos == cursorPos)
            {
                cursorIdleTime += gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                cursorIdleTime = 0;
            }
            cursorPos = newCursorPos;


            

            // After more than 3 idle seconds or while paused, the cursor fades out by 0.01 per
            // frame (100 frames). Otherwise it fades in by 0.1 per frame, except during the
            // ending, which controls the cursor's fade itself.
            if (cursorIdleTime > 3 || gamePaused)
            {
                cursorAlpha -= .01f;
            }
            else if (!endingfinale)
            {
                cursorAlpha += .1f;
            }
            if (cursorAlpha > 1)
                cursorAlpha = 1;
            if (cursorAlpha < 0)
                cursorAlpha = 0;
        }
        #endregion
    }
}

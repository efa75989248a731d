/*
 * Runs the game's per-frame update: global hotkeys, background music rotation, a fade transition
 * between menu states, and the behaviour of whichever state is current. Transitions are started
 * through changeState; this code compares menuState with newState and runs three countdowns (up,
 * hold, down), swapping menuState to newState once the hold counter has run out. The swap also
 * runs one-off setup for entering play or the difficulty menus. A switch on the current state then
 * handles the title, credits, difficulty menus, exit and play, the last through UpdateGame. Key
 * presses are edge-detected against keyboardState, which is refreshed at the end of every frame.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Aurora_2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Aurora : Game
    {
        /// <summary>
        /// Called once per frame by the framework. Control runs top to bottom: hotkeys, beat and
        /// mouse updates, the state swap, the fade counters, the per-state switch, then the saved
        /// keyboard state and the base update. Later steps read values that earlier steps set in
        /// the same frame.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Alt+Enter flips full screen. The Enter test fires only on the frame where Enter goes
            // down, because keyboardState still holds the previous frame's keys, so holding Enter
            // does not toggle again on every frame.
            if (Keyboard.GetState().IsKeyDown(Keys.LeftAlt) || Keyboard.GetState().IsKeyDown(Keys.RightAlt))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) && keyboardState.IsKeyUp(Keys.Enter))
                {
                    graphics.IsFullScreen = !graphics.IsFullScreen;
                    // ApplyChanges is what makes the new IsFullScreen value take effect on the
                    // graphics device.
                    graphics.ApplyChanges();
                }
            }
            // Shift+E toggles colour-blind mode and calls switchColor on every faction in
            // factions. The flag and the factions' colours therefore change together on the one
            // frame where E goes down.
            if (Keyboard.GetState().IsKeyDown(Keys.LeftShift) || Keyboard.GetState().IsKeyDown(Keys.RightShift))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.E) && keyboardState.IsKeyUp(Keys.E))
                {
                    colorBlindMode = !colorBlindMode;
                    foreach (Faction f in factions)
                    {
                        f.switchColor();
                    }
                }
            }
            // Shift+F5 sets speedModeEnabled, sets numGamesWon to 20 and saves both through
            // saveHighScores. This only unlocks the speed-mode button in the difficulty menus;
            // speedModeOn itself is toggled there.
            if (Keyboard.GetState().IsKeyDown(Keys.LeftShift) || Keyboard.GetState().IsKeyDown(Keys.RightShift))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.F5) && keyboardState.IsKeyUp(Keys.F5))
                {
                    speedModeEnabled = true;
                    numGamesWon = 20;
                    saveHighScores();
                }
            }
                // UpdateOnBeats runs before the decay below. Whatever it does to
                // backgroundFlashAlpha this frame is followed by that decay and by the clamp at
                // the end of the method.
                UpdateOnBeats(gameTime);
                // Both alphas fade linearly each frame. The flash loses 0.0075 here, and again in
                // speed mode at the end. The speed-mode background loses 0.1, so from 1 it is gone
                // in 10 frames, and the clamp keeps it from going negative.
                backgroundFlashAlpha -= 0.0075f;
                speedmodeBackgroundAlpha -= 0.1f;
                if (speedmodeBackgroundAlpha < 0)
                {
                    speedmodeBackgroundAlpha = 0;
                }
                // backgroundSongs works as a rotating queue whose first entry is the current song.
                // When playback has stopped and beatFull is set, the first song moves to the end
                // and the new first one plays. The list needs at least one entry because index 0
                // is read; with a single song, that song just replays.
                if (MediaPlayer.State != MediaState.Playing && beatFull)
                {
                    backgroundSongs.Add(backgroundSongs[0]);
                    backgroundSongs.RemoveAt(0);
                    MediaPlayer.Play(backgroundSongs[0]);
                }
                // UpdateMouse runs before the state switch further down, which reads the mouse
                // flags and cursorPos.
                UpdateMouse(gameTime);
                // In a transition whose hold counter counts down, the swap happens on the first
                // frame after the hold runs out, before the down phase starts lowering
                // stateTransitionAlpha. The block runs on every frame that meets this condition,
                // but the setup inside runs only while menuState still differs from newState.
                if (transitionCountdownHold <= 0)
                {
                    if (menuState != newState)
                    {
                        // if transitioning to the game
                        center = new Vector2(0, 0);
                        // Entering play resets beats, advances the menu hint and sets zoom to 10,
                        // centred on the player's first sun. Any other target state starts at zoom
                        // 1. Wherever this method sets zoom, it also sets zoomTarget to the same
                        // value.
                        if (newState == MenuState.Playing)
                        {
                            beats = 0;
                            // The counter is incremented before it is used as an index. With three
                            // hints and menuHintsShown at 1, it becomes 2 and MenuHints[2] is
                            // shown. The next game makes it 3, which is not below the count, so
                            // the hint becomes the empty string.
                            menuHintsShown++;
                            if (menuHintsShown >= MenuHints.Count)
                            {
                                currentMenuHint = "";
                            }
                            else
                            {
                                currentMenuHint = MenuHints[menuHintsShown];
                            }
                            zoom = 10;
                            zoomTarget = zoom;
                            // The view centre takes the negated position of the player's first
                            // sun. player must already hold at least one sun when the swap
                            // happens. The menu code calls the level loader before changeState, so
                            // the loader runs well before this point.
                            center = -player.Suns[0].Position;
                            // Starting a game also advances the song queue and restarts playback.
                            // timeGameStarted records the total game time in seconds at the swap,
                            // not at the click that chose the level.
                            backgroundSongs.Add(backgroundSongs[0]);
                            backgroundSongs.RemoveAt(0);
                            MediaPlayer.Play(backgroundSongs[0]);
                            timeGameStarted = gameTime.TotalGameTime.TotalSeconds;
                        }
                        else
                        {
                            zoom = 1;
                            zoomTarget = zoom;
                        }
                        // if transitioning to a menu from outside the menus
                        if (newState == MenuState.EasyMenu || newState == MenuState.MediumMenu ||
                            newState == MenuState.HardMenu || newState == MenuState.ImpossibleMenu)
                        {
                            // The difficulty-menu setup runs only when coming from a state that is
                            // not a difficulty menu, such as the title, credits or play. Stepping
                            // between difficulties skips it, so the star field and the score lists
                            // carry over across those steps.
                            if (menuState != MenuState.EasyMenu && menuState != MenuState.MediumMenu &&
                            menuState != MenuState.HardMenu && menuState != MenuState.ImpossibleMenu)
                            {
                                MediaPlayer.Volume = 1;
                                if (menuState == MenuState.Playing)
                                {
                                    // The menu song restarts only when coming back from play;
                                    // arriving from the title or credits keeps whatever is
                                    // playing. The volume is reset to 1 in every case, undoing the
                                    // fade that runs during transitions into or out of play.
                                    MediaPlayer.Play(rooftop1);
                                }
                                zoom = 4;
                                zoomTarget = zoom;
                                // menuFaction is given mainMenuStars, the same collection the
                                // speed-mode toggle changes below. Each star is then put at a
                                // random point around the origin and brought to rest.
                                menuFaction.Stars = mainMenuStars;
                                foreach (Star s in menuFaction.Stars)
                                {
                                    // th is uniform over a full turn. The first radius,
                                    // 1.2·Xresolution·u^0.4, lies between 0 and 1.2·Xresolution
                                    // and leans outward. With probability one half it is replaced
                                    // by 1.2·Xresolution·(1 + u^1.5), which lies between 1.2 and
                                    // 2.4 times Xresolution and leans inward. For Xresolution 1280
                                    // and u = 0.5, the first formula gives about 1164 and the
                                    // second about 2079. The first draw is taken even when it is
                                    // replaced.
                                    double th = 2 * Math.PI * rand.NextDouble();
                                    float r = (float)(Xresolution * 1.2f * Math.Pow(rand.NextDouble(), .4) + Xresolution * 0);
                                    if (rand.NextDouble() < .5)
                                    {
                                        r = (float)(Xresolution * 1.2f * Math.Pow(rand.NextDouble(), 1.5) + Xresolution * 1.2f);
                                    }
                                    s.Position = new Vector2((float)Math.Cos(th), (float)Math.Sin(th)) * r;
                                    s.Speed = new Vector2(0, 0);
                                }
                                // All nine score lists are replaced with empty ones, so scores
                                // from the last game are dropped on returning to the menus from
                                // outside them.
                                greenScores = new List<int>();
                                blueScores = new List<int>();
                                redScores = new List<int>();
                                greenDisplayScores = new List<Vector2>();
                                blueDisplayScores = new List<Vector2>();
                                redDisplayScores = new List<Vector2>();
                                greenSunScores = new List<Vector3>();
                                blueSunScores = new List<Vector3>();
                                redSunScores = new List<Vector3>();
                            }
                        }
                    }

                    // This assignment runs on every frame that reaches it but matters only on the
                    // frame where the states differed. Because the down phase is reached only with
                    // the hold at zero or below, menuState already equals newState throughout that
                    // phase.
                    menuState = newState;
                }

                // The countdowns are checked in the order up, hold, down, so only one phase
                // advances per frame. stateTransitionAlpha rises from 0 toward 1 in the up phase,
                // stays at 1 during the hold, and falls back in the down phase.
                if (transitionCountdownUp > 0)
                {
                    // Music fades by 1/150 of full volume per frame when exiting, leaving play or
                    // entering play. From full volume, 150 frames reach 0.
                    if (newState == MenuState.Exiting || menuState == MenuState.Playing ||
                        newState == MenuState.Playing)
                    {
                        MediaPlayer.Volume -= 1.0f / 150.0f;
                    }
                    // Example: with transitionUp 150 and transitionCountdownUp 150 the alpha is 0,
                    // and at 75 it is 0.5. The last up frame, with 1 left, gives about 0.993
                    // before the hold sets it to 1.
                    stateTransitionAlpha = 1 - (float)transitionCountdownUp / (float)transitionUp;
                    transitionCountdownUp--;
                    if (menuState != MenuState.Title)
                    {
                        // Zoom growth is skipped when both states are difficulty menus or when
                        // zoom is below 0.9. Otherwise zoom moves geometrically away from a pivot
                        // p: z becomes (z − p)·1.03 + p, with p = 0.3 in speed mode and 0.9
                        // otherwise. From zoom 1, one frame gives 1.003 with p = 0.9 but 1.021
                        // with p = 0.3, so speed mode moves away faster.
                        if (((newState != MenuState.EasyMenu && newState != MenuState.MediumMenu &&
                            newState != MenuState.HardMenu && newState != MenuState.ImpossibleMenu) ||
                            (menuState != MenuState.EasyMenu && menuState != MenuState.MediumMenu &&
                            menuState != MenuState.HardMenu && menuState != MenuState.ImpossibleMenu)) && zoom >= 0.9)
                        {
                            if(speedModeOn)
                            {
                                zoom -= 0.3;
                                zoom *= 1.03;
                                zoom += 0.3;
                            }
                            else
                            {
                                zoom -= 0.9;
                                zoom *= 1.03;
                                zoom += 0.9;
                            }
                            zoomTarget = zoom;
                        }
                        
                    }
                    else //zoom it faster if transitioning from the title to a menu
                    {
                        // Leaving the title always uses pivot 0.9, with no check on the states and
                        // none on zoom being at least 0.9.
                        zoom -= 0.9;
                        zoom *= 1.03;
                        zoom += 0.9;
                        zoomTarget = zoom;
                    }
                }
                else if (transitionCountdownHold > 0)
                {
                    // The hold keeps the overlay fully opaque and continues the same music fade as
                    // the up phase.
                    if (newState == MenuState.Exiting || menuState == MenuState.Playing ||
                        newState == MenuState.Playing)
                    {
                        MediaPlayer.Volume -= 1.0f / 150.0f;
                    }
                    stateTransitionAlpha = 1;
                    transitionCountdownHold--;
                }
                else if (transitionCountdownDown > 0)
                {
                    // In the down phase the alpha is countdownDown/transitionDown; for example,
                    // 100 of 100 gives 1 and 50 gives 0.5. Zoom eases toward a target by scaling
                    // its distance from that target every frame, with a different target and rate
                    // for arriving at a menu and arriving in play.
                    stateTransitionAlpha = (float)transitionCountdownDown / (float)transitionDown;
                    transitionCountdownDown--;
                    if (newState == MenuState.EasyMenu || newState == MenuState.MediumMenu ||
                        newState == MenuState.HardMenu || newState == MenuState.ImpossibleMenu)
                    {
                        // Arriving at a difficulty menu pulls zoom toward 1 +
                        // resolutionMenuScaleAdjustment by a factor of 0.9445 per frame. Example:
                        // with an adjustment of 0 and the zoom of 4 set when entering the menus
                        // from outside, the gap of 3 becomes about 2.83 after one frame, giving a
                        // zoom of about 3.83.
                        zoom -= 1 + (resolutionMenuScaleAdjustment);
                        zoom *= .944526909;
                        zoom += 1 + (resolutionMenuScaleAdjustment);
                        zoomTarget = zoom;
                    }
                    else if (menuState == MenuState.Playing)
                    {
                        // Since menuState equals newState here, this branch is the arrival in
                        // play. From the zoom of 10 set at the swap, the gap of 6 becomes
                        // 6·0.938^n; after 40 frames it is about 0.46, a zoom of about 4.46.
                        // endingfinale is cleared on every frame of this phase.
                        zoom -= 4;
                        zoom *= .938018179;
                        zoom += 4;
                        zoomTarget = zoom;
                        endingfinale = false;
                    }

                }
                else
                {
                    // With every countdown at zero or below, the overlay is cleared and
                    // stateChanging is reset. The click handlers below test !stateChanging, so
                    // this is what lets them respond again.
                    stateTransitionAlpha = 0;
                    stateChanging = false;
                }
                // The switch runs after the transition code in the same frame, so it sees a swap
                // made this frame. States without a case of their own do nothing here.
                switch (menuState)
                {
                    default:

                        break;
                    case MenuState.Title:

                        // After 20 seconds of total game time, the click prompt fades in by 0.005
                        // per frame, 200 frames from 0 to 1, and is clamped at 1. During a
                        // transition it also loses 0.02 per frame, a net loss of 0.015 once past
                        // 20 seconds, and is clamped at 0.
                        if (gameTime.TotalGameTime.TotalSeconds > 20)
                        {
                            clickToContinueAlpha += .005f;
                        }
                        if (clickToContinueAlpha > 1)
                        {
                            clickToContinueAlpha = 1;
                        }
                        if (stateChanging)
                        {
                            clickToContinueAlpha -= .02f;
                        }
                        if (clickToContinueAlpha < 0)
                        {
                            clickToContinueAlpha = 0;
                        }
                        foreach (Star s in menuFaction.Stars)
                        {
                            s.MenuUpdate(gameTime);
                        }
                        // Once, after 17 seconds and outside a transition, every star is marked
                        // not arrived and its order position is scaled by 1.5 away from the
                        // origin. Setting titleBumped keeps this from happening again.
                        if (!titleBumped)
                        {
                            if (gameTime.TotalGameTime.TotalSeconds > 17)
                            {
                                if (!stateChanging)
                                {
                                    titleBumped = true;
                                    foreach (Star s in menuFaction.Stars)
                                    {
                                        s.arrived = false;
                                        s.MyOrder.Position *= 1.5f;
                                    }
                                }
                            }
                        }
                        // A press on the title, outside a transition, plays the pulse and starts a
                        // transition to lastSelectedMenu in black with arguments 150, 40, 100.
                        // Every star's order is set to null.
                        if (leftPressed || rightPressed)
                        {
                            if (!stateChanging)
                            {
                                sBassPulse.Play();
                                changeState(lastSelectedMenu, Color.Black, 150, 40, 100);
                                foreach (Star s in menuFaction.Stars)
                                {
                                    s.MyOrder = null;
                                }
                            }
                        }

                        break;
                    case MenuState.Credits:
                        // The credits react to a button release rather than a press. They return
                        // to lastSelectedMenu with arguments 50, 50, 100.
                        if (leftReleased || rightReleased)
                        {
                            if (!stateChanging)
                            {
                                sBassPulse.Play();
                                changeState(lastSelectedMenu, Color.Black, 50, 50, 100);
                            }
                        }

                        break;
                    case MenuState.EasyMenu:
                    case MenuState.MediumMenu:
                    case MenuState.HardMenu:
                    case MenuState.ImpossibleMenu:
                        // Menu stars update every frame, but clicks are handled only on a release
                        // and only outside a transition.
                        foreach (Star s in menuFaction.Stars)
                        {
                            s.MenuUpdate(gameTime);
                        }
                        if (leftReleased || rightReleased)
                        {
                            if (!stateChanging)
                            {
                                // Enabling speed mode adds a toggle button and moves the
                                // difficulty arrows' hit boxes 30 px lower: 160 to 220 px below
                                // the centre instead of 130 to 190.
                                if (speedModeEnabled)
                                {
                                    if (!stateChanging)
                                    {
                                        // The toggle's hit box spans 150 px either side of the
                                        // screen centre horizontally, and 105 to 160 px below it
                                        // vertically.
                                        if (cursorPos.X > -150 + Xresolution / 2 && cursorPos.X < 150 + Xresolution / 2 &&
                                            cursorPos.Y > 105 + Yresolution / 2 && cursorPos.Y < 160 + Yresolution / 2)
                                        {
                                            // Each toggle is saved through saveHighScores. It
                                            // plays sHealSun at full volume with pitch 1 (an
                                            // octave up) when turning on and pitch 0 when turning
                                            // off. It also sets speedmodeBackgroundAlpha to 1,
                                            // which decays over the next 10 frames.
                                            speedModeOn = !speedModeOn;
                                            saveHighScores();
                                            if(speedModeOn)
                                            {
                                                sHealSun.Play(1.0f, 1.0f, 0.0f);
                                            }
                                            else
                                            {
                                                sHealSun.Play(1.0f, 0.0f, 0.0f);
                                            }
                                            speedmodeBackgroundAlpha = 1;
                                            if (speedModeOn)
                                            {
                                                // Turning speed mode on adds 3 to each main-menu
                                                // star's speed along its current direction; turning
                                                // it off divides every speed by 3. A star moving at
                                                // 3 goes to 6 when turned on, then to 2 when turned
                                                // off again.
                                                foreach (Star s in mainMenuStars)
                                                {
                                                    Vector2 shiftSpeed = s.Speed;
                                                    shiftSpeed.Normalize();
                                                    s.Speed += shiftSpeed * 3;
                                                }
                                            }
                                            else
                                            {
                                                foreach (Star s in mainMenuStars)
                                                {
                                                    s.Speed /= 3;
                                                }
                                            }
                                        }
                                        // The left arrow's box runs from 230 to 70 px left of the
                                        // centre. It steps down one difficulty, records the new
                                        // menu in lastSelectedMenu and saves straight away; on the
                                        // easy menu it does nothing.
                                        if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 &&
                                                cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                                        {
                                            if (menuState == MenuState.MediumMenu)
                                            {
                                                changeState(MenuState.EasyMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                                lastSelectedMenu = MenuState.EasyMenu;
                                                saveHighScores();
                                            }
                                            if (menuState == MenuState.HardMenu)
                                            {
                                                changeState(MenuState.MediumMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                                lastSelectedMenu = MenuState.MediumMenu;
                                                saveHighScores();
                                            }
                                            if (menuState == MenuState.ImpossibleMenu)
                                            {
                                                changeState(MenuState.HardMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                                lastSelectedMenu = MenuState.HardMenu;
                                                saveHighScores();
                                            }
                                        }
                                        // The right arrow's box runs from 70 to 230 px right of
                                        // the centre and steps up one difficulty. Going from Hard
                                        // to Impossible also needs entries 6 to 8 of beaten all
                                        // true, or entries 6 to 8 of highscores all nonzero. On
                                        // the impossible menu it does nothing.
                                        if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 &&
                                            cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                                        {
                                            if (menuState == MenuState.EasyMenu)
                                            {
                                                changeState(MenuState.MediumMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                                lastSelectedMenu = MenuState.MediumMenu;
                                                saveHighScores();
                                            }
                                            if (menuState == MenuState.MediumMenu)
                                            {
                                                changeState(MenuState.HardMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                                lastSelectedMenu = MenuState.HardMenu;
                                                saveHighScores();
                                            }
                                            if (menuState == MenuState.HardMenu)
                                            {
                                                if ((beaten[6] && beaten[7] && beaten[8]) || (highscores[6] != 0 && highscores[7] != 0 && highscores[8] != 0))
                                                {
                                                    changeState(MenuState.ImpossibleMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                                    lastSelectedMenu = MenuState.ImpossibleMenu;
                                                    saveHighScores();
                                                }
                                            }
                                        }
                                    }

                                }
                                else if (!stateChanging)
                                {
                                    // Same arrow logic as in the speed-mode branch, with the boxes
                                    // 30 px higher because no toggle button is tested.
                                    if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 &&
                                                cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                                    {
                                        if (menuState == MenuState.MediumMenu)
                                        {
                                            changeState(MenuState.EasyMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                            lastSelectedMenu = MenuState.EasyMenu;
                                            saveHighScores();
                                        }
                                        if (menuState == MenuState.HardMenu)
                                        {
                                            changeState(MenuState.MediumMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                            lastSelectedMenu = MenuState.MediumMenu;
                                            saveHighScores();
                                        }
                                        if (menuState == MenuState.ImpossibleMenu)
                                        {
                                            changeState(MenuState.HardMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                            lastSelectedMenu = MenuState.HardMenu;
                                            saveHighScores();
                                        }
                                    }
                                    if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 &&
                                        cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                                    {
                                        if (menuState == MenuState.EasyMenu)
                                        {
                                            changeState(MenuState.MediumMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                            lastSelectedMenu = MenuState.MediumMenu;
                                            saveHighScores();
                                        }
                                        if (menuState == MenuState.MediumMenu)
                                        {
                                            changeState(MenuState.HardMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                            lastSelectedMenu = MenuState.HardMenu;
                                            saveHighScores();
                                        }
                                        if (menuState == MenuState.HardMenu)
                                        {
                                            if ((beaten[6] && beaten[7] && beaten[8]) || (highscores[6] != 0 && highscores[7] != 0 && highscores[8] != 0))
                                            {
                                                changeState(MenuState.ImpossibleMenu, new Color(0, 0, 0.2f, 1), 8, 3, 8);
                                                lastSelectedMenu = MenuState.ImpossibleMenu;
                                                saveHighScores();
                                            }
                                        }
                                    }
                                }
                                // Level tiles sit in three 250 px columns: 425 to 175 px left of
                                // the centre, 125 px either side of it, and 175 to 425 px right of
                                // it. Hard and Impossible test one row, from 175 above the centre
                                // to 65 below. The toggle, arrows, tiles and bottom bar have
                                // disjoint boxes, except for the two bottom-bar halves, so one
                                // release triggers at most one of them.
                                if (menuState == MenuState.HardMenu || menuState == MenuState.ImpossibleMenu)
                                {


                                    if (cursorPos.X > Xresolution / 2 - 425 && cursorPos.X < Xresolution / 2 - 175 &&
                                            cursorPos.Y >= Yresolution / 2 - 175 && cursorPos.Y < Yresolution / 2 + 65)
                                    {
                                        // Every tile does the same three things: the pulse sound
                                        // and a star scatter, a level loader chosen by the current
                                        // menu, then changeState to Playing in black with 150, 40,
                                        // 100. In the scatter, each arrived star gets a push in a
                                        // uniform random direction of size 50·u1·u2 (0 to 50, mean
                                        // 12.5), doubled in speed mode, and is marked not arrived.
                                        // Every star, arrived or not, loses its order.
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        // The level is loaded before changeState, so it is in
                                        // place long before the swap into play reads player.Suns.
                                        if (menuState == MenuState.ImpossibleMenu)
                                        {
                                            LoadImpossibleBrawlLevel();
                                        }
                                        else
                                        {
                                            LoadXLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }
                                    if (cursorPos.X > Xresolution / 2 - 125 && cursorPos.X < Xresolution / 2 + 125 &&
                                            cursorPos.Y >= Yresolution / 2 - 175 && cursorPos.Y < Yresolution / 2 + 65)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.ImpossibleMenu)
                                        {
                                            LoadImpossibleBallLevel();
                                        }
                                        else
                                        {
                                            LoadSLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }
                                    if (cursorPos.X > Xresolution / 2 + 175 && cursorPos.X < Xresolution / 2 + 425 &&
                                            cursorPos.Y >= Yresolution / 2 - 175 && cursorPos.Y < Yresolution / 2 + 65)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.ImpossibleMenu)
                                        {
                                            LoadImpossibleLineLevel();
                                        }
                                        else
                                        {
                                            LoadLineLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }

                                }
                                else
                                {
                                    // Easy and Medium test two rows: the first from 375 to 125 px
                                    // above the centre, the second from 115 above to 105 below.
                                    // The loader depends only on whether the menu is Easy; the
                                    // only other state reaching this branch is Medium, so each
                                    // else side loads a Medium level.
                                    if (cursorPos.X > Xresolution / 2 - 425 && cursorPos.X < Xresolution / 2 - 175 &&
                                            cursorPos.Y >= Yresolution / 2 - 375 && cursorPos.Y < Yresolution / 2 - 125)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.EasyMenu)
                                        {
                                            LoadTriangleLevel();
                                        }
                                        else
                                        {
                                            LoadCircleLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }
                                    if (cursorPos.X > Xresolution / 2 - 125 && cursorPos.X < Xresolution / 2 + 125 &&
                                            cursorPos.Y >= Yresolution / 2 - 375 && cursorPos.Y < Yresolution / 2 - 125)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.EasyMenu)
                                        {
                                            LoadDartLevel();
                                        }
                                        else
                                        {
                                            LoadHubsLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }
                                    if (cursorPos.X > Xresolution / 2 + 175 && cursorPos.X < Xresolution / 2 + 425 &&
                                            cursorPos.Y >= Yresolution / 2 - 375 && cursorPos.Y < Yresolution / 2 - 125)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.EasyMenu)
                                        {
                                            LoadArmsLevel();
                                        }
                                        else
                                        {
                                            LoadBallLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }
                                    // Second row of the easy and medium grid, 220 px tall, against
                                    // 250 px for the first row.
                                    if (cursorPos.X > Xresolution / 2 - 425 && cursorPos.X < Xresolution / 2 - 175 &&
                                            cursorPos.Y >= Yresolution / 2 - 115 && cursorPos.Y < Yresolution / 2 + 105)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.EasyMenu)
                                        {
                                            LoadBrawlLevel();
                                        }
                                        else
                                        {
                                            LoadRayLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }
                                    if (cursorPos.X > Xresolution / 2 - 125 && cursorPos.X < Xresolution / 2 + 125 &&
                                            cursorPos.Y >= Yresolution / 2 - 115 && cursorPos.Y < Yresolution / 2 + 105)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.EasyMenu)
                                        {
                                            LoadYLevel();
                                        }
                                        else
                                        {
                                            LoadStarLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }
                                    if (cursorPos.X > Xresolution / 2 + 175 && cursorPos.X < Xresolution / 2 + 425 &&
                                            cursorPos.Y >= Yresolution / 2 - 115 && cursorPos.Y < Yresolution / 2 + 105)
                                    {
                                        sBassPulse.Play();
                                        foreach (Star s in menuFaction.Stars)
                                        {
                                            if (s.arrived)
                                            {
                                                double th = rand.NextDouble() * 2 * Math.PI;
                                                s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                                if (speedModeOn)
                                                {
                                                    s.Speed *= 2;
                                                }
                                                s.arrived = false;
                                            }
                                            s.MyOrder = null;
                                        }
                                        if (menuState == MenuState.EasyMenu)
                                        {
                                            Load3RingsLevel();
                                        }
                                        else
                                        {
                                            LoadRocketLevel();
                                        }
                                        changeState(MenuState.Playing, Color.Black, 150, 40, 100);
                                    }

                                }
                                // The bottom bar is split at the centre: the right part opens the
                                // credits and the left part exits. Each part is 652 px wide, so
                                // they overlap by 52 px at the centre, where a click opens the credits.
                                if (cursorPos.X > Xresolution / 2 - 26 && cursorPos.X < Xresolution / 2 + 626 &&
                                    cursorPos.Y >= Yresolution / 2 + 235 && cursorPos.Y < Yresolution / 2 + 325)
                                {
                                    // Both bottom-bar halves scatter the stars the same way the
                                    // level tiles do before changing state.
                                    sBassPulse.Play();
                                    foreach (Star s in menuFaction.Stars)
                                    {
                                        if (s.arrived)
                                        {
                                            double th = rand.NextDouble() * 2 * Math.PI;
                                            s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                            if (speedModeOn)
                                            {
                                                s.Speed *= 2;
                                            }
                                            s.arrived = false;
                                        }
                                        s.MyOrder = null;
                                    }
                                    changeState(MenuState.Credits, Color.Black, 150, 30, 60);
                                }
                                else if (cursorPos.X > Xresolution / 2 - 626 && cursorPos.X < Xresolution / 2 + 26 &&
                                        cursorPos.Y >= Yresolution / 2 + 235 && cursorPos.Y < Yresolution / 2 + 325)
                                {
                                    sBassPulse.Play();
                                    foreach (Star s in menuFaction.Stars)
                                    {
                                        if (s.arrived)
                                        {
                                            double th = rand.NextDouble() * 2 * Math.PI;
                                            s.Speed += (float)rand.NextDouble() * (float)rand.NextDouble() * 50 * new Vector2((float)Math.Cos(th), (float)Math.Sin(th));
                                            if (speedModeOn)
                                            {
                                                s.Speed *= 2;
                                            }
                                            s.arrived = false;
                                        }
                                        s.MyOrder = null;
                                    }
                                    // Choosing exit only starts a transition to Exiting, with
                                    // arguments 150, 60, 1. The program quits once the swap makes
                                    // Exiting the current state and the switch reaches the Exiting
                                    // case.
                                    changeState(MenuState.Exiting, Color.Black, 150, 60, 1);
                                }
                            }

                        }

                        break;
                    case MenuState.Exiting:
                        this.Exit();
                        break;
                    case MenuState.Playing:
                        // All in-game logic goes through UpdateGame. It keeps running during a
                        // fade out of play, because menuState stays Playing until the swap.
                        UpdateGame(gameTime);
                        break;

                }
                // Speed mode doubles the flash decay to 0.015 per frame. The flash is then clamped
                // to the range 0 to 0.075, so from its maximum it clears in 10 frames normally and
                // 5 in speed mode.
                if (speedModeOn)
                {
                    backgroundFlashAlpha -= 0.0075f;
                }
                if (backgroundFlashAlpha > 0.075f)
                    backgroundFlashAlpha = 0.075f;
                if (backgroundFlashAlpha < 0)
                    backgroundFlashAlpha = 0;
                // Next frame's hotkey checks compare against this frame's keys, in the menus too.
                keyboardState = Keyboard.GetState();
                // base.Update runs last, after the keyboard state for the next frame has been
                // saved.
                base.Update(gameTime);

        }
    }
}

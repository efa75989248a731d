/*
 * Renders one frame: the title screen, the credits image, four level-select menus (easy, medium,
 * hard, impossible) or, while playing, whatever DrawGame draws. A single SpriteBatch Begin/End
 * pair wraps every branch, so all branches and DrawGame share one batch, and later calls paint
 * over earlier ones. Menu items are placed in a centred coordinate space through toScreenVector
 * and scaled by 1/zoom. Hover tests instead compare cursorPos with pixel offsets from the window
 * centre. The method only reads the shared menu fields (menuState, speedModeOn, speedModeEnabled,
 * beaten, highscores, stateChanging, newState, mouseHeldDown), and it draws two full-screen
 * overlays last so they cover whatever the chosen branch drew.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
#endregion

namespace Aurora_2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Aurora : Game
    {
        /// <summary>
        /// XNA calls this once per frame. An if/else chain on menuState picks exactly one branch. A
        /// state that matches none of them still gets a cleared screen plus the speed-mode and
        /// transition overlays at the end. The local colours below start at their idle values each
        /// frame, so a highlight only lasts while its hover test passes in that frame.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Clearing to black gives every screen the same backdrop; any area no sprite covers
            // stays black.
            GraphicsDevice.Clear(Color.Black);

            // Begin with no arguments uses XNA's defaults (deferred sorting, alpha blending). With
            // every layerDepth left at 0, sprites appear in call order, which is why stars, the
            // cursor indicator and the overlays are drawn after the items they must cover.
            spriteBatch.Begin();
            // XNA's Color times float scales all four channels, so Blue * 0.4 is a dim, partly
            // transparent blue. The three button colours start at this idle tint, and the hover
            // checks further down may replace it with White, Gray, LightBlue or Blue for this
            // frame only.
            Color speedcol = Color.Blue * 0.4f;
            Color backarrowcol = Color.Blue * 0.4f;
            Color nextarrowcol = Color.Blue * 0.4f;
            // Dark grey used for a label that has no button behind it and no hit test, for example
            // "easier" on the easy menu and "harder" on the hard menu while it is locked and on
            // the impossible menu.
            Color textcol = new Color(0.15f, 0.15f, 0.15f);
            // Default hint position for windows 850 px tall or more. The easy and medium branches
            // overwrite it for shorter windows, and the hard branch always sets it to (0, -200).
            Vector2 menuPos = new Vector2(0, -400);

            if (menuState == MenuState.Title)
            {
                // Origin is half the measured string size, so the text is centred on the point (0,
                // 200). Multiplying by clickToContinueAlpha scales the whole colour, fading the
                // text in and out as that field changes.
                spriteBatch.DrawString(oratorfont, "click to continue", toScreenVector(new Vector2(0, 200)), Color.DimGray * clickToContinueAlpha, 0, oratorfont.MeasureString("click to continue") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                //Draw stars
                foreach (Star s in menuFaction.Stars)
                {
                    // The star texture comes from colorToStarTex using the faction colour, once
                    // per star. Each star keeps its own rotation and origin, and every star shares
                    // the 1/zoom scale used by all menu sprites.
                    spriteBatch.Draw(colorToStarTex(menuFaction.FactionColor), toScreenVector(s.Position), null, Color.White, s.Rotation, s.Origin, 1f / (float)zoom, SpriteEffects.None, 0);
                }
                // Drawn after the stars and the text, and stretched over the full window in raw
                // pixels (no toScreenVector), so this edge fade lies on top of everything else on
                // the title screen.
                spriteBatch.Draw(menuTitleEdgeFade, new Rectangle(0, 0, Xresolution, Yresolution), Color.White);
            }
            else if (menuState == MenuState.Credits)
            {
                // The credits screen is one texture stretched to the window size. No stars,
                // buttons or cursor indicator are drawn here, only the two closing overlays.
                spriteBatch.Draw(menuCreditsTex, new Rectangle(0, 0, Xresolution, Yresolution), Color.White);
            }
            else if (menuState == MenuState.EasyMenu)
            {
                //Draw the level icons
                spriteBatch.Draw(levelGridTex, toScreenVector(new Vector2(-300, -250)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                // The six easy-level icons form three columns at x -300, 0 and 300 and two rows at
                // y -250 and 0. The origin is half of 250 by 250, which centres an icon of that
                // size on its point.
                spriteBatch.Draw(levelDartTex, toScreenVector(new Vector2(0, -250)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelArmsTex, toScreenVector(new Vector2(300, -250)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelBrawlTex, toScreenVector(new Vector2(-300, 0)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelTriangleTex, toScreenVector(new Vector2(0, 0)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(level3ringsTex, toScreenVector(new Vector2(300, 0)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //beaten checkmarks and highscores
                if (speedModeOn)
                {
                    //Grid
                    if (highscores[2] != 0)
                    {
                        // Speed-mode view of the easy menu. A slot gets a checkmark only when its
                        // highscores entry is non-zero, and the mark moves 20 units left of the
                        // icon column (-320 instead of -300) to make room for the time text beside
                        // it. Slot order by array index is 2, 11, 9 on the top row and 3, 0, 4 on
                        // the bottom row; the beaten array uses the same indices in the normal
                        // view.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-320, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        // The stored score is read as whole seconds: TimeSpan(0, 0, s) takes
                        // hours, minutes and seconds, so 125 becomes 2 minutes 5 seconds.
                        TimeSpan time = new TimeSpan(0, 0, highscores[2]);
                        String seconds = time.ToString();
                        String zero = "";

                        // Minutes are never padded but seconds are, so 65 s gives Seconds = 5,
                        // zero = "0" and "1:05", while 70 s gives "1:10" with no padding.
                        if (time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        // Below one hour the time is rebuilt as m:ss, for example 754 s becomes
                        // "12:34". From 3600 s up, the TimeSpan.ToString text set above is
                        // kept, for example 3725 s becomes "01:02:05".
                        if (highscores[2] < 3600)
                        {
                            seconds = time.Minutes + ":" + zero + time.Seconds;
                        }
                        // The time is anchored 25 units right of and 13 below the checkmark
                        // centre. A zero origin makes the text start at that point (left-aligned),
                        // so it runs to the right of the mark.
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-320 + 25, -368 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Top-middle slot, index 11. Same checkmark offset and time format as the slot
                    // above; for example 599 s gives Minutes 9, Seconds 59 and "9:59".
                    if (highscores[11] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-20, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        // Declared fresh in each block's own scope, so the name time can be reused
                        // by every slot without conflict.
                        TimeSpan time = new TimeSpan(0, 0, highscores[11]);
                        String seconds = time.ToString();
                        String zero = "";

                        if (time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[11] < 3600) 
                        {
                            seconds = time.Minutes + ":" + zero + time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-20 + 25, -368 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Top-right slot, index 9. The checkmark sits at x 280, again 20 units left of
                    // its icon column at 300.
                    if (highscores[9] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(280, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan time = new TimeSpan(0, 0, highscores[9]);
                        String seconds = time.ToString();
                        String zero = "";

                        if (time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[9] < 3600) 
                        {
                            seconds = time.Minutes + ":" + zero + time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(280 + 25, -368 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Bottom-row slots start here. The checkmark y of -118 is the row's icon y (0)
                    // minus 118, the same offset as -368 against -250 on the top row. This slot
                    // reads index 3.
                    if (highscores[3] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-320, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan time = new TimeSpan(0, 0, highscores[3]);
                        String seconds = time.ToString();
                        String zero = "";

                        if (time.Seconds < 10)
                        {
                            // A score of 9 s gives Seconds = 9, so zero becomes "0" and the text
                            // reads "0:09".
                            zero = "0";
                        }
                        if (highscores[3] < 3600)
                        {
                            seconds = time.Minutes + ":" + zero + time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-320 + 25, -118 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Bottom-middle slot, index 0.
                    if (highscores[0] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-20, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan time = new TimeSpan(0, 0, highscores[0]);
                        String seconds = time.ToString();
                        String zero = "";

                        if (time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[0] < 3600)
                        {
                            seconds = time.Minutes + ":" + zero + time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-20 + 25, -118 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Bottom-right slot, index 4.
                    if (highscores[4] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(280, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan time = new TimeSpan(0, 0, highscores[4]);
                        String seconds = time.ToString();
                        String zero = "";

                        if (time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[4] < 3600)
                        {
                            seconds = time.Minutes + ":" + zero + time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(280 + 25, -118 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    //beaten checkmarks
                    if (beaten[2])
                    {
                        // Normal (non-speed) view. It shows only a checkmark, placed exactly on
                        // the icon column (-300, 0, 300) with no time text beside it, driven by
                        // the beaten flags at the same indices as the speed-mode slots.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-300, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[11])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(0, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[9])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(300, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[3])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-300, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[0])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(0, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[4])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(300, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }

                //Draw Credits option
                spriteBatch.Draw(menuCreditsTextTex, toScreenVector(new Vector2(300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                
                //Exit text
                spriteBatch.Draw(menuExitTextTex, toScreenVector(new Vector2(-300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Draw hint for the current menu
                if (Yresolution < 800)
                {
                    // Hint placement by window height. Yresolution 720 uses y -125, Yresolution
                    // 800 to 849 uses -375, and 850 or more keeps the default -400.
                    menuPos = new Vector2(0, -125);
                }
                else if (Yresolution < 850)
                {
                    menuPos = new Vector2(0, -375);
                }
                // The alpha pulses as (sin(4t) + 1) * 0.1 + 0.4, which stays between 0.4 and 0.6.
                // At t = 0 it is 0.5, it peaks at 0.6 when sin = 1, and one full cycle takes 2π/4,
                // about 1.57 s. The origin centres the hint text on menuPos.
                spriteBatch.DrawString(hintfont, currentMenuHint, toScreenVector(menuPos), Color.Gray * (float)((Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4) + 1) * 0.1 + 0.4), 0, hintfont.MeasureString(currentMenuHint) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Highlight the easier/harder and speed mode if relevant
                if (speedModeOn)
                {
                    // LightBlue marks speed mode as on when the cursor is elsewhere. The hover
                    // test below replaces it only while the cursor is inside the toggle's box.
                    speedcol = Color.LightBlue;
                }
                if (speedModeEnabled)
                {
                    // The speed toggle's hit box spans x -150 to 150 and y 105 to 160 around the
                    // window centre, with strict bounds. With a 1280 by 720 window it covers x 491
                    // to 789 and y 466 to 519. Integer division means a 1281-wide window also uses
                    // 640 as its centre. No hover colour appears while a transition runs.
                    if (!stateChanging && cursorPos.X > -150 + Xresolution / 2 && cursorPos.X < 150 + Xresolution / 2 && cursorPos.Y > 105 + Yresolution / 2 && cursorPos.Y < 160 + Yresolution / 2)
                    {
                        // Later assignments win: Gray on hover, White instead if speed mode is on,
                        // and Blue over both while the mouse is held down.
                        speedcol = Color.Gray;
                        if (speedModeOn)
                        {
                            speedcol = Color.White;
                        }
                        if (mouseHeldDown)
                        {
                            speedcol = Color.Blue;
                        }
                    }

                    // With the speed mode line present, the arrow buttons' boxes are 60 px tall,
                    // covering y from 160 to 220. Without it, the hit boxes here and in Update move up
                    // 30 px to y from 130 to 190, together with the drawn buttons (200 versus 170).
                    if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 && cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                    {
                        // Outside a transition, hovering turns the button White. During a
                        // transition it stays White only if the pending newState is MediumMenu or
                        // HardMenu, so in other transitions the button shows its idle tint.
                        if (!stateChanging || newState == MenuState.MediumMenu || newState == MenuState.HardMenu)
                        {
                            nextarrowcol = Color.White;
                        }
                        // The pressed Blue is suppressed during transitions even when the mouse is
                        // still down.
                        if (mouseHeldDown && !stateChanging)
                        {
                            nextarrowcol = Color.Blue;
                        }
                    }
                }
                else
                {
                    // The easy menu tests only the "harder" box. "easier" has no hit test here
                    // because it is drawn as plain grey text.
                    if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 && cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                    {
                        if (!stateChanging || newState == MenuState.MediumMenu || newState == MenuState.HardMenu)
                        {
                            nextarrowcol = Color.White;
                        }
                        if (mouseHeldDown && !stateChanging)
                        {
                            nextarrowcol = Color.Blue;
                        }
                    }
                }

                //Draw easier/harder options
                if (speedModeEnabled)
                {
                    // On the easy menu "easier" is text only in textcol, with no button sprite.
                    // Every label's origin is half its measured size, centring it on the same
                    // point as the button below it.
                    spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 200)), textcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    // The menuButton sprite and its "harder" label share nextarrowcol, so the
                    // button face and the text change colour together.
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(150, 200)), null, nextarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 200)), nextarrowcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                    if (speedModeOn)
                    {
                        // The label's wording follows speedModeOn and its colour follows speedcol,
                        // set just above. The toggle is drawn only when speedModeEnabled is true;
                        // otherwise the whole button row moves to y 170.
                        spriteBatch.DrawString(oratorfont2, "SPEED MODE!", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("SPEED MODE!") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(oratorfont2, "speed mode?", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("speed mode?") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 170)), textcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(150, 170)), null, nextarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 170)), nextarrowcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                }

                // Draw the menus stars
                foreach (Star s in menuFaction.Stars)
                {
                    // Stars go after the buttons and labels, so they are painted over them.
                    spriteBatch.Draw(colorToStarTex(menuFaction.FactionColor), toScreenVector(s.Position), null, Color.White, s.Rotation, s.Origin, 1f / (float)zoom, SpriteEffects.None, 0);
                }

                // Draw the selection area indicator
                if (!stateChanging || transitionCountdownHold <= 0)
                {
                    // The cursor indicator uses the raw mouse position, not toScreenVector, and a
                    // fixed scale of 0.75 * 0.3 = 0.225, so it ignores zoom. It is hidden during a
                    // transition until transitionCountdownHold reaches zero or below.
                    spriteBatch.Draw(tSelectionAreaBold, new Vector2(mouse.X, mouse.Y), null, Color.Blue, 0, new Vector2(100, 100), 0.75f * 0.3f, SpriteEffects.None, 0);
                }
            }
            else if (menuState == MenuState.MediumMenu)
            {
                //Draw the level icons
                spriteBatch.Draw(levelCircleTex, toScreenVector(new Vector2(-300, -250)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                // Medium menu: same 3-by-2 icon grid and positions as the easy menu, with
                // different textures.
                spriteBatch.Draw(levelHubTex, toScreenVector(new Vector2(0, -250)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelBallTex, toScreenVector(new Vector2(300, -250)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelRayTex, toScreenVector(new Vector2(-300, 0)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelStarTex, toScreenVector(new Vector2(0, 0)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelRocketTex, toScreenVector(new Vector2(300, 0)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //beaten checkmarks and highscores
                if (speedModeOn)
                {
                    if (highscores[1] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-320, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        // Medium-menu slot order by index is 1, 14, 13 on the top row and 10, 5,
                        // 12 on the bottom row; beaten uses the same indices. The formatting
                        // matches the easy menu. At the boundary, 3599 s gives "59:59", while 3600
                        // s skips the rebuild and keeps TimeSpan's own "01:00:00".
                        TimeSpan Time = new TimeSpan(0, 0, highscores[1]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[1] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-320 + 25, -368 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Top-middle slot, index 14.
                    if (highscores[14] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-20, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[14]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[14] < 3600)
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-20 + 25, -368 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Top-right slot, index 13.
                    if (highscores[13] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(280, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[13]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[13] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(280 + 25, -368 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    // Bottom-left slot, index 10.
                    if (highscores[10] != 0)
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-320, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[10]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[10] < 3600)
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-320 + 25, -118 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    //Star
                    if (highscores[5] != 0)
                    {
                        // Bottom-middle slot, index 5.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-20, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[5]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[5] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-20 + 25, -118 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    //Rocket
                    if (highscores[12] != 0)
                    {
                        // Bottom-right slot, index 12.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(280, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[12]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[12] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(280 + 25, -118 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    //beaten checkmarks
                    if (beaten[1])
                    {
                        // Normal view of the medium menu: checkmarks centred on the icon columns,
                        // driven by beaten at the same indices.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-300, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[14])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(0, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[13])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(300, -368)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[10])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-300, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[5])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(0, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[12])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(300, -118)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }

                //Draw Credits option
                spriteBatch.Draw(menuCreditsTextTex, toScreenVector(new Vector2(300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Exit text
                spriteBatch.Draw(menuExitTextTex, toScreenVector(new Vector2(-300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Draw hint for the current menu
                if (Yresolution < 800)
                {
                    // Same height rule as the easy menu: below 800 px tall the hint goes to y
                    // -125, from 800 to 849 to -375, otherwise it stays at -400.
                    menuPos = new Vector2(0, -125);
                }
                else if (Yresolution < 850)
                {
                    menuPos = new Vector2(0, -375);
                }
                spriteBatch.DrawString(hintfont, currentMenuHint, toScreenVector(menuPos), Color.Gray * (float)((Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4) + 1) * 0.1 + 0.4), 0, hintfont.MeasureString(currentMenuHint) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Highlight the easier/harder and speed mode if relevant
                if (speedModeOn)
                {
                    speedcol = Color.LightBlue;
                }
                if (speedModeEnabled)
                {
                    // The speed toggle hover logic is repeated per menu with identical box and
                    // colour rules.
                    if (!stateChanging && cursorPos.X > -150 + Xresolution / 2 && cursorPos.X < 150 + Xresolution / 2 && cursorPos.Y > 105 + Yresolution / 2 && cursorPos.Y < 160 + Yresolution / 2)
                    {
                        speedcol = Color.Gray;
                        if (speedModeOn)
                        {
                            speedcol = Color.White;
                        }
                        if (mouseHeldDown)
                        {
                            speedcol = Color.Blue;
                        }
                    }
                    // Unlike the easy menu, the medium menu has a live "easier" button. Its box
                    // spans x -230 to -70, mirroring the "harder" box at 70 to 230, and uses y 160
                    // to 220 while the speed line is shown.
                    if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                    {
                        // During a transition the back button stays White only when the pending
                        // state is EasyMenu or HardMenu. The "harder" check below uses the same
                        // pair.
                        if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.HardMenu)
                        {
                            backarrowcol = Color.White;
                        }
                        if (mouseHeldDown && !stateChanging)
                        {
                            backarrowcol = Color.Blue;
                        }
                    }
                    if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 && cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                    {
                        if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.HardMenu)
                        {
                            nextarrowcol = Color.White;
                        }
                        if (mouseHeldDown && !stateChanging)
                        {
                            nextarrowcol = Color.Blue;
                        }
                    }
                }
                else
                {
                    // Without the speed line both arrow boxes shift up to y 130 to 190, matching
                    // the buttons drawn at y 170 instead of 200.
                    if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                    {
                        if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.HardMenu)
                        {
                            backarrowcol = Color.White;
                        }
                        if (mouseHeldDown && !stateChanging)
                        {
                            backarrowcol = Color.Blue;
                        }
                    }
                    if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 && cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                    {
                        if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.HardMenu)
                        {
                            nextarrowcol = Color.White;
                        }
                        if (mouseHeldDown && !stateChanging)
                        {
                            nextarrowcol = Color.Blue;
                        }
                    }
                }

                //Draw easier/harder options
                if (speedModeEnabled)
                {
                    // Both buttons get a menuButton sprite here. Each face and its label share one
                    // colour variable, backarrowcol for "easier" and nextarrowcol for "harder".
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 200)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 200)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(150, 200)), null, nextarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 200)), nextarrowcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                    if (speedModeOn)
                    {
                        spriteBatch.DrawString(oratorfont2, "SPEED MODE!", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("SPEED MODE!") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(oratorfont2, "speed mode?", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("speed mode?") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    // With the speed toggle absent the button row sits at y 170, 30 units higher
                    // than the y 200 used above.
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 170)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 170)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(150, 170)), null, nextarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 170)), nextarrowcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                }
                // Draw the menus stars
                foreach (Star s in menuFaction.Stars)
                {
                    // Stars and cursor indicator follow the same order and hide rule as on the
                    // easy menu.
                    spriteBatch.Draw(colorToStarTex(menuFaction.FactionColor), toScreenVector(s.Position), null, Color.White, s.Rotation, s.Origin, 1f / (float)zoom, SpriteEffects.None, 0);
                }

                // Draw the selection area indicator
                if (!stateChanging || transitionCountdownHold <= 0)
                {
                    spriteBatch.Draw(tSelectionAreaBold, new Vector2(mouse.X, mouse.Y), null, Color.Blue, 0, new Vector2(100, 100), 0.75f * 0.3f, SpriteEffects.None, 0);
                }
            }
            else if (menuState == MenuState.HardMenu)
            {
                //Draw the level icons
                spriteBatch.Draw(levelXTex, toScreenVector(new Vector2(-300, -50)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                // Hard menu: one row of three icons at y -50. Its checkmarks sit at y -168, again
                // the icon y minus 118. Slot order by index is 7, 8, 6.
                spriteBatch.Draw(levelSTex, toScreenVector(new Vector2(0, -50)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelLineTex, toScreenVector(new Vector2(300, -50)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //beaten checkmarks and highscores
                if (speedModeOn)
                {
                    //X
                    if (highscores[7] != 0)
                    {
                        // Speed-mode slot for index 7. Time text and checkmark offsets match the
                        // other menus.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-320, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[7]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[7] < 3600)
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-320 + 25, -168 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    //S
                    if (highscores[8] != 0)
                    {
                        // Middle slot, index 8.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-20, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[8]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[8] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-20 + 25, -168 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    //Line
                    if (highscores[6] != 0)
                    {
                        // Right slot, index 6.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(280, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[6]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[6] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(280 + 25, -168 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    //beaten checkmarks
                    if (beaten[7])
                    {
                        // Normal view: beaten flags 7, 8 and 6 place plain checkmarks on the icon
                        // columns.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-300, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[8])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(0, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[6])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(300, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }

                //Draw Credits option
                spriteBatch.Draw(menuCreditsTextTex, toScreenVector(new Vector2(300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Exit text
                spriteBatch.Draw(menuExitTextTex, toScreenVector(new Vector2(-300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                // Unlike the easy and medium menus, the hard menu uses one fixed hint position and
                // does not adjust for window height.
                menuPos = new Vector2(0, -200);
                //Draw hint for the current menu
                spriteBatch.DrawString(hintfont, currentMenuHint, toScreenVector(menuPos), Color.Gray * (float)((Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4) + 1) * 0.1 + 0.4), 0, hintfont.MeasureString(currentMenuHint) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Highlight the easier/harder and speed mode if relevant
                if (speedModeOn)
                {
                    speedcol = Color.LightBlue;
                }
                // Because && binds tighter than ||, this reads (all three hard levels beaten) or
                // (all three have non-zero speed scores). Only when it holds does the "harder"
                // button get a sprite and a hover test; otherwise it is plain grey text.
                if (beaten[6] && beaten[7] && beaten[8]  || highscores[6] != 0 && highscores[7] != 0 && highscores[8] != 0)
                {
                    if (speedModeEnabled)
                    {
                        if (!stateChanging && cursorPos.X > -150 + Xresolution / 2 && cursorPos.X < 150 + Xresolution / 2 && cursorPos.Y > 105 + Yresolution / 2 && cursorPos.Y < 160 + Yresolution / 2)
                        {
                            speedcol = Color.Gray;
                            if (speedModeOn)
                            {
                                speedcol = Color.White;
                            }
                            if (mouseHeldDown)
                            {
                                speedcol = Color.Blue;
                            }
                        }
                        if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                        {
                            // In the unlocked case the back button keeps its White highlight
                            // during a transition only toward MediumMenu or ImpossibleMenu.
                            if (!stateChanging || newState == MenuState.MediumMenu || newState == MenuState.ImpossibleMenu)
                            {
                                backarrowcol = Color.White;
                            }
                            if (mouseHeldDown && !stateChanging)
                            {
                                backarrowcol = Color.Blue;
                            }
                        }
                        if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 && cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                        {
                            // The "harder" button uses the same transition targets, so whichever
                            // button started a move to MediumMenu or ImpossibleMenu stays lit
                            // while the move runs.
                            if (!stateChanging || newState == MenuState.MediumMenu || newState == MenuState.ImpossibleMenu)
                            {
                                nextarrowcol = Color.White;
                            }
                            if (mouseHeldDown && !stateChanging)
                            {
                                nextarrowcol = Color.Blue;
                            }
                        }
                    }
                    else
                    {
                        if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                        {
                            if (!stateChanging || newState == MenuState.MediumMenu || newState == MenuState.ImpossibleMenu)
                            {
                                backarrowcol = Color.White;
                            }
                            if (mouseHeldDown && !stateChanging)
                            {
                                backarrowcol = Color.Blue;
                            }
                        }
                        if (cursorPos.X > 70 + Xresolution / 2 && cursorPos.X < 230 + Xresolution / 2 && cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                        {
                            if (!stateChanging || newState == MenuState.MediumMenu || newState == MenuState.ImpossibleMenu)
                            {
                                nextarrowcol = Color.White;
                            }
                            if (mouseHeldDown && !stateChanging)
                            {
                                nextarrowcol = Color.Blue;
                            }
                        }
                    }

                    //Draw easier/harder options
                    if (speedModeEnabled)
                    {
                        // Unlocked layout: both buttons are drawn with sprites, the same as on the
                        // medium menu.
                        spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 200)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 200)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.Draw(menuButton, toScreenVector(new Vector2(150, 200)), null, nextarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 200)), nextarrowcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                        if (speedModeOn)
                        {
                            spriteBatch.DrawString(oratorfont2, "SPEED MODE!", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("SPEED MODE!") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        }
                        else
                        {
                            spriteBatch.DrawString(oratorfont2, "speed mode?", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("speed mode?") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 170)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 170)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.Draw(menuButton, toScreenVector(new Vector2(150, 170)), null, nextarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 170)), nextarrowcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    if (speedModeEnabled)
                    {
                        // Locked case: the speed toggle and the back button are still live, but
                        // "harder" gets no hit test, so it never highlights.
                        if (!stateChanging && cursorPos.X > -150 + Xresolution / 2 && cursorPos.X < 150 + Xresolution / 2 && cursorPos.Y > 105 + Yresolution / 2 && cursorPos.Y < 160 + Yresolution / 2)
                        {
                            speedcol = Color.Gray;
                            if (speedModeOn)
                            {
                                speedcol = Color.White;
                            }
                            if (mouseHeldDown)
                            {
                                speedcol = Color.Blue;
                            }
                        }
                        if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                        {
                            // The target list here differs from the one in the unlocked branch
                            // above.
                            if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.MediumMenu)
                            {
                                backarrowcol = Color.White;
                            }
                            if (mouseHeldDown && !stateChanging)
                            {
                                backarrowcol = Color.Blue;
                            }
                        }
                    }
                    else
                    {
                        if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                        {
                            if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.MediumMenu)
                            {
                                backarrowcol = Color.White;
                            }
                            if (mouseHeldDown && !stateChanging)
                            {
                                backarrowcol = Color.Blue;
                            }
                        }
                    }

                    //Draw easier/harder options
                    if (speedModeEnabled)
                    {
                        spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 200)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 200)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        // While locked, "harder" is drawn in textcol with no menuButton sprite
                        // behind it.
                        spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 200)), textcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                        if (speedModeOn)
                        {
                            spriteBatch.DrawString(oratorfont2, "SPEED MODE!", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("SPEED MODE!") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        }
                        else
                        {
                            spriteBatch.DrawString(oratorfont2, "speed mode?", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("speed mode?") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 170)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                        spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 170)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                        // Locked layout without the speed toggle: the same three items, moved up
                        // to y 170.
                        spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 170)), textcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                // Draw the menus stars
                foreach (Star s in menuFaction.Stars)
                {
                    spriteBatch.Draw(colorToStarTex(menuFaction.FactionColor), toScreenVector(s.Position), null, Color.White, s.Rotation, s.Origin, 1f / (float)zoom, SpriteEffects.None, 0);
                }

                // Draw the selection area indicator
                if (!stateChanging || transitionCountdownHold <= 0)
                {
                    // The cursor indicator follows the same transition hide rule as the other
                    // menus.
                    spriteBatch.Draw(tSelectionAreaBold, new Vector2(mouse.X, mouse.Y), null, Color.Blue, 0, new Vector2(100, 100), 0.75f * 0.3f, SpriteEffects.None, 0);
                }
            }
            else if (menuState == MenuState.ImpossibleMenu)
            {
                //Draw the level icons
                spriteBatch.Draw(levelBrawlTex, toScreenVector(new Vector2(-300, -50)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                // Impossible menu: one row of three icons reusing the brawl, ball and line
                // textures from earlier menus. The slots have their own indices, 15, 16 and 17, in
                // both highscores and beaten.
                spriteBatch.Draw(levelBallTex, toScreenVector(new Vector2(0, -50)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                spriteBatch.Draw(levelLineTex, toScreenVector(new Vector2(300, -50)), null, Color.White, 0, new Vector2(250, 250) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                // A fixed message replaces currentMenuHint here, pulsing with the same 0.4 to 0.6
                // alpha formula and centred at (0, -200).
                spriteBatch.DrawString(hintfont, "You might find these more difficult than you remember", toScreenVector(new Vector2(0, -200)), Color.Gray * (float)((Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4) + 1) * 0.1 + 0.4), 0, hintfont.MeasureString("You might find these more difficult than you remember") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                //beaten checkmarks and highscores
                if (speedModeOn)
                {
                    //Brawl
                    if (highscores[15] != 0)
                    {
                        // Speed-mode slot for index 15, using the same checkmark and time offsets
                        // as the hard menu's row.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-320, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[15]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[15] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-320 + 25, -168 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    //Ball
                    if (highscores[16] != 0)
                    {
                        // Middle slot, index 16.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-20, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[16]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[16] < 3600)
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(-20 + 25, -168 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    //Line
                    if (highscores[17] != 0)
                    {
                        // Right slot, index 17.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(280, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                        TimeSpan Time = new TimeSpan(0, 0, highscores[17]);
                        String seconds = Time.ToString();
                        String zero = "";

                        if (Time.Seconds < 10)
                        {
                            zero = "0";
                        }
                        if (highscores[17] < 3600) 
                        {
                            seconds = Time.Minutes + ":" + zero + Time.Seconds;
                        }
                        spriteBatch.DrawString(hintfont, seconds, toScreenVector(new Vector2(280 + 25, -168 + 13)), Color.Gray, 0, Vector2.Zero, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    //beaten checkmarks
                    if (beaten[15])
                    {
                        // Normal view: beaten flags 15, 16 and 17 place the checkmarks.
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(-300, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[16])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(0, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }

                    if (beaten[17])
                    {
                        spriteBatch.Draw(tMenuCheckmark, toScreenVector(new Vector2(300, -168)), null, Color.White, 0, new Vector2(20, 20), 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }

                //Draw Credits option
                spriteBatch.Draw(menuCreditsTextTex, toScreenVector(new Vector2(300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Exit text
                spriteBatch.Draw(menuExitTextTex, toScreenVector(new Vector2(-300, 280)), null, Color.White * 0.2f, 0, new Vector2(518, 90) / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                //Highlight the easier/harder and speed mode if relevant
                if (speedModeOn)
                {
                    speedcol = Color.LightBlue;
                }
                if (speedModeEnabled)
                {
                    // Only the speed toggle and the back button are hit-tested. The impossible
                    // menu has no "harder" hover check at all.
                    if (!stateChanging && cursorPos.X > -150 + Xresolution / 2 && cursorPos.X < 150 + Xresolution / 2 && cursorPos.Y > 105 + Yresolution / 2 && cursorPos.Y < 160 + Yresolution / 2)
                    {
                        speedcol = Color.Gray;
                        if (speedModeOn)
                        {
                            speedcol = Color.White;
                        }
                        if (mouseHeldDown)
                        {
                            speedcol = Color.Blue;
                        }
                    }
                    if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 160 + Yresolution / 2 && cursorPos.Y < 220 + Yresolution / 2)
                    {
                        // During a transition the back button stays White only toward EasyMenu or
                        // MediumMenu, the same pair the locked hard menu uses.
                        if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.MediumMenu)
                        {
                            backarrowcol = Color.White;
                        }
                        if (mouseHeldDown && !stateChanging)
                        {
                            backarrowcol = Color.Blue;
                        }
                    }
                }
                else
                {
                    if (cursorPos.X > -230 + Xresolution / 2 && cursorPos.X < -70 + Xresolution / 2 && cursorPos.Y > 130 + Yresolution / 2 && cursorPos.Y < 190 + Yresolution / 2)
                    {
                        if (!stateChanging || newState == MenuState.EasyMenu || newState == MenuState.MediumMenu)
                        {
                            backarrowcol = Color.White;
                        }
                        if (mouseHeldDown && !stateChanging)
                        {
                            backarrowcol = Color.Blue;
                        }
                    }
                }

                //Draw easier/harder options
                if (speedModeEnabled)
                {
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 200)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 200)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    // "harder" is always grey text here, with no button sprite in either layout.
                    spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 200)), textcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);

                    if (speedModeOn)
                    {
                        spriteBatch.DrawString(oratorfont2, "SPEED MODE!", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("SPEED MODE!") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(oratorfont2, "speed mode?", toScreenVector(new Vector2(0, 140)), speedcol, 0, oratorfont2.MeasureString("speed mode?") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    spriteBatch.Draw(menuButton, toScreenVector(new Vector2(-150, 170)), null, backarrowcol, 0, new Vector2(100, 25), 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "easier", toScreenVector(new Vector2(-150, 170)), backarrowcol, 0, oratorfont2.MeasureString("easier") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                    spriteBatch.DrawString(oratorfont2, "harder", toScreenVector(new Vector2(150, 170)), textcol, 0, oratorfont2.MeasureString("harder") / 2, 1f / (float)zoom, SpriteEffects.None, 0);
                }
                // Draw the menus stars
                foreach (Star s in menuFaction.Stars)
                {
                    spriteBatch.Draw(colorToStarTex(menuFaction.FactionColor), toScreenVector(s.Position), null, Color.White, s.Rotation, s.Origin, 1f / (float)zoom, SpriteEffects.None, 0);
                }

                // Draw the selection area indicator
                if (!stateChanging || transitionCountdownHold <= 0)
                {
                    spriteBatch.Draw(tSelectionAreaBold, new Vector2(mouse.X, mouse.Y), null, Color.Blue, 0, new Vector2(100, 100), 0.75f * 0.3f, SpriteEffects.None, 0);
                }
            }
            else if (menuState == MenuState.Playing)
            {
                // Game drawing goes through the batch already begun above, and the spriteBatch.End
                // below flushes whatever DrawGame queues.
                DrawGame(spriteBatch, gameTime);
            }

            //Draw the fade
            if (speedModeOn)
            {
                // The speed-mode overlay covers every state, including gameplay. With speed mode
                // on it is a white wash at speedmodeBackgroundAlpha * 0.5; otherwise it is black
                // at * 0.9. For example, an alpha of 1 gives half-strength white, and an alpha of
                // 0 makes either overlay invisible.
                spriteBatch.Draw(tPixel, new Rectangle(0, 0, Xresolution, Yresolution), Color.White * speedmodeBackgroundAlpha * 0.5f);
            }
            else
            {
                spriteBatch.Draw(tPixel, new Rectangle(0, 0, Xresolution, Yresolution), Color.Black * speedmodeBackgroundAlpha * 0.9f);
            }
            // The transition overlay is drawn last, over everything including the speed overlay
            // and the cursor indicator, so a fully opaque stateTransitionColor hides the frame
            // completely. tPixel is stretched to the whole window.
            spriteBatch.Draw(tPixel, new Rectangle(0, 0, Xresolution, Yresolution), stateTransitionColor * stateTransitionAlpha);
            // End submits the queued sprites to the GPU in call order, because of the deferred
            // sort mode chosen at Begin.
            spriteBatch.End();

            // Game.Draw draws any registered drawable components after the batch has ended, so
            // they appear on top of this frame.
            base.Draw(gameTime);
        }
    }
}

/*
 * Draws one frame of the game scene and its overlays through the SpriteBatch handed in. It draws
 * pulses, each faction's suns with power rings and health and growth bars, seeds, stars via
 * DrawStars, clashes, star highlights, beacons, the mouse selection cursor, the current hint, the
 * pause veil and the end-of-level score panel. World objects go through toScreenVector and have
 * their scale divided by zoom, while overlays are placed directly from Xresolution and
 * Yresolution. Call order is layer order, since each later Draw lands on top of earlier ones. The
 * caller must already have called Begin on the batch, as SpriteBatch.Draw requires.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Aurora_2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Aurora : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Reads only fields of the game (lists of world objects, alphas, zoom, mouse state, score
        /// data) and changes none of them, so it can run any number of times per update. Moving a
        /// block changes what covers what on screen.
        /// </summary>
        private void DrawGame(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Pulses come first, so every other sprite covers them; dividing scale by zoom makes
            // them shrink as zoom grows.
            foreach (Pulse P in pulses)
            {
                spriteBatch.Draw(tPulse, toScreenVector(P.Position), null, P.PulseColor, 0f, new Vector2(256, 256), P.Scale / (float)zoom, SpriteEffects.None, 0f);
            }

            foreach (Faction F in factions)
            {
                foreach (Sun S in F.Suns)
                {
                    Vector2 ScreenPosition = toScreenVector(S.Position);
                    // One ring per level from the current Power up to MaxPower inclusive, so
                    // MaxPower - Power + 1 rings, and none if Power exceeds MaxPower. Ring scale
                    // is 0.7 * (ScaleStatic + 0.9 * (i - Power + 1)) / zoom; with Power 2,
                    // MaxPower 4, ScaleStatic 0.4 and zoom 1 the scales are 0.91, 1.54 and 2.17.
                    for (int i = S.Power; i <= S.MaxPower; i++)
                    {
                        // Only the outermost ring, at MaxPower, is faded by outerRingDisplayAlpha;
                        // the inner rings stay at a fixed 0.55 alpha.
                        if (i == S.MaxPower)
                        {
                            spriteBatch.Draw(tSunRing, ScreenPosition, null, Color.White * (0.55f * S.outerRingDisplayAlpha), 0f, new Vector2(256, 256), 0.7f * (S.ScaleStatic + 0.9f * (i - S.Power + 1)) / (float)zoom, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            spriteBatch.Draw(tSunRing, ScreenPosition, null, Color.White * 0.55f, 0f, new Vector2(256, 256), 0.7f * (S.ScaleStatic + 0.9f * (i - S.Power + 1)) / (float)zoom, SpriteEffects.None, 0f);
                        }
                    }
                    // The sunburst scales as sqrt(ScaleStatic / 0.4) * 0.4 / 0.3 / zoom *
                    // zoom^0.25. With ScaleStatic 0.4 this is about 1.33 at zoom 1 and about 0.17
                    // at zoom 16, so it shrinks more slowly than the other sprites. Its alpha also
                    // carries cursorAlpha.
                    spriteBatch.Draw(tSunburst, ScreenPosition, null, F.FactionColorBright * 1f * S.backgroundHighlightAlpha * cursorAlpha, 0f, new Vector2(512, 512), (float)Math.Sqrt(S.ScaleStatic / 0.4f) * 0.4f / (float)zoom / 0.3f * (float)Math.Pow(zoom, 0.25), SpriteEffects.None, 0f);
                    // With ScaleStatic 0.4 and zoom 1 the highlight is drawn at scale 1.
                    spriteBatch.Draw(tSunHighlight, ScreenPosition, null, F.FactionColorBright * S.backgroundHighlightAlpha, 0f, new Vector2(256, 256), S.ScaleStatic / (float)zoom / 0.4f, SpriteEffects.None, 0f);
                    // The sun body uses the faction's sun texture and the animated Scale and
                    // Rotation, while the rings and highlights above use ScaleStatic.
                    spriteBatch.Draw(colorToSunTex(F.FactionColor), ScreenPosition, null, Color.White, S.Rotation, S.Origin, S.Scale / (float)zoom, SpriteEffects.None, 0f);

                    // Health bar: a black backing one pixel larger on the left and top, then a red
                    // fill whose width is 1.6 * Health / zoom. At Health 100 and zoom 1 the fill
                    // is 160 px, which matches the span between the two grey end ticks at -80 and
                    // +80. The bar sits 220 * ScaleStatic / zoom px below the sun centre, and the
                    // whole bar fades with HealthAlpha.
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(220 / zoom * S.ScaleStatic) - 1, (int)(1.6 * S.Health / zoom) + 1, (int)(5 / zoom) + 4), Color.Black * S.HealthAlpha);
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom), (int)ScreenPosition.Y + (int)(220 / zoom * S.ScaleStatic), (int)(1.6 * S.Health / zoom), (int)(5 / zoom) + 2), Color.Red * S.HealthAlpha);
                    // The two one-pixel grey ticks mark both ends of the full-bar span, so a
                    // partly filled bar can be read against them.
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(220 / zoom * S.ScaleStatic), 1, (int)(5 / zoom) + 2), new Color(0.5f, 0.5f, 0.5f) * S.HealthAlpha);
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X + (int)(80 / zoom), (int)ScreenPosition.Y + (int)(220 / zoom * S.ScaleStatic), 1, (int)(5 / zoom) + 2), new Color(0.5f, 0.5f, 0.5f) * S.HealthAlpha);
                        
                    // The growth bar uses the same layout as the health bar but sits at 240
                    // instead of 220 times ScaleStatic / zoom, plus a pixel or two. Its blue fill
                    // width comes from Growth, and the bar fades with GrowthAlpha.
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(240 / zoom * S.ScaleStatic) + 1, (int)(1.6 * S.Growth / zoom) + 1, (int)(5 / zoom) + 4), Color.Black * S.GrowthAlpha);
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom), (int)ScreenPosition.Y + (int)(240 / zoom * S.ScaleStatic) + 2, (int)(1.6 * S.Growth / zoom), (int)(5 / zoom) + 2), new Color(0.25f, 0.4f, 1f) * S.GrowthAlpha);
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(240 / zoom * S.ScaleStatic) + 2, 1, (int)(5 / zoom) + 2), new Color(0.5f, 0.5f, 0.5f) * S.GrowthAlpha);
                    spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X + (int)(80 / zoom), (int)ScreenPosition.Y + (int)(240 / zoom * S.ScaleStatic) + 2, 1, (int)(5 / zoom) + 2), new Color(0.5f, 0.5f, 0.5f) * S.GrowthAlpha);
                    
                }
            }
            
            // Seeds are drawn after all suns, so a seed covers any sun it overlaps.
            foreach (Seed Se in seeds)
            {
                Vector2 ScreenPosition = toScreenVector(Se.Position);
                // Draws MaxPower - 1 rings at 0.7 * (0.4 + 0.9 * i) / zoom, which is the sun ring
                // formula with ScaleStatic fixed at 0.4. For i = 1 and zoom 1 the scale is 0.91,
                // and a MaxPower of 1 or less draws no ring.
                for (int i = 1; i < Se.MaxPower; i++)
                {
                    spriteBatch.Draw(tSunRing, ScreenPosition, null, Color.White * (0.55f), 0f, new Vector2(256, 256), 0.7f * (0.4f + 0.9f * i) / (float)zoom, SpriteEffects.None, 0f);
                }
                // The seed's sunburst scales as Se.Scale * zoom^0.25 / zoom, and its alpha is the
                // product of the seed's alpha, backgroundHighlightAlpha and cursorAlpha.
                spriteBatch.Draw(tSunburst, ScreenPosition, null, Color.White * 0.45f * Se.backgroundHighlightAlpha * Se.alpha * cursorAlpha, 0f, new Vector2(512, 512), Se.Scale / (float)zoom * (float)Math.Pow(zoom, 0.25), SpriteEffects.None, 0f);
                spriteBatch.Draw(tSunHighlight, ScreenPosition, null, Color.White * Se.alpha * Se.backgroundHighlightAlpha * cursorAlpha, 0f, new Vector2(256, 256), Se.Scale / (float)zoom, SpriteEffects.None, 0f);
                // This second highlight is independent of the cursor and fades only with glowAlpha
                // times the seed's alpha.
                spriteBatch.Draw(tSunHighlight, ScreenPosition, null, Color.White * (Se.glowAlpha * Se.alpha), 0f, new Vector2(256, 256), Se.Scale / (float)zoom,SpriteEffects.None, 0f);
                spriteBatch.Draw(tSeed, ScreenPosition, null, Color.White * Se.alpha, Se.rotation, Se.Origin, Se.Scale / (float)zoom, SpriteEffects.None, 0f);
                // The owning faction's sun texture fades in through buildingAlpha at 0.4 of the
                // seed scale. The next line overlays the texture of dyingFaction with its own
                // alpha and scale, so both MyFaction and dyingFaction must be non-null when the
                // seed is drawn.
                spriteBatch.Draw(colorToSunTex(Se.MyFaction.FactionColor), ScreenPosition, null, Color.White * Se.buildingAlpha, Se.rotation, new Vector2(256, 256), .4f * Se.Scale / (float)zoom, SpriteEffects.None, 0f);
                spriteBatch.Draw(colorToSunTex(Se.dyingFaction.FactionColor), ScreenPosition, null, Color.White * Se.dyingAlpha, Se.rotation, new Vector2(256, 256), Se.dyingScale / (float)zoom, SpriteEffects.None, 0f);
                
                // The first seed bar is always opaque, filled in the owning faction's colour, with
                // width 1.6 * Growth / zoom. It sits Se.Scale * 88 / zoom px below the centre.
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(Se.Scale * 220 * .4 / zoom) - 1, (int)(1.6 * Se.Growth / zoom) + 1, (int)(5 / zoom) + 4), Color.Black);
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom), (int)ScreenPosition.Y + (int)(Se.Scale * 220 * .4 / zoom), (int)(1.6 * Se.Growth / zoom), (int)(5 / zoom) + 2), Se.MyFaction.FactionColor);
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(Se.Scale * 220 * .4 / zoom), 1, (int)(5 / zoom) + 2), Color.Gray);
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X + (int)(80 / zoom), (int)ScreenPosition.Y + (int)(Se.Scale * 220 * .4 / zoom), 1, (int)(5 / zoom) + 2), Color.Gray);
                        
                // The second seed bar, in red, also takes its width from Growth and fades as a
                // whole with buildingAlpha.
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(Se.Scale * 240 * 0.4 / zoom) - 1, (int)(1.6 * Se.Growth / zoom) + 1, (int)(5 / zoom) + 4), Color.Black * Se.buildingAlpha);
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom), (int)ScreenPosition.Y + (int)(Se.Scale * 220 * 0.4 / zoom), (int)(1.6 * Se.Growth / zoom), (int)(5 / zoom) + 2), Color.Red * Se.buildingAlpha);
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X - (int)(80 / zoom) - 1, (int)ScreenPosition.Y + (int)(Se.Scale * 240 * 0.4 / zoom + 2), 1, (int)(5 / zoom) + 2), Color.Gray *Se.buildingAlpha);
                spriteBatch.Draw(tPixel, new Rectangle((int)ScreenPosition.X + (int)(80 / zoom), (int)ScreenPosition.Y + (int)(Se.Scale * 240 * 0.4 / zoom + 2), 1, (int)(5 / zoom) + 2), Color.Gray *Se.buildingAlpha);
                
            }
            
            // Stars are drawn after suns and seeds, so they appear over them; everything below
            // this call lies over the stars.
            DrawStars();

            foreach(Clash C in clashes)
            {
                // Clash sprites are scaled to a fifth of C.Scale / zoom and drawn at a fixed 0.7
                // alpha.
                spriteBatch.Draw(C.ClashTex, toScreenVector(C.Position), null, Color.White*0.7f, C.Rotation, new Vector2(128, 128), C.Scale / (float)zoom*.2f, SpriteEffects.None, 0f);
            }
            foreach(StarHighlight sh in starHighlights)
            {
                // Star highlights always use the player's bright faction colour. Their scale of
                // 1.5 / zoom * zoom^0.25 shrinks more slowly than the world when zooming out.
                spriteBatch.Draw(tStarHighlight, toScreenVector(sh.Position), null, player.FactionColorBright * sh.Alpha, 0f, new Vector2(32, 32), 1.5f / (float)zoom * (float)Math.Pow(zoom,0.25), SpriteEffects.None, 0f);
            }
            foreach (Beacon B in beacons)
            {
                // Beacon scale is not divided by zoom, so its size follows mouseSelectionRadius in
                // screen pixels; at radius 150 it equals B.Scale.
                spriteBatch.Draw(tBeacon,toScreenVector(B.Position),null,player.FactionColorBright * B.Alpha,0f,new Vector2(256,256),B.Scale*mouseSelectionRadius/150,SpriteEffects.None,0f);
            }
            // While either mouse button is held, a bold ring follows the cursor and the selection
            // area stays at orderSource, converted from world to screen. Otherwise both rings sit
            // on the cursor. Every cursor sprite is multiplied by (1 - scoreDisplayAlpha), so the
            // cursor fades out as the score panel fades in.
            if (mouse.RightButton == ButtonState.Pressed || mouse.LeftButton == ButtonState.Pressed)
            {
                spriteBatch.Draw(tSelectionAreaBold, new Vector2(mouse.X, mouse.Y), null, Color.Blue * cursorAlpha * (1f - scoreDisplayAlpha), 0f, new Vector2(128, 128), cursorScale*1.5f * mouseSelectionRadius / 150, SpriteEffects.None, 0f);
                spriteBatch.Draw(tSelectionArea, toScreenVector(orderSource), null, Color.Blue * (.5f * cursorAlpha) * (1f - scoreDisplayAlpha), 0f, new Vector2(256, 256), mouseSelectionRadius / 150, SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(tSelectionArea, new Vector2(mouse.X, mouse.Y), null, Color.Blue * cursorAlpha * (1f - scoreDisplayAlpha), 0f, new Vector2(256, 256), cursorScale* mouseSelectionRadius / 150, SpriteEffects.None, 0f);
                // The inner bold ring is 1.5 * 0.15 = 0.225 of cursorScale * radius / 150, at half
                // the cursor alpha.
                spriteBatch.Draw(tSelectionAreaBold, new Vector2(mouse.X, mouse.Y), null, Color.Blue * cursorAlpha*.5f * (1f - scoreDisplayAlpha), 0f, new Vector2(128, 128), cursorScale * 1.5f * .15f * mouseSelectionRadius / 150, SpriteEffects.None, 0f);
            }

            // With origin (500, 100), the hint image is centred 300 px below the screen centre;
            // hintColor acts only as its alpha.
            spriteBatch.Draw(currentHint, new Vector2((Xresolution / 2), (Yresolution / 2 + 300)), null, Color.White * hintColor, 0f, new Vector2(500, 100), 1f, SpriteEffects.None, 0f);

            
            // The pause veil covers the whole screen at half of pauseDisplayAlpha, and the pause
            // text sits above it at 0.7 of that alpha. At alpha 0 neither shows.
            spriteBatch.Draw(tPixel, new Rectangle(0, 0, Xresolution, Yresolution), Color.Black * (pauseDisplayAlpha / 2));
            spriteBatch.Draw(tPauseText, new Vector2((Xresolution / 2) - 375, (Yresolution / 2) - 125), Color.White * (pauseDisplayAlpha * .7f));

            // The score panel starts 400 px left of and 200 px above the centre. It is 800 px wide
            // and 240 px tall, or 320 px in speed mode, so that it reaches past the time line
            // drawn 70 px below the centre.
            Vector2 ScoreOrigin = new Vector2((Xresolution / 2) - 400, (Yresolution / 2) - 200);
            // MaxRange is assigned and read only inside the endingfinale block.
            int MaxRange;
            if (speedModeOn)
            {
                spriteBatch.Draw(tPixel, new Rectangle((int)ScoreOrigin.X, (int)ScoreOrigin.Y, 800, 320), Color.SlateBlue * scoreDisplayAlpha * 0.2f);
            }
            else
            {
                spriteBatch.Draw(tPixel, new Rectangle((int)ScoreOrigin.X, (int)ScoreOrigin.Y, 800, 240), Color.SlateBlue * scoreDisplayAlpha * .2f);
            }

            string zero = "";
            TimeSpan blueSpan = new TimeSpan(0, 0, (int)scoreData.blueDefeated);
            string blueDefeated = blueSpan.ToString();
            if (blueSpan.Seconds < 10)
            {
                zero = "0";
            }
            if (scoreData.blueDefeated != 0 && scoreData.blueDefeated < 3600)
            {
                blueDefeated = blueSpan.Minutes + ":" + zero + blueSpan.Seconds;
            }
            zero = "";
            TimeSpan redSpan = new TimeSpan(0, 0, (int)scoreData.redDefeated);
            string redDefeated = redSpan.ToString();
            if (redSpan.Seconds < 10)
            {
                zero = "0";
            }
            if (scoreData.redDefeated != 0 && scoreData.redDefeated < 3600)
            {
                redDefeated = redSpan.Minutes + ":" + zero + redSpan.Seconds;
            }
            zero = "";
            TimeSpan greenSpan = new TimeSpan(0, 0, (int)scoreData.greenDefeated);
            string greenDefeated = greenSpan.ToString();
            if (greenSpan.Seconds < 10)
            {
                zero = "0";
            }
            if (scoreData.greenDefeated != 0 && scoreData.greenDefeated < 3600)
            {
                greenDefeated = greenSpan.Minutes + ":" + zero + greenSpan.Seconds;
            }


            // zero must be cleared before it is reused, or a stale "0" from an earlier value would
            // be padded into the current time.
            zero = "";
            if (speedModeOn)
            {
                int currentRecord = highscores[currentLevel];
                // The current time is the larger of greenDefeated and redDefeated, in seconds.
                double currentTime = scoreData.greenDefeated;
                if (scoreData.redDefeated > currentTime)
                {
                    currentTime = scoreData.redDefeated;
                }
                // The cast to int truncates to whole seconds. TimeSpan.ToString gives hh:mm:ss,
                // and any time under 3600 s, including 0, is rewritten as m:ss, so 65.7 becomes 65
                // and then "1:05".
                TimeSpan currentSpan = new TimeSpan(0, 0, (int)currentTime);
                if (currentSpan.Seconds < 10)
                {
                    zero = "0";
                }
                string currenttime = currentSpan.ToString();
                if (currentTime < 3600)
                {
                    currenttime = currentSpan.Minutes + ":" + zero + currentSpan.Seconds;
                }
                // The stored record, in whole seconds, is formatted the same way; 3600 s or more
                // keeps the hh:mm:ss form.
                TimeSpan recordSpan = new TimeSpan(0, 0, currentRecord);
                string recordtime = recordSpan.ToString();
                string recordzero = "";
                if (recordSpan.Seconds < 10)
                {
                    recordzero = "0";
                }
                if (currentRecord < 3600)
                {
                    recordtime = recordSpan.Minutes + ":" + recordzero + recordSpan.Seconds;
                }
                string message = "";
                // When blueDefeated is nonzero the message stays empty, so the DrawString below
                // draws nothing visible.
                if (scoreData.blueDefeated != 0)
                {
                    message = "";
                }
                else
                {
                    message = "Your time: " + currenttime;
                    // The comparison uses the truncated seconds, so tying the record counts as a
                    // new one: 90 against a record of 90 shows "New record!".
                    if ((int)currentTime <= currentRecord)
                    {
                        message = message + "   New record!";
                    }
                    else
                    {
                        message = message + "   Record time: " + recordtime;
                    }

                }
                // Using an origin of half the measured size centres the text on the point 70 px
                // below the screen centre.
                spriteBatch.DrawString(oratorfont, message, new Vector2((Xresolution / 2), (Yresolution / 2) + 70), Color.RoyalBlue * scoreDisplayAlpha, 0f, oratorfont.MeasureString(message) / 2, 1f, SpriteEffects.None, 0);
            }
            else if (speedModeJustUnlocked)
            {
                // This line only appears when speed mode is off, and it is centred 100 px above
                // the bottom edge.
                spriteBatch.DrawString(oratorfont, "Speed mode unlocked!", new Vector2((Xresolution / 2), (Yresolution - 100)), Color.RoyalBlue * scoreDisplayAlpha, 0f, oratorfont.MeasureString("Speed mode unlocked!") / 2, 1f, SpriteEffects.None, 0);
            }

            if (endingfinale)
            {
                // The graph's baseline is ScoreGraphOffset.Y, with a 600 by 200 black area above
                // it. Points are plotted with Y negated so larger values rise. A value of (100,
                // 50) lands at (Xresolution/2 - 180, Yresolution/2 - 30).
                Vector2 ScoreGraphOffset = new Vector2((Xresolution / 2) - 280, (Yresolution / 2) + 20);


                spriteBatch.Draw(tPixel, new Rectangle((int)ScoreGraphOffset.X, (int)ScoreGraphOffset.Y - 200, 600, 200), Color.Black * 0.9f * scoreDisplayAlpha);
                // Dots are drawn green, then red, then blue, so blue lies on top wherever series
                // overlap.
                foreach (Vector2 v in greenDisplayScores)
                {
                    spriteBatch.Draw(tDot, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.Green * scoreDisplayAlpha, 0f, new Vector2(2, 2), 1f, SpriteEffects.None, 0f);
                }
                foreach (Vector2 v in redDisplayScores)
                {
                    spriteBatch.Draw(tDot, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.Red * scoreDisplayAlpha, 0f, new Vector2(2, 2), 1f, SpriteEffects.None, 0f);
                }
                foreach (Vector2 v in blueDisplayScores)
                {
                    spriteBatch.Draw(tDot, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.Blue * scoreDisplayAlpha, 0f, new Vector2(2, 2), 1f, SpriteEffects.None, 0f);
                }
                // The outline is drawn after the dots so its frame is not hidden by them.
                spriteBatch.Draw(tGraphOutline, ScoreGraphOffset + new Vector2(-12, -202), Color.Gray * scoreDisplayAlpha);
                // Sun events are split by Z: above 0.5 gets an arrow, below -0.5 a cross, and
                // strictly between gets a plus. A Z of exactly ±0.5 matches no pass and is not
                // drawn. The three passes draw all arrows, then all crosses, then all pluses, so
                // plus icons cover the others.
                foreach (Vector3 v in greenSunScores)
                {
                    if (v.Z > 0.5f)
                    {
                        spriteBatch.Draw(tGreenSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);

                        spriteBatch.Draw(tArrowIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);

                    }
                }
                foreach (Vector3 v in redSunScores)
                {
                    if (v.Z > 0.5f)
                    {

                        spriteBatch.Draw(tRedSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tArrowIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                    }
                }
                foreach (Vector3 v in blueSunScores)
                {
                    if (v.Z > 0.5f)
                    {

                        spriteBatch.Draw(tBlueSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tArrowIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                    }
                }
                foreach (Vector3 v in greenSunScores)
                {
                    if (v.Z < -0.5f)
                    {
                        spriteBatch.Draw(tGreenSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tCrossIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        
                    }
                }
                foreach (Vector3 v in redSunScores)
                {
                    if (v.Z < -0.5f)
                    {

                        spriteBatch.Draw(tRedSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tCrossIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                    }
                }
                foreach (Vector3 v in blueSunScores)
                {
                    if (v.Z < -0.5f)
                    {

                        spriteBatch.Draw(tBlueSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tCrossIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                    }
                }
                foreach (Vector3 v in greenSunScores)
                {
                    if (v.Z > -0.5f && v.Z < 0.5f)
                    {

                        spriteBatch.Draw(tGreenSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tPlusIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                       
                    }
                }
                foreach (Vector3 v in redSunScores)
                {
                    if (v.Z > -0.5f && v.Z < 0.5f)
                    {

                        spriteBatch.Draw(tRedSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tPlusIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                    }
                }
                foreach (Vector3 v in blueSunScores)
                {
                    if (v.Z > -0.5f && v.Z < 0.5f)
                    {

                        spriteBatch.Draw(tBlueSunIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(tPlusIcon, new Vector2(v.X, -v.Y) + ScoreGraphOffset, null, Color.White * scoreDisplayAlpha, 0f, new Vector2(10, 10), 1f, SpriteEffects.None, 0f);
                    }
                }

                // MaxRange becomes the largest value across all three score lists. Because it
                // starts at 0, empty or all-negative lists give 0.
                MaxRange = 0;
                foreach (int v in blueScores)
                {
                    if (v > MaxRange)
                    {
                        MaxRange = v;
                    }
                }
                foreach (int v in redScores)
                {
                    if (v > MaxRange)
                    {
                        MaxRange = v;
                    }
                }
                foreach (int v in greenScores)
                {
                    if (v > MaxRange)
                    {
                        MaxRange = v;
                    }
                }
                // Using the full measured size as origin puts the text's bottom-right corner at
                // (-20, -165) from the graph offset. This right-aligns the label just left of the
                // graph, near its top.
                spriteBatch.DrawString(hintfont, "" + MaxRange, ScoreGraphOffset + new Vector2(-20, -164 - 1), Color.Gray * scoreDisplayAlpha, 0f, hintfont.MeasureString("" + MaxRange), 1f, SpriteEffects.None, 0);

            }
        }
    }
}

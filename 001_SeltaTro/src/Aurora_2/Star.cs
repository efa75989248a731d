/*
 * Simulates one swarm unit of a faction. It drifts with random jitter, is steered toward an Order
 * (a point, a sun or a seed), and fights enemy stars by locking on and trading power on
 * Aurora.beatSixteenth ticks. Each star keeps one node in its faction's CDGrid of linked lists and
 * moves that node between cells as it travels, so enemy searches scan only its own cell and the
 * neighbours it is within 100 units of. Update runs every stage in one call. BasicMovement,
 * CollisionDetectionAndOrders and UpdateNearestSuns offer the same stages separately, and
 * MenuUpdate handles menu screens. Much of the state is shared through static Aurora fields and
 * through other stars' properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Aurora_2
{
    /// <summary>
    /// Other stars write into this star's LockedOn, LockedOnPartners, Power, Speed and MyOrder
    /// through its public properties. Its state can therefore change while another star is being
    /// updated, not only during its own update.
    /// </summary>
    public class Star
    {
        /// <summary>
        /// Combat and delivery strength. A clash subtracts the partner's power from it. A delivery
        /// adds it to, or subtracts it from, a sun's Health or Growth or a seed's Growth. Update
        /// gives up at once when it is zero or below.
        /// </summary>
        private int power;

        /// <summary>
        /// Menu destinations. MenuUpdate gives the star an Order at one of these when the cursor is
        /// over the matching screen region; on the Hard and Impossible menus the three top ones are
        /// shifted down 200. They start at zero and are not assigned anywhere in this class.
        /// </summary>
        public Vector2 topLeftPos = Vector2.Zero;
        public Vector2 topRightPos = Vector2.Zero;
        public Vector2 topMidPos = Vector2.Zero;
        public Vector2 bottomLeftPos = Vector2.Zero;
        public Vector2 bottomRightPos = Vector2.Zero;
        public Vector2 bottomMidPos = Vector2.Zero;
        public Vector2 creditsPos = Vector2.Zero;
        public Vector2 exitPos = Vector2.Zero;

        /// <summary>
        /// The single list node that represents this star in its faction's CDGrid. Moving between
        /// cells removes and re-adds this same node, and a partner that kills this star removes it
        /// through the Node property.
        /// </summary>
        private LinkedListNode<Star> myNode;

        /// <summary>
        /// Indices of the CDGrid cell that currently holds myNode. Other stars read them to remove
        /// this star's node when it dies in a clash, so they must always match the list the node is
        /// actually in.
        /// </summary>
        public int gridx, gridy;
        /// <summary>
        /// Enemy stars this one is locked onto, keyed by their ID. Links are made in both
        /// directions at once, so each partner also holds this star under myid.
        /// </summary>
        private Dictionary<long, Star> lockedOnPartners = new Dictionary<long,Star>();
        /// <summary>
        /// Only read or replaced through EnemyFrameDistances; nothing in this class fills it.
        /// </summary>
        private Dictionary<long, List<Star>> enemyFrameDistances = new Dictionary<long,List<Star>>();
        public bool playerOwned;

        private Vector2 position;
        private Vector2 speed;
        /// <summary>
        /// Anchor point. The MyOrder setter moves it to the order's position, or to the current
        /// position when the order is cleared. The movement stages treat a squared distance of
        /// 144000 from it (about 379.5 units) as the arrival radius.
        /// </summary>
        private Vector2 lockPosition;
        /// <summary>
        /// Fixed pivot exposed through Origin; it is never changed.
        /// </summary>
        private Vector2 origin = new Vector2(16f, 16f);
        private float rotation;
        private float rotSpeed;
        /// <summary>
        /// Set by untargetDeadStar or by the ending finale capture. Every stage of Update checks
        /// it, so a dead star stops moving, targeting and fighting.
        /// </summary>
        public bool dead;
        /// <summary>
        /// Random phase in [0, 2π), assigned in the constructor and not read elsewhere in this
        /// class.
        /// </summary>
        public double twinkle;
        /// <summary>
        /// Current destination, pursued by the order stage and cleared when it is reached or no
        /// longer needed.
        /// </summary>
        private Order myOrder;
        /// <summary>
        /// Its meaning depends on the caller. In MenuUpdate it means the star reached its menu
        /// order. In the movement stages it means the star got within the lockPosition radius. The
        /// order stage also sets it when a plain point order is reached.
        /// </summary>
        public bool arrived;
        /// <summary>
        /// Set together with the first partner link and cleared when the partner dictionary
        /// empties. While it is true, Update skips order handling and the proximity search and
        /// spins the sprite faster.
        /// </summary>
        private bool lockedOn;

        private Faction faction;
        /// <summary>
        /// Nearest own-faction sun, the point the ending finale pulls stars into. Refreshed by the
        /// constructor and by the 100-frame sun scans.
        /// </summary>
        private Sun nearestFriendlySun;
        /// <summary>
        /// Starts as null. It is set by the 100-frame sun scan and cleared again when a friendly
        /// sun is close.
        /// </summary>
        private Sun nearestEnemySun;

        /// <summary>
        /// Unique key in partner dictionaries, and an offset that staggers the 100-frame sun scans
        /// across stars.
        /// </summary>
        private long myid;
        /// <summary>
        /// True while this player star lies within the selection radius of the held mouse; it
        /// raises the highlight alpha.
        /// </summary>
        private bool targeted;
        /// <summary>
        /// Selection glow. It is moved to this star's position and its Alpha is faded and raised in
        /// Update.
        /// </summary>
        private StarHighlight highlight;

        /// <summary>
        /// Requires myfaction.Suns to have at least one entry, because Suns[0] is read before the
        /// scan. pos must lie inside the grid span so the computed indices are valid for CDGrid.
        /// The new star is linked into its cell at once, so enemy searches can find it before its
        /// first update.
        /// </summary>
        public Star(Vector2 pos, Vector2 spd, Faction myfaction, int p, long id) 
        { 
            power = p; 
            position = pos;
            lockPosition = pos;
            speed = spd; 
            rotSpeed = 0.002f; 
            // Random starting angle, so sprites start facing different directions.
            rotation = (float)(Aurora.rand.NextDouble() * Math.PI * 2); 
            faction = myfaction;
            myid = id;

            // Compared once here. The faction never changes in this class, so playerOwned stays
            // valid for the star's life.
            playerOwned = faction.Equals(Aurora.player);

            nearestFriendlySun = myfaction.Suns[0];

            // Squared distances keep the comparison free of square roots. On ties the first sun in
            // the list wins, because only a strictly smaller value replaces the current choice.
            double minSuns = Double.PositiveInfinity;
            foreach (Sun s in faction.Suns)
            {
                double d = (Vector2.DistanceSquared(position, s.Position));
                if (d < minSuns)
                {
                    minSuns = d;
                    nearestFriendlySun = s;
                }
            }

            // The highlight starts at the spawn point. Update moves it only while its alpha is
            // positive.
            highlight = new StarHighlight(pos);

            twinkle = Aurora.rand.NextDouble() * Math.PI * 2;

            myNode = new LinkedListNode<Star>(this);
            // Shifting by half the total size maps world coordinates centred on zero to
            // non-negative indices. For example, with a total size of 10000 and a square size of
            // 500, X = 1200 gives (1200 + 5000) / 500 = 12.4, truncated to cell 12, and X = -5000
            // gives cell 0.
            gridx = (int)((position.X + Aurora.totalGridSize / 2) / Aurora.gridSquareSize);
            gridy = (int)((position.Y + Aurora.totalGridSize / 2) / Aurora.gridSquareSize);
            myfaction.CDGrid[gridx, gridy].AddLast(myNode);
        }

        /// <summary>
        /// Per-frame motion on menu screens. Speed is added to position first and then adjusted, so
        /// changes take effect on the next call. The title screen uses gentle jitter and a slow
        /// pull. Other menus turn cursor hover over button regions into orders and use a much
        /// stronger pull.
        /// </summary>
        public void MenuUpdate(GameTime gameTime)
        {
            position += speed;
            rotation += rotSpeed;

            if (Aurora.menuState == MenuState.Title)
            {
                // Title screen: stars already at their order wander with 0.025 jitter. Unarrived
                // stars get three times that while a state change is under way and its
                // up-countdown is still positive.
                if (arrived)
                {
                    double a = 2 * Math.PI * Aurora.rand.NextDouble();
                    Vector2 rando = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
                    speed += rando * 0.025f;
                }
                else if (Aurora.stateChanging && Aurora.transitionCountdownUp > 0)
                {
                    double a = 2 * Math.PI * Aurora.rand.NextDouble();
                    Vector2 rando = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
                    speed += rando * 0.075f;
                }

                // Speeds above 5 units per frame (25 squared) lose 0.5% per frame, which acts as a
                // soft cap.
                float speedSquared = speed.LengthSquared();
                if (speedSquared > 25)
                {
                    speed *= 0.995f;
                }

                // A weak 0.01 pull toward the order. Arrival is declared within 10 units (100
                // squared) and halves the speed once.
                if (myOrder != null)
                {
                    Vector2 dir = myOrder.Position - position;
                    dir.Normalize();
                    speed += dir * 0.01f;

                    float distSquared = Vector2.DistanceSquared(position, myOrder.Position);
                    if (!arrived)
                    {
                        if (distSquared < 100)
                        {
                            arrived = true;
                            speed *= 0.5f;
                        }
                    }
                    else
                    {
                        if (distSquared > 25)
                        {
                            position -= dir * 0.02f;
                        }
                    }

                    // Arrived stars lose 2% of their speed per frame. Unarrived stars start losing
                    // 0.5% only once the game clock passes 23 seconds.
                    if (arrived)
                    {
                        speed *= 0.98f;
                    }
                    else if (gameTime.TotalGameTime.TotalSeconds > 23)
                    {
                        speed *= 0.995f;
                    }
                }
            }
            else
            {
                // Other menus: stars with no order, or already at it, wander. Speed mode adds
                // another 0.05 to the 0.025 jitter.
                if (myOrder == null || arrived)
                {
                    double a = 2 * Math.PI * Aurora.rand.NextDouble();
                    Vector2 rando = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
                    speed += rando * 0.025f;

                    if (Aurora.speedModeOn)
                        speed += rando * 0.05f;
                }

                // Hover checks are skipped during a state change, so orders given before the
                // transition stay in force.
                if (!Aurora.stateChanging)
                {
                    // Stays true only when the cursor is over none of the regions below; in that
                    // case the order is dropped and the swarm slows.
                    bool mouseArriving = true;

                    // The Hard and Impossible menus offer three buttons in one row, spanning y
                    // from -175 to +65 around the screen centre. Their targets are the top
                    // positions moved down 200. The columns span x -425..-175, -125..125 and
                    // 175..425 from the centre.
                    if (Aurora.menuState == MenuState.HardMenu || Aurora.menuState == MenuState.ImpossibleMenu)
                    {
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 - 425 && Aurora.cursorPos.X < Aurora.Xresolution / 2 - 175 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 175 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 65)
                        {
                            mouseArriving = false;

                            // An order is replaced only when its target differs, so hovering over
                            // the same button keeps the current flight instead of restarting it
                            // every frame. A new target zeroes speed, so the star sets off from
                            // rest. The field is assigned directly rather than through the MyOrder
                            // setter, so lockPosition is left unchanged.
                            if (myOrder == null || myOrder.Position != topLeftPos + new Vector2(0, 200))
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(topLeftPos + new Vector2(0, 200));
                            }
                        }
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 - 125 && Aurora.cursorPos.X < Aurora.Xresolution / 2 + 125 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 175 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 65)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != topMidPos + new Vector2(0, 200))
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(topMidPos + new Vector2(0, 200));
                            }
                        }
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 + 175 && Aurora.cursorPos.X < Aurora.Xresolution / 2 + 425 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 175 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 65)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != topRightPos + new Vector2(0, 200))
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(topRightPos + new Vector2(0, 200));
                            }
                        }
                    }
                    else
                    {
                        // Other menus have two rows of three buttons: the top row at y -375..-135
                        // and the bottom row at y -115..+105, both using the same three column
                        // spans.
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 - 425 && Aurora.cursorPos.X < Aurora.Xresolution / 2 - 175 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 375 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 - 135)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != topLeftPos)
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(topLeftPos);
                            }
                        }
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 - 125 && Aurora.cursorPos.X < Aurora.Xresolution / 2 + 125 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 375 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 - 135)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != topMidPos)
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(topMidPos);
                            }
                        }
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 + 175 && Aurora.cursorPos.X < Aurora.Xresolution / 2 + 425 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 375 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 - 135)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != topRightPos)
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(topRightPos);
                            }
                        }

                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 - 425 && Aurora.cursorPos.X < Aurora.Xresolution / 2 - 175 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 115 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 105)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != bottomLeftPos)
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(bottomLeftPos);
                            }
                        }
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 - 125 && Aurora.cursorPos.X < Aurora.Xresolution / 2 + 125 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 115 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 105)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != bottomMidPos)
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(bottomMidPos);
                            }
                        }
                        if (Aurora.cursorPos.X > Aurora.Xresolution / 2 + 175 && Aurora.cursorPos.X < Aurora.Xresolution / 2 + 425 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 - 115 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 105)
                        {
                            mouseArriving = false;

                            if (myOrder == null || myOrder.Position != bottomRightPos)
                            {
                                arrived = false;
                                speed = Vector2.Zero;
                                myOrder = new Order(bottomRightPos);
                            }
                        }
                    }

                    // The credits box (x +41..+559) and the exit box (x -445..-115) share the row
                    // y +235..+325. They are checked on every menu screen outside a transition.
                    if (Aurora.cursorPos.X > Aurora.Xresolution / 2 + 41 && Aurora.cursorPos.X < Aurora.Xresolution / 2 + 559 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 + 235 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 325)
                    {
                        mouseArriving = false;

                        if (myOrder == null || myOrder.Position != creditsPos)
                        {
                            arrived = false;
                            speed = Vector2.Zero;
                            myOrder = new Order(creditsPos);
                        }
                        
                    }
                    if (Aurora.cursorPos.X > Aurora.Xresolution / 2 - 445 && Aurora.cursorPos.X < Aurora.Xresolution / 2 - 115 &&
                            Aurora.cursorPos.Y >= Aurora.Yresolution / 2 + 235 && Aurora.cursorPos.Y < Aurora.Yresolution / 2 + 325)
                    {
                        mouseArriving = false;

                        if (myOrder == null || myOrder.Position != exitPos)
                        {
                            arrived = false;
                            speed = Vector2.Zero;
                            myOrder = new Order(exitPos);
                        }
                        
                    }
                    // Cursor over no button: any order is cleared so the star drifts freely, and
                    // speed is damped by 1% per frame.
                    if (mouseArriving)
                    {
                        if (myOrder != null)
                        {
                            arrived = false;
                            myOrder = null;
                        }
                        speed *= 0.99f;
                    }
                }

                // A softer cap than on the title screen: speeds above about 7.07 units (50
                // squared) lose 0.5% per frame.
                float speedSquared = speed.LengthSquared();
                if (speedSquared > 50)
                {
                    speed *= 0.995f;
                }

                if (myOrder != null)
                {
                    Vector2 dir = myOrder.Position - position;
                    dir.Normalize();
                    float dist = Vector2.Distance(position, myOrder.Position);

                    // Strong pull of 0.175, plus 0.35 in speed mode. Arrival is declared when the
                    // remaining distance is under two frames of travel at the current speed; for
                    // example, speed 6 arrives inside 12 units. Speed then drops to a quarter. No
                    // arrival is declared during a state change.
                    if (!arrived)
                    {
                        speed += dir * 0.175f;
                        if (Aurora.speedModeOn)
                            speed += dir * 0.35f;

                        if (dist < speed.Length() * 2 && !Aurora.stateChanging)
                        {
                            arrived = true;
                            speed *= 0.25f;
                        }
                    }
                    else
                    {
                        // Once arrived, a 0.075 pull holds the star near the button while it is
                        // more than 5 units off. The 4% damping per frame keeps it from swinging
                        // widely around the button.
                        if (dist > 5)
                            speed += dir * 0.075f;
                    }

                    if (arrived)
                        speed *= 0.96f;
                }
            }
        }

        /// <summary>
        /// Runs all per-frame stages for one star in order: highlight fade, mouse targeting,
        /// movement, lock-on combat or order handling, grid upkeep with the enemy search, then the
        /// staggered nearest-sun scan. Returns false when the star has no power or is used up by a
        /// clash or a delivery. Otherwise it returns true, including on the frame in which the
        /// finale marks the star dead.
        /// </summary>
        public bool Update(long frame)
        {

            // A star whose power reached zero, for example through a partner's hit, gives up
            // before any stage runs.
            if (power <= 0)
            {
                return false;
            }

            //Fade out highlight
            if (!dead)
            {
                // The fade runs only while alpha is positive. Combined with the +0.1 added below
                // for targeted stars, alpha rises by 0.06 per frame. A value pushed past 1 (0.96 +
                // 0.1 = 1.06) is clamped on the next frame, after the fade brings it to 1.02.
                if (highlight.Alpha > 0)
                {
                    highlight.Position = position;
                    highlight.Alpha -= 0.04f;
                    if (highlight.Alpha < 0)
                        highlight.Alpha = 0;
                    if (highlight.Alpha > 1)
                        highlight.Alpha = 1;
                }
            }

            //Targetting
            if (!dead)
            {
                if (playerOwned && Aurora.mouseHeldDown)
                {
                    // World to screen: offset by Aurora.center, divide by zoom, then add
                    // resOffset. The order source goes through the same transform, so the
                    // selection radius is measured in screen pixels.
                    Vector2 starScreenPos = (position + Aurora.center) / (float)Aurora.zoom + Aurora.resOffset;
                    Vector2 orderSourceScreenPos = (Aurora.orderSource + Aurora.center) / (float)Aurora.zoom + Aurora.resOffset;
                    targeted = Vector2.Distance(starScreenPos, orderSourceScreenPos) < Aurora.mouseSelectionRadius;
                   }
                else
                {
                    targeted = false;
                }
                // The highlight grows only while the star is targeted and outside the ending
                // finale.
                if (targeted && !Aurora.endingfinale) highlight.Alpha += 0.1f;
            }

            //Basic movement

            if (!dead)
            {
                // Finale capture applies while the shared counter is below 100 and the countdown
                // has reached 100. A star whose squared distance to its friendly sun is below
                // speed² + 100 is marked dead. The early return skips the rest of this frame, and
                // the dead flag blocks every stage afterwards.
                if (Aurora.endingfinale && Aurora.starsSuckedIn < 100 
                    && Aurora.endingcountdown >= 100 && Vector2.DistanceSquared(position, nearestFriendlySun.Position) < speed.LengthSquared() + 100)
                {
                    dead = true;
                    return true;
                }

                bool canceloutmovement = false;

                // Only unlocked stars processed while Aurora.starsSuckedIn is below 100 are
                // affected, and each one increments it. With the countdown between 100 and 250,
                // the star is pulled by 1% of its offset to the sun (2% outside speed mode, where
                // position moves once per frame instead of four times) and damped by 5%. From 250
                // on it is only damped. Either case suppresses the random jitter.
                if (Aurora.endingfinale && Aurora.starsSuckedIn < 100 && !lockedOn)
                {
                    Aurora.starsSuckedIn++;

                    if (Aurora.endingcountdown < 250 && Aurora.endingcountdown >= 100)
                    {
                        canceloutmovement = true;
                        Vector2 dif = (nearestFriendlySun.Position - position)*0.01f;
                        speed += dif;
                        if (!Aurora.speedModeOn)
                            speed += dif;

                        speed *= 0.95f;
                    }
                    else if (Aurora.endingcountdown >= 250)
                    {
                        

                        canceloutmovement = true;
                        speed *= 0.95f;
                    }
                }
                // Speed mode adds three more steps of the same speed, so the star covers four
                // times the distance per frame.
                position += speed;

                if(Aurora.speedModeOn)
                    position += speed*3;

                // Base spin is 0.002 rad per frame, plus 0.25 while locked in combat. The % wrap
                // keeps the angle's magnitude below 2π.
                rotation += rotSpeed;
                if (lockedOn)
                    rotation += 0.25f;
                rotation %= MathHelper.TwoPi;

                // Random unit-vector jitter of 0.025 normally and 0.05 in speed mode, plus another
                // 0.05 during the finale.
                if (!canceloutmovement)
                {
                    double a = 2 * Math.PI * Aurora.rand.NextDouble();
                    Vector2 rando = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
                    speed += rando * 0.025f;

                    if (Aurora.speedModeOn)
                        speed += rando * 0.025f;

                    if (Aurora.endingfinale)
                        speed += rando * 0.05f;

                }


                // Tiered drag. Normally, speeds above 2 lose 10% and speeds in (0.2, 2] lose 0.5%;
                // for example, speed 3 becomes 2.7 in one frame. In speed mode the thresholds are
                // 4 and 1, and a star with no order also loses 3% while faster than 0.02.
                float mag = speed.Length();
                if (Aurora.speedModeOn)
                {
                    if (mag > 4)
                    {
                        speed *= 0.9f;
                    }
                    else if (mag > 1)
                    {
                        speed *= 0.995f;
                    }
                    if (myOrder == null && mag > 0.02f)
                    {
                        speed *= 0.97f;
                    }
                }
                else
                {
                    if (mag > 2)
                    {
                        speed *= 0.9f;
                    }
                    else if (mag > 0.2f)
                    {
                        speed *= 0.995f;
                    }
                }



                //Not chasing orders
                if (!arrived)
                {
                    // A star counts as arrived once within about 379.5 units of lockPosition
                    // (144000 squared), and leaving the radius does not reset that. Once arrived,
                    // a star outside the radius is pulled back by 0.02% of its offset per frame,
                    // for example 0.1 units when 500 units out.
                    if (Vector2.DistanceSquared(position, lockPosition) < 144000)
                    {
                        arrived = true;
                    }
                }
                else
                {
                    if (Vector2.DistanceSquared(position, lockPosition) > 144000)
                    {
                        Vector2 dif = position - lockPosition;
                        position -= dif * 0.0002f;
                    }
                }
            }

            //Lock on
            if (!dead)
            {
                // Combat. Each access takes a fresh list of the dictionary's values. When a
                // partner is removed, x is decremented so the partner that shifts into slot x is
                // handled next.
                if (lockedOn)
                {
                    for (int x = 0; x < lockedOnPartners.Values.Count; x++)
                    {
                        bool partnerDied = false;
                        // Every partner pulls the star by 0.3% of their offset, with 5% damping
                        // per partner, so locked pairs close in on each other.
                        Vector2 dif = (lockedOnPartners.Values.ToList())[x].Position - position;
                        speed += dif * 0.003f;
                        speed *= 0.95f;

                        // Hits land only on a beat tick and only within 10 units (100 squared).
                        // Each hit brightens the shared background flash, by half as much in speed
                        // mode.
                        if (Aurora.beatSixteenth)
                        {
                            float distSquared = ((lockedOnPartners.Values.ToList())[x].Position - position).LengthSquared();
                            if (distSquared < 100)
                            {
                                if (Aurora.speedModeOn)
                                {
                                    Aurora.backgroundFlashAlpha += 0.0125f;
                                }
                                else
                                {
                                    Aurora.backgroundFlashAlpha += 0.025f;
                                }
                                Aurora.clashes.Add(new Clash(position, Math.Min(power, (lockedOnPartners.Values.ToList())[x].Power) * 1.5f, faction.FactionColor, lockedOnPartners.Values.ToList()[x].MyFaction.FactionColor));
                                // powerBeforeHit keeps this star's original power for the
                                // partner's subtraction, after this star's own power has already
                                // changed. For example, powers 5 and 3 leave this star at 2 and
                                // the partner at -2, clamped to 0. The clash above is sized min(5,
                                // 3) × 1.5 = 4.5.
                                int powerBeforeHit = power;
                                power -= (lockedOnPartners.Values.ToList())[x].Power;
                                lockedOnPartners.Values.ToList()[x].Power -= powerBeforeHit;

                                if (power < 0)
                                    power = 0;
                                if (lockedOnPartners.Values.ToList()[x].Power < 0)
                                    lockedOnPartners.Values.ToList()[x].Power = 0;

                                // The shared flag lets only the first clash that finds it false
                                // play the beat sound, at half volume on screen and a quarter off
                                // screen. This code only ever sets the flag.
                                if (!Aurora.starSoundStarting)
                                {
                                    if(Aurora.isOnScreen(position))
                                        Aurora.currentSixteenth.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);
                                    else 
                                            Aurora.currentSixteenth.Play(Aurora.zoomVolumeCoefficient * 0.25f, 0, 0);
                                    Aurora.starSoundStarting = true;
                                }

                                // Partner killed. untargetDeadStar marks it dead and frees every
                                // other star locked onto it, but it skips this star, so the
                                // partner is removed from lockedOnPartners further down. The
                                // partner's order loses one Oncomer, and its node leaves its own
                                // faction's grid cell.
                                if (lockedOnPartners.Values.ToList()[x].Power <= 0)
                                {
                                    untargetDeadStar(lockedOnPartners.Values.ToList()[x], frame);
                                    partnerDied = true;

                                    if (lockedOnPartners.Count == 0)
                                    {
                                        lockedOn = false;
                                    }
                                    if (lockedOnPartners.Values.ToList()[x].MyOrder != null)
                                        lockedOnPartners.Values.ToList()[x].MyOrder.Oncomers -= 1;
                                    lockedOnPartners.Values.ToList()[x].MyFaction.CDGrid[lockedOnPartners.Values.ToList()[x].gridx, lockedOnPartners.Values.ToList()[x].gridy].Remove(lockedOnPartners.Values.ToList()[x].Node);
                                }

                                // This star killed: it gets the same cleanup, and false ends its
                                // update. In a mutual kill both blocks run.
                                if (power <= 0)
                                {
                                    untargetDeadStar(this, frame);
                                    if (myOrder != null)
                                        myOrder.Oncomers -= 1;
                                    faction.CDGrid[gridx, gridy].Remove(myNode);
                                    return false;
                                }
                            }
                        }
                        // Read before the removal, so the ID matches the partner just processed.
                        Star star = (lockedOnPartners.Values.ToList())[x];
                        if (partnerDied)
                        {
                            lockedOnPartners.Remove(star.ID);
                            if (lockedOnPartners.Count == 0)
                                lockedOn = false;
                            x--;
                        }
                    }
                }
                else
                {
                    // Order pursuit: a 0.01 pull toward the order (plus 0.07 in speed mode) and a
                    // random nudge of up to ±0.01 per axis. randvec components lie in [-0.5, 0.5)
                    // and are scaled by 0.02.
                    if (myOrder != null)
                    {
                        //Handle pathing towards orders
                        Vector2 dif = myOrder.Position - position;
                        float len = dif.Length();
                        Vector2 randvec = new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5));

                        dif /= len;
                        speed += dif * 0.01f;

                        if (Aurora.speedModeOn)
                        {
                            speed += dif * 0.07f;
                        }

                        speed += randvec * 0.02f;

                        // A sun order ends without delivery when an enemy sun's Health is below
                        // zero or an own sun has already reached NextGrowthCost.
                        // cancelOrdersOnMySun runs before myOrder is cleared because it reads
                        // myOrder.TargetSun. The star then gets a random kick of up to ±2.5 per
                        // axis.
                        if (myOrder.TargetSun != null)
                        {
                            if ((!myOrder.TargetSun.MyFaction.Equals(faction) && myOrder.TargetSun.Health < 0) ||
                                (myOrder.TargetSun.MyFaction.Equals(faction) && myOrder.TargetSun.Growth >= myOrder.TargetSun.NextGrowthCost))
                            {
                                cancelOrdersOnMySun();
                                myOrder = null;
                                speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                            }
                            else
                            {
                                // Close approach: within 200 units (900 in speed mode) an extra
                                // 0.2 pull applies, with 0.5% drag in speed mode.
                                if (len < 200 || Aurora.speedModeOn && len < 900)
                                {
                                    dif = myOrder.Position - position;
                                    dif.Normalize();
                                    if (Aurora.speedModeOn)
                                        speed *= 0.995f;
                                    speed += dif * 0.2f;
                                }

                                // Delivery happens on a beat tick within 10 units (40 in speed
                                // mode). It always spends the star, returning false at the end.
                                if ((len < 10 || Aurora.speedModeOn && len < 40) && Aurora.beatSixteenth)
                                {
                                    if (myOrder.TargetSun.MyFaction.Equals(faction))
                                    {
                                        // Own sun: power first repairs Health, capped at
                                        // MaxHealth. Once the sun is full, the other own stars
                                        // heading to it are released. Those within about 94.9
                                        // units (9000 squared) get a random kick; the rest get a
                                        // new Order at the sun's position, which the MyOrder
                                        // setter also makes their lockPosition.
                                        if (myOrder.TargetSun.Health < myOrder.TargetSun.MaxHealth)
                                        {
                                            myOrder.TargetSun.Health += power;
                                            if (myOrder.TargetSun.Health >= myOrder.TargetSun.MaxHealth)
                                            {
                                                myOrder.TargetSun.Health = myOrder.TargetSun.MaxHealth;

                                                foreach (Star s in faction.Stars)
                                                {
                                                    if (!s.Equals(this))
                                                        if (s.MyOrder != null && s.MyOrder.TargetSun != null && s.MyOrder.TargetSun.Equals(myOrder.TargetSun))
                                                        {
                                                            s.MyOrder = null;
                                                            if (Vector2.DistanceSquared(s.Position, myOrder.TargetSun.Position) < 9000)
                                                            {
                                                                s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                                            }
                                                            else
                                                                s.MyOrder = new Order(myOrder.TargetSun.Position);
                                                        }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Only a fully healed own sun receives Growth.
                                            // Reaching NextGrowthCost plays the upgrade sound,
                                            // louder when the sun is on screen, and releases the
                                            // other stars bound for it in the same way.
                                            if (myOrder.TargetSun.Growth < myOrder.TargetSun.NextGrowthCost)
                                            {
                                                myOrder.TargetSun.Growth += power;
                                                if (myOrder.TargetSun.Growth >= myOrder.TargetSun.NextGrowthCost)
                                                {
                                                    if(Aurora.isOnScreen(myOrder.TargetSun.Position))
                                                        Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient, 0, 0);
                                                    else
                                                    Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);


                                                    foreach (Star s in faction.Stars)
                                                    {
                                                        if (!s.Equals(this))
                                                            if(s.MyOrder != null && s.MyOrder.TargetSun != null && s.MyOrder.TargetSun.Equals(myOrder.TargetSun))
                                                            {
                                                                s.MyOrder = null;
                                                                if (Vector2.DistanceSquared(s.Position, myOrder.TargetSun.Position) < 9000)
                                                                {
                                                                    s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                                                }
                                                                else
                                                                    s.MyOrder = new Order(myOrder.TargetSun.Position);
                                                            }
                                                    }
                                                    }
                                            }
                                        }
                                        // One heal sound per shared flag. Its pitch is Growth /
                                        // 100, so Growth 0 plays at normal pitch and Growth 100 at
                                        // the top of SoundEffect's -1..1 pitch range.
                                        if (!Aurora.sunGrowSoundStarting)
                                        {
                                            if (Aurora.isOnScreen(position))
                                                Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient, myOrder.TargetSun.Growth / 100, 0);
                                            else
                                                Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient * 0.5f, myOrder.TargetSun.Growth / 100, 0);
                                            Aurora.sunGrowSoundStarting = true;
                                        }
                                    }
                                    else
                                    {
                                        // Enemy sun: Health drops by this star's power. The hit
                                        // sound's pitch is -(1 - Health / 100), which is 0 at
                                        // Health 100 and -1 at Health 0.
                                        myOrder.TargetSun.Health -= power;
                                        if (!Aurora.sunHitSoundStarting)
                                        {
                                            if (Aurora.isOnScreen(position))
                                                Aurora.sHitSun.Play(Aurora.zoomVolumeCoefficient, -(1 - myOrder.TargetSun.Health / 100), 0);
                                            else
                                                Aurora.sHitSun.Play(Aurora.zoomVolumeCoefficient * 0.5f, -(1 - myOrder.TargetSun.Health / 100), 0);
                                            Aurora.sunHitSoundStarting = true;
                                        }
                                    }
                                    Color c = Color.White;

                                    if (myOrder.TargetSun != null)
                                        c = myOrder.TargetSun.MyFaction.FactionColor;


                                    // The clash effect pairs this faction's colour with the sun
                                    // owner's colour and is sized power × 1.5.
                                    Aurora.clashes.Add(new Clash(position, power * 1.5f, faction.FactionColor, c));

                                    // Death fires only for Health in (-100, 0]. Setting Health to
                                    // -1000 keeps later hits below -100, so the seed is spawned
                                    // only once. The seed inherits the sun's position, radius,
                                    // rotation and MaxPower, and records the old owner in both
                                    // MyFaction and dyingFaction.
                                    if (myOrder.TargetSun.Health <= 0 && myOrder.TargetSun.Health > -100)
                                    {
                                        myOrder.TargetSun.Health = -1000;
                                        if (Aurora.isOnScreen(myOrder.TargetSun.Position))
                                            Aurora.sSunDeath.Play(Aurora.zoomVolumeCoefficient, 0, 0);
                                        else
                                            Aurora.sSunDeath.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);
                                        Seed s = new Seed(myOrder.TargetSun.Position, myOrder.TargetSun.Radius, myOrder.TargetSun.Rotation, myOrder.TargetSun.MaxPower);
                                        s.MyFaction = myOrder.TargetSun.MyFaction;
                                        s.dyingFaction = myOrder.TargetSun.MyFaction;
                                        s.dyingScale = myOrder.TargetSun.ScaleStatic;
                                        Aurora.seeds.Add(s);

                                        // Redirects the other stars still ordered to the dead sun.
                                        // The seed overload decides per faction whether they are
                                        // released or sent to the new seed.
                                        cancelOrdersOnMySun(s);
                                    }

                                    // The delivering star is spent. Marking it dead frees any
                                    // enemy locked onto it, and its order loses one Oncomer.
                                    untargetDeadStar(this, frame);
                                    if (myOrder != null)
                                        myOrder.Oncomers -= 1;

                                    return false;
                                }
                                
                            }
                        }
                        else if (myOrder.TargetSeed != null)
                        {
                            // A seed order ends without delivery once an own seed has grown to
                            // 100. The other stars bound for it are rerouted first, while myOrder
                            // still points at the seed.
                            if ((myOrder.TargetSeed.MyFaction.Equals(faction) && myOrder.TargetSeed.Growth >= 100))
                            {
                                cancelOrdersOnMySeed();
                                myOrder = null;
                                speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                            }
                            else
                            {
                                if (len < 200 || Aurora.speedModeOn && len < 900)
                                {
                                    dif = myOrder.Position - position;
                                    dif.Normalize();
                                    if (Aurora.speedModeOn)
                                        speed *= 0.995f;
                                    speed += dif * 0.2f;
                                }

                                // Seed delivery happens on a beat tick while Growth is below 100.
                                // An own seed gains this star's power. An enemy seed loses it and
                                // changes owner at zero or below; for example, Growth 4 hit by
                                // power 6 becomes -2 and now belongs to this faction. Either way
                                // the star is spent.
                                if ((len < 10 || Aurora.speedModeOn && len < 40) && Aurora.beatSixteenth && myOrder.TargetSeed.Growth < 100)
                                {
                                    myOrder.TargetSeed.glowAlpha += 0.05f;

                                    if (myOrder.TargetSeed.MyFaction.Equals(faction))
                                    {
                                        myOrder.TargetSeed.Growth += power;
                                    }
                                    else
                                    {
                                        myOrder.TargetSeed.Growth -= power;
                                        if (myOrder.TargetSeed.Growth <= 0)
                                        {
                                            myOrder.TargetSeed.MyFaction = faction;
                                        }
                                    }
                                    if (myOrder.TargetSeed.Growth >= 100)
                                    {
                                        if (Aurora.isOnScreen(myOrder.TargetSeed.Position))
                                            Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient, 0, 0);
                                        else
                                            Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);
                                    }
                                    if (!Aurora.sunGrowSoundStarting)
                                    {
                                        if (Aurora.isOnScreen(position))
                                            Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient, myOrder.TargetSeed.Growth / 100, 0);
                                        else
                                            Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient * 0.5f, myOrder.TargetSeed.Growth / 100, 0);
                                        Aurora.sunGrowSoundStarting = true;
                                    }
                                    untargetDeadStar(this, frame);
                                    if (myOrder != null)
                                        myOrder.Oncomers -= 1;

                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // A point order ends within 200 units. The field is cleared directly
                            // rather than through MyOrder, so lockPosition stays at the order
                            // point and the star remains anchored there. Oncomers is decremented
                            // only when arrived was still false.
                            if (len < 200)
                            {
                                if(!arrived)
                                    myOrder.Oncomers -= 1;
                                arrived = true;
                                myOrder = null;
                            }
                        }
                    }
                }
            }

            // Grid upkeep and enemy search, skipped while locked. Each flag marks being within 100
            // units of that edge of the current cell, whose left edge in world units is gridx ×
            // gridsize − mid.
            if (!dead && !lockedOn)
            {
                int gridsize = Aurora.gridSquareSize;
                double mid = Aurora.totalGridSize / 2;
                bool left = position.X < gridx * gridsize - mid + 100;
                bool right = position.X > gridx * gridsize + gridsize - mid - 100;
                bool top = position.Y < gridy * gridsize - mid + 100;
                bool bottom = position.Y > gridy * gridsize + gridsize - mid - 100;

                // Crossing an edge moves the node one cell over. The index is clamped to [1,
                // numGridSquares − 2] so the ±1 neighbour lookups below stay inside the array; at
                // the clamp the node is removed and re-added to the same cell. After a move the
                // star sits at the opposite edge of its new cell, so the flags are swapped.
                if (left && (position.X < gridx * gridsize - mid))
                {
                    faction.CDGrid[gridx, gridy].Remove(myNode);
                    if (gridx > 1)
                        gridx--;
                    faction.CDGrid[gridx, gridy].AddLast(myNode);
                    left = false;
                    right = true;
                }
                else if (right && (position.X > gridx * gridsize - mid + gridsize))
                {
                    faction.CDGrid[gridx, gridy].Remove(myNode);
                    if (gridx < Aurora.numGridSquares - 2)
                        gridx++;
                    faction.CDGrid[gridx, gridy].AddLast(myNode);
                    right = false;
                    left = true;
                }
                if (top && (position.Y < gridy * gridsize - mid))
                {
                    faction.CDGrid[gridx, gridy].Remove(myNode);
                    if (gridy > 1)
                        gridy--;
                    faction.CDGrid[gridx, gridy].AddLast(myNode);
                    top = false;
                    bottom = true;
                }
                else if (bottom && (position.Y > gridy * gridsize - mid + gridsize))
                {
                    faction.CDGrid[gridx, gridy].Remove(myNode);
                    if (gridy < Aurora.numGridSquares - 2)
                        gridy++;
                    faction.CDGrid[gridx, gridy].AddLast(myNode);
                    bottom = false;
                    top = true;
                }

                // Searches the current cell first, then the neighbours whose edges the star is
                // near. Only other factions' lists are scanned. The first live enemy within 100
                // units (10000 squared) locks both stars to each other and ends the update.
                foreach (Faction f in Aurora.factions)
                {
                    if (!f.Equals(faction))
                    {
                        LinkedList<Star> LList = f.CDGrid[gridx, gridy];
                        for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                        {
                            Star s = node.Value;
                            if (!s.MyFaction.Equals(faction) && !s.dead)
                            {
                                float distSquared = Vector2.DistanceSquared(position, s.position);
                                if (distSquared < 10000)
                                {
                                    lockedOn = true;
                                    s.LockedOn = true;
                                    lockedOnPartners[s.ID] = s;
                                    s.LockedOnPartners[myid] = this;
                                    return true;
                                }
                            }
                        }
                    }
                }

                if (bottom)
                {
                    foreach (Faction f in Aurora.factions)
                    {
                        if (!f.Equals(faction))
                        {
                            LinkedList<Star> LList = f.CDGrid[gridx, gridy + 1];
                            for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                            {
                                Star s = node.Value;
                                if (!s.MyFaction.Equals(faction) && !s.dead)
                                {
                                    float distSquared = Vector2.DistanceSquared(position, s.position);
                                    if (distSquared < 10000)
                                    {
                                        lockedOn = true;
                                        s.LockedOn = true;
                                        lockedOnPartners[s.ID] = s;
                                        s.LockedOnPartners[myid] = this;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

                if (top)
                {
                    foreach (Faction f in Aurora.factions)
                    {
                        if (!f.Equals(faction))
                        {
                            LinkedList<Star> LList = f.CDGrid[gridx, gridy - 1];
                            for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                            {
                                Star s = node.Value;
                                if (!s.MyFaction.Equals(faction) && !s.dead)
                                {
                                    float distSquared = Vector2.DistanceSquared(position, s.position);
                                    if (distSquared < 10000)
                                    {
                                        lockedOn = true;
                                        s.LockedOn = true;
                                        lockedOnPartners[s.ID] = s;
                                        s.LockedOnPartners[myid] = this;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Diagonal cells are searched only when the star is near both edges that border
                // them.
                if (bottom)
                {
                    if (right)
                    {
                        foreach (Faction f in Aurora.factions)
                        {
                            if (!f.Equals(faction))
                            {
                                LinkedList<Star> LList = f.CDGrid[gridx + 1, gridy + 1];
                                for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                                {
                                    Star s = node.Value;
                                    if (!s.MyFaction.Equals(faction) && !s.dead)
                                    {
                                        float distSquared = Vector2.DistanceSquared(position, s.position);
                                        if (distSquared < 10000)
                                        {
                                            lockedOn = true;
                                            s.LockedOn = true;
                                            lockedOnPartners[s.ID] = s;
                                            s.LockedOnPartners[myid] = this;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (bottom)
                {
                    if (left)
                    {
                        foreach (Faction f in Aurora.factions)
                            if (!f.Equals(faction))
                            {
                                LinkedList<Star> LList = f.CDGrid[gridx - 1, gridy + 1];
                                for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                                {
                                    Star s = node.Value;
                                    if (!s.MyFaction.Equals(faction) && !s.dead)
                                    {
                                        float distSquared = Vector2.DistanceSquared(position, s.position);
                                        if (distSquared < 10000)
                                        {
                                            lockedOn = true;
                                            s.LockedOn = true;
                                            lockedOnPartners[s.ID] = s;
                                            s.LockedOnPartners[myid] = this;
                                            return true;
                                        }
                                    }
                                }
                            }

                    }
                }

                if (top)
                {
                    if (right)
                    {
                        foreach (Faction f in Aurora.factions)
                            if (!f.Equals(faction))
                            {
                                LinkedList<Star> LList = f.CDGrid[gridx + 1, gridy - 1];
                                for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                                {
                                    Star s = node.Value;
                                    if (!s.MyFaction.Equals(faction) && !s.dead)
                                    {
                                        float distSquared = Vector2.DistanceSquared(position, s.position);
                                        if (distSquared < 10000)
                                        {
                                            lockedOn = true;
                                            s.LockedOn = true;
                                            lockedOnPartners[s.ID] = s;
                                            s.LockedOnPartners[myid] = this;
                                            return true;
                                        }
                                    }
                                }
                            }
                    }
                }

                if (top)
                {
                    if (left)
                    {
                        foreach (Faction f in Aurora.factions)
                            if (!f.Equals(faction))
                            {
                                LinkedList<Star> LList = f.CDGrid[gridx - 1, gridy - 1];
                                for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                                {
                                    Star s = node.Value;
                                    if (!s.MyFaction.Equals(faction) && !s.dead)
                                    {
                                        float distSquared = Vector2.DistanceSquared(position, s.position);
                                        if (distSquared < 10000)
                                        {
                                            lockedOn = true;
                                            s.LockedOn = true;
                                            lockedOnPartners[s.ID] = s;
                                            s.LockedOnPartners[myid] = this;
                                            return true;
                                        }
                                    }
                                }
                            }
                    }
                }

                // Side cells come last here; ProximityDetection checks them before the diagonals.
                if (right)
                {
                    foreach (Faction f in Aurora.factions)
                        if (!f.Equals(faction))
                        {
                            LinkedList<Star> LList = f.CDGrid[gridx + 1, gridy];
                            for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                            {
                                Star s = node.Value;
                                if (!s.MyFaction.Equals(faction) && !s.dead)
                                {
                                    float distSquared = Vector2.DistanceSquared(position, s.position);
                                    if (distSquared < 10000)
                                    {
                                        lockedOn = true;
                                        s.LockedOn = true;
                                        lockedOnPartners[s.ID] = s;
                                        s.LockedOnPartners[myid] = this;
                                        return true;
                                    }
                                }
                            }
                        }

                }

                if (left)
                {
                    foreach (Faction f in Aurora.factions)
                        if (!f.Equals(faction))
                        {
                            LinkedList<Star> LList = f.CDGrid[gridx - 1, gridy];
                            for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                            {
                                Star s = node.Value;
                                if (!s.MyFaction.Equals(faction) && !s.dead)
                                {
                                    float distSquared = Vector2.DistanceSquared(position, s.position);
                                    if (distSquared < 10000)
                                    {
                                        lockedOn = true;
                                        s.LockedOn = true;
                                        lockedOnPartners[s.ID] = s;
                                        s.LockedOnPartners[myid] = this;
                                        return true;
                                    }
                                }
                            }
                        }
                }
            }

            if (!dead)
            {
                // Staggered refresh: a star rescans its suns when (frame + myid) is a multiple of
                // 100. Star 37, for example, refreshes at frames 63, 163 and 263, so stars with
                // different IDs spread the work across frames.
                if ((frame + myid) % 100 == 0)
                {
                    double minFriendlySun = Double.PositiveInfinity;
                    foreach (Sun s in faction.Suns)
                    {
                        double d = (Vector2.DistanceSquared(position, s.Position));
                        if (d < minFriendlySun)
                        {
                            minFriendlySun = d;
                            nearestFriendlySun = s;
                        }
                    }

                    double minEnemySun = Double.PositiveInfinity;

                    // This scan covers the suns of every faction in Aurora.factions and keeps the
                    // closest one overall.
                    foreach (Faction f in Aurora.factions)
                        foreach (Sun s in f.Suns)
                        {
                            double d = (Vector2.DistanceSquared(position, s.Position));
                            if (d < minEnemySun)
                            {
                                minEnemySun = d;
                                nearestEnemySun = s;
                            }
                        }

                    // nearestEnemySun is cleared when a friendly sun is within 500 units and the
                    // overall scan's squared distance exceeds half the friendly one. For example,
                    // a friendly sun at 300 (90000) and a scanned sun at 250 (62500 > 45000) clear
                    // it.
                    if (minFriendlySun < 500 * 500 && minEnemySun > minFriendlySun / 2)
                    {
                        nearestEnemySun = null;
                    }
                }
            }

            return true;

        }

        /// <summary>
        /// Movement stage on its own, matching Update's movement block but with no dead check and
        /// no finale capture. Speed is added to position before it is adjusted, so this call's
        /// jitter and drag take effect on the next call.
        /// </summary>
        public void BasicMovement()
        {
            bool canceloutmovement = false;

            if (Aurora.endingfinale && Aurora.starsSuckedIn < 100 && !lockedOn)
            {
                Aurora.starsSuckedIn++;

                if (Aurora.endingcountdown < 250 && Aurora.endingcountdown >= 100)
                {
                    canceloutmovement = true;
                    // Same finale pull as in Update. Here the star is not marked dead, even when
                    // it reaches the sun.
                    Vector2 dif = (nearestFriendlySun.Position - position)*0.01f;
                    speed += dif;
                    if (!Aurora.speedModeOn)
                        speed += dif;

                    speed *= 0.95f;
                }
                else if (Aurora.endingcountdown >= 250)
                {
                    canceloutmovement = true;
                    speed *= 0.95f;
                }
            }
            position += speed;

            if (Aurora.speedModeOn)
                position += speed * 3;

            rotation += rotSpeed;
            if (lockedOn)
                rotation += 0.25f;
            rotation %= MathHelper.TwoPi;

            if (!canceloutmovement)
            {
                double a = 2 * Math.PI * Aurora.rand.NextDouble();
                Vector2 rando = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
                speed += rando * 0.025f;

                if (Aurora.speedModeOn)
                    speed += rando * 0.025f;

                if (Aurora.endingfinale)
                    speed += rando * 0.05f;
            }
            float mag = speed.Length();
            if (Aurora.speedModeOn)
            {
                if (mag > 4)
                {
                    speed *= 0.9f;
                }
                else if (mag > 1)
                {
                    speed *= 0.995f;
                }
                if (myOrder == null && mag > 0.02f)
                {
                    speed *= 0.97f;
                }
            }
            else
            {
                if (mag > 2)
                {
                    speed *= 0.9f;
                }
                else if (mag > 0.2f)
                {
                    speed *= 0.995f;
                }
            }
            // Same anchor rule as in Update: arrival within about 379.5 units, then a 0.02% pull
            // back whenever the star is outside that radius.
            if (!arrived)
            {
                if (Vector2.DistanceSquared(position, lockPosition) < 144000)
                {
                    arrived = true;
                }
            }
            else
            {
                if (Vector2.DistanceSquared(position, lockPosition) > 144000)
                {
                    Vector2 dif = position - lockPosition;
                    position -= dif * 0.0002f;
                }
            }
        }

        /// <summary>
        /// Combat or order stage: a locked star fights and an unlocked one follows its order. A
        /// false result from either means this star is spent, and it is passed on. The proximity
        /// search runs only if the star is still unlocked, so a star freed by its last partner's
        /// death can lock onto a new enemy in the same call. There is no power or dead check here.
        /// </summary>
        public bool CollisionDetectionAndOrders(long frame)
        {
            if (lockedOn)
            {
                if (!LockedOnStars(frame))
                    return false;
            }
            else
            {
                if (!OrderHandling(frame))
                    return false;
            }
            if(!lockedOn)
                ProximityDetection(frame);
            return true;
        }
        /// <summary>
        /// Same combat loop as in Update: pull toward each partner, trade power on beat ticks
        /// within 10 units, and clean up dead partners or this star. Returns false only when this
        /// star's power reaches zero. It returns true, with the dictionary emptied, when every
        /// partner died.
        /// </summary>
        public bool LockedOnStars(long frame)
        {
            for (int x = 0; x < lockedOnPartners.Values.Count; x++)
            {
                bool partnerDied = false;
                Vector2 dif = (lockedOnPartners.Values.ToList())[x].Position - position;
                speed += dif * 0.003f;
                speed *= 0.95f;

                if (Aurora.beatSixteenth)
                {
                    float distSquared = ((lockedOnPartners.Values.ToList())[x].Position - position).LengthSquared();
                    if (distSquared < 100)
                    {
                        if (Aurora.speedModeOn)
                        {
                            Aurora.backgroundFlashAlpha += 0.0125f;
                        }
                        else
                        {
                            Aurora.backgroundFlashAlpha += 0.025f;
                        }
                        Aurora.clashes.Add(new Clash(position, Math.Min(power, (lockedOnPartners.Values.ToList())[x].Power) * 1.5f, faction.FactionColor, lockedOnPartners.Values.ToList()[x].MyFaction.FactionColor));
                        // Both sides subtract using pre-hit values. Equal powers, for example 4
                        // and 4, bring both to zero, so both death blocks below run in the same
                        // hit.
                        int powerBeforeHit = power;
                        power -= (lockedOnPartners.Values.ToList())[x].Power;
                        lockedOnPartners.Values.ToList()[x].Power -= powerBeforeHit;

                        if (power < 0)
                            power = 0;
                        if (lockedOnPartners.Values.ToList()[x].Power < 0)
                            lockedOnPartners.Values.ToList()[x].Power = 0;

                        if (!Aurora.starSoundStarting)
                        {

                            if (Aurora.isOnScreen(position))
                                Aurora.currentSixteenth.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);
                            else
                                Aurora.currentSixteenth.Play(Aurora.zoomVolumeCoefficient * 0.25f, 0, 0);

                            Aurora.starSoundStarting = true;
                        }

                        if (lockedOnPartners.Values.ToList()[x].Power <= 0)
                        {
                            untargetDeadStar(lockedOnPartners.Values.ToList()[x], frame);
                            partnerDied = true;

                            if (lockedOnPartners.Count == 0)
                            {
                                lockedOn = false;
                            }
                            if (lockedOnPartners.Values.ToList()[x].MyOrder != null)
                                lockedOnPartners.Values.ToList()[x].MyOrder.Oncomers -= 1;
                            lockedOnPartners.Values.ToList()[x].MyFaction.CDGrid[lockedOnPartners.Values.ToList()[x].gridx, lockedOnPartners.Values.ToList()[x].gridy].Remove(lockedOnPartners.Values.ToList()[x].Node);
                        }

                        if (power <= 0)
                        {
                            untargetDeadStar(this, frame);
                            if (myOrder != null)
                                myOrder.Oncomers -= 1;
                            faction.CDGrid[gridx, gridy].Remove(myNode);
                            return false;
                        }
                    }
                }
                // Captured before the removal, because removing a value shifts the later ones down
                // and x is stepped back to match.
                Star star = (lockedOnPartners.Values.ToList())[x];
                if (partnerDied)
                {
                    lockedOnPartners.Remove(star.ID);
                    if (lockedOnPartners.Count == 0)
                        lockedOn = false;
                    x--;
                }
            }
            return true;
        }
        /// <summary>
        /// Same order handling as in Update: pursue the order, release or redirect when the target
        /// needs no more stars, and deliver power on a beat tick. Returns false only when a
        /// delivery to a sun or seed spends the star. With no order it returns true.
        /// </summary>
        public bool OrderHandling(long frame)
        {
            if (myOrder != null)
            {
                //Handle pathing towards orders
                Vector2 dif = myOrder.Position - position;
                float len = dif.Length();
                Vector2 randvec = new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5));

                dif /= len;
                speed += dif * 0.01f;

                if (Aurora.speedModeOn)
                {
                    speed += dif * 0.07f;
                }

                speed += randvec * 0.02f;

                if (myOrder.TargetSun != null)
                {
                    if ((!myOrder.TargetSun.MyFaction.Equals(faction) && myOrder.TargetSun.Health < 0) ||
                        (myOrder.TargetSun.MyFaction.Equals(faction) && myOrder.TargetSun.Growth >= myOrder.TargetSun.NextGrowthCost))
                    {
                        cancelOrdersOnMySun();
                        myOrder = null;
                        speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                    }
                    else
                    {
                        if (len < 200 || Aurora.speedModeOn && len < 900)
                        {
                            dif = myOrder.Position - position;
                            dif.Normalize();
                            if (Aurora.speedModeOn)
                                speed *= 0.995f;
                            speed += dif * 0.2f;
                        }

                        // len was measured before this call's pulls were applied, so delivery is
                        // decided on the distance at the start of the call.
                        if ((len < 10 || Aurora.speedModeOn && len < 40) && Aurora.beatSixteenth)
                        {
                            if (myOrder.TargetSun.MyFaction.Equals(faction))
                            {
                                if (myOrder.TargetSun.Health < myOrder.TargetSun.MaxHealth)
                                {
                                    myOrder.TargetSun.Health += power;
                                    if (myOrder.TargetSun.Health >= myOrder.TargetSun.MaxHealth)
                                    {
                                        myOrder.TargetSun.Health = myOrder.TargetSun.MaxHealth;

                                        foreach (Star s in faction.Stars)
                                        {
                                            if (!s.Equals(this))
                                                if (s.MyOrder != null && s.MyOrder.TargetSun != null && s.MyOrder.TargetSun.Equals(myOrder.TargetSun))
                                                {
                                                    s.MyOrder = null;
                                                    if (Vector2.DistanceSquared(s.Position, myOrder.TargetSun.Position) < 9000)
                                                    {
                                                        s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                                    }
                                                    else
                                                        s.MyOrder = new Order(myOrder.TargetSun.Position);
                                                }
                                        }
                                    }
                                }
                                else
                                {
                                    if (myOrder.TargetSun.Growth < myOrder.TargetSun.NextGrowthCost)
                                    {
                                        myOrder.TargetSun.Growth += power;
                                        if (myOrder.TargetSun.Growth >= myOrder.TargetSun.NextGrowthCost)
                                        {
                                            if (Aurora.isOnScreen(myOrder.TargetSun.Position))
                                                Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient, 0, 0);
                                            else
                                                Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);


                                            foreach (Star s in faction.Stars)
                                            {
                                                if (!s.Equals(this))
                                                    if (s.MyOrder != null && s.MyOrder.TargetSun != null && s.MyOrder.TargetSun.Equals(myOrder.TargetSun))
                                                    {
                                                        s.MyOrder = null;
                                                        if (Vector2.DistanceSquared(s.Position, myOrder.TargetSun.Position) < 9000)
                                                        {
                                                            s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                                        }
                                                        else
                                                            s.MyOrder = new Order(myOrder.TargetSun.Position);
                                                    }
                                            }
                                        }
                                    }
                                }
                                if (!Aurora.sunGrowSoundStarting)
                                {
                                    if (Aurora.isOnScreen(position))
                                        Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient, myOrder.TargetSun.Growth / 100, 0);
                                    else
                                        Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient * 0.5f, myOrder.TargetSun.Growth / 100, 0);
                                    Aurora.sunGrowSoundStarting = true;
                                }
                            }
                            else
                            {
                                myOrder.TargetSun.Health -= power;
                                if (!Aurora.sunHitSoundStarting)
                                {
                                    if (Aurora.isOnScreen(position))
                                        Aurora.sHitSun.Play(Aurora.zoomVolumeCoefficient, -(1 - myOrder.TargetSun.Health / 100), 0);
                                    else
                                        Aurora.sHitSun.Play(Aurora.zoomVolumeCoefficient * 0.5f, -(1 - myOrder.TargetSun.Health / 100), 0);
                                    Aurora.sunHitSoundStarting = true;
                                }
                            }
                            Color c = Color.White;

                            if (myOrder.TargetSun != null)
                                c = myOrder.TargetSun.MyFaction.FactionColor;


                            Aurora.clashes.Add(new Clash(position, power * 1.5f, faction.FactionColor, c));

                            // Health -1000 marks a dead sun. The release check above treats any
                            // enemy sun below zero as finished, so stars arriving later are
                            // redirected instead of delivering.
                            if (myOrder.TargetSun.Health <= 0 && myOrder.TargetSun.Health > -100)
                            {
                                myOrder.TargetSun.Health = -1000;
                                if (Aurora.isOnScreen(myOrder.TargetSun.Position))
                                    Aurora.sSunDeath.Play(Aurora.zoomVolumeCoefficient, 0, 0);
                                else
                                    Aurora.sSunDeath.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);
                                Seed s = new Seed(myOrder.TargetSun.Position, myOrder.TargetSun.Radius, myOrder.TargetSun.Rotation, myOrder.TargetSun.MaxPower);
                                s.MyFaction = myOrder.TargetSun.MyFaction;
                                s.dyingFaction = myOrder.TargetSun.MyFaction;
                                s.dyingScale = myOrder.TargetSun.ScaleStatic;
                                Aurora.seeds.Add(s);

                                cancelOrdersOnMySun(s);
                            }

                            untargetDeadStar(this, frame);
                            if (myOrder != null)
                                myOrder.Oncomers -= 1;

                            return false;
                        }
                    }
                }
                else if (myOrder.TargetSeed != null)
                {
                    if ((myOrder.TargetSeed.MyFaction.Equals(faction) && myOrder.TargetSeed.Growth >= 100))
                    {
                        cancelOrdersOnMySeed();
                        myOrder = null;
                        speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                    }
                    else
                    {
                        if (len < 200 || Aurora.speedModeOn && len < 900)
                        {
                            dif = myOrder.Position - position;
                            dif.Normalize();
                            if (Aurora.speedModeOn)
                                speed *= 0.995f;
                            speed += dif * 0.2f;
                        }

                        // The Growth < 100 test blocks delivery to any seed already at 100,
                        // whichever faction owns it.
                        if ((len < 10 || Aurora.speedModeOn && len < 40) && Aurora.beatSixteenth && myOrder.TargetSeed.Growth < 100)
                        {
                            myOrder.TargetSeed.glowAlpha += 0.05f;

                            if (myOrder.TargetSeed.MyFaction.Equals(faction))
                            {
                                myOrder.TargetSeed.Growth += power;
                            }
                            else
                            {
                                myOrder.TargetSeed.Growth -= power;
                                if (myOrder.TargetSeed.Growth <= 0)
                                {
                                    myOrder.TargetSeed.MyFaction = faction;
                                }
                            }
                            // Reaching 100 plays the upgrade sound, at full volume when the seed
                            // is on screen.
                            if (myOrder.TargetSeed.Growth >= 100)
                            {
                                if (Aurora.isOnScreen(myOrder.TargetSeed.Position))
                                    Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient, 0, 0);
                                else
                                    Aurora.sSunUpgrade.Play(Aurora.zoomVolumeCoefficient * 0.5f, 0, 0);
                            }
                            if (!Aurora.sunGrowSoundStarting)
                            {
                                if (Aurora.isOnScreen(position))
                                    Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient, myOrder.TargetSeed.Growth / 100, 0);
                                else
                                    Aurora.sHealSun.Play(Aurora.zoomVolumeCoefficient * 0.5f, myOrder.TargetSeed.Growth / 100, 0);
                                Aurora.sunGrowSoundStarting = true;
                            }
                            untargetDeadStar(this, frame);
                            if (myOrder != null)
                                myOrder.Oncomers -= 1;

                            return false;
                        }
                    }
                }
                else
                {
                    // The movement stage already sets arrived within about 379.5 units of
                    // lockPosition, so Oncomers is decremented here only if that has not yet
                    // happened.
                    if (len < 200)
                    {
                        if (!arrived)
                            myOrder.Oncomers -= 1;
                        arrived = true;
                        myOrder = null;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Scans one CDGrid cell of every other faction for a live enemy within 100 units and links
        /// the first one found in both directions. Returns false when a lock was made, the reverse
        /// of Update's search, so ProximityDetection can stop at the first hit. x and y must be
        /// valid CDGrid indices.
        /// </summary>
        public bool CheckProximityInGridSquare(int x, int y)
        {
            foreach (Faction f in Aurora.factions)
            {
                if (!f.Equals(faction))
                {
                    LinkedList<Star> LList = f.CDGrid[x, y];
                    for (LinkedListNode<Star> node = LList.First; node != null; node = node.Next)
                    {
                        Star s = node.Value;
                        if (!s.MyFaction.Equals(faction) && !s.dead)
                        {
                            float distSquared = Vector2.DistanceSquared(position, s.position);
                            if (distSquared < 10000)
                            {
                                lockedOn = true;
                                s.LockedOn = true;
                                lockedOnPartners[s.ID] = s;
                                s.LockedOnPartners[myid] = this;
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Grid upkeep plus enemy search, as in Update. The order is current cell, below, above,
        /// right, left, then the four diagonals. Each neighbour is visited only when the star is
        /// within 100 units of the edges it shares with that cell.
        /// </summary>
        public void ProximityDetection(long frame)
        {
            int gridsize = Aurora.gridSquareSize;
            double mid = Aurora.totalGridSize / 2;
            bool left = position.X < gridx * gridsize - mid + 100;
            bool right = position.X > gridx * gridsize + gridsize - mid - 100;
            bool top = position.Y < gridy * gridsize - mid + 100;
            bool bottom = position.Y > gridy * gridsize + gridsize - mid - 100;

            // Same clamp as in Update: indices stay in [1, numGridSquares − 2]. For example, with
            // 20 squares a star in cell 18 crossing to the right stays in cell 18.
            if (left && (position.X < gridx * gridsize - mid))
            {
                faction.CDGrid[gridx, gridy].Remove(myNode);
                if (gridx > 1)
                    gridx--;
                faction.CDGrid[gridx, gridy].AddLast(myNode);
                left = false;
                right = true;
            }
            else if (right && (position.X > gridx * gridsize - mid + gridsize))
            {
                faction.CDGrid[gridx, gridy].Remove(myNode);
                if (gridx < Aurora.numGridSquares - 2)
                    gridx++;
                faction.CDGrid[gridx, gridy].AddLast(myNode);
                right = false;
                left = true;
            }
            if (top && (position.Y < gridy * gridsize - mid))
            {
                faction.CDGrid[gridx, gridy].Remove(myNode);
                if (gridy > 1)
                    gridy--;
                faction.CDGrid[gridx, gridy].AddLast(myNode);
                top = false;
                bottom = true;
            }
            else if (bottom && (position.Y > gridy * gridsize - mid + gridsize))
            {
                faction.CDGrid[gridx, gridy].Remove(myNode);
                if (gridy < Aurora.numGridSquares - 2)
                    gridy++;
                faction.CDGrid[gridx, gridy].AddLast(myNode);
                bottom = false;
                top = true;
            }

            if (!CheckProximityInGridSquare(gridx, gridy)) return;
            if (bottom && !CheckProximityInGridSquare(gridx, gridy + 1)) return;
            if (top && !CheckProximityInGridSquare(gridx, gridy - 1)) return;
            if (right && !CheckProximityInGridSquare(gridx + 1, gridy)) return;
            if (left && !CheckProximityInGridSquare(gridx - 1, gridy)) return;
            if (top)
                if (right && !CheckProximityInGridSquare(gridx + 1, gridy - 1)) return;
            if (top)
                if (left && !CheckProximityInGridSquare(gridx - 1, gridy - 1)) return;
            if (bottom)
                if (right && !CheckProximityInGridSquare(gridx + 1, gridy + 1)) return;
            if (bottom)
                if (left && !CheckProximityInGridSquare(gridx - 1, gridy + 1)) return;
        }


        /// <summary>
        /// Same staggered scan as in Update, without the dead check. On frames where (frame + myid)
        /// is not a multiple of 100 it does nothing.
        /// </summary>
        public void UpdateNearestSuns(long frame)
        {
                if ((frame + myid) % 100 == 0)
                {
                    double minFriendlySun = Double.PositiveInfinity;
                    foreach (Sun s in faction.Suns)
                    {
                        double d = (Vector2.DistanceSquared(position, s.Position));
                        if (d < minFriendlySun)
                        {
                            minFriendlySun = d;
                            nearestFriendlySun = s;
                        }
                    }

                    double minEnemySun = Double.PositiveInfinity;

                    foreach (Faction f in Aurora.factions)
                        foreach (Sun s in f.Suns)
                        {
                            double d = (Vector2.DistanceSquared(position, s.Position));
                            if (d < minEnemySun)
                            {
                                minEnemySun = d;
                                nearestEnemySun = s;
                            }
                        }

                    if (minFriendlySun < 500 * 500 && minEnemySun > minFriendlySun / 2)
                    {
                        nearestEnemySun = null;
                    }
                }

        }
        /// <summary>
        /// Unconditional friendly-sun refresh. If the faction has no suns, the previous value is
        /// kept.
        /// </summary>
        public void UpdateNearestFriendlySun()
        {
            double minFriendlySun = Double.PositiveInfinity;
            foreach (Sun s in faction.Suns)
            {
                double d = (Vector2.DistanceSquared(position, s.Position));
                if (d < minFriendlySun)
                {
                    minFriendlySun = d;
                    nearestFriendlySun = s;
                }
            }
        }

        /// <summary>
        /// Redirects every other live star ordered to myOrder.TargetSun, which must still be set.
        /// When this star is the player's, the player's stars are released: those within about 94.9
        /// units get a kick and the rest an Order at the sun's position. Every other faction's
        /// stars, and all stars when this star is not the player's, get a new Order at the seed's
        /// position, one Order object per star.
        /// </summary>
        public void cancelOrdersOnMySun(Seed newseed)
        {
            Order seedOrder = null;

            foreach (Faction f in Aurora.factions)
            {
                if (f.Equals(Aurora.player) && playerOwned)
                {
                    foreach (Star s in f.Stars)
                    {
                        if (!s.dead)
                            if (!s.Equals(this))
                                if (s.MyOrder != null && s.MyOrder.TargetSun != null && s.MyOrder.TargetSun.Equals(myOrder.TargetSun))
                                {
                                    s.MyOrder = null;
                                    if (Vector2.DistanceSquared(s.Position, myOrder.TargetSun.Position) < 9000)
                                    {
                                        s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                    }
                                    else
                                        s.MyOrder = new Order(myOrder.TargetSun.Position);
                                }
                    }
                }
                else
                {
                    foreach (Star s in f.Stars)
                    {
                        if (!s.dead)
                            if (!s.Equals(this))
                                if (s.MyOrder != null && s.MyOrder.TargetSun != null && s.MyOrder.TargetSun.Equals(myOrder.TargetSun))
                                {
                                    seedOrder = new Order(newseed.Position);
                                    s.MyOrder = seedOrder;
                                }
                    }
                }
            }
        }

        /// <summary>
        /// Covers every faction. All live stars except this one that are ordered to
        /// myOrder.TargetSun are released. Those within about 94.9 units get a random kick of up to
        /// ±2.5 per axis and no order; the rest get a new Order at the sun's position.
        /// </summary>
        public void cancelOrdersOnMySun()
        {
            foreach (Faction f in Aurora.factions)
            {
                foreach (Star s in f.Stars)
                {
                    if (!s.dead)
                        if (!s.Equals(this))
                            if (s.MyOrder != null && s.MyOrder.TargetSun != null && s.MyOrder.TargetSun.Equals(myOrder.TargetSun))
                            {
                                s.MyOrder = null;
                                if (Vector2.DistanceSquared(s.Position, myOrder.TargetSun.Position) < 9000)
                                {
                                    s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                }
                                else
                                    s.MyOrder = new Order(myOrder.TargetSun.Position);
                            }
                }
            }
        }
        /// <summary>
        /// Releases stars ordered to myOrder.TargetSeed. Stars of other factions are first recorded
        /// in the seed's toTargetNewSun list. Then, for every faction, stars within about 94.9
        /// units get a random kick and the rest a new Order at the seed's position.
        /// </summary>
        public void cancelOrdersOnMySeed()
        {
            foreach (Faction f in Aurora.factions)
            {
                if (!f.Equals(faction))
                {
                    foreach (Star s in f.Stars)
                    {
                        if (!s.Equals(this))
                            if (s.MyOrder != null && s.MyOrder.TargetSeed != null && s.MyOrder.TargetSeed.Equals(myOrder.TargetSeed))
                            {
                                myOrder.TargetSeed.toTargetNewSun.Add(s);
                                s.MyOrder = null;
                                if (Vector2.DistanceSquared(s.Position, myOrder.TargetSeed.Position) < 9000)
                                {
                                    s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                }
                                else
                                    s.MyOrder = new Order(myOrder.TargetSeed.Position);
                            }
                    }
                }
                else
                {
                    foreach (Star s in f.Stars)
                    {
                        if (!s.Equals(this))
                            if (s.MyOrder != null && s.MyOrder.TargetSeed != null && s.MyOrder.TargetSeed.Equals(myOrder.TargetSeed))
                            {
                                s.MyOrder = null;
                                if (Vector2.DistanceSquared(s.Position, myOrder.TargetSeed.Position) < 9000)
                                {
                                    s.Speed += new Vector2((float)(Aurora.rand.NextDouble() - 0.5), (float)(Aurora.rand.NextDouble() - 0.5)) * 5;
                                }
                                else
                                    s.MyOrder = new Order(myOrder.TargetSeed.Position);
                            }
                    }

                }
            }
        }

        /// <summary>
        /// Marks deadstar dead and unlinks it from every star of the other factions that is locked
        /// onto it. The calling star is left alone and removes its own link. Each freed star is
        /// unlocked when it has no partners left and gets a speed change of 5 in a random
        /// direction.
        /// </summary>
        public void untargetDeadStar(Star deadstar, long frame)
        {
            deadstar.dead = true;

            foreach (Faction f in Aurora.factions)
            {
                if (!f.Equals(deadstar.MyFaction))
                {
                    foreach (Star s in f.Stars)
                    {
                        if (s.LockedOn && s.LockedOnPartners.ContainsKey(deadstar.ID))
                        {
                            if (!s.Equals(this))
                            {
                                s.LockedOnPartners.Remove(deadstar.ID);
                                if (s.LockedOnPartners.Count == 0)
                                {
                                    s.LockedOn = false;
                                }
                                double bounceangle = Aurora.rand.NextDouble() * 2 * Math.PI;
                                // Sine and cosine of one angle still form a unit vector, so the
                                // kick always has length 5 before drag.
                                s.Speed += new Vector2((float)Math.Sin(bounceangle), (float)Math.Cos(bounceangle)) * 5;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The key under which partners store this star.
        /// </summary>
        public long ID
        {
            get
            {
                return myid;
            }
        }

        /// <summary>
        /// Exposed so that a star that kills this one can remove it from its grid cell.
        /// </summary>
        public LinkedListNode<Star> Node
        {
            get
            {
                return myNode;
            }
        }
        public StarHighlight Highlight
        {
            get 
            { 
                return highlight; 
            }
            set 
            { 
                highlight = value; 
            }
        }

        public bool Targeted
        {
            get
            {
                return targeted;
            }
            set
            {
                targeted = value;
            }
        }
        public Sun NearestEnemySun
        {
            get
            {
                return nearestEnemySun;
            }
            set
            {
                nearestEnemySun = value;
            }
        }
        public Sun NearestFriendlySun
        {
            get
            {
                return nearestFriendlySun;
            }
            set
            {
                nearestFriendlySun = value;
            }
        }

        /// <summary>
        /// Partners hold links back to this star, so replacing the dictionary leaves those links in
        /// place unless they are changed as well.
        /// </summary>
        public Dictionary<long, Star> LockedOnPartners
        {
            get
            {
                return lockedOnPartners;
            }
            set
            {
                lockedOnPartners = value;
            }
        }
        /// <summary>
        /// Unclamped. The clash code writes partners' power through here and clamps negative
        /// results to zero itself.
        /// </summary>
        public int Power
        {
            get
            {
                return power;
            }
            set 
            { 
                power = value;
            }
        }
        public Dictionary<long, List<Star>> EnemyFrameDistances
        {
            get
            {
                return enemyFrameDistances;
            }
            set
            {
                enemyFrameDistances = value;
            }
        }
        /// <summary>
        /// Plain flag; setting it does not touch the partner dictionary.
        /// </summary>
        public bool LockedOn
        {
            get
            {
                return lockedOn;
            }
            set
            {
                lockedOn = value;
            }
        }
        public Vector2 Origin
        {
            get
            {
                return origin;
            }
        }
        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        public Vector2 LockPosition
        {
            get
            {
                return lockPosition;
            }
            set
            {
                lockPosition = value;
            }
        }
        /// <summary>
        /// Other stars add kicks through here when they release or unlock this star.
        /// </summary>
        public Vector2 Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }
        }
        public float RotSpeed
        {
            get
            {
                return rotSpeed;
            }
            set
            {
                rotSpeed = value;
            }
        }
        /// <summary>
        /// Read-only; rotation changes only inside the movement stages.
        /// </summary>
        public float Rotation
        {
            get
            {
                return rotation;
            }
        }
        /// <summary>
        /// Assigning an order always resets arrived and moves the anchor: to the order's position,
        /// or to the current position when set to null, so a released star settles where it is.
        /// Code in this class that writes the field directly skips these side effects.
        /// </summary>
        public Order MyOrder
        {
            get
            {
                return myOrder;
            }
            set
            {
                myOrder = value;
                arrived = false;
                if (myOrder != null)
                    lockPosition = myOrder.Position;
                else
                    lockPosition = position;
            }
        }

        /// <summary>
        /// Fixed at construction, with no setter.
        /// </summary>
        public Faction MyFaction
        {
            get
            {
                return faction;
            }
        }
    }
}

/*
 * Drives a wolf enemy that patrols a platform, spots the player on its own grid row and then runs
 * toward that side at a higher speed. Update sets the speed from the AI and alert states, scans
 * for the player, counts down any stun, and handles pausing and turning at walls and ledges before
 * calling ApplyPhysics. ApplyPhysics moves the body and hands any overlap to HandleCollisions.
 * onHit, called from outside, stuns or destroys the wolf and rolls it back to the position saved
 * at the start of the last physics step. Draw picks the animation from the same state fields that
 * Update sets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Duality
{
    /// <summary>
    /// Position, velocity, direction, hp, waitTime and sprite come from the base class chain; only
    /// the wolf's own state is declared here.
    /// </summary>
    class En_Wolf : Enemy
    {
        /// <summary>
        /// Played each time the sight scan finds the player's column.
        /// </summary>
        SoundEffect alertSound;
        /// <summary>
        /// Passive lets the wolf patrol, scan and pause; Stunned freezes horizontal motion until
        /// stunduration runs out. Destroyed, set by onHit, matches neither branch in Update, so
        /// only ApplyPhysics runs for it.
        /// </summary>
        public AIState myAIState;
        /// <summary>
        /// Patrol gives speed 0.4 and Alert gives 1.0. Finishing a pause and turning around always
        /// resets this to Patrol.
        /// </summary>
        public AlertState myAlertState;
        /// <summary>
        /// Pause length in seconds, compared against TotalSeconds in Update.
        /// </summary>
        float MaxWaitTime = 1;
        Animation walkAnimation;
        Animation runAnimation;
        Animation hitAnimation;
        Animation idleAnimation;

        bool isOnGround;
        /// <summary>
        /// Set only by HandleCollisions, so it reflects the last physics step.
        /// </summary>
        public bool IsOnGround
        {
            get { return isOnGround; }
        }

        /// <summary>
        /// Position at the start of the latest ApplyPhysics call; onHit snaps back to it, undoing
        /// the step in which the hit landed.
        /// </summary>
        Vector2 previousPosition;

        /// <summary>
        /// Sign multiplier for acceleration: the integer value of direction while walking, 0 during
        /// a pause until the turn restores it.
        /// </summary>
        float movement;
        /// <summary>
        /// Scales acceleration; reassigned in Update while passive and set to 0 while stunned.
        /// </summary>
        float speed;
        /// <summary>
        /// Remaining stun in milliseconds.
        /// </summary>
        int stunduration;

        /// <summary>
        /// Bottom edge of the bounds after the previous collision pass; a tile counts as ground
        /// only if this was at or above the tile's top.
        /// </summary>
        private float previousBottom;

        /// <summary>
        /// Starts facing left, passive and patrolling, with 1 hp so that any hit which subtracts hp
        /// defeats it; type sets the colour.
        /// </summary>
        public En_Wolf(Level level, Vector2 position, string spriteSet, ColourType type)
            : base(level, position, spriteSet)
        {
            direction = FaceDirection.Left;
            movement = (int)direction;
            myAIState = AIState.Passive;
            myAlertState = AlertState.Patrol;
            hp = 1;
            armour = 0;
            colour = type;
        }

        /// <summary>
        /// Load the enemy sprite.
        /// </summary>
        public override void LoadContent(string spriteSet)
        {
            // Each clip is built from the spriteSet name; all of them loop except the hit clip,
            // which plays once.
            walkAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/MonsterB/wolf_walk_" + spriteSet + "_25"), 0.04f, true, 100, 128);
            runAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/MonsterB/wolf_run_" + spriteSet+ "_25"), 0.04f, true, 100, 128);
            idleAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/MonsterB/wolf_idle_" + spriteSet + "_20"), 0.04f, true, 100, 128);
            hitAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/MonsterB/wolf_hitstart_" + spriteSet + "_27"), 0.04f, false, 100, 128);
            alertSound = Level.Content.Load<SoundEffect>("Sounds/Enemyaggressive");

            // Calculate bounds within texture size.            
            sprite.PlayAnimation(idleAnimation);

            // Collision box 40 wide centred in a 100-pixel frame: left = (100 - 40) / 2 = 30. It
            // is 102 high and ends at y = 123, so top = 21.
            int width = 40;
            int left = (100 - width) / 2;
            int height = 102;
            int top = 123 - height;
            localBounds = new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Paces back and forth along a platform, waiting at either end.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The sight check runs only while passive and patrolling, and only when the player
            // stands on the same grid row.
            if (myAIState == AIState.Passive)
            {
                if (myAlertState == AlertState.Patrol && Level.Player.GridPosY == (int)gridPos.Y)
                {
                    // Scans up to 16 columns toward the facing side, starting at the wolf's own
                    // column. The first non-passable tile that isn't the player's column ends the
                    // scan, so walls block sight. Example: wolf at column 20 facing left, player
                    // at 15, wall at 17: the scan stops at i = 3 and the wolf stays on patrol.
                    if (direction == FaceDirection.Left && (gridPos.X - Level.Player.GridPosX) <= 16)
                    {
                        for (int i = 0; i <= 16; i++)
                            {
                                if (Level.Player.GridPosX == gridPos.X - i)
                                {
                                    myAlertState = AlertState.Alert;
                                    alertSound.Play();
                                }
                                else if (Level.GetCollision((int)gridPos.X - i, (int)gridPos.Y) != TileCollision.Passable)
                                {
                                    break;
                                }
                            }
                    }
                    else if (direction == FaceDirection.Right && (gridPos.X - Level.Player.GridPosX) >= -16)
                    {
                            for (int i = 0; i <= 16; i++)
                            {
                                if (Level.Player.GridPosX == gridPos.X + i)
                                {
                                    myAlertState = AlertState.Alert;
                                    alertSound.Play();
                                }
                                else if (Level.GetCollision((int)gridPos.X + i, (int)gridPos.Y) != TileCollision.Passable)
                                {
                                    break;
                                }
                        }
                    }
                }
                // Speed is only reassigned while passive. A stun that ends this frame leaves speed
                // at 0 until the next frame sets it.
                if (myAlertState == AlertState.Patrol)
                {
                    speed = 0.4f;
                }
                else if (myAlertState == AlertState.Alert)
                {
                    speed = 1.0f;
                }
            }
            if (myAIState == AIState.Stunned)
            {
                // Subtracts only the milliseconds component of the frame time, which runs from 0
                // to 999. At 60 frames per second each frame removes 16, so a 500 ms stun lasts
                // about 32 frames.
                stunduration = stunduration - gameTime.ElapsedGameTime.Milliseconds;
                speed = 0.0f;
                if(stunduration <= 0)
                {
                    myAIState = AIState.Passive;
                    stunduration = 0;
                }
            }

            // Calculate tile position based on the side we are walking towards.
            Rectangle myBounds = BoundingRectangle;
            // Column of the point one bounds width from the centre, on the side opposite the sign
            // of direction. The checks below look one column further along direction from it.
            int tileX = (int)Math.Floor((float)(myBounds.Center.X - localBounds.Width / 1 * (int)direction) / Tile.Width);

            if (myAIState == AIState.Passive)
            {
                // A pending pause only counts down while the cell under the wolf is solid. In the
                // air the else branch is tested instead.
                if (waitTime > 0 && Level.GetCollision((int)gridPos.X, (int)gridPos.Y + 1) != TileCollision.Passable)
                {
                    // Wait for some amount of time.
                    waitTime = Math.Max(0.0f, waitTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    // When the pause ends the wolf reverses, moves again and drops back to patrol,
                    // even if it was chasing.
                    if (waitTime <= 0.0f)
                    {
                        // Then turn around.
                        direction = (FaceDirection)(-(int)direction);
                        movement = (int)direction;
                        myAlertState = AlertState.Patrol;
                    }
                }
                else if (Level.GetCollision(tileX + (int)direction, (int)gridPos.Y) == TileCollision.Impassable
                    || Level.GetCollision(tileX + (int)direction, (int)gridPos.Y) == TileCollision.Object
                    || Level.GetCollision(tileX + (int)direction, (int)gridPos.Y + 1) == TileCollision.Passable)
                {
                    // Wait for some amount of time.
                    waitTime = MaxWaitTime;
                    // Reached when the next column holds an Impassable or Object tile, or when the
                    // cell below that column is passable, which is a ledge. The wolf stops, and
                    // the nonzero waitTime sends later frames into the countdown above.
                    movement = 0;
                }
            }
            // Runs in every state, so a stunned or destroyed wolf still falls under gravity.
            ApplyPhysics(gameTime);
        }

        /// <summary>
        /// Types 1 and 2 set a fixed stun of 500 or 800 ms, while 3 and 4 add 2000 or 4000 ms to
        /// any stun left. Types 4 and 5 also take 888 hp, and 5 sets Destroyed. Every listed type
        /// moves the wolf back to previousPosition, and other types change nothing. Returns true
        /// once hp is 0 or less: from the starting 1 hp, type 4 leaves -887 and returns true, while
        /// types 1 to 3 return false.
        /// </summary>
        public override bool onHit(int hitType, ColourType hitColour)
        {
            switch (hitType) 
                {
                    case 1:
                        {
                            myAIState = AIState.Stunned;
                            stunduration = 500;
                            Position = previousPosition;
                        }
                        break;
                    case 2:
                        {
                            myAIState = AIState.Stunned;
                            stunduration = 800;
                            Position = previousPosition;
                        }
                        break;
                case 3:
                    {
                        myAIState = AIState.Stunned;
                        stunduration = stunduration + 2000;
                        Position = previousPosition;
                        break;
                    }
                case 4:
                    {
                        myAIState = AIState.Stunned;
                        stunduration = stunduration + 4000;
                        position = previousPosition;
                        hp = hp - 888;
                        break;
                    }
                case 5:
                    {
                        myAIState = AIState.Destroyed;
                        stunduration = stunduration + 4000;
                        position = previousPosition;
                        hp = hp - 888;
                        break;
                    }
                }

            if (hp <= 0)
            {
                return true;
            }
            return false;
        }

        public void ApplyPhysics(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Saved before any motion so that onHit can undo this frame's step.
            previousPosition = Position;

            // Base velocity is a combination of horizontal movement control and
            // acceleration downward due to gravity.
            if (direction == FaceDirection.None || myAIState == AIState.Stunned)
            {
                // A stunned or directionless wolf loses all horizontal speed at once; vertical
                // motion still continues below.
                velocity.X = 0f;
            }
            else
            {
                // Example: walking with movement 1 at patrol speed adds 0.4 * MoveAcceleration *
                // elapsed, before drag and clamping.
                velocity.X += movement * speed * MoveAcceleration * elapsed;
                // IsOnGround still holds the previous frame's result, since the new collision pass
                // runs after this.
                if (IsOnGround)
                    velocity.X *= GroundDragFactor;
                else
                    velocity.X *= AirDragFactor;
                velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            }

            // Use the Euler method to avoid an acceleration discontinuity
            // when the player runs out of the edge of the platform.
            velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed,
                -MaxFallSpeed, MaxFallSpeed);

            // Moves by the full velocity before collisions are known; HandleCollisions then pushes
            // the wolf out of any overlap.
            Position += velocity * elapsed;

            // If the player is now colliding with the level, separate them.
            HandleCollisions();

            // When collisions cancelled all motion on an axis, that velocity component is cleared
            // so it can't keep building against a wall or floor.
            if (Position.X == previousPosition.X)
            {
                velocity.X = 0;
            }
            if (Position.Y == previousPosition.Y)
            {
                velocity.Y = 0;
            }
        }

        /// <summary>
        /// Detects and resolves all collisions between the Player and his neighboring
        /// tiles. When a collision is detected, the Player is pushed away along one
        /// axis to prevent overlapping. There is some special logic for the Y axis to
        /// handle platforms which behave differently depending on direction of movement.
        /// </summary>
        private void HandleCollisions()
        {
            // Get the player's bounding rectangle and find neighboring tiles.
            Rectangle bounds = BoundingRectangle;
            // Range of tiles the bounds overlap. Right and bottom edges are exclusive, hence
            // Ceiling minus 1: with 40-pixel tiles, a right edge at 80 gives Ceiling(2) - 1 = 1,
            // not 2.
            int leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            int rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            int bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;

            // Reset flag to search for ground collision.
            isOnGround = false;

            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    TileCollision collision = Level.GetCollision(x, y);
                    // Every kind other than Passable is examined, including the ActiveObject that
                    // Level.GetCollision reports for active gems.
                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
                        // A zero depth means the tile touches the bounds without overlapping, so
                        // nothing is resolved.
                        if (depth != Vector2.Zero)
                        {
                            // Resolution uses the shallower axis: a 2-pixel vertical overlap
                            // against a 10-pixel horizontal one moves the wolf vertically.
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // If we crossed the top of a tile, we are on the ground.
                            if (previousBottom <= tileBounds.Top)
                                isOnGround = true;

                            // Resolve the collision along the shallow axis.
                            if (absDepthY < absDepthX || collision == TileCollision.Platform)
                            {
                                // Platforms reach this branch even when the X overlap is
                                // shallower, but they push the wolf only while it is on the
                                // ground. ActiveObject tiles are likewise pushed out vertically
                                // only when grounded and never horizontally.
                                if (collision == TileCollision.Impassable || IsOnGround || collision == TileCollision.Object)
                                {
                                    // Ignore platforms, unless we are on the ground.
                                    // Resolve the collision along the Y axis.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);

                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                            }
                            else if (collision == TileCollision.Impassable || collision == TileCollision.Object) // Ignore platforms.
                            {
                                // Resolve the collision along the X axis.
                                if ((y != bottomTile) || (!IsOnGround))
                                {
                                    // Skipped for the bottom row while grounded, so floor tiles
                                    // under the feet never shove the wolf sideways.
                                    Position = new Vector2(Position.X + depth.X, Position.Y);
                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                            }
                        }
                    }
                }
            }

            // Save the new bounds bottom.
            previousBottom = bounds.Bottom;
        }

        /// <summary>
        /// Culls using the translated position against the screen with one tile of margin. It then
        /// picks one animation in priority order: idle when the player is dead, the exit is
        /// reached, time is up or the wolf is pausing; otherwise hit while stunned, run while alert
        /// and walk while patrolling.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            
            Vector2 pos = position;
            // The sprite is drawn at Position rounded to whole pixels, while the culling test uses
            // the unrounded field.
            Vector2 ZeroPos = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            pos = pos + Level.drawTranslate;

            if (pos.X > -Tile.Width && pos.X < (Level.screenWidth + Tile.Width) && pos.Y > (Level.screenY - Tile.Height) && pos.Y < (Level.screenY + Level.screenHeight + Tile.Height))
            { 
                if (!Level.Player.IsAlive ||
                    Level.ReachedExit ||
                    Level.TimeRemaining == TimeSpan.Zero ||
                    (waitTime > 0))
                {
                    sprite.PlayAnimation(idleAnimation);
                }
                else if (myAIState == AIState.Stunned)
                {
                    sprite.PlayAnimation(hitAnimation);
                }
                else if (myAlertState == AlertState.Alert)
                {
                    sprite.PlayAnimation(runAnimation);
                }
                else if (myAlertState == AlertState.Patrol)
                {
                    sprite.PlayAnimation(walkAnimation);
                }
                

                // Mirrors the sprite for directions whose integer value is below that of None.
                SpriteEffects flip = (int)direction < (int)FaceDirection.None ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                sprite.Draw(gameTime, spriteBatch, ZeroPos + Level.drawTranslate, flip);
            }
        }
    }
}

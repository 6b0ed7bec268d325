/*
 * Implements a small two-colour enemy that moves itself with velocity, gravity and tile collision.
 * Each Update, while passive, it scans ahead along its row for either player two grid rows lower
 * and switches from a slow patrol to a faster chase on sight. It then counts down any stun, pauses
 * and turns at walls and ledges, and calls ApplyPhysics, which moves the enemy and lets
 * HandleCollisions push it out of tiles. onHit sets the state, stun time, hp and colour from the
 * hit type and from whether the colours match, and Draw picks an animation from a state-by-colour
 * table.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Duality
{
    class En_PatrollSmall : Enemy
    {
        /// <summary>
        /// Row indices into enemyAnim; they must stay below 5, the table's first dimension.
        /// </summary>
        const int walkAnimation = 0;
        const int runAnimation = 1;
        const int idleAnimation = 2;
        const int hitAnimation = 3;
        const int dizzyAnimation = 4;

        SoundEffect alertSound;

        /// <summary>
        /// Passive enables sensing and ledge handling. Stunned, KBed and Dizzy count stunduration
        /// down and then return to Passive. Bricked and Destroyed are set only by onHit and are
        /// never cleared by this class.
        /// </summary>
        public AIState myAIState;
        /// <summary>
        /// Patrol gives speed 0.4 and the walk animation, and Alert gives speed 1 and the run
        /// animation. A turn after a pause resets it to Patrol.
        /// </summary>
        public AlertState myAlertState;

        Animation walkAnimationRed;
        Animation runAnimationRed;
        Animation hitAnimationRed;
        Animation dizzyAnimationRed;
        Animation idleAnimationRed;

        Animation walkAnimationBlue;
        Animation runAnimationBlue;
        Animation hitAnimationBlue;
        Animation dizzyAnimationBlue;
        Animation idleAnimationBlue;

        /// <summary>
        /// Set by onHit, so the first Draw in the Dizzy state passes true to PlayAnimation; Draw
        /// then clears it.
        /// </summary>
        Boolean newHit;

        public Boolean IsOnGround { get { return isOnGround; } }
        Boolean isOnGround;

        /// <summary>
        /// Position at the start of the latest ApplyPhysics. onHit snaps back to it, undoing that
        /// frame's move, and ApplyPhysics compares against it to detect blocked axes.
        /// </summary>
        Vector2 previousPosition;

        /// <summary>
        /// Horizontal drive sign. It holds the facing direction's value while walking and 0 during
        /// a pause, so during a pause the enemy only slows through drag.
        /// </summary>
        float movement;
        /// <summary>
        /// Multiplier on MoveAcceleration: 0.4 on patrol, 1 in a chase, and 0 while stunned,
        /// knocked back or dizzy.
        /// </summary>
        float speed;
        /// <summary>
        /// Remaining stun in milliseconds, reduced by each frame's elapsed milliseconds.
        /// </summary>
        int stunduration;

        /// <summary>
        /// Bottom edge of the hit box after the previous collision pass; a tile counts as ground
        /// only when this was at or above the tile's top.
        /// </summary>
        float previousBottom;



        /// <summary>
        /// Indexed [animation row, (int)ColourType]. The second dimension is 3, and only the Red
        /// and Blue columns are filled.
        /// </summary>
        Animation[,] enemyAnim;

        /// <summary>
        /// Knockback drive that ApplyPhysics adds and then zeroes at its end, so a value set
        /// between frames acts for one frame only.
        /// </summary>
        int knockbackMovementX;
        int knockbackMovementY;

        /// <summary>
        /// An hp of 1 means any hit that subtracts hp kills the enemy. movement starts at the Left
        /// value, so the enemy walks from its first Update. LoadContent runs here, so animations
        /// and bounds exist once construction returns.
        /// </summary>
        public En_PatrollSmall(Level level, Vector2 position, string spriteSet, ColourType type)
            : base(level, position, spriteSet)
        {
            direction = FaceDirection.Left;
            movement = (int)direction;
            myAIState = AIState.Passive;
            myAlertState = AlertState.Patrol;

            hp = 1;
            armour = 0;

            colour = type;

            newHit = false;

            isUsed = true;

            LoadContent(spriteSet);
            
        }

        /// <summary>
        /// Picks sheets by Enemy.numPlayer. For 1, the red and blue copies share 100-pixel sheets
        /// and differ only in a trailing argument. For 2, most animations use separate red and blue
        /// sheets with 200-pixel frames, while the dizzy animation keeps the 100-pixel sheet.
        /// </summary>
        public override void LoadContent (string spriteSet)
        {
            string name = "";

            int width = 0;
            int left = 0;
            int height = 0;
            int top = 0;

            if(Enemy.numPlayer == 1)
            {
                name = "2p/";

                walkAnimationRed = new Animation(Level.Content.Load<Texture2D>(name+"Sprites/MonsterA/mon_round01_walk"), 0.03f, true, 100, 100, 51,3);
                walkAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_walk"), 0.03f, true, 100, 100, 51, 0);
                
                runAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_run"), 0.03f, true, 100, 100, 35,2);
                runAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_run"), 0.03f, true, 100, 100, 35, 0);

                idleAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_run"), 0.03f, true, 100, 100, 35,2);
                idleAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_run"), 0.03f, true, 100, 100,35, 0);

                hitAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_hitend"), 0.03f, false, 100, 100, 27,2);
                hitAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_hitend"), 0.03f, false, 100, 100, 27, 0);

                dizzyAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_dizzy"), 0.03f, true, 100, 100, 40,2);
                dizzyAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_dizzy"), 0.03f, true, 100, 100, 40, 0);

                // The hit box is centred in a 204-pixel width and ends at 180: left (204-81)/2 =
                // 61, top 180-152 = 28.
                width = 81;
                left = (204 - width) / 2;
                height = 152;
                top = 180 - height;
            }
            else if(Enemy.numPlayer == 2)
            {
                name = "2p/";

                walkAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_walk_red_51"), 0.03f, true, 200, 200, 51);
                runAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_run_red_35"), 0.03f, true, 200, 200, 35);
                idleAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_idle_red_51"), 0.03f, true, 200, 200, 51);
                hitAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_hitstart_red_5"), 0.03f, false, 200, 200, 5);

                walkAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_walk_blue_51"), 0.03f, true, 200, 200, 51);
                runAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_run_blue_35"), 0.03f, true, 200, 200, 35);
                idleAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_idle_blue_51"), 0.03f, true, 200, 200, 51);
                hitAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_hitstart_blue_5"), 0.03f, false, 200, 200, 5);

                dizzyAnimationRed = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_dizzy"), 0.03f, true, 100, 100, 40, 2);
                dizzyAnimationBlue = new Animation(Level.Content.Load<Texture2D>(name + "Sprites/MonsterA/mon_round01_dizzy"), 0.03f, true, 100, 100, 40, 0);

                // These are half the numPlayer 1 values, rounded down: left (102-40)/2 = 31, top
                // 90-76 = 14.
                width = 40;
                left = (102 - width) / 2;
                height = 76;
                top = 90 - height;

            }

            // The alert sound loads for every numPlayer value.
            alertSound = Level.Content.Load<SoundEffect>("Sounds/Enemyaggressive");

            enemyAnim = new Animation[5, 3]; // [animation, colour]

            // The row constant picks the animation and the colour picks the column, so a colour
            // change in onHit alone switches every animation Draw selects.
            enemyAnim[walkAnimation,(int)ColourType.Red] = walkAnimationRed;
            enemyAnim[runAnimation, (int)ColourType.Red] = runAnimationRed;
            enemyAnim[idleAnimation, (int)ColourType.Red] = idleAnimationRed;
            enemyAnim[dizzyAnimation, (int)ColourType.Red] = dizzyAnimationRed;
            enemyAnim[hitAnimation, (int)ColourType.Red] = hitAnimationRed;


            enemyAnim[walkAnimation, (int)ColourType.Blue] = walkAnimationBlue;
            enemyAnim[runAnimation, (int)ColourType.Blue] = runAnimationBlue;
            enemyAnim[idleAnimation, (int)ColourType.Blue] = idleAnimationBlue;
            enemyAnim[dizzyAnimation, (int)ColourType.Blue] = dizzyAnimationBlue;
            enemyAnim[hitAnimation, (int)ColourType.Blue] = hitAnimationBlue;

            sprite.PlayAnimation(enemyAnim[idleAnimation, (int)colour]);
            // localBounds is only set here, after the animations, so BoundingRectangle and gridPos
            // are meaningful only once LoadContent has run.
            localBounds = new Rectangle(left, top, width, height);
        }

        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Sensing and speed selection run only while Passive, so stunned, dizzy or
            // knocked-back enemies neither notice players nor change speed here.
            if (myAIState == AIState.Passive)
            {
                // Find player and check if in 2 blocks
                if (myAlertState == AlertState.Patrol)
                {
                    // A player is noticed only when its grid row equals this enemy's row plus 2.
                    if (level.player.GridPosY == (int)gridPos.Y+2)
                    {
                        // The distance test only caps how far to look. The loop walks outward from
                        // the enemy's own column, checks for the player before the tile in each
                        // column, and stops at the first non-passable tile in the enemy's row.
                        // Example: for an enemy at column 20 facing left with the player at 15 and
                        // columns 20 to 16 passable, the alert fires at x = 5.
                        if (direction == FaceDirection.Left && gridPos.X - level.player.GridPosX <= 16)
                        {
                            for(int x=0;x<=16;x++)
                            {
                                
                                if (Level.Player.GridPosX == gridPos.X-x)
                                {
                                    myAlertState = AlertState.Alert;
                                    alertSound.Play();

                                    break;
                                }
                                else if (Level.GetCollision((int)gridPos.X - x, (int)gridPos.Y) != TileCollision.Passable)
                                {
                                    break;
                                }
                            }
                        }
                        else if (direction == FaceDirection.Right && gridPos.X - level.player.GridPosX >= -16)
                        {
                            // Mirror of the left-facing scan, stepping to larger columns.
                            for (int x = 0; x <= 16; x++)
                            {

                                if (Level.Player.GridPosX == gridPos.X + x)
                                {
                                    myAlertState = AlertState.Alert;
                                    alertSound.Play();
                                    break;
                                }
                                else if (Level.GetCollision((int)gridPos.X + x, (int)gridPos.Y) != TileCollision.Passable)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // The same scan for level.armour_player, so either player can start a chase.
                    if (level.armour_player.GridPosY == (int)gridPos.Y+2)
                    {
                        if (direction == FaceDirection.Left && gridPos.X - level.armour_player.GridPosX <= 16)
                        {
                            for (int x = 0; x <= 16; x++)
                            {

                                if (Level.armour_player.GridPosX == gridPos.X - x)
                                {
                                    myAlertState = AlertState.Alert;
                                    alertSound.Play();

                                    break;
                                }
                                else if (Level.GetCollision((int)gridPos.X - x, (int)gridPos.Y) != TileCollision.Passable)
                                {
                                    break;
                                }
                            }
                        }
                        else if (direction == FaceDirection.Right && gridPos.X - level.armour_player.GridPosX >= -16)
                        {
                            for (int x = 0; x <= 16; x++)
                            {

                                if (Level.armour_player.GridPosX == gridPos.X + x)
                                {
                                    myAlertState = AlertState.Alert;
                                    alertSound.Play();
                                    break;
                                }
                                else if (Level.GetCollision((int)gridPos.X + x, (int)gridPos.Y) != TileCollision.Passable)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // Speed is recomputed every passive frame, so returning to Patrol drops it
                // straight back to 0.4.
                if (myAlertState == AlertState.Patrol)
                {
                    speed = 0.4f;
                }
                else if (myAlertState == AlertState.Alert)
                {
                    // Chase Mode
                    speed = 1f;
                }
            }

            // Speed 0 stops new acceleration, but existing velocity still decays through drag in
            // ApplyPhysics. Example: 1500 ms of stun at about 16 ms per frame ends after 94
            // frames.
            if (myAIState == AIState.Stunned || myAIState == AIState.KBed || myAIState == AIState.Dizzy)
            {
                stunduration -= gameTime.ElapsedGameTime.Milliseconds;
                speed = 0f;

                // On expiry the enemy returns to Passive with its alert state unchanged, so an
                // alerted enemy resumes chasing.
                if (stunduration <= 0)
                {
                    myAIState = AIState.Passive;
                    stunduration = 0;
                }
            }


            // Update bounding rectangle
            Rectangle tempBoundingRectangle = BoundingRectangle;

            // posX is the hit-box centre moved back one full hit-box width against the facing
            // direction. The tests below then look two half-tile columns forward from its column.
            int posX = (tempBoundingRectangle.Center.X - localBounds.Width / 1 * (int)direction);
            // Both tile indices are in half-tile units, matching gridPos and HandleCollisions.
            int tileX = (int)Math.Floor((double)posX / (double)(Tile.Width / 2));
            int tileY = (int)Math.Floor((double)Position.Y / (Tile.Height / 2));

            if(myAIState == AIState.Passive)
            {
                // isTraversable is the look-ahead column one row above tileY, tested for a wall;
                // isdeepTraversable is one row below, tested for missing floor.
                TileCollision isTraversable = Level.GetCollision(tileX + (int)direction * 2, tileY - 1);
                TileCollision isdeepTraversable = Level.GetCollision(tileX + (int)direction * 2, tileY + 1);
                // The pause counts down only while the tile at tileY + 1 in the enemy's grid
                // column is not passable. Otherwise the wall and ledge test runs again and may
                // restart the pause at pauseLength.
                if (waitTime > 0 && Level.GetCollision((int)gridPos.X, tileY + 1) != TileCollision.Passable)
                {
                    // Wait for some amount of time.
                    waitTime = Math.Max(0.0f, waitTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (waitTime <= 0.0f)
                    {
                        // Then turn around.
                        direction = (FaceDirection)(-(int)direction);
                        // movement follows the new direction so the enemy walks off again, and the
                        // alert ends, so a chase stops at every wall or ledge.
                        movement = (int)direction;
                        myAlertState = AlertState.Patrol;
                    }
                }
                else
                {
                    // If enemy is about to go off a cliff, start waiting
                    if (isTraversable == TileCollision.Impassable ||
                        isTraversable == TileCollision.Object ||
                        isdeepTraversable == TileCollision.Passable)
                    {
                        // movement 0 stops acceleration without zeroing velocity, so the enemy
                        // slides briefly under drag before stopping.
                        waitTime = pauseLength;
                        movement = 0;
                    }
                }
            }
            // Physics runs in every AI state, so gravity and tile collisions still apply while
            // stunned, bricked or destroyed.
            ApplyPhysics(gameTime);
            
            
            // Cleared only after physics, so onHit accepts at most one hit between two Updates.
            beingHit = false;
        }

        public override Boolean onHit(int hitType, ColourType hitColour, int direction)
        {
            // A second hit in the same frame is ignored and reports no kill, even if it would have
            // been stronger.
            if (beingHit)
            {
                return false;
            }
            beingHit = true;
            newHit = true;

            switch (direction)
            {
                case 3:
                    break;
                case 6:
                    break;
                case 9:
                    break;
                default:
                    {
                        switch (direction)
                        {
                            case 1:
                                break;
                            case 4:
                                break;
                        }
                    }
                    break;
            }

            // With matching colours, types 1 to 3 only stun, and 3 gives the longest stun. Types 4
            // and 5 also remove 888 hp, far above the starting hp of 1.
            if ((hitColour == ColourType.Red && colour == ColourType.Red) || (hitColour == ColourType.Blue && colour == ColourType.Blue))
            {
                switch (hitType)
                {
                    case 1:
                        myAIState = AIState.Dizzy;
                        // Raises the stun to a floor instead of adding, so repeated light hits
                        // don't stack: 600 ms left becomes 1000, while 3000 ms left stays 3000.
                        if (stunduration < 1000) stunduration = 1000;
                        // Undoes the enemy's most recent physics step.
                        Position = previousPosition;
                        break;
                    case 2:
                        myAIState = AIState.Dizzy;
                        if (stunduration < 1500) stunduration = 1500;
                        Position = previousPosition;
                        break;
                    case 3:
                        myAIState = AIState.Stunned;
                        if (stunduration < 5000) stunduration = 5000;
                        Position = previousPosition;
                        break;
                    case 4:
                        myAIState = AIState.Bricked;
                        // Types 4 and 5 add to any remaining stun instead of flooring it.
                        stunduration = stunduration + 5000;
                        position = previousPosition;
                        hp = hp - 888;
                        break;
                    case 5:
                        myAIState = AIState.Destroyed;
                        stunduration = stunduration + 4000;
                        position = previousPosition;
                        hp = hp - 888;
                        break;
                }
            }
            else if((hitColour == ColourType.Red && colour == ColourType.Blue) || (hitColour == ColourType.Blue && colour == ColourType.Red))
            {
                // With opposite colours, the stuns are shorter. Type 3 repaints the enemy in the
                // hit colour, and type 4 repaints it while also removing hp.
                switch (hitType)
                {
                    case 1:
                        myAIState = AIState.Dizzy;
                        if (stunduration < 800) stunduration = 800;
                        Position = previousPosition;
                        break;
                    case 2:
                        myAIState = AIState.Dizzy;
                        if (stunduration < 800) stunduration = 800;
                        Position = previousPosition;
                        break;
                    case 3:
                        myAIState = AIState.Dizzy;
                        if (stunduration < 1500) stunduration = 1500;
                        Position = previousPosition;
                        // The particle uses the hit colour as an index into level.ColourOrbID and
                        // appears half a tile above Position.
                        colour = hitColour;
                        level.spriteManager.addSpriteParticle(level.ColourOrbID[(int)hitColour], Position + new Vector2(0, -Tile.Height / 2));
                        break;
                    case 4:
                        myAIState = AIState.Stunned;
                        stunduration = stunduration + 2000;
                        position = previousPosition;
                        colour = hitColour;
                        hp = hp - 888;
                        break;
                    case 5:
                        myAIState = AIState.Destroyed;
                        stunduration = stunduration + 4000;
                        position = previousPosition;
                        hp = hp - 888;
                        break;
                }
            }

            // Only types 4 and 5 lower hp, so only they can make this return true.
            if (hp <= 0) return true;
            else return false;
        }

        // Updates the enemy's velocity and position.
        public void ApplyPhysics(GameTime gameTime)
        {
            // Each frame adds movement * speed * MoveAcceleration * elapsed to the X velocity,
            // then multiplies it by drag. On the ground at 60 frames per second, a patrol adds
            // about 66.7, and the 0.58 drag settles where v = 0.58 (v + 66.7), about 92 pixels per
            // second. A chase settles near 230.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Saved before moving, so onHit can undo this step and the checks after
            // HandleCollisions can spot blocked axes.
            previousPosition = Position;

            // idle isn't movement. :p
            if (direction == FaceDirection.None || myAIState == AIState.Stunned)
            {
                // An idle facing or a stun removes the horizontal drive for this frame.
                speed = 0;
            }

            // enemies always move this way.
            velocity.X += movement * speed * MoveAcceleration * elapsed;

            
            // apply knockback if any
                velocity.X += knockbackMovementX * MoveAcceleration * elapsed;

            // drag NOT applied if enemy is KBed
            if (myAIState == AIState.KBed)
            {
                // Knocked-back enemies keep 93% of their horizontal speed per frame instead of the
                // stronger ground or air drag, so they slide farther.
                velocity.X *= 0.93f;
            }
            else
            {
                // Apply pseudo-drag horizontally.
                if (IsOnGround)
                    velocity.X *= GroundDragFactor;
                else
                    velocity.X *= AirDragFactor;
            }

            // Prevent the enemy from running faster than its top speed.            
            velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);

            // Apply gravity
            velocity.Y += GravityAcceleration * elapsed;

            // Vertical knockback replaces the falling velocity rather than adding to it, launching
            // upward at knockbackMovementY * 3000 * elapsed before the MaxFallSpeed clamp.
            if (knockbackMovementY > 0)
            {
                velocity.Y = knockbackMovementY * -3000 * elapsed;
            }

            // Limit the vertical speed.
            velocity.Y = MathHelper.Clamp(velocity.Y, -MaxFallSpeed, MaxFallSpeed);

            // Apply velocity.
            Position += velocity * elapsed;

            // Collisions run after the move and may push Position back out of tiles.
            HandleCollisions();

            // When a tile cancels the move on an axis, that axis ends where it started and its
            // velocity is zeroed. This stops velocity from building up against a wall or,
            // vertically, from gravity while resting on ground.
            if (Position.X == previousPosition.X)
                velocity.X = 0;
            if (Position.Y == previousPosition.Y)
                velocity.Y = 0;

            // Knockback acts for one frame only.
            knockbackMovementX = 0;
            knockbackMovementY = 0;
        }

        private void HandleCollisions()
        {
            Rectangle bounds = BoundingRectangle;
            // Works in half-tile cells. leftTile takes one extra column on the left, and topTile
            // and bottomTile add a pixel before dividing and then subtract a row. With 64-pixel
            // half tiles, a bottom at 128 gives Ceiling(129 / 64) - 1 = 2, the row starting at
            // 128, so a box resting on a tile still tests that tile.
            int leftTile = (int)Math.Floor((double)bounds.Left / (double)(Tile.Width / 2)) - 1;
            int rightTile = (int)Math.Ceiling((double)bounds.Right / (double)(Tile.Width / 2)) - 1;
            int topTile = (int)Math.Floor((double)(bounds.Top + 1) / (double)(Tile.Height / 2)) - 1;
            int bottomTile = (int)Math.Ceiling((double)(bounds.Bottom + 1) / (double)(Tile.Height / 2)) - 1;

            // Reset flag to search for ground collision.
            isOnGround = false;

            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; y++)
            {
                for (int x = leftTile; x <= rightTile; x++)
                {
                    // If this tile is collidable,
                    TileCollision collision = Level.GetCollision(x, y);
                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        // The depths are signed, so adding a component to Position moves the box
                        // out of the tile.
                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
                        // Zero means the box only touches the tile.
                        if (depth != Vector2.Zero)
                        {
                            // Y is resolved when the vertical overlap is the smaller one or the
                            // tile is a Platform. A Platform is pushed against only once
                            // isOnGround has been set in this pass, so the enemy can rise through
                            // it from below.
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Ground is decided from the previous pass's bottom, so a tile the
                            // enemy was already overlapping from the side or from below does not
                            // count as ground.
                            if (previousBottom <= tileBounds.Top)
                            {
                                isOnGround = true;
                            }

                            // Resolve the collision along the shallow axis.
                            if (absDepthY <= absDepthX || collision == TileCollision.Platform)
                            {
                                // don't resolve the collision instantaneously - collision only applies when on surface, or falling
                                if (collision == TileCollision.Impassable || IsOnGround || collision == TileCollision.Object)
                                {
                                    // Resolve the collision along the Y axis.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);

                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                            }
                            else if (collision == TileCollision.Impassable ||
                                     collision == TileCollision.Object) // Ignore platforms.
                            {
                                // Sideways pushes are skipped for the bottom row while on ground,
                                // so the edges of floor tiles don't shove the enemy. bounds is
                                // refreshed after each push, so later tiles test the moved box.
                                if (y != bottomTile || !IsOnGround)
                                {
                                    // Resolve the collision along the X axis.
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


        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draw facing the way the enemy is moving.
            Vector2 pos = Position;

            // The sprite is drawn at the rounded position, while culling uses the exact one.
            Vector2 spritepos = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            pos += level.drawTranslate;

            // Culls with a one-tile margin using level.screenWidth, screenY and screenHeight, so
            // the vertical window starts at screenY rather than at 0.
            if (pos.X > -Tile.Width && pos.X < level.screenWidth + Tile.Width && pos.Y > level.screenY - Tile.Height && pos.Y < level.screenY + level.screenHeight + Tile.Height)
            {
                // Animation priority: Dizzy plays the hit animation, and Stunned or KBed plays the
                // dizzy animation. Next comes idle when the player is dead, the exit is reached,
                // time is up or a pause is running, then run when alerted and walk on patrol.
                // Other states fall through to these later branches.
                if (myAIState == AIState.Dizzy)
                {
                    if (newHit)
                    {
                        // true is passed only on the first Draw after a hit; newHit is then
                        // cleared, so later frames make the plain call.
                        sprite.PlayAnimation(enemyAnim[hitAnimation, (int)colour], true);
                        newHit = false;
                    }
                    else
                    {
                        sprite.PlayAnimation(enemyAnim[hitAnimation, (int)colour]);
                    }
                }
                else if (myAIState == AIState.Stunned || myAIState == AIState.KBed)
                {
                    sprite.PlayAnimation(enemyAnim[dizzyAnimation, (int)colour]);
                }
                else if (!Level.Player.IsAlive || Level.ReachedExit || Level.TimeRemaining == TimeSpan.Zero || waitTime > 0)
                {
                    sprite.PlayAnimation(enemyAnim[idleAnimation, (int)colour]);
                }
                else if (myAlertState == AlertState.Alert)
                {
                    sprite.PlayAnimation(enemyAnim[runAnimation, (int)colour]);
                }
                else if (myAlertState == AlertState.Patrol)
                {
                    sprite.PlayAnimation(enemyAnim[walkAnimation, (int)colour]);
                }

                // Flips for the negative direction, the opposite of the base Enemy.Draw.
                SpriteEffects flip = (int)direction < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

                sprite.Draw(gameTime, spriteBatch, spritepos + level.drawTranslate, flip);
            }
        }
    }
}

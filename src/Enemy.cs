/*
 * Defines the base enemy, which keeps a level, position, sprite player and colour, and derives a
 * pixel hit box and a half-tile grid cell from the position. By default it walks at a fixed speed,
 * pausing for pauseLength seconds and then reversing when a wall or a drop lies ahead. LoadContent
 * has to run before BoundingRectangle, Update or Draw, since they read localBounds and the loaded
 * animations.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Duality
{
    class Enemy
    {
        public bool isFreeze = false;
        protected Level level;
        public bool isUsed;
        protected int hp;
        protected int armour;
        /// <summary>
        /// Shared by every enemy; En_PatrollSmall.LoadContent reads it to choose sprite sheets and
        /// hit-box sizes, handling the values 1 and 2.
        /// </summary>
        public static int numPlayer = 0;
        protected bool beingHit;
        protected Vector2 position;
        protected Rectangle localBounds;
        private Animation runAnimation;
        private Animation idleAnimation;

        protected AnimationPlayer sprite;
        /// <summary>
        /// Seconds left in the current pause; while it is positive, the base Update doesn't move
        /// the enemy and Draw shows the idle animation.
        /// </summary>
        protected float waitTime;
        protected Vector2 velocity;
        public ColourType colour;

        public Level Level
        {
            get { return level; }
        }

        public Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;
            }
        }

        /// <summary>
        /// Converts the hit box's top-left corner into half-tile cells, moving the top down 20
        /// pixels first; Math.Floor sends negative coordinates below cell 0.
        /// </summary>
        public Vector2 gridPos
        {
            get 
            { 
                Rectangle tempBoundingRectangle = BoundingRectangle;
                double GridX = Math.Floor((double)tempBoundingRectangle.Left / (double)(Tile.Width / 2));
                double GridY = Math.Floor((double)(tempBoundingRectangle.Top+20) / (double)(Tile.Height / 2));

                return new Vector2((float)GridX, (float)GridY);
            }
        }

        /// <summary>
        /// Subtracts twice the sprite origin from Position, matching the doubled frame sizes used
        /// to build localBounds, then offsets by localBounds.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X;
                int top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        protected Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        public FaceDirection direction = FaceDirection.Left;
        /// <summary>
        /// Pause length in seconds; Update copies it into waitTime.
        /// </summary>
        protected float pauseLength = 0.5f;
        protected float MoveSpeed = 128.0f;
        protected float MoveAcceleration = 10000.0f;
        protected float MaxMoveSpeed = 1200.0f;
        protected float GroundDragFactor = 0.58f;
        protected float AirDragFactor = 0.65f;
        protected float MaxJumpTime = 0.37f;
        protected float JumpLaunchVelocity = -5000.0f;
        protected float GravityAcceleration = 3500.0f;
        protected float MaxFallSpeed = 1000.0f;
        protected float JumpControlPower = 0.14f;

        /// <summary>
        /// Stores only the level and position; content is loaded separately through LoadContent.
        /// </summary>
        public Enemy(Level level, Vector2 position, string spriteSet)
        {
            this.level = level;
            this.position = position;
            this.position.X = position.X + 1.0f;
        }


        public Enemy()
        {
            isUsed = false;
        }

        /// <summary>
        /// Sizes the hit box from the doubled frame: 35% of its width wide, 70% of its width tall,
        /// centred and resting on the bottom. A 64x64 frame doubles to 128, giving width 44, left
        /// 42, height 89 and top 39.
        /// </summary>
        public virtual void LoadContent(string spriteSet)
        {
            spriteSet = "Sprites/" + spriteSet + "/";

            runAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Run"), 0.1f, true);
            idleAnimation = new Animation(Level.Content.Load<Texture2D>(spriteSet + "Idle"), 0.15f, true);
            sprite.PlayAnimation(idleAnimation);

            int width = (int)(idleAnimation.FrameWidth*2 * 0.35);
            int left = (idleAnimation.FrameWidth*2 - width) / 2;
            int height = (int)(idleAnimation.FrameWidth*2 * 0.7);
            int top = idleAnimation.FrameHeight*2 - height;
            localBounds = new Rectangle(left, top, width, height);
        }

        public virtual Boolean onHit(int hitType, ColourType hitColour)
        {
            return onHit(hitType, hitColour, 0);
        }

        /// <summary>
        /// Base enemies ignore hits and return false, meaning the hit did not kill them.
        /// </summary>
        public virtual Boolean onHit(int hitType, ColourType hitColour, int direction)
        {
            return false;
        }
        // Updates the enemy's position.
        public virtual void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // posX is the leading edge, half the hit-box width ahead of Position. The "-
            // (int)direction" is cancelled by the "+ (int)direction" in the tests below, so the
            // tiles tested lie in the column containing posX.
            float posX = Position.X + localBounds.Width / 2 * (int)direction;
            int tileX = (int)Math.Floor(posX / Tile.Width) - (int)direction;
            int tileY = (int)Math.Floor(Position.Y / Tile.Height);

            if (waitTime > 0)
            {
                // Wait for some amount of time.
                waitTime = Math.Max(0.0f, waitTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                if (waitTime <= 0.0f)
                {
                    // Then turn around.
                    direction = (FaceDirection)(-(int)direction);
                }
            }
            else
            {
                // If enemy is about to go off a cliff, start waiting

                if (Level.GetCollision(tileX + (int)direction, tileY - 1) == TileCollision.Impassable ||
                    Level.GetCollision(tileX + (int)direction, tileY - 1) == TileCollision.Object ||
                    Level.GetCollision(tileX + (int)direction, tileY) == TileCollision.Passable)
                {
                    // Blocked when the leading column has a wall or object one row above tileY, or
                    // nothing solid at tileY.
                    waitTime = pauseLength;
                }
                else
                {
                    // Move in the current direction.
                    Vector2 velocity = new Vector2((int)direction * MoveSpeed * elapsed, 0.0f);
                    // Moves directly at MoveSpeed pixels per second, with no gravity or collision
                    // resolution.
                    position = position + velocity;
                }
            }
            
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draw facing the way the enemy is moving.
            Vector2 pos = Position;
            pos += level.drawTranslate;

            // Skips drawing when the translated position is more than one tile outside the
            // viewport.
            if (pos.X > -Tile.Width && pos.X < level.mainref.GraphicsDevice.Viewport.Width + Tile.Width && pos.Y > -Tile.Height && pos.Y < level.mainref.GraphicsDevice.Viewport.Height + Tile.Height)
            {
                if (!Level.Player.IsAlive || Level.ReachedExit || Level.TimeRemaining == TimeSpan.Zero || waitTime > 0)
                {
                    sprite.PlayAnimation(idleAnimation);
                }
                else
                {
                    sprite.PlayAnimation(runAnimation);
                }

                // Flips when facing the positive direction.
                SpriteEffects flip = (int)direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
            }
        }

    }
}

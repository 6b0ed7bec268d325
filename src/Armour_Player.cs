/*
 * Drives the armour character while the level is in the Split_Armour control state. Each frame,
 * Update reads gamepad and keyboard input into per-frame flags. ApplyPhysics turns those flags
 * into an attack combo timeline, wall climbing, colour-dependent running and jumping, and
 * HandleCollisions pushes the body out of half-tile grid cells; Update then picks the sprite
 * animation from the resulting action. Picking up, carrying, throwing and setting down gems is a
 * small state machine held in isGrab and advanced by GetInput, hitBlock and the carry pass of
 * HandleCollisions. Draw renders the sprite and effect overlays, fires sounds and particles on
 * particular animation frames, and flies the change orb toward the player. Millisecond timers
 * shared between these methods (grabTimer, attackTiming, isOnWall, isHelplessTimer, swappause)
 * carry state across frames, and Update clears movement and the jump flag only after input and
 * physics have both used them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Duality
{
    /// <summary>
    /// A Player whose sprites are looked up by colour, action and empty/full state. The two Update
    /// overloads differ in where the control state comes from; only the two-argument one also runs
    /// the helpless countdown and the swap pause countdown.
    /// </summary>
    class Armour_Player : Player
    {
        #region Constants

        /// <summary>
        /// Values for isEmpty, the third index of animArray, choosing between the empty and full
        /// sprite sets.
        /// </summary>
        const int _Empty = 0;
        const int _Full = 1;

        /// <summary>
        /// Added each frame as movement × this × elapsed seconds before drag, with movement between
        /// -1 and 1; at 60 frames per second one frame adds about 533 to velocity.X.
        /// </summary>
        public const float MoveAcceleration = 32000.0f;
        public const float MaxMoveSpeed = 1000.0f;
        /// <summary>
        /// Multiplies velocity.X once per frame rather than being scaled by elapsed time;
        /// ApplyPhysics also reuses it as the vertical drag while climbing.
        /// </summary>
        const float GroundDragFactor = 0.60f;
        public const float AirDragFactor = 0.60f;

        /// <summary>
        /// Seconds during which a held jump keeps replacing vertical speed in DoJump; at the end of
        /// the window the launch curve reaches zero and gravity takes over.
        /// </summary>
        const float MaxJumpTime = 0.18f;
        /// <summary>
        /// Negative because positive Y points down here (gravity adds to velocity.Y); DoJump scales
        /// it by a factor that falls from its largest value on the first frame to 0 at the end of
        /// the window.
        /// </summary>
        const float JumpLaunchVelocity = -10000.0f;
        /// <summary>
        /// Adds 3500 × elapsed to velocity.Y each frame, about 58 at 60 frames per second, so a
        /// fall from rest reaches MaxFallSpeed after roughly 17 frames.
        /// </summary>
        const float GravityAcceleration = 3500f;
        /// <summary>
        /// Clamp for velocity.Y in both directions after gravity or climbing; the value DoJump
        /// returns is applied after that clamp and is not limited by it.
        /// </summary>
        const float MaxFallSpeed = 1000.0f;
        /// <summary>
        /// Exponent of DoJump's launch curve; with so small a power, (t / T)^power rises quickly,
        /// so the upward push falls off sharply over the first part of the window.
        /// </summary>
        const float JumpControlPower = 0.14f;

        /// <summary>
        /// Faster set used in place of the normal acceleration, drag and cap whenever toggleSlide
        /// is true, which ApplyPhysics sets when the floor tile's colour is the opposite of
        /// ColourSelf (Red under Blue or Blue under Red). At 60 fps one frame adds about 2000
        /// before drag, and the cap rises to 2500.
        /// </summary>
        const float MoveAcceleration_SameColour = 120000.0f;
        const float MaxMoveSpeed_SameColour = 2500.0f;
        const float GroundDragFactor_SameColour = 0.60f;
        const float AirDragFactor_SameColour = 0.60f;

        /// <summary>
        /// High-jump window in seconds, used by DoJump instead of MaxJumpTime when isHighJump is
        /// set; the longer window keeps the launch curve above zero for more frames.
        /// </summary>
        const float MaxHighJumpTime = 0.38F;

        /// <summary>
        /// Value isOnWall takes, with a sign, on the frame HandleCollisions pushes the body out of
        /// a wall. The climb check in ApplyPhysics looks for exactly this value, and the wall-jump
        /// push counts it toward zero in milliseconds.
        /// </summary>
        const int MaxWallJumpTime = 200;

        /// <summary>
        /// Multiplies the left stick's X before the 0.5 dead zone in GetInput.
        /// </summary>
        const float MoveStickScale = 1.0f;

        #endregion

        public Level Level
        {
            get { return level; }
        }
        Level level;

        /// <summary>
        /// Effect animations for each colour, built in LoadContent2 and stored in overlayArray; the
        /// Red and Blue sets load the same textures and differ only in the last Animation
        /// constructor argument.
        /// </summary>
        private Animation ghostOverlay_Red, Charge1Overlay_Red, Charge2Overlay_Red, Charge3Overlay_Red,
            Attack1Overlay_Red, Attack2Overlay_Red, Attack3Overlay_Red;
        private Animation ghostOverlay_Blue, Charge1Overlay_Blue, Charge2Overlay_Blue, Charge3Overlay_Blue,
            Attack1Overlay_Blue, Attack2Overlay_Blue, Attack3Overlay_Blue;
        private Animation glowOverlay;
        /// <summary>
        /// Which effect overlayFront01 is showing. Draw reads it to place the charge overlays, and
        /// ApplyPhysics checks it so the Charge2 particle is spawned once.
        /// </summary>
        private PlayerOverlay currentOverlay;
        /// <summary>
        /// Plays the overlayArray entries picked in GetInput and ApplyPhysics; Draw positions it
        /// relative to the body according to currentAnimation.
        /// </summary>
        AnimationPlayer overlayFront01;
        /// <summary>
        /// Sprite lookup indexed as [(int)ColourType, (int)PlayerAction, isEmpty] and sized 3 × 20
        /// × 2. LoadContent2 fills only the Red and Blue colour rows and only some actions; attack,
        /// charge and wall clips exist only in the _Empty layer, so the code that plays them passes
        /// _Empty rather than isEmpty.
        /// </summary>
        Animation[, ,] animArray;
        /// <summary>
        /// Effect lookup indexed as [colour, slot]. LoadContent2 writes Red into row 1 and Blue
        /// into row 2, and reads index the row with (int)ColourSelf. Slots 1 to 9 hold ghost, three
        /// charge stages, three attack stages, change orb and control orb; slot 0 stays empty.
        /// </summary>
        Animation[,] overlayArray;
        Animation lastAnim;

        /// <summary>
        /// Player Sprite's position in the world.
        /// </summary>
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Holds _Empty or _Full. hitBlock sets _Full when a gem is picked up, and every throw,
        /// set-down or forced drop sets it back to _Empty.
        /// </summary>
        public int isEmpty;

        /// <summary>
        /// Milliseconds left of the pick-up or throw pose, set to 180 by hitBlock and by the throw
        /// and set-down branches of GetInput. While it is positive, GetInput skips the digital
        /// left/right check, ApplyPhysics zeroes horizontal movement and speed, and Update counts
        /// it down while choosing the animation.
        /// </summary>
        int grabTimer;

        SoundEffect killedSound;
        SoundEffect jumpSound;
        SoundEffect runSound;
        SoundEffect charge01Sound;
        SoundEffect charge02Sound;
        SoundEffectInstance charge02SoundLoop;
        SoundEffect charge03Sound;
        SoundEffect attack01Sound;
        SoundEffect fallSound;
        SoundEffect colourSound;
        SoundEffect ghostSound;
        SoundEffectInstance ghostSoundLoop;
        SoundEffect sjumpSound;
        SoundEffect walljumpSound;
        SoundEffect wallrunSound;
        SoundEffect throwSound;

        bool isGhost;
        /// <summary>
        /// Facing at the start of the current Update, captured before GetInput can change
        /// lastDirection. The attack code writes it back to lastDirection to lock facing, and the
        /// carry pass of HandleCollisions drops the gem when the two differ.
        /// </summary>
        bool previousDirection;

        /// <summary>
        /// Bottom edge of the body after the last collision pass. A tile whose top is at or below
        /// this value was crossed from above, which is how landing and gem lifting are detected.
        /// </summary>
        float previousBottom;

        /// <summary>
        /// Colour of the solid tile under gridPos, or Null when that cell is passable; compared
        /// with ColourSelf to choose the slide constants and the high jump.
        /// </summary>
        ColourType ColourGroundState;

        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        Vector2 velocity;

        /// <summary>
        /// Set when the floor, or a wall beside an airborne player, has the opposite colour. It
        /// lets DoJump start a jump without ground and selects the longer MaxHighJumpTime window;
        /// DoJump clears it when the window ends or the button is released.
        /// </summary>
        bool isHighJump;

        /// <summary>
        /// Rebuilt by every HandleCollisions pass, so it describes contact after the most recent
        /// move.
        /// </summary>
        bool isOnGround;

        public bool IsOnGround
        {
            get { return isOnGround; }
        }

        /// <summary>
        /// Signed wall contact in milliseconds: +MaxWallJumpTime after a wall on the left pushed
        /// the body right, -MaxWallJumpTime for a wall on the right, and 0 after ground contact.
        /// During a wall jump, ApplyPhysics counts it toward zero while pushing away from the wall.
        /// </summary>
        int isOnWall;

        public int IsOnWall
        {
            get { return isOnWall; }
        }

        /// <summary>
        /// True only when the latest collision pass resolved a sideways overlap. ApplyPhysics tests
        /// it before that frame's HandleCollisions runs, so the climb check sees the previous
        /// frame's contact.
        /// </summary>
        bool isTouchWall;

        /// <summary>
        /// Horizontal input for this frame, between -1 and 1. GetInput sets it, the attack and grab
        /// code may zero it, and Update resets it to 0 after physics.
        /// </summary>
        float movement;

        /// <summary>
        /// Climbing input: -1 up, 1 down, 0 hold; only applied while isClimb is true.
        /// </summary>
        float movementY;

        /// <summary>
        /// isJumping is the jump button state for this frame and wasJumping its value at the
        /// previous DoJump, so a jump starts only on a fresh press; jumpTime counts seconds since
        /// the jump began and is 0 when no jump is running.
        /// </summary>
        bool isJumping;
        bool wasJumping;
        float jumpTime;

        /// <summary>
        /// Cleared at the start of every ApplyPhysics and set only against a wall of the player's
        /// own colour; while true, climbing movement replaces gravity.
        /// </summary>
        bool isClimb;

        /// <summary>
        /// LoadContent2 sets left and top to 56 and 22 and right to -56, the same numbers used for
        /// localBounds.
        /// </summary>
        int boundLeft, boundRight, boundTop;
        int realLeft, realRight, realTop;

        /// <summary>
        /// attackPart is the combo stage from 0 to 3; attackTiming is the milliseconds since stage
        /// 1 or the charge began; attackToggle makes one press advance the combo once; attackCharge
        /// marks a down-plus-attack charge.
        /// </summary>
        bool isAttackDown;
        int attackPart;
        int attackCount;
        int attackTiming;
        bool attackToggle;
        bool attackCharge;
        public bool isAttack;
        int chargeTiming;

        /// <summary>
        /// Copy of isGrab taken in GetInput before the grab switch can change it.
        /// </summary>
        int pastGrab;

        /// <summary>
        /// Colour of the wall last sampled by the climb check. It keeps the last non-Null value
        /// read and is reset to Null on the ground, or when there is no fresh wall contact on the
        /// side the sprite faces.
        /// </summary>
        public ColourType wallcolour;

        public int playerNum;
        
        private bool isControl = true;

        /// <summary>
        /// Limits isAttackPoint to one non-zero frame per hit window. The first frame of a window
        /// sets the point and raises this flag, later frames of that window see the flag and write
        /// 0, and the gaps between windows clear the flag.
        /// </summary>
        bool isAttackPointToggle;

        /// <summary>
        /// Down and up held this frame, with down taking priority. Holding down blocks hitBlock and
        /// the grab press, and together with attack it starts a charge.
        /// </summary>
        bool toggleDown;
        bool toggleUp;

        bool isArmour;

        /// <summary>
        /// True while the floor has the opposite colour, which switches ApplyPhysics to the faster
        /// constants and makes Draw spawn run particles; sideways collisions and standing still
        /// clear it.
        /// </summary>
        bool toggleSlide;

        /// <summary>
        /// Set by DoJump for a fresh jump press off the ground against a wall of the opposite
        /// colour; ApplyPhysics then pushes away from the wall until isOnWall reaches 0.
        /// </summary>
        bool isWallJump;

        /// <summary>
        /// World-space collision box: the position moved back by twice the sprite origin, then
        /// offset by localBounds. For example, with Position.X 500, an origin X of 50 and
        /// localBounds.X 56, left is 500 - 100 + 56 = 456.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int) Math.Round(Position.X - sprite.Origin.X*2) + localBounds.X;
                int top = (int) Math.Round(Position.Y - sprite.Origin.Y*2) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        /// <summary>
        /// One-tile-wide box beside the feet on the facing side. Its bottom matches the body's
        /// bottom and its top 20 pixels are cut off. HandleCollisions tests it against the level
        /// while a gem is carried.
        /// </summary>
        public Rectangle GrabBoundingRectangle
        {
            get
            {
                int left, top;
                if (lastDirection)
                {
                    left = (int)Math.Round(Position.X - sprite.Origin.X*2) + localBounds.X + localBounds.Width;
                    top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 20, Tile.Width, Tile.Height - 20);
                }
                else
                {
                    left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X - Tile.Width;
                    top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 20, Tile.Width, Tile.Height - 20);
                }
            }
        }

        /// <summary>
        /// Same placement as GrabBoundingRectangle but two tiles wide, so it reaches further ahead
        /// of the facing side.
        /// </summary>
        public Rectangle AttackBoundingRectangle
        {
            get
            {
                int left, top;
                if (lastDirection)
                {
                    left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X + localBounds.Width;
                    top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 20, Tile.Width * 2, Tile.Height - 20);
                }
                else
                {
                    left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X - Tile.Width * 2;
                    top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 20, Tile.Width * 2, Tile.Height - 20);
                }
            }
        }

        /// <summary>
        /// A 10 by 10 pixel probe 10 pixels below the top of the foot tile row on the facing side.
        /// On the right it starts at the body's right edge; on the left it starts 20 pixels before
        /// the body's left edge and so ends 10 pixels short of it.
        /// </summary>
        public Rectangle GrabHitBoundingRectangle
        {
            get
            {
                int left, top;
                if (lastDirection)
                {
                    left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X + localBounds.Width;
                    top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 10, 10, 10);
                }
                else
                {
                    left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X - 20;
                    top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 10, 10, 10);
                }
            }
        }

        /// <summary>
        /// Cell on a grid of half-tile cells; Tile.Width / 2 and Tile.Height / 2 are integer
        /// divisions done before the float cast. X comes from the box centre, and Y from the row
        /// holding the bottom pixel row: with 32-pixel cells, a bottom of 320 gives floor(10) - 1 =
        /// 9, the row the feet stand in.
        /// </summary>
        public Vector2 gridPos
        {
            get
            {
                Rectangle bounds = BoundingRectangle;

                //X position of the Center in the grid
                double x = Math.Floor((float)bounds.Center.X / ((float)(Tile.Width / 2)));

                //Y position of the bottom edge of the bounding box.
                double y = Math.Floor((float)bounds.Bottom / ((float)(Tile.Height / 2))) - 1;

                return new Vector2((float)x, (float)y);
            }
        }

        /// <summary>
        /// Defaults that the constructor replaces with the saved player-one bindings.
        /// </summary>
        public Buttons JumpButton = Buttons.A;
        public Buttons ArmourButton = Buttons.Y;
        public Buttons AttackButton = Buttons.X;
        public Buttons GhostButton = Buttons.X;
        public Buttons ColourButton = Buttons.X;

        /// <summary>
        /// Order matters here: LoadContent2 must build animArray before the idle lookup and before
        /// Reset plays an animation, and Reset runs last to place the sprite.
        /// </summary>
        public Armour_Player(Level level, Vector2 position, int num)
            : base(level, position, num)
        {
            // GetInput reads this pad; the armour always listens to the level's player-one index.
            playerIndex = level.Player1Index;
            // -1 marks that no gem is held; every release sets it back, and it is passed as the id
            // argument of the level's collision queries.
            grabID = -1;
            
            this.level = level;

            playerNum = num;

            isOnGround = false;

            isOnWall = 0;

            isWallJump = false;

            ColourGroundState = ColourType.Neutral;

            ColourSelf = ColourType.Red;

            isGhost_ColourButton = false;

            toggleSlide = false;
            toggleDown = false;
            toggleUp = false;

            isGhost = false;

            isClimb = false;

            isTouchWall = false;

            attackPart = 0;

            attackCount = 0;

            attackTiming = 0;

            grabTimer = 0;

            attackToggle = false;

            attackCharge = false;

            currentAnimation = PlayerAction.Idle;

            isAttackPoint = 0;

            isAttackPointToggle = false;

            movementY = 0;

            wallcolour = ColourType.Null;

            isWallrunOv = false;

            isAlive = true;

            LoadContent2();

            isEmpty = _Empty;

            lastAnim = animArray[(int) ColourType.Red, (int) PlayerAction.Idle, isEmpty];

            // Set back to Null after loading so the first grounded, standing frame finds
            // currentAnimation different from Idle and starts the idle clip with PlayAnimation
            // instead of ReplaceAnimation.
            currentAnimation = PlayerAction.Null;

            isChangeOrb = 0;

            // All five bindings come from the saved player-one settings, overriding the field
            // defaults.
            AttackButton = SaveClass.GlobalSaveState.Btn_1pAttack;
            JumpButton = SaveClass.GlobalSaveState.Btn_1pJump;
            ArmourButton = SaveClass.GlobalSaveState.Btn_1pArmour;
            GhostButton = SaveClass.GlobalSaveState.Btn_1pGhost;
            ColourButton = SaveClass.GlobalSaveState.Btn_1pColour;

            isHelplessTimer = 0;

            Reset(position);

        }

        /// <summary>
        /// Left empty; all content is loaded by LoadContent2, which the constructor calls so the
        /// arrays exist before Reset.
        /// </summary>
        public override void LoadContent()
        {
        }

        /// <summary>
        /// Builds animArray, overlayArray, the collision box and the sounds. The Blue and Red rows
        /// load identical textures and differ only in the final Animation argument. Several actions
        /// share textures: Die and isRecover use the same hit clips for both layers, and ArmourRise
        /// and ArmourSwapIn reuse the empty idle texture.
        /// </summary>
        void LoadContent2()
        {
            animArray = new Animation[3, 20, 2];
            overlayArray = new Animation[3, 11];

            //Armour
            animArray[(int)ColourType.Blue, (int)PlayerAction.Idle, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 4);
            animArray[(int)ColourType.Blue, (int)PlayerAction.Run, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_empty"),
                0.03f, true, 100, 100, 20, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.Jump, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_empty"),
                0.03f, false, 100, 100, 31, 4);

            animArray[(int)ColourType.Blue, (int)PlayerAction.Idle, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_full"),
                0.03f, true, 100, 100, 40, 4);
            animArray[(int)ColourType.Blue, (int)PlayerAction.Run, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_full"),
                0.03f, true, 100, 100, 20, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.Jump, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"),
                0.03f, false, 100, 100, 31, 4);

            animArray[(int)ColourType.Blue, (int)PlayerAction.Die, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"),
                0.03f, false, 100, 100, 9, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.Die, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"),
                0.03f, false, 100, 100, 9, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.isRecover, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"),
                0.03f, false, 100, 100, 33, 4);
            animArray[(int)ColourType.Blue, (int)PlayerAction.isRecover, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"),
                0.03f, false, 100, 100, 33, 4);

            animArray[(int)ColourType.Blue, (int)PlayerAction.Attack, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty"),
                0.03f, false, 100, 100, 60, 6);
            animArray[(int)ColourType.Blue, (int)PlayerAction.AttackCharge, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty"),
                0.03f, false, 100, 100, 40, 4);
            animArray[(int)ColourType.Blue, (int)PlayerAction.AttackChargeHit, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty"),
                0.03f, false, 100, 100, 20, 2);

            animArray[(int)ColourType.Blue, (int)PlayerAction.PickGround, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"),
                0.03f, false, 100, 100, 6, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.PickAir, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"),
                0.03f, false, 100, 100, 6, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ThrowGround, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"),
                0.03f, false, 100, 100, 16, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ThrowAir, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"),
                0.03f, false, 100, 100, 16, 2);

            animArray[(int)ColourType.Blue, (int)PlayerAction.PickGround, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"),
                0.03f, false, 100, 100, 6, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.PickAir, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"),
                0.03f, false, 100, 100, 6, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ThrowGround, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"),
                0.03f, false, 100, 100, 16, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ThrowAir, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"),
                0.03f, false, 100, 100, 16, 2);

            animArray[(int)ColourType.Blue, (int)PlayerAction.WallCling, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallcling"),
                0.03f, true, 100, 100, 40, 4);
            animArray[(int)ColourType.Blue, (int)PlayerAction.WallDown, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walldown"),
                0.03f, true, 100, 100, 1, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.WallUp, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallup"),
                0.03f, true, 100, 100, 20, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.WallJump, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walljump"),
                0.03f, false, 100, 100, 31, 2);
            // The full layer of WallJump uses the ordinary full jump texture; DoJump's high jump
            // plays this slot with isEmpty.
            animArray[(int)ColourType.Blue, (int)PlayerAction.WallJump, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"),
                0.03f, false, 100, 100, 31, 4);

            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourSwapOut, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourSwapOut, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourReturn, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 2);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourReturn, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 2);

            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourRise, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 4);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourRise, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 4);

            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourSwapIn, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 4);
            animArray[(int)ColourType.Blue, (int)PlayerAction.ArmourSwapIn, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 4);

            animArray[(int)ColourType.Red, (int)PlayerAction.Idle, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.Run, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_empty"),
                0.03f, true, 100, 100, 20, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.Jump, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_empty"),
                0.03f, false, 100, 100, 31, 6);

            animArray[(int)ColourType.Red, (int)PlayerAction.Idle, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_full"),
                0.03f, true, 100, 100, 40, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.Run, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_full"),
                0.03f, true, 100, 100, 20, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.Jump, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"),
                0.03f, false, 100, 100, 31, 6);            

            animArray[(int)ColourType.Red, (int)PlayerAction.Die, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"),
                0.03f, false, 100, 100, 9, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.Die, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"),
                0.03f, false, 100, 100, 9, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.isRecover, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"),
                0.03f, false, 100, 100, 33, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.isRecover, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"),
                0.03f, false, 100, 100, 33, 6);

            animArray[(int)ColourType.Red, (int)PlayerAction.Attack, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty"),
                0.03f, false, 100, 100, 60, 9);
            animArray[(int)ColourType.Red, (int)PlayerAction.AttackCharge, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty"),
                0.03f, false, 100, 100, 40, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.AttackChargeHit, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty"),
                0.03f, false, 100, 100, 20, 3);

            animArray[(int)ColourType.Red, (int)PlayerAction.PickGround, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"),
                0.03f, false, 100, 100, 6, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.PickAir, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"),
                0.03f, false, 100, 100, 6, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.ThrowGround, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"),
                0.03f, false, 100, 100, 16, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.ThrowAir, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"),
                0.03f, false, 100, 100, 16, 3);

            animArray[(int)ColourType.Red, (int)PlayerAction.PickGround, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"),
                0.03f, false, 100, 100, 6, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.PickAir, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"),
                0.03f, false, 100, 100, 6, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.ThrowGround, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"),
                0.03f, false, 100, 100, 16, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.ThrowAir, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"),
                0.03f, false, 100, 100, 16, 3);

            animArray[(int)ColourType.Red, (int)PlayerAction.WallCling, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallcling"),
                0.03f, true, 100, 100, 40, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.WallDown, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walldown"),
                0.03f, true, 100, 100, 1, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.WallUp, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallup"),
                0.03f, true, 100, 100, 20, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.WallJump, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walljump"),
                0.03f, false, 100, 100, 31, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.WallJump, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"),
                0.03f, false, 100, 100, 31, 6);

            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourSwapOut, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourSwapOut, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourReturn, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 3);
            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourReturn, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"),
                0.03f, true, 100, 100, 16, 3);

            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourRise, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourRise, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 6);

            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourSwapIn, _Empty] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 6);
            animArray[(int)ColourType.Red, (int)PlayerAction.ArmourSwapIn, _Full] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"),
                0.03f, true, 100, 100, 40, 6);

            //Overlays
            ghostOverlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front"),
                0.03f, true, 100, 100, 15, 1);
            Charge1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"),
                0.1f, true, 120, 120, 14, 1);
            Charge2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"),
                0.03f, true, 120, 120, 14, 1);
            Charge3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end"),
                0.03f, false, 150, 100, 12, 1);
            Attack1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack01"),
                0.03f, true, 200, 100, 15, 2);
            Attack2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack02"),
                0.03f, true, 200, 100, 16, 2);
            Attack3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack03"),
                0.03f, false, 200, 100, 15, 2);

            ghostOverlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front"),
                0.03f, true, 100, 100, 15, 0);
            Charge1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"),
                0.1f, true, 120, 120, 14, 0);
            Charge2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"),
                0.03f, true, 120, 120, 14, 0);
            Charge3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end"),
                0.03f, false, 150, 100, 12, 0);
            Attack1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack01"),
                0.03f, true, 200, 100, 15, 0);
            Attack2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack02"),
                0.03f, true, 200, 100, 16, 0);
            Attack3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack03"),
                0.03f, false, 200, 100, 15, 0);

            overlayArray[1, 1] = ghostOverlay_Red;
            overlayArray[1, 2] = Charge1Overlay_Red;
            overlayArray[1, 3] = Charge2Overlay_Red;
            overlayArray[1, 4] = Charge3Overlay_Red;
            overlayArray[1, 5] = Attack1Overlay_Red;
            overlayArray[1, 6] = Attack2Overlay_Red;
            overlayArray[1, 7] = Attack3Overlay_Red;
            // Slot 8 holds the change orb and slot 9 the control orb that setChangeOrb plays.
            overlayArray[1, 8] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"),
                0.03f, false, 200, 200, 5, 1);
            overlayArray[1, 9] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/controlorb"),
                0.03f, true, 64, 64, 5, 1);

            overlayArray[2, 1] = ghostOverlay_Blue;
            overlayArray[2, 2] = Charge1Overlay_Blue;
            overlayArray[2, 3] = Charge2Overlay_Blue;
            overlayArray[2, 4] = Charge3Overlay_Blue;
            overlayArray[2, 5] = Attack1Overlay_Blue;
            overlayArray[2, 6] = Attack2Overlay_Blue;
            overlayArray[2, 7] = Attack3Overlay_Blue;
            overlayArray[2, 8] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"),
                0.03f, false, 200, 200, 5, 0);
            overlayArray[2, 9] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/controlorb"),
                0.03f, true, 64, 64, 5, 0);


            // Collision box inside the sprite: width 75, left (188 - 75) / 2 = 56 by integer
            // division, height 168 and top 190 - 168 = 22, giving localBounds (56, 22, 75, 168).
            int width = 75;
            int left = (188 - width) / 2;
            int height = 168;
            int top = 190 - height;

            realLeft = left;
            realRight = -left;
            realTop = top;

            boundLeft = realLeft;
            boundRight = realRight;
            boundTop = realTop;

            localBounds = new Rectangle(left, top, width, height);

            // isGrab 0 is the free state of the grab machine in GetInput.
            isGrab = 0;

            pastGrab = 0;

            // Loaded once per player; charge03Sound and sjumpSound load the same asset.
            jumpSound = Level.Content.Load<SoundEffect>("Sounds/jump");
            runSound = Level.Content.Load<SoundEffect>("Sounds/footstep");
            charge01Sound = Level.Content.Load<SoundEffect>("Sounds/chargestart");
            charge02Sound = Level.Content.Load<SoundEffect>("Sounds/chargemiddle");
            // Looping instances keep sounding after Play until Stop is called: the charge loop is
            // stopped on a cancelled charge and on the charged hit, and the ghost loop when ghost
            // mode ends.
            charge02SoundLoop = charge02Sound.CreateInstance();
            charge02SoundLoop.IsLooped = true;
            charge03Sound = Level.Content.Load<SoundEffect>("Sounds/superjump");
            attack01Sound = Level.Content.Load<SoundEffect>("Sounds/punch");
            colourSound = Level.Content.Load<SoundEffect>("Sounds/changecolor");
            ghostSound = Level.Content.Load<SoundEffect>("Sounds/ghostwalk");
            ghostSoundLoop = ghostSound.CreateInstance();
            ghostSoundLoop.IsLooped = true;
            sjumpSound = Level.Content.Load<SoundEffect>("Sounds/superjump");
            wallrunSound = Level.Content.Load<SoundEffect>("Sounds/wallrun");
            walljumpSound = Level.Content.Load<SoundEffect>("Sounds/walljump");

            // true means facing right: GetInput sets it true for right input and false for left.
            lastDirection = true;
        }

        /// <summary>
        /// Resets the player to life.
        /// </summary>
        /// <param name="position">The position to come to life at.</param>
        public override void Reset(Vector2 position)
        {
            // Restores the Red idle empty clip whatever ColourSelf is, returns to the empty layer
            // and ends any helpless period.
            Position = position;
            Velocity = Vector2.Zero;
            isAlive = true;
            isEmpty = _Empty;
            sprite.PlayAnimation(animArray[(int)ColourType.Red, (int)PlayerAction.Idle, isEmpty]);
            isHelplessTimer = 0;
        }

        /// <summary>
        /// Single-argument update that reads level.controlState and does nothing unless it is
        /// Split_Armour. It runs input, physics and the animation choice like the two-argument
        /// overload, but does not count down isHelplessTimer or swappause.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (level.controlState != ControlState.Split_Armour) { return; }

            // Saved before GetInput may turn the player, so the attack and carry code can compare
            // old and new facing.
            previousDirection = lastDirection;

            GetInput();

            ApplyPhysics(gameTime);

            #region Animation

            // Running on the ground starts the Run clip on its first frame and uses
            // ReplaceAnimation while it continues. Standing keeps any combo or charge clip, holds
            // the pick pose while grabTimer runs, and otherwise falls back to Idle.
            if (IsAlive && IsOnGround)
            {
                if (movement != 0)
                {
                    if (currentAnimation != PlayerAction.Run)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Run, isEmpty]);
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Run, isEmpty]);
                    }
                    currentAnimation = PlayerAction.Run;
                }
                else
                {
                    if (currentAnimation == PlayerAction.Attack && attackPart > 0)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Attack, _Empty]);
                        currentAnimation = PlayerAction.Attack;
                    }
                    else if (currentAnimation == PlayerAction.AttackCharge)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackCharge, _Empty]);
                        currentAnimation = PlayerAction.AttackCharge;
                    }
                    else if (currentAnimation == PlayerAction.AttackChargeHit)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackChargeHit, _Empty]);
                        currentAnimation = PlayerAction.AttackChargeHit;
                    }
                    else if (grabTimer > 0)
                    {
                        grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        currentAnimation = PlayerAction.PickGround;
                    }
                    else if (currentAnimation != PlayerAction.Idle)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Idle, isEmpty]);
                        currentAnimation = PlayerAction.Idle;
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Idle, isEmpty]);
                        currentAnimation = PlayerAction.Idle;
                    }

                    // Standing still ends the slide state; ApplyPhysics sets it again on the next
                    // frame if the floor still has the opposite colour.
                    toggleSlide = false;
                }
            }
            else if (IsAlive && !IsOnGround)
            {
                // Airborne: unless climbing or in the pick pose, the Jump clip is requested every
                // frame with an extra argument of 15.
                if (!isClimb && grabTimer <= 0)
                {
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Jump, isEmpty], 15);
                    currentAnimation = PlayerAction.Jump;
                }
                else if (grabTimer > 0)
                {
                    grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if (grabTimer <= 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Jump, isEmpty], 15);
                        currentAnimation = PlayerAction.PickGround;
                    }
                }
                else
                {
                    // While climbing, ApplyPhysics has already started a wall clip; this keeps the
                    // empty-layer clip for currentAnimation.
                    sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
                }
            }
            #endregion

            // Per-frame input is cleared only after physics and animation have used it; DoJump has
            // already copied isJumping into wasJumping, so press detection still sees this frame.
            movement = 0;
            movementY = 0;
            isJumping = false;

            // Cached for the next frame: GetInput and the wall colour checks in ApplyPhysics run
            // before these are written, so they use the previous frame's cell.
            GridPosX = (int)gridPos.X;
            GridPosY = (int)gridPos.Y;
        }

        /// <summary>
        /// Update with an explicit control state. It returns at once for None, and runs input,
        /// physics, the helpless countdown and the animation choice only for Split_Armour. In any
        /// other state it still clears per-frame input, refreshes the grid cell and counts down
        /// swappause.
        /// </summary>
        public override void Update(GameTime gameTime, ControlState controlstate)
        {
            if (controlstate == ControlState.None)
            { return; }

            previousDirection = lastDirection;

            if (controlstate == ControlState.Split_Armour)
            {
                GetInput();

                ApplyPhysics(gameTime);

                // Hit recovery: onHitBy sets 1500 ms, during which GetInput reads nothing (about
                // 94 frames at 16 ms). When the timer runs out, level.controlState becomes
                // Split_Player, the level is asked for a WallDown action at this position with
                // true as the last argument, and swappause is set to 250 ms.
                if (isHelplessTimer > 0)
                {
                    isHelplessTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if (isHelplessTimer <= 0)
                    {
                        isHelplessTimer = 0;
                        isArmour = false;
                        level.controlState = ControlState.Split_Player;
                        level.callPlayerAction(PlayerAction.WallDown, position, GridPosX, GridPosY, true);
                        swappause = 250;
                    }
                }
                // While helpless and still marked Die, the Die clip is requested each frame in
                // place of the normal animation choice.
                if (isHelplessTimer > 0 && currentAnimation == PlayerAction.Die)
                {
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Die, isEmpty]);
                }
                #region Animation
                else if (IsAlive && IsOnGround)
                {
                    if (movement != 0)
                    {
                        if (currentAnimation != PlayerAction.Run)
                        {
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Run, isEmpty]);
                        }
                        else
                        {
                            sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Run, isEmpty]);
                        }
                        currentAnimation = PlayerAction.Run;
                    }
                    else
                    {
                        if (currentAnimation == PlayerAction.Attack && attackPart > 0)
                        {
                            sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Attack, _Empty]);
                            currentAnimation = PlayerAction.Attack;
                        }
                        else if (currentAnimation == PlayerAction.AttackCharge)
                        {
                            sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackCharge, _Empty]);
                            currentAnimation = PlayerAction.AttackCharge;
                        }
                        else if (currentAnimation == PlayerAction.AttackChargeHit)
                        {
                            sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackChargeHit, _Empty]);
                            currentAnimation = PlayerAction.AttackChargeHit;
                        }
                        else if (grabTimer > 0)
                        {
                            grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                            currentAnimation = PlayerAction.PickGround;
                        }
                        else if (currentAnimation != PlayerAction.Idle)
                        {
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Idle, isEmpty]);
                            currentAnimation = PlayerAction.Idle;
                        }
                        else
                        {
                            sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Idle, isEmpty]);
                            currentAnimation = PlayerAction.Idle;
                        }

                        toggleSlide = false;
                    }
                }
                else if (IsAlive && !IsOnGround)
                {
                    if (!isClimb && grabTimer <= 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Jump, isEmpty], 15);
                        currentAnimation = PlayerAction.Jump;
                    }
                    else if (grabTimer > 0)
                    {
                        grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        if (grabTimer <= 0)
                        {
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Jump, isEmpty], 15);
                            currentAnimation = PlayerAction.PickGround;
                        }
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
                    }
                }
                #endregion
            }

            movement = 0;
            movementY = 0;
            isJumping = false;

            GridPosX = (int)gridPos.X;
            GridPosY = (int)gridPos.Y;

            // swappause counts down to 1 and stops there instead of reaching 0: 250 at 16 ms
            // frames goes 234, 218 … 10, then -6, which is raised to 1. GetInput turns 1 into 0
            // only while ArmourButton is up, so a new swap needs both the delay and a release.
            if (swappause > 1)
            {
                swappause -= gameTime.ElapsedGameTime.Milliseconds;
                if (swappause < 1)
                {
                    swappause = 1;
                }
            }
        }

        /// <summary>
        /// Completes a grab request. Returns false while down is held or when no request is
        /// pending. Otherwise it records carrying state 3 when facing right or 2 when facing left,
        /// switches to the full layer, starts a 180 ms pick pose with the ground or air clip, and
        /// returns true.
        /// </summary>
        public override bool hitBlock()
        {
            if (toggleDown) { return false; }

            if (isGrab == 1)
            {
                if (lastDirection)
                {
                    isGrab = 3;
                }
                else
                {
                    isGrab = 2;
                }
                isEmpty = _Full;
                if (isOnGround)
                {
                    grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.PickGround, isEmpty]);
                    currentAnimation = PlayerAction.PickGround;
                }
                else
                {
                    grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.PickAir, isEmpty]);
                    currentAnimation = PlayerAction.PickAir;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a 1500 ms helpless period with the Die clip if alive and not already helpless, so
        /// further hits during that time do not restart it; it returns false in every case.
        /// </summary>
        public override bool onHitBy(Enemy hitby)
        {
            if (isAlive & isHelplessTimer <= 0)                           
            {
                isHelplessTimer = 1500;
                currentAnimation = PlayerAction.Die;
                sprite.PlayAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
            }
            return false;
        }

        /// <summary>
        /// Gets player input. This method checks if the player is able to take input,
        /// either by being alive, and modifies local values if so.
        /// </summary>
        private void GetInput()
        {
            // While helpless no input is read: movement stays at the 0 Update left, and held flags
            // such as toggleDown and isAttackDown keep their previous values.
            if (isHelplessTimer > 0) { return; }
            // Get analog horizontal movement.

            GamePadState gamePadState = GamePad.GetState(playerIndex);
            KeyboardState keyboardState = Keyboard.GetState();

            // The analog value is read before the gate below and is not blocked by it, so a stick
            // pushed past 0.5 still moves the player during a swap pause or orb flight; only the
            // digital branch updates lastDirection.
            movement = gamePadState.ThumbSticks.Left.X * MoveStickScale;

            if (Math.Abs(movement) < 0.5f)
            {
                movement = 0.0f;
            }
            
            // Everything below except the armour button is skipped while a change orb is in flight
            // (isChangeOrb non-zero) or a swap pause runs (swappause non-zero, including its
            // resting value of 1).
            if (isChangeOrb == 0 && swappause == 0)
            {
                // Facing cannot change during the pick or throw pose.
                if (grabTimer <= 0)
                {
                    if (gamePadState.IsButtonDown(Buttons.DPadLeft) ||
                        keyboardState.IsKeyDown(Keys.Left) ||
                        keyboardState.IsKeyDown(Keys.A) ||
                        gamePadState.ThumbSticks.Left.X < -0.5f)
                    {
                        movement = -1.0f;
                        lastDirection = false;
                        
                    }
                    else if (gamePadState.IsButtonDown(Buttons.DPadRight) ||
                             keyboardState.IsKeyDown(Keys.Right) ||
                             keyboardState.IsKeyDown(Keys.D) ||
                             gamePadState.ThumbSticks.Left.X > 0.5f)
                    {
                        movement = 1.0f;
                        lastDirection = true;
                    }
                }
                {
                    // This block always runs inside the gate. Down wins over up, and Up and W are
                    // also jump keys, so holding up against a wall also sets isJumping.
                    if (gamePadState.IsButtonDown(Buttons.DPadDown) ||
                    keyboardState.IsKeyDown(Keys.Down) ||
                    keyboardState.IsKeyDown(Keys.S) ||
                    gamePadState.ThumbSticks.Left.Y < -0.5f)
                    {
                        toggleDown = true;
                        toggleUp = false;
                    }
                    else
                    {
                        toggleDown = false;
                        if (gamePadState.IsButtonDown(Buttons.DPadUp) ||
                        keyboardState.IsKeyDown(Keys.Up) ||
                        keyboardState.IsKeyDown(Keys.W) ||
                        gamePadState.ThumbSticks.Left.Y > 0.5f)
                        {
                            toggleUp = true;
                        }
                        else
                        {
                            toggleUp = false;
                        }
                    }
                }
                // Colour button: on the ground and not in ghost mode, the first frame of a press
                // asks the level for an ArmourSwapOut and starts a 250 ms swap pause. The target
                // is the cell one right and one up when it is passable, otherwise the cell one
                // left on the same row. isGhost_ColourButton blocks repeats until release.
                if (gamePadState.IsButtonDown(ColourButton) ||
                    keyboardState.IsKeyDown(Keys.K) ||
                    keyboardState.IsKeyDown(Keys.X))
                {
                    if (!isGhost)
                    {
                        if (!isGhost_ColourButton && !(swappause > 0) && isOnGround)
                        {
                            if (level.GetCollision(GridPosX + 1, GridPosY - 1, 1, 1) == TileCollision.Passable)
                            {
                                level.callPlayerAction(PlayerAction.ArmourSwapOut, position, GridPosX, GridPosY, lastDirection);
                            }
                            else
                            {
                                level.callPlayerAction(PlayerAction.ArmourSwapOut, position, GridPosX - 1, GridPosY, lastDirection);
                            }
                            isGhost_ColourButton = true;
                            swappause = 250;

                            if (ColourSelf == ColourType.Red)
                            {
                                level.spriteManager.addSpriteParticle(overlayChargeOrbRed, position);
                            }
                            else
                            {
                                level.spriteManager.addSpriteParticle(overlayChargeOrbBlue, position);
                            }
                            colourSound.Play();
                        }
                    }
                    else
                    {
                        isGhost_ColourButton = false;
                    }
                }
                else
                {
                    isGhost_ColourButton = false;
                }

                // Attack is ignored in ghost mode; isAttackDown feeds the combo and charge logic
                // in ApplyPhysics.
                if (gamePadState.IsButtonDown(AttackButton) ||
                    keyboardState.IsKeyDown(Keys.K) ||
                    keyboardState.IsKeyDown(Keys.V))
                {
                    if (!isGhost)
                    {
                        isAttackDown = true;
                    }
                    else
                    {
                        isAttackDown = false;
                    }
                }
                else
                {
                    isAttackDown = false;
                }

                // Raw jump state; DoJump compares it with wasJumping to detect a fresh press.
                isJumping = gamePadState.IsButtonDown(JumpButton) ||
                         keyboardState.IsKeyDown(Keys.Space) ||
                         keyboardState.IsKeyDown(Keys.Up) ||
                         keyboardState.IsKeyDown(Keys.W);

                // Taken before the switch below can change isGrab.
                pastGrab = isGrab;
                Rectangle bounds = BoundingRectangle;
                int x, y;
                // Grab machine, advanced while attack (or L or Z) is held, down is not held and
                // ghost mode is off. States: 0 free; 1 pick-up requested (hitBlock makes it 2 or
                // 3); 2 and 3 just picked, facing left or right; 7 and 8 carrying after release,
                // facing left or right; 5 thrown and 6 set down. While held, 0 becomes 1 only on
                // the ground, and 2 and 3 swap with the direction pressed.
                if ((gamePadState.IsButtonDown(AttackButton) ||
                    keyboardState.IsKeyDown(Keys.L) ||
                    keyboardState.IsKeyDown(Keys.Z)) && !toggleDown && !isGhost)
                {
                    switch (isGrab)
                    {
                        case 0:
                            if (isOnGround && !toggleDown)
                            {
                                isGrab = 1;
                            }
                            break;
                        case 2:
                            if (movement > 0)
                            {
                                isGrab = 3;
                            }
                            break;
                        case 3:
                            if (movement < 0)
                            {
                                isGrab = 2;
                            }
                            break;
                        // State 4 throws the gem at level.TargetGem in the pressed direction. With
                        // no direction, it sets the gem down at the centre of the half-tile cell
                        // ahead if that cell is passable.
                        case 4:
                            if (movement > 0)
                            {
                                isGrab = 5;
                                level.Gems[level.TargetGem].ThrowGem(true);
                                level.Gems[level.TargetGem].isFixed = false;
                                grabID = -1;
                            }
                            else if (movement < 0)
                            {
                                isGrab = 5;
                                level.Gems[level.TargetGem].ThrowGem(false);
                                level.Gems[level.TargetGem].isFixed = false;
                                grabID = -1;
                            }
                            else
                            {
                                // Cell just beyond the facing edge: facing right, ceil(Right /
                                // half) is the first cell past the right edge; facing left,
                                // floor(Left / half) - 1 is the cell before the one holding the
                                // left edge. With 32-pixel cells, Right 470 gives 15 and Left 395
                                // gives 11, and y = ceil(Bottom / 32) - 1 is the foot row.
                                if (lastDirection)
                                {
                                    x = (int)(Math.Ceiling((float)bounds.Right / ((float)(Tile.Width / 2))));
                                }
                                else
                                {
                                    x = (int)(Math.Floor((float)bounds.Left / ((float)(Tile.Width / 2)))) - 1;
                                }

                                y = (int)(Math.Ceiling(((float)bounds.Bottom / ((float)(Tile.Height / 2))))) - 1;

                                if (level.GetCollisionWithoutID(grabID, x, y) == TileCollision.Passable)
                                {
                                    isGrab = 6;
                                    Point loc = level.GetBounds(x, y).Center;
                                    level.Gems[level.TargetGem].Position = new Vector2(loc.X, loc.Y);
                                    level.Gems[level.TargetGem].gridPosX = x;
                                    level.Gems[level.TargetGem].gridPosY = y;
                                    level.Gems[level.TargetGem].isFixed = false;
                                    grabID = -1;
                                }
                            }
                            break;
                        // Second press while carrying facing left. With a direction held and the
                        // cell above the target passable, every gem with this grabID is thrown
                        // toward lastDirection with the throw clip and a 180 ms pose (state 5).
                        // Otherwise, if the target cell itself is passable, the gems are only
                        // unfixed and set down (state 6).
                        case 7:
                            if (lastDirection)
                            {
                                x = (int)(Math.Ceiling((float)bounds.Right / ((float)(Tile.Width / 2))));
                            }
                            else
                            {
                                x = (int)(Math.Floor((float)bounds.Left / ((float)(Tile.Width / 2)))) - 1;
                            }
                            y = (int)(Math.Ceiling(((float)bounds.Bottom / ((float)(Tile.Height / 2))))) - 1;

                            // A target equal to the player's own column is moved two cells left.
                            if (x == GridPosX)
                            {
                                x = x - 2;
                            }

                            if (movement != 0 && level.GetCollisionWithoutID(grabID, x, y - 1) == TileCollision.Passable)
                            {
                                if (lastDirection)
                                {
                                    isGrab = 5;
                                    isEmpty = _Empty;
                                    grabTimer = 180;
                                    // Up to 200 gem slots are scanned, and every used gem carrying
                                    // this grabID is released, so all of them are thrown together.
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                        {
                                            level._gems[i].ThrowGem(true);
                                            level._gems[i].isFixed = false;
                                        }
                                    }
                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty]);
                                    }
                                    grabID = -1;
                                }
                                else
                                {
                                    isGrab = 5;
                                    grabTimer = 180;
                                    isEmpty = _Empty;
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                        {
                                            level._gems[i].ThrowGem(false);
                                            level._gems[i].isFixed = false;
                                        }
                                    }
                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty]);
                                    }
                                    grabID = -1;
                                }
                                attack01Sound.Play();
                            }
                            else
                            {
                                // Set-down: the gems are unfixed but not thrown, and the throw
                                // clip starts with a second argument of 8.
                                if (level.GetCollisionWithoutID(grabID, x, y) == TileCollision.Passable)
                                {
                                    isGrab = 6;
                                    isEmpty = _Empty;
                                    grabTimer = 180;
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                        {
                                            level._gems[i].isFixed = false;
                                        }
                                    }
                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty],
                                            8);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty],
                                            8);
                                    }
                                    grabID = -1;
                                }
                            }
                            break;
                        case 8:
                            if (lastDirection)
                            {
                                x = (int)(Math.Ceiling((float)bounds.Right / ((float)(Tile.Width / 2))));
                            }
                            else
                            {
                                x = (int)(Math.Floor((float)bounds.Left / ((float)(Tile.Width / 2)))) - 1;
                            }
                            y = (int)(Math.Ceiling(((float)bounds.Bottom / ((float)(Tile.Height / 2))))) - 1;

                            // Mirror of state 7 for carrying facing right, except that a target
                            // equal to the player's own column is moved one cell right.
                            if (x == GridPosX)
                            {
                                x = x + 1;
                            }

                            if (movement != 0 && level.GetCollisionWithoutID(grabID, x, y - 1) == TileCollision.Passable)
                            {
                                if (lastDirection)
                                {
                                    isGrab = 5;
                                    isEmpty = _Empty;
                                    grabTimer = 180;
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                        {
                                            level._gems[i].ThrowGem(true);
                                            level._gems[i].isFixed = false;
                                        }
                                    }
                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty]);
                                    }
                                    grabID = -1;
                                }
                                else
                                {
                                    isGrab = 5;
                                    grabTimer = 180;
                                    isEmpty = _Empty;
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                        {
                                            level._gems[i].ThrowGem(false);
                                            level._gems[i].isFixed = false;
                                        }
                                    }
                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty]);
                                    }
                                    grabID = -1;
                                }
                                attack01Sound.Play();
                            }
                            else
                            {
                                if (level.GetCollisionWithoutID(grabID, x, y) == TileCollision.Passable)
                                {
                                    isGrab = 6;
                                    grabTimer = 180;
                                    isEmpty = _Empty;
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                        {
                                            level._gems[i].isFixed = false;
                                        }
                                    }
                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty], 
                                            8);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty],
                                            8);
                                    }
                                    grabID = -1;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Button released: a pending request (1) lapses to 0. A just-picked state
                    // becomes carrying state 8 or 7 according to the direction held, defaulting to
                    // the side it was picked on. A finished throw or set-down returns to 0, and
                    // carrying states follow the direction pressed.
                    switch (isGrab)
                    {
                        case 1:
                            isGrab = 0;
                            break;
                        case 2:
                            if (movement > 0)
                            {
                                isGrab = 8;
                            }
                            else
                            {
                                isGrab = 7;
                            }
                            break;
                        case 3:
                            if (movement < 0)
                            {
                                isGrab = 7;
                            }
                            else
                            {
                                isGrab = 8;
                            }
                            break;
                        case 5:
                            isGrab = 0;
                            break;
                        case 6:
                            isGrab = 0;
                            break;
                        case 7:
                            if (movement > 0)
                            {
                                isGrab = 8;
                            }
                            break;
                        case 8:
                            if (movement < 0)
                            {
                                isGrab = 7;
                            }
                            break;
                    }
                }
                //Ghost Timer
                if (gamePadState.IsButtonDown(GhostButton) && isGrab == 0 && attackTiming == 0)
                {
                    // Ghost mode: holding GhostButton on the gamepad while free, with no attack
                    // clock running, turns it on, shows overlay slot 1 and plays the looping ghost
                    // sound; HandleCollisions then ignores tiles of the player's own colour.
                    isGhost = true;
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 1]);
                    currentOverlay = PlayerOverlay.Ghost;
                    ghostSoundLoop.Play();
                }
                else
                {
                    // After release, ghost mode ends only when the player's cell and the one above
                    // it are passable and the cell below is passable or the player is on ground,
                    // so a player standing inside such tiles stays a ghost. The loop sound stops
                    // unless isHitTimer is positive.
                    if (level.GetCollisionWithoutID(grabID, GridPosX, GridPosY + 1) == TileCollision.Passable
                        || (level.GetCollisionWithoutID(grabID, GridPosX, GridPosY + 1) != TileCollision.Passable && isOnGround))
                    {
                        if (level.GetCollisionWithoutID(grabID, GridPosX, GridPosY - 1) == TileCollision.Passable
                            && level.GetCollisionWithoutID(grabID, GridPosX, GridPosY) == TileCollision.Passable)
                        {
                            isGhost = false;
                            if (isHitTimer <= 0)
                            {
                                ghostSoundLoop.Stop();
                            }
                        }
                    }
                }
            }

            // Read outside the gate and only from the gamepad. When free, not hit and swappause is
            // 0, the level performs ArmourReturn here and a 250 ms pause starts.
            if (gamePadState.IsButtonDown(ArmourButton) && isGrab == 0 && isHitTimer == 0)
            {
                if (swappause == 0)
                {
                    isArmour = false;
                    level.callPlayerAction(PlayerAction.ArmourReturn, position, GridPosX, GridPosY, true);
                    swappause = 250;
                }
            }
            else
            {
                // Releasing the button while swappause rests at 1 clears it to 0, which reopens
                // the gated input above.
                if (gamePadState.IsButtonUp(ArmourButton) && swappause == 1)
                {
                    swappause = 0;
                }
            }
        }

        /// <summary>
        /// One physics step, in order: advance the attack timeline, sample the floor colour, apply
        /// any wall-jump push, run the climb check against the previous frame's wall contact,
        /// integrate horizontal speed with colour-dependent constants and a per-frame change limit,
        /// apply gravity or climbing, let DoJump override vertical speed, move, round to whole
        /// pixels, then resolve collisions.
        /// </summary>
        public override void ApplyPhysics(GameTime gameTime)
        {
            #region AttackAnimation
            //Timer implementation for count
            if (attackPart > 0 || attackCharge)
            {
                // attackTiming grows by the frame's milliseconds while a combo or charge is active
                // and stops growing once it reaches 2000. It is advanced here, before the code
                // below can reset it, so a test for attackTiming == 0 later in the same frame is
                // true only on the frame a stage or charge starts.
                if (attackTiming < 2000)
                {
                    // Overlay slot 5, the first attack effect, starts on the first timed frame of
                    // a plain combo.
                    if (attackTiming == 0 && attackCharge == false)
                    {
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 5],
                            true);
                    }
                    attackTiming += gameTime.ElapsedGameTime.Milliseconds;
                }
                // After 800 ms of charging the effect switches to slot 3, and the currentOverlay
                // check spawns the colour's change-orb particle only on the first such frame.
                if (attackTiming >= 800 && attackCharge)
                {
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 3]);
                    if (currentOverlay != PlayerOverlay.Charge2)
                    {
                        currentOverlay = PlayerOverlay.Charge2;
                        if (ColourSelf == ColourType.Red)
                        {
                            level.spriteManager.addSpriteParticle(overlayChangeOrbRed, position);
                        }
                        else if (ColourSelf == ColourType.Blue)
                        {
                            level.spriteManager.addSpriteParticle(overlayChangeOrbBlue, position);
                        }
                    }
                }
            }
            #endregion

            #region AttackTiming
            // Attacks are handled only while nothing is carried (isGrab 0 or 1).
            if (isGrab == 0 || isGrab == 1)
            {
                if (isAttackDown)
                {
                    // A press advances the combo only when standing still. Going from 0 to 1
                    // restarts the clock, while 1 to 2 and 2 to 3 keep it, so later stages run on
                    // stage 1's timeline. A held button counts once, because attackToggle stays
                    // set until release.
                    if (!attackToggle)
                    {
                        attackToggle = true;
                        if (movement == 0)
                        {
                            switch (attackPart)
                            {
                                case 0:
                                    attackPart = 1;
                                    attackTiming = 0;
                                    break;
                                case 1:
                                    attackPart = 2;
                                    break;
                                case 2:
                                    attackPart = 3;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    if (attackToggle)
                    {
                        attackToggle = false;
                    }

                    // On release during a charge, 800 ms or more fires the charged hit as stage 1
                    // with a fresh clock; less cancels the charge, returns to Idle and stops the
                    // charge loop. Once the charged hit has run 600 ms, a released button ends it.
                    if (attackCharge && attackPart == 0 && attackTiming >= 800)
                    {
                        attackTiming = 0;
                        attackPart = 1;
                        isAttackPointToggle = true;
                        currentAnimation = PlayerAction.AttackChargeHit;
                    }
                    else if (attackCharge && attackPart == 0 && attackTiming < 800)
                    {
                        attackTiming = 0;
                        attackPart = 0;
                        currentAnimation = PlayerAction.Idle;
                        attackCharge = false;
                        charge02SoundLoop.Stop();
                    }
                    else if (attackTiming >= 600 && attackCharge && attackPart >= 1)
                    {
                        attackTiming = 0;
                        attackPart = 0;
                        if (currentAnimation == PlayerAction.AttackChargeHit)
                        {
                            currentAnimation = PlayerAction.Idle;
                        }
                        attackCharge = false;
                    }
                }
                // Stage 1 ends after 450 ms and stage 2 after 900 ms, each turning into a charge
                // if down and attack are held at that moment. Stage 3 becomes a charge after 600
                // ms with both held, or ends after 1800 ms. At stage 0, holding down with attack
                // starts a charge at once. At 16 ms frames, a single press ends on the 29th frame
                // (464 > 450).
                switch (attackPart)
                {
                    case 0:
                        if (toggleDown && isAttackDown)
                        {
                            attackCharge = true;
                        }
                        break;
                    case 1:
                        if (attackTiming > 450 && !attackCharge)
                        {
                            if (toggleDown && isAttackDown)
                            {
                                attackCharge = true;
                                isAttackPointToggle = false;
                            }
                            attackPart = 0;
                            attackTiming = 0;
                        }
                        break;
                    case 2:
                        if (attackTiming > 900)
                        {
                            if (toggleDown && isAttackDown)
                            {
                                attackCharge = true;
                                isAttackPointToggle = false;
                            }
                            attackPart = 0;
                            attackTiming = 0;
                        }
                        break;
                    case 3:
                        if (attackTiming > 600 && toggleDown && isAttackDown)
                        {
                            attackCharge = true;
                            isAttackPointToggle = false;
                            attackPart = 0;
                            attackTiming = 0;
                        }
                        else if (attackTiming > 1800)
                        {
                            attackPart = 0;
                            attackTiming = 0;
                        }
                        break;
                }
                // During the first 1000 ms of a combo the player cannot move or turn; the Attack
                // clip is started only when the clock is at 0, at the start of stage 1.
                if (attackPart > 0 && attackTiming < 1000 && !attackCharge)
                {
                    movement = 0;
                    lastDirection = previousDirection;
                    currentAnimation = PlayerAction.Attack;
                    if (attackTiming == 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Attack, _Empty]);
                    }
                }
                else if (attackCharge)
                {
                    // Charging also locks movement and facing. The charge clip and overlay slot 2
                    // start on the frame the charge begins; the charged-hit clip and slot 4 start
                    // on the frame it fires.
                    if (attackPart == 0)
                    {
                        movement = 0;
                        lastDirection = previousDirection;
                        currentAnimation = PlayerAction.AttackCharge;
                        if (attackTiming == 0)
                        {
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackCharge, _Empty]);
                            overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 2]);
                            currentOverlay = PlayerOverlay.Charge1;
                        }
                    }
                    else if (attackPart == 1)
                    {
                        movement = 0;
                        lastDirection = previousDirection;
                        currentAnimation = PlayerAction.AttackChargeHit;
                        if (attackTiming == 0)
                        {
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackChargeHit, _Empty]);
                            overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 4]);
                            currentOverlay = PlayerOverlay.Charge3;
                        }
                    }
                }

                // Hit windows on the shared clock: stage 1 from 60 to 450 ms, stage 2 from 510 to
                // 900, and stage 3 from 1020 to 1800, each only if the combo reached that stage;
                // the charged hit uses 60 to 600. isAttackPoint holds 1, 2, 3 or 4 on a window's
                // first frame and 0 otherwise; at 16 ms frames stage 1's window opens at 64 ms.
                if (!attackCharge)
                {
                    if (attackTiming == 0)
                    {
                        isAttackPointToggle = false;
                        isAttackPoint = 0;
                    }
                    // Overlay slot 5 is requested on every frame before 450 ms, slot 6 from 450 to
                    // 510 and slot 7 from 900 to 1020, whatever stage was reached; the two gaps
                    // also clear the toggle so the next window can fire.
                    if (attackTiming > 0 && attackTiming < 450)
                    {
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 5]);
                    }
                    if (attackTiming >= 60 && attackTiming < 450 && attackPart >= 1)
                    {
                        if (!isAttackPointToggle)
                        {
                            isAttackPointToggle = true;
                            isAttackPoint = 1;
                        }
                        else
                        {
                            isAttackPoint = 0;
                        }
                    }
                    if ((attackTiming >= 450 && attackTiming < 510))
                    {
                        isAttackPointToggle = false;
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 6]);
                    }
                    if ((attackTiming >= 510 && attackTiming < 900) && attackPart >= 2)
                    {
                        if (!isAttackPointToggle)
                        {
                            isAttackPointToggle = true;
                            isAttackPoint = 2;
                        }
                        else
                        {
                            isAttackPoint = 0;
                        }
                    }
                    if ((attackTiming >= 900 && attackTiming < 1020))
                    {
                        isAttackPointToggle = false;
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 7]);
                    }
                    if ((attackTiming >= 1020 && attackTiming < 1800) && attackPart >= 3)
                    {
                        if (!isAttackPointToggle)
                        {
                            isAttackPointToggle = true;
                            isAttackPoint = 3;
                        }
                        else
                        {
                            isAttackPoint = 0;
                        }
                    }
                }
                else if (attackPart == 1)
                {
                    if (attackTiming == 0)
                    {
                        isAttackPointToggle = false;
                        isAttackPoint = 0;
                    }
                    if ((attackTiming >= 60 && attackTiming < 600))
                    {
                        if (!isAttackPointToggle)
                        {
                            isAttackPointToggle = true;
                            isAttackPoint = 4;
                        }
                        else
                        {
                            isAttackPoint = 0;
                        }
                    }
                }
            }
            #endregion

            float elapsed = (float)(gameTime.ElapsedGameTime.TotalSeconds);

            // The floor colour is sampled before this step's move, so the slide and high-jump
            // choices reflect where the player stood at its start.
            if (level.GetCollision((int)gridPos.X, (int)gridPos.Y + 1) != TileCollision.Passable)
            {
                ColourGroundState = level.GetColourType((int)gridPos.X, (int)gridPos.Y + 1);
            }
            else
            {
                ColourGroundState = ColourType.Null;
            }

            // Kept so the stall checks after collision can tell whether each axis moved.
            previousPosition = Position;

            // Wall-jump push: with the wall on the left (positive isOnWall), movement is forced to
            // 1 and leftward speed is removed, and isOnWall counts down until it drops below 0.
            // From 200 at 16 ms frames the push lasts 13 frames and ends at -8. The negative
            // branch mirrors this.
            if (isWallJump && isOnWall > 0)
            {
                if (velocity.X < 0)
                {
                    velocity.X = 0;
                }
                movement = 1;
                isOnWall -= gameTime.ElapsedGameTime.Milliseconds;
                if (isOnWall < 0)
                {
                    isOnWall = 0;
                    isWallJump = false;
                }
            }
            else if (isWallJump && isOnWall < 0)
            {
                if (velocity.X > 0)
                {
                    velocity.X = 0;
                }
                movement = -1;
                isOnWall += gameTime.ElapsedGameTime.Milliseconds;
                if (isOnWall > 0)
                {
                    isOnWall = 0;
                    isWallJump = false;
                }
            }

            // Climbing must be re-established every frame by the check below.
            isClimb = false;

            // Climb check, using the previous collision pass. It applies only while isOnWall still
            // holds its fresh value and the sprite faces the wall: +200 with the sprite flipped,
            // or -200 unflipped. flip is set in Draw from horizontal velocity.
            if (isTouchWall)
            {
                if (isOnWall == MaxWallJumpTime && flip == SpriteEffects.FlipHorizontally)
                {
                    // Only a coloured cell updates wallcolour, so a Null cell keeps the colour
                    // seen last.
                    if (level.GetColourType(GridPosX - 1, GridPosY) != ColourType.Null)
                    {
                        wallcolour = level.GetColourType(GridPosX - 1, GridPosY);
                    }

                    // Same colour as the player: climb, with the high jump turned off. Down slides
                    // with the cling clip but records WallDown, which makes Draw spawn wall dust;
                    // up climbs with the WallUp clip; with no input the player clings in place.
                    if (wallcolour == ColourSelf)
                    {
                        isHighJump = false;
                        isClimb = true;
                        if (toggleDown)
                        {
                            movementY = 1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallCling, _Empty]);
                            currentAnimation = PlayerAction.WallDown;
                            isWallrunOv = false;
                        }
                        else if (toggleUp)
                        {
                            movementY = -1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallUp, _Empty]);
                            currentAnimation = PlayerAction.WallUp;
                            if (!isWallrunOv)
                            {
                                isWallrunOv = true;
                            }
                        }
                        else
                        {
                            movementY = 0;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallCling, _Empty]);
                            currentAnimation = PlayerAction.WallCling;
                            isWallrunOv = false;
                        }
                    }
                    else
                    {
                        isWallrunOv = false;
                        // A wall of the opposite colour allows a high jump while airborne but not
                        // on the ground.
                        if (((level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Red
                                && ColourSelf == ColourType.Blue)
                            || (level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Blue
                                && ColourSelf == ColourType.Red)))
                        {
                            if (!isOnGround)
                            {
                                isHighJump = true;
                            }
                            else
                            {
                                isHighJump = false;
                            }
                        }
                        else
                        {
                            isHighJump = false;
                        }
                    }
                }
                else if (isOnWall == -MaxWallJumpTime && flip == SpriteEffects.None)
                {
                    // Mirror of the left-wall case for a wall on the right, sampled from the cell
                    // to the right.
                    if (level.GetColourType(GridPosX + 1, GridPosY) != ColourType.Null)
                    {
                        wallcolour = level.GetColourType(GridPosX + 1, GridPosY);
                    }

                    if (wallcolour == ColourSelf)
                    {
                        isHighJump = false;
                        isClimb = true;
                        if (toggleDown)
                        {
                            movementY = 1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallCling, _Empty]);
                            currentAnimation = PlayerAction.WallDown;
                            isWallrunOv = true;
                        }
                        else if (toggleUp)
                        {
                            movementY = -1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallUp, _Empty]);
                            currentAnimation = PlayerAction.WallUp;
                            if (!isWallrunOv)
                            {
                                isWallrunOv = true;
                            }
                        }
                        else
                        {
                            movementY = 0;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallCling, _Empty]);
                            currentAnimation = PlayerAction.WallCling;
                            isWallrunOv = false;
                        }
                    }
                    else
                    {
                        isWallrunOv = false;
                        if (((level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Red
                                && ColourSelf == ColourType.Blue)
                            || (level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Blue
                                && ColourSelf == ColourType.Red)))
                        {
                            if (!isOnGround)
                            {
                                isHighJump = true;
                            }
                            else
                            {
                                isHighJump = false;
                            }
                        }
                        else
                        {
                            isHighJump = false;
                        }
                    }
                }
                else
                {
                    // No fresh contact on the side the sprite faces: climbing and the remembered
                    // wall colour are cleared.
                    isClimb = false;
                    wallcolour = ColourType.Null;
                    isWallrunOv = false;
                }
            }

            // Standing on the ground forgets any wall colour, so DoJump's wall rules do not apply
            // from the floor.
            if (isOnGround)
            {
                wallcolour = ColourType.Null;
            }

            // During the pick or throw pose horizontal motion stops outright.
            if (grabTimer > 0)
            {
                movement = 0;
                velocity.X = 0;
            }

            // Only a Red-under-Blue or Blue-under-Red pairing counts; Neutral or Null floors leave
            // the normal constants in use.
            if ((ColourGroundState == ColourType.Red && ColourSelf == ColourType.Blue)
                || (ColourGroundState == ColourType.Blue && ColourSelf == ColourType.Red))
            {
                toggleSlide = true;
            }
            else
            {
                toggleSlide = false;
            }

            // Speed before this frame's change, used by the limiter below.
            float oldVelocity = velocity.X;

            if (!toggleSlide)
            {
                // Acceleration, then drag: at 60 fps from rest with movement 1, 0 + 533 = 533,
                // times 0.6 gives 320 before the limiter.
                velocity.X += movement * MoveAcceleration * elapsed;

                // Apply pseudo-drag horizontally.
                if (IsOnGround)
                {
                    velocity.X *= GroundDragFactor;
                }
                else
                {
                    velocity.X *= AirDragFactor;
                }

                velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            }
            else
            {
                velocity.X += movement * MoveAcceleration_SameColour * elapsed;

                // Apply pseudo-drag horizontally.
                if (IsOnGround)
                {
                    velocity.X *= GroundDragFactor_SameColour;
                }
                else
                {
                    velocity.X *= AirDragFactor_SameColour;
                }

                velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed_SameColour, MaxMoveSpeed_SameColour);
            }

            // Limits each frame's change in horizontal speed. Moving right, speed may grow at most
            // 25 % a frame, but from below 250 it may jump straight to 250; it may not fall below
            // 75 % of its old value. From rest, 320 becomes 250; the next frame's 470 is cut to
            // 312.5; after letting go, 320 eases to 240, then 180. Leftward speed mirrors this
            // with -250.
            if (velocity.X > 0)
            {
                if (velocity.X > oldVelocity * 1.25F)
                {
                    if (oldVelocity < 250)
                    {
                        velocity.X = 250;
                    }
                    else
                    {
                        velocity.X = oldVelocity * 1.25F;
                    }
                }
                if (velocity.X < oldVelocity * .75F)
                {
                    velocity.X = oldVelocity * .75F;
                }
            }
            else if (velocity.X < 0)
            {
                if (velocity.X < oldVelocity * 1.25F)
                {
                    if (oldVelocity > -250)
                    {
                        velocity.X = -250;
                    }
                    else
                    {
                        velocity.X = oldVelocity * 1.25F;
                    }
                }
                if (velocity.X > oldVelocity * .75F)
                {
                    velocity.X = oldVelocity * .75F;
                }
            }

            // Gravity adds about 58 per frame at 60 fps, clamped to ±1000. While climbing, input
            // pushes with 1.5 times the run acceleration under ground drag: one frame up from rest
            // gives -800 × 0.6 = -480, the steady value of 1200 exceeds the clamp so climbing
            // settles at 1000, and with no input the speed shrinks by 40 % a frame.
            if (isClimb == false)
            {
                velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -MaxFallSpeed, MaxFallSpeed);
            }
            else
            {
                velocity.Y += movementY * MoveAcceleration * elapsed * 1.5F;
                velocity.Y *= GroundDragFactor;
                velocity.Y = MathHelper.Clamp(velocity.Y, -MaxFallSpeed, MaxFallSpeed);
            }

            // DoJump runs after gravity and may replace the vertical speed outright.
            velocity.Y = DoJump(velocity.Y, gameTime);

            // Apply velocity.
            Position += velocity * elapsed;
            // Positions stay on whole pixels, so a step under half a pixel leaves the position
            // unchanged and the stall check below zeroes that axis. At 60 fps this catches any
            // speed below about 30 pixels per second, which is how the 75 % limiter finally
            // reaches zero.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // If the player is now colliding with the level, separate them.
            HandleCollisions();

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X)
            {
                // An axis that collision or rounding left where it started has its speed zeroed.
                velocity.X = 0;
            }

            if (Position.Y == previousPosition.Y)
            {
                velocity.Y = 0;
            }
        }

        /// <summary>
        /// Returns the vertical speed for this frame. A jump starts on a fresh press while
        /// grounded, climbing or high-jump eligible, then continues while the button stays held and
        /// jumpTime is inside the window; release or the end of the window resets jumpTime and
        /// isHighJump. Along the way it records whether the press is a wall jump.
        /// </summary>
        private float DoJump(float velocityY, GameTime gameTime)
        {
            // Passed to the particle calls: 1 when facing right.
            int direction = 0;
            if (lastDirection == true)
            {
                direction = 1;
            }

            if (isJumping)
            {
                // Standing on the opposite colour makes a held jump a high jump.
                if ((ColourGroundState == ColourType.Red
                        && ColourSelf == ColourType.Blue)
                    || (ColourGroundState == ColourType.Blue
                        && ColourSelf == ColourType.Red))
                {
                    isHighJump = true;
                }

                // A fresh press on the ground, or any press while the last sampled wall has the
                // player's colour, is an ordinary jump. A fresh press off the ground with wall
                // contact recorded against an opposite-colour wall is a wall jump.
                if ((!wasJumping && IsOnGround) || wallcolour == ColourSelf)
                {
                    isWallJump = false;
                }
                else if (!wasJumping && IsOnWall != 0)
                {
                    if ((wallcolour == ColourType.Red 
                            && ColourSelf == ColourType.Blue) 
                        || (wallcolour == ColourType.Blue
                            && ColourSelf == ColourType.Red))
                    {
                        isWallJump = true;
                    }
                }

                // Once jumpTime is above zero, the jump continues while held, regardless of ground
                // contact.
                if ((!wasJumping && (IsOnGround || isClimb || isHighJump)) || jumpTime > 0.0f)
                {
                    // Effects on the first frame only: a wall jump plays its sound and a particle
                    // offset from the position; a high jump plays the super jump sound, a particle
                    // and the WallJump clip; a normal jump plays the jump sound.
                    if (jumpTime == 0.0f)
                    {
                        if (isWallJump)
                        {
                            walljumpSound.Play();
                            walljumpOvPos = Position;
                            walljumpOvPos.Y -= 149F;
                            walljumpOvPos.X -= 49F;
                            level.spriteManager.addSpriteParticle(overlayWalljump, walljumpOvPos, direction);
                        }
                        else if (isHighJump)
                        {
                            sjumpSound.Play();
                            jumpOvPos = Position;
                            jumpOvPos.Y -= 245F;
                            jumpOvPos.X -= 40F;
                            level.spriteManager.addSpriteParticle(overlayJump, jumpOvPos, direction);
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallJump, 
                                isEmpty], true);
                        }
                        else
                        {
                            jumpSound.Play();
                        }
                    }
                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Jump, _Empty]);
                    currentAnimation = PlayerAction.Jump;
                }
                // Launch curve: speed = JumpLaunchVelocity × (1 - (t / T)^0.14). On the first
                // frame at 60 fps (t = 0.0167), a normal jump has t / T = 0.093, a factor of about
                // 0.28 and a speed near -2830; a high jump has t / T = 0.044, a factor of about
                // 0.35 and a speed near -3540. The factor reaches 0 at t = T.
                if (isHighJump && (0.0f < jumpTime && jumpTime <= MaxHighJumpTime))
                {
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxHighJumpTime, JumpControlPower));
                }
                else if ((0.0f < jumpTime && jumpTime <= MaxJumpTime))
                {
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
                }
                else
                {
                    // Past the window the jump ends, but wasJumping stays true while the button is
                    // held, so holding it does not start another jump.
                    jumpTime = 0.0f;
                    isHighJump = false;
                }
            }
            else
            {
                jumpTime = 0.0f;
                isHighJump = false;
            }
            // Stored for the next frame's press detection.
            wasJumping = isJumping;

            return velocityY;
        }

        /// <summary>
        /// Pushes the body out of every non-passable half-tile cell it overlaps and rebuilds ground
        /// and wall contact. While a gem is carried, it then tests the carry box ahead and either
        /// drops the gem or pushes the player back.
        /// </summary>
        private void HandleCollisions()
        {
            ColourType _ignoreColour;

            // In ghost mode, tiles of the player's own colour are passed to the level as the
            // colour to ignore.
            if (isGhost)
            {
                _ignoreColour = ColourSelf;
            }
            else
            {
                _ignoreColour = ColourType.Null;
            }

            Rectangle bounds = BoundingRectangle;
            int leftTile, rightTile, topTile, bottomTile;

            //left X position in the grid
            leftTile = (int) Math.Floor((float) bounds.Left / ((float)(Tile.Width / 2))) - 1;

            // The scan adds one column on the left and one row above, and the bottom row is
            // computed one pixel lower. With 32-pixel cells, a Bottom of 320 gives ceil(321 / 32)
            // - 1 = 10, the row that starts at the feet.
            rightTile = (int)Math.Ceiling(((float)bounds.Right / ((float)(Tile.Width / 2)))) - 1;

            topTile = (int)Math.Floor((float)(bounds.Top + 1) / ((float)(Tile.Height / 2))) - 1;

            bottomTile = (int)Math.Ceiling(((float)(bounds.Bottom + 1) / ((float)(Tile.Height / 2)))) - 1;

            // Both flags are rebuilt from this pass alone.
            isOnGround = false;
            isTouchWall = false;

            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {

                    TileCollision collision = 
                        Level.GetCollisionColour(grabID, x, y, _ignoreColour);

                    if (collision != TileCollision.Passable)
                    {
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
                        // Cells with no overlap are skipped, except Platform cells, which are
                        // always processed.
                        if (depth != Vector2.Zero || collision == TileCollision.Platform)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // If we crossed the top of a tile, we are on the ground.
                            if (previousBottom <= tileBounds.Top)
                            {
                                // The bottom was at or above this tile's top before the move, so
                                // the tile was reached from above.
                                isOnGround = true;
                            }

                            // Resolve the collision along the shallow axis.
                            if (absDepthY <= absDepthX || collision == TileCollision.Platform)
                            {
                                // Vertical resolution, for overlaps no deeper across than down or
                                // for any platform. Solid, object and spike tiles always push
                                // vertically; a platform pushes only once the player is marked on
                                // ground, so it holds a player arriving from above. The bounds are
                                // recomputed so later cells see the corrected position.
                                if (collision == TileCollision.Impassable
                                    || IsOnGround
                                    || collision == TileCollision.Object
                                    || collision == TileCollision.DeathSpike)
                                {
                                    // Resolve the collision along the Y axis.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);

                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }

                                // Touching a spike calls onHitBy, which starts the helpless
                                // period.
                                if (collision == TileCollision.DeathSpike && onHitBy(null))
                                {
                                    OnKilled(null);
                                }
                            }
                            else if (collision == TileCollision.Impassable || (collision == TileCollision.Object && !(y == bottomTile && IsOnGround)))
                            {
                                if (collision == TileCollision.DeathSpike && onHitBy(null))
                                {
                                    OnKilled(null);
                                }

                                // Resolve the collision along the X axis.
                                Position = new Vector2(Position.X + depth.X, Position.Y);

                                // Horizontal resolution, for deeper vertical overlaps. Solid tiles
                                // always push sideways; objects do too, unless the object is in
                                // the bottom row while the player is on ground. The push direction
                                // records the wall side: +200 when pushed right by a wall on the
                                // left, -200 for the opposite side. Slide state is cleared.
                                if (depth.X > 0)
                                {
                                    isOnWall = MaxWallJumpTime;
                                    isTouchWall = true;
                                }
                                else if (depth.X < 0)
                                {
                                    isOnWall = -MaxWallJumpTime;
                                    isTouchWall = true;
                                }

                                // Perform further collisions with the new bounds.
                                bounds = BoundingRectangle;
                                toggleSlide = false;
                            }
                            else if (collision == TileCollision.DeathSpike && onHitBy(null))
                            {
                                // A spike overlap that neither branch resolves still counts as a
                                // hit.
                                OnKilled(null);
                            }
                        }
                    }
                }
            }

            // Ground contact cancels any wall-jump countdown and climb eligibility.
            if (isOnGround)
            {
                isOnWall = 0;
            }

            // Save the new bounds bottom.
            previousBottom = bounds.Bottom;

            // Carry check for states 2, 3, 7 and 8: the carry box is tested against the level with
            // the held gem's id. Unlike the body pass, the range has no extra column or row.
            if (isGrab == 2 || isGrab == 3 || isGrab == 7 || isGrab == 8)
            {
                bounds = GrabBoundingRectangle;
                leftTile = (int)Math.Floor((float)bounds.Left / ((float)(Tile.Width / 2)));

                rightTile = (int)Math.Ceiling(((float)bounds.Right / ((float)(Tile.Width / 2)))) - 1;

                topTile = (int)Math.Floor((float)bounds.Top / ((float)(Tile.Height / 2)));

                bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / ((float)(Tile.Height / 2)))) - 1;

                bool liftGem = false;

                for (int y = topTile; y <= bottomTile; ++y)
                {
                    for (int x = leftTile; x <= rightTile; ++x)
                    {

                        TileCollision collision =
                        Level.GetCollisionWithoutID(grabID, x, y);

                        if (collision != TileCollision.Passable)
                        {
                            Rectangle tileBounds = Level.GetBounds(x, y);
                            Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
                            if (depth != Vector2.Zero)
                            {
                                float absDepthX = Math.Abs(depth.X);
                                float absDepthY = Math.Abs(depth.Y);

                                // Resolve the collision along the shallow axis.
                                if (absDepthY < absDepthX || collision == TileCollision.Platform)
                                {
                                    // If we crossed the top of a tile, the gem is lifted.
                                    if (previousBottom <= tileBounds.Top)
                                    {
                                        // liftGem stays set for the rest of the scan once any tile
                                        // is crossed from above.
                                        liftGem = true;
                                    }

                                    // A vertical hit deeper than 10 pixels with a solid, object,
                                    // active object or spike tile, or with liftGem set, drops the
                                    // gem. The state becomes 5, every gem with grabID is unfixed,
                                    // the layer returns to empty, grabID becomes -1, and the pass
                                    // ends.
                                    if ((collision == TileCollision.Impassable
                                        || liftGem
                                        || collision == TileCollision.Object
                                        || collision == TileCollision.ActiveObject
                                        || collision == TileCollision.DeathSpike) && absDepthY > 10)
                                    {
                                        // Set All Grabbed Gem's isFixed variable to False
                                        isGrab = 5;
                                        for (int i = 0; i < 200; i++)
                                        {
                                            if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                            {
                                                level._gems[i].isFixed = false;
                                            }
                                        }
                                        isEmpty = _Empty;
                                        grabID = -1;
                                        return;
                                    }
                                }
                                else if (collision == TileCollision.Impassable || collision == TileCollision.Object
                                    || collision == TileCollision.DeathSpike)
                                {
                                    // A sideways hit pushes the player back by the overlap if the
                                    // facing did not change this frame; if the player turned, the
                                    // gem is dropped the same way instead.
                                    if (previousDirection == lastDirection)
                                    {
                                        Position = new Vector2(Position.X + depth.X, Position.Y);
                                    }
                                    else
                                    {
                                        // Set All Grabbed Gem's isFixed variable to False
                                        isGrab = 5;
                                        for (int i = 0; i < 200; i++)
                                        {
                                            if (level._gems[i].isUsed && (level._gems[i].gemID == grabID))
                                            {
                                                level._gems[i].isFixed = false;
                                            }
                                        }
                                        isEmpty = _Empty;
                                        grabID = -1;
                                        return;
                                    }
                                    // Perform further collisions with the new bounds.
                                    bounds = GrabBoundingRectangle;
                                    toggleSlide = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the player has been killed.
        /// </summary>
        /// <param name="killedBy">
        /// The enemy who killed the player. This parameter is null if the player was
        /// not killed by an enemy (fell into a hole).
        /// </param>
        public void OnKilled(Enemy killedBy)
        {
            // A sound plays only on the first call, chosen by whether an enemy was given; every
            // call then marks the player dead and plays the Die clip.
            if (isAlive)
            {
                if (killedBy != null)
                {
                    killedSound.Play();
                }
                else
                {
                    fallSound.Play();
                }
            }
            isAlive = false;
            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Die, _Empty]);
        }

        /// <summary>
        /// Called when this player reaches the level's exit.
        /// </summary>
        public void OnReachedExit()
        {
            // Plays the empty-layer Attack clip for the current colour.
            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Attack, _Empty]);
        }
        #region Drawing

        /// <summary>
        /// Draws the animated player.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Only the sprite itself depends on Split_Armour; the overlay, sound and orb section
            // below runs in every control state.
            if (level.controlState == ControlState.Split_Armour)
            {
                // Flip the sprite to face the way we are moving.
                if (Velocity.X < 0)
                {
                    // Facing follows horizontal velocity, and at zero speed the previous flip is
                    // kept; ApplyPhysics reads this flip on the next frame's climb check.
                    flip = SpriteEffects.FlipHorizontally;
                }
                else if (Velocity.X > 0)
                {
                    flip = SpriteEffects.None;
                }

                // Draw that sprite.
                if (isGhost)
                {
                    // Ghost mode passes 128 as an extra argument to the draw call.
                    sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip, 128);
                }
                else
                {
                    sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
                }
            }

            #region overlayStoffmen
            // When no time has elapsed, the sounds below are skipped but particles are still
            // added.
            bool noTime = false;

            if (gameTime.ElapsedGameTime.TotalMilliseconds == 0)
                noTime = true;

            int flipVal = 0;

            // Footstep events on frames 1, 5, 9, 13 and 17 of the run or wall-up clip. Climbing up
            // adds a wall-run particle and sound; running on an opposite-colour floor adds a run
            // particle and the same sound; ordinary running plays a footstep. The particle's flip
            // value is 1 when facing right on the wall and when facing left on the run.
            if (currentAnimation == PlayerAction.Run || currentAnimation == PlayerAction.WallUp)
            {
                if ((sprite.FrameIndex == 1 || sprite.FrameIndex == 5 ||
                    sprite.FrameIndex == 9 || sprite.FrameIndex == 13 ||
                    sprite.FrameIndex == 17))
                {
                    if (currentAnimation == PlayerAction.WallUp)
                    {
                        wallrunOvPos = Position;
                        wallrunOvPos.X -= 49F;

                        if (lastDirection)
                        {
                            flipVal = 1;
                        }

                        level.spriteManager.addSpriteParticle(overlayWallrun, wallrunOvPos, flipVal);
                        
                        if (!noTime)
                        {
                            wallrunSound.Play();
                        }
                    }
                    else if (currentAnimation == PlayerAction.Run
                        && toggleSlide)
                    {
                        runOvPos = Position;
                        runOvPos.Y -= 145F;
                        runOvPos.X -= 100F;
                        if (!lastDirection)
                        {
                            flipVal = 1;
                        }
                        level.spriteManager.addSpriteParticle(overlayRun, runOvPos, flipVal);

                        if (!noTime)
                        {
                            wallrunSound.Play();
                        }
                    }
                    else if (!noTime)
                    {
                        runSound.Play();
                    }
                }
            }
            // Wall dust while sliding down: walldustTimer counts Draw calls, and a particle is
            // added on every fifth. Resetting it to 3 when not sliding makes the first particle
            // appear on the second call after the slide starts (3 becomes 4, then 5 is above 4).
            if (currentAnimation == PlayerAction.WallDown)
            {
                walldustTimer++;

                if (walldustTimer > 4)
                {
                    walldustTimer = 0;

                    wallrunOvPos = Position;
                    wallrunOvPos.Y -= 200F;
                    wallrunOvPos.X -= 49F;

                    if (lastDirection)
                    {
                        flipVal = 1;
                    }
                    level.spriteManager.addSpriteParticle(overlayWalldust, wallrunOvPos, flipVal);
                }
            }
            else
            {
                walldustTimer = 3;
            }
            // The punch sound plays on frames 1, 18 and 30 of the combo clip.
            if (currentAnimation == PlayerAction.Attack)
            {
                if (sprite.FrameIndex == 1 || sprite.FrameIndex == 18 || sprite.FrameIndex == 30)
                {
                    attack01Sound.Play();
                }
            }
            // Charge sounds follow the clip: a start sound on frame 1, the loop from frame 20, and
            // on the charged hit's first frame the loop stops and charge03Sound plays.
            if (currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex == 1)
            {
                charge01Sound.Play();
            }
            if (currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex == 20)
            {
                charge02SoundLoop.Play();
            }
            if (currentAnimation == PlayerAction.AttackChargeHit && sprite.FrameIndex == 1)
            {
                charge02SoundLoop.Stop();
                charge03Sound.Play();
            }
            Vector2 loc = new Vector2(0, 0);
            // The effect overlay is drawn at the body for ghost mode and the first charge stage,
            // and 20 pixels behind the facing and 8 down for the second stage. It is drawn 180
            // pixels ahead and 10 up for the charged hit and 150 ahead for combo attacks; those
            // last two pass an extra argument of 225.
            if (isGhost)
            {
                overlayFront01.Draw(gameTime, spriteBatch, Position + level.drawTranslate,
                        flip);
            }
            else if (currentAnimation == PlayerAction.AttackCharge)
            {
                if (currentOverlay == PlayerOverlay.Charge1)
                {
                    overlayFront01.Draw(gameTime, spriteBatch, Position + level.drawTranslate,
                        flip);
                }
                if (currentOverlay == PlayerOverlay.Charge2)
                {
                    if (lastDirection == true)
                    {
                        loc = new Vector2(-20F, 8F);
                    }
                    else
                    {
                        loc = new Vector2(20F, 8F);
                    }
                    overlayFront01.Draw(gameTime, spriteBatch, Position + loc + level.drawTranslate,
                        flip);
                }
            }
            else if (currentAnimation == PlayerAction.AttackChargeHit)
            {
                if (lastDirection == true)
                {
                    loc = new Vector2(180F, -10F);
                }
                else
                {
                    loc = new Vector2(-180F, -10F);
                }
                overlayFront01.Draw(gameTime, spriteBatch, Position + loc + level.drawTranslate,
                    flip, 225);
            }
            else if (currentAnimation == PlayerAction.Attack)
            {
                if (lastDirection == true)
                {
                    loc = new Vector2(150F, -10F);
                }
                else
                {
                    loc = new Vector2(-150F, -10F);
                }
                overlayFront01.Draw(gameTime, spriteBatch, Position + loc + level.drawTranslate,
                    flip, 225);
            }
            // ChangeOrbOverlay is drawn 100 pixels below the position; when its Draw returns
            // false, its frame index is set to -1.
            loc = new Vector2(0, 100);
            if (!ChangeOrbOverlay.Draw(gameTime, spriteBatch, Position + loc + level.drawTranslate,
                225))
            {
                ChangeOrbOverlay.FrameIndex = -1;
            }
            // Change-orb flight: changeOrbLoc moves toward the player by 3 pixels per millisecond,
            // split between the axes in proportion to each axis's share of the Manhattan distance.
            // An orb 300 pixels to the left at the same height moves 300 / 300 × 16 × 3 = 48
            // pixels in a 16 ms frame. In ghost mode the orb instead sits 40 pixels above the
            // position.
            if (isChangeOrb != 0 || isGhost)
            {
                long xDif = (long)(Math.Abs(changeOrbLoc.X - Position.X));
                long yDif = (long)(Math.Abs(changeOrbLoc.Y - Position.Y));
                Vector2 changeSpot = changeOrbLoc;
                // When the whole-pixel distances on both axes add up to 0, the flight is marked
                // finished.
                if (xDif + yDif == 0 && !isGhost)
                {
                    isChangeOrb = 0;
                }
                else if (!isGhost)
                {
                    changeSpot.X = changeOrbLoc.X + ((Position.X - changeOrbLoc.X) / (xDif + yDif)) * (gameTime.ElapsedGameTime.Milliseconds) * 3F;
                    changeSpot.Y = changeOrbLoc.Y + ((Position.Y - changeOrbLoc.Y) / (xDif + yDif)) * (gameTime.ElapsedGameTime.Milliseconds) * 3F;
                }
                else
                {
                    changeOrbLoc = Position + new Vector2(0, -40);
                }
                // The orb keeps flying and is drawn in three cases: its old and new spots lie on
                // the same side of the player on at least one axis, isChangeOrb is still counting
                // down from 5 to 1 (four frames), or ghost mode is on. Otherwise it has reached or
                // passed the player, so the flight ends and the colour's change-orb particle is
                // added.
                if ((changeSpot.X > Position.X && changeOrbLoc.X > Position.X)
                    || (changeSpot.X < Position.X && changeOrbLoc.X < Position.X)
                    || (changeSpot.Y > Position.Y && changeOrbLoc.Y > Position.Y)
                    || (changeSpot.Y < Position.Y && changeOrbLoc.Y < Position.Y)
                    || isChangeOrb > 1
                    || isGhost)
                {
                    if (isChangeOrb > 1)
                    {
                        isChangeOrb -= 1;
                    }

                    ControlOrbOverlay.Draw(gameTime, spriteBatch, changeOrbLoc + level.drawTranslate,
                        SpriteEffects.None);
                    
                    changeOrbLoc = changeSpot;
                }
                else
                {
                    isChangeOrb = 0;

                    if (ColourSelf == ColourType.Red)
                    {
                        level.spriteManager.addSpriteParticle(overlayChangeOrbRed, position);
                    }
                    else
                    {
                        level.spriteManager.addSpriteParticle(overlayChangeOrbBlue, position);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Starts a change-orb flight from orbLoc. A swappause of 250 ms and a non-zero isChangeOrb
        /// both close GetInput's gated input until the orb arrives and the pause clears. The value
        /// 5 guarantees four frames of drawing, and the control orb animation from slot 9 starts.
        /// </summary>
        public override void setChangeOrb(Vector2 orbLoc)
        {
            swappause = 250;
            isChangeOrb = 5;
            changeOrbLoc = orbLoc;

            ControlOrbOverlay.PlayAnimation(overlayArray[(int)ColourSelf, 9]);
        }
        #endregion
    }
}

/*
 * Drives one controllable character in a two-colour platformer. Each Update reads gamepad or
 * keyboard input in GetInput, then ApplyPhysics runs the attack combo, wall climbing, DoJump and
 * HandleCollisions, and finally the body animation is picked from a colour × action × empty/full
 * table. The player's own colour (ColourSelf) is compared with the floor tile, the wall tile and a
 * carried gem: opposite colours give faster acceleration and high jumps, and a wall of the same
 * colour can be climbed. Picking up, carrying, throwing and placing a gem run through the integer
 * state isGrab, which GetInput, hitBlock and HandleCollisions all advance, always acting on
 * Level.Gems[Level.TargetGem]. LoadContent must run before Reset, Update or Draw, since they all
 * read the tables it builds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Duality
{
    /// <summary>
    /// Keeps its own copies of level and playerNum and does all of its own loading, input, physics
    /// and drawing; the base Player only receives the level, start position and number through the
    /// constructor.
    /// </summary>
    class PlayerOne : Player
    {
        // State Empty/Full
        const int _Empty = 0;

        const int _Full = 1;

        // Movement constants
        const float MoveAcceleration = 16000.0f;
        /// <summary>
        /// Horizontal speed follows v = (v + movement × acceleration × elapsed) × drag, then a
        /// clamp to ±MaxMoveSpeed. At 60 Hz with full input, MoveAcceleration adds about 267 per
        /// frame and the 0.6 drag settles where v = 0.6 × (v + 267), about 400 pixels per second.
        /// The slide acceleration of 40000 adds about 667 per frame and settles at 1000, exactly
        /// the clamp.
        /// </summary>
        const float MaxMoveSpeed = 1000.0f;
        /// <summary>
        /// Drag multiplies horizontal velocity once per frame after acceleration; ground and air
        /// use the same 0.6, so with these values being airborne does not change horizontal
        /// handling.
        /// </summary>
        const float GroundDragFactor = 0.6f;
        const float AirDragFactor = 0.6f;

        // Jump constants
        const float MaxJumpTime = 0.18f;
        /// <summary>
        /// While a jump is under way DoJump replaces vertical velocity with JumpLaunchVelocity × (1
        /// − (jumpTime / MaxJumpTime)^JumpControlPower); negative is upward. After one 60 Hz frame
        /// (jumpTime ≈ 0.0167) the ratio is about 0.093, its 0.14 power about 0.72, giving about
        /// −1400. At 0.09 s it is about −460, and at 0.18 s the push reaches zero.
        /// </summary>
        const float JumpLaunchVelocity = -5000.0f;
        /// <summary>
        /// Gravity adds 3500 × elapsed each frame when not climbing, about 58 at 60 Hz, so from
        /// rest the fall speed reaches the 1000 cap after about 18 frames unless a jump overrides
        /// it.
        /// </summary>
        const float GravityAcceleration = 3500.0f;
        const float MaxFallSpeed = 1000.0f;
        const float JumpControlPower = 0.14f;

        // Movement constants on other colour
        const float MoveAcceleration_SameColour = 40000.0f;
        const float MaxMoveSpeed_SameColour = 1000.0f;
        const float GroundDragFactor_SameColour = 0.6f;
        const float AirDragFactor_SameColour = 0.6f;

        /// <summary>
        /// High jumps use the same curve stretched over 0.38 s, so the upward push lasts more than
        /// twice as long; at jumpTime 0.0167 the ratio is about 0.044 and the launch velocity about
        /// −1770.
        /// </summary>
        const float MaxHighJumpTime = 0.38f;
        /// <summary>
        /// Written by HandleCollisions into isOnWall on a side contact: +200 when pushed right off
        /// a wall on the left, −200 when pushed left off a wall on the right. ApplyPhysics tests
        /// for exactly ±200 to recognise a fresh wall touch, and during a wall jump counts the
        /// value toward zero in milliseconds.
        /// </summary>
        const int MaxWallJumpTime = 200;

        // Input configuration
        const float MoveStickScale = 1.0f;
        const Buttons JumpButton = Buttons.A;
        const Buttons LiftButton = Buttons.B;
        const Buttons HideButton = Buttons.Y;
        const Buttons AttackButton = Buttons.X;

        // Animation
        Animation idleAnimation;
        Animation runAnimation;
        Animation jumpAnimation;
        Animation celebrateAnimation_Red;
        Animation celebrateAnimation_Blue;
        Animation dieAnimation;
        /// <summary>
        /// Set in Draw from the sign of Velocity.X and kept when the velocity is zero. ApplyPhysics
        /// reads it to decide which side a wall contact belongs to, so physics sees the facing from
        /// the previous drawn frame.
        /// </summary>
        SpriteEffects flip;
        /// <summary>
        /// Main body animation player. BoundingRectangle and both grab rectangles subtract its
        /// Origin from Position, so collision boxes are anchored through it.
        /// </summary>
        AnimationPlayer sprite;


        Animation idleAnimation_Red;
        Animation runAnimation_Red;
        Animation jumpAnimation_Red;
        Animation idleFullAnimation_Red;
        Animation runFullAnimation_Red;
        Animation jumpFullAnimation_Red;
        Animation attackAnimation_Red;
        Animation attackcharge0Animation_Red;
        Animation attackcharge1Animation_Red;
        Animation pickgroundAnimation_Red;
        Animation pickairAnimation_Red;
        Animation throwgroundAnimation_Red;
        Animation throwairAnimation_Red;
        Animation wallupAnimation_Red;
        Animation walldownAnimation_Red;
        Animation walljumpAnimation_Red;
        Animation hitheavy0Animation_Red;
        Animation hitheavy1Animation_Red;

        // Blue Animation
        Animation idleAnimation_Blue;
        Animation runAnimation_Blue;
        Animation jumpAnimation_Blue;
        Animation idleFullAnimation_Blue;
        Animation runFullAnimation_Blue;
        Animation jumpFullAnimation_Blue;
        Animation attackAnimation_Blue;
        Animation attackcharge0Animation_Blue;
        Animation attackcharge1Animation_Blue;
        Animation pickgroundAnimation_Blue;
        Animation pickairAnimation_Blue;
        Animation throwgroundAnimation_Blue;
        Animation throwairAnimation_Blue;
        Animation wallupAnimation_Blue;
        Animation walldownAnimation_Blue;
        Animation walljumpAnimation_Blue;
        Animation hitheavy0Animation_Blue;
        Animation hitheavy1Animation_Blue;

        // Overlay
        Animation ghostOverlay_Red;
        Animation Charge1Overlay_Red;
        Animation Charge2Overlay_Red;
        Animation Charge3Overlay_Red;
        Animation Attack1Overlay_Red;
        Animation Attack2Overlay_Red;
        Animation Attack3Overlay_Red;

        // Blue Overlay
        Animation ghostOverlay_Blue;
        Animation Charge1Overlay_Blue;
        Animation Charge2Overlay_Blue;
        Animation Charge3Overlay_Blue;
        Animation Attack1Overlay_Blue;
        Animation Attack2Overlay_Blue;
        Animation Attack3Overlay_Blue;

        // JumpOverlay
        Animation jumpOverlay;
        AnimationPlayer overlayJump;
        /// <summary>
        /// Dust effects are drawn at a stored world position rather than following the player; each
        /// stored position starts at (−1, −1).
        /// </summary>
        Vector2 jumpOvPos = new Vector2(-1, -1);

        // WallJumpOverlay
        Animation walljumpOverlay;
        AnimationPlayer overlayWalljump;
        Vector2 walljumpOvPos = new Vector2(-1, -1);

        // RunOverlay
        Animation runOverlay;
        AnimationPlayer overlayRun;
        /// <summary>
        /// Set in Draw to the player's position on the frames that play a step sound while sliding
        /// on an opposite-colour floor, after which the run dust restarts there.
        /// </summary>
        Vector2 runOvPos = new Vector2(-1, -1);
        bool isRunOv = false;

        // WallRunOverlay
        Animation wallrunOverlay;
        AnimationPlayer overlayWallrun;
        Vector2 wallrunOvPos = new Vector2(-1, -1);
        /// <summary>
        /// True while a climb-up is in progress, so overlayWallrun.isFlip is set only when the
        /// climb starts; cleared when the player clings, climbs down or the wall check fails.
        /// </summary>
        bool isWallrunOv = false;

        // GlowOverlay
        Animation glowOverlay;
        /// <summary>
        /// Records which effect overlayFront01 was last given; Draw reads Charge1 and Charge2 to
        /// decide whether and where to draw the charge effect.
        /// </summary>
        PlayerOverlay currentOverlay = PlayerOverlay.None;


        // Overlay Animation
        AnimationPlayer overlayFront01;
        /// <summary>
        /// Only the idle, run, jump, heavy-hit and gem pick/throw rows get a full-sheet entry in
        /// LoadContent; the wall and attack rows are filled only at the empty index, which is why
        /// their lookups always pass _Empty.
        /// </summary>
        Animation[,,] animArray; // First Dimention Color Type Red=1 or Blue=2, Second Dimention Index of animation (defined at PlayerAction.cs), Third Dimention Empty=0;Full=1
        Animation[,] overlayArray; // First Dimention Color Type Red=1 or Blue=2, Second Dimention Index of animation (defined at PlayerOverlayState.cs), 1 = ghostOverlay, 2 = ChargeOverlay1, 3 = ChargeOverlay2, 4 = ChargeOverlay3, 5 = Attack01Overlay, 6 = Attack02Overlay, 7 = Attack03Overlay

        //Animation before state animation
        Animation lastAnim;

        //Flag Check (Empty or full)
        public int isEmpty = _Empty;

        // Grab Animation count down
        int grabTimer = 0;

        // Player Current Animation
        public PlayerAction currentAnimation = PlayerAction.Idle;

        // Sounds
        SoundEffect killedSound;

        SoundEffect jumpSound;

        SoundEffect runSound;

        SoundEffect charge01Sound;
        SoundEffect charge02Sound;
        /// <summary>
        /// Looping instance of the charge-middle sound. Draw starts it at frame 20 of the charge
        /// sheet; it repeats until Draw stops it on the first frame of the charged hit, or
        /// ApplyPhysics stops it when a short charge is released.
        /// </summary>
        SoundEffectInstance charge02SoundLoop;
        SoundEffect charge03Sound;
        SoundEffect attack01Sound;
        SoundEffect fallSound;
        SoundEffect colourSound;
        SoundEffect ghostSound;
        /// <summary>
        /// Looping ghost sound, started on every frame the ghost input is held and stopped by
        /// GetInput once the player's grid cell is passable.
        /// </summary>
        SoundEffectInstance ghostSoundLoop;
        SoundEffect sjumpSound;

        SoundEffect walljumpSound, wallrunSound;

        SoundEffect throwSound;

        Level level;

        // Indecator Player's State
        bool isAlive;

        // Is in Ghost Mode ?
        bool isGhost;

        // Position and Previous Position of Player
        Vector2 position;
        /// <summary>
        /// Position at the start of the frame's integration; after collisions, any axis that ends
        /// unchanged has its velocity set to zero.
        /// </summary>
        Vector2 previousPosition;

        // Direction of Player State Before and After
        bool previousDirection;
        /// <summary>
        /// Body bottom after the last collision pass. A tile counts as ground only if this was at
        /// or above the tile's top, so touching a tile from the side or below never sets
        /// isOnGround.
        /// </summary>
        float previousBottom;

        // Player Colour
        ColourType ColourGroundState = ColourType.Neutral;
        /// <summary>
        /// Toggled between Red and Blue by the swap input; it is the first index into both
        /// animation tables and is compared with floor, wall and gem colours.
        /// </summary>
        public ColourType ColourSelf = ColourType.Red;

        Vector2 velocity;

        /// <summary>
        /// Body hitbox inside the sprite frame, set in LoadContent to (31, 19, 40, 76).
        /// </summary>
        Rectangle localBounds;

        public Level Level
        {
            get { return level; }
        }

        public bool IsAlive
        {
            get { return isAlive; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        /// <summary>
        /// Reads the same flag HandleCollisions rebuilds; inside the collision loop it already
        /// reflects tiles handled earlier in that pass.
        /// </summary>
        public bool IsOnGround
        {
            get { return isOnGround; }
        }

        /// <summary>
        /// A signed number, not a flag: positive means a wall on the left, negative a wall on the
        /// right, zero no contact; see MaxWallJumpTime.
        /// </summary>
        public int IsOnWall
        {
            get { return isOnWall; }
        }

        // Direction for player animation
        public bool lastDirection = true;


        // Indecators ** TEST **
        bool isHighJump = false;
        /// <summary>
        /// Cleared at the start of every HandleCollisions call, so it only reflects tiles touched
        /// in the latest pass.
        /// </summary>
        private bool isOnGround = false;
        /// <summary>
        /// Milliseconds of forced push-away left in a wall jump, with the sign giving the wall
        /// side; set to zero whenever the player stands on ground.
        /// </summary>
        private int isOnWall = 0;
        private bool isWallJump = false;
        /// <summary>
        /// Set only when a side collision moved the player in the last pass; it gates the climb and
        /// high-jump checks in ApplyPhysics.
        /// </summary>
        private bool isTouchWall = false;

        // Movement in X
        private float movement = 0.0f;
        // Movement in Y
        private float movementY = 0.0f;

        // is in jump?
        private bool isJumping;
        /// <summary>
        /// Last frame's jump input. A jump only starts on a press edge (isJumping true while
        /// wasJumping is false), so holding the button after the apex does not jump again.
        /// </summary>
        private bool wasJumping;
        /// <summary>
        /// Seconds since the current jump began, or 0 when none is under way; any positive value
        /// keeps the jump going while the button stays held.
        /// </summary>
        private float jumpTime;

        // is in cilmb (wall) ?
        private bool isClimb = false;

        // Movement bounder Left Right Top
        int boundLeft, boundRight, boundTop;
        /// <summary>
        /// Filled in LoadContent from the hitbox as 31, −31 and 19 and copied into boundLeft,
        /// boundRight and boundTop.
        /// </summary>
        int realLeft, realRight, realTop;

        /// <summary>
        /// World-space body box: Position minus the sprite origin, rounded to whole pixels, plus
        /// the local hitbox offset. For example, with Position − Origin = (449, 200) the box is
        /// left 480, top 219, 40 wide and 76 high.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X;
                int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        /// <summary>
        /// Box in front of the body where a carried gem sits: one tile high at foot level, trimmed
        /// 3 pixels at top and bottom (height Tile.Height − 6). Facing right it starts at the
        /// body's right edge and is Tile.Width wide; facing left it starts Tile.Width left of the
        /// body and is localBounds.Width wide. HandleCollisions tests it while a gem is carried.
        /// </summary>
        public Rectangle GrabBoundingRectangle
        {
            get
            {
                if (lastDirection)
                {
                    int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X + localBounds.Width;
                    int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 3, Tile.Width, Tile.Height - 6);
                }
                else
                {
                    int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X - Tile.Width;
                    int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 3, localBounds.Width, Tile.Height - 6);
                }
            }
        }

        /// <summary>
        /// A 10 × 10 probe placed 10 pixels below the top of the foot-level tile band, at the
        /// body's right edge when facing right or 5 pixels left of its left edge when facing left.
        /// </summary>
        public Rectangle GrabHitBoundingRectangle
        {
            get
            {
                if (lastDirection)
                {
                    int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X + localBounds.Width;
                    int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 10, 10, 10);
                }
                else
                {
                    int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X - 5;
                    int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;
                    return new Rectangle(left, top + 10, 10, 10);
                }
            }
        }

        /// <summary>
        /// Edge latch for the colour swap: set when a swap happens and cleared only when the swap
        /// input is released, so holding the input swaps once.
        /// </summary>
        bool toggleColor = false;
        /// <summary>
        /// Held up/down flags from GetInput used for wall climbing; down wins when both are held.
        /// </summary>
        bool toggleDown = false;
        bool toggleUp = false;
        /// <summary>
        /// While positive, ApplyPhysics pins vertical velocity to zero and lowers this by one per
        /// call.
        /// </summary>
        int swappause = 0;

        /// <summary>
        /// True when the floor under the player's centre is the opposite colour; it selects the
        /// higher acceleration, is cleared by any side collision or by standing still, and makes
        /// Draw spawn run dust.
        /// </summary>
        bool toggleSlide = false;

        // Constructors
        public PlayerOne(Level level, Vector2 position, int num) : base(level, position, num)
        {
            // −1 means no gem is carried. It is passed with every tile query in this class, and
            // DoJump checks the target gem's colour only when it is not −1.
            grabID = -1;
            this.level = level;
            playerNum = num;

            isOnGround = false;
            isOnWall = 0;
            isWallJump = false;

            ColourGroundState = ColourType.Neutral;
            ColourSelf = ColourType.Red;


            // Initialize Indecators
            toggleColor = false;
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

            movementY = 0.0f;

            wallcolour = ColourType.Null;

            isRunOv = false;
            isWallrunOv = false;

            // Load Content (Sprites Sound)
            LoadContent();

            isEmpty = _Empty;
            // Reset has to follow LoadContent, because it indexes animArray and plays on sprite,
            // and animArray only exists once LoadContent has built it.
            Reset(position);
        }

        /// <summary>
        /// Loads every texture and sound from Level.Content, builds both lookup tables and the
        /// hitbox, and clears isGrab, pastGrab and lastDirection. It must run before Reset, Update
        /// or Draw; calling it again reloads everything.
        /// </summary>
        public void LoadContent()
        {

            idleAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Idle"), 0.1f, true);

            celebrateAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackstring_empty_red_61"), 0.1f, false);
            celebrateAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackstring_empty_blue_61"), 0.1f, false);

            dieAnimation = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/Die"), 0.1f, false);

            // The coloured body sheets all pass 102 and 100 as the last two arguments except the
            // two walldown sheets, which pass 100 and 100; the hitbox below is centred in a width
            // of 102.
            idleAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/idle_empty_red_41"), 0.03f, true, 102, 100);
            runAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/run_empty_red_21"), 0.03f, true, 102, 100);
            jumpAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/jump_empty_red_31"), 0.03f, false, 102, 100);
            idleFullAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/idle_full_red_41"), 0.03f, true, 102, 100);
            runFullAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/run_full_red_21"), 0.03f, true, 102, 100);
            jumpFullAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/jump_full_red_31"), 0.03f, false, 102, 100);
            attackAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackstring_empty_red_61"), 0.03f, false, 102, 100);
            attackcharge0Animation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackchargestart_empty_red_42"), 0.03f, false, 102, 100);
            attackcharge1Animation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackchargeend_empty_red_20"), 0.03f, false, 102, 100);
            pickgroundAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/pickupground_red_6"), 0.03f, false, 102, 100);
            pickairAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/pickupair_red_6"), 0.03f, false, 102, 100);
            throwgroundAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/throwground_red_16"), 0.03f, false, 102, 100);
            throwairAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/throwair_red_16"), 0.03f, false, 102, 100);
            wallupAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/wallup_red_21"), 0.03f, true, 102, 100);
            walldownAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/walldown_red_1"), 0.03f, true, 100, 100);
            walljumpAnimation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/walljump_red_31"), 0.03f, false, 102, 100);
            hitheavy0Animation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/hitheavystart_red_9"), 0.03f, false, 102, 100);
            hitheavy1Animation_Red = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/hitheavyend_red_33"), 0.03f, false, 102, 100);

            idleAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/idle_empty_blue_41"), 0.03f, true, 102, 100);
            runAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/run_empty_blue_21"), 0.03f, true, 102, 100);
            jumpAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/jump_empty_blue_31"), 0.03f, false, 102, 100);
            idleFullAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/idle_full_blue_41"), 0.03f, true, 102, 100);
            runFullAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/run_full_blue_21"), 0.03f, true, 102, 100);
            jumpFullAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/jump_full_blue_31"), 0.03f, false, 102, 100);
            attackAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackstring_empty_blue_61"), 0.03f, false, 102, 100);
            attackcharge0Animation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackchargestart_empty_blue_42"), 0.03f, false, 102, 100);
            attackcharge1Animation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/attackchargeend_empty_blue_20"), 0.03f, false, 102, 100);
            pickgroundAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/pickupground_blue_6"), 0.03f, false, 102, 100);
            pickairAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/pickupair_blue_6"), 0.03f, false, 102, 100);
            throwgroundAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/throwground_blue_16"), 0.03f, false, 102, 100);
            throwairAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/throwair_blue_16"), 0.03f, false, 102, 100);
            wallupAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/wallup_blue_21"), 0.03f, true, 102, 100);
            walldownAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/walldown_blue_1"), 0.03f, true, 100, 100);
            walljumpAnimation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/walljump_blue_31"), 0.03f, false, 102, 100);
            hitheavy0Animation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/hitheavystart_blue_9"), 0.03f, false, 102, 100);
            hitheavy1Animation_Blue = new Animation(Level.Content.Load<Texture2D>("Sprites/Player/hitheavyend_blue_33"), 0.03f, false, 102, 100);

            ghostOverlay_Red = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/sfx_orb_front_red_31"), 0.03f, true, 102, 100);
            // Charge1 and Charge2 load the same sheet and differ only in the second argument (0.10
            // against 0.03); ApplyPhysics swaps Charge2 in once a charge has lasted 1200 ms.
            Charge1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack_charge_middle_red_14"), 0.10f, true, 120, 120);
            Charge2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack_charge_middle_red_14"), 0.03f, true, 120, 120);
            Charge3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack_charge_end_red_12"), 0.03f, false, 150, 100);
            Attack1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack01_red_15"), 0.03f, true, 200, 100);
            Attack2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack02_red_15"), 0.03f, true, 200, 100);
            Attack3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack03_red_15"), 0.03f, false, 200, 100);

            ghostOverlay_Blue = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/sfx_orb_front_blue_31"), 0.03f, true, 102, 100);
            Charge1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack_charge_middle_blue_14"), 0.10f, true, 120, 120);
            Charge2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack_charge_middle_blue_14"), 0.03f, true, 120, 120);
            Charge3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack_charge_end_blue_12"), 0.03f, false, 150, 100);
            Attack1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack01_blue_15"), 0.03f, true, 200, 100);
            Attack2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack02_blue_15"), 0.03f, true, 200, 100);
            Attack3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/attack03_blue_15"), 0.03f, false, 200, 100);

            jumpOverlay = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/jumpdust_15"), 0.03f, false, 100, 150);
            walljumpOverlay = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/walljumpdust_15"), 0.03f, false, 150, 100);
            runOverlay = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/rundust_11"), 0.025f, false, 100, 102);
            wallrunOverlay = new Animation(Level.Content.Load<Texture2D>("Overlays/Effects/wallrundust_8"), 0.03f, false, 100, 100);


            // Each dust player is started once here; Draw later restarts the run and wall-run dust
            // with RestartAnimation at new positions.
            overlayJump.PlayAnimation(jumpOverlay);
            overlayWalljump.PlayAnimation(walljumpOverlay);
            overlayRun.PlayAnimation(runOverlay);
            overlayWallrun.PlayAnimation(wallrunOverlay);

            // The second dimension has 4 + 10 = 14 rows, enough for the indexes 0 to 13 used
            // below, and the third holds the empty and full variants. Only the ColourType.Red and
            // ColourType.Blue slots of the colour dimension are filled.
            animArray = new Animation[3, 4 + 10, 2];
            // Nine overlay slots per colour, of which 1 to 7 are filled below; they are only
            // played through overlayFront01.
            overlayArray = new Animation[3, 4 + 5];
            {
                overlayArray[(int)ColourType.Red, 1] = ghostOverlay_Red;
                overlayArray[(int)ColourType.Red, 2] = Charge1Overlay_Red;
                overlayArray[(int)ColourType.Red, 3] = Charge2Overlay_Red;
                overlayArray[(int)ColourType.Red, 4] = Charge3Overlay_Red;
                overlayArray[(int)ColourType.Red, 5] = Attack1Overlay_Red;
                overlayArray[(int)ColourType.Red, 6] = Attack2Overlay_Red;
                overlayArray[(int)ColourType.Red, 7] = Attack3Overlay_Red;

                overlayArray[(int)ColourType.Blue, 1] = ghostOverlay_Blue;
                overlayArray[(int)ColourType.Blue, 2] = Charge1Overlay_Blue;
                overlayArray[(int)ColourType.Blue, 3] = Charge2Overlay_Blue;
                overlayArray[(int)ColourType.Blue, 4] = Charge3Overlay_Blue;
                overlayArray[(int)ColourType.Blue, 5] = Attack1Overlay_Blue;
                overlayArray[(int)ColourType.Blue, 6] = Attack2Overlay_Blue;
                overlayArray[(int)ColourType.Blue, 7] = Attack3Overlay_Blue;

                animArray[(int)ColourType.Red, 0, 0] = idleAnimation_Red; //idle (yaw)
                animArray[(int)ColourType.Red, 1, 0] = runAnimation_Red; //run
                animArray[(int)ColourType.Red, 2, 0] = jumpAnimation_Red; //jump (yaw)
                animArray[(int)ColourType.Red, 0, 1] = idleFullAnimation_Red; //idle (yaw)
                animArray[(int)ColourType.Red, 1, 1] = runFullAnimation_Red; //run
                animArray[(int)ColourType.Red, 2, 1] = jumpFullAnimation_Red; //jump
                // Row 3 holds the heavy-hit start sheet at both fill indexes.
                animArray[(int)ColourType.Red, 3, 0] = hitheavy0Animation_Red; //heavy hit (filler)
                animArray[(int)ColourType.Red, 3, 1] = hitheavy0Animation_Red; //heavy hit (filler)
                animArray[(int)ColourType.Red, 11, 0] = attackAnimation_Red; //attack
                animArray[(int)ColourType.Red, 12, 0] = attackcharge0Animation_Red; //attackcharge (yaw)
                animArray[(int)ColourType.Red, 13, 0] = attackcharge1Animation_Red; //attackchargehit (yaw)
                animArray[(int)ColourType.Red, 7, 0] = pickgroundAnimation_Red; //grab
                animArray[(int)ColourType.Red, 8, 0] = pickairAnimation_Red; //grabair
                animArray[(int)ColourType.Red, 9, 0] = throwgroundAnimation_Red; //throw
                animArray[(int)ColourType.Red, 10, 0] = throwairAnimation_Red; //throwair

                animArray[(int)ColourType.Red, 7, 1] = pickgroundAnimation_Red; //grab
                animArray[(int)ColourType.Red, 8, 1] = pickairAnimation_Red; //grabair
                animArray[(int)ColourType.Red, 9, 1] = throwgroundAnimation_Red; //throw
                animArray[(int)ColourType.Red, 10, 1] = throwairAnimation_Red; //throwair
                // Wall rows 4 to 6 are filled only at _Empty, matching ApplyPhysics and Update,
                // which always look them up with _Empty.
                animArray[(int)ColourType.Red, 4, 0] = walldownAnimation_Red; //walldown (yaw)
                animArray[(int)ColourType.Red, 5, 0] = wallupAnimation_Red; //wallup
                animArray[(int)ColourType.Red, 6, 0] = walljumpAnimation_Red; //walljump (yaw)

                animArray[(int)ColourType.Blue, 0, 0] = idleAnimation_Blue; //idle (yaw)
                animArray[(int)ColourType.Blue, 1, 0] = runAnimation_Blue; //run
                animArray[(int)ColourType.Blue, 2, 0] = jumpAnimation_Blue; //jump (yaw)
                animArray[(int)ColourType.Blue, 0, 1] = idleFullAnimation_Blue; //idle (yaw)
                animArray[(int)ColourType.Blue, 1, 1] = runFullAnimation_Blue; //run
                animArray[(int)ColourType.Blue, 2, 1] = jumpFullAnimation_Blue; //jump
                animArray[(int)ColourType.Blue, 3, 0] = hitheavy0Animation_Blue; //heavy hit (filler)
                animArray[(int)ColourType.Blue, 3, 1] = hitheavy0Animation_Blue; //heavy hit (filler)
                animArray[(int)ColourType.Blue, 11, 0] = attackAnimation_Blue; //attack
                animArray[(int)ColourType.Blue, 12, 0] = attackcharge0Animation_Blue; //attackcharge (yaw)
                animArray[(int)ColourType.Blue, 13, 0] = attackcharge1Animation_Blue; //attackchargehit (yaw)
                animArray[(int)ColourType.Blue, 7, 0] = pickgroundAnimation_Blue; //grab
                animArray[(int)ColourType.Blue, 8, 0] = pickairAnimation_Blue; //grabair
                animArray[(int)ColourType.Blue, 9, 0] = throwgroundAnimation_Blue; //throw
                animArray[(int)ColourType.Blue, 10, 0] = throwairAnimation_Blue; //throwair

                animArray[(int)ColourType.Blue, 7, 1] = pickgroundAnimation_Blue; //grab
                animArray[(int)ColourType.Blue, 8, 1] = pickairAnimation_Blue; //grabair
                animArray[(int)ColourType.Blue, 9, 1] = throwgroundAnimation_Blue; //throw
                animArray[(int)ColourType.Blue, 10, 1] = throwairAnimation_Blue; //throwair
                animArray[(int)ColourType.Blue, 4, 0] = walldownAnimation_Blue; //walldown (yaw)
                animArray[(int)ColourType.Blue, 5, 0] = wallupAnimation_Blue; //wallup
                animArray[(int)ColourType.Blue, 6, 0] = walljumpAnimation_Blue; //walljump (yaw)
            }


            // Hitbox: 40 wide, centred in 102 with left = (102 − 40) / 2 = 31; 76 high with its
            // bottom at 95, so top = 95 − 76 = 19. BoundingRectangle adds (31, 19) to the sprite's
            // top-left corner.
            int width = 40;
            int left = (102 - width) / 2;
            int height = 76;
            int top = 95 - height;
            realLeft = left;
            realRight = -left;
            realTop = top;
            boundLeft = realLeft;
            boundRight = realRight;
            boundTop = realTop;
            localBounds = new Rectangle(left, top, width, height);

            // isGrab 0 means no grab activity; pastGrab is refreshed from it at the start of each
            // grab update in GetInput.
            isGrab = 0;
            pastGrab = 0;

            killedSound = Level.Content.Load<SoundEffect>("Sounds/Enemyturntoblock");

            jumpSound = Level.Content.Load<SoundEffect>("Sounds/jump");

            runSound = Level.Content.Load<SoundEffect>("Sounds/footstep");

            charge01Sound = Level.Content.Load<SoundEffect>("Sounds/chargestart");
            charge02Sound = Level.Content.Load<SoundEffect>("Sounds/chargemiddle");
            // A SoundEffectInstance with IsLooped set repeats until Stop is called, which is how
            // the charge hum and ghost sound last as long as their states.
            charge02SoundLoop = charge02Sound.CreateInstance();
            charge02SoundLoop.IsLooped = true;
            charge03Sound = Level.Content.Load<SoundEffect>("Sounds/superjump");
            attack01Sound = Level.Content.Load<SoundEffect>("Sounds/punch");

            fallSound = Level.Content.Load<SoundEffect>("Sounds/PlayerFall");

            colourSound = Level.Content.Load<SoundEffect>("Sounds/changecolor");

            ghostSound = Level.Content.Load<SoundEffect>("Sounds/ghostwalk");
            ghostSoundLoop = ghostSound.CreateInstance();
            ghostSoundLoop.IsLooped = true;
            sjumpSound = Level.Content.Load<SoundEffect>("Sounds/superjump");
            wallrunSound = Level.Content.Load<SoundEffect>("Sounds/wallrun");
            walljumpSound = Level.Content.Load<SoundEffect>("Sounds/walljump");

            lastDirection = true;
        }

        /// <summary>
        /// Puts the player back alive and motionless at the given position with the empty sprite
        /// set, and starts the red idle sheet whatever ColourSelf is. Grab state, grabID,
        /// ColourSelf and the jump and attack state are left as they were.
        /// </summary>
        public void Reset(Vector2 position)
        {
            Position = position;
            Velocity = Vector2.Zero;
            isAlive = true;
            isEmpty = _Empty;
            sprite.PlayAnimation(animArray[(int)ColourType.Red, (int)PlayerAction.Idle, isEmpty]);
        }

        /// <summary>
        /// Runs one frame in a fixed order: remember the facing, read input, run physics and
        /// collisions, choose the body animation, then clear per-frame input and cache the grid
        /// cell. Because the grid cell is cached last, GetInput and ApplyPhysics always work with
        /// the previous frame's GridPosX and GridPosY.
        /// </summary>
        public void Update(GameTime gameTime)
        {

            // Facing before this frame's input. Attacks copy it back into lastDirection to stop
            // turning mid-swing, and the carried-gem collision compares against it to detect a
            // turn.
            previousDirection = lastDirection;
            // Get player input.
            GetInput();

            ApplyPhysics(gameTime);

            // On the ground, moving plays Run; standing still keeps an attack or charge sheet,
            // waits out a pickup or throw timer, or falls back to Idle. Every branch re-reads
            // animArray with the current ColourSelf and fill, so a colour swap or pickup shows on
            // the next frame.
            if (IsAlive && IsOnGround)
            {
                if (movement != 0.0f)
                {
                    // PlayAnimation is used only when switching into Run; staying in Run goes
                    // through ReplaceAnimation with the entry for the current colour and fill.
                    if (currentAnimation != PlayerAction.Run)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Run, isEmpty]);
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Run, isEmpty]);
                    }

                    // Play run animation
                    currentAnimation = PlayerAction.Run;
                }
                else
                {
                    // Attack, AttackCharge and AttackChargeHit were set by ApplyPhysics earlier in
                    // this frame; these branches keep their sheets, always from the _Empty column,
                    // while the player stands still.
                    if (((currentAnimation == PlayerAction.Attack)) && attackPart > 0)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Attack, _Empty]);
                        currentAnimation = PlayerAction.Attack;
                    }
                    else if (((currentAnimation == PlayerAction.AttackCharge)))
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackCharge, _Empty]);
                        currentAnimation = PlayerAction.AttackCharge;
                    }
                    else if (((currentAnimation == PlayerAction.AttackChargeHit)))
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackChargeHit, _Empty]);
                        currentAnimation = PlayerAction.AttackChargeHit;
                    }
                    else if (grabTimer > 0)
                    {
                        // grabTimer counts down in whole milliseconds of frame time: 180 lasts
                        // about 12 frames at 16 ms each. The ground branch is reached during that
                        // time because ApplyPhysics zeroes movement while the timer is positive.
                        grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        currentAnimation = PlayerAction.PickGround;
                    }
                    else
                    if (currentAnimation != PlayerAction.Idle)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Idle, isEmpty]);
                        // Play Idle Animation
                        currentAnimation = PlayerAction.Idle;
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Idle, isEmpty]);
                        // Play Idle Animation
                        currentAnimation = PlayerAction.Idle;
                    }
                    // Standing still clears the slide flag; ApplyPhysics sets it again next frame
                    // from the floor colour.
                    toggleSlide = false;
                }

            }
            // In the air: with no climb and no timer running, the Jump sheet plays with 15 as its
            // second argument; a running pickup or throw timer counts down first; while climbing,
            // the wall sheet chosen in ApplyPhysics is refreshed for the current colour.
            if (IsAlive && !IsOnGround)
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
                        // When the timer runs out in the air the jump sheet starts but
                        // currentAnimation becomes PickGround; the next airborne frame with no
                        // timer sets it to Jump.
                        currentAnimation = PlayerAction.PickGround;
                    }
                }
                else
                {
                    // currentAnimation here is WallUp or WallCling from ApplyPhysics, since
                    // isClimb is only set together with one of them, so this indexes a wall row at
                    // _Empty.
                    sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
                }
            }

            // Per-frame input is consumed here; GetInput sets movement and isJumping again at the
            // start of the next frame.
            movement = 0.0f;
            movementY = 0.0f;
            isJumping = false;

            // Grid cell cached after movement and collisions; until the next Update, GetInput and
            // ApplyPhysics use this copy rather than gridPos.
            GridPosX = (int)gridPos.X;
            GridPosY = (int)gridPos.Y;
        }

        public int grabID = -1;

        /// <summary>
        /// Completes a grab request. Only when isGrab is 1 (grab input pressed on the ground and
        /// still held) does it move to the carrying state for the current facing, 3 for right and 2
        /// for left, switch to the full sprite set, start a 180 ms pickup sheet (ground or air) and
        /// return true. In any other state it changes nothing and returns false.
        /// </summary>
        public bool hitBlock()
        {
            if (isGrab == 1)
            {
                if (lastDirection)
                {
                    // handle Full Mode
                    isGrab = 3;
                }
                else
                {
                    // handle Full Mode
                    isGrab = 2;
                }
                isEmpty = _Full;
                if (isOnGround)
                {
                    // While grabTimer is positive ApplyPhysics zeroes movement and horizontal
                    // velocity, so the pickup plays in place.
                    grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.PickGround, isEmpty]);
                }
                else
                {
                    grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.PickAir, isEmpty]);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the hit value from ApplyPhysics: 1, 2 or 3 for the combo stages and 4 for the
        /// charged hit, each set on a single frame per stage, and 0 otherwise. A caller that does
        /// not poll every frame can miss a hit.
        /// </summary>
        public int hitAttack()
        {
            return isAttackPoint;
        }

        /// <summary>
        /// Tile cell containing the centre of BoundingRectangle, by floor division; for example, if
        /// Tile.Width were 40, a centre at x 130 would give column 3.
        /// </summary>
        public Vector2 gridPos
        {
            get
            {
                Rectangle bounds = BoundingRectangle;
                double x = Math.Floor((float)bounds.Center.X / Tile.Width);
                double y = Math.Floor((float)bounds.Center.Y / Tile.Height);
                return new Vector2((float)x, (float)y);
            }
        }

        /// <summary>
        /// Cached at the end of Update, so within a frame it lags gridPos by the movement just
        /// applied.
        /// </summary>
        public int GridPosX;
        public int GridPosY;

        /// <summary>
        /// Colour of the last wall touched; it persists after leaving the wall and is set back to
        /// Null on landing or when a side contact does not match the facing. DoJump uses it to
        /// allow jumps from a same-colour wall and wall jumps from an opposite-colour one.
        /// </summary>
        public ColourType wallcolour = ColourType.Null;

        /// <summary>
        /// 2 reads the second gamepad and any other value the first; the keyboard is read for every
        /// player.
        /// </summary>
        public int playerNum;

        /// <summary>
        /// Gets player horizontal movement and jump commands from gamepad
        /// </summary>
        private void GetInput()
        {
            // PlayerIndex.One is read first and replaced by PlayerIndex.Two only for player 2.
            GamePadState gamepad = GamePad.GetState(PlayerIndex.One);
            if (playerNum == 2)
            {
                gamepad = GamePad.GetState(PlayerIndex.Two);
            }
            KeyboardState keyboard = Keyboard.GetState();

            //Gets LThumbstick Horizontal Value
            movement = gamepad.ThumbSticks.Left.X * MoveStickScale;
            // Stick dead zone: a magnitude below 0.5 counts as no input, so the stick gives 0 or a
            // value between 0.5 and 1 in either direction. The stick never changes lastDirection.
            if (Math.Abs(movement) < 0.5f)
                movement = 0.0f;


            // While a pickup or throw timer runs, digital left and right are ignored, so facing
            // cannot change through them mid-animation. Left wins when both are held.
            if (grabTimer <= 0)
            {
                if (gamepad.IsButtonDown(Buttons.DPadLeft) || (keyboard.IsKeyDown(Keys.Left)) || (keyboard.IsKeyDown(Keys.A)))
                {
                    movement = -1.0f;
                    lastDirection = false;
                }
                else
                if (gamepad.IsButtonDown(Buttons.DPadRight) || (keyboard.IsKeyDown(Keys.Right)) || (keyboard.IsKeyDown(Keys.D)))
                {
                    movement = 1.0f;
                    lastDirection = true;
                }
            }

            // Down has priority: while it is held, toggleUp is forced false even if up is also
            // held.
            if (gamepad.IsButtonDown(Buttons.DPadDown) || (keyboard.IsKeyDown(Keys.Down)) || (keyboard.IsKeyDown(Keys.S)))
            {
                toggleDown = true;
                toggleUp = false;
            }
            else
            {
                toggleDown = false;
                if (gamepad.IsButtonDown(Buttons.DPadUp) || (keyboard.IsKeyDown(Keys.Up)) || (keyboard.IsKeyDown(Keys.W)))
                {
                    toggleUp = true;
                }
                else
                {
                    toggleUp = false;
                }

            }

            // Swab Color
            if ((gamepad.IsButtonDown(Buttons.RightTrigger) || (keyboard.IsKeyDown(Keys.K)) || (keyboard.IsKeyDown(Keys.X))) && !isGhost)
            {
                // The swap happens only on the first frame the input is down; toggleColor stays
                // set until release. Ghost mode blocks swapping, and ColourSelf only alternates
                // between Red and Blue.
                if (!toggleColor)
                {
                    if (ColourSelf == ColourType.Red)
                    {
                        ColourSelf = ColourType.Blue;
                    }
                    else
                    {
                        ColourSelf = ColourType.Red;
                    }
                    toggleColor = true;

                    colourSound.Play();
                }

            }
            else
            {
                toggleColor = false;
            }

            // isAttackDown is the raw held state; ApplyPhysics turns it into a press edge with
            // attackToggle and also uses the held state to start a charge while moving.
            if ((gamepad.IsButtonDown(Buttons.X) || (keyboard.IsKeyDown(Keys.K)) || (keyboard.IsKeyDown(Keys.V))) && !isGhost)
            {
                isAttackDown = true;

            }
            else
            {
                isAttackDown = false;
            }

            // Up and W also set toggleUp above, so on the keyboard they count as both climb-up and
            // jump.
            isJumping =
                gamepad.IsButtonDown(Buttons.A) ||
                keyboard.IsKeyDown(Keys.Space) || keyboard.IsKeyDown(Keys.Up) || keyboard.IsKeyDown(Keys.W);


            // Copy of the grab state before this frame's changes.
            pastGrab = isGrab;


            // Body box before any movement this frame; the throw and place targets below are
            // computed from it.
            Rectangle bounds = BoundingRectangle;
            int ix;
            int iy;

            if ((gamepad.IsButtonDown(Buttons.B) || (keyboard.IsKeyDown(Keys.L)) || (keyboard.IsKeyDown(Keys.Z))) && !isGhost)
            {
                // isGrab values: 0 nothing, 1 grab requested, 2 or 3 just picked up facing left or
                // right with the button still held, 7 or 8 carrying facing left or right after a
                // release, 5 thrown, 6 placed. With the button held, 0 on the ground requests a
                // grab, 2 and 3 turn with movement, and 7 and 8 throw or place the gem.
                switch (isGrab)
                {
                    case 0:
                        if (isOnGround)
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
                    // State 4 throws toward the stick direction, or with no horizontal input sets
                    // the gem down in the free tile in front of the feet.
                    case 4: //Throw
                        if (movement > 0)
                        {
                            isGrab = 5;
                            Level.Gems[Level.TargetGem].ThrowGem(true);
                            Level.Gems[Level.TargetGem].isFixed = false;
                            grabID = -1;
                        }
                        else if (movement < 0)
                        {
                            isGrab = 5;
                            Level.Gems[Level.TargetGem].ThrowGem(false);
                            Level.Gems[Level.TargetGem].isFixed = false;
                            grabID = -1;
                        }
                        else
                        {
                            if (lastDirection)
                            {
                                // Target column: facing right, ceil(Right / Tile.Width) is the
                                // first column at or past the right edge; facing left, the column
                                // beyond the one holding the left edge. The row is the one holding
                                // the lowest body pixel, since Bottom is exclusive. If Tile.Width
                                // were 40 and Right 160, ix would be 4, the column starting at x
                                // 160.
                                ix = (int)Math.Ceiling((float)bounds.Right / Tile.Width);
                            }
                            else
                            {
                                ix = (int)Math.Floor((float)bounds.Left / Tile.Width) - 1;
                            }
                            iy = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1 - 0;

                            //collision with' other!
                            if (Level.GetCollisionWithoutID(grabID, ix, iy) == TileCollision.Passable)
                            {
                                // The gem is snapped to the centre of the target tile and its grid
                                // position set to match.
                                isGrab = 6;
                                Point c = Level.GetBounds(ix, iy).Center;
                                Level.Gems[Level.TargetGem].Position = new Vector2(c.X, c.Y);
                                Level.Gems[Level.TargetGem].gridPosX = ix;
                                Level.Gems[Level.TargetGem].gridPosY = iy;
                                Level.Gems[Level.TargetGem].isFixed = false;
                                grabID = -1;

                            }
                        }
                        break;
                    case 7: //Throw

                        if (lastDirection)
                        {
                            ix = (int)Math.Ceiling((float)bounds.Right / Tile.Width);
                        }
                        else
                        {
                            ix = (int)Math.Floor((float)bounds.Left / Tile.Width) - 1;
                        }
                        iy = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1 - 0;


                        // If the target column equals the player's cached column, state 7 shifts
                        // it one further left; state 8 shifts it one further right.
                        if (ix == GridPosX)
                        {
                            ix = ix - 1;
                        }

                        // With horizontal input, the gem is thrown if the tile above the target
                        // (row iy − 1) is free; otherwise, or with no input, it is set down in the
                        // target tile if that is free. If neither is free nothing changes and the
                        // carry continues.
                        if(movement != 0.0f && Level.GetCollisionWithoutID(grabID, ix, iy-1) == TileCollision.Passable)
                        {
                            if (lastDirection)
                            {
                                // The throw direction follows lastDirection, not the sign of
                                // movement. Either way the sprite set becomes empty, a 180 ms
                                // throw sheet (ground or air) starts and grabID is released.
                                isGrab = 5;
                                isEmpty = _Empty;
                                grabTimer = 180;
                                Level.Gems[Level.TargetGem].ThrowGem(true);
                                Level.Gems[Level.TargetGem].isFixed = false;
                                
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
                                Level.Gems[Level.TargetGem].ThrowGem(false);
                                Level.Gems[Level.TargetGem].isFixed = false;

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

                        else if (Level.GetCollisionWithoutID(grabID, ix, iy) == TileCollision.Passable)
                        {
                            isGrab = 6;
                            isEmpty = _Empty;
                            grabTimer = 180;
                            Point c = Level.GetBounds(ix, iy).Center;
                            Level.Gems[Level.TargetGem].Position = new Vector2(c.X, c.Y);
                            Level.Gems[Level.TargetGem].gridPosX = ix;
                            Level.Gems[Level.TargetGem].gridPosY = iy;
                            Level.Gems[Level.TargetGem].isFixed = false;

                            if (isOnGround)
                            {
                                sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty], 8);
                            }
                            else
                            {
                                sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty], 8);
                            }

                            grabID = -1;

                        }
                        break;
                    case 8: //Throw
                        if (lastDirection)
                        {
                            ix = (int)Math.Ceiling((float)bounds.Right / Tile.Width);
                        }
                        else
                        {
                            ix = (int)Math.Floor((float)bounds.Left / Tile.Width) - 1;
                        }
                        iy = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1 - 0;


                        if (ix == GridPosX)
                        {
                            ix = ix + 1;
                        }

                        if (movement != 0.0f && Level.GetCollisionWithoutID(grabID, ix, iy - 1)== TileCollision.Passable)
                        {
                            if (lastDirection)
                            {
                                isGrab = 5;
                                isEmpty = _Empty;
                                grabTimer = 180;
                                Level.Gems[Level.TargetGem].ThrowGem(true);
                                Level.Gems[Level.TargetGem].isFixed = false;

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
                                Level.Gems[Level.TargetGem].ThrowGem(false);
                                Level.Gems[Level.TargetGem].isFixed = false;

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

                        else if (Level.GetCollisionWithoutID(grabID, ix, iy) == TileCollision.Passable)
                        {

                            isGrab = 6;
                            grabTimer = 180;
                            isEmpty = _Empty;
                            Point c = Level.GetBounds(ix, iy).Center;
                            Level.Gems[Level.TargetGem].Position = new Vector2(c.X, c.Y);
                            Level.Gems[Level.TargetGem].gridPosX = ix;
                            Level.Gems[Level.TargetGem].gridPosY = iy;
                            Level.Gems[Level.TargetGem].isFixed = false;

                            if (isOnGround)
                            {
                                sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowGround, isEmpty], 8);
                            }
                            else
                            {
                                sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.ThrowAir, isEmpty], 8);
                            }

                            grabID = -1;

                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Button released: a pending request (1) is cancelled; a fresh carry (2 or 3)
                // settles into 7 (left) or 8 (right) according to the stick, keeping its facing
                // with no input; thrown and placed states return to 0; a settled carry turns with
                // movement.
                switch (isGrab)
                {
                    case 1:
                        isGrab = 0;
                        //cancel grab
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
                    case 7: //Hold Block

                        if (movement > 0)
                        {
                            isGrab = 8;
                        }
                        break;
                    case 8: //Hold Block

                        if (movement < 0)
                        {
                            isGrab = 7;
                        }
                        break;
                    case 0:
                        isGrab = 0;
                        break;
                }
            }

            // Ghost input is gamepad only (left trigger or Y) and takes effect only with no grab
            // activity. It returns early, so the passable test below is skipped while the input is
            // held.
            if (gamepad.IsButtonDown(Buttons.LeftTrigger) || gamepad.IsButtonDown(Buttons.Y))
            {
                if (isGrab == 0)
                {
                    isGhost = true;
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 1]);
                    currentOverlay = PlayerOverlay.Ghost;
                    ghostSoundLoop.Play();
                    return;
                }
            }

            // Ghost mode ends only once the tile at the cached grid cell is passable, so releasing
            // the input inside a solid tile keeps the player ghosted until they move out.
            if (Level.GetCollisionWithoutID(grabID, GridPosX, GridPosY) == TileCollision.Passable)
            {
                isGhost = false;
                ghostSoundLoop.Stop();
            }
        }

        /// <summary>
        /// Updates the player's velocity and position, and handles collisions
        /// </summary>
        public void ApplyPhysics(GameTime gameTime)
        {

            // attackTiming is a millisecond clock that advances only during a combo or a charge
            // and stops advancing once it reaches 2000. All combo stages share it: it resets when
            // a combo starts or ends, not between stages, so later stages' windows lie further
            // along it.
            if (attackPart > 0 || attackCharge == true)
            {
                if (attackTiming < 2000)
                {
                    attackTiming += gameTime.ElapsedGameTime.Milliseconds;
                }

                // A charge held for 1200 ms switches the overlay to Charge2 (slot 3); the same
                // 1200 ms threshold decides on release whether the charged hit fires.
                if ((attackTiming >= 1200) && attackCharge == true)
                {
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 3]);
                    currentOverlay = PlayerOverlay.Charge2;
                }
            }

            if (isAttackDown)
            {
                // attackToggle makes the combo advance once per press. Presses count only while
                // standing still; each press before the current stage times out unlocks the next
                // stage, up to 3.
                if (!attackToggle)
                {
                    attackToggle = true;

                    if (movement == 0)
                    {
                        switch (attackPart)
                        {
                            case 0:
                                // Only the first stage resets the clock. For example, a second
                                // press at 300 ms keeps the clock running on toward the stage-2
                                // window at 510 ms.
                                attackPart = 1;
                                attackTiming = 0;
                                break;
                            case 1:
                                attackPart = 2;
                                break;
                            case 2:
                                attackPart = 3;
                                break;
                            case 3:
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

                // Release during a charge: 1200 ms or more fires the charged hit (stage 1 with
                // attackCharge still set) on a fresh clock; less cancels the charge, returns to
                // Idle and stops the hum.
                if (attackCharge == true && attackPart == 0)
                {
                    if (attackTiming >= 1200)
                    {
                        attackTiming = 0;
                        attackPart = 1;
                        isAttackPointToggle = true;
                        currentAnimation = PlayerAction.AttackChargeHit;
                    }
                    else
                    {
                        attackTiming = 0;
                        attackPart = 0;
                        currentAnimation = PlayerAction.Idle;
                        attackCharge = false;
                        charge02SoundLoop.Stop();
                    }
                }
                else if (attackTiming >= 600 && attackCharge == true && attackPart >= 1)
                {
                    // The charged hit ends once the button is released and at least 600 ms have
                    // passed.
                    attackTiming = 0;
                    attackPart = 0;
                    if (currentAnimation == PlayerAction.AttackChargeHit)
                    {
                        currentAnimation = PlayerAction.Idle;
                    }
                    attackCharge = false;
                }
            }


            // Stage time-outs: stage 1 ends after 450 ms, stage 2 after 900 and stage 3 after
            // 1800, or after 600 if the player is moving with attack held. At the end of stage 1
            // or 2, holding attack while moving starts a charge straight away.
            switch (attackPart)
            {
                case 0:
                    {
                        // A charge only starts by holding attack while moving; a press while
                        // standing still starts the combo instead.
                        if (movement != 0 && isAttackDown == true)
                        {
                            attackCharge = true;
                        }
                        break;
                    }
                case 1:
                    {
                        // Requiring no charge keeps this time-out off the charged hit, which is
                        // also stage 1 but ends through the release branch above.
                        if (attackTiming > 450 && attackCharge == false)
                        {
                            if (movement != 0 && isAttackDown == true)
                            {
                                attackCharge = true;
                                isAttackPointToggle = false;
                            }
                            attackPart = 0;
                            attackTiming = 0;
                        }
                        break;
                    }
                case 2:
                    {
                        if (attackTiming > 900)
                        {
                            if (movement != 0 && isAttackDown == true)
                            {
                                attackCharge = true;
                                isAttackPointToggle = false;
                            }
                            attackPart = 0;
                            attackTiming = 0;
                        }
                        break;
                    }
                case 3:
                    {
                        if (attackTiming > 600 && movement != 0 && isAttackDown == true)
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
            }

            // During the first 1000 ms of a combo movement is cancelled and facing is restored to
            // last frame's value. attackTiming is 0 only on the frame of the first press, because
            // the clock advances before presses are handled, so the attack sheet starts once per
            // combo.
            if ((attackPart > 0) && attackTiming < 1000 && attackCharge == false)
            {

                movement = 0;
                lastDirection = previousDirection;

                currentAnimation = PlayerAction.Attack;

                if (attackTiming == 0)
                {
                    sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Attack, _Empty]);
                }
            }
            else if (attackCharge == true && attackPart == 0)
            {

                // Charging also locks movement and facing; the charge sheet and the Charge1
                // overlay start on the frame the charge begins, while the clock is still 0.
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
            else if (attackCharge == true && attackPart == 1)
            {

                // The charged hit uses the same lock, and the Charge3 overlay starts with it.
                movement = 0;
                lastDirection = previousDirection;

                currentAnimation = PlayerAction.AttackChargeHit;

                {
                    if (attackTiming == 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.AttackChargeHit, _Empty]);
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 4]);
                        currentOverlay = PlayerOverlay.Charge3;
                    }
                }

            }

            // Hit values for the normal combo. Each window sets isAttackPoint only on its first
            // frame and 0 afterwards through isAttackPointToggle; the gaps between windows clear
            // the toggle and move to the next attack overlay. Windows: stage 1 60–450 ms, stage 2
            // 510–900, stage 3 1020–1800. At 16 ms per frame a single press gives 1 on the fourth
            // frame after it (clock 64).
            if (attackCharge == false)
            {
                if (attackTiming == 0)
                {
                    isAttackPointToggle = false;
                    isAttackPoint = 0;
                }
                if (attackTiming > 0 && attackTiming < 450)
                {
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 5]);
                }
                if (attackTiming >= 60 && attackTiming < 450 && attackPart >= 1)
                {
                    if (isAttackPointToggle == false)
                    {
                        isAttackPointToggle = true;
                        isAttackPoint = 1;
                    }
                    else
                    {
                        isAttackPoint = 0;
                    }
                }
                if (attackTiming >= 450 && attackTiming < 510)
                {
                    isAttackPointToggle = false;
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 6]);
                }
                if (attackTiming >= 510 && attackTiming < 900 && attackPart >= 2)
                {
                    if (isAttackPointToggle == false)
                    {
                        isAttackPointToggle = true;
                        isAttackPoint = 2;
                    }
                    else
                    {
                        isAttackPoint = 0;
                    }
                }
                if (attackTiming >= 900 && attackTiming < 1020)
                {
                    isAttackPointToggle = false;
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 7]);
                }
                if (attackTiming >= 1020 && attackTiming < 1800 && attackPart >= 3)
                {
                    if (isAttackPointToggle == false)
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
                // Charged-hit value: 4 once, on the first frame with the clock between 60 and 600
                // ms.
                if (attackTiming == 0)
                {
                    isAttackPointToggle = false;
                    isAttackPoint = 0;
                }

                if (attackTiming >= 60 && attackTiming < 600)
                {
                    if (isAttackPointToggle == false)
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

            // Frame time in seconds, used for all the velocity integration below.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;



            // Get GroundColour, Null when air
            if (level.GetCollision((int)gridPos.X, (int)gridPos.Y + 1) != TileCollision.Passable)
            {
                // The tile below the centre cell gives the floor colour; when that tile is
                // passable the colour is Null, which also turns off the slide bonus.
                ColourGroundState = level.GetColourType((int)gridPos.X, (int)gridPos.Y + 1);
            }
            else
            {
                ColourGroundState = ColourType.Null;
            }

            // Taken before the wall-jump push and integration, so the no-move checks at the end
            // compare against the start of the frame.
            previousPosition = Position;

            // isWallJump counter
            if (isWallJump)
            {
                // During a wall jump, input is overridden to push away from the wall and any
                // velocity toward it is cancelled, while isOnWall counts toward zero in
                // milliseconds. Starting from 200 at 16 ms per frame, the push lasts 13 frames.
                if (isOnWall > 0)
                {
                    if (velocity.X < 0)
                    { velocity.X = 0; }
                    movement = 1;
                    isOnWall -= gameTime.ElapsedGameTime.Milliseconds;
                    if (isOnWall < 0)
                    {
                        isOnWall = 0;
                        isWallJump = false;
                    }
                }
                else if (isOnWall < 0)
                {
                    if (velocity.X > 0)
                    { velocity.X = 0; }
                    movement = -1;
                    isOnWall += gameTime.ElapsedGameTime.Milliseconds;
                    if (isOnWall > 0)
                    {
                        isOnWall = 0;
                        isWallJump = false;
                    }
                }
            }

            // Rebuilt every frame; it stays true only if the wall checks below find a same-colour
            // wall.
            isClimb = false;

            if (isTouchWall)
            {
                // These flags come from the previous frame's collision pass. A touch counts only
                // while isOnWall still holds the exact +200 from that pass and the sprite faces
                // left, meaning the player was moving into a wall on the left. Its colour is read
                // from the cell left of the cached grid cell; a Null colour there keeps the
                // previous wallcolour.
                if ((isOnWall == MaxWallJumpTime) && flip == SpriteEffects.FlipHorizontally)
                {

                    if (level.GetColourType(GridPosX - 1, GridPosY) != ColourType.Null)
                    {
                        wallcolour = level.GetColourType(GridPosX - 1, GridPosY);
                    }

                    if (wallcolour == ColourSelf)
                    {
                        // Same colour: climb. Down gives movementY 1, up gives −1 with wall-run
                        // dust, neither holds still; ApplyPhysics then drives vertical velocity
                        // with movementY instead of gravity.
                        isHighJump = false;
                        isClimb = true;
                        // 2 ways climbing on WALL

                        if (toggleDown)
                        {
                            movementY = 1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallCling, _Empty]);
                            currentAnimation = PlayerAction.WallCling;
                            isWallrunOv = false;
                        }
                        else if (toggleUp)
                        {
                            movementY = -1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallUp, _Empty]);
                            currentAnimation = PlayerAction.WallUp;
                            if (!isWallrunOv)
                            {
                                // isFlip is set true for a wall on the left and false for a wall
                                // on the right, once per climb-up.
                                overlayWallrun.isFlip = true;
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
                        // Different colour: no climb. An opposite-colour wall while airborne sets
                        // isHighJump, which also lets DoJump start a jump in mid-air.
                        isWallrunOv = false;

                        if ((level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Red && ColourSelf == ColourType.Blue) || (level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Blue && ColourSelf == ColourType.Red))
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
                else if ((isOnWall == -MaxWallJumpTime) && flip == SpriteEffects.None)
                {

                    // Mirror of the left-wall case for a wall on the right: isOnWall −200 and an
                    // unflipped sprite.
                    if (level.GetColourType(GridPosX + 1, GridPosY) != ColourType.Null)
                    {
                        wallcolour = level.GetColourType(GridPosX + 1, GridPosY);
                    }

                    if (wallcolour == ColourSelf)
                    {
                        isHighJump = false;
                        isClimb = true;
                        // 2 ways climbing on WALL

                        if (toggleDown)
                        {
                            movementY = 1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallCling, _Empty]);
                            currentAnimation = PlayerAction.WallCling;
                            isWallrunOv = false;
                        }
                        else if (toggleUp)
                        {
                            movementY = -1;
                            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.WallUp, _Empty]);
                            currentAnimation = PlayerAction.WallUp;
                            if (!isWallrunOv)
                            {
                                overlayWallrun.isFlip = false;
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
                        if ((level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Red && ColourSelf == ColourType.Blue) || (level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Blue && ColourSelf == ColourType.Red))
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
                    // A side contact that does not match the facing clears climbing and the
                    // remembered wall colour.
                    isClimb = false;
                    wallcolour = ColourType.Null;
                    isWallrunOv = false;
                }
            }



            if (isOnGround)
            {
                // Landing forgets the wall colour, so later jumps from the floor are not judged by
                // the last wall.
                wallcolour = ColourType.Null;
            }

            if (grabTimer > 0)
            {
                // A pickup or throw freezes horizontal movement for as long as grabTimer is
                // positive.
                movement = 0;
                velocity.X = 0;
            }

            // An opposite-colour floor selects the higher acceleration below.
            if ((ColourGroundState == ColourType.Red && ColourSelf == ColourType.Blue) || (ColourGroundState == ColourType.Blue && ColourSelf == ColourType.Red))
            {
                toggleSlide = true;
            }
            else
            {
                toggleSlide = false;
            }


            if (toggleSlide)
            {
                // Both branches clamp to MaxMoveSpeed and apply the same drag; only the
                // acceleration differs, 40000 against 16000.
                velocity.X += (movement * MoveAcceleration_SameColour) * elapsed;
                if (IsOnGround)
                    velocity.X *= GroundDragFactor;
                else
                    velocity.X *= AirDragFactor;
                velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            }
            else
            {
                velocity.X += (movement * MoveAcceleration) * elapsed;
                if (IsOnGround)
                    velocity.X *= GroundDragFactor;
                else
                    velocity.X *= AirDragFactor;
                velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            }

            if (!isClimb)
            {
                velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -MaxFallSpeed, MaxFallSpeed);
            }
            else
            {
                // Climbing replaces gravity with damped movement: with movementY −1 at 60 Hz it
                // settles near −400 pixels per second (upward), and with 0 the velocity is
                // multiplied by 0.6 every frame, so the player comes to rest on the wall.
                velocity.Y += (movementY * MoveAcceleration) * elapsed;
                velocity.Y *= GroundDragFactor; //Damped
                velocity.Y = MathHelper.Clamp(velocity.Y, -MaxMoveSpeed, MaxMoveSpeed);
            }

            if (swappause > 0)
            {
                velocity.Y = 0.0f;
                swappause--;
            }

            // DoJump runs after gravity and can overwrite vertical velocity entirely while a jump
            // is under way.
            velocity.Y = DoJump(velocity.Y, gameTime);

            Position += (velocity * elapsed);
            // Position is rounded to whole pixels every frame, so a move smaller than half a pixel
            // is lost and the checks below then zero that axis. For example, 20 pixels per second
            // for 1/60 s is 0.33 pixels: the player stays put and velocity.X becomes 0.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // Collisions push Position back out of tiles, so an axis that was blocked also ends
            // unchanged and loses its velocity.
            HandleCollisions();


            if (Position.X == previousPosition.X)
            {
                velocity.X = 0;
            }


            if (Position.Y == previousPosition.Y)
            {
                velocity.Y = 0;
            }

        }

        bool isAttackDown = false;
        public bool isAttack = false;

        /// <summary>
        /// Combo stage 0 to 3; while attackCharge is set, stage 1 means the charged hit.
        /// </summary>
        int attackPart = 0;
        int attackCount = 0;
        int attackTiming = 0; //automatic set to 0 when change attackPart
        /// <summary>
        /// Press latch for attack, cleared when the button is released.
        /// </summary>
        bool attackToggle = false;
        /// <summary>
        /// True while charging and during the charged hit.
        /// </summary>
        bool attackCharge = false;
        int chargeTiming = 0;
        /// <summary>
        /// Grab state, described in GetInput; also changed by hitBlock and HandleCollisions.
        /// </summary>
        public int isGrab = 0;
        int pastGrab = 0;

        int isAttackPoint = 0;
        bool isAttackPointToggle = false;

        /// <summary>
        /// Returns the vertical velocity for this frame, passing velocityY through unchanged when
        /// no jump phase applies. It also sets the high-jump and wall-jump flags and plays the
        /// launch sound. IsOnGround here comes from the previous frame's collision pass, and press
        /// detection relies on wasJumping from the previous call, so it must run exactly once per
        /// frame.
        /// </summary>
        private float DoJump(float velocityY, GameTime gameTime)
        {
            // If the player wants to jump
            if (isJumping)
            {

                // An opposite-colour floor, or carrying a gem of the opposite colour, makes this a
                // high jump.
                if ((ColourGroundState == ColourType.Red && ColourSelf == ColourType.Blue) || (ColourGroundState == ColourType.Blue && ColourSelf == ColourType.Red))
                {
                    isHighJump = true;
                }

                if (grabID != -1)
                {
                    if ((Level.Gems[Level.TargetGem].ColourBlock == ColourType.Red && ColourSelf == ColourType.Blue) || (Level.Gems[Level.TargetGem].ColourBlock == ColourType.Blue && ColourSelf == ColourType.Red))
                    {
                        isHighJump = true;
                    }
                }

                // && binds tighter than ||: a fresh press on the ground, or any frame with a
                // same-colour wall remembered, clears the wall jump. Otherwise a fresh press with
                // wall contact against an opposite-colour wall starts one, which ApplyPhysics
                // turns into the 200 ms push away.
                if (!wasJumping && IsOnGround || wallcolour == ColourSelf)
                {
                    isWallJump = false;
                }
                else if (!wasJumping && IsOnWall != 0)
                {

                    if (wallcolour == ColourType.Red && ColourSelf == ColourType.Blue || wallcolour == ColourType.Blue && ColourSelf == ColourType.Red)
                    {
                        isWallJump = true;
                    }
                }
                // Begin or continue a jump
                if ((!wasJumping && (IsOnGround || isClimb || isHighJump)) || jumpTime > 0.0f)
                {
                    // jumpTime 0 marks the launch frame; the sound prefers wall jump, then high
                    // jump, then the normal jump.
                    if (jumpTime == 0.0f)
                    {
                        // Startup jump
                        if (isWallJump)
                        {
                            walljumpSound.Play();
                        }
                        else if (isHighJump)
                        {
                            sjumpSound.Play();
                        }
                        else
                        {
                            jumpSound.Play();
                        }

                    }

                    // The clock advances before the velocity is computed, so even the launch frame
                    // has jumpTime above 0 and gets a real launch speed.
                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Jump, _Empty]);

                        currentAnimation = PlayerAction.Jump;
                    }
                }

                // High jumps use the 0.38 s window and normal jumps the 0.18 s one. Past the
                // window jumpTime returns to 0, and since wasJumping stays true while the button
                // is held, no new jump can start until it is released.
                if (isHighJump && 0.0f < jumpTime && jumpTime <= MaxHighJumpTime)
                {
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxHighJumpTime, JumpControlPower));

                }
                else if (0.0f < jumpTime && jumpTime <= MaxJumpTime)
                {
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
                }
                else
                {

                    // Reached the apex of the jump
                    jumpTime = 0.0f;
                    isHighJump = false;

                }

            }
            else
            {
                // Continues not jumping or cancels a jump in progress
                jumpTime = 0.0f;
                // Releasing jump ends the upward push at once; the velocity from gravity this
                // frame is returned unchanged.
                isHighJump = false;
            }

            wasJumping = isJumping;

            return velocityY;
        }

        private void HandleCollisions()
        {

            // Only in ghost mode is the player's colour passed to Level.GetCollisionColour;
            // otherwise ColourType.Null is passed, so tile answers can differ between ghost and
            // normal mode.
            ColourType colourP;
            if (isGhost)
            {
                colourP = ColourSelf;
            }
            else
            {
                colourP = ColourType.Null;
            }


            // Get the player's bounding rectangle and find neighboring tiles.
            Rectangle bounds = BoundingRectangle;
            // Tile range overlapped by the body. The top and bottom are probed one pixel lower:
            // with the bottom exactly on a row boundary, ceil((Bottom + 1) / Tile.Height) − 1
            // still includes the row just below the feet, which is how standing on a tile is
            // detected.
            int leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            int rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            int topTile = (int)Math.Floor((float)(bounds.Top + 1) / Tile.Height);
            int bottomTile = (int)Math.Ceiling(((float)(bounds.Bottom + 1) / Tile.Height)) - 1;

            //Reset flag to search for ground collision.
            isOnGround = false;
            // Both flags are rebuilt from this pass only.
            isTouchWall = false;

            // For each potentially colliding tile
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable
                    TileCollision collision = Level.GetCollisionColour(grabID, x, y, colourP);
                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);
                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // If we crossed the top of a tile, we are on the ground.
                            if (previousBottom <= tileBounds.Top)
                            {
                                isOnGround = true;
                            }
                            // Resolve the collision along the shallow axis.
                            if (absDepthY <= absDepthX || collision == TileCollision.Platform)
                            {
                                //Collide with tile Platform
                                //Collide with tile Impassable
                                if (collision == TileCollision.Impassable || IsOnGround || collision == TileCollision.Object)
                                {
                                    // Vertical push for solid and object tiles always, and for
                                    // platforms only once a tile has counted as ground; bounds is
                                    // refreshed so later tiles see the corrected box.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);
                                    bounds = BoundingRectangle;
                                }
                            }
                            else
                            {
                                // Sideways push for solid tiles, and for object tiles except in
                                // the bottom row while standing, so an object under the feet does
                                // not shove the player sideways. The sign of depth.X records the
                                // wall side in isOnWall.
                                if (collision == TileCollision.Impassable || (collision == TileCollision.Object && !(((y == bottomTile) && isOnGround))))
                                {
                                    Position = new Vector2(Position.X + depth.X, Position.Y);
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

                                    bounds = BoundingRectangle;

                                    toggleSlide = false;
                                }
                            }
                        }
                    }
                }
            }

            if (isOnGround)
            {
                // Standing on ground clears wall contact, which also stops a wall jump's push.
                isOnWall = 0;
            }

            // Saved after resolution for the next pass's ground test.
            previousBottom = bounds.Bottom;


            // Carrying states only: the box in front (GrabBoundingRectangle) is tested against
            // tiles with grabID passed in, so the carried gem can block the player or be knocked
            // loose.
            if (isGrab == 2 || isGrab == 3 || isGrab == 7 || isGrab == 8)
            {
                //Grab Collision

                Rectangle grabBounds = GrabBoundingRectangle;
                leftTile = (int)Math.Floor((float)grabBounds.Left / Tile.Width);
                rightTile = (int)Math.Ceiling(((float)grabBounds.Right / Tile.Width)) - 1;
                topTile = (int)Math.Floor((float)grabBounds.Top / Tile.Height);
                bottomTile = (int)Math.Ceiling(((float)grabBounds.Bottom / Tile.Height)) - 1;


                bool isGroundGrab = false;

                // For each potentially colliding tile
                for (int y = topTile; y <= bottomTile; ++y)
                {
                    for (int x = leftTile; x <= rightTile; ++x)
                    {
                        // If this tile is collidable
                        TileCollision collision = Level.GetCollisionWithoutID(grabID, x, y);
                        if (collision != TileCollision.Passable)
                        {
                            // Determine collision depth (with direction) and magnitude
                            Rectangle tileBounds = Level.GetBounds(x, y);
                            Vector2 depth = RectangleExtensions.GetIntersectionDepth(grabBounds, tileBounds);
                            if (depth != Vector2.Zero)
                            {
                                float absDepthX = Math.Abs(depth.X);
                                float absDepthY = Math.Abs(depth.Y);

                                // Resolve the collision along the shallow axis.
                                if (absDepthY < absDepthX || collision == TileCollision.Platform)
                                {
                                    // If we crossed the top of a tile, we are on the ground.
                                    if (previousBottom <= tileBounds.Top)
                                    {
                                        isGroundGrab = true;
                                    }
                                    //Collide with tile Platform
                                    //Collide with tile Impassable
                                    if ((collision == TileCollision.Impassable || isGroundGrab || collision == TileCollision.Object || collision == TileCollision.ActiveObject) && (absDepthY > 10))
                                    {
                                        // A vertical overlap deeper than 10 pixels knocks the gem
                                        // loose: the player becomes empty and unlinked and the gem
                                        // snaps to the tile one row above the hit tile when
                                        // landing or not rising, or one row below when rising. The
                                        // method returns at once, skipping the remaining tiles.
                                        isGrab = 5;
                                        Level.Gems[Level.TargetGem].isFixed = false;
                                        isEmpty = _Empty;
                                        grabID = -1;
                                        if (isGroundGrab || velocity.Y >= 0)
                                        {
                                            y -= 1;
                                        }
                                        else
                                        {
                                            y += 1;
                                        }
                                        Level.Gems[Level.TargetGem].Position = new Vector2(level.GetBounds(x, y).Center.X, level.GetBounds(x, y).Center.Y);
                                        return;
                                    }



                                }
                                else
                                {
                                    if (collision == TileCollision.Impassable || collision == TileCollision.Object)
                                    {
                                        // Sideways contact: while facing the same way as last
                                        // frame the player is pushed back by the depth, so the
                                        // carried gem blocks like part of the body. Turning around
                                        // into a tile knocks the gem loose beside the player's
                                        // cached cell on the old facing side, in the hit tile's
                                        // row.
                                        if (previousDirection == lastDirection)
                                        {
                                            Position = new Vector2(Position.X + depth.X, Position.Y);
                                        }
                                        else
                                        {
                                            isGrab = 5;
                                            Level.Gems[Level.TargetGem].isFixed = false;
                                            isEmpty = _Empty;
                                            grabID = -1;
                                            x = GridPosX;
                                            if (previousDirection)
                                            {
                                                x += 1;
                                            }
                                            else
                                            {
                                                x -= 1;
                                            }
                                            Level.Gems[Level.TargetGem].Position = new Vector2(level.GetBounds(x, y).Center.X, level.GetBounds(x, y).Center.Y);
                                            return;
                                        }



                                        grabBounds = GrabBoundingRectangle;

                                        toggleSlide = false;
                                    }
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
            // An enemy kill plays one sound and a null killer (falling) another; the Die row is
            // looked up at _Empty.
            isAlive = false;

            if (killedBy != null)
                killedSound.Play();
            else
                fallSound.Play();

            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Die, _Empty]);
        }

        /// <summary>
        /// Called when this player reaches the level's exit.
        /// </summary>
        public void OnReachedExit()
        {
            // Reaching the exit reuses the Attack row of the current colour.
            sprite.PlayAnimation(animArray[(int)ColourSelf, (int)PlayerAction.Attack, _Empty]);
        }

        /// <summary>
        /// Draws the body and overlays and also plays the frame-timed sounds, so those sounds
        /// depend on Draw being called each frame. Facing comes from the velocity sign, and the
        /// facing set here is what the next frame's wall checks read.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {

            if (Velocity.X < 0)
            {
                flip = SpriteEffects.FlipHorizontally;
            }
            else if (Velocity.X > 0)
            {
                flip = SpriteEffects.None;
            }
            // Draw that sprite.
            if (isGhost)
            {
                sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip, 196);
            }
            else
            {
                sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
            }


            // Play sound when special animation

            // SE Run
            if ((currentAnimation == PlayerAction.Run) || currentAnimation == PlayerAction.WallUp)
            {
                // Step sounds fire on frames 1 and 10 of Run or WallUp. WallUp also restarts the
                // wall-run dust at the current position; running on an opposite-colour floor
                // restarts the run dust facing lastDirection and plays the wall-run sound instead
                // of the footstep.
                if (sprite.FrameIndex == 1 || sprite.FrameIndex == 10)
                {
                    if (currentAnimation == PlayerAction.WallUp)
                    {
                        wallrunOvPos = Position;
                        overlayWallrun.RestartAnimation();
                        wallrunSound.Play();
                    }
                    else if (currentAnimation == PlayerAction.Run && toggleSlide == true)
                    {
                        runOvPos = Position;
                        overlayRun.RestartAnimation();
                        overlayRun.isFlip = lastDirection;
                        wallrunSound.Play();
                    }
                    else
                    {
                        runSound.Play();
                    }
                }
            }
            // SE Attack
            if (currentAnimation == PlayerAction.Attack)
            {
                // Combo swing sounds fire on frames 1, 18 and 30 of the attack sheet.
                if (sprite.FrameIndex == 1 || sprite.FrameIndex == 18 || sprite.FrameIndex == 30)
                {
                    attack01Sound.Play();
                }
            }
            // SE Attack Charge
            if (currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex == 1)
            {
                charge01Sound.Play();
            }
            // Charge Loop
            if (currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex == 20)
            {
                // The hum loop starts at frame 20 of the charge sheet and is stopped on frame 1 of
                // the charged hit, where the release sound plays.
                charge02SoundLoop.Play();
            }
            // Charge Loop off
            if (currentAnimation == PlayerAction.AttackChargeHit && sprite.FrameIndex == 1)
            {
                charge02SoundLoop.Stop();
                charge03Sound.Play();
            }

            // Overlay

            Vector2 offset = new Vector2(0, 0);

            // At most one front overlay is drawn: ghost first, then the charge effect (Charge1 at
            // the body, Charge2 20 pixels behind and 8 down), then the charged-hit or combo effect
            // 50 pixels ahead and 10 up.
            if (isGhost)
            {
                overlayFront01.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
            }
            else if (currentAnimation == PlayerAction.AttackCharge)
            {
                if (currentOverlay == PlayerOverlay.Charge1)
                {
                    overlayFront01.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
                }
                if (currentOverlay == PlayerOverlay.Charge2)
                {
                    if (lastDirection)
                    {
                        offset = new Vector2(-20, 8);
                    }
                    else
                    {
                        offset = new Vector2(20, 8);
                    }
                    overlayFront01.Draw(gameTime, spriteBatch, Position + offset + level.drawTranslate, flip);
                }

            }
            else if (currentAnimation == PlayerAction.AttackChargeHit)
            {

                if (lastDirection)
                {
                    offset = new Vector2(50, -10);
                }
                else
                {
                    offset = new Vector2(-50, -10);
                }
                overlayFront01.Draw(gameTime, spriteBatch, Position + offset + level.drawTranslate, flip, 225);
            }
            else if (currentAnimation == PlayerAction.Attack)
            {
                if (lastDirection)
                {
                    offset = new Vector2(50, -10);
                }
                else
                {
                    offset = new Vector2(-50, -10);
                }
                overlayFront01.Draw(gameTime, spriteBatch, Position + offset + level.drawTranslate, flip, 225);
            }

            // Dust overlays are drawn at their stored world positions plus the offset chosen above
            // for the attack effects; whenever a dust player's Draw returns false, its FrameIndex
            // is set to −1.
            if (!overlayJump.Draw(gameTime, spriteBatch, jumpOvPos + offset + level.drawTranslate, SpriteEffects.None, 225))
            {
                overlayJump.FrameIndex = -1;
            }
            if (!overlayWalljump.Draw(gameTime, spriteBatch, walljumpOvPos + offset + level.drawTranslate, SpriteEffects.None, 225))
            {
                overlayWalljump.FrameIndex = -1;
            }
            if (!overlayRun.Draw(gameTime, spriteBatch, runOvPos + offset + level.drawTranslate, 225))
            {
                overlayRun.FrameIndex = -1;
            }

            if (!overlayWallrun.Draw(gameTime, spriteBatch, wallrunOvPos + offset + level.drawTranslate, 225))
            {
                overlayWallrun.FrameIndex = -1;
            }
        }
    }
}

/*
 * Drives one player character in a tile-based platformer. GetInput turns gamepad and keyboard
 * state into intent fields: movement, isJumping, isAttackDown, toggleDown/toggleUp and the isGrab
 * state. ApplyPhysics then advances the attack combo, applies the wall and colour rules,
 * integrates velocity through DoJump and resolves tiles in HandleCollisions, after which Update
 * picks the body animation. Draw renders the sprite and effect overlays and fires sounds keyed to
 * animation frames. Intent fields are cleared at the end of each Update, while isOnGround,
 * isOnWall and GridPosX/GridPosY carry over into the next frame's decisions.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Duality
{
    /// <summary>
    /// Holds per-frame intent, physics and animation state for one character; most fields are
    /// public so the level and other code can read and set them directly, and the static overlay
    /// handles are shared by every instance.
    /// </summary>
    class Player
    {
        // Constants
        #region
        private const int _Empty = 0;
        /// <summary>
        /// _Empty and _Full are the only values isEmpty takes, and they select the last index of
        /// animArray: 0 for the empty-handed pose, 1 for the pose carrying a block.
        /// </summary>
        private const int _Full = 1;

        // The number of pixels to move in 1 second.
        public const float MoveAcceleration = 32000.0f;
        /// <summary>
        /// Horizontal speed is clamped to plus or minus this many pixels per second on normal
        /// ground and in the air; MoveAcceleration above is scaled by elapsed seconds, so input
        /// adds 32000 px/s² times the frame time before drag is applied.
        /// </summary>
        public const float MaxMoveSpeed = 1000.0f;
        /// <summary>
        /// Multiplied into velocity.X once per ApplyPhysics call rather than per second, so how
        /// fast speed decays depends on the frame rate; the climbing branch also multiplies
        /// velocity.Y by it.
        /// </summary>
        private const float GroundDragFactor = 0.6f;
        /// <summary>
        /// Used for airborne horizontal drag in both the normal and the opposite-colour (slide)
        /// branches of ApplyPhysics.
        /// </summary>
        public const float AirDragFactor = 0.6f;

        // Jump control constants
        private const float MaxJumpTime = 0.18f;
        /// <summary>
        /// DoJump replaces velocity.Y with this value scaled by 1 - (jumpTime /
        /// window)^JumpControlPower, so the upward push is strongest on the first frame and falls
        /// to zero at the end of the 0.18 s or 0.38 s window.
        /// </summary>
        private const float JumpLaunchVelocity = -10000.0f;
        /// <summary>
        /// Added to velocity.Y each frame as 3500 × elapsed, about 58 px/s per frame at 60 fps, and
        /// the result is then clamped to ±MaxFallSpeed.
        /// </summary>
        private const float GravityAcceleration = 3500.0f;
        private const float MaxFallSpeed = 1000.0f;
        /// <summary>
        /// A small exponent makes (t/T)^0.14 rise steeply near t = 0, so most of the upward speed
        /// is lost in the first frames of a jump; the trace in DoJump shows the numbers.
        /// </summary>
        private const float JumpControlPower = 0.14f;

        // Increased values for SameColour
        private const float MoveAcceleration_SameColour = 60000.0f;
        /// <summary>
        /// The _SameColour acceleration, cap and ground drag are used while toggleSlide is set,
        /// which ApplyPhysics does when the ground colour and ColourSelf form the opposite Red/Blue
        /// pair; steady running speed then approaches about 2333 px/s instead of about 800.
        /// </summary>
        private const float MaxMoveSpeed_SameColour = 2500.0f;
        // Slightly smaller to increase the skidding ability
        private const float GroundDragFactor_SameColour = 0.7f;
        private const float AirDragFactor_SameColour = 0.6f;

        // High jump constants
        private const float MaxHighJumpTime = 0.38f;

        // Wall jumps
        private const int MaxWallJumpTime = 200;

        // Size multipliers to scale movement speed with window size
        private const float MoveStickScale = 1.0f;
        #endregion

        // Main Variables
        #region
        // For animation and direction
        public bool Flip
        {
            // True means the sprite is drawn unflipped (facing right). Draw rewrites flip from
            // lastDirection every frame, so a value set through this property lasts only until the
            // next Draw.
            get
            {
                if (flip == SpriteEffects.None)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                if (value == true)
                {
                    flip = SpriteEffects.None;  // To face right / default
                }
                else
                {
                    flip = SpriteEffects.FlipHorizontally;
                }
            }
        }

        public bool isFreeze;

        /// <summary>
        /// Besides drawing, ApplyPhysics compares flip to decide whether the player faces the wall
        /// it touches; because Draw is what sets flip, that test uses the facing from the previous
        /// Draw.
        /// </summary>
        protected SpriteEffects flip = SpriteEffects.None;
        /// <summary>
        /// Body animation player; Reset and Update call PlayAnimation or ReplaceAnimation on it
        /// with entries of animArray, and the return value of its Draw drives the heavy-hit
        /// recovery.
        /// </summary>
        public AnimationPlayer sprite;  // Animation

        // Overlay Sprites
        #region
        // Ghost - Red
        private Animation ghostOverlay_Red;

        // Attack Charge - Red
        private Animation Charge1Overlay_Red;
        /// <summary>
        /// The charge and attack overlays are not drawn by field name; LoadContent copies them into
        /// overlayArray, and the rest of the class selects them by (int)ColourSelf and slot number.
        /// </summary>
        private Animation Charge2Overlay_Red;
        private Animation Charge3Overlay_Red;

        // Attack Hit - Red
        private Animation Attack1Overlay_Red;
        private Animation Attack2Overlay_Red;
        private Animation Attack3Overlay_Red;

        // Ghost - Blue
        private Animation ghostOverlay_Blue;

        // Attack Charge - Blue
        private Animation Charge1Overlay_Blue;
        private Animation Charge2Overlay_Blue;
        private Animation Charge3Overlay_Blue;

        // Attack Hit - Blue
        private Animation Attack1Overlay_Blue;
        private Animation Attack2Overlay_Blue;
        private Animation Attack3Overlay_Blue;

        // Change Orb Overlay
        public AnimationPlayer ChangeOrbOverlay;

        // Control Orb Overlay
        public AnimationPlayer ControlOrbOverlay;

        // Jump pre-drawn overlay
        private Animation jumpOverlay;
        /// <summary>
        /// Handles returned by spriteManager.addSprite. They are static, so each Player's
        /// LoadContent overwrites the values for every instance, and addSpriteParticle is later
        /// called with whichever handles were stored last.
        /// </summary>
        public static int overlayJump;

        /// <summary>
        /// Spawn position for the high-jump dust particle, set by DoJump as Position shifted 40 px
        /// left and 245 px up.
        /// </summary>
        public Vector2 jumpOvPos;

        // Walljump pre-drawn overlay
        private Animation walljumpOverlay;
        public static int overlayWalljump;

        /// <summary>
        /// Set by DoJump on a wall jump as Position shifted 49 px left and 149 px up.
        /// </summary>
        public Vector2 walljumpOvPos;

        // Walldust pre-drawn overlay
        private Animation walldustOverlay;
        public static int overlayWalldust;

        /// <summary>
        /// Frame counter for wall-slide dust: Draw increments it while in WallDown, spawns a
        /// particle and resets it to 0 once it passes 4, and parks it at 3 otherwise. Starting from
        /// 3, the first particle appears on the second WallDown frame and then one every fifth
        /// frame.
        /// </summary>
        public int walldustTimer;
        public Vector2 walldustPos;

        // Run pre-drawn overlay
        private Animation runOverlay;
        public static int overlayRun;

        /// <summary>
        /// Set by Draw to Position shifted 100 px left and 145 px up when slide-run dust is
        /// spawned.
        /// </summary>
        public Vector2 runOvPos;

        // Wallrun pre-drawn overlay
        private Animation wallrunOverlay;
        public static int overlayWallrun;

        /// <summary>
        /// Also reused by Draw as the wall-slide dust position, with a 200 px upward shift instead
        /// of none.
        /// </summary>
        public Vector2 wallrunOvPos;
        public bool isWallrunOv;

        /// <summary>
        /// These four start at -1 and are replaced by addSprite handles in LoadContent; the red and
        /// blue change-orb handles are the ones passed to addSpriteParticle on colour swaps, armour
        /// rise, charge milestones and orb arrival.
        /// </summary>
        public static int overlayChangeOrbRed = -1;
        public static int overlayChangeOrbBlue = -1;
        public static int overlayChargeOrbRed = -1;
        public static int overlayChargeOrbBlue = -1;

        // Special Glow
        private Animation glowOverlay;

        // Current overlay litsbox
        private PlayerOverlay currentOverlay;
        #endregion

        /// <summary>
        /// One overlay player shared by the ghost, charge and attack effects: whichever
        /// PlayAnimation ran last is what Draw shows, and Draw chooses the offset from
        /// currentAnimation and currentOverlay.
        /// </summary>
        private AnimationPlayer overlayFront01;

        // [Colour] [Animation State] [_Empty | _Full]
        private Animation[,,] animArray;
        /// <summary>
        /// Indexed [(int)ColourSelf, slot]: row 1 holds the _Red effects and row 2 the _Blue ones;
        /// slot 1 is ghost, 2-4 the charge stages, 5-7 the three combo hits, 8 the change orb and 9
        /// the control orb. Row 0, slot 0 and slot 10 are left null.
        /// </summary>
        private Animation[,] overlayArray;

        // For bound. 1: empty, 2: fullActions
        private Animation lastAnim;
        /// <summary>
        /// Set to _Full by hitBlock when a block is picked up and back to _Empty when it is thrown,
        /// put down or dropped by a collision; it chooses between the carrying and empty-handed
        /// run, idle and jump poses.
        /// </summary>
        public int isEmpty = _Empty;

        /// <summary>
        /// Milliseconds left of a pick-up, throw or put animation (each sets 180). While positive,
        /// GetInput ignores left/right, ApplyPhysics zeroes horizontal speed, and Update counts it
        /// down instead of choosing a new ground animation.
        /// </summary>
        private int grabTimer;

        // Player Actions
        public PlayerAction currentAnimation;

        #region
        // Sound [Killed by Enemy]
        private SoundEffect killedSound;

        // Sound [Jump]
        private SoundEffect jumpSound;

        // Sound [Run]
        private SoundEffect runSound;

        // Sound [Charge 01]
        private SoundEffect charge01Sound;

        // Sound [Charge 02]
        private SoundEffect charge02Sound;
        /// <summary>
        /// Looping instance of the middle charge sound; Draw starts it on frame 20 of the charge
        /// animation and stops it when the charge animation is not at frame 20 or later, or when
        /// the charge hit begins.
        /// </summary>
        private SoundEffectInstance charge02SoundLoop;

        // Sound [Charge 03]
        private SoundEffect charge03Sound;

        // Sound [Attack 01]
        private SoundEffect attack01Sound;

        // Sound [Fall]
        private SoundEffect fallSound;

        // Sound [Change Colour]
        private SoundEffect colourSound;

        // Sound [Ghost]
        private SoundEffect ghostSound;

        /// <summary>
        /// Looping ghost sound; started on entering ghost mode and on being hit, and stopped only
        /// when ghost mode ends while isHitTimer is not positive.
        /// </summary>
        private SoundEffectInstance ghostSoundLoop;

        // Sound [Super Jump]
        private SoundEffect sjumpSound;

        // Sound [Wall Jump]
        private SoundEffect walljumpSound;

        // Sound [Wall Run]
        private SoundEffect wallrunSound;

        // Sound [Throw]
        private SoundEffect throwSound;
        #endregion

        private Level level;

        // Internal State
        public bool isAlive;
        /// <summary>
        /// While true, HandleCollisions passes ColourSelf to GetCollisionColour instead of
        /// ColourType.Null, and GetInput clears it only when the player's cell and the cell above
        /// are passable, so ghost mode cannot end while those cells are blocked.
        /// </summary>
        private bool isGhost;

        // Physics state
        public Vector2 position;
        /// <summary>
        /// Captured in ApplyPhysics before velocity is applied; after HandleCollisions an unchanged
        /// X or Y is read as a blocked axis and that velocity component is zeroed.
        /// </summary>
        public Vector2 previousPosition;
        /// <summary>
        /// lastDirection as it was at the start of Update, before GetInput; attacks restore it so
        /// facing cannot change mid-swing, and the held-block collision drops the block when the
        /// two differ.
        /// </summary>
        private bool previousDirection;

        /// <summary>
        /// Bottom edge of the bounding box after the previous HandleCollisions; a tile counts as
        /// ground only if this was at or above the tile's top, that is, the player came from above.
        /// </summary>
        private float previousBottom;

        /// <summary>
        /// Colour of the tile below the feet, or ColourType.Null when that cell is passable; an
        /// opposite Red/Blue pairing with ColourSelf turns on sliding and the high jump.
        /// </summary>
        private ColourType ColourGroundState;
        /// <summary>
        /// Cast to int as the first index of animArray and overlayArray, so it must map to a row
        /// LoadContent filled; the constructor sets Red and the colour button alternates between
        /// Red and Blue.
        /// </summary>
        public ColourType ColourSelf;
        /// <summary>
        /// Both components are in pixels per second; ApplyPhysics adds velocity × elapsed to
        /// Position each frame.
        /// </summary>
        private Vector2 velocity;     // velocity in the x
        /// <summary>
        /// true faces right. Draw derives flip from it, the grab and attack rectangles use it to
        /// pick a side, and DoJump and Draw turn it into the flipVal passed to particles.
        /// </summary>
        public bool lastDirection = true;  // Keeps track of where a player faces

        private Vector2 startPos;

        /// <summary>
        /// Lets DoJump start a jump without ground contact and gives it the longer 0.38 s window;
        /// set by opposite-colour ground when jumping or by an opposite-colour wall while airborne,
        /// and cleared when a jump window runs out.
        /// </summary>
        private bool isHighJump;
        /// <summary>
        /// Starts at level.maxHP; onHitBy lowers it by one per accepted hit only while it is below
        /// 100, and reports death once it reaches 0 or less.
        /// </summary>
        public int currentHP;

        // Controlling height of jump:
        private bool isOnGround;
        /// <summary>
        /// Signed millisecond counter: HandleCollisions sets +MaxWallJumpTime (200) on contact with
        /// a wall to the left and -200 for one to the right, landing sets 0, and during a wall jump
        /// ApplyPhysics counts it toward 0 while pushing the player away. The climbing checks
        /// require exactly ±200.
        /// </summary>
        private int isOnWall;
        /// <summary>
        /// Reset at the start of each HandleCollisions and set only by a sideways push from a
        /// non-spike tile; the climbing logic in ApplyPhysics runs only while it is true.
        /// </summary>
        private bool isTouchWall;

        /// <summary>
        /// Horizontal intent in -1..1; GetInput writes ±1, attacks, grabs and wall jumps override
        /// it, and Update sets it back to 0 at the end of every frame.
        /// </summary>
        private float movement;
        /// <summary>
        /// Vertical climbing intent: -1 up, 1 down, 0 cling; only read while isClimb is true.
        /// </summary>
        private float movementY;
        /// <summary>
        /// isJumping is this frame's button state and wasJumping last frame's; a jump starts only
        /// on the frame the button goes down, and jumpTime counts seconds into the current jump,
        /// with 0 meaning no jump.
        /// </summary>
        private bool isJumping;
        private bool wasJumping;
        private float jumpTime;

        /// <summary>
        /// Recomputed by ApplyPhysics each frame; while true, gravity is replaced by climbing
        /// acceleration and DoJump may start a jump without ground.
        /// </summary>
        private bool isClimb;

        private int boundLeft;
        private int boundRight;
        private int boundTop;

        private int realLeft;
        private int realRight;
        private int realTop;

        /// <summary>
        /// Hitbox offset and size inside the sprite frame; LoadContent sets it to 80 × 160 at (60,
        /// 30).
        /// </summary>
        public Rectangle localBounds;

        /// <summary>
        /// Half-tile grid cell of the player, copied from gridPos only at the end of Update, so
        /// GetInput and ApplyPhysics read the cell from the previous frame.
        /// </summary>
        public int GridPosX;
        public int GridPosY;

        /// <summary>
        /// Colour of the wall being touched; kept across frames when the adjacent cell reports
        /// ColourType.Null, and cleared on landing or when the wall contact conditions fail.
        /// </summary>
        public ColourType wallcolour;

        // Attacking
        private bool isAttackDown;
        /// <summary>
        /// 0 means no attack; 1-3 are combo stages, and during a charge, 1 marks the released
        /// charge hit.
        /// </summary>
        private int attackPart;
        private int attackCount;
        /// <summary>
        /// Milliseconds since the current stage or charge began; it grows only while below 2000 and
        /// is reset to 0 when a stage starts, so the frame that sets a stage sees exactly 0.
        /// </summary>
        private int attackTiming;
        /// <summary>
        /// Edge latch for the attack button so that holding it advances the combo only once.
        /// </summary>
        private bool attackToggle;
        /// <summary>
        /// True from the start of a charge until the charge is cancelled or the charge hit ends.
        /// </summary>
        private bool attackCharge;
        public bool isAttack;
        private int chargeTiming;

        // For grabbing
        public int isGrab;
        private int pastGrab;

        // Player num
        public int playerNum;

        // Player index
        public PlayerIndex playerIndex;

        // Buttons
        public Buttons JumpButton = Buttons.A;
        public Buttons ArmourButton = Buttons.Y;
        public Buttons AttackButton = Buttons.X;

        /// <summary>
        /// GhostButton and ColourButton default to the same pad button as AttackButton; the
        /// constructor replaces all five with the saved bindings, while the keyboard keys stay
        /// fixed in GetInput.
        /// </summary>
        public Buttons GhostButton = Buttons.X;
        public Buttons ColourButton = Buttons.X;

        // Change Orb
        public Vector2 changeOrbLoc;
        /// <summary>
        /// 0 when no orb is flying. setChangeOrb sets 5, Draw decrements it while above 1 so the
        /// orb draws for at least four frames, and Draw sets it to 0 when the orb reaches the
        /// player.
        /// </summary>
        public int isChangeOrb;

        // Attack Point (Only for controller use)
        public int isAttackPoint;
        /// <summary>
        /// Makes isAttackPoint nonzero on only the first frame of each hit window; it is cleared at
        /// stage starts and in the gaps between windows.
        /// </summary>
        private bool isAttackPointToggle;

        // Toggle
        private bool toggleDown;
        private bool toggleUp;
        private bool isControl = true;

        /// <summary>
        /// Latch for the colour button so one press swaps colour once; cleared when the button is
        /// up or ghost mode is on, and set by SetActive so that a press still held does not fire.
        /// </summary>
        protected bool isGhost_ColourButton;
        /// <summary>
        /// Set when armour rises and cleared when it returns; while set, the colour button performs
        /// the armour swap instead of a colour change, and Draw passes the extra 160 argument when
        /// drawing the body.
        /// </summary>
        public bool isArmour;
        /// <summary>
        /// Set each ApplyPhysics when standing on opposite-colour ground; Draw shows slide dust
        /// only while running with it set.
        /// </summary>
        private bool toggleSlide;
        /// <summary>
        /// Set when a jump starts from an opposite-colour wall; while set, ApplyPhysics forces
        /// movement away from the wall until isOnWall counts down to 0.
        /// </summary>
        private bool isWallJump;

        // Heavy Hit
        public int isHitTimer;
        /// <summary>
        /// isHitTimer (2500 ms) and isHelplessTimer (1500 ms) are started by onHitBy; while
        /// helpless, GetInput returns at once, and while isHitTimer is positive no further hit is
        /// taken and armour cannot be used.
        /// </summary>
        public int isHelplessTimer;

        // Armour Button Pause
        public int swappause;
        #endregion

        // Player ID
        public int grabID;

        // Game states
        public Level Level { get { return level; } }
        public bool IsAlive { get { return isAlive; } }
        /// <summary>
        /// Virtual so subclasses can redirect it; the physics code reads and writes Position, while
        /// SetActive and the particle calls use the field directly.
        /// </summary>
        public virtual Vector2 Position { get { return position; } set { position = value; } }
        public Vector2 Velocity { get { return velocity; } set { velocity = value; } }
        public bool IsOnGround { get { return isOnGround; } }
        public int IsOnWall { get { return isOnWall; } }

        // Required method to keep track of player states
        public virtual void setState(PlayerAction newState)
        {
            // Every state change starts a 250 ms swap pause. The two-argument Update counts it
            // down but stops at 1, and GetInput sets it to 0 only once the armour button is up, so
            // outside Solo most input waits for both the delay and a release.
            swappause = 250;
            currentAnimation = newState;

            // We check for only the Final Armour Animation, so that the Armour Rise and Return is not disturbed
            if (currentAnimation == PlayerAction.ArmourReturn)
            {
                isArmour = false;
            }

            if (currentAnimation == PlayerAction.ArmourSwapOut)
            {
                isControl = false;
            }
            else
            {
                isControl = true;
            }
        }

        // Boundaries
        #region
        public virtual Rectangle BoundingRectangle
        {
            get
            {
                // Position minus twice sprite.Origin gives the frame's top-left corner as this
                // code places it, and localBounds then offsets the hitbox; rounding before the int
                // cast keeps the box on whole pixels.
                int left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X;
                int top = (int)Math.Round(Position.Y - sprite.Origin.Y * 2) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        /// <summary>
        /// A one-tile-wide box beside the player on the facing side, bottom-aligned with the hitbox
        /// and trimmed 20 px from the top; HandleCollisions tests the held block with it.
        /// </summary>
        public virtual Rectangle GrabBoundingRectangle
        {
            get
            {
                int left;
                int top;

                if (lastDirection == true)
                {
                    left = (int)Math.Round(Position.X - sprite.Origin.X * 2) + localBounds.X + localBounds.Width;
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
        /// Same placement as GrabBoundingRectangle but two tiles wide; on the left side it starts
        /// two tiles before the hitbox, so its right edge still touches the hitbox's left edge.
        /// </summary>
        public virtual Rectangle AttackBoundingRectangle
        {
            get
            {
                int left;
                int top;

                if (lastDirection == true)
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
        /// A 10 × 10 probe 10 px below the top of the tile-high band at the feet: on the right it
        /// starts at the hitbox's right edge, on the left it spans from 20 to 10 px before the left
        /// edge, leaving a 10 px gap.
        /// </summary>
        public virtual Rectangle GrabHitBoundingRectangle
        {
            get
            {
                int left;
                int top;

                if (lastDirection == true)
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
        #endregion

        /// <summary>
        /// Position must be assigned before LoadContent because LoadContent ends with
        /// Reset(Position); the player index always comes from level.Player1Index, and button
        /// bindings are read from the save state after content loads.
        /// </summary>
        public Player(Level level, Vector2 position, int num)
        {
            playerIndex = level.Player1Index;
            startPos = position;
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

            // Attack Display
            isAttackPoint = 0;
            isAttackPointToggle = false;

            movementY = 0.0f;

            // WallColour
            wallcolour = ColourType.Null;
            isWallrunOv = false;

            Position = position;

            isChangeOrb = 0;

            walldustTimer = 3;

            // Player 1
            LoadContent();

            isEmpty = _Empty;

            // Controls Options
            AttackButton = SaveClass.GlobalSaveState.Btn_1pAttack;
            JumpButton = SaveClass.GlobalSaveState.Btn_1pJump;
            ArmourButton = SaveClass.GlobalSaveState.Btn_1pArmour;

            GhostButton = SaveClass.GlobalSaveState.Btn_1pGhost;
            ColourButton = SaveClass.GlobalSaveState.Btn_1pColour;

            isHitTimer = 0;
            isHelplessTimer = 0;

            currentHP = level.maxHP;
        }

        /// <summary>
        /// Loads every texture, effect and sound, registers the particle sprites, computes the
        /// hitbox and ends with Reset; it must run before Update or Draw, since they index
        /// animArray, overlayArray and the overlay players directly.
        /// </summary>
        public virtual void LoadContent()
        {
            // Second-index slots are numbered by hand: 0 idle, 1 run, 2 jump, 3 heavy-hit start, 4
            // wall cling, 5 wall up, 6 wall jump, 7-10 pick-up and throw, 11 attack string, 12-13
            // charge start and end, 14-17 idle fillers, 18 heavy-hit end, 19 wall down. Update and
            // onHitBy also index by (int)currentAnimation, so the PlayerAction values used there
            // must select these same slots.
            animArray = new Animation[3, 20, 2];    // 3 colour states, 20 animation states, 2 has Box state
            overlayArray = new Animation[3, 11];    // 3 colour states, 11 animation states

            // All the player animations
            animArray[2, 0, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 1, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_empty"), 0.03f, true, 100, 100, 20, 0); 
            animArray[2, 2, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_empty"), 0.03f, false, 100, 100, 31);
            
            animArray[2, 0, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_full"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 1, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_full"), 0.03f, true, 100, 100, 20, 0);
            animArray[2, 2, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31);

            animArray[2, 3, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9);
            animArray[2, 3, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9);

            animArray[2, 18, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 0);
            animArray[2, 18, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 0);

            // Wall, attack and charge slots are filled only at the _Empty index, and every call
            // that plays them passes _Empty explicitly rather than isEmpty.
            animArray[2, 11, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty"), 0.03f, false, 100, 100, 60, 0);        
            animArray[2, 12, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty"), 0.03f, false, 100, 100, 40, 0);
            animArray[2, 13, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty"), 0.03f, false, 100, 100, 20, 0);

            animArray[2, 7, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 0);
            animArray[2, 8, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 0);
            animArray[2, 9, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 0);
            animArray[2, 10, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 100, 100, 16, 0);

            animArray[2, 7, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 0);
            animArray[2, 8, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 0);
            animArray[2, 9, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 0);
            animArray[2, 10, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 2100, 100, 16, 0);

            animArray[2, 4, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallcling"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 19, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walldown"), 0.03f, true, 100, 100, 1, 0);
            animArray[2, 5, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallup"), 0.03f, true, 100, 100, 20, 0);

            animArray[2, 6, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walljump"), 0.03f, false, 100, 100, 31, 0);
            animArray[2, 6, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31);

            ghostOverlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front"), 0.03f, true, 100, 100, 15, 1);

            Charge1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.1f, true, 120, 120, 14, 1);
            Charge2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.03f, true, 120, 120, 14, 1);
            Charge3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end"), 0.03f, false, 150, 100, 12, 1);

            Attack1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack01"), 0.03f, false, 200, 100, 15, 2);
            Attack2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack02"), 0.03f, false, 200, 100, 16, 2);
            Attack3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack03"), 0.03f, false, 200, 100, 15, 2);
            
            animArray[2, 14, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 14, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 16, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 16, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);

            animArray[2, 15, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 15, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 17, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);
            animArray[2, 17, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 0);

            // Blue colour [Visibly Red Box Colour]
            animArray[1, 0, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 1, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_empty"), 0.03f, true, 100, 100, 20, 1); 
            animArray[1, 2, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_empty"), 0.03f, false, 100, 100, 31, 2);

            animArray[1, 0, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_full"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 1, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_full"), 0.03f, true, 100, 100, 20, 1);
            animArray[1, 2, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31, 2);

            animArray[1, 3, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9, 1);
            animArray[1, 3, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9, 1);

            animArray[1, 18, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 2);
            animArray[1, 18, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 2);

            animArray[1, 11, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty"), 0.03f, false, 100, 100, 60, 3);
            animArray[1, 12, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty"), 0.03f, false, 100, 100, 40, 2);
            animArray[1, 13, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty"), 0.03f, false, 100, 100, 20, 1);

            animArray[1, 7, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 1);
            animArray[1, 8, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 1);
            animArray[1, 9, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 1);
            animArray[1, 10, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 100, 100, 16, 1);

            animArray[1, 7, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 1);
            animArray[1, 8, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 1);
            animArray[1, 9, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 1);
            animArray[1, 10, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 100, 100, 16, 1);

            animArray[1, 4, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallcling"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 5, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallup"), 0.03f, true, 100, 100, 20, 1);
            animArray[1, 19, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walldown"), 0.03f, true, 100, 100, 1, 1);
            animArray[1, 6, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walljump"), 0.03f, false, 100, 100, 31, 2);
            animArray[1, 6, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31, 2);

            ghostOverlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front"), 0.03f, true, 100, 100, 15, 0);

            Charge1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.1f, true, 120, 120, 14, 0);
            Charge2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.03f, true, 120, 120, 14, 0);
            Charge3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end"), 0.03f, false, 150, 100, 12, 0);

            Attack1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack01"), 0.03f, true, 200, 100, 15, 0);
            Attack2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack02"), 0.03f, true, 200, 100, 16, 0);
            Attack3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack03"), 0.03f, false, 200, 100, 15, 0);

            animArray[1, 14, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 14, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 16, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 16, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);

            animArray[1, 15, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 15, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 17, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);
            animArray[1, 17, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 2);

            // Pre-drawn overlay
            jumpOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/groundjumpdust_15"), 0.03f, false, 100, 150, 15);
            runOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/groundrundust_11"), 0.025f, false, 196, 100, 11);
            walljumpOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/walljumpdust_15"), 0.03f, false, 144, 100, 15);
            wallrunOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/wallrundust_8"), 0.03f, false, 99, 200, 8);
            walldustOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/wallrundustdn_8"), 0.03f, false, 99, 200, 8);

            // Redundancy
            jumpOvPos = new Vector2(-1, -1);
            walljumpOvPos = new Vector2(-1, -1);
            runOvPos = new Vector2(-1, -1);
            wallrunOvPos = new Vector2(-1, -1);
            walldustPos = new Vector2(-1, -1);

            // addSprite returns an index that the static overlay fields keep; addSpriteParticle is
            // later called with these indices and a computed position to show the effect.
            overlayJump = level.spriteManager.addSprite(jumpOverlay);
            overlayWalljump = level.spriteManager.addSprite(walljumpOverlay);
            overlayRun = level.spriteManager.addSprite(runOverlay);
            overlayWallrun = level.spriteManager.addSprite(wallrunOverlay);
            overlayWalldust = level.spriteManager.addSprite(walldustOverlay);

            overlayChangeOrbRed = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 1), new Vector2(-100, -200));
            overlayChangeOrbBlue = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 0), new Vector2(-100, -200));

            overlayChargeOrbRed = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 1), new Vector2(-100, -200));
            overlayChargeOrbBlue = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 0), new Vector2(-100, -200));

            // Overlay array
            overlayArray[1, 1] = ghostOverlay_Red;
            overlayArray[1, 2] = Charge1Overlay_Red;
            overlayArray[1, 3] = Charge2Overlay_Red;
            overlayArray[1, 4] = Charge3Overlay_Red;
            overlayArray[1, 5] = Attack1Overlay_Red;
            overlayArray[1, 6] = Attack2Overlay_Red;
            overlayArray[1, 7] = Attack3Overlay_Red;

            // Slots 8 and 9 get their own Animation objects rather than shared fields;
            // ChangeOrbOverlay plays slot 8 on a colour change and ControlOrbOverlay plays slot 9
            // for ghost mode and flying orbs.
            overlayArray[1, 8] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.03f, false, 200, 200, 5, 1);
            overlayArray[1, 9] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/controlorb"), 0.03f, true, 64, 64, 5, 1);

            overlayArray[2, 1] = ghostOverlay_Blue;
            overlayArray[2, 2] = Charge1Overlay_Blue;
            overlayArray[2, 3] = Charge2Overlay_Blue;
            overlayArray[2, 4] = Charge3Overlay_Blue;
            overlayArray[2, 5] = Attack1Overlay_Blue;
            overlayArray[2, 6] = Attack2Overlay_Blue;
            overlayArray[2, 7] = Attack3Overlay_Blue;

            overlayArray[2, 8] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.03f, false, 200, 200, 5, 0);
            overlayArray[2, 9] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/controlorb"), 0.03f, true, 64, 64, 5, 0);

            // Worked through: width 80 and left (200 - 80) / 2 = 60 centre the 80 px box in a 200
            // px span, and top 190 - 160 = 30 puts its bottom at 190. realRight becomes -60, and
            // the bound fields copy the real ones.
            int width = 80;
            int left = (200 - width) / 2;   // Tweaking
            int height = 160;
            int top = (190 - height);       // Another tweaking

            // Realistic bounds
            realLeft = left;
            realRight = -(left);
            realTop = top;

            // Control bound :)
            boundLeft = realLeft ;
            boundRight = realRight;
            boundTop = realTop;

            localBounds = new Rectangle(left, top, width, height);

            // For grabbing
            isGrab = 0;
            pastGrab = 0;

            // Sounds.
            killedSound = Level.Content.Load<SoundEffect>("Sounds/Enemyturntoblock");
            jumpSound = Level.Content.Load<SoundEffect>("Sounds/jump");
            runSound = Level.Content.Load<SoundEffect>("Sounds/footstep");
            charge01Sound = Level.Content.Load<SoundEffect>("Sounds/chargestart");
            charge02Sound = Level.Content.Load<SoundEffect>("Sounds/chargemiddle");
            // CreateInstance gives a separately controllable instance, so the charge and ghost
            // loops can be started and stopped, while one-shot sounds go through SoundEffect.Play.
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

            // Reset uses Position, which the constructor set before calling here; afterwards
            // lastDirection is forced to face right.
            Reset(Position);
            lastDirection = true;
        }

        /// <summary>
        /// Restores HP, position, speed, the alive flag and the empty-handed idle pose; the idle
        /// comes from row 1 regardless of ColourSelf, and the next Update picks the row from
        /// ColourSelf. Grab, attack and colour state are left as they were.
        /// </summary>
        public virtual void Reset(Vector2 position)
        {
            currentHP = level.maxHP;
            Position = position;
            Velocity = Vector2.Zero;
            isAlive = true;
            isEmpty = _Empty;
            sprite.PlayAnimation(animArray[1, 0, isEmpty]);
            isHitTimer = 0;
            isHelplessTimer = 0;
        }

        /// <summary>
        /// Single-argument frame step: reads input, runs physics, then chooses a body animation
        /// from the resulting state. Unlike the overload taking a ControlState, it does not count
        /// down isHitTimer, isHelplessTimer or swappause, and its recovery branch tests isHitTimer
        /// where the other tests isHelplessTimer.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            previousDirection = lastDirection;
            GetInput();

            ApplyPhysics(gameTime);

            // The heavy-hit pose and the recovery pose take priority over normal ground and air
            // animation; onHitBy sets Die, and Draw switches to isRecover when the hit animation
            // ends.
            if (isHelplessTimer > 0 && currentAnimation == PlayerAction.Die)
            {
                sprite.PlayAnimation(animArray[(int)ColourSelf, 3,  /*Empty*/ isEmpty]);
            }
            else if (isHitTimer > 0 && currentAnimation == PlayerAction.isRecover)
            {
                sprite.PlayAnimation(animArray[(int)ColourSelf, 18, /*Empty*/ isEmpty]);
            }
            else if (IsAlive && IsOnGround)
            {
                // PlayAnimation is used when entering Run and ReplaceAnimation while already in
                // Run, so a colour or carry change during a run goes through ReplaceAnimation.
                if (movement != 0)
                {
                    if (currentAnimation != PlayerAction.Run)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 1, /*Empty*/ isEmpty]);
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 1, /*Empty*/ isEmpty]);
                    }

                    currentAnimation = PlayerAction.Run;
                }
                else
                {
                    // Attack, charge and charge hit keep their state here; ApplyPhysics decides
                    // when they end. Their slots are loaded only at _Empty, hence the fixed index.
                    if (currentAnimation == PlayerAction.Attack && attackPart > 0)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 11, _Empty]);
                        currentAnimation = PlayerAction.Attack;
                    }
                    else if (currentAnimation == PlayerAction.AttackCharge)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 12, _Empty]);
                        currentAnimation = PlayerAction.AttackCharge;
                    }
                    else if (currentAnimation == PlayerAction.AttackChargeHit)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 13, _Empty]);
                        currentAnimation = PlayerAction.AttackChargeHit;
                    }
                    else if (grabTimer > 0)
                    {
                        // On the ground a grab animation just counts down here; movement is
                        // already zero because ApplyPhysics zeroes it while grabTimer is positive.
                        grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        currentAnimation = PlayerAction.PickGround;
                    }
                    else if (currentAnimation != PlayerAction.Idle && isHitTimer == 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 0,  /*Empty*/ isEmpty]);

                        currentAnimation = PlayerAction.Idle;
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 0, /*Empty*/ isEmpty]);
                        currentAnimation = PlayerAction.Idle;
                    }

                    // Stop Slide
                    toggleSlide = false;
                }
            }
            else if (IsAlive && !IsOnGround)
            {
                // In the air the jump pose plays unless climbing or grabbing; when a grab timer
                // runs out mid-air the jump pose resumes, but the state is marked PickGround.
                if (!isClimb && grabTimer <= 0)
                {
                    sprite.PlayAnimation(animArray[(int)ColourSelf, 2, /*Empty*/ isEmpty], 15);
                    currentAnimation = PlayerAction.Jump;
                }
                else if(grabTimer > 0)
                {
                    grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if(grabTimer <= 0)
                    { 
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 2, /*Empty*/ isEmpty], 15);
                        currentAnimation = PlayerAction.PickGround;
                    }
                }
                else
                {
                    // While climbing, the slot is (int)currentAnimation, which ApplyPhysics has
                    // just set to WallUp, WallDown or WallCling.
                    sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
                }
            }

            // Clearing intent here means that on a frame where GetInput returns early (helpless,
            // or another control state) the player has no horizontal or jump input.
            movement = 0;
            movementY = 0;

            isJumping = false;

            // GridPosX/GridPosY are refreshed only here, after collisions, from the live gridPos.
            GridPosX = (int)gridPos.X;
            GridPosY = (int)gridPos.Y;
        }

        /// <summary>
        /// Full frame step: counts down the hit and helpless timers (clamped to 0), reads input
        /// only when the player is controlled (Solo or Split_Player), runs physics, chooses the
        /// body animation, clears intent, refreshes the grid cell and decays swappause. Physics and
        /// animation still run when input is skipped, so gravity and collisions keep acting.
        /// </summary>
        public virtual void Update(GameTime gameTime, ControlState controlstate)
        {
            previousDirection = lastDirection;

            // Hit Timer
            if (isHitTimer > 0)
            {
                isHitTimer -= gameTime.ElapsedGameTime.Milliseconds;

                // Clamping to exactly 0 matters because GetInput's armour check compares
                // isHitTimer with 0.
                if (isHitTimer < 0)
                {
                    isHitTimer = 0;
                }
            }

            // Helpless Timer
            if (isHelplessTimer > 0)
            {
                isHelplessTimer -= gameTime.ElapsedGameTime.Milliseconds;

                if (isHelplessTimer < 0)
                {
                    isHelplessTimer = 0;
                }
            }

            if (controlstate == ControlState.Solo || controlstate == ControlState.Split_Player)
            {
                GetInput();
            }

            ApplyPhysics(gameTime);

            if (isHelplessTimer > 0 && currentAnimation == PlayerAction.Die)
            {
                sprite.PlayAnimation(animArray[(int)ColourSelf, 3, /*Empty*/ isEmpty]);
            }
            else if (isHelplessTimer > 0 && currentAnimation == PlayerAction.isRecover)
            {
                sprite.PlayAnimation(animArray[(int)ColourSelf, 18, /*Empty*/ isEmpty]);
            }
            // When alive on ground
            else if (IsAlive && IsOnGround)
            {
                // Animation for running
                if (movement != 0)
                {
                    if (currentAnimation != PlayerAction.Run)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 1, /*Empty*/ isEmpty]);
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 1, /*Empty*/ isEmpty]);
                    }

                    currentAnimation = PlayerAction.Run;
                }
                else
                {
                    if (currentAnimation == PlayerAction.Attack && attackPart > 0)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 11, _Empty]);
                        currentAnimation = PlayerAction.Attack;
                    }
                    else if (currentAnimation == PlayerAction.AttackCharge)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 12, _Empty]);
                        currentAnimation = PlayerAction.AttackCharge;
                    }
                    else if (currentAnimation == PlayerAction.AttackChargeHit)
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 13, _Empty]);
                        currentAnimation = PlayerAction.AttackChargeHit;
                    }
                    else if (grabTimer > 0)
                    {
                        // If grabbing, reset attack
                        attackPart = 0;
                        attackTiming = 0;

                        // If grabbing, play animation
                        grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        currentAnimation = PlayerAction.PickGround;
                    }
                    else if (isHitTimer > 0 && currentAnimation == PlayerAction.isRecover)
                    {
                        // Keeps the recovery pose while isHitTimer runs, even after the helpless
                        // period tested above has ended.
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 18, /*Empty*/ isEmpty]);
                    }
                    else if (currentAnimation != PlayerAction.Idle)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 0, /*Empty*/ isEmpty]);

                        currentAnimation = PlayerAction.Idle;
                    }
                    else
                    {
                        sprite.ReplaceAnimation(animArray[(int)ColourSelf, 0, /*Empty*/ isEmpty]);
                        currentAnimation = PlayerAction.Idle;
                    }

                    // Stop Slide
                    toggleSlide = false;
                }
            }
            // When alive on air
            else if (IsAlive && !IsOnGround)
            {
                // Animation for jumping
                if (!isClimb && grabTimer <= 0)
                {
                    sprite.PlayAnimation(animArray[(int)ColourSelf, 2, /*Empty*/ isEmpty], 15);
                    currentAnimation = PlayerAction.Jump;
                }
                else if (grabTimer > 0)
                {
                    // If grabbing, reset attack
                    attackPart = 0;
                    attackTiming = 0;

                    grabTimer -= gameTime.ElapsedGameTime.Milliseconds;

                    if (grabTimer <= 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 2, /*Empty*/ isEmpty], 15);
                        currentAnimation = PlayerAction.PickGround;
                    }
                }
                else
                {
                    sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
                }
            }

            movement = 0;
            movementY = 0;

            isJumping = false;

            GridPosX = (int)gridPos.X;
            GridPosY = (int)gridPos.Y;

            // swappause decays only to 1, never to 0; GetInput sets 0 once the armour button is
            // released. With 16 ms frames the 250 ms pause reaches 1 after 16 frames.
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
        /// Accepts a block only in grab state 1 and only when not holding down: it becomes 3 (block
        /// on the right) when facing right or 2 otherwise, switches to the carrying pose and starts
        /// the 180 ms pick-up animation. Every other state returns false, so repeated calls after a
        /// pickup do nothing.
        /// </summary>
        public virtual bool hitBlock()
        {
            // For blocks and gems
            if (toggleDown)
            {
                return false;
            }

            if (isGrab == 1)
            {
                // 2 is left grab, 3 is right grab
                if (lastDirection)
                {
                    isGrab = 3;
                }
                else
                {
                    isGrab = 2;
                }

                // Play animation
                isEmpty = _Full;

                if (isOnGround)
                {
                    grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, 7, isEmpty]);
                    currentAnimation = PlayerAction.PickGround;
                }
                else
                {
                    grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, 8, isEmpty]);
                    currentAnimation = PlayerAction.PickAir;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns isAttackPoint: 0 for none, 1-3 for the combo hits and 4 for the charge hit. Each
        /// value is set for a single ApplyPhysics call per window, so a caller polling once per
        /// frame sees each hit once.
        /// </summary>
        public int hitAttack()
        {
            // For any form of attack
            return isAttackPoint;
        }

        /// <summary>
        /// Half-tile cell of the hitbox: the column comes from the centre X, the row from the
        /// bottom edge minus one, so a bottom lying exactly on a row boundary maps to the row
        /// above. For example, with a half-tile of 32 px, centre X 100 gives column 3 and bottom
        /// 128 gives 4 - 1 = row 3, spanning 96 to 128.
        /// </summary>
        public Vector2 gridPos
        {
            get
            {
                Rectangle bounds = BoundingRectangle;

                double x = Math.Floor((float)bounds.Center.X / (float)(Tile.Width / 2));
                double y = Math.Floor((float)bounds.Bottom / (float)(Tile.Height / 2)) - 1;

                return new Vector2((float)x, (float)y);
            }
        }

        /// <summary>
        /// Places this player at posInfo, takes the colour opposite level.Player's (unchanged if
        /// that is neither Red nor Blue), enters ArmourRise and starts the 250 ms swap pause. flip
        /// is set from which side of level.Player it stands on, but the next Draw rewrites it from
        /// lastDirection; isGhost_ColourButton is set so a colour press still held does not fire.
        /// </summary>
        public void SetActive(Vector2 posInfo)
        {
            position = posInfo;

            if (position.X > level.Player.Position.X)
            {
                flip = SpriteEffects.None;
            }
            else
            {
                flip = SpriteEffects.FlipHorizontally;
            }

            // Toggle Colour
            if (level.Player.ColourSelf == ColourType.Red)
            {
                ColourSelf = ColourType.Blue;

            }
            else if (level.Player.ColourSelf == ColourType.Blue)
            {
                ColourSelf = ColourType.Red;
            }

            currentAnimation = PlayerAction.ArmourRise;
            isGhost_ColourButton = true;

            swappause = 250;
        }

        /// <summary>
        /// Reads gamepad and keyboard and updates intent and mode fields: movement and facing, the
        /// up/down toggles, colour swap, the attack and jump buttons, the grab state machine, ghost
        /// mode and armour. Unlock levels gate features: 1 colour change, 2 attack, 3 ghost, 4
        /// armour. Nothing is read while helpless or when the level is not in Solo or Split_Player.
        /// </summary>
        private void GetInput()
        {
            if ((level.controlState != ControlState.Solo && level.controlState != ControlState.Split_Player) || isHelplessTimer > 0)
            {
                return;
            }

            int unlockbit = Level.unlockLevel;
            // Get input from Xbox controller

            GamePadState controllerState = GamePad.GetState(playerIndex);
            // Keyboard and pad are OR-ed: each action accepts fixed keys as well as the pad
            // binding, except ghost and armour, which are pad-only.
            KeyboardState keyboardState = Keyboard.GetState();

            // Allow a smooth stoppage (Effectively stop the movement speed)
            if (Math.Abs(movement) < 0.5f)
            {
                movement = 0.0f;
            }

            // Only if not changeorb animation to stop all interaction
            if ((isChangeOrb == 0 && swappause == 0) || level.controlState == ControlState.Solo)
            {
                // The enclosing test lets input through in Solo regardless of isChangeOrb and
                // swappause, so those pauses only block input in other states. During a grab
                // animation (grabTimer > 0) left/right are ignored but the rest still runs.
                if (grabTimer <= 0)
                {
                    // Movement
                    if (controllerState.IsButtonDown(Buttons.DPadLeft) || keyboardState.IsKeyDown(Keys.Left) || keyboardState.IsKeyDown(Keys.A) || controllerState.ThumbSticks.Left.X < -0.5f)
                    {
                        // Left is tested before right, so holding both moves left; the stick needs
                        // more than half deflection in either direction.
                        movement = -1.0f;
                        lastDirection = false;
                    }
                    else if (controllerState.IsButtonDown(Buttons.DPadRight) || keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.D) || controllerState.ThumbSticks.Left.X > 0.5f)
                    {
                        movement = 1.0f;
                        lastDirection = true;
                    }
                }   // Ending braces for grab timer

                // Slide down ladder :D *slide away*
                if (controllerState.IsButtonDown(Buttons.DPadDown) || keyboardState.IsKeyDown(Keys.Down) || keyboardState.IsKeyDown(Keys.S) || controllerState.ThumbSticks.Left.Y < -0.5f)
                {
                    // Down and up are exclusive: down wins and clears up. Up and W also count as
                    // jump keys further down, so on a keyboard climbing up also presses jump.
                    toggleDown = true;
                    toggleUp = false;
                }
                else
                {
                    toggleDown = false;

                    // Climbing up ladder / wall
                    if (controllerState.IsButtonDown(Buttons.DPadUp) || keyboardState.IsKeyDown(Keys.Up) || keyboardState.IsKeyDown(Keys.W) || controllerState.ThumbSticks.Left.Y > 0.5f)
                    {
                        toggleUp = true;
                    }
                    else
                    {
                        toggleUp = false;
                    }
                }

                // Only if not pressed together
                if (((_1pLevel)level).isTogglePress)
                {
                    // When the level reports both players pressed together, the rest of this
                    // method is skipped, including colour, attack, jump, grab, ghost, armour and
                    // the pause release, so isJumping stays false this frame. The cast requires
                    // level to be a _1pLevel.
                    return;
                }

                // Change Colour mode
                if (unlockbit >= 1 && (controllerState.IsButtonDown(ColourButton) || keyboardState.IsKeyDown(Keys.K) || keyboardState.IsKeyDown(Keys.X)) && !isGhost)
                {
                    // K is tested both here and for attack, and the pad ColourButton defaults to
                    // the attack binding, so one press can both change colour and attack. The
                    // latch makes a held press act once.
                    if (!isGhost_ColourButton)
                    {
                        // With armour out, the colour button instead calls ArmourSwapOut, and only
                        // when grounded with no swap pause; the target column is GridPosX when the
                        // cell at (GridPosX + 1, GridPosY - 1) is passable, otherwise GridPosX -
                        // 1.
                        if (isArmour)
                        {
                            if (swappause == 0 && isOnGround)
                            {
                                // If there is no block to the right of the lower bottom
                                if (level.GetCollision(GridPosX + 1, GridPosY - 1, 1, 1) == TileCollision.Passable)
                                {
                                    level.callPlayerAction(PlayerAction.ArmourSwapOut, position, GridPosX, GridPosY, lastDirection);
                                }
                                else
                                {
                                    level.callPlayerAction(PlayerAction.ArmourSwapOut, position, GridPosX - 1, GridPosY, lastDirection);
                                }

                                swappause = 250;

                                if (ColourSelf == ColourType.Red)
                                {
                                    level.spriteManager.addSpriteParticle(overlayChangeOrbRed, position);
                                }
                                else
                                {
                                    level.spriteManager.addSpriteParticle(overlayChangeOrbBlue, position);
                                }

                               colourSound.Play();
                            }

                        }
                        else if (ColourSelf == ColourType.Red)
                        {
                           ColourSelf = ColourType.Blue;
                           colourSound.Play();
                        }
                        else
                        {
                          ColourSelf = ColourType.Red;
                          colourSound.Play();
                        }

                        // Runs after every accepted press, including the armour case where
                        // ColourSelf did not change, so the change-orb effect always plays in the
                        // current colour.
                        ChangeOrbOverlay.PlayAnimation(overlayArray[(int)ColourSelf, 8], 0);
                        isGhost_ColourButton = true;
                    }
                }
                else
                {
                    // Reached when the button is up or ghost mode is on; either one clears the
                    // latch.
                    isGhost_ColourButton = false;
                }

                // Attack
                if (unlockbit >= 2 && (controllerState.IsButtonDown(AttackButton) || keyboardState.IsKeyDown(Keys.K) || keyboardState.IsKeyDown(Keys.V)) && !isGhost)
                {
                    // ApplyPhysics reads isAttackDown to advance the combo or to start a charge.
                    isAttackDown = true;
                }
                else
                {
                    isAttackDown = false;
                }

                if (controllerState.IsButtonDown(JumpButton) || keyboardState.IsKeyDown(Keys.Space) || keyboardState.IsKeyDown(Keys.Up) || keyboardState.IsKeyDown(Keys.W))
                {
                    isJumping = true;
                }
                else
                {
                    isJumping = false;
                }

                // For grabbing
                pastGrab = isGrab;

                // Grabbing
                Rectangle bounds = BoundingRectangle;
                // Grabbing uses the same pad AttackButton as attacking, plus L or Z. isGrab
                // states: 0 idle, 1 grab requested (hitBlock turns it into 2 or 3), 2/3 holding
                // with the block left/right while pressed, 4 holding the level's target gem, 5
                // thrown, 6 put down, 7/8 carrying left/right after release. Pressing again from 7
                // or 8 throws or puts the block.
                if ((controllerState.IsButtonDown(AttackButton) || keyboardState.IsKeyDown(Keys.L) || keyboardState.IsKeyDown(Keys.Z)) && !isGhost)
                {
                    switch (isGrab)
                    {
                        case 0: // Idle state

                            // Just grabbed
                            if (isOnGround && !toggleDown)
                            {
                                // A grab starts only when grounded and not holding down; hitBlock
                                // still has to confirm a block before it becomes a hold.
                                isGrab = 1;
                            }
                            break;

                        // While the button stays held, pressing the opposite direction flips which
                        // side the block is on.
                        case 2: // GrabLeft state

                            // if pressing right
                            if (movement > 0)
                            {
                                isGrab = 3;
                            }
                            break;

                        case 3: // GrabRight state

                            // if pressing left
                            if (movement < 0)
                            {
                                isGrab = 2;
                            }
                            break;

                        case 4: // Block is picked, but must determine whether throw or put
                            // State 4 works on level.Gems[level.TargetGem] instead of searching
                            // _gems by grabID: moving throws it in that direction, standing still
                            // puts it into the cell beside the player if that cell is free.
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
                                // Last Direction is Right
                                if (lastDirection == true)
                                {
                                    // To prevent collision if ceiling is directly above
                                    int tileX = (int)Math.Ceiling((float)bounds.Right / (float)(Tile.Width / 2));

                                    // We force it to check for collision, and get the tile to the left of it.
                                    int tileY = (int)Math.Ceiling((float)bounds.Bottom / (float)(Tile.Height / 2)) - 1;

                                    // tileX is the first half-tile column starting at or past the
                                    // hitbox's right edge and tileY the row holding the feet; for
                                    // example, right edge 128 and bottom 128 with a half-tile of
                                    // 32 give column 4 and row 3. The test leaves out the object
                                    // with grabID.
                                    if ((level.GetCollisionWithoutID(grabID, tileX, tileY) == TileCollision.Passable))
                                    {
                                        isGrab = 6;

                                        // The gem is snapped to the centre of the target cell and
                                        // its grid coordinates are updated to match.
                                        Point posInfo = level.GetBounds(tileX, tileY).Center;
                                        level.Gems[level.TargetGem].Position = new Vector2(posInfo.X, posInfo.Y);
                                        level.Gems[level.TargetGem].gridPosX = tileX;
                                        level.Gems[level.TargetGem].gridPosY = tileY;

                                        level.Gems[level.TargetGem].isFixed = false;
                                        grabID = -1;
                                    }
                                }
                                else
                                {
                                    // On the left the target is one column before the column
                                    // containing the hitbox's left edge; a left edge of 70 with a
                                    // half-tile of 32 gives floor(2.19) - 1 = column 1.
                                    int tileX = (int)Math.Floor((float)bounds.Left / (float)(Tile.Width / 2)) - 1;
                                    int tileY = (int)Math.Ceiling((float)bounds.Bottom / (float)(Tile.Height / 2)) - 1;

                                    if (level.GetCollisionWithoutID(grabID, tileX, tileY) == TileCollision.Passable)
                                    {
                                        isGrab = 6;

                                        Point posInfo = level.GetBounds(tileX, tileY).Center;
                                        level.Gems[level.TargetGem].Position = new Vector2(posInfo.X, posInfo.Y);
                                        level.Gems[level.TargetGem].gridPosX = tileX;
                                        level.Gems[level.TargetGem].gridPosY = tileY;

                                        level.Gems[level.TargetGem].isFixed = false;
                                        grabID = -1;
                                    }
                                }
                            }
                            break;

                        case 7: // Block is in Left state
                            // Last Direction is Right
                            if (lastDirection == true)
                            {
                                // To prevent collision if ceiling is directly above
                                int tileX = (int)Math.Ceiling((float)bounds.Right / (float)(Tile.Width / 2));

                                // We force it to check for collision, and get the tile to the left of it.
                                int tileY = (int)Math.Ceiling((float)bounds.Bottom / (float)(Tile.Height / 2)) - 1;

                                // Player's current tile bounds are taken away
                                if (tileX == GridPosX)
                                {
                                    // If the target column equals the player's own GridPosX, it is
                                    // moved two columns back; the state-8 branches below move it
                                    // one column forward instead.
                                    tileX -= 2;
                                }

                                // A throw needs horizontal input and a free cell one row above the
                                // target; otherwise the block is put down if the target cell
                                // itself is free, and if neither holds the state stays 7.
                                if ((movement != 0) && level.GetCollisionWithoutID(grabID, tileX, tileY - 1) == TileCollision.Passable)
                                {
                                    isGrab = 5;
                                    isEmpty = _Empty;
                                    grabTimer = 180;

                                    // Every used entry among the first 200 of level._gems with
                                    // this grabID is thrown (true here, the same value state 4
                                    // uses for rightward input) and unfixed; grabID is cleared
                                    // only after the loop.
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].ThrowGem(true);
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty]);
                                    }

                                    grabID = -1;

                                    // Throws reuse the punch sound.
                                    attack01Sound.Play();
                                }
                                else if (level.GetCollisionWithoutID(grabID, tileX, tileY) == TileCollision.Passable)
                                {
                                    isGrab = 6;
                                    isEmpty = _Empty;
                                    grabTimer = 180;

                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty], 8);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty], 8);
                                    }

                                    grabID = -1;
                                }
                            }
                            else
                            {
                                int tileX = (int)Math.Floor((float)bounds.Left / (float)(Tile.Width / 2)) - 1;
                                int tileY = (int)Math.Ceiling((float)bounds.Bottom / (float)(Tile.Height / 2)) - 1;

                                if (tileX == GridPosX)
                                {
                                    tileX -= 2;
                                }

                                if ((movement != 0) && level.GetCollisionWithoutID(grabID, tileX, tileY - 1) == TileCollision.Passable)
                                {
                                    isGrab = 5;
                                    isEmpty = _Empty;
                                    grabTimer = 180;

                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].ThrowGem(false);
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty]);
                                    }

                                    grabID = -1;

                                    attack01Sound.Play();
                                }
                                else if (level.GetCollisionWithoutID(grabID, tileX, tileY) == TileCollision.Passable)
                                {
                                    isGrab = 6;
                                    grabTimer = 180;
                                    isEmpty = _Empty;

                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty], 8);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty], 8);
                                    }

                                    grabID = -1;
                                }
                            }
                            break;


                        case 8: // Block is in Right state
                            // Last Direction is Right
                            if (lastDirection == true)
                            {
                                // To prevent collision if ceiling is directly above
                                int tileX = (int)Math.Ceiling((float)bounds.Right / (float)(Tile.Width / 2));

                                // We force it to check for collision, and get the tile to the left of it.
                                int tileY = (int)Math.Ceiling((float)bounds.Bottom / (float)(Tile.Height / 2)) - 1;

                                // Player's current tile bounds are taken away
                                if (tileX == GridPosX)
                                {
                                    // In state 8 the own-column case shifts the target one column
                                    // forward instead of two back.
                                    tileX++;
                                }

                                if ((movement != 0) && level.GetCollisionWithoutID(grabID, tileX, tileY - 1) == TileCollision.Passable)
                                {
                                    isGrab = 5;
                                    isEmpty = _Empty;
                                    grabTimer = 180;

                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].ThrowGem(true);
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty]);
                                    }

                                    grabID = -1;

                                    attack01Sound.Play();
                                }
                                else if (level.GetCollisionWithoutID(grabID, tileX, tileY) == TileCollision.Passable)
                                {
                                    isGrab = 6;
                                    grabTimer = 180;
                                    isEmpty = _Empty;

                                    // Removing the block from gem list
                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty], 8);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty], 8);
                                    }

                                    grabID = -1;
                                }
                            }
                            else
                            {
                                int tileX = (int)Math.Floor((float)bounds.Left / (float)(Tile.Width / 2)) - 1;
                                int tileY = (int)Math.Ceiling((float)bounds.Bottom / (float)(Tile.Height / 2)) - 1;

                                if (tileX == GridPosX)
                                {
                                    tileX++;
                                }

                                if ((movement != 0) && level.GetCollisionWithoutID(grabID, tileX, tileY - 1) == TileCollision.Passable)
                                {
                                    isGrab = 5;
                                    isEmpty = _Empty;
                                    grabTimer = 180;

                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].ThrowGem(false);
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty]);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty]);
                                    }

                                    grabID = -1;

                                    attack01Sound.Play();
                                }
                                else if (level.GetCollisionWithoutID(grabID, tileX, tileY) == TileCollision.Passable)
                                {
                                    isGrab = 6;
                                    isEmpty = _Empty;
                                    grabTimer = 180;

                                    for (int i = 0; i < 200; i++)
                                    {
                                        if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                        {
                                            level._gems[i].isFixed = false;
                                        }
                                    }

                                    if (isOnGround)
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 9, isEmpty], 8);
                                    }
                                    else
                                    {
                                        sprite.PlayAnimation(animArray[(int)ColourSelf, 10, isEmpty], 8);
                                    }

                                    grabID = -1;
                                }
                            }
                            break;

                            // Nothing
                        default:
                            break;
                    }
                }
                else
                {
                    // Releasing the button: a bare request (1) or a finished throw or put (5, 6)
                    // returns to idle, a hold (2/3) becomes carrying (7/8) on the side set by the
                    // held direction, and while carrying, pressing the other way switches sides.
                    switch (isGrab)
                    {
                        case 1: // GrabBox state

                            // if not pressing grab
                            isGrab = 0;

                            break;

                        case 2: // GrabLeft state

                            // if pressing right
                            if (movement > 0)
                            {
                                isGrab = 8;
                            }
                            else
                            {
                                isGrab = 7;
                            }

                            break;

                        case 3: // GrabRight state

                            // if pressing left
                            if (movement < 0)
                            {
                                isGrab = 7;
                            }
                            else
                            {
                                isGrab = 8;
                            }

                            break;

                        case 5: // Block is thrown

                            isGrab = 0;

                            break;

                        case 6: // Block is put

                            isGrab = 0;

                            break;

                        case 7: // If block is to the left

                            // And press towards right
                            if (movement > 0)
                            {
                                isGrab = 8;
                            }

                            break;

                        case 8: // If block is to the right
                            // And press towards left
                            if (movement < 0)
                            {
                                isGrab = 7;
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Ghost mode needs the pad GhostButton (no keyboard key), no grab, attackTiming at
                // 0 and unlock level 3. While the button is held this branch repeats every frame,
                // replaying the overlays and calling Play on the looping ghost sound.
                if (controllerState.IsButtonDown(GhostButton) && isGrab == 0 && attackTiming == 0 && unlockbit >= 3)
                {
                    isGhost = true;

                    // So that Pos Info wont reset
                    changeOrbLoc = Position;

                    // Animations
                    overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 1]);
                    ControlOrbOverlay.PlayAnimation(overlayArray[(int)ColourSelf, 9]);
                    currentOverlay = PlayerOverlay.Ghost;

                    // Sounds
                    ghostSoundLoop.Play();
                }
                else
                {
                    // Leaving ghost needs the player's own cell and the cell above passable, and
                    // the cell below passable or the player grounded; until then isGhost stays set
                    // even with the button up.
                    if ((level.GetCollisionWithoutID(grabID, GridPosX, GridPosY + 1) == TileCollision.Passable || (level.GetCollisionWithoutID(grabID, GridPosX, GridPosY + 1) != TileCollision.Passable && isOnGround)) &&
                        (level.GetCollisionWithoutID(grabID, GridPosX, GridPosY - 1) == TileCollision.Passable) && level.GetCollisionWithoutID(grabID, GridPosX, GridPosY) == TileCollision.Passable)
                    {
                        isGhost = false;

                        if (isHitTimer <= 0)
                        {
                            ghostSoundLoop.Stop();
                        }
                    }
                }
            }

            // Armour sits outside the change-orb gate but after the pressed-together return; it
            // needs unlock level 4, the pad ArmourButton, no grab, isHitTimer at exactly 0 and
            // swappause at 0.
            if (unlockbit >= 4 && controllerState.IsButtonDown(ArmourButton) && isGrab == 0 && isHitTimer == 0)
            {
                if (swappause == 0)
                {
                    // Only roll out when not armed / Rise up
                    // Logic: If there is an empty block to the right.
                    if (!isArmour && currentAnimation == PlayerAction.Idle && isOnGround && lastDirection && level.GetCollision(GridPosX + 1, GridPosY - 1, 2, 2) == TileCollision.Passable)
                    {
                        // Rising needs idle on the ground, facing right, and a passable result
                        // from GetCollision starting at (GridPosX + 1, GridPosY - 1) with the
                        // arguments 2, 2; the armour is placed at column GridPosX + 2, x =
                        // (GridPosX + 2) × Tile.Width / 2.
                        isArmour = true;
                        level.callPlayerAction(PlayerAction.ArmourRise, new Vector2((GridPosX + 2) * Tile.Width / 2, position.Y), GridPosX + 2, GridPosY, true);

                        if (ColourSelf == ColourType.Red)
                        {
                            level.spriteManager.addSpriteParticle(overlayChangeOrbRed, position);
                        }
                        else
                        {
                            level.spriteManager.addSpriteParticle(overlayChangeOrbBlue, position);
                        }
                    }
                    else if (!isArmour && currentAnimation == PlayerAction.Idle && isOnGround && !lastDirection && level.GetCollision(GridPosX - 2, GridPosY - 1, 2, 2) == TileCollision.Passable)
                    {
                        // Facing left mirrors the check from GridPosX - 2 and places the armour at
                        // column GridPosX - 1.
                        isArmour = true;
                        level.callPlayerAction(PlayerAction.ArmourRise, new Vector2((GridPosX - 1) * Tile.Width / 2, position.Y), GridPosX - 1, GridPosY, false);

                        if (ColourSelf == ColourType.Red)
                        {
                            level.spriteManager.addSpriteParticle(overlayChangeOrbRed, position);
                        }
                        else
                        {
                            level.spriteManager.addSpriteParticle(overlayChangeOrbBlue, position);
                        }
                    }
                    // Roll in
                    else if (isArmour)
                    {
                        // Returning the armour needs none of the idle, ground or free-space
                        // conditions.
                        isArmour = false;
                        level.callPlayerAction(PlayerAction.ArmourReturn, position, GridPosX, GridPosY, true);
                    }

                    // Armour gets priority
                    isGrab = 0;
                    // These resets run on every press that passes the swappause check, even when
                    // no armour branch applied, so the press still cancels attacks, forces Idle
                    // and starts another 250 ms pause.
                    currentAnimation = PlayerAction.Idle;

                    chargeTiming = 0;
                    attackPart = 0;
                    attackTiming = 0;
                    swappause = 250;
                }
            }
            else if (!controllerState.IsButtonDown(ArmourButton) && swappause == 1)
            {
                // Completes the pause handshake: the decayed value 1 becomes 0 only once the
                // button is up, so holding the armour button cannot retrigger it.
                swappause = 0;
            }
        }

        /// <summary>
        /// Per-frame simulation: advances attack timers and the combo and charge state machine
        /// (only while not holding a block), handles wall-jump push-off, wall climbing and
        /// high-jump eligibility, computes horizontal speed with acceleration, drag and a rate
        /// limiter, applies gravity or climbing, lets DoJump override vertical speed, moves and
        /// rounds Position, resolves collisions, then zeroes any axis that did not move.
        /// </summary>
        public virtual void ApplyPhysics(GameTime gameTime)
        {
            // Internal time for attacks
            if (attackPart > 0 || attackCharge)
            {
                // attackTiming only grows while below 2000, so it stops somewhere in [2000, 2000 +
                // one frame). On the first call after a stage was set with timing 0, the punch
                // overlay is played with the extra true argument.
                if (attackTiming < 2000)
                {
                    if (attackTiming == 0 && !attackCharge)
                    {
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 5], true);
                    }

                    attackTiming += gameTime.ElapsedGameTime.Milliseconds;
                }

                // Overlay Timing
                if (attackTiming >= 800 && attackCharge)
                {
                    // After 800 ms of charging, the middle-charge overlay is requested every
                    // frame, and the change-orb particle spawns once, guarded by currentOverlay
                    // switching to Charge2.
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

            // So you cannot move the player when grabbing a block
            if (isGrab == 0 || isGrab == 1)
            {
                // Forward attack!
                // If player is holding the attack button
                if (isAttackDown)
                {
                    // Toggle it to false so only one single hit occurs per player press
                    if (!attackToggle)
                    {
                        // Only the press edge counts; the latch is cleared when the button is
                        // released.
                        attackToggle = true;

                        // Combo presses register only while standing still. Pressing during stage
                        // 1 or 2 advances without resetting attackTiming, so later stages are
                        // timed from the first press; for example, presses at 0 ms and 300 ms give
                        // stage 2, whose hit window opens at 510 ms.
                        if (movement == 0)
                        {
                            switch (attackPart)
                            {

                                    // For charge punch?
                                case 3:
                                    break;

                                    // Charge attacks Wii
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

                    // Determine whether you attack with charge or with punch
                    if (attackCharge && attackPart == 0)
                    {
                        // For charge attack
                        if (attackTiming >= 800)
                        {
                            // Releasing a charge held for at least 800 ms fires the charge hit:
                            // stage 1 restarts at timing 0 in AttackChargeHit with a one-off
                            // particle; a shorter hold cancels the charge back to Idle.
                            attackTiming = 0;
                            attackPart = 1;

                            if (!isAttackPointToggle)
                            {
                                isAttackPointToggle = true;

                                if (ColourSelf == ColourType.Red)
                                {
                                    level.spriteManager.addSpriteParticle(overlayChangeOrbRed, position);
                                }
                                else if (ColourSelf == ColourType.Blue)
                                {
                                    level.spriteManager.addSpriteParticle(overlayChangeOrbBlue, position);
                                }
                            }

                            currentAnimation = PlayerAction.AttackChargeHit;
                        }
                        else // Nah, doesn't allow charge attack
                        {
                            attackTiming = 0;
                            attackPart = 0;
                            currentAnimation = PlayerAction.Idle;
                            attackCharge = false;
                        }
                    }
                    else if (attackTiming >= 600 && attackCharge && attackPart >= 1)
                    {
                        // The charge hit lasts 600 ms after release, then both the charge and the
                        // stage are cleared.
                        attackTiming = 0;
                        attackPart = 0;

                        if (currentAnimation == PlayerAction.AttackChargeHit)
                        {
                            currentAnimation = PlayerAction.Idle;
                        }
                        attackCharge = false;
                    }
                }

                switch (attackPart)
                {
                    case 0: // First Phase
                        // Holding down with attack starts a charge straight from stage 0 only when
                        // the press did not open stage 1, that is, while moving sideways. Standing
                        // still, the press opens stage 1 first, and case 1 converts it to a charge
                        // after 450 ms if down and attack are still held.
                        if (toggleDown && isAttackDown)
                        {
                            attackCharge = true;
                        }
                        break;

                    case 1: // Second Phase
                        // Stage 1 ends after 450 ms unless a second press advanced it.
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
                        // Stage 2 ends 900 ms after the first press.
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
                        // Stage 3 either turns into a charge after 600 ms when down and attack are
                        // held, or ends at 1800 ms.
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

                // Full attack, because no jump
                if (attackPart > 0 && attackTiming < 1000 && !attackCharge)
                {
                    // For the first second of a combo the player cannot walk and facing snaps back
                    // to the start-of-frame value; the punch animation starts only on the frame
                    // attackTiming was reset to 0.
                    movement = 0;

                    // Because you dont want weird things
                    lastDirection = previousDirection;

                    currentAnimation = PlayerAction.Attack;

                    // New punch
                    if (attackTiming == 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 11, _Empty]);
                    }
                }
                // Charge attack
                else if (attackCharge && attackPart == 0)
                {
                    // While charging the player is rooted the same way; the charge-start animation
                    // and the Charge1 overlay begin on the frame the charge is set.
                    movement = 0;

                    lastDirection = previousDirection;

                    currentAnimation = PlayerAction.AttackCharge;

                    // New charge
                    if (attackTiming == 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 12, _Empty]);
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 2]);
                        currentOverlay = PlayerOverlay.Charge1;
                    }
                }
                // Charge attack 2nd part
                else if (attackCharge && attackPart == 1)
                {
                    // The charge hit roots the player and plays the charge-end animation with the
                    // Charge3 overlay from its first frame.
                    movement = 0;

                    lastDirection = previousDirection;

                    currentAnimation = PlayerAction.AttackChargeHit;

                    // New charge
                    if (attackTiming == 0)
                    {
                        sprite.PlayAnimation(animArray[(int)ColourSelf, 13, _Empty]);
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 4]);
                        currentOverlay = PlayerOverlay.Charge3;
                    }
                }
                // Whether not charge attack
                if (!attackCharge)
                {
                    // changed back to 'startup' from 0
                    if (attackTiming == 0)
                    {
                        // A stage start clears the hit value and the one-frame latch.
                        isAttackPointToggle = false;
                        isAttackPoint = 0;
                    }

                    #region
                    // FrameIndex 3 (45ms), 18 (450ms), 30 (900ms)
                    // When starts
                    if (attackTiming > 0 && attackTiming < 450)
                    {
                        // Punch overlays are chosen by time: slot 5 is requested before 450 ms,
                        // slot 6 from 450 to 510 ms and slot 7 from 900 to 1020 ms.
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 5]);
                    }

                    // Hit windows: value 1 from 60 to 450 ms needs stage 1, value 2 from 510 to
                    // 900 ms needs stage 2, value 3 from 1020 to 1800 ms needs stage 3. The latch
                    // keeps the value nonzero only on the first frame of a window, and the gaps at
                    // 450-510 and 900-1020 ms re-arm it.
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

                    // Second phase
                    if (attackTiming >= 450 && attackTiming < 510)
                    {
                        isAttackPointToggle = false;
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 6]);
                    }

                    if (attackTiming >= 510 && attackTiming < 900 && attackPart >= 2)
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

                    // Third phase
                    if (attackTiming >= 900 && attackTiming < 1020)
                    {
                        isAttackPointToggle = false;
                        overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 7]);
                    }

                    if (attackTiming >= 1020 && attackTiming < 1800 && attackPart >= 3)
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
                    #endregion
                }
                else
                {
                    // For the charge hit the value is 4 once, on the first frame between 60 and
                    // 600 ms after release.
                    if (attackPart == 1)
                    {
                        // changed back to 'startup' from 0
                        if (attackTiming == 0)
                        {
                            isAttackPointToggle = false;
                            isAttackPoint = 0;
                        }

                        if (attackTiming >= 60 && attackTiming < 600)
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

            }

            // In updates
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Colour State
            if (level.GetCollision((int)gridPos.X, (int)gridPos.Y + 1) != TileCollision.Passable)
            {
                // Uses the live gridPos rather than GridPosX/GridPosY, so the ground colour
                // reflects the position before this frame's move.
                ColourGroundState = level.GetColourType((int)gridPos.X, (int)gridPos.Y + 1);
            }
            else
            {
                ColourGroundState = ColourType.Null;
            }

            previousPosition = Position;

            // Wall-jump push-off: isOnWall > 0 (wall on the left) forces movement right and
            // cancels leftward speed while the 200 ms counts down, about 13 frames at 16 ms each.
            // The negative branch mirrors this for a wall on the right.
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
            else if(isWallJump && isOnWall < 0)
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

            // Climbing has to be re-established each frame by the checks below.
            isClimb = false;

            // Climb is activated when wallrunning begins
            if (Level.unlockLevel >= 1 && isTouchWall)
            {
                // Climbing a left wall needs isOnWall at exactly MaxWallJumpTime, which a fresh
                // contact sets and a running wall-jump countdown moves away from, and the sprite
                // facing left.
                if (isOnWall == MaxWallJumpTime && flip == SpriteEffects.FlipHorizontally)
                {
                    // Handling walls wi colour
                    if (level.GetColourType(GridPosX - 1, GridPosY) != ColourType.Null)
                    {
                        wallcolour = level.GetColourType(GridPosX - 1, GridPosY);
                    }


                    // If the adjacent cell reported ColourType.Null, the colour remembered from an
                    // earlier frame decides. A matching colour lets the player climb; a different
                    // one only flags a high jump.
                    if (wallcolour == ColourSelf)
                    {
                        isHighJump = false;

                        isClimb = true;

                        // Down slides, up climbs and neither clings; each case plays its wall
                        // animation and sets movementY for the climbing physics.
                        if (toggleDown)
                        {
                            movementY = 1;

                            sprite.PlayAnimation(animArray[(int)ColourSelf, 19, _Empty]);
                            currentAnimation = PlayerAction.WallDown;

                            isWallrunOv = false;
                        }
                        else
                        {
                            if (toggleUp)
                            {
                                movementY = -1;

                                sprite.PlayAnimation(animArray[(int)ColourSelf, 5, _Empty]);
                                currentAnimation = PlayerAction.WallUp;

                                if (isWallrunOv == false)
                                {
                                    isWallrunOv = true;
                                }
                            }
                            else
                            {
                                movementY = 0;

                                sprite.PlayAnimation(animArray[(int)ColourSelf, 4, _Empty]);
                                currentAnimation = PlayerAction.WallCling;

                                isWallrunOv = false;
                            }
                        }
                    }
                    else
                    {
                        isWallrunOv = false;
                        
                        // High jump with different wall colour
                        if ((((level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Red) && (ColourSelf == ColourType.Blue)) ||
                            ((level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Blue) && (ColourSelf == ColourType.Red))) && !IsOnGround)
                        {
                            isHighJump = true;
                        }
                        else
                        {
                            isHighJump = false;
                        }
                    }
                }
                else if (isOnWall == -MaxWallJumpTime && flip == SpriteEffects.None)
                {
                    // Handling walls wi colour
                    if (level.GetColourType(GridPosX + 1, GridPosY) != ColourType.Null)
                    {
                        // Mirror of the left-wall logic for a wall on the right, checked with the
                        // cell at GridPosX + 1 while facing right.
                        wallcolour = level.GetColourType(GridPosX + 1, GridPosY);
                    }

                    if (wallcolour == ColourSelf)
                    {
                        isHighJump = false;

                        isClimb = true;

                        if (toggleDown)
                        {
                            movementY = 1;

                            sprite.PlayAnimation(animArray[(int)ColourSelf, 19, _Empty]);
                            currentAnimation = PlayerAction.WallDown;

                            isWallrunOv = false;
                        }
                        else
                        {
                            if (toggleUp)
                            {
                                movementY = -1;

                                sprite.PlayAnimation(animArray[(int)ColourSelf, 5, _Empty]);
                                currentAnimation = PlayerAction.WallUp;

                                if (isWallrunOv == false)
                                {
                                    isWallrunOv = true;
                                }
                            }
                            else
                            {
                                movementY = 0;

                                sprite.PlayAnimation(animArray[(int)ColourSelf, 4, _Empty]);
                                currentAnimation = PlayerAction.WallCling;

                                isWallrunOv = false;
                            }
                        }
                    }
                    else
                    {
                        isWallrunOv = false;

                        // High jump with different wall colour
                        if ((((level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Red) && (ColourSelf == ColourType.Blue)) ||
                            ((level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Blue) && (ColourSelf == ColourType.Red))) && !IsOnGround)
                        {
                            isHighJump = true;
                        }
                        else
                        {
                            isHighJump = false;
                        }
                    }
                }
                else
                {
                    // Touching a wall without the fresh contact value or the right facing drops
                    // the climb and forgets the wall colour.
                    isClimb = false;
                    wallcolour = ColourType.Null;
                    isWallrunOv = false;
                }
            }

            // Reset wall
            if (isOnGround)
            {
                // Landing forgets the wall colour, so the next wall contact reads it afresh.
                wallcolour = ColourType.Null;
            }

            // Wall running
            #region

            if (grabTimer > 0)
            {
                // Pick-up, throw and put animations freeze horizontal motion.
                movement = 0;
                velocity.X = 0;
            }

            #endregion

            // Mix Colour
            #region
            if (Level.unlockLevel >= 1 && ((ColourGroundState == ColourType.Red && ColourSelf == ColourType.Blue) || (ColourGroundState == ColourType.Blue && ColourSelf == ColourType.Red)))
            {
                // Opposite-colour ground, once unlock level 1 is reached, selects the faster,
                // lower-drag slide constants below.
                toggleSlide = true;
            }
            else
            {
                toggleSlide = false;
            }

            float previousX = velocity.X;

            // Slide branch: with movement 1 at 60 fps each frame adds 1000 px/s and then keeps
            // 70%, approaching 0.7 × 1000 / 0.3 ≈ 2333 px/s, under the 2500 cap.
            if (toggleSlide)
            {
                // Remember that VELOCITY is calculated via ACCELERATION
                velocity.X += movement * MoveAcceleration_SameColour * elapsed;

                if (IsOnGround)
                {
                    velocity.X *= GroundDragFactor_SameColour;
                }
                else
                {
                    velocity.X *= AirDragFactor;
                }

                // Prevent any lower
                velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed_SameColour, MaxMoveSpeed_SameColour);
            }
            else
            {
                // Remember that VELOCITY is calculated via ACCELERATION
                velocity.X += movement * MoveAcceleration * elapsed;

                // Normal branch: each frame adds about 533 px/s and keeps 60%, approaching 0.6 ×
                // 533 / 0.4 ≈ 800 px/s, under MaxMoveSpeed.
                if (IsOnGround)
                {
                    velocity.X *= GroundDragFactor;
                }
                else
                {
                    velocity.X *= AirDragFactor;
                }

                // Prevent any lower
                velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            }

            // Rate limiter: speed may grow by at most 25% per frame over previousX, with a 250
            // px/s floor when growing from below 250. Trace from rest at 60 fps: raw 320 becomes
            // 250, then 312.5, 390.6, 488.3 and 610.4; from about 686 px/s on, drag rather than
            // the limiter governs and speed settles near 800.
            if (velocity.X > 0)
            {
                // If exceed boundary
                if (velocity.X > previousX * 1.25f)
                {
                    // If previous velocity too low, but current velocity too high
                    if (previousX < 250)
                    {
                        velocity.X = 250;
                    }
                    else
                    {
                        velocity.X = previousX * 1.25f;
                    }
                }

                // The shrink limit slows stopping: releasing at 800 px/s gives raw 480, but at
                // least 600 is kept, then 450, 337.5 and so on; small speeds finally vanish
                // through pixel rounding and the zeroing after collisions.
                if (velocity.X < previousX * 0.75f)
                {
                    velocity.X = previousX * 0.75f;
                }
            }
            else if (velocity.X < 0)
            {
                // Negative speeds use the mirrored limits, with a -250 px/s floor when growing
                // from above -250.
                if (velocity.X < previousX * 1.25f)
                {
                    if (previousX > -250)
                    {
                        velocity.X = -250;
                    }
                    else
                    {
                        velocity.X = previousX * 1.25f;
                    }
                }

                if (velocity.X > previousX * 0.75f)
                {
                    velocity.X = previousX * 0.75f;
                }
            }
            #endregion

            // Climbing
            if (!isClimb)
            {
                // Free fall gains about 58 px/s per frame at 60 fps and reaches MaxFallSpeed after
                // about 17 frames.
                velocity.Y = MathHelper.Clamp(velocity.Y + (GravityAcceleration * elapsed), -MaxFallSpeed, MaxFallSpeed);
            }
            else
            {
                // Climbing: 1.5 × MoveAcceleration gives 800 px/s per frame at 60 fps, kept at 60%
                // by ground drag; the steady value 0.6 × 800 / 0.4 = 1200 is clamped to 1000, and
                // with no input the vertical speed decays toward 0, which is the cling.
                velocity.Y += movementY * MoveAcceleration * elapsed * 1.5f;
                velocity.Y *= GroundDragFactor;
                velocity.Y = MathHelper.Clamp(velocity.Y, -MaxFallSpeed, MaxFallSpeed);
            }

            // DoJump runs after gravity and may replace velocity.Y outright during a jump window.
            velocity.Y = DoJump(velocity.Y, gameTime);

            // Apply velocity
            Position += velocity * elapsed;
            // Rounding to whole pixels keeps collision math on integers and makes the equality
            // tests below meaningful; as a result a speed under half a pixel per frame produces no
            // movement on that axis.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // HandleCollisions may push Position back; an axis that ends where it started has its
            // velocity zeroed. This also zeroes velocity.Y on every grounded frame, because
            // gravity's one-pixel push into the floor is resolved back out.
            HandleCollisions();

            // If collide horizontally, zero X velocity so that players help not affected by the boost from same colour
            if (Position.X == previousPosition.X)
            {
                velocity.X = 0;
            }

            // If collide vertically, zero Y velocity so that jumping stops.
            if (Position.Y == previousPosition.Y)
            {
                velocity.Y = 0;
            }
        }

        /// <summary>
        /// Returns the vertical speed for this frame. A jump starts on the press edge (!wasJumping)
        /// when grounded, climbing or flagged for a high jump; from then jumpTime accumulates and
        /// velocity.Y is replaced by the launch curve until the window (0.18 s, or 0.38 s for a
        /// high jump) passes. Releasing the button does not shorten the jump, because the else
        /// branch keeps the curve running.
        /// </summary>
        private float DoJump(float velocityY, GameTime gameTime)
        {
            // Jump max height
            int unlockbit = Level.unlockLevel;

            // flipVal is 1 when facing right and is passed to the dust particles.
            int flipVal = 0;

            if (lastDirection)
            {
                flipVal = 1;
            }
            else
            {
                flipVal = 0;
            }

            if (isJumping)
            {
                // Jumping from opposite-colour ground after unlock level 1 always makes a high
                // jump.
                if (Level.unlockLevel >= 1 && ((ColourGroundState == ColourType.Red && ColourSelf == ColourType.Blue) || (ColourGroundState == ColourType.Blue && ColourSelf == ColourType.Red)))
                {
                    isHighJump = true;
                }

                // isWallJump is cleared for fresh ground jumps, for same-colour walls and below
                // unlock level 1, and set only on the press edge while isOnWall is nonzero against
                // an opposite-colour wall; otherwise it keeps its previous value.
                if (Level.unlockLevel < 1 || (!wasJumping && IsOnGround) || wallcolour == ColourSelf)
                {
                    isWallJump = false;
                }
                else if (Level.unlockLevel >= 1 && (!wasJumping && (IsOnWall != 0)))
                {
                    if ((wallcolour == ColourType.Red && ColourSelf == ColourType.Blue) || (wallcolour == ColourType.Blue && ColourSelf == ColourType.Red))
                    {
                        isWallJump = true;
                    }
                }

                if ((!wasJumping && (IsOnGround || isClimb || isHighJump)) || jumpTime > 0)
                {
                    // First-frame effects: wall jumps play the wall-jump sound, dust and
                    // animation, high jumps the super-jump sound and dust, and plain jumps the
                    // jump sound.
                    if (jumpTime == 0)
                    {
                        if (isWallJump)
                        {
                            walljumpSound.Play();

                            walljumpOvPos = Position;
                            walljumpOvPos.Y -= 149;
                            walljumpOvPos.X -= 49;

                            level.spriteManager.addSpriteParticle(overlayWalljump, walljumpOvPos, flipVal);


                             sprite.PlayAnimation(animArray[(int)ColourSelf, 6, isEmpty], true);
                        }
                        else if (isHighJump)
                        {
                            sjumpSound.Play();

                            jumpOvPos = Position;
                            jumpOvPos.Y -= 245;
                            jumpOvPos.X -= 40;

                            level.spriteManager.addSpriteParticle(overlayJump, jumpOvPos, flipVal);
                        }
                        else
                        {
                            // Run
                            jumpSound.Play();
                        }
                    }
                    // jumpTime grows here only while the button is held; the release branch below
                    // advances it too.
                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    sprite.PlayAnimation(animArray[(int)ColourSelf, 2, _Empty]);
                    currentAnimation = PlayerAction.Jump;


                }

                //Assignment
                if (isHighJump && 0.0f < jumpTime && jumpTime <= MaxHighJumpTime)
                {
                    // Trace at 60 fps after the first frame, t = 0.0167 s. Normal jump: (0.0167 /
                    // 0.18)^0.14 ≈ 0.72, so velocity ≈ -10000 × 0.28 = -2830 px/s, and at t = 0.09
                    // s 0.5^0.14 ≈ 0.91 gives about -925. High jump: (0.0167 / 0.38)^0.14 ≈ 0.65,
                    // about -3540 px/s, then a longer decline to 0 at 0.38 s.
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxHighJumpTime, JumpControlPower));
                }
                else if (0.0f < jumpTime && jumpTime <= MaxJumpTime)
                {
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
                }
                else
                {
                    // Reaches max jump
                    jumpTime = 0;
                    // Window over: jumpTime returns to 0 and gravity takes over; because
                    // wasJumping stays true while the button is held, a new jump needs a fresh
                    // press.
                    isHighJump = false;
                }
            }
            else
            {
                // With the button released, an active jump continues along the same curve.
                if (jumpTime > 0)
                {
                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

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
                        // Reaches max jump
                        jumpTime = 0;
                        isHighJump = false;
                    }
                }
            }

            // Storing in external variable to be called in future state
            wasJumping = isJumping;

            return velocityY;
        }

        /// <summary>
        /// Pushes the hitbox out of every overlapping non-passable tile near it along the shallower
        /// axis, and sets isOnGround, isOnWall and isTouchWall from those pushes. Death spikes call
        /// onHitBy and, if that reports no HP left, OnKilled. When a block is held, a second pass
        /// checks the tile-wide box beside the player and either drops the block or pushes the
        /// player back.
        /// </summary>
        private void HandleCollisions()
        {
            // For colour blocks
            ColourType newColour;
            // In ghost mode ColourSelf is passed to GetCollisionColour, otherwise ColourType.Null.
            if (isGhost)
            {
                newColour = ColourSelf;
            }
            else
            {
                newColour = ColourType.Null;
            }


            // Get the player's bounding rectangle and find neighbouring tiles
            Rectangle bounds = BoundingRectangle;
            // Worked with a half-tile of 32 px and a hitbox spanning x 70..150, y 30..190: columns
            // run from floor(70/32) - 1 = 1 to ceil(150/32) - 1 = 4, rows from floor(31/32) - 1 =
            // -1 to ceil(191/32) - 1 = 5. The +1 on the bottom makes the scan include the row
            // under feet resting exactly on a row boundary.
            int leftTile = (int)Math.Floor((float)bounds.Left / (float)(Tile.Width / 2)) - 1;
            int rightTile = (int)Math.Ceiling(((float)bounds.Right / (float)(Tile.Width / 2))) - 1;
            int topTile = (int)Math.Floor((float)(bounds.Top + 1) / (float)(Tile.Height / 2)) - 1;
            int bottomTile = (int)Math.Ceiling(((float)(bounds.Bottom + 1) / (float)(Tile.Height / 2))) - 1;

            // Reset flag to search for ground collision
            isOnGround = false;

            // Check ground
            isTouchWall = false;

            // For each potentially collideing tile..
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable..
                    TileCollision collision = level.GetCollisionColour(grabID, x, y, newColour);

                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude
                        Rectangle tileBounds = level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                        // A zero depth is treated as no overlap.
                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Collision between player and block
                            if (previousBottom <= tileBounds.Top)
                            {
                                // Ground only when the previous bottom was at or above this tile's
                                // top, so a tile entered from the side or from below never grounds
                                // the player.
                                isOnGround = true;
                            }

                            // Shallower-axis resolution: vertical when the Y overlap is not larger
                            // than the X overlap, and always vertical for platforms. Platforms
                            // push the player only once IsOnGround has been set, so they can be
                            // passed from below.
                            if ((absDepthY <= absDepthX || collision == TileCollision.Platform))
                            {
                                if (collision == TileCollision.Impassable || IsOnGround || collision == TileCollision.Object || collision == TileCollision.DeathSpike)
                                {
                                    // Resolve the collision along the Y axis.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);

                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                                // Touching a death spike vertically counts as a hit; onHitBy
                                // returns true once HP is at or below 0.
                                if (collision == TileCollision.DeathSpike && onHitBy(null))
                                {
                                    OnKilled(null);
                                }
                            }
                            else
                            {
                                // Sideways pushes skip platforms and, while grounded, tiles in the
                                // bottom row, so the floor under the feet never shoves the player
                                // sideways.
                                if (collision != TileCollision.Platform && ((y != bottomTile) || !IsOnGround))
                                {
                                    // Resolve the collision along the X axis.
                                    Position = new Vector2(Position.X + depth.X, Position.Y);

                                    // Perform further collisions with the new bounds.
                                    if (collision == TileCollision.DeathSpike)
                                    {
                                        // Perform enemy hit function
                                        if (onHitBy(null))
                                        {
                                            OnKilled(null);
                                        }
                                    }
                                    else
                                    {
                                        // Horizontal Collision with wall just set player in wall state, irregardless of the block colour.
                                        if (depth.X > 0)
                                        {
                                            // Left wall
                                            isOnWall = MaxWallJumpTime;
                                            // A positive depth.X pushes the player right, meaning
                                            // the wall is on the left; the climbing and wall-jump
                                            // logic read the sign of isOnWall.
                                            isTouchWall = true;
                                        }
                                        else if (depth.X < 0)
                                        {
                                            // Right wall
                                            isOnWall = -MaxWallJumpTime;
                                            isTouchWall = true;
                                        }
                                    }
                                    // The bounding box is recomputed after each push so later
                                    // tiles are tested against the corrected position.
                                    bounds = BoundingRectangle;

                                    // Toggle slide expires since player changes direction
                                    toggleSlide = false;
                                }
                                else
                                {
                                    if (collision == TileCollision.DeathSpike)
                                    {
                                        // Perform enemy hit function
                                        if (onHitBy(null))
                                        {
                                            OnKilled(null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (isOnGround)
            {
                // Landing clears the wall counter, ending any wall-jump push-off and climb
                // eligibility.
                isOnWall = 0;
            }

            // Save the new bounds bottom.
            previousBottom = bounds.Bottom;

            // Additional for grabbed blocks
            if (isGrab == 2 || isGrab == 3 || isGrab == 7 || isGrab == 8)
            {
                // Second pass for a held block (states 2, 3, 7, 8): the cell range is computed
                // from GrabBoundingRectangle without the extra surrounding row and column.
                bounds = GrabBoundingRectangle;

                // Don't need to do collision check round, just the 2 directions
                leftTile = (int)Math.Floor((float)bounds.Left / (float)(Tile.Width / 2));
                rightTile = (int)Math.Ceiling(((float)bounds.Right / (float)(Tile.Width / 2))) - 1;
                topTile = (int)Math.Floor((float)bounds.Top / (float)(Tile.Height / 2));
                bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / (float)(Tile.Height / 2))) - 1;


                // Once any tile at or below the feet level is met, later vertical overlaps in this
                // pass count toward dropping the block regardless of tile type.
                bool stillGrounded = false;

                for (int y = topTile; y <= bottomTile; ++y)
                {
                    for (int x = leftTile; x <= rightTile; ++x)
                    {
                        // Collides with tile
                        TileCollision collision = level.GetCollisionWithoutID(grabID, x, y);

                        if (collision != TileCollision.Passable)
                        {
                            // Determine collision depth (with direction) and magnitude
                            Rectangle tileBounds = level.GetBounds(x, y);
                            Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                            if (depth != Vector2.Zero)
                            {
                                float absDepthX = Math.Abs(depth.X);
                                float absDepthY = Math.Abs(depth.Y);

                                if ((absDepthY < absDepthX || collision == TileCollision.Platform))
                                {
                                    if (previousBottom <= tileBounds.Top)
                                    {
                                        stillGrounded = true;
                                    }

                                    // A vertical overlap deeper than 10 px drops the block: the
                                    // first matching gem is unfixed, the player returns to
                                    // empty-handed, grabID is cleared and the method returns at
                                    // once.
                                    if ((collision == TileCollision.Impassable || stillGrounded || collision == TileCollision.Object || collision == TileCollision.ActiveObject || collision == TileCollision.DeathSpike) && absDepthY > 10)
                                    {
                                        isGrab = 5;

                                        for (int i = 0; i < 200; i++)
                                        {
                                            if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                            {
                                                level._gems[i].isFixed = false;
                                                break;
                                            }
                                        }

                                        // Repeat for at least another until block is properly put back
                                        isEmpty = _Empty;

                                        grabID = -1;

                                        return;
                                    }
                                }
                                else
                                {
                                    if (collision == TileCollision.Impassable || collision == TileCollision.Object || collision == TileCollision.ActiveObject || collision == TileCollision.DeathSpike)
                                    {
                                        // Resolve the collision along the X axis.
                                        if (previousDirection == lastDirection)
                                        {
                                            // Sideways: if the facing did not change this frame
                                            // the player is pushed back by the block's overlap; if
                                            // the player turned this frame, the block is dropped
                                            // instead.
                                            Position = new Vector2(Position.X + depth.X, Position.Y);
                                        }
                                        else
                                        {
                                            isGrab = 5;

                                            for (int i = 0; i < 200; i++)
                                            {
                                                if (level._gems[i].isUsed == true && level._gems[i].gemID == grabID)
                                                {
                                                    level._gems[i].isFixed = false;
                                                }
                                            }

                                            // Repeat for at least another until block is properly put back
                                            isEmpty = _Empty;

                                            grabID = -1;

                                            return;
                                        }

                                        // Perform further collisions with the new bounds.
                                        bounds = GrabBoundingRectangle;

                                        // Toggle slide expires since player changes direction
                                        toggleSlide = false;
                                    }
                                    else
                                    {
                                        // Other collision types are ignored in this pass.
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the player dead and plays slot 3, the heavy-hit start; the killed sound plays only
        /// on the transition from alive, so repeated calls stay silent.
        /// </summary>
        public void OnKilled(Enemy killedBy)
        {
            if (isAlive)
            {
                killedSound.Play();
            }

            isAlive = false;
            sprite.PlayAnimation(animArray[(int)ColourSelf, 3, _Empty]);
        }

        /// <summary>
        /// Applies a hit only when alive and outside the 2500 ms invulnerability window: it starts
        /// both timers, switches to Die, plays the looping ghost sound and the Die slot animation,
        /// and lowers HP by one if it is below 100. Returns true whenever HP is 0 or less, even on
        /// calls that applied no hit; with maxHP 3, three hits at least 2.5 s apart are needed.
        /// </summary>
        public virtual bool onHitBy(Enemy hitby)
        {
            if (isAlive && isHitTimer <= 0)
            {
                // Set hit timer
                isHitTimer = 2500;
                isHelplessTimer = 1500;

                // Set heavy hit animation
                currentAnimation = PlayerAction.Die;
                ghostSoundLoop.Play();
                sprite.PlayAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);

                if (currentHP < 100)
                {
                    currentHP--;
                }
            }

            if (currentHP <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plays slot 11, the attack string animation, without changing currentAnimation, so the
        /// next Update may choose another animation.
        /// </summary>
        public void OnReachedExit()
        {
            sprite.PlayAnimation(animArray[(int)ColourSelf, 11, _Empty]);
        }

        /// <summary>
        /// Draws nothing outside Solo and Split_Player. Otherwise it sets flip from lastDirection,
        /// draws the body, starts the recovery pose when the heavy hit finishes on the ground,
        /// spawns dust and plays sounds on chosen frames, draws the effect overlay with per-state
        /// offsets, and moves the change orb toward the player.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if ((level.controlState != ControlState.Solo) && (level.controlState != ControlState.Split_Player))
            {
                return;
            }

            if (!lastDirection)
            {
                flip = SpriteEffects.FlipHorizontally;
            }
            else
            {
                flip = SpriteEffects.None;
            }

            // For unpausing
            bool playerStatus = false;

            // A frame with zero elapsed time is treated as paused: sprites still draw, but the
            // frame-keyed sounds are suppressed.
            if (gameTime.ElapsedGameTime.TotalMilliseconds == 0)
            {
                playerStatus = true;
            }

            // For InGhost colour
            bool returnVal;

            if (isGhost || isArmour || (isHitTimer > 0 && isAlive))
            {
                returnVal = sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip, 160);
            }
            else
            {
                returnVal = sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
            }

            // A false return from sprite.Draw is treated as the heavy-hit animation having
            // finished; only living, grounded players whose hit timer still runs switch to
            // isRecover.
            if (isHitTimer > 0 && isAlive && IsOnGround && !returnVal)
            {
                // Start recover animation once heavy hit animation completes
                currentAnimation = PlayerAction.isRecover;
                sprite.PlayAnimation(animArray[(int)ColourSelf, 18, /*Empty*/ isEmpty]);
            }

            // Determine frame of overlay
            int flipVal = 0;

            // Footstep events fire on frames 1, 5, 9, 13 and 17 of Run or WallUp: wall running
            // spawns wall dust with flipVal 1 when facing right, sliding runs spawn run dust with
            // flipVal 1 when facing left, and plain runs only play footsteps.
            if (currentAnimation == PlayerAction.Run || currentAnimation == PlayerAction.WallUp)
            {
                if (sprite.FrameIndex == 1 || sprite.FrameIndex == 5 || sprite.FrameIndex == 9 || sprite.FrameIndex == 13 || sprite.FrameIndex == 17)
                {
                    if (currentAnimation == PlayerAction.WallUp)
                    {
                        wallrunOvPos = Position;
                        wallrunOvPos.X -= 49;

                        if (lastDirection)
                        {
                            flipVal = 1;
                        }

                        level.spriteManager.addSpriteParticle(overlayWallrun, wallrunOvPos, flipVal);

                        if (playerStatus == false)
                        {
                            // Then choose sound
                            wallrunSound.Play();
                        }
                    }
                    else if (currentAnimation == PlayerAction.Run && toggleSlide)
                    {
                        runOvPos = Position;
                        runOvPos.Y -= 145;
                        runOvPos.X -= 100;

                        // Unflip if last Direction is 1
                        if (lastDirection == false)
                        {
                            flipVal = 1;
                        }

                        level.spriteManager.addSpriteParticle(overlayRun, runOvPos, flipVal);

                        if (playerStatus == false)
                        {
                            wallrunSound.Play();
                        }
                    }
                    else
                    {
                        if (playerStatus == false)
                        {
                            // Play run sound
                            runSound.Play();
                        }
                    }
                }
            }

            if (currentAnimation == PlayerAction.WallDown)
            {
                walldustTimer++;

                if (walldustTimer > 4)
                {
                    walldustTimer = 0;

                    wallrunOvPos = Position;
                    wallrunOvPos.Y -= 200;
                    wallrunOvPos.X -= 49;

                    // Unflip if last Direction is 1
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

            if (currentAnimation == PlayerAction.Attack)
            {
                // Punch sounds fire on frames 1, 18 and 30, matching the three combo hits.
                if (sprite.FrameIndex == 1 || sprite.FrameIndex == 18 || sprite.FrameIndex == 30)
                {
                    if (playerStatus == false)
                    {
                        // Play attack sound
                        attack01Sound.Play();
                    }
                }
            }

            if (currentAnimation == PlayerAction.AttackCharge)
            {
                if (sprite.FrameIndex == 1)
                {
                    if (playerStatus == false)
                    {
                        charge01Sound.Play();
                    }
                }
            }

            // The charge loop starts on frame 20 of AttackCharge and keeps playing while that
            // animation is at frame 20 or later; any other state or frame stops it.
            if (currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex == 20)
            {
                if (playerStatus == false)
                {
                    charge02SoundLoop.Play();
                }
            }
            else if (!(currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex >= 20))
            {
                charge02SoundLoop.Stop();
            }

            // The first frame of the charge hit ends the loop and plays the release sound.
            if (currentAnimation == PlayerAction.AttackChargeHit && sprite.FrameIndex == 1)
            {
                charge02SoundLoop.Stop();

                if (playerStatus == false)
                {
                    charge03Sound.Play();
                }
            }

            // Offset for player hands
            Vector2 testOffset = new Vector2(0, 0);

            // Draw Overlay layer separately
            if (isGhost)
            {
                // The overlay is drawn only in ghost, charge and attack states: charge stage 2
                // sits 20 px toward the back and 8 px down, the charge hit 180 px and punches 100
                // px ahead of the player and 10 px up, both with the extra argument 225.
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
                        testOffset = new Vector2(-20, 8);
                    }
                    else
                    {
                        testOffset = new Vector2(20, 8);
                    }

                    overlayFront01.Draw(gameTime, spriteBatch, Position + testOffset + level.drawTranslate, flip);
                }
            }
            else if (currentAnimation == PlayerAction.AttackChargeHit)
            {
                if (lastDirection)
                {
                    testOffset = new Vector2(180, -10);
                }
                else
                {
                    testOffset = new Vector2(-180, -10);
                }

                overlayFront01.Draw(gameTime, spriteBatch, Position + testOffset + level.drawTranslate, flip, 225);
            }
            else if (currentAnimation == PlayerAction.Attack)
            {
                if (lastDirection)
                {
                    testOffset = new Vector2(100, -10);
                }
                else
                {
                    testOffset = new Vector2(-100, -10);
                }

                overlayFront01.Draw(gameTime, spriteBatch, Position + testOffset + level.drawTranslate, flip, 225);
            }

            testOffset = new Vector2(0, 100);

            // ChangeOrbOverlay is drawn 100 px below Position every frame; when its Draw returns
            // false its frame index is set to -1.
            if(!ChangeOrbOverlay.Draw(gameTime, spriteBatch, Position + testOffset + level.drawTranslate, 225))
            {
                ChangeOrbOverlay.FrameIndex = -1;
            }

            // Orb homing: differences are truncated to whole pixels and the step uses their sum,
            // so the orb moves 3 px per elapsed millisecond split across the axes. At 16 ms per
            // frame an orb 300 px to the left moves 48 px right; one 300 px left and 300 px above
            // moves 24 px on each axis.
            if (isChangeOrb != 0 || isGhost)
            {
                long differenceX = (long)Math.Abs(changeOrbLoc.X - Position.X);
                long differenceY = (long)Math.Abs(changeOrbLoc.Y - Position.Y);

                Vector2 newChangeOrbLoc = changeOrbLoc;

                // Within a pixel on both axes the flight is over and the orb is not moved further.
                if ((differenceX + differenceY) == 0 && !isGhost)
                {
                    isChangeOrb = 0;
                }
                else if(!isGhost)
                {
                    newChangeOrbLoc.X = changeOrbLoc.X + (((Position.X - changeOrbLoc.X) / (differenceX + differenceY)) * gameTime.ElapsedGameTime.Milliseconds * 3);
                    newChangeOrbLoc.Y = changeOrbLoc.Y + (((Position.Y - changeOrbLoc.Y) / (differenceX + differenceY)) * gameTime.ElapsedGameTime.Milliseconds * 3);
                }
                else
                {
                    // In ghost mode the orb is held 40 px above the player instead of flying.
                    changeOrbLoc = Position + new Vector2(0, -40);
                }

                // Drawing continues while the orb is on the same side of the player on at least
                // one axis, while the isChangeOrb countdown is above 1, or in ghost mode; once the
                // step reaches or crosses the player on both axes, the flight ends with a
                // change-orb particle.
                if ((newChangeOrbLoc.X > Position.X && changeOrbLoc.X > Position.X) || (newChangeOrbLoc.X < Position.X && changeOrbLoc.X < Position.X) ||
                    (newChangeOrbLoc.Y > Position.Y && changeOrbLoc.Y > Position.Y) || (newChangeOrbLoc.Y < Position.Y && changeOrbLoc.Y < Position.Y) ||
                    isChangeOrb > 1 || isGhost)
                {
                    // If not hit by ghost colour
                    if (isChangeOrb > 1)
                    {
                        isChangeOrb--;
                    }

                    ControlOrbOverlay.Draw(gameTime, spriteBatch, (changeOrbLoc + level.drawTranslate), SpriteEffects.None);

                    changeOrbLoc = newChangeOrbLoc;
                }
                else
                {
                    // New ChangeOrb Animation Sense activation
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
        }

        /// <summary>
        /// Starts an orb flight from orbLoc toward the player: the 250 ms swap pause begins,
        /// isChangeOrb 5 guarantees at least four drawn frames, and the control-orb animation plays
        /// in the current colour.
        /// </summary>
        public virtual void setChangeOrb(Vector2 orbLoc)
        {
            swappause = 250;
            isChangeOrb = 5;
            changeOrbLoc = orbLoc;
            ControlOrbOverlay.PlayAnimation(overlayArray[(int)ColourSelf, 9]);
        }
    }
}

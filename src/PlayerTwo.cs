/*
 * Implements a controllable platformer character for one of two player slots. Each Update reads
 * keyboard and gamepad input into per-frame flags, counts down the hit and helpless timers and
 * runs ApplyPhysics, which handles attack combo and charge timing, wall cling and wall jump,
 * colour-dependent sliding, DoJump and then HandleCollisions; Update then picks the body animation
 * from the resulting state. Draw renders the sprite and effect overlays, fires frame-synchronised
 * sounds and dust particles, and switches a helpless player into recovery once the hit animation
 * ends. Grabbing and throwing gems runs as an integer state machine in isGrab that GetInput
 * advances, hitBlock completes and HandleCollisions can abort. All body art comes from animArray,
 * indexed by colour, action and whether a gem is held, which the constructor fills through
 * LoadContent2 before Reset plays the first animation.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Duality
{
	/// <summary>
	/// Inherits from Player the shared state that this class reads and writes, such as position,
	/// isAlive, lastDirection, ColourSelf, isGrab, isAttackPoint, the hit and helpless timers and
	/// the GridPosX/GridPosY cell fields.
	/// </summary>
	class PlayerTwo : Player
	{
		#region Properties

		/// <summary>
		/// Returns the same object as the public level field assigned in the constructor.
		/// </summary>
		public Level Level { get { return level; } }

		public bool IsAlive { get { return isAlive; } }

		/// <summary>
		/// The setter writes the position field at once, and HandleCollisions depends on that:
		/// after each push it rereads BoundingRectangle, which is computed from Position.
		/// </summary>
		public Vector2 Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Velocity is in pixels per second, since ApplyPhysics adds velocity multiplied by elapsed
		/// seconds to Position.
		/// </summary>
		public Vector2 Velocity
		{
			get { return velocity; }
			set { velocity = value; }
		}

		/// <summary>
		/// Recomputed by every HandleCollisions call: true only when the player overlapped a solid
		/// tile whose top was at or below the previous frame's bottom edge.
		/// </summary>
		public bool IsOnGround { get { return isOnGround; } }
		
		/// <summary>
		/// A signed millisecond counter, not a flag: +MaxWallJumpTime after a wall pushed the
		/// player right, -MaxWallJumpTime after one pushed left, counted toward zero during a wall
		/// jump and zeroed on landing.
		/// </summary>
		public int IsOnWall { get { return isOnWall; } }

		#endregion

		#region Collision Detection Properties

		//Current user position
		public override Rectangle BoundingRectangle
		{
			// Offsets the sprite's top-left corner (Position minus the sprite origin) by
			// localBounds; for example a top-left of (200, 100) with localBounds (30, 11, 39, 84)
			// gives the box (230, 111, 39, 84).
			get
			{
				int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X;
				int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y;

				return new Rectangle(left, top, localBounds.Width, localBounds.Height);
			}
		}

		/// <summary>
		/// A one-tile area next to the player's feet on the facing side; HandleCollisions tests it
		/// against the level while a gem is held.
		/// </summary>
		public override Rectangle GrabBoundingRectangle
		{
			get
			{
				// lastDirection true means facing right, so the box starts at the player's right
				// edge; otherwise it ends at the left edge.
				if (lastDirection)
				{
					int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X + localBounds.Width;
					// The top is set one tile height above the box bottom and then lowered by 20,
					// and the height is cut by 20 to match, so the bottom stays level with the
					// player's feet.
					int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;

					return new Rectangle(left, top + 20, Tile.Width, Tile.Height-20);
				}
				else
				{
					int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X - Tile.Width;
					int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;

					return new Rectangle(left, top + 20, Tile.Width, Tile.Height-20);
				}
			}
		}

		/// <summary>
		/// Same vertical placement as the grab box but two tiles wide, reaching outward from the
		/// facing side.
		/// </summary>
		public override Rectangle AttackBoundingRectangle
		{
			get
			{
				if (lastDirection)
				{
					int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X + localBounds.Width;
					int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;

					return new Rectangle(left, top + 20, Tile.Width * 2, Tile.Height-20);
				}
				else
				{
					// Facing left, the box starts two tile widths left of the player's left edge
					// so that it ends exactly at that edge.
					int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X - Tile.Width * 2;
					int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;

					return new Rectangle(left, top + 20, Tile.Width * 2, Tile.Height-20);
				}
			}
		}

		/// <summary>
		/// A 10×10 square just outside the facing edge, starting 10 pixels below the line one tile
		/// height above the player's bottom.
		/// </summary>
		public override Rectangle GrabHitBoundingRectangle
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
					int left = (int)Math.Round(Position.X - sprite.Origin.X) + localBounds.X - 10;
					int top = (int)Math.Round(Position.Y - sprite.Origin.Y) + localBounds.Y + localBounds.Height - Tile.Height;

					return new Rectangle(left, top + 10, 10, 10);
				}
			}
		}

		#endregion

		#region Animation Declaration

		Animation idleAnimation;
		Animation runAnimation;
		Animation jumpAnimation;
		Animation celebrateAnimation_Red;
		Animation celebrateAnimation_Blue;
		Animation dieAnimation;
		/// <summary>
		/// Set in Draw from the sign of Velocity.X and left unchanged at zero; ApplyPhysics reads
		/// it for the wall-cling checks, so those use the facing from the last draw.
		/// </summary>
		SpriteEffects flip = SpriteEffects.None;
		/// <summary>
		/// Plays the body animation; Update, ApplyPhysics, DoJump, hitBlock and Draw all change
		/// what it plays, so whichever call comes last in a frame decides it.
		/// </summary>
		AnimationPlayer sprite;

		//Default Players
		Animation idleAnimation_Red;
		Animation runAnimation_Red;
		Animation jumpAnimation_Red;
		//Gem Players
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

		//Default Players
		Animation idleAnimation_Blue;
		Animation runAnimation_Blue;
		Animation jumpAnimation_Blue;
		//Gem Players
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

		Animation ghostOverlay_Red;
		Animation Charge1Overlay_Red;
		Animation Charge2Overlay_Red;
		Animation Charge3Overlay_Red;
		Animation Attack1Overlay_Red;
		Animation Attack2Overlay_Red;
		Animation Attack3Overlay_Red;

		Animation ghostOverlay_Blue;
		Animation Charge1Overlay_Blue;
		Animation Charge2Overlay_Blue;
		Animation Charge3Overlay_Blue;
		Animation Attack1Overlay_Blue;
		Animation Attack2Overlay_Blue;
		Animation Attack3Overlay_Blue;

		Animation jumpOverlay;
		/// <summary>
		/// overlayJump, overlayWalljump, overlayRun, overlayWallrun and overlayWalldust hold the
		/// handles that SpriteManager.addSprite returned in LoadContent2, and each is passed to
		/// addSpriteParticle to spawn that dust effect.
		/// </summary>
		int overlayJump = 0;
		/// <summary>
		/// The overlay positions start at (-1, -1) and are overwritten from Position right before
		/// each particle spawn.
		/// </summary>
		Vector2 jumpOvPos;
		Animation walljumpOverlay;
		int overlayWalljump = 0;
		Vector2 walljumpOvPos;
		Animation walldustOverlay;
		int overlayWalldust = 0;
		/// <summary>
		/// Counts Draw calls while in the WallDown state; a dust particle spawns each time it
		/// passes 4.
		/// </summary>
		int walldustTimer = 0;
		Vector2 walldustPos;
		Animation runOverlay;
		int overlayRun = 0;
		Vector2 runOvPos;
		Animation wallrunOverlay;
		int overlayWallrun = 0;
		Vector2 wallrunOvPos;
		/// <summary>
		/// Set while running up a wall in the player's own colour and cleared by every other cling
		/// or no-wall branch.
		/// </summary>
		bool isWallrunOv = false;

		Animation glowOverlay;

		/// <summary>
		/// Records which front overlay was last started, so the charge-orb particle in ApplyPhysics
		/// is added only on the change into Charge2 and not every frame.
		/// </summary>
		PlayerOverlay currentOverlay;
		/// <summary>
		/// Draws the front effect (ghost, charge or attack stance) that Draw places relative to
		/// Position.
		/// </summary>
		AnimationPlayer overlayFront01;

		//Animation
		//[COLOUR , ECHELON , LOC]
		Animation[,,] animArray;
		//Overlay
		//[TYPE , EFFECT]
		Animation[,] overlayArray;

		#endregion

		/// <summary>
		/// Assigned from animArray in the constructor, so it can only be set after LoadContent2 has
		/// filled the array.
		/// </summary>
		Animation lastAnim;

		/// <summary>
		/// _Empty and _Full are the third index of animArray and the only values stored in isEmpty:
		/// 0 for no gem held, 1 for holding one.
		/// </summary>
		private const int _Empty = 0;

		private const int _Full = 1;

		/// <summary>
		/// Horizontal acceleration in pixels per second squared; with the 0.6 drag applied every
		/// frame, the per-frame rate limit in ApplyPhysics shapes the actual speed more than these
		/// values do.
		/// </summary>
		private const float MoveAcceleration = 20000.0f;
		private const float MaxMoveSpeed = 1000.0f;
		private const float GroundDragFactor = 0.6f;
		private const float AirDragFactor = 0.6f;
		/// <summary>
		/// MaxJumpTime and MaxHighJumpTime are seconds of rising time in DoJump; JumpControlPower
		/// is the exponent of its velocity curve.
		/// </summary>
		private const float MaxJumpTime = 0.18f;
		private const float JumpLaunchVelocity = -5500.0f;
		private const float GravityAcceleration = 3000.0f;
		private const float MaxFallSpeed = 1000.0f;
		private const float JumpControlPower = 0.18f;
		/// <summary>
		/// Used in place of the plain movement values when toggleSlide is set, that is when the
		/// ground below is the opposite colour to the player.
		/// </summary>
		private const float MoveAcceleration_SameColour = 42000.0f;
		private const float MaxMoveSpeed_SameColour = 1000.0f;
		private const float GroundDragFactor_SameColour = 0.6f;
		private const float AirDragFactor_SameColour = 0.6f;
		private const float MaxHighJumpTime = 0.34f;
		/// <summary>
		/// Unlike the jump times this is in milliseconds; it is the magnitude that HandleCollisions
		/// writes to isOnWall and that ApplyPhysics compares against exactly.
		/// </summary>
		private const int MaxWallJumpTime = 200;
		private const float MoveStickScale = 1.0f;
		/// <summary>
		/// GetInput also tests Buttons.X directly for grabbing, so on a gamepad X feeds both the
		/// attack flag and the grab state machine.
		/// </summary>
		private const Buttons JumpButton = Buttons.A;
		private const Buttons LiftButton = Buttons.B;
		private const Buttons HideButton = Buttons.Y;
		private const Buttons AttackButton = Buttons.X;

		/// <summary>
		/// Third index into animArray; set to _Full when hitBlock picks up a gem and back to _Empty
		/// when it is thrown, placed or dropped.
		/// </summary>
		public int isEmpty;

        /// <summary>
        /// Milliseconds of pick-up or throw animation; while positive, horizontal input is ignored
        /// and velocity.X is forced to zero.
        /// </summary>
        int grabTimer = 0;

		//Update State
		public PlayerAction currentAnimation;

		#region Sound Declaration

		SoundEffect killedSound;
		SoundEffect jumpSound;
		SoundEffect runSound;
		SoundEffect charge01Sound;
		SoundEffect charge02Sound;
		/// <summary>
		/// A looping instance of the charge sound, so it can be started at a frame of the charge
		/// animation in Draw and stopped on release or on the charged hit.
		/// </summary>
		SoundEffectInstance charge02SoundLoop;
		SoundEffect charge03Sound;
		SoundEffect attack01Sound;
		SoundEffect fallSound;
		SoundEffect colourSound;
		SoundEffect ghostSound;
		/// <summary>
		/// Shared by ghost mode and the hit state; GetInput stops it on leaving ghost mode only
		/// when the hit timer has run out.
		/// </summary>
		SoundEffectInstance ghostSoundLoop;
		SoundEffect sjumpSound;
		SoundEffect walljumpSound;
		SoundEffect wallrunSound;
		SoundEffect throwSound;

		#endregion

		#region Player State

		public Level level;
		bool isOnGround;
		bool isGhost;

		/// <summary>
		/// Written by HandleCollisions when a wall pushes the player sideways and read by the
		/// wall-cling and wall-jump logic in ApplyPhysics and DoJump.
		/// </summary>
		int isOnWall;

		/// <summary>
		/// Facing at the start of the frame, saved before GetInput; ApplyPhysics restores it to
		/// stop an attack from turning the player, and HandleCollisions drops a held gem if facing
		/// changed.
		/// </summary>
		bool previousDirection;

		// Jumping state
		bool isHighJump;
		bool isJumping;
		bool wasJumping;
		float jumpTime;

		//Climb Check
		bool isClimb;

		/// <summary>
		/// Bottom edge after the last collision pass; a tile counts as ground only if this was at
		/// or above its top.
		/// </summary>
		float previousBottom;

		#region ColourChange

		/// <summary>
		/// Colour of the solid cell under the player's grid cell, or Null when that cell is
		/// passable; it drives sliding and the high jump.
		/// </summary>
		ColourType ColourGroundState = ColourType.Neutral;
		/// <summary>
		/// Reset at the start of each HandleCollisions and set when a wall pushed the player
		/// sideways, so ApplyPhysics sees the previous frame's contact.
		/// </summary>
		bool isTouchWall;

		#endregion

		#region Button

		/// <summary>
		/// -1, 0 or 1 from GetInput, overridden to zero by attacks and grabs and to ±1 during a
		/// wall-jump push; Update clears it at the end of every frame.
		/// </summary>
		float movement;
		#endregion

		#region Physics/Input State

		Vector2 velocity;

		/// <summary>
		/// Vertical climbing input (-1 up, 1 down, 0 hold), used only while isClimb is set.
		/// </summary>
		float movementY;

		/// <summary>
		/// boundLeft/Right/Top copy realLeft/Right/Top, which are the collision box offsets set in
		/// LoadContent2 with the right offset negated.
		/// </summary>
		int boundLeft;
		int boundRight;
		int boundTop;

		int realLeft;
		int realRight;
		int realTop;

		/// <summary>
		/// Level state of the attack keys this frame; the press edge is detected in ApplyPhysics
		/// through attackToggle.
		/// </summary>
		bool isAttackDown;
		/// <summary>
		/// Combo stage: 0 none, 1 to 3 for successive presses, and 1 also marks the charged hit
		/// while attackCharge is set.
		/// </summary>
		int attackPart = 0;
		/// <summary>
		/// Makes each hit window report a nonzero isAttackPoint for exactly one frame: the first
		/// frame in the window sets it and flips this flag, and later frames report 0.
		/// </summary>
		bool isAttackPointToggle = false;
		int attackCount = 0;
		/// <summary>
		/// Milliseconds since the current combo or charge began, advanced only while attackPart is
		/// above zero or a charge is held.
		/// </summary>
		int attackTiming = 0;
		/// <summary>
		/// Edge latch for the colour key, so holding it swaps colour once instead of every frame.
		/// </summary>
		bool toggleColor = false;
		bool toggleDown = false;
		bool toggleUp = false;

		/// <summary>
		/// Edge latch for the attack key; only a fresh press advances attackPart.
		/// </summary>
		bool attackToggle = false;

		/// <summary>
		/// True from holding down plus attack until the charge is cancelled or the charged hit has
		/// played for 600 ms.
		/// </summary>
		bool attackCharge = false;

		public bool isAttack = false;
		int chargeTiming = 0;

		int pastGrab;

		int swappause = 0;

		/// <summary>
		/// Colour of the wall being touched, remembered across frames while the wall cell reads
		/// Null and cleared on the ground or when no cling applies.
		/// </summary>
		public ColourType wallcolour;
		public int playerNum;

		/// <summary>
		/// Set in ApplyPhysics when the ground is the opposite colour; it selects the faster
		/// acceleration and enables run dust in Draw.
		/// </summary>
		bool toggleSlide = false;

		/// <summary>
		/// While true, ApplyPhysics forces movement away from the wall until isOnWall counts down
		/// to zero.
		/// </summary>
		bool isWallJump = false;

		/// <summary>
		/// gemID of the held gem, or -1 when nothing is held; it is passed to the level's collision
		/// queries and matched against level._Gems.
		/// </summary>
		public int grabID = -1;

		#endregion

		/// <summary>
		/// Order matters: playerIndex must be chosen before any input is read, LoadContent2 must
		/// fill animArray before lastAnim and Reset read it, and Reset plays the first animation.
		/// </summary>
		public PlayerTwo(Level level, Vector2 position, int num)
			: base(level, position, num)
		{
			this.level = level;
			playerNum = num;

			// Slot 1 reads the gamepad at level.Player1Index and any other number reads
			// Player2Index; the keyboard is read for both.
			if (playerNum == 1)
			{
				playerIndex = level.Player1Index;
			}
			else
			{
				playerIndex = level.Player2Index;
			}

			isOnGround = false;
			isOnWall = 0;

			isWallJump = false;

			ColourGroundState = ColourType.Neutral;
			// Players start red and neutral ground; GetInput swaps the colour between red and
			// blue.
			ColourSelf = ColourType.Red;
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

			movementY = 0;

			wallcolour = ColourType.Null;
			isWallrunOv = false;

			//Alive Player
			isAlive = true;

			// Load animations
			LoadContent2();

			//Empty Color
			isEmpty = _Empty;
			lastAnim = animArray[1, 0, 0];
			// Null differs from Idle, so the first grounded Update calls PlayAnimation instead of
			// ReplaceAnimation.
			currentAnimation = PlayerAction.Null;

			//Not in change orb overlay doing
			isChangeOrb = 0;

			// Starting position of the player relative to the top left of the level.
			Reset(position);
		}

		/// <summary>
		/// Left empty; this class loads its art and sound through LoadContent2 from the constructor
		/// instead.
		/// </summary>
		public override void LoadContent()
		{

		}

		/// <summary>
		/// Loads every animation, overlay and sound, registers the dust overlays with the level's
		/// sprite manager and sets the collision box, so it must run before any Update or Draw.
		/// </summary>
		private void LoadContent2()
		{
			#region Animation Array Load

			// animArray is [colour, action, gem]: colour comes from (int)ColourSelf and only
			// indices 1 and 2 are filled, actions 0 to 19, gem 0 or 1 from isEmpty; a lookup
			// outside the filled entries returns null.
			animArray = new Animation[3, 20, 2];
			overlayArray = new Animation[3, 11];

			//Default Animation
			//Red
			animArray[2, 0, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 4);
			// The colour 2 and colour 1 sets load the same textures and differ only in their last
			// constructor argument (4/2 here against 6/3 below).
			animArray[2, 1, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_empty"), 0.03f, true, 100, 100, 20, 2);
			animArray[2, 2, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_empty"), 0.03f, false, 100, 100, 31, 4);
			//Red Full
			animArray[2, 0, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_full"), 0.03f, true, 100, 100, 40, 4);
			animArray[2, 1, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_full"), 0.03f, true, 100, 100, 20, 2);
			animArray[2, 2, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31, 4);
			//Red Die
			animArray[2, 3, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9, 2);
			// The die and recover entries are filled for both gem values because Update indexes
			// them with isEmpty, unlike the attack entries.
			animArray[2, 3, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9, 2);
			//Red Recover
			animArray[2, 18, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 4);
			animArray[2, 18, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 4);

			// Red Attack
			//Red Attack Default
			animArray[2, 11, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty"), 0.03f, false, 100, 100, 60, 6);
			//Red Attack Charge 1
			animArray[2, 12, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty"), 0.03f, false, 100, 100, 40, 4);
			//Red Attack Charge 2
			animArray[2, 13, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty"), 0.03f, false, 100, 100, 20, 2);

			// Red Grab+Throw
			//Red Pick+Throw Full
			animArray[2, 7, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 2);
			// Pick-up (7, 8) and throw (9, 10) are loaded for both gem values, since hitBlock
			// reads them after setting isEmpty to _Full and the throws after setting it to _Empty.
			animArray[2, 8, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 2);
			animArray[2, 9, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 2);
			animArray[2, 10, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 100, 100, 16, 2);
			animArray[2, 7, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 2);
			animArray[2, 8, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 2);
			animArray[2, 9, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 2);
			animArray[2, 10, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 100, 100, 16, 2);

			//Red Wall+WallJump
			//Red Wall Default
			animArray[2, 4, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallcling"), 0.03f, true, 100, 100, 40, 4);
			animArray[2, 19, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walldown"), 0.03f, true, 100, 100, 1, 2);
			animArray[2, 5, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallup"), 0.03f, true, 100, 100, 20, 2);
			//Red WallJump Default
			animArray[2, 6, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walljump"), 0.03f, false, 100, 100, 31, 2); //Default
			// The gem-held wall jump reuses the jump_full texture.
			animArray[2, 6, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31, 4);   //Full

			// Red Memento(Has Memento) , Overlay(Has Memento)
			//Red

			animArray[2, 14, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 2);
			animArray[2, 14, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 2);
			animArray[2, 16, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 2);
			animArray[2, 16, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 2);
			animArray[2, 15, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 4);
			animArray[2, 15, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 4);
			animArray[2, 17, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 4);
			animArray[2, 17, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 4);

			//Blue
			//Blue Default
			animArray[1, 0, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 6);
			animArray[1, 1, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_empty"), 0.03f, true, 100, 100, 20, 3);
			animArray[1, 2, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_empty"), 0.03f, false, 100, 100, 31, 6);
			//Blue Full
			animArray[1, 0, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_full"), 0.03f, true, 100, 100, 40, 6);
			animArray[1, 1, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/run_full"), 0.03f, true, 100, 100, 20, 3);
			animArray[1, 2, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31, 6);
			//Blue Die
			animArray[1, 3, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9, 3);
			animArray[1, 3, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart"), 0.03f, false, 100, 100, 9, 3);
			//Blue Recover
			animArray[1, 18, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 6);
			animArray[1, 18, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend"), 0.03f, false, 100, 100, 33, 6);

			//Blue Attack
			//Blue Attack Default
			animArray[1, 11, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty"), 0.03f, false, 100, 100, 60, 9);
			//Blue Attack Charge 1
			animArray[1, 12, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty"), 0.03f, false, 100, 100, 40, 6);
			//Blue Attack Charge 2
			animArray[1, 13, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty"), 0.03f, false, 100, 100, 20, 3);

			//Blue Grab+Throw
			//Blue Pick+Throw Full
			animArray[1, 7, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 3);
			animArray[1, 8, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 3);
			animArray[1, 9, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 3);
			animArray[1, 10, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 100, 100, 16, 3);
			animArray[1, 7, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupground"), 0.03f, false, 100, 100, 6, 3);
			animArray[1, 8, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/pickupair"), 0.03f, false, 100, 100, 6, 3);
			animArray[1, 9, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwground"), 0.03f, false, 100, 100, 16, 3);
			animArray[1, 10, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/throwair"), 0.03f, false, 100, 100, 16, 3);

			//Blue Wall+WallJump
			//Blue Wall Default
			animArray[1, 4, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallcling"), 0.03f, true, 100, 100, 40, 6);
			animArray[1, 19, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walldown"), 0.03f, true, 100, 100, 1, 3);
			animArray[1, 5, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/wallup"), 0.03f, true, 100, 100, 20, 3);
			//Blue WallJump Default
			animArray[1, 6, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/walljump"), 0.03f, false, 100, 100, 31, 6); //Default
			animArray[1, 6, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/jump_full"), 0.03f, false, 100, 100, 31, 6);   //Full

			// Blue Memento(Has Memento) , Overlay(Has Memento)
			//Blue

			animArray[1, 14, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 3);
			animArray[1, 14, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 3);
			animArray[1, 16, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 3);
			animArray[1, 16, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 3);
			animArray[1, 15, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 6);
			animArray[1, 15, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 6);
			animArray[1, 17, 0] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 6);
			animArray[1, 17, 1] = new Animation(Level.Content.Load<Texture2D>("2p/Sprites/Player/idle_empty"), 0.03f, true, 100, 100, 40, 6);

			//Ghost Overlay
			ghostOverlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front"), 0.03f, true, 100, 100, 15, 1);
			//Red Overlay Charge
			Charge1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.1f, true, 120, 120, 14, 1);
			// Charge2 loads the same texture as Charge1 and differs only in the second argument
			// (0.03f against 0.1f).
			Charge2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.03f, true, 120, 120, 14, 1);
			Charge3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end"), 0.03f, false, 150, 100, 12, 1);

			//Red Attack Stance Overlay
			Attack1Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack01"), 0.03f, true, 200, 100, 15, 2);
			Attack2Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack02"), 0.03f, true, 200, 100, 16, 2);
			Attack3Overlay_Red = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack03"), 0.03f, false, 200, 100, 15, 2);

			//Ghost Overlay
			ghostOverlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front"), 0.03f, true, 100, 100, 15, 0);
			//Blue Overlay Charge
			Charge1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.1f, true, 120, 120, 14, 0);
			Charge2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle"), 0.03f, true, 120, 120, 14, 0);
			Charge3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end"), 0.03f, false, 150, 100, 12, 0);

			//Blue Attack Stance Overlay
			Attack1Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack01"), 0.03f, true, 200, 100, 15, 0);
			Attack2Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack02"), 0.03f, true, 200, 100, 16, 0);
			Attack3Overlay_Blue = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/attack03"), 0.03f, false, 200, 100, 15, 0);

			// Custom Sprites
			jumpOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/groundjumpdust_15"), 0.03f, false, 100, 150, 15);
			// These dust animations use the shorter constructor without the final argument and are
			// shared by both colours.
			runOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/groundrundust_11"), 0.025f, false, 196, 100, 11);
			walljumpOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/walljumpdust_15"), 0.03f, false, 144, 100, 15);
			wallrunOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/wallrundust_8"), 0.03f, false, 99, 200, 8);
			walldustOverlay = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/wallrundustdn_8"), 0.03f, false, 99, 200, 8);

			jumpOvPos = new Vector2(-1, -1);
			walljumpOvPos = new Vector2(-1, -1);
			runOvPos = new Vector2(-1, -1);
			wallrunOvPos = new Vector2(-1, -1);
			walldustPos = new Vector2(-1, -1);

			// addSprite returns an int handle that DoJump and Draw later pass to addSpriteParticle
			// to spawn copies at a chosen position.
			overlayJump = level.SpriteManager.addSprite(jumpOverlay);
			overlayWalljump = level.SpriteManager.addSprite(walljumpOverlay);
			overlayRun = level.SpriteManager.addSprite(runOverlay);
			overlayWallrun = level.SpriteManager.addSprite(wallrunOverlay);
			overlayWalldust = level.SpriteManager.addSprite(walldustOverlay);

			//Empty + Full Sprites
			overlayArray[1, 1] = ghostOverlay_Red;
			overlayArray[1, 2] = Charge1Overlay_Red;
			overlayArray[1, 3] = Charge2Overlay_Red;
			overlayArray[1, 4] = Charge3Overlay_Red;
			overlayArray[1, 5] = Attack1Overlay_Red;
			overlayArray[1, 6] = Attack2Overlay_Red;
			overlayArray[1, 7] = Attack3Overlay_Red;
			overlayArray[1, 8] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.01f, false, 200, 200, 5, 1);
			overlayArray[1, 9] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/controlorb"), 0.01f, true, 64, 64, 5, 1);
			
			overlayArray[2, 1] = ghostOverlay_Blue;
			overlayArray[2, 2] = Charge1Overlay_Blue;
			overlayArray[2, 3] = Charge2Overlay_Blue;
			overlayArray[2, 4] = Charge3Overlay_Blue;
			overlayArray[2, 5] = Attack1Overlay_Blue;
			overlayArray[2, 6] = Attack2Overlay_Blue;
			overlayArray[2, 7] = Attack3Overlay_Blue;
			overlayArray[2, 8] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.01f, false, 200, 200, 5, 0);
			overlayArray[2, 9] = new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/controlorb"), 0.01f, true, 64, 64, 5, 0);
			
			//Overlays for Change Orb and Charge Orb
			Player.overlayChangeOrbRed = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 1), new Vector2(-100, -200));
			Player.overlayChangeOrbBlue = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 0), new Vector2(-100, -200));
			Player.overlayChargeOrbRed = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 1), new Vector2(-100, -200));
			Player.overlayChargeOrbBlue = level.spriteManager.addSprite(new Animation(Level.Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5, 0), new Vector2(-100, -200));

			#endregion

			// Set the player's size
			int width = 39;
			// Centres a 39-pixel-wide box in a 99-pixel frame: (99 - 39) / 2 = 30; top = 95 - 84 =
			// 11, so the box bottom falls at pixel 95.
			int left = (99 - width) / 2;
			int height = 84;
			int top = 95 - height;
			realLeft = left;
			realRight = -left;
			realTop = top;

			boundLeft = realLeft;
			boundRight = realRight;
			boundTop = realTop;

			//Init isGrab
			localBounds = new Rectangle(left, top, width, height);
			// The grab state machine starts idle with nothing held.
			isGrab = 0;
			pastGrab = 0;

			//Sound Attributed
			killedSound = Level.Content.Load<SoundEffect>("Sounds/Enemyturntoblock");
			jumpSound = Level.Content.Load<SoundEffect>("Sounds/jump");
			runSound = Level.Content.Load<SoundEffect>("Sounds/footstep");
			charge01Sound = Level.Content.Load<SoundEffect>("Sounds/chargestart");
			charge02Sound = Level.Content.Load<SoundEffect>("Sounds/chargemiddle");
			// IsLooped makes the instance repeat until Stop is called, unlike the one-shot Play
			// calls on the SoundEffect objects.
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

			// The player starts facing right, which decides the side of the grab and attack boxes
			// before any input.
			lastDirection = true;
		}

		/// <summary>
		/// Plays the idle entry for colour index 1 regardless of ColourSelf; Update replaces it on
		/// the first frame.
		/// </summary>
		public void Reset(Vector2 position)
		{
			Position = position;
			Velocity = Vector2.Zero;
			isAlive = true;

			isEmpty = _Empty;
			sprite.PlayAnimation(animArray[1, 0, isEmpty]);
		}

		/// <summary>
		/// Handles input, performs physics, and animates the player sprite.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			//Check Direction of Movement
			previousDirection = lastDirection;

			// Get player input
			GetInput();

			// Timers are in milliseconds and clamped at zero, so a positive value always means the
			// state is still active.
			if (isHitTimer > 0)
			{
				isHitTimer -= gameTime.ElapsedGameTime.Milliseconds;
				if (isHitTimer < 0)
				{
					isHitTimer = 0;
				}
			}

			if (isHelplessTimer > 0)
			{
				isHelplessTimer -= gameTime.ElapsedGameTime.Milliseconds;
				if (isHelplessTimer < 0)
				{
					isHelplessTimer = 0;
				}
			}

			// Apply physics
			ApplyPhysics(gameTime);

			// Hit handling comes before the ground and air logic: while helpless, the Die or
			// recovery animation keeps playing and no other branch runs.
			if (isHelplessTimer > 0 && currentAnimation == PlayerAction.Die)
			{
				sprite.PlayAnimation(animArray[(int)ColourSelf, 3, isEmpty]);
			}
			else if (isHelplessTimer > 0 && currentAnimation == PlayerAction.isRecover)
			{
				sprite.PlayAnimation(animArray[(int)ColourSelf, 18, isEmpty]);
			}
			else if (IsAlive && IsOnGround)
			{
				// Update calls PlayAnimation only on the change into a state and ReplaceAnimation
				// while staying in it, so the calls differ between the first frame and later
				// frames.
				if (movement != 0)
				{
					if (currentAnimation != PlayerAction.Run)
					{
						sprite.PlayAnimation(animArray[(int)ColourSelf, 1, isEmpty]);
					}
					else
					{
						sprite.ReplaceAnimation(animArray[(int)ColourSelf, 1, isEmpty]);
					}
					currentAnimation = PlayerAction.Run;
				}
				else
				{
					// Attack and charge keep their animations even while grounded and still; they
					// use _Empty because only gem index 0 is loaded for actions 11 to 13.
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
						// A running pick-up or throw cancels any combo and counts grabTimer down
						// without touching the sprite, so the animation started by hitBlock or
						// GetInput plays through.
						attackPart = 0;
						attackTiming = 0;
						grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
						currentAnimation = PlayerAction.PickGround;
					}
					else if (isHitTimer > 0 && currentAnimation == PlayerAction.isRecover)
					{
						sprite.PlayAnimation(animArray[(int)ColourSelf, 18, isEmpty]);
					}
					else if (currentAnimation != PlayerAction.Idle)
					{
						sprite.PlayAnimation(animArray[(int)ColourSelf, 0, isEmpty]);
						currentAnimation = PlayerAction.Idle;
					}
					else
					{
						sprite.ReplaceAnimation(animArray[(int)ColourSelf, 0, isEmpty]);
						currentAnimation = PlayerAction.Idle;
					}

					// Standing still always clears sliding; ApplyPhysics sets it again next frame
					// if the ground is still the opposite colour.
					toggleSlide = false;
				}
			}
			else if (IsAlive && !IsOnGround)
			{
				// In the air without climbing or a grab, the jump animation is used whatever
				// caused the fall, and 15 is passed as an extra argument.
				if (isClimb == false && grabTimer <= 0)
				{
					sprite.PlayAnimation(animArray[(int)ColourSelf, 2, isEmpty], 15);
					currentAnimation = PlayerAction.Jump;
				}
				else if (grabTimer > 0)
				{
					attackPart = 0;
					attackTiming = 0;
					// When the grab timer runs out in mid-air the jump animation resumes, but
					// currentAnimation is set to PickGround.
					grabTimer -= gameTime.ElapsedGameTime.Milliseconds;
					if (grabTimer <= 0)
					{
						sprite.PlayAnimation(animArray[(int)ColourSelf, 2, isEmpty], 15);
						currentAnimation = PlayerAction.PickGround;
					}
				}
				else
				{
					// While climbing, the action enum value doubles as the animArray action index,
					// so the wall states set in ApplyPhysics must keep matching their rows.
					sprite.ReplaceAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
				}
			}

			// These are per-frame inputs: GetInput must set them again next frame, and while
			// helpless it returns early, so they stay zero.
			movement = 0.0f;
			movementY = 0.0f;
			isJumping = false;

			// The grid cell is stored after collisions, so the ghost and wall checks in the next
			// frame's GetInput and ApplyPhysics use this frame's final position.
			GridPosX = (int)gridPos.X;
			GridPosY = (int)gridPos.Y;
		}

		/// <summary>
		/// Completes a grab request (isGrab 1): the player holds the gem facing right (3) or left
		/// (2), switches to the gem-held art and locks movement for 180 ms; it returns false and
		/// does nothing in any other state.
		/// </summary>
		public override bool hitBlock()
		{
			if (isGrab == 1)
			{
				if (lastDirection == true)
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
					// Both branches set the same timer and state and differ only in the ground (7)
					// or air (8) pick-up animation.
					grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, 7, isEmpty]);
					currentAnimation = PlayerAction.PickGround;
				}
				else 
				{
					grabTimer = 180;
                    sprite.PlayAnimation(animArray[(int)ColourSelf, 8, isEmpty]);
                    currentAnimation = PlayerAction.PickGround;
				}
				return true;
			}
			return false;
		}



		/// <summary>
		/// Grid cells are half a tile; X comes from the box centre and Y from the cell that holds
		/// the bottom edge, minus one. With a half-tile of 20, centre 249 and bottom 195 give (12,
		/// 8).
		/// </summary>
		public Vector2 gridPos
		{
			get {
				Rectangle r = BoundingRectangle;

				double posX = Math.Floor((float)r.Center.X / (float)(Tile.Width/2));
				double posY = Math.Floor((float)r.Bottom / (float)(Tile.Height/2))-1;

				return new Vector2((float)posX, (float)posY);
			}
		}

		/// <summary>
		/// Reads gamepad and keyboard input and updates the movement, colour, attack,
		/// grab and ghost states of the player.
		/// </summary>
		private void GetInput()
		{
			// While helpless, input is ignored entirely, so held keys keep their previous flags
			// and movement stays at the zero Update left it.
			if (isHelplessTimer > 0)
			{
				return;
			}

			//GamePad Controlling
			GamePadState gamepadinput = GamePad.GetState(playerIndex);

			//KeyBoard Controlling
			KeyboardState keyboardinput = Keyboard.GetState();

			// Get analog horizontal movement
			if (Math.Abs(movement) < 0.5f)
			{
				movement = 0.0f;
			}

			// Turning and horizontal movement are locked during a pick-up or throw; left is
			// checked first, so holding both directions moves left.
			if (grabTimer <= 0)
			{
				//Function key input for Moving left/right and checking if the player is facing left/right
				if (gamepadinput.IsButtonDown(Buttons.DPadLeft) || keyboardinput.IsKeyDown(Keys.Left) || keyboardinput.IsKeyDown(Keys.A) || gamepadinput.ThumbSticks.Left.X < -0.5f)
				{
					movement = -1.0f;
					lastDirection = false;
				}
				else if (gamepadinput.IsButtonDown(Buttons.DPadRight) || keyboardinput.IsKeyDown(Keys.Right) || keyboardinput.IsKeyDown(Keys.D) || gamepadinput.ThumbSticks.Left.X > 0.5f)
				{
					movement = 1.0f;
					lastDirection = true;
				}
			}

			// Down takes precedence: holding both clears toggleUp.
			if (gamepadinput.IsButtonDown(Buttons.DPadDown) || keyboardinput.IsKeyDown(Keys.Down) || keyboardinput.IsKeyDown(Keys.S) || gamepadinput.ThumbSticks.Left.Y < -0.5f)
			{
				toggleDown = true;
				toggleUp = false;
			}
			else
			{
				toggleDown = false;
				if (gamepadinput.IsButtonDown(Buttons.DPadUp) || keyboardinput.IsKeyDown(Keys.Up) || keyboardinput.IsKeyDown(Keys.W) || gamepadinput.ThumbSticks.Left.Y > 0.5f)
				{
					toggleUp = true;
				}
				else
				{
					toggleUp = false;
				}

			}

			//Function key input for changing ColourState
			if ((gamepadinput.IsButtonDown(ColourButton) || keyboardinput.IsKeyDown(Keys.K) || keyboardinput.IsKeyDown(Keys.X)) && isGhost == false)
			{
				// Edge-triggered through toggleColor; a blue player becomes red and any other
				// colour becomes blue only from red, and ghost mode blocks the swap.
				if (toggleColor == false)
				{
					//Color + SFX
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

			// Only the held state is recorded here; ApplyPhysics works out the press edge and the
			// combo.
			if ((gamepadinput.IsButtonDown(AttackButton) || keyboardinput.IsKeyDown(Keys.K) || keyboardinput.IsKeyDown(Keys.V)) && isGhost == false)
			{
				isAttackDown = true;
			}
			else
			{
				isAttackDown = false;
			}

			// Check if the player wants to jump.
			isJumping = gamepadinput.IsButtonDown(JumpButton) || keyboardinput.IsKeyDown(Keys.Space) || keyboardinput.IsKeyDown(Keys.W) || keyboardinput.IsKeyDown(Keys.Up);

			//Function key input for grabbing blocks
			//if player is trying Gem button => Check for available slots. Has Gem? Throw Gem:Grab Gem
			//Player can only grab faced
			pastGrab = isGrab;
			// Captured once before the switch, so every throw or placement below uses the position
			// from the start of this frame.
			Rectangle currentBounds = BoundingRectangle;
            if ((gamepadinput.IsButtonDown(Buttons.X) || keyboardinput.IsKeyDown(Keys.L) || keyboardinput.IsKeyDown(Keys.Z)) && isGhost == false)
            {
				// On a press: 0 asks for a grab (1) when grounded and not holding down, and
				// hitBlock completes it; 2 and 3 turn the held gem; 4 throws or places the level's
				// target gem; 7 and 8 throw when moving or place when the cell ahead is free.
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
					// State 4 acts on level.TargetGem instead of searching by grabID; a throw
					// needs horizontal input and its direction follows that input, not
					// lastDirection.
					case 4:
						if (movement > 0)
						{
							isGrab = 5;
							level._Gems[level.TargetGem].ThrowGem(true);
							level._Gems[level.TargetGem].isFixed = false;
							grabID = -1;
						}
						else if (movement < 0)
						{
							isGrab = 5;
							level._Gems[level.TargetGem].ThrowGem(false);
							level._Gems[level.TargetGem].isFixed = false;
							grabID = -1;
						}
						else if (lastDirection == true)
						{
							// The cell just right of the box: with a half-tile of 20 and a right
							// edge of 269, ceil(13.45) gives 14; yTile is the row of the feet. The
							// gem is centred in that cell only if it is passable.
							int rightTile = (int)Math.Ceiling(((float)currentBounds.Right / (float)(Tile.Width/2)));
							int yTile = (int)Math.Ceiling((float)currentBounds.Bottom / (float)(Tile.Height/2)) - 1;
							TileCollision wallCollision = level.GetCollisionWithoutID(grabID ,rightTile, yTile);
							if (wallCollision == TileCollision.Passable)
							{
								isGrab = 6;
								Rectangle tileBounds = level.GetBounds(rightTile, yTile);
								Point centerOfTilePosition = tileBounds.Center;
								level._Gems[level.TargetGem].Position = new Vector2(centerOfTilePosition.X, centerOfTilePosition.Y);
								level._Gems[level.TargetGem].gridPosX = rightTile;
								level._Gems[level.TargetGem].gridPosY = yTile;
								level._Gems[level.TargetGem].isFixed = false;
								grabID = -1;

							}
						}
						else
						{
							int leftTile = (int)Math.Floor((float)currentBounds.Left / (float)(Tile.Width/2)) - 1;
							int yTile = (int)Math.Ceiling((float)currentBounds.Bottom / (float)(Tile.Height/2)) - 1;
							TileCollision wallCollision = level.GetCollisionWithoutID(grabID, leftTile, yTile);
							if (wallCollision == TileCollision.Passable)
							{
								isGrab = 6;
								Rectangle tileBounds = level.GetBounds(leftTile, yTile);
								Point centerOfTilePosition = tileBounds.Center;
								level._Gems[level.TargetGem].Position = new Vector2(centerOfTilePosition.X, centerOfTilePosition.Y);
								level._Gems[level.TargetGem].gridPosX = leftTile;
								level._Gems[level.TargetGem].gridPosY = yTile;
								level._Gems[level.TargetGem].isFixed = false;
								grabID = -1;
							}
						}
						break;
					// 7 and 8 choose the side from lastDirection; in case 7 a target column equal
					// to GridPosX is moved two cells back, and in case 8 one cell forward.
					case 7:
						if (lastDirection == true)
						{
							int rightTile = (int)Math.Ceiling((float)currentBounds.Right / (float)(Tile.Width/2));
							int yTile = (int)Math.Ceiling((float)currentBounds.Bottom / (float)(Tile.Height/2)) - 1;

							if (rightTile == this.GridPosX)
							{
								rightTile -= 2;
							}

							// With horizontal input and a free cell one row up the gem is thrown;
							// otherwise, if the feet-level cell is free, it is set down. If
							// neither is free, isGrab stays and nothing happens.
							if (movement != 0 && level.GetCollisionWithoutID(grabID, rightTile, yTile - 1) == TileCollision.Passable)
							{
								isGrab = 5;
								isEmpty = _Empty;
								grabTimer = 180;
								// Scans all 200 slots of level._Gems, so that array must have at
								// least 200 entries; only used gems with the held gemID are
								// thrown.
								for (int i = 0; i < 200 ; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].ThrowGem(true);
											level._Gems[i].isFixed = false;
										}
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
							else if (level.GetCollisionWithoutID(grabID, rightTile, yTile) == TileCollision.Passable)
							{
								// Placing only releases the gem (isFixed false) and starts the
								// throw animation with an extra argument of 8; no position is
								// written here, unlike state 4.
								isGrab = 6;
								isEmpty = _Empty;
								grabTimer = 180;
								for (int i = 0; i < 200; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].isFixed = false;
										}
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
							int leftTile = (int)Math.Floor((float)currentBounds.Left / (float)(Tile.Width/2)) - 1;
							int yTile = (int)Math.Ceiling((float)currentBounds.Bottom / (float)(Tile.Height/2)) - 1;

							if (leftTile == this.GridPosX)
							{
								leftTile -= 2;
							}

							if (movement != 0 && level.GetCollisionWithoutID(grabID, leftTile, yTile - 1) == TileCollision.Passable)
							{
								isGrab = 5;
								isEmpty = _Empty;
								grabTimer = 180;
								for (int i = 0; i < 200; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].ThrowGem(false);
											level._Gems[i].isFixed = false;
										}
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
							else if (level.GetCollisionWithoutID(grabID, leftTile, yTile) == TileCollision.Passable)
							{
								isGrab = 6;
								grabTimer = 180;
								isEmpty = _Empty;
								for (int i = 0; i < 200; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].isFixed = false;
										}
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
					case 8:
						if (lastDirection == true)
						{
							int rightTile = (int)Math.Ceiling((float)currentBounds.Right / (float)(Tile.Width/2));
							int yTile = (int)Math.Ceiling((float)currentBounds.Bottom / (float)(Tile.Height/2)) - 1;

							if (rightTile == this.GridPosX)
							{
								rightTile += 1;
							}

							if (movement != 0 && level.GetCollisionWithoutID(grabID, rightTile, yTile - 1) == TileCollision.Passable)
							{
								isGrab = 5;
								isEmpty = _Empty;
								grabTimer = 180;
								for (int i = 0; i < 200; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].ThrowGem(true);
											level._Gems[i].isFixed = false;
										}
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
							else if (level.GetCollisionWithoutID(grabID, rightTile, yTile) == TileCollision.Passable)
							{
								isGrab = 6;
								grabTimer = 180;
								isEmpty = _Empty;
								for (int i = 0; i < 200; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].isFixed = false;
										}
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
							int leftTile = (int)Math.Floor((float)currentBounds.Left / (float)(Tile.Width/2)) - 1;
							int yTile = (int)Math.Ceiling((float)currentBounds.Bottom / (float)(Tile.Height/2)) - 1;

							if (leftTile == this.GridPosX)
							{
								leftTile += 1;
							}

							if (movement != 0 && level.GetCollisionWithoutID(grabID, leftTile, yTile - 1) == TileCollision.Passable)
							{
								isGrab = 5;
								isEmpty = _Empty;
								grabTimer = 180;
								for (int i = 0; i < 200; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].ThrowGem(false);
											level._Gems[i].isFixed = false;
										}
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
							else if (level.GetCollisionWithoutID(grabID, leftTile, yTile) == TileCollision.Passable)
							{
								isGrab = 6;
								grabTimer = 180;
								isEmpty = _Empty;
								for (int i = 0; i < 200; i++)
								{
									if (level._Gems[i].isUsed == true)
									{
										if (level._Gems[i].gemID == grabID)
										{
											level._Gems[i].isFixed = false;
										}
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
				}

            }
            else
            {
                // On release: a pending request (1) is cancelled, held states 2 and 3 become 7
                // (left) or 8 (right), thrown or placed (5, 6) return to idle, and 7/8 keep
                // tracking input direction.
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
                    // Idle comes back only once the button is up, so a new grab needs a fresh
                    // press after each throw or placement.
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

			//Ghost Mode
			if (gamepadinput.IsButtonDown(GhostButton) && isGrab == 0 && attackTiming == 0)
			{
				// Ghost mode only starts from the gamepad and only with nothing held and no attack
				// timing; while held, the overlays and sound loop are restarted every frame.
				isGhost = true;
				overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 1]);
				ControlOrbOverlay.PlayAnimation(overlayArray[(int)ColourSelf, 9]);
				currentOverlay = PlayerOverlay.Ghost;
				ghostSoundLoop.Play();
			}
			else if ((level.GetCollisionWithoutID(grabID, GridPosX, GridPosY + 1) == TileCollision.Passable
				|| (level.GetCollisionWithoutID(grabID, GridPosX, GridPosY + 1) != (TileCollision.Passable) && isOnGround)))
			{
				// The outer test reduces to "cell below passable or grounded"; ghost mode ends
				// only when the player's cell and the one above are free, so releasing the button
				// inside solid tiles keeps it on.
				if (level.GetCollisionWithoutID(grabID, GridPosX, GridPosY - 1) == TileCollision.Passable
					&& level.GetCollisionWithoutID(grabID, GridPosX, GridPosY) == TileCollision.Passable)
				{
					isGhost = false;
					// The sound loop is shared with the hit state, so it stops here only when no
					// hit is running.
					if (isHitTimer <= 0)
					{
						ghostSoundLoop.Stop();
					}
				}
			}


		}

		/// <summary>
		/// Updates the player's velocity and position based on input, gravity, etc.
		/// </summary>
		public override void ApplyPhysics(GameTime gameTime)
		{
			// attackTiming stops growing once it reaches 2000 ms, which is enough for the longest
			// window (1800 ms).
			if (attackPart > 0 || attackCharge == true)
			{
				if (attackTiming < 2000)
				{
					attackTiming += gameTime.ElapsedGameTime.Milliseconds;
				}

				// After 800 ms of charging the overlay moves to the second stage; PlayAnimation is
				// called every frame, but the orb particle only on the first change to Charge2.
				if (attackTiming >= 800 && attackCharge == true)
				{
					overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 3]);

					if (currentOverlay != PlayerOverlay.Charge2)
					{
						currentOverlay = PlayerOverlay.Charge2;

						if (this.ColourSelf == ColourType.Red)
						{
							level.spriteManager.addSpriteParticle(overlayChargeOrbRed, position);
						}
						else if (this.ColourSelf == ColourType.Blue)
						{
							level.spriteManager.addSpriteParticle(overlayChargeOrbBlue, position);
						}
					}
				}
			}

			// Attacks are handled only with nothing held or a grab merely requested.
			if (isGrab == 0 || isGrab == 1)
			{
				if (isAttackDown == true)
				{
					if (attackToggle == false)
					{
						attackToggle = true;

						// Only a standing press advances the combo 0→1→2→3; timing restarts only
						// on the first press, so later presses must land before that stage's
						// timeout.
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
					if (attackToggle == true)
					{
						attackToggle = false;
					}
					// Releasing a charge after 800 ms turns it into the charged hit (attackPart 1
					// with attackCharge still set); releasing earlier cancels it and stops the
					// loop sound.
					if (attackCharge == true && attackPart == 0)
					{
						if (attackTiming >= 800)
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
						// The charged hit ends 600 ms after release, and attackCharge is cleared.
						attackTiming = 0;
						attackPart = 0;
						if (currentAnimation == PlayerAction.AttackChargeHit)
						{
							currentAnimation = PlayerAction.Idle;
						}
						attackCharge = false;
					}
				}
				// Combo timeouts: stage 1 ends after 450 ms, stage 2 after 900 ms and stage 3
				// after 1800 ms; holding down with attack at the end (stage 2 instead needs
				// horizontal input) moves straight into a charge.
				switch (attackPart)
				{
					case 0:
						if (toggleDown && isAttackDown)
						{
							attackCharge = true;
						}
						break;
					case 1:
						if (attackTiming > 450 && attackCharge == false)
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
							if (movement != 0 && isAttackDown)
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

				// During a combo the player cannot move or turn; the press sets attackPart after
				// this frame's timing increment, so attackTiming is 0 here only on that frame and
				// the animation starts once.
				if (attackPart > 0 && attackTiming < 1000 && attackCharge == false)
				{
					movement = 0;
					lastDirection = previousDirection;
					currentAnimation = PlayerAction.Attack;
					if (attackTiming == 0)
					{
						sprite.PlayAnimation(animArray[(int)ColourSelf, 11, _Empty]);
					}
				}
				else if (attackCharge == true && attackPart == 0)
				{
					// Charging also freezes movement and facing; the start frame plays the
					// charge-start body animation and the first charge overlay.
					movement = 0;
					lastDirection = previousDirection;
					currentAnimation = PlayerAction.AttackCharge;
					if (attackTiming == 0)
					{
						sprite.PlayAnimation(animArray[(int)ColourSelf, 12, _Empty]);
						overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 2]);
						currentOverlay = PlayerOverlay.Charge1;
					}
				}
				else if (attackCharge == true && attackPart == 1)
				{
					// The charged hit freezes the player too and starts the charge-end body
					// animation with the third charge overlay.
					movement = 0;
					lastDirection = previousDirection;
					currentAnimation = PlayerAction.AttackChargeHit;
					if (attackTiming == 0)
					{
						sprite.PlayAnimation(animArray[(int)ColourSelf, 13, _Empty]);
						overlayFront01.PlayAnimation(overlayArray[(int)ColourSelf, 4]);
						currentOverlay = PlayerOverlay.Charge3;
					}
				}

				// Hit windows: stage 1 reports isAttackPoint 1 within 60–450 ms, stage 2 reports 2
				// within 510–900, stage 3 reports 3 within 1020–1800, each for a single frame. At
				// 16 ms frames stage 1 fires at 64 ms and reads 0 again at 80 ms.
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
					// The gaps at 450–510 and 900–1020 reset the one-frame latch and switch the
					// stance overlay, so the next stage's window can fire.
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
				else
				{
					// The charged hit reports isAttackPoint 4 once, inside 60–600 ms.
					if (attackPart == 1)
					{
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
				}
			}

			// Get elapsed time.
			float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Detect color of the ground below, set bool of slides if color (red//blue||blue?null)
			if (level.GetCollision((int)gridPos.X, ((int)gridPos.Y+1)) != (TileCollision.Passable))
			{
				// The ground colour is read one cell below the grid cell, using the frame's
				// starting position, before movement.
				ColourGroundState = level.GetColourType((int)gridPos.X, ((int)gridPos.Y+1));
			}
			else
			{
				ColourGroundState = ColourType.Null;
			}

			// Kept so velocity on an axis can be zeroed if the rounded position did not change.
			previousPosition = this.Position;

			//Push away from the wall when wall jumping
			if (isWallJump == true)
			{
				// During a wall jump the player is driven away from the wall (positive isOnWall
				// means the wall is on the left, so movement is +1) until the 200 ms budget runs
				// out. At 16 ms frames that takes 13 frames.
				if (isOnWall > 0)
				{
					if (velocity.X < 0)
					{
						velocity.X = 0;
					}
					movement = 1.0f;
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
					{
						velocity.X = 0;
					}
					movement = -1.0f;
					isOnWall += gameTime.ElapsedGameTime.Milliseconds;
					if (isOnWall > 0)
					{
						isOnWall = 0;
						isWallJump = false;
					}
				}
			}

			// Check for wall cling
			isClimb = false;
			// Cling is checked only while isOnWall is exactly ±MaxWallJumpTime, so a running
			// wall-jump countdown disables it until a wall collision sets the full value again.
			if (isTouchWall == true)
			{
				// A wall on the left (isOnWall positive) counts only if the sprite faces left, so
				// pressing away from a wall stops the cling.
				if (isOnWall == MaxWallJumpTime && this.flip == SpriteEffects.FlipHorizontally) //FastWalk Checking
				{
					// A Null colour in the wall cell keeps the colour remembered from earlier
					// frames.
					if (level.GetColourType(GridPosX - 1, GridPosY) != ColourType.Null)
					{
						wallcolour = level.GetColourType(GridPosX - 1, GridPosY);
					}

					//Check Color Type
					if (wallcolour == ColourSelf)
					{
						// A same-colour wall is climbable: gravity is switched off through isClimb
						// and up, down or neither picks movementY and the wall animation (5, 19 or
						// 4).
						isHighJump = false;
						isClimb = true;
						if (toggleDown == true)
						{
							movementY = 1;
							sprite.PlayAnimation(animArray[(int)ColourSelf, 19, _Empty]);
							currentAnimation = PlayerAction.WallDown;

							isWallrunOv = false;
						}
						else if (toggleUp == true)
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
					else
					{
						isWallrunOv = false;

						// An opposite-colour wall arms a high jump while in the air, which DoJump
						// uses to launch from the wall.
						if ((level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Red && ColourSelf == ColourType.Blue)
						|| (level.GetColourType(GridPosX - 1, GridPosY) == ColourType.Blue && ColourSelf == ColourType.Red))
						{
							if (isOnGround == false)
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
				else if (isOnWall == -MaxWallJumpTime && this.flip == SpriteEffects.None) //FastWalk Checking
				{
					// Mirror of the left-wall case for a wall on the right with the sprite facing
					// right.
					if (level.GetColourType(GridPosX + 1, GridPosY) != ColourType.Null)
					{
						wallcolour = level.GetColourType(GridPosX + 1, GridPosY);
					}

					//Check Color Type
					if (wallcolour == ColourSelf)
					{
						isHighJump = false;
						isClimb = true;
						if (toggleDown == true)
						{
							movementY = 1;
							sprite.PlayAnimation(animArray[(int)ColourSelf, 19, _Empty]);
							currentAnimation = PlayerAction.WallDown;

							isWallrunOv = false;
						}
						else if (toggleUp == true)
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
					else
					{
						isWallrunOv = false;

						if ((level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Red && ColourSelf == ColourType.Blue)
						|| (level.GetColourType(GridPosX + 1, GridPosY) == ColourType.Blue && ColourSelf == ColourType.Red))
						{
							if (isOnGround == false)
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
					// Touching a wall that fails the facing or exact-counter test ends any cling
					// and forgets the wall colour.
					isClimb = false;
					wallcolour = ColourType.Null;
					isWallrunOv = false;
				}
			}

			//Not Running on Wall
			if (isOnGround)
			{
				// Standing on ground always forgets the wall colour, so DoJump's wall-jump test
				// does not use a stale wall.
				wallcolour = ColourType.Null;
			}

			//Stuck Mode
			if (grabTimer > 0)
			{
				// Applied after the wall-jump push, so a pick-up or throw also cancels that push.
				movement = 0;
				velocity.X = 0;
			}

			//Slide State
			//if same color
			if ((ColourGroundState == ColourType.Red && ColourSelf == ColourType.Blue)
				|| (ColourGroundState == ColourType.Blue && ColourSelf == ColourType.Red))
			{
				// Ground of the opposite colour to the player makes the surface slippery; same,
				// neutral or no ground does not.
				toggleSlide = true;
			}
			else
			{
				toggleSlide = false;
			}

			// Base velocity is a combination of horizontal movement control and
			// acceleration downward due to gravity.
			float tempVelocityX = velocity.X;
			// At 60 fps and full input: 0 + 20000/60 = 333, times 0.6 = 200 px/s on the first
			// frame; the clamp to ±1000 rarely binds because of the rate limit below.
			if (toggleSlide == false)
			{
				velocity.X += movement * MoveAcceleration * elapsedTime;

				if (IsOnGround == true)
				{
					velocity.X *= GroundDragFactor;
				}
				else
				{
					velocity.X *= AirDragFactor;
				}
				// Prevent the player from running faster than his top speed.
				velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
			}
			else
			{
				velocity.X += movement * MoveAcceleration_SameColour * elapsedTime;

				if (IsOnGround == true)
				{
					velocity.X *= GroundDragFactor_SameColour;
				}
				else
				{
					velocity.X *= AirDragFactor_SameColour;
				}
				// Prevent the player from running faster than his top speed.
				velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed_SameColour, MaxMoveSpeed_SameColour);
			}
			
			//Force control
			if (velocity.X > 0) //Move Right
			{
				// Speed may grow at most 25% per frame with a 200 px/s floor: from 200 the raw
				// value 320 is cut to 250, then 312.5, and so on; it may also fall at most 25% per
				// frame, for example from 312.5 only to 234.4.
				if (velocity.X > (tempVelocityX * 1.25f))
				{
					if (tempVelocityX < 200)
					{
						velocity.X = 200;
					}
					else
					{
						velocity.X = (tempVelocityX * 1.25f);
					}
				}
				if (velocity.X < (tempVelocityX * 0.75f))
				{
					velocity.X = (tempVelocityX * 0.75f);
				}
			}
			else if (velocity.X < 0) //Move Left
			{
				if (velocity.X < (tempVelocityX * 1.25f))
				{
					if (tempVelocityX > -200)
					{
						velocity.X = -200;
					}
					else
					{
						velocity.X = (tempVelocityX * 1.25f);
					}
				}
				if (velocity.X > (tempVelocityX * 0.75f))
				{
					velocity.X = (tempVelocityX * 0.75f);
				}
			}

			//Vertical Control
			if (isClimb == false)
			{
				// Gravity adds 3000 px/s² and vertical speed is capped at ±1000 px/s.
				velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsedTime, -MaxFallSpeed, MaxFallSpeed);
			}
			else
			{
				// Climbing replaces gravity: at 60 fps an up input adds -416.7, and with the 0.6
				// drag the speed settles where x = (x - 416.7) × 0.6, near -625 px/s; with no
				// input it decays toward zero.
				velocity.Y += movementY * MoveAcceleration * elapsedTime * 1.25f;
				velocity.Y *= AirDragFactor;
				velocity.Y = MathHelper.Clamp(velocity.Y, -MaxFallSpeed, MaxFallSpeed);
			}


			// DoJump runs after gravity, so during the rising part of a jump its curve overrides
			// the vertical speed completely.
			velocity.Y = DoJump(velocity.Y, gameTime);

			// Apply velocity.
			Position += velocity * elapsedTime;
			// Positions are kept in whole pixels, which the collision code and the zero-velocity
			// test below rely on.
			Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

			// If the player is now colliding with the level, separate them.
			HandleCollisions();


			// Because of the rounding, a speed below 30 px/s at 60 fps moves less than half a
			// pixel, rounds back and is zeroed here.
			if (Position.X == previousPosition.X)
				velocity.X = 0;

			if (Position.Y == previousPosition.Y)
				velocity.Y = 0;

		}

		/// <summary>
		/// Calculates the Y velocity accounting for jumping and
		/// animates accordingly.
		/// </summary>
		/// <remarks>
		/// During the accent of a jump, the Y velocity is completely
		/// overridden by a power curve. During the decent, gravity takes
		/// over. The jump velocity is controlled by the jumpTime field
		/// which measures time into the accent of the current jump.
		/// </remarks>
		/// <param name="velocityY">
		/// The player's current velocity along the Y axis.
		/// </param>
		/// <returns>
		/// A new Y velocity if beginning or continuing a jump.
		/// Otherwise, the existing Y velocity.
		/// </returns>
		private float DoJump(float velocityY, GameTime gameTime)
		{
			// Passed to the dust particles: 1 when facing right, 0 otherwise.
			int direction = 0;

			// If the player wants to jump
			if (isJumping)
			{
				if (lastDirection == true)
				{
					direction = 1;
				}
				// Jumping from opposite-colour ground always becomes a high jump.
				if (ColourGroundState == ColourType.Red && ColourSelf == ColourType.Blue
				|| ColourGroundState == ColourType.Blue && ColourSelf == ColourType.Red)
				{
					isHighJump = true;
				}

				// A ground start or a same-colour wall clears the wall jump; a fresh press against
				// an opposite-colour wall sets it, and ApplyPhysics then pushes the player off.
				if ((wasJumping == false && IsOnGround == true) || wallcolour == ColourSelf)
				{
					isWallJump = false;
				}
				else if (wasJumping == false && IsOnWall != 0 &&
						(wallcolour == ColourType.Red && ColourSelf == ColourType.Blue    ||
						 wallcolour == ColourType.Blue && ColourSelf == ColourType.Red))
				{
					isWallJump = true;
				}

				// Begin or continue a jump
				if ((wasJumping == false && (IsOnGround == true || isClimb == true || isHighJump == true)) || jumpTime > 0.0f)
				{
					// The sound and particle fire only on the first frame of a jump; a wall jump
					// wins over a high jump, which wins over a normal jump.
					if (jumpTime == 0.0f)
					{
						if (isWallJump == true)
						{
							walljumpSound.Play();
							walljumpOvPos = this.Position;
							walljumpOvPos.Y -= 149; //Fixed Height - No Calculation needed.
							level.SpriteManager.addSpriteParticle(overlayWalljump, walljumpOvPos, direction);
						}
						else if (isHighJump == true)
						{
							sjumpSound.Play();
							jumpOvPos = this.Position;
							jumpOvPos.Y -= 80; //Fixed Height - No Calculation needed.
							level.SpriteManager.addSpriteParticle(overlayJump, jumpOvPos, direction);
						}
						else
						{
							jumpSound.Play();
						}
					}
					// A jump starts only on a fresh press (wasJumping false) from ground, a climb
					// or an armed high jump, and keeps going while the button stays held and
					// jumpTime is positive.
					jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
					sprite.PlayAnimation(animArray[(int)ColourSelf, 2, _Empty]);
					currentAnimation = PlayerAction.Jump;
				}
					
				// Speed follows -5500 × (1 - (t/T)^0.18): for a normal jump (T = 0.18) it is about
				// -1913 px/s at t = 1/60 and -645 at t = 0.09, reaching 0 at T; the high jump
				// stretches T to 0.34.
				if (isHighJump == true && 0.0f < jumpTime && jumpTime <= MaxHighJumpTime)
				{
					// Apply a curved jump.
					velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxHighJumpTime, JumpControlPower));
				}
				else if (0.0f < jumpTime && jumpTime <= MaxJumpTime)
				{
					// Apply a curved jump.
					velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
				}
				else
				{
					// Reached the apex of the jump
					jumpTime = 0.0f;
					// After the apex jumpTime is zero while wasJumping stays true, so holding the
					// button does not start another jump.
					isHighJump = false;
				}
			}
			else
			{
				// Continues not jumping or cancels a jump in progress
				jumpTime = 0.0f;
				// Releasing the button ends the rise at once and gravity takes over next frame.
				isHighJump = false;
			}
			// Stored last, so the next call can tell a fresh press from a held button.
			wasJumping = isJumping;

			return velocityY;
		}

		/// <summary>
		/// Detects and resolves all collisions between the player and his neighboring
		/// tiles. When a collision is detected, the player is pushed away along one
		/// axis to prevent overlapping. There is some special logic for the Y axis to
		/// handle platforms which behave differently depending on direction of movement.
		/// </summary>
		private void HandleCollisions()
		{

			//Check Ghost with Ghost wall
			//True :wallColour = ghostColour
			//False:wallColour = null
			ColourType wallColour;
			// In ghost mode the player's own colour is passed to GetCollisionColour; otherwise
			// Null is passed.
			if (isGhost)
			{
				wallColour = this.ColourSelf;
			}
			else
			{
				wallColour = ColourType.Null;
			}

			// Get the player's bounding rectangle and find neighboring tiles.
			Rectangle bounds = BoundingRectangle;
			// Cell range in half tiles, extended by one cell on the left and top. With a half-tile
			// of 20 and the box (230, 111, 39, 84) it covers columns 10–13 and rows 4–9.
			int leftTile = (int)Math.Floor((float)bounds.Left / (float)(Tile.Width/2)) - 1;
			int rightTile = (int)Math.Ceiling((float)bounds.Right / (float)(Tile.Width/2)) - 1;
			int topTile = (int)Math.Floor((float)(bounds.Top + 1) / (float)(Tile.Height / 2)) - 1;
			int bottomTile = (int)Math.Ceiling((float)(bounds.Bottom + 1) / (float)(Tile.Height/2)) - 1;

			// Reset flag to search for ground collision.
			isOnGround = false;
			// Ground and wall flags are recomputed from scratch on every pass.
			isTouchWall = false;

			// For each potentially colliding tile,
			for (int y = topTile; y <= bottomTile; ++y)
			{
				for (int x = leftTile; x <= rightTile; ++x)
				{
					// If this tile is collidable,
					TileCollision collision = level.GetCollisionColour(grabID, x, y, wallColour);
					if (collision != TileCollision.Passable)
					{
						// Determine collision depth (with direction) and magnitude.
						Rectangle tileBounds = level.GetBounds(x, y);
						Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
						if (depth != Vector2.Zero)
						{
							float absDepthX = Math.Abs(depth.X);
							float absDepthY = Math.Abs(depth.Y);

							// A tile counts as ground when the player's bottom was above or on its
							// top last frame, which is what lets platforms be landed on from
							// above.
							if (previousBottom <= tileBounds.Top)
							{
								isOnGround = true;
							}

							// Resolve the collision along the shallow axis.
							if (absDepthY <= absDepthX || collision == TileCollision.Platform)
							{
								// Ignore platforms, unless we are on the ground.
								if (collision == TileCollision.Impassable || IsOnGround ||
									collision == TileCollision.Object || collision == TileCollision.DeathSpike)
								{
									// Resolve the collision along the Y axis.
									Position = new Vector2(Position.X, Position.Y + depth.Y);

									// Perform further collisions with the new bounds.
									bounds = BoundingRectangle;
								}
								// Spikes resolve like solid tiles and then call onHitBy; OnKilled
								// runs only when that returns true.
								if (collision == TileCollision.DeathSpike)
								{
									if (onHitBy(null))
									{
										OnKilled(null);
									}
								}
							}
							else // Ignore platforms.
							{
								if (collision == TileCollision.Impassable || collision == TileCollision.Object
									|| collision == TileCollision.DeathSpike) // Ignore platforms.
								{
									// The bottom row is not pushed sideways while grounded, so
									// small overlaps with the floor do not shove the player along
									// it.
									if (y != bottomTile || !IsOnGround)
									{
										// Resolve the collision along the X axis.
										Position = new Vector2(Position.X + depth.X, Position.Y);

										//Claim collision in certain direction for continued wall climbing
										if (depth.X > 0)
										{
											// A positive depth means the push moved the player
											// right, so the wall is on the left; ApplyPhysics
											// reads this sign for clinging and wall-jump
											// direction.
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

										// Hitting a wall stops any slide for the rest of the
										// frame.
										toggleSlide = false;

										if (collision == TileCollision.DeathSpike)
										{
											if (onHitBy(null))
											{
												OnKilled(null);
											}
										}
									}
									else
									{
										if (collision == TileCollision.DeathSpike)
										{
											if (onHitBy(null))
											{
												OnKilled(null);
											}
										}
									}
								}
								else
								{
									if (collision == TileCollision.DeathSpike)
									{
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

			// Landing ends any wall contact and any wall-jump countdown.
			if (isOnGround == true)
			{
				isOnWall = 0;
			}

			// Save the new bounds bottom.
			previousBottom = bounds.Bottom;


			//Grab Collisions
			if (isGrab == 2 || isGrab == 3 || isGrab == 7 || isGrab == 8)
			{
				// While a gem is held (2, 3, 7, 8) the grab box is tested separately, without the
				// one-cell margin used for the body.
				Rectangle grabBounds = GrabBoundingRectangle;
				leftTile = (int)Math.Floor((float)grabBounds.Left / (float)(Tile.Width/2));
				rightTile = (int)Math.Ceiling((float)grabBounds.Right / (float)(Tile.Width/2)) - 1;
				topTile = (int)Math.Floor((float)grabBounds.Top / (float)(Tile.Height/2));
				bottomTile = (int)Math.Ceiling((float)grabBounds.Bottom / (float)(Tile.Height/2)) - 1;
				// previousBottom was just updated above, so this ground test compares the tile
				// against the player's new bottom.
				bool isGrabGround = false;

				for (int y = topTile; y <= bottomTile; ++y)
				{
					for (int x = leftTile; x <= rightTile; ++x)
					{
						// If this tile is collidable,
						TileCollision collision = level.GetCollisionWithoutID(grabID ,x, y);
						if (collision != TileCollision.Passable)
						{
							// Determine collision depth (with direction) and magnitude.
							Rectangle tileBounds = level.GetBounds(x, y);
							Vector2 depth = grabBounds.GetIntersectionDepth(tileBounds);
							if (depth != Vector2.Zero)
							{
								float absDepthX = Math.Abs(depth.X);
								float absDepthY = Math.Abs(depth.Y);

								// Resolve the collision along the shallow axis.
								if (absDepthY < absDepthX || collision == TileCollision.Platform)
								{
									//Ground Check
									if (previousBottom <= tileBounds.Top)
									{
										isGrabGround = true;
									}

									// An overlap deeper than 10 pixels vertically, or landing the
									// gem on ground, drops it: the gem is released, the player
									// goes back to empty art and the method returns at once.
									if ((collision == TileCollision.Impassable || isGrabGround == true ||
										collision == TileCollision.Object || collision == TileCollision.ActiveObject ||
										collision == TileCollision.DeathSpike) && absDepthY > 10)
									{
										isGrab = 5;
										for (int i = 0; i < 200; i++)
										{
											if (level._Gems[i].isUsed == true)
											{
												if (level._Gems[i].gemID == grabID)
												{
													level._Gems[i].isFixed = false;
												}
											}
										}
										isEmpty = _Empty;
										grabID = -1;
										return;
									}
								}
								else // Ignore platforms.
								{
									if (collision == TileCollision.Impassable || collision == TileCollision.Object
										|| collision == TileCollision.DeathSpike) // Ignore platforms.
									{
										// Turning into a wall while holding drops the gem; walking
										// into it pushes the player back by the overlap instead.
										if (previousDirection != lastDirection)
										{
											//Resolve by dropping the held block
											isGrab = 5;
											for (int i = 0; i < 200; i++)
											{
												if (level._Gems[i].isUsed == true)
												{
													if (level._Gems[i].gemID == grabID)
													{
														level._Gems[i].isFixed = false;
													}
												}
											}
											isEmpty = _Empty;
											grabID = -1;
											return;
										}
										else
										{
											// Resolve the collision along the X axis.
											Position = new Vector2(Position.X + depth.X, Position.Y);
										}

										// Perform further collisions with the new bounds.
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
		/// Marks the player dead; the sound plays only when an enemy is passed, and the die
		/// animation uses gem index 0.
		/// </summary>
		public void OnKilled(Enemy killedBy)
		{
			isAlive = false;

			if (killedBy != null)
				killedSound.Play();

			sprite.PlayAnimation(animArray[(int)ColourSelf, 3,0]);
		}

		/// <summary>
		/// In the _2p_cbv game mode any hit kills at once and returns true; otherwise a hit starts
		/// a 4000 ms hit timer and 3000 ms of helplessness unless one is already running, and false
		/// is returned.
		/// </summary>
		public override bool onHitBy(Enemy hitby)
		{
			if (level.mainref.gameplayerState == GamePlayerState._2p_cbv)
			{
				isAlive = false;
				currentAnimation = PlayerAction.Die;
				sprite.PlayAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
				return true;
			}
			if (isAlive)
			{
				// Only the first hit counts until isHitTimer reaches zero, and during the first
				// 3000 ms GetInput ignores all input.
				if (isHitTimer <= 0)
				{
					isHitTimer = 4000;
					isHelplessTimer = 3000;
					ghostSoundLoop.Play();
					currentAnimation = PlayerAction.Die;
					sprite.PlayAnimation(animArray[(int)ColourSelf, (int)currentAnimation, _Empty]);
				}
			}

			// Outside the _2p_cbv mode the result is false, so callers such as HandleCollisions do
			// not go on to OnKilled and the hit is handled by the timers instead.
			if (currentHP > 0)
			{
				return false;
			}
			else
			{
				return false;
			}


		}

		/// <summary>
		/// Reuses the attack-string entry (action 11) with gem index 0.
		/// </summary>
		public void OnReachedExit()
		{
			sprite.PlayAnimation(animArray[(int)ColourSelf, 11, _Empty]);
		}

		/// <summary>
		/// Draws the animated player.
		/// </summary>
		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Flip the sprite to face the way we are moving.
			if (Velocity.X < 0)
				flip = SpriteEffects.FlipHorizontally;
			else if (Velocity.X > 0)
				flip = SpriteEffects.None;

			// A zero elapsed time counts as paused, and footstep sounds are skipped on such draws.
			bool isPause = false;
			if (gameTime.ElapsedGameTime.TotalMilliseconds == 0)
			{
				isPause = true;
			}
			bool isPlaying;
			// Ghosts and players inside the hit timer are drawn with an extra argument of 196.
			if (isGhost || (isHitTimer > 0 && isAlive == true))
			{
				isPlaying = sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip, 196);
			}
			else
			{
				isPlaying = sprite.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
			}

			//Switches to recovery
			if (isHelplessTimer > 0 && isAlive && isOnGround && !isPlaying)
			{
				// When the hit animation reports it has finished while the player is still
				// helpless, alive and grounded, the state moves to recovery; Update then keeps
				// playing action 18 for the rest of the helpless time.
				currentAnimation = PlayerAction.isRecover;
				sprite.PlayAnimation(animArray[(int)ColourSelf, 18, isEmpty]);
			}

			int direction = 0;
			if (currentAnimation == PlayerAction.Run || currentAnimation == PlayerAction.WallUp)
			{
				// Footsteps and dust are tied to frames 1, 5, 9, 13 and 17, four frames apart.
				if (sprite.FrameIndex == 1 || sprite.FrameIndex == 5 ||
					sprite.FrameIndex == 9 || sprite.FrameIndex == 13 ||
					sprite.FrameIndex == 17)
				{
					// Running up a wall spawns wall dust 64 px below Position, with direction 1
					// when facing right.
					if (currentAnimation == PlayerAction.WallUp)
					{
						wallrunOvPos = this.Position;
						wallrunOvPos.Y += 64;
						if (lastDirection == true)
						{
							direction = 1;
						}
						level.SpriteManager.addSpriteParticle(overlayWallrun, wallrunOvPos, direction);
						//:SFX per iteration
						if (isPause == false)
						{
							wallrunSound.Play();
						}
					}
					else if (currentAnimation == PlayerAction.Run && toggleSlide == true)
					{

						runOvPos = this.Position;
						runOvPos.Y -= 48;
						// Run dust uses the opposite direction convention to wall dust: 1 when
						// facing left.
						if (lastDirection == false)
						{
							direction = 1;
						}
						level.SpriteManager.addSpriteParticle(overlayRun, runOvPos, direction);

						if (isPause == false)
						{
							wallrunSound.Play();
						}
					}
					else
					{
						//:SFX per iteration
						if (isPause == false)
						{
							runSound.Play();
						}
					}
				}
			}
			if (currentAnimation == PlayerAction.WallDown)
			{
				// The counter is reset to 3 outside WallDown, so the first dust appears on the
				// second draw of a slide and then every fifth draw.
				walldustTimer += 1;
				if (walldustTimer > 4)
				{
					//Actual Wall Dust Overlay
					walldustTimer = 0;
					wallrunOvPos = this.Position;
					wallrunOvPos.Y -= 48;
					if (lastDirection == true)
					{
						direction = 1;
					}
					level.SpriteManager.addSpriteParticle(overlayWalldust, wallrunOvPos, direction);
				}
			}
			else
			{
				walldustTimer = 3;
			}
			if (currentAnimation == PlayerAction.Attack)
			{
				// The three punch sounds line up with frames 1, 18 and 30 of the attack string.
				if (sprite.FrameIndex == 1 || sprite.FrameIndex == 18 || sprite.FrameIndex == 30)
				{
					attack01Sound.Play();
				}
			}
			if (currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex == 1)
			{
				charge01Sound.Play();
			}
			// Frame 20 of the charge start starts the looping charge sound, which the release or
			// the charged hit stops.
			if (currentAnimation == PlayerAction.AttackCharge && sprite.FrameIndex == 20)
			{
				charge02SoundLoop.Play();
			}
			// The charged hit stops the loop and plays the one-shot charge-end sound.
			if (currentAnimation == PlayerAction.AttackChargeHit && sprite.FrameIndex == 1)
			{
				charge02SoundLoop.Stop();
				charge03Sound.Play();
			}

			Vector2 overlayPos = new Vector2(0, 0);

			if (isGhost == true)
			{
				overlayFront01.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);

				// changeOrbLoc is stored 20 px above the player and is also where the control orb
				// is drawn.
				changeOrbLoc = Position + new Vector2(0, -20);
				ControlOrbOverlay.Draw(gameTime, spriteBatch, changeOrbLoc + level.drawTranslate, SpriteEffects.None);
			}
			else
			{
				if (currentAnimation == PlayerAction.AttackCharge)
				{
					if (currentOverlay == PlayerOverlay.Charge1)
					{
						overlayFront01.Draw(gameTime, spriteBatch, Position + level.drawTranslate, flip);
					}
					// The second charge overlay is shifted 10 px behind the facing direction and 4
					// px down.
					if (currentOverlay == PlayerOverlay.Charge2)
					{
						if (lastDirection == true)
						{
							overlayPos = new Vector2(-10, 4);
						}
						else
						{
							overlayPos = new Vector2(10, 4);
						}
						overlayFront01.Draw(gameTime, spriteBatch, Position + overlayPos + level.drawTranslate, flip);
					}
				}
				else if (currentAnimation == PlayerAction.AttackChargeHit)
				{
					// Attack and charged-hit overlays sit 100 px ahead on the facing side and 5 px
					// up, drawn with an extra argument of 225.
					if (lastDirection == true)
					{
						overlayPos = new Vector2(100, -5);
					}
					else
					{
						overlayPos = new Vector2(-100, -5);
					}
					overlayFront01.Draw(gameTime, spriteBatch, Position + overlayPos + level.drawTranslate, flip, 225);
				}
				else if (currentAnimation == PlayerAction.Attack)
				{
					if (lastDirection == true)
					{
						overlayPos = new Vector2(100, -5);
					}
					else
					{
						overlayPos = new Vector2(-100, -5);
					}
					overlayFront01.Draw(gameTime, spriteBatch, Position + overlayPos + level.drawTranslate, flip, 225);
				}
			}
		}
	}
	#endregion
}

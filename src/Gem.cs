/*
 * Models one object on a level grid measured in half-tile cells: red and blue blocks, monsters or
 * players turning into blocks, armour blocks, death spikes, and neutral entrance, exit, sign and
 * crystal markers. A constructor or the DeathSpike factory sets the grid cell and colour and calls
 * LoadContent, which must run first because the type switch plays animations and sounds that
 * LoadContent loads. Each frame, Update either keeps a carried gem beside the player or runs
 * ApplyPhysics. ApplyPhysics unlocks a resting gem when the level reports free space below it,
 * integrates velocity and calls HandleCollisions, which resolves overlaps and snaps the gem back
 * into the grid once it settles. After ApplyPhysics unlocks a gem, it is listed in the level's
 * _ActiveGems array and its cell is cleared; when it locks it writes Object collision and its
 * colour back into the level. UpdateStatic advances a frame counter shared by all gems, so Draw
 * shows block animations in step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Duality
{
    class Gem
    {
        public const int PointValue = 30;
        public readonly Color Color = Color.Yellow;
        public bool isFreeze = false;
        public Vector2 freezeForce;
        public Vector2 freezeVel;
        /// <summary>
        /// Colour of the gem. onChargeHit swaps Red and Blue, Draw picks the block animation by it,
        /// and it is written into the level's colour map by the first constructor and whenever the
        /// gem locks.
        /// </summary>
        public ColourType ColourBlock;
        public int chargeBombTime = -1;

        // Constants for controling horizontal movement
        private float MoveAcceleration = 14000.0f;
        /// <summary>
        /// ApplyPhysics multiplies movementX and movementY by MoveAcceleration and the elapsed
        /// seconds, then clamps horizontal speed to plus or minus this value.
        /// </summary>
        private float MaxMoveSpeed = 8000.0f;
        private float GroundDragFactor = 0.58f;
        private float AirDragFactor = 0.65f;

        // Constants for controlling vertical movement
        private float MaxJumpTime = 0.35f;
        /// <summary>
        /// Added to vertical velocity on every physics step; at 60 frames per second this is about
        /// 41.7 px/s per frame.
        /// </summary>
        private float GravityAcceleration = 2500.0f;
        /// <summary>
        /// Caps downward speed at 1000 px/s; upward speed is capped at 1.5 times this, which is
        /// 1500 px/s.
        /// </summary>
        private float MaxFallSpeed = 1000.0f;


        private Vector2 origin;
        private SoundEffect collectedSound;
        /// <summary>
        /// Loaded in LoadContent and played by the constructors only for types 3 and 4; the other
        /// transition types turn silently.
        /// </summary>
        private SoundEffect turntoblockSound;

        // Properties

        public int Direction
        {
            // Sign of the horizontal velocity: 1 moving right, -1 moving left, 0 when still.
            // HandleCollisions uses it to pick the neighbouring cell in the direction of travel.
            get
            {
                if (velocity.X > 0)
                {
                    return 1;
                }
                else if (velocity.X < 0)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Reacts to a charge of the given colour. A charge that matches the gem's colour flips Red
        /// to Blue or Blue to Red, spawns a particle of the new colour and sets timer to 1000. An
        /// opposite-colour charge sets toExplode, but only while timer is 0. Neutral or Null on
        /// either side matches neither branch, and the method returns false in every case.
        /// </summary>
        public bool onChargeHit(ColourType hitColour)
        {
            if ((hitColour == ColourType.Red && ColourBlock == ColourType.Red)
                || (hitColour == ColourType.Blue && ColourBlock == ColourType.Blue))
            {
                if (hitColour == ColourType.Red)
                {
                    ColourBlock = ColourType.Blue; 
                } else if (hitColour == ColourType.Blue)
                {
                    ColourBlock = ColourType.Red;
                }
                // The particle uses the orb ID of the new colour, since ColourBlock was just
                // swapped. It sits half a tile above Position, which is the centre of the bounding
                // box because Position is its bottom-centre.
                level.spriteManager.addSpriteParticle(level.ColourOrbID[(int)ColourBlock], Position + new Vector2(0, -Tile.Height / 2));
                // While timer is non-zero, an opposite-colour hit cannot set toExplode.
                timer = 1000;
            }
            else if ((hitColour == ColourType.Red && ColourBlock == ColourType.Blue)
                || (hitColour == ColourType.Blue && ColourBlock == ColourType.Red))
            {
                if (timer == 0)
                {
                    toExplode = true;
                }
            }

            return false; //false = hit wall
        }
        /// <summary>
        /// Reflects the most recent HandleCollisions pass, which resets it to false at its start.
        /// </summary>
        public bool IsOnGround
        {
            get { return this.isOnGround; }
        }
        /// <summary>
        /// Computed live, unlike the gridPosX and gridPosY fields: it is the half-cell holding the
        /// top-left corner of the bounding box, found by flooring with half a tile. With a 64-pixel
        /// tile, a box at (96, 128) gives (3, 4).
        /// </summary>
        public Vector2 gridPos
        {
            get {
                Rectangle bounds = BoundingRectangle;
                double leftTile = Math.Floor((float)bounds.Left / ((float)Tile.Width / 2.0f));
                double topTile = Math.Floor((float)bounds.Top / ((float)Tile.Height / 2.0f));
                return new Vector2((float)leftTile, (float)topTile);
            }
        }
        public Level Level
        {
            get { return level; } 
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
        /// Gets a rectangle which bounds this enemy in world space.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                // Rounding keeps the box on whole pixels. With the localBounds set in LoadContent,
                // the box is one tile wide and one tile tall, and Position is its bottom-centre.
                int left = (int)Math.Round(Position.X) + localBounds.X;
                int top = (int)Math.Round(Position.Y) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        public Circle BoundingCircle
        {
            get
            {
                      // Centred on Position itself, which is the bottom-centre of the bounding box
                      // rather than its middle.
                      return new Circle(Position, Tile.Width / 3f); 
            }
        }

        // State

        private Level level;
        /// <summary>
        /// When the gem locks or unlocks, it is snapped to ((gridPosX + 1) * Tile.Width / 2,
        /// (gridPosY + 2) * Tile.Height / 2).
        /// </summary>
        private Vector2 position; //Top-Left Pixel coordinates (according to tile map)
        private Vector2 velocity; //Move Speed 
        /// <summary>
        /// Position before the current physics step. After collisions are resolved, any axis on
        /// which Position equals this value has its velocity set to zero.
        /// </summary>
        private Vector2 previousPosition;
        /// <summary>
        /// Holds the direction passed to the second constructor, which also uses it to choose the
        /// flip: true draws unflipped, false draws mirrored.
        /// </summary>
        public bool lastDirection;


        /// <summary>
        /// Half-cell coordinates of the gem's top-left cell; the gem covers two half-cells across
        /// and two down from here. Set by the constructors and rewritten by HandleCollisions while
        /// the gem moves.
        /// </summary>
        public int gridPosX;
        public int gridPosY;
        /// <summary>
        /// Set by HandleCollisions to whether the gem touched ground on that pass. A gem locks only
        /// when it is grounded again on the next pass with zero velocity, so settling takes at
        /// least two passes.
        /// </summary>
        public bool toLock = false;
        /// <summary>
        /// True while the gem sits in the grid. ApplyPhysics then does nothing until the level
        /// reports the row below passable.
        /// </summary>
        public bool isLock = false; 

        private bool isOnGround;
        /// <summary>
        /// Bottom edge of the bounding box after the last collision pass. It starts at 0, and the
        /// != 0f tests in HandleCollisions skip the ground and lock-cell checks until a pass has
        /// stored a value.
        /// </summary>
        private float previousBottom;

        /// <summary>
        /// Set for the armour and player transition types.
        /// </summary>
        public bool isArmour;

        private Rectangle localBounds;
        private float bounce;

        /// <summary>
        /// One-frame push set by ThrowGem. Update clears both values after each ApplyPhysics, so a
        /// throw adds to velocity for a single frame. They are not cleared while the gem is
        /// carried, so they wait for the first physics step after release.
        /// </summary>
        private float movementX;
        private float movementY;

        // Animation
        private int ismon;
        private Texture2D texture;
        private Texture2D texture_Red, texture_Blue;
        private Texture2D texture_monA_Red, texture_monA_Blue;



        /// <summary>
        /// Transition animations, shown while animCount is above zero; the constructors start the
        /// right one.
        /// </summary>
        private Animation AnimationTo_monA_Red, AnimationTo_monA_Blue;
        private Animation AnimationTo_Armour_Red, AnimationTo_Armour_Blue;
        private Animation AnimationTo_Player_Red, AnimationTo_Player_Blue;

        /// <summary>
        /// Looping block animations, which Draw selects by ColourBlock and ismon and draws on the
        /// shared publicAnimCount frame.
        /// </summary>
        private Animation Animation_monA_Red, Animation_monA_Blue;
        private Animation Animation_move_Red, Animation_move_Blue;
        private Animation Animation_Armour_Red, Animation_Armour_Blue;

        private Animation Animation_spike;

        /// <summary>
        /// Draw uses Anim_sign, Anim_entrance, Anim_exit and Anim_gem for ismon 6, 4, 5 and 7.
        /// </summary>
        private Animation Anim_sign;
        private Animation baseAnim;
        private Animation Anim_entrance;
        private Animation Anim_exit;
        private Animation Anim_gem;


        /// <summary>
        /// Plays every animation of this gem. Draw calls PlayAnimation on it before drawing in
        /// every case except the running transition, which keeps the animation chosen in the
        /// constructor.
        /// </summary>
        private AnimationPlayer sprite;
        private SpriteEffects flip = SpriteEffects.None;
        /// <summary>
        /// Milliseconds left of a transition animation. The constructors set 48 * 10 = 480, which
        /// equals 16 frames at 0.03 s each, and Update counts it down.
        /// </summary>
        private int animCount = 0;
        /// <summary>
        /// Frame index from 0 to 10, shared by every gem and advanced by UpdateStatic, so all
        /// blocks draw the same frame of their 11-frame animations.
        /// </summary>
        public static int publicAnimCount = 0;
        /// <summary>
        /// Milliseconds accumulated by UpdateStatic that have not yet produced a frame step.
        /// </summary>
        public static long timeElapsed = 0;

        /// <summary>
        /// Stored in level._ActiveGems while the gem is unlocked and out of the grid, and passed to
        /// GetCollisionWithoutID during collision checks.
        /// </summary>
        public int gemID;
        /// <summary>
        /// Player count shared by all gems. A value of 1 selects the one-player throw strengths;
        /// every other value selects the two-player ones. The carry lift is 20 divided by this
        /// value.
        /// </summary>
        public static int numPlayer;

        /// <summary>
        /// Set only by DeathSpike. Update and ApplyPhysics return at once for such a gem, so it
        /// never moves.
        /// </summary>
        public bool isDeath;

        public bool toExplode = false;
        public int timer = 0;

        public bool isUsed;
        /// <summary>
        /// True while the player carries the gem. Update then places it from the player's position
        /// instead of running physics.
        /// </summary>
        public bool isFixed;

        /// <summary>
        /// Builds a gem at a grid cell from a numeric type. LoadContent runs before the switch
        /// because the cases play animations and a sound that it loads. Plain blocks start locked;
        /// transition types start unlocked and show a 480 ms transition.
        /// </summary>
        public Gem(int pID, Level level, Vector2 position, int x, int y, int type)
        {
            this.isUsed = true;
            this.gemID = pID;
            this.level = level;
            this.Position = position;
            this.gridPosX = x;
            this.gridPosY = y;
            this.toLock = false;
            this.isLock = true;
            this.isFixed = false;
            ismon = 0;
            animCount = 0;
            LoadContent(ismon);
            isArmour = false;

            // Types 1 and 2 are red and blue blocks. Types 3 to 6 are monster transitions with
            // ismon 1, differing in colour, flip and sound. Types 7 and 8 are armour transitions
            // with ismon 2. Types 9 to 13 are neutral markers whose ismon picks entrance, exit,
            // sign or crystal in Draw. Any other value gives a neutral gem with ismon 0.
            switch (type)
            {
                case 1:  //block red
                    baseAnim = Animation_move_Red;
                    ColourBlock = ColourType.Red;
                    break;
                case 2:
                    baseAnim = Animation_move_Blue;
                    ColourBlock = ColourType.Blue;
                    break;
                case 3:  //mon2p red
                    ColourBlock = ColourType.Red;
                    ismon = 1;
                    animCount = 48*10; 
                    baseAnim = Animation_monA_Red;
                    sprite.PlayAnimation(AnimationTo_monA_Red);
                    turntoblockSound.Play();
                    flip = SpriteEffects.None;
                    isLock = false;
                    break;
                case 4:
                    ColourBlock = ColourType.Blue;
                    ismon = 1;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_monA_Blue);
                    turntoblockSound.Play();
                    flip = SpriteEffects.None;

                    isLock = false;
                    break;
                case 5:
                    ColourBlock = ColourType.Red;
                    ismon = 1;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_monA_Red);
                    flip = SpriteEffects.FlipHorizontally;
                    isLock = false;
                    break;
                case 6:
                    ColourBlock = ColourType.Blue;
                    ismon = 1;
                    animCount = 48*10;
                    sprite.PlayAnimation(AnimationTo_monA_Blue);
                    flip = SpriteEffects.FlipHorizontally;
                    isLock = false;
                    break;
                case 7:
                    ColourBlock = ColourType.Red;
                    ismon = 2;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_monA_Red);
                    isLock = false;
                    flip = SpriteEffects.FlipHorizontally;
                    this.isArmour = true;
                    break;
                case 8:
                    ColourBlock = ColourType.Blue;
                    ismon = 2;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_monA_Blue);
                    isLock = false;
                    flip = SpriteEffects.FlipHorizontally;
                    this.isArmour = true;
                    break;
                case 9:
                    ColourBlock = ColourType.Neutral;
                    ismon = 4;
                    break;
                case 10:
                    ColourBlock = ColourType.Neutral;
                    ismon = 5;
                    break;
                case 11:
                    ColourBlock = ColourType.Neutral;
                    ismon = 6;
                    break;
                case 12:
                    ColourBlock = ColourType.Neutral;
                    ismon = 6;
                    break;
                case 13:
                    ColourBlock = ColourType.Neutral;
                    ismon = 7;
                    break;
                default:  // mon1
                    ColourBlock = ColourType.Neutral;
                    break;
            }

            // Every type, neutral markers included, records its colour at (gridPosX, gridPosY).
            // DeathSpike and the second constructor do not do this.
            level.SetColourType(this.gridPosX, this.gridPosY, this.ColourBlock);
        }

        /// <summary>
        /// Factory for a death spike. It uses the empty constructor and sets fields directly;
        /// isDeath makes Update and ApplyPhysics return at once. Types 1, 2 and 3 give Red, Blue
        /// and Neutral; any other type leaves ColourBlock at its default value. Nothing is written
        /// into the level's maps.
        /// </summary>
        public static Gem DeathSpike(int pID, Level level, Vector2 position, int x, int y, int type)
        {
            Gem tmpgem = new Gem();
            tmpgem.isUsed = true;
            tmpgem.gemID = pID;
            tmpgem.level = level;
            tmpgem.Position = position;
            tmpgem.gridPosX = x;
            tmpgem.gridPosY = y;
            tmpgem.toLock = false;
            tmpgem.isLock = true;
            tmpgem.isArmour = false;
            tmpgem.isFixed = true;
            tmpgem.isDeath = true;
            tmpgem.ismon = 0;
            tmpgem.animCount = 0;

            // Must come after level is assigned, since LoadContent loads everything through
            // this.Level.Content.
            tmpgem.LoadContent(tmpgem.ismon);

            switch (type)
            {
                case 1:  //deathspike red
                    tmpgem.ColourBlock = ColourType.Red;
                    break;
                case 2:
                    tmpgem.ColourBlock = ColourType.Blue;
                    break;
                case 3:
                    tmpgem.ColourBlock = ColourType.Neutral;
                    break;
            }

            return tmpgem;
        }

        /// <summary>
        /// Leaves every field at its default. DeathSpike relies on it and fills in the fields,
        /// including level, before calling LoadContent.
        /// </summary>
        public Gem()
        {

        }

        /// <summary>
        /// Variant that takes a facing direction: true draws unflipped, false draws mirrored, and
        /// the value is kept in lastDirection. Types 5 and 6 play the armour transition with ismon
        /// 2, and types 7 and 8 play the player transition with ismon 3; all four set isArmour.
        /// Unlike the first constructor, it writes nothing into the level's colour map.
        /// </summary>
        public Gem(int pID, Level level, Vector2 position, int x, int y, int type, bool direction)
        {
            this.gemID = pID;
            this.level = level;
            this.Position = position;
            this.isUsed = true;
            this.gridPosX = x;
            this.gridPosY = y;
            this.toLock = false;
            this.isLock = true;
            this.isArmour = false;
            this.isFixed = false;
            this.lastDirection = direction;
            if (direction)
            {
                flip = SpriteEffects.None;
            }
            else
            {
                flip = SpriteEffects.FlipHorizontally; 
            }
          
            ismon = 0;
            animCount = 0;
            LoadContent(ismon);

            switch (type)
            {
                case 1:  //block red
                    ColourBlock = ColourType.Red;
                    break;
                case 2:
                    ColourBlock = ColourType.Blue;
                    break;
                case 3:  //mon2p red
                    ColourBlock = ColourType.Red;
                    ismon = 1;
                    animCount = 48*10;
                    sprite.PlayAnimation(AnimationTo_monA_Red);
                    turntoblockSound.Play();
                    this.isLock = false;
                    break;
                case 4:
                    ColourBlock = ColourType.Blue;
                    ismon = 1;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_monA_Blue);
                    turntoblockSound.Play();
                    this.isLock = false;
                    break;
                case 5:
                    ColourBlock = ColourType.Red;
                    ismon = 2;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_Armour_Red);
                    this.isLock = false;
                    this.isArmour = true;
                    break;
                case 6:
                    ColourBlock = ColourType.Blue;
                    ismon = 2;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_Armour_Blue);
                    this.isLock = false;
                    this.isArmour = true;
                    break;
                case 7:
                    ColourBlock = ColourType.Red;
                    ismon = 3;
                    animCount = 48*10; 
                    sprite.PlayAnimation(AnimationTo_Player_Red);
                    this.isLock = false;
                    this.isArmour = true;
                    break;
                case 8:
                    ColourBlock = ColourType.Blue;
                    ismon = 3;
                    animCount = 48 * 10; 
                    sprite.PlayAnimation(AnimationTo_Player_Blue);
                    this.isLock = false;
                    this.isArmour = true;
                    break;
                default:  // mon1
                    ColourBlock = ColourType.Neutral;
                    break;
            }
        }

        /// <summary>
        /// Loads every animation, texture and sound the gem might need from Level.Content under the
        /// 2p/ folder, whatever its type, then sets origin and localBounds. Level must already be
        /// set. The Red and Blue variants of each animation share a texture and differ only in the
        /// last argument.
        /// </summary>
        public void LoadContent(int type)
        { 
            Random random = new Random();
            string settingFolder = "";


            settingFolder = "2p/";

            // Transition animations use 100 by 100 frames, 16 of them at 0.03 s each, which is
            // 0.48 s in total and matches the 480 ms set in animCount.
            AnimationTo_monA_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Sprites/MonsterA/mon_round01_hitblock"), 0.03f, true, 100, 100, 16, 1);
            AnimationTo_monA_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Sprites/MonsterA/mon_round01_hitblock"), 0.03f, true, 100, 100, 16, 0);
            AnimationTo_Armour_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 3);
            AnimationTo_Armour_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 2);
            AnimationTo_Player_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 1);
            AnimationTo_Player_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Sprites/Player/intoblock"), 0.03f, true, 100, 100, 16, 0);
            // Block animations use 64 by 64 frames, 11 of them, the same count that
            // publicAnimCount cycles through.
            Animation_monA_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/mon_round01_block"), 0.03f, true, 64, 64, 11, 1);
            Animation_monA_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/mon_round01_block"), 0.03f, true, 64, 64, 11, 0);
            Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_light"), 0.03f, true, 64, 64, 11, 1);
            Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_light"), 0.03f, true, 64, 64, 11, 0);
            Animation_Armour_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/armourblock"), 0.03f, true, 64, 64, 11, 1);
            Animation_Armour_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/armourblock"), 0.03f, true, 64, 64, 11, 0);

            // Draw shows the death spike and the neutral markers through PlayAnimation and Draw
            // without a shared frame index, so each of these keeps its own frame time.
            Animation_spike = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/deathspike"), 0.1f, true, 64, 64, 9, 0);
            Anim_entrance = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/entrance"), 0.1f, true, 100, 100, 8, 0);
            Anim_exit = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/exit"), 0.1f, true, 100, 100, 8, 0);
            Anim_sign = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/note"), 0.2f, true, 64, 64, 4, 0);
            Anim_gem = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/crystal"), 0.1f, true, 64, 64, 10, 0); 
            texture_Red = this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_heavy");
            texture_Blue = this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_heavy");
            texture_monA_Red = this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_heavy");
            texture_monA_Blue = this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_heavy");

            // The moving block's look depends on game state. The tutorial uses cube tiles.
            // Otherwise levelIndex picks a set in bands of five, with the variant ending in 2 when
            // NGPlus is on. For example, levelIndex 12 without NGPlus is below 15 but not below
            // 10, which gives tile_icesquare_light.
            if (level.mainref.gameplayerState == GamePlayerState._1p_tut)
            {
                Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_cubesquare_light"), 0.03f, true, 64, 64, 11, 1);
                Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_cubesquare_light"), 0.03f, true, 64, 64, 11, 0);
            }
            else if (!level.mainref.NGPlus)
            {
                if (level.mainref.levelIndex < 5)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_light"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_light"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 10)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_cratesquare_light"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_cratesquare_light"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 15)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_icesquare_light"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_icesquare_light"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 20)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 25)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_woodsquare_light"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_woodsquare_light"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 30)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_neonsquare_light"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_neonsquare_light"), 0.03f, true, 64, 64, 11, 0);
                }
                else
                {
                    // An index of 30 or more reuses the block set of the 15 to 19 band.
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light"), 0.03f, true, 64, 64, 11, 0);
                }
            }
            else
            {
                if (level.mainref.levelIndex < 5)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_light2"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_light2"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 10)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_cratesquare_light2"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_cratesquare_light2"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 15)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_icesquare_light2"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_icesquare_light2"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 20)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light2"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light2"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 25)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_woodsquare_light2"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_woodsquare_light2"), 0.03f, true, 64, 64, 11, 0);
                }
                else if (level.mainref.levelIndex < 30)
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_neonsquare_light2"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_neonsquare_light2"), 0.03f, true, 64, 64, 11, 0);
                }
                else
                {
                    Animation_move_Red = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light2"), 0.03f, true, 64, 64, 11, 1);
                    Animation_move_Blue = new Animation(this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_blocksquare_light2"), 0.03f, true, 64, 64, 11, 0);
                }
            }

            texture = this.Level.Content.Load<Texture2D>(settingFolder + "Tiles/tile_bricksquare_heavy");

            //Origin is Center of the image
            origin = new Vector2(Tile.Width / 2.0f, Tile.Width / 2.0f);

            // Loaded from Sounds without the 2p/ prefix used for the images.
            turntoblockSound = this.Level.Content.Load<SoundEffect>("Sounds/Enemyturntoblock");

            // Calculate bounds within texture size.
            int width = Tile.Width; //locate on center
            int left = -Tile.Width / 2;
            int height = Tile.Height;
            int top = -Tile.Height;
            // A box one tile wide and one tile tall with Position at its bottom-centre: it starts
            // half a tile to the left of Position and a full tile above it.
            localBounds = new Rectangle(left, top, width, height);
        }
        /// <summary>
        /// Per-frame step. Death spikes do nothing. animCount drops by the frame's milliseconds,
        /// and once it is zero or below it is reset to 0 on the next call. Free gems run
        /// ApplyPhysics and then drop the one-frame push; carried gems are placed beside the
        /// player.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (isDeath)
                return;
            if (animCount > 0)
            {
                animCount -= gameTime.ElapsedGameTime.Milliseconds;
            }
        
            else
            { animCount = 0; 
                
            }

            if (!isFixed)
            {
                ApplyPhysics(gameTime);

                this.movementX = 0;
                this.movementY = 0;
            }
            else
            {
                // Starting from the player's position on every frame keeps the carried gem from
                // drifting away from the player.
                position = this.Level.Player.Position;

                // An isGrab of 3 or 8 puts the gem to the right by half the player's width plus
                // half a tile, raised by 20 / numPlayer pixels. This is integer division: 20
                // pixels with one player, 10 with two. An isGrab of 2 or 7 mirrors this to the
                // left.
                if (this.Level.Player.isGrab == 3 || this.Level.Player.isGrab == 8)
                {
                    position.X += this.Level.Player.BoundingRectangle.Width / 2 + Tile.Width / 2;
                    position.Y -= 20 / numPlayer;
                }
                else if (this.Level.Player.isGrab == 2 || this.Level.Player.isGrab == 7)
                {
                    position.X -= this.Level.Player.BoundingRectangle.Width / 2 + Tile.Width / 2;
                    position.Y -= 20 / numPlayer;
                }
                else
                {
                    // Any other isGrab value releases the gem. Its position this frame is still
                    // the player's, and any push left by ThrowGem is applied on the next Update.
                    this.isFixed = false;
                }
            }
        }
        /// <summary>
        /// Sets the one-frame push that the next ApplyPhysics turns into velocity. A gem of the
        /// player's own colour flies slower and flatter than one of another colour, and the
        /// two-player values are smaller. For example, one player throwing a same-colour gem at 60
        /// frames per second gains 2.5 * 14000 / 60 ≈ 583 px/s across and -0.8 * 14000 / 60 ≈ -187
        /// px/s upward, before gravity.
        /// </summary>
        public void ThrowGem(bool direction)
        {
            if (numPlayer == 1)
            {
                if (this.level.Player.ColourSelf == this.ColourBlock)
                {
                    if (direction)
                    {
                        this.movementX = 2.5f;
                        this.movementY = -0.8f;
                    }
                    else
                    {
                        this.movementX = -2.5f;
                        this.movementY = -0.8f;
                    }
                }
                else
                {
                    if (direction)
                    {
                        this.movementX = 4f;
                        this.movementY = -1.5f;
                    }
                    else
                    {
                        this.movementX = -4f;
                        this.movementY = -1.5f;
                    }
                }
            }
            else //2p
            {
                if (this.level.Player.ColourSelf == this.ColourBlock)
                {
                    if (direction)
                    {
                        this.movementX = 2f;
                        this.movementY = -0.6f;
                    }
                    else
                    {
                        this.movementX = -2f;
                        this.movementY = -0.6f;
                    }
                }
                else
                {
                    if (direction)
                    {
                        this.movementX = 3.4f;
                        this.movementY = -1.2f;
                    }
                    else
                    {
                        this.movementX = -3.4f;
                        this.movementY = -1.2f;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the gem by one frame. A locked gem stays put unless the level reports the row
        /// below it passable; in that case it leaves the grid first. Velocity then gains the push
        /// and gravity and is clamped. Position moves by it and is rounded to whole pixels before
        /// HandleCollisions runs. Afterwards, any axis whose position did not change loses its
        /// velocity.
        /// </summary>
        public void ApplyPhysics(GameTime gameTime)
        {
            if (isDeath)
                return;
            if (isLock)
            {
                // The row queried is gridPosY + 2, just under the two half-cell rows the gem
                // covers.
                if (level.GetCollision(this.gridPosX, this.gridPosY + 2,2,1) == TileCollision.Passable)  //all free
                {
                    this.isLock = false;
                    this.toLock = false;

                    // Registers gemID in the first free slot (-1) of the 200-slot _ActiveGems
                    // array. If no slot is free, the gem is not recorded but still falls.
                    for (int i = 0; i < 200; i++)
                    {
                        if (level._ActiveGems[i] == -1)
                        {
                            level._ActiveGems[i] = this.gemID;
                            break;
                        }
                    }

                    // Snaps Position to the cell so the fall starts exactly from the grid. With a
                    // 64-pixel tile, cell (3, 4) gives Position (128, 192) and a box starting at
                    // (96, 128).
                    Position = new Vector2(
                        (this.gridPosX + 1) * Tile.Width / 2,
                        (this.gridPosY + 2) * Tile.Height / 2
                        );

                    // Clears only the top-left cell (gridPosX, gridPosY) in the collision and
                    // colour maps, the same single cell that is written when the gem locks.
                    this.Level.SetCollision(gridPosX, gridPosY, TileCollision.Passable);
                    level.SetColourType(gridPosX, gridPosY, ColourType.Null);

                }
                else
                {
                    return;
                }
            }

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Base velocity is a combination of horizontal movement control and
            // acceleration downward due to gravity.

            previousPosition = this.Position;

            this.velocity.X += this.movementX * this.MoveAcceleration * elapsed;
            this.velocity.Y += this.movementY * this.MoveAcceleration * elapsed;

            this.velocity.X = MathHelper.Clamp(this.velocity.X, -this.MaxMoveSpeed, this.MaxMoveSpeed);
            // Gravity is added inside the clamp, so vertical speed stays between -1500 and 1000
            // px/s. For example, a gem falling at 990 px/s gains 41.7 at 60 fps and is held at
            // 1000.
            this.velocity.Y = MathHelper.Clamp(this.velocity.Y + (this.GravityAcceleration * elapsed), -this.MaxFallSpeed * 1.5f, this.MaxFallSpeed);

            this.Position += (this.velocity * elapsed);
            // Rounding keeps Position on whole pixels, which lets the equality tests below detect
            // an axis that did not move.
            this.position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // Handle Collisions
            HandleCollisions();

            if (Position.X == previousPosition.X)
            {
                this.velocity.X = 0;
            }

            if (Position.Y == previousPosition.Y)
            {
                this.velocity.Y = 0;
            }
        }

        /// <summary>
        /// Resolves overlaps with the cells around the gem one at a time, each along its shallower
        /// axis, and refreshes bounds after every push so later cells see the corrected box. It
        /// also records ground contact and tracks the cell the gem would lock into. Once the gem
        /// rests on ground for a second pass with zero velocity, it snaps the gem into the grid and
        /// marks it locked.
        /// </summary>
        private void HandleCollisions()
        {
            // Get the player's bounding rectangle and find neighboring Enemys that could collide with the player.
            Rectangle bounds = BoundingRectangle;
            // Cell range in half-tile units. Left and top use floor minus one, so the scan starts
            // one cell before the box; right and bottom use ceiling minus one, the last cell the
            // box reaches. For example, with 64-pixel tiles a box from x 96 to 160 scans x 2 to 4.
            int leftTile = (int)Math.Floor((float)bounds.Left / ((float)Tile.Width / 2.0f)) - 1;
            int rightTile = (int)Math.Ceiling((float)bounds.Right / ((float)Tile.Width / 2.0f)) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / ((float)Tile.Height / 2.0f)) - 1;
            int bottomTile = (int)Math.Ceiling((float)bounds.Bottom / ((float)Tile.Height / 2.0f)) - 1;

            // Reset flag to search for ground collision.
            isOnGround = false;

            // For each potentially colliding Enemy...
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    TileCollision collision = this.Level.GetCollisionWithoutID(gemID, x, y, 1, 1); //get collision id 

                    // While toLock is set and the gem is moving sideways, the cell beside it in
                    // its own row, in the direction of travel, is treated as solid, so a gem that
                    // has landed is stopped against it.
                    if (toLock && y == this.gridPosY && x == this.gridPosX + this.Direction && Direction != 0)
                    {
                        collision = TileCollision.Impassable;
                    }


                    if (collision != TileCollision.Passable)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = this.Level.GetBounds(x, y);
                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
                        // Zero depth means no overlap, so the cell is skipped.
                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Resolve the collision along the shallow axis.

                            if (this.previousBottom <= tileBounds.Top && this.previousBottom != 0f)
                            {
                                // The gem counts as grounded when its bottom was at or above this
                                // cell's top on the previous pass; the != 0f test skips the very
                                // first pass.
                                isOnGround = true;
                            }
                            // Pushes vertically when the overlap is no deeper vertically than
                            // horizontally, and always for platforms.
                            if (absDepthY <= absDepthX || collision == TileCollision.Platform)
                            {
                                //Lock Position
                                if (this.previousBottom <= tileBounds.Bottom && this.previousBottom != 0f)
                                {
                                    // Until toLock is set, the lock cell follows the colliding
                                    // cell. gridPosX becomes x + 1 + Direction, and gridPosY
                                    // becomes topTile + 1, the row of the box's top edge, since
                                    // topTile was scanned one row early.
                                    if (!toLock)
                                    {
                                        this.gridPosX = x + 1 + Direction;
                                        this.gridPosY = topTile + 1;
                                    }
                                }

                                // Ignore platforms, unless we are on the ground.
                                if (collision == TileCollision.Impassable || IsOnGround || collision == TileCollision.Object || collision == TileCollision.DeathSpike)
                                {
                                    // Resolve the collision along the Y axis.
                                    this.position.Y = Position.Y + depth.Y;
                                    // Impassable, object and spike cells always stop the gem
                                    // vertically; platforms stop it only when it is already on
                                    // ground. Landing or hitting a ceiling cancels vertical speed.
                                    this.velocity.Y = 0;


                                    //update Boundary
                                    bounds = BoundingRectangle;
                                }
                                // Perform further collisions with the new bounds.
                            }
                            //When X is the shallow one
                            else if (collision == TileCollision.Impassable || collision == TileCollision.Object || collision == TileCollision.DeathSpike) // Ignore platforms.
                            {
                                // Sideways overlaps deeper than half a tile are not pushed. On the
                                // bottom row, cells block the gem only while it is airborne; on
                                // every other row they always push it out.
                                if (absDepthX <= (float)Tile.Width / 2)
                                {
                                    if (y == bottomTile)
                                    {
                                        if (IsOnGround)
                                        {
                                            //pass    
                                        }
                                        else
                                        {
                                            position.X = this.Position.X + depth.X;
                                            this.velocity.X = 0;          //Collision to stop Player  

                                            //update Boundary
                                            bounds = BoundingRectangle;
                                        }
                                    }
                                    else if (y != bottomTile)
                                    {
                                        {
                                            position.X = this.Position.X + depth.X;
                                            this.velocity.X = 0;          //Collision to stop Player  

                                            //update Boundary
                                            bounds = BoundingRectangle;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //bottom Tile Lock Position
            if (isOnGround && toLock && velocity.X == 0 && velocity.Y == 0)
            {
                // Settled lock. Adding a quarter tile before flooring rounds the left edge to the
                // nearest half-cell: with 64-pixel tiles, a left edge at 100 gives floor(116 / 32)
                // = 3 and one at 112 gives 4. The top edge is simply floored.
                bounds = BoundingRectangle;
                gridPosX = (int)Math.Floor((float)(bounds.Left + Tile.Width / 4) / ((float)Tile.Width / 2.0f));
                gridPosY = (int)Math.Floor((float)(bounds.Top) / ((float)Tile.Height / 2.0f));
                Position = new Vector2(
                    (this.gridPosX + 1) * Tile.Width / 2,
                    (this.gridPosY + 2) * Tile.Height / 2);

                this.position.X = (gridPosX + 1) * Tile.Width / 2;
                this.position.Y = (gridPosY + 2) * Tile.Height / 2;

                // Writes Object collision and the gem's colour at its top-left cell, then removes
                // gemID from _ActiveGems. The return skips the toLock and previousBottom updates
                // below.
                this.Level.SetCollision(gridPosX, gridPosY, TileCollision.Object);
                this.Level.SetColourType(gridPosX, gridPosY, this.ColourBlock);

                for (int i = 0; i < 200; i++)
                {
                    if (level._ActiveGems[i] == this.gemID)
                    {
                        level._ActiveGems[i] = -1;
                        break;
                    }
                }

                this.isLock = true;
                return;
            }


            // Carries this pass's ground contact into the next pass, which is why locking takes
            // two grounded passes.
            toLock = isOnGround;

            //update Boundary
            previousBottom = bounds.Bottom;
        }

        /// <summary>
        /// Called when this enemy is collected by the player.
        /// </summary>
        /// <param name="collectedBy">
        /// Player that collided the enemy.
        /// </param>
         
        public void OnCollected(Player collectedBy)
        {
            collectedSound.Play();
        }



        /// <summary>
        /// Advances publicAnimCount by one step for each full 100 ms and wraps it from 11 back to
        /// 0. Because it updates static fields, calling it once per gem would speed up the shared
        /// frame that many times. For example, 250 ms accumulated gives two steps and leaves 50;
        /// exactly 100 ms waits, because the test is strictly greater.
        /// </summary>
        public static void UpdateStatic(GameTime gameTime)
        {
            timeElapsed += gameTime.ElapsedGameTime.Milliseconds;

            while (timeElapsed > 100)
            {
                timeElapsed -= 100;
                publicAnimCount++;
                
                if (publicAnimCount >= 11)
                {
                    publicAnimCount = 0;
                }
            }

        }

        /// <summary>
        /// Draws the animated enemy.
        /// </summary>
        /// 
        Vector2 positionTemp;

        /// <summary>
        /// Draws the gem only when its screen position, Position plus level.drawTranslate, is
        /// within one tile of the visible area. The first matching case wins: a running transition
        /// first, then the neutral markers by ismon, then death spikes, then the block animations
        /// chosen by colour and ismon.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            positionTemp = this.Position;
            positionTemp += level.drawTranslate; 

            // Horizontally the visible range runs from 0 to screenWidth; vertically it starts at
            // screenY and spans screenHeight. Each side allows one tile of margin.
            if (positionTemp.X > -Tile.Width && positionTemp.X < level.screenWidth + Tile.Width
                && positionTemp.Y > level.screenY - Tile.Height && positionTemp.Y < level.screenY + level.screenHeight + Tile.Height)
            {
                // The transition animation was chosen in the constructor, not here, and is drawn
                // 18 pixels to the right of Position.
                if (animCount > 0)
                {
                    sprite.Draw(gameTime, spriteBatch, new Vector2(Position.X + 18, Position.Y) + level.drawTranslate, flip);
                }
                else if (ismon == 4)
                {
                    this.sprite.PlayAnimation(this.Anim_entrance);
                    sprite.Draw(gameTime, spriteBatch, new Vector2(Position.X, Position.Y) + level.drawTranslate, SpriteEffects.None);
                }
                else if (ismon == 5)
                {
                    this.sprite.PlayAnimation(this.Anim_exit);
                    sprite.Draw(gameTime, spriteBatch, new Vector2(Position.X, Position.Y) + level.drawTranslate, SpriteEffects.None);
                }
                else if (ismon == 6)
                {
                    this.sprite.PlayAnimation(this.Anim_sign);
                    sprite.Draw(gameTime, spriteBatch, new Vector2(Position.X, Position.Y) + level.drawTranslate, SpriteEffects.None, 200);
                }
                else if (ismon == 7)
                {
                    this.sprite.PlayAnimation(this.Anim_gem);
                    sprite.Draw(gameTime, spriteBatch, new Vector2(Position.X, Position.Y) + level.drawTranslate, SpriteEffects.None);

                }
                else if (isDeath)
                {
                    this.sprite.PlayAnimation(this.Animation_spike);
                    sprite.Draw(gameTime, spriteBatch, new Vector2(Position.X, Position.Y) + level.drawTranslate, SpriteEffects.None);
                }
                else
                {
                    // Block animations are drawn on publicAnimCount so every block shows the same
                    // frame; ismon 3 reuses the armour animations. A Neutral gem draws the spike
                    // animation only when ismon is 0, and any colour without a case draws nothing.
                    switch (ColourBlock)
                    {
                        case ColourType.Red:
                            if (ismon == 0)
                            {
                                this.sprite.PlayAnimation(this.Animation_move_Red, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            else if (ismon == 1)
                            {
                                this.sprite.PlayAnimation(this.Animation_monA_Red, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            else if (ismon == 2)
                            {
                                this.sprite.PlayAnimation(this.Animation_Armour_Red, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            else if (ismon == 3)
                            {
                                this.sprite.PlayAnimation(this.Animation_Armour_Red, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            break;
                        case ColourType.Blue:
                            if (ismon == 0)
                            {
                                this.sprite.PlayAnimation(this.Animation_move_Blue, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            else if (ismon == 1)
                            {
                                this.sprite.PlayAnimation(this.Animation_monA_Blue, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            else if (ismon == 2)
                            {
                                this.sprite.PlayAnimation(this.Animation_Armour_Blue, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            else if (ismon == 3)
                            {
                                this.sprite.PlayAnimation(this.Animation_Armour_Blue, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            break;
                        case ColourType.Neutral:
                            if (ismon == 0)
                            {
                                this.sprite.PlayAnimation(this.Animation_spike, publicAnimCount);
                                this.sprite.DrawInstance(spriteBatch, Position + level.drawTranslate, publicAnimCount);
                            }
                            break;
                    }
                }
            }
        }
    }
}

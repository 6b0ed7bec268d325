/*
 * Holds a pooled one-shot sprite effect system, along with the game's shared enums and save-record
 * structs. SpriteManager keeps two fixed arrays. The first holds animation templates registered
 * with addSprite. The second holds SpriteParticle instances that addSpriteParticle spawns from a
 * template index. A template must be registered before any particle uses it, because spawning
 * checks that the slot is taken. Draw both advances each active particle's frame timer and renders
 * it, then frees it after its last frame, so particles only progress while Draw keeps being
 * called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Duality
{
    class SpriteManager
    {
        /// <summary>
        /// Template slots. An Animation whose IsLooping is true marks its slot as taken, and false
        /// marks it free, so the flag doubles as the occupancy marker.
        /// </summary>
        Animation[] SpriteList;
        /// <summary>
        /// Per-template position offset, added to every particle spawned from that slot.
        /// </summary>
        Vector2[] Offset;
        /// <summary>
        /// Struct array, so particles are updated in place through indexing. Copying an element
        /// into a local and changing that copy would not change the pool.
        /// </summary>
        SpriteParticle[] SpriteParticleList;
        int maxSprite;
        int maxSpriteParticle;
        /// <summary>
        /// Supplies drawTranslate and the screen bounds that Draw uses for culling.
        /// </summary>
        Level level;

        public SpriteManager(Level thisLevel, int SpriteNum, int SpriteParticleNum)
        {
            level = thisLevel;

            //Set Max Number
            maxSprite = SpriteNum;
            SpriteList = new Animation[maxSprite];
            Offset = new Vector2[maxSprite];
            for (int i = 0; i < maxSprite; i++)
            {
                // Placeholder animations with no texture, so every slot is non-null and reads as
                // free.
                SpriteList[i] = new Animation(null, 0.0f, false);
                SpriteList[i].IsLooping = false;
                Offset[i] = new Vector2(0.0f,0.0f);
            }

            maxSpriteParticle = SpriteParticleNum;
            SpriteParticleList = new SpriteParticle[maxSpriteParticle];
            for (int i = 0; i < maxSpriteParticle; i++)
            {
                // Struct array elements already start zeroed, so this sets the free state
                // explicitly.
                SpriteParticleList[i].isActive = false;
            }
        }

        public int addSprite(Animation newSprite)
        {
           return addSprite(newSprite, new Vector2(0,0));
        }
        /// <summary>
        /// First-fit search. Returns the slot index that later spawns use, or -1 when all maxSprite
        /// slots are taken. IsLooping is set on the stored Animation instance itself, which marks
        /// the object that was passed in.
        /// </summary>
        public int addSprite(Animation newSprite, Vector2 offset)
        {
            for (int i = 0; i < maxSprite; i++)
            {
                if (!SpriteList[i].IsLooping)
                {
                    SpriteList[i] = newSprite;
                    SpriteList[i].IsLooping = true;
                    Offset[i] = offset;
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// SpriteIndex must lie in 0 to maxSprite-1, so the -1 from a full addSprite cannot be
        /// passed here. Returns false when the template slot is free or every particle is already
        /// active.
        /// </summary>
        public bool addSpriteParticle(int SpriteIndex, Vector2 SpriteLocation)
        {
            if (SpriteList[SpriteIndex].IsLooping)
                for (int i = 0; i < maxSpriteParticle; i++)
                {
                    if (!SpriteParticleList[i].isActive)
                    {
                        SpriteParticleList[i].isActive = true;
                        SpriteParticleList[i].SpriteID = SpriteIndex;
                        SpriteParticleList[i].frameIndex = 0;
                        SpriteParticleList[i].time = 0f;
                        // Centres the frame on the requested point. For example, location
                        // (100,50), offset (0,-10) and a 32x32 frame give a top-left of (84,24).
                        SpriteParticleList[i].SpriteLocation = SpriteLocation + Offset[SpriteIndex] - new Vector2(SpriteList[SpriteIndex].FrameWidth / 2, SpriteList[SpriteIndex].FrameHeight / 2);
                        return true;
                    }
                }
            return false;
        }
        /// <summary>
        /// Same as the overload above, but also stores direction, which Draw casts to SpriteEffects
        /// when drawing.
        /// </summary>
        public bool addSpriteParticle(int SpriteIndex, Vector2 SpriteLocation, int direction)
        {
            if (SpriteList[SpriteIndex].IsLooping)
                for (int i = 0; i < maxSpriteParticle; i++)
                {
                    if (!SpriteParticleList[i].isActive)
                    {
                        SpriteParticleList[i].isActive = true;
                        SpriteParticleList[i].SpriteID = SpriteIndex;
                        SpriteParticleList[i].frameIndex = 0;
                        SpriteParticleList[i].time = 0f;
                        SpriteParticleList[i].direction = direction;
                        SpriteParticleList[i].SpriteLocation = SpriteLocation + Offset[SpriteIndex] - new Vector2(SpriteList[SpriteIndex].FrameWidth / 2, SpriteList[SpriteIndex].FrameHeight / 2);
                        return true;
                    }
                }
            return false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, float size)
        {
            for (int i = 0; i < maxSpriteParticle; i++)
            {
                if (SpriteParticleList[i].isActive)
                {
                    // Elapsed time accumulates here rather than in an update step, so animation
                    // only advances on Draw calls.
                    SpriteParticleList[i].time += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Steps through as many frames as the time covers. For example, with FrameTime
                    // 0.1 and time 0.25, two frames advance and 0.05 remains. Because the test is
                    // strictly greater-than, a time exactly equal to FrameTime waits for the next
                    // call.
                    while (SpriteParticleList[i].time > SpriteList[SpriteParticleList[i].SpriteID].FrameTime)
                    {
                        SpriteParticleList[i].time -= SpriteList[SpriteParticleList[i].SpriteID].FrameTime;

                        //Next frame
                        SpriteParticleList[i].frameIndex++;

                        //Ready to remove?
                        if (SpriteParticleList[i].frameIndex == SpriteList[SpriteParticleList[i].SpriteID].FrameCount)
                        {
                            // Clamps at the last frame, so frameIndex never exceeds FrameCount-1
                            // and the source rectangle stays on the sheet.
                            SpriteParticleList[i].frameIndex--;
                        }
                    }


                    //Set Frame
                    int frameX, frameY1, FramePerRow, frameIndex2;

                    Vector2 Position;

                    Position = SpriteParticleList[i].SpriteLocation;
                    Position += level.drawTranslate;

                    // Skips drawing a particle more than one frame outside the view. Horizontal
                    // bounds run from 0 to screenWidth, and vertical bounds run from screenY. A
                    // culled particle still advances and still expires below.
                    if (Position.X > 0 - SpriteList[SpriteParticleList[i].SpriteID].FrameWidth && Position.X < level.screenWidth + SpriteList[SpriteParticleList[i].SpriteID].FrameWidth &&
                        Position.Y > level.screenY - SpriteList[SpriteParticleList[i].SpriteID].FrameHeight && Position.Y < level.screenY + level.screenHeight + SpriteList[SpriteParticleList[i].SpriteID].FrameHeight)
                    {
                        frameX = 0;
                        frameY1 = 0;
                        // Converts the linear frame index to a grid cell. For example, a 256-wide
                        // texture with 64-wide frames has 4 per row, so frameIndex 6 gives row 1,
                        // column 2.
                        FramePerRow = SpriteList[SpriteParticleList[i].SpriteID].Texture.Width / SpriteList[SpriteParticleList[i].SpriteID].FrameWidth;
                        frameIndex2 = SpriteParticleList[i].frameIndex;
                        while (frameIndex2 >= FramePerRow)
                        {
                            frameIndex2 -= FramePerRow;
                            frameY1++;
                        }
                        frameX = frameIndex2;

                        // startLayer shifts the row down, so one texture can hold several
                        // animations stacked vertically.
                        Rectangle sourceRectangle = new Rectangle(SpriteList[SpriteParticleList[i].SpriteID].FrameWidth * frameX, SpriteList[SpriteParticleList[i].SpriteID].FrameHeight * (frameY1 + SpriteList[SpriteParticleList[i].SpriteID].startLayer), SpriteList[SpriteParticleList[i].SpriteID].FrameWidth, SpriteList[SpriteParticleList[i].SpriteID].FrameHeight);

                        // With a zero origin, Position is the top-left corner, and size scales
                        // around it. Casting direction to SpriteEffects means 0 draws unflipped.
                        spriteBatch.Draw(SpriteList[SpriteParticleList[i].SpriteID].Texture, Position, sourceRectangle, Color.White, 0.0f, new Vector2(0, 0), size, (SpriteEffects)SpriteParticleList[i].direction, 0.0f);
                    }
                    // Frees the particle on the same call that draws its last frame, so the last
                    // frame shows once. A particle with FrameCount 1 is freed on its first Draw.
                    if (SpriteParticleList[i].frameIndex >= SpriteList[SpriteParticleList[i].SpriteID].FrameCount - 1)
                    {
                        SpriteParticleList[i].isActive = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Value type held by SpriteManager's pool. Copies are detached from the pool entry.
    /// </summary>
    struct SpriteParticle
    {
        public int SpriteID;
        public Vector2 SpriteLocation;
        public bool isActive;
        public int frameIndex;
        public float time;
        public int direction;
    }

    enum FaceDirection
    {
        Left = -1,
        Right = 1,
        None = 0
    }

    enum TileCollision
    {
        Passable = 0,
        Impassable = 1,
        Platform = 2,
        Object = 3,
        ActiveObject = 4,
        DeathSpike = 5,
    }

    /// <summary>
    /// Values do not follow declaration order, for example Dizzy is 13 but is listed before Bricked
    /// 11 and KBed 12. Any numeric range checks must use the values, not the listing order.
    /// </summary>
    enum AIState
    {
        Disabled = 0,
        Passive = 1,
        Neutral = 2,
        Retreat = 3,
        Helpful = 4,
        Confused = 5,
        Aggressive = 6,
        Suicidal = 7,
        Destroyed = 8,
        Frozen = 9,
        Stunned = 10,
        Dizzy = 13,
        Bricked = 11,
        KBed = 12,
    }

    enum AlertState
    {
        Disabled = 0,
        Lost = 1,
        Patrol = 2,
        Observe = 3,
        Alert = 4,
        Confused = 5,
        Bezerk = 6,
    }
    enum ColourType
    {
        Neutral = 0,
        Red = 1,
        Blue = 2,
        Null = -1,
    }

    /// <summary>
    /// Several names share a value: Die and isHit are 3, Attack and Celebrate are 11, and WallDown
    /// and ArmourDamage are 19. Each pair compares equal and cannot be told apart at run time.
    /// </summary>
    enum PlayerAction
    {
        Idle = 0,
        Run = 1,
        Jump = 2,
        Die = 3,
        isHit = 3,
        isRecover = 18,
        WallCling = 4,
        WallUp = 5,
        WallDown = 19,
        WallJump = 6,
        PickGround = 7,
        PickAir = 8,
        ThrowGround = 9,
        ThrowAir = 10,
        Attack = 11,
        AttackCharge = 12,
        AttackChargeHit = 13,
        ArmourRise = 14,
        ArmourSwapIn = 15,
        ArmourSwapOut = 16,
        ArmourReturn = 17,
        ArmourDamage = 19,
        Celebrate = 11,
        Null = -1,
    }

    enum ControlState
    {
        Solo = 0,
        Split_Player = 1,
        Split_Armour = 2,
        None = -1,
    }

    enum initState
    {
        Initialization = -1,
        Processing = 0,
        Success = 1,
        Failure = 2,
        FailureKnown = 3,
        SuccessKnown = 4,
    }

    enum PlayerOverlay
    {
        None = 0,
        Ghost = 1,
        Charge1 = 2,
        Charge2 = 3,
        Charge3 = 4,
        Attack1 = 5,
        Attack2 = 6,
        Attack3 = 7,
        Colour = 8,
        Change = 9,
    }

    public enum GamePlayerState
    {
        _0p = 0, _1p = 1, _1p_tut = 2, _1p_sel = 3, _2p_src = 4, _2p_srv = 5, _2p_chv = 6, _2p_cbv = 7,
        Initialization = -1
    }

    /// <summary>
    /// Values do not follow declaration order, for example Menu1pNom is 16 and Play_Before2 is 23,
    /// so comparisons must use the numbers.
    /// </summary>
    public enum GameState
    {
        Initialization = -1,
        StartMenu = 0,
        Menu = 1,
        Start = 2,
        Play = 3,
        Script = 4,
        GameOver = 5,
        Config = 6,
        HighScore = 7,
        Credits = 8,
        Menu1p = 9,
        Menu1pNom = 16,
        Menu1pNomSelect = 22,
        Menu1pSelect = 10,
        Menu2p = 11,
        Menu2pSpdCoop = 12,
        Menu2pSpdVs = 13,
        Menu2pGemVs = 14,
        Menu2pGemBrk = 15,
        NextAgainMenu = 17,
        Play_Before = 18,
        Play_Before2 = 23,
        Play_After = 19,
        Credits_2 = 20,
        Credits_3 = 21,
    }

    /// <summary>
    /// No explicit values, so members run from 0 to 3 in the order listed.
    /// </summary>
    enum CompletionType { Perfect, AllGem, PerfectNGP, AllGemNGP }

    /// <summary>
    /// One int per level, lv00 to lv29, thirty fields in all.
    /// </summary>
    public struct SaveCompletionClass
    {
        public int lv00;
        public int lv01;
        public int lv02;
        public int lv03;
        public int lv04;
        public int lv05;
        public int lv06;
        public int lv07;
        public int lv08;
        public int lv09;
        public int lv10;
        public int lv11;
        public int lv12;
        public int lv13;
        public int lv14;
        public int lv15;
        public int lv16;
        public int lv17;
        public int lv18;
        public int lv19;
        public int lv20;
        public int lv21;
        public int lv22;
        public int lv23;
        public int lv24;
        public int lv25;
        public int lv26;
        public int lv27;
        public int lv28;
        public int lv29;
    }

    /// <summary>
    /// Five int entries per level for thirty levels, named lvN_1 to lvN_5 for N from 0 to 29,
    /// giving 150 fields. The Serializable attribute marks it for .NET serialization.
    /// </summary>
    [Serializable]
    public struct SaveHighScoreClass
    {
        public int lv0_1;
        public int lv0_2;
        public int lv0_3;
        public int lv0_4;
        public int lv0_5;
        public int lv1_1;
        public int lv1_2;
        public int lv1_3;
        public int lv1_4;
        public int lv1_5;
        public int lv2_1;
        public int lv2_2;
        public int lv2_3;
        public int lv2_4;
        public int lv2_5;
        public int lv3_1;
        public int lv3_2;
        public int lv3_3;
        public int lv3_4;
        public int lv3_5;
        public int lv4_1;
        public int lv4_2;
        public int lv4_3;
        public int lv4_4;
        public int lv4_5;
        public int lv5_1;
        public int lv5_2;
        public int lv5_3;
        public int lv5_4;
        public int lv5_5;
        public int lv6_1;
        public int lv6_2;
        public int lv6_3;
        public int lv6_4;
        public int lv6_5;
        public int lv7_1;
        public int lv7_2;
        public int lv7_3;
        public int lv7_4;
        public int lv7_5;
        public int lv8_1;
        public int lv8_2;
        public int lv8_3;
        public int lv8_4;
        public int lv8_5;
        public int lv9_1;
        public int lv9_2;
        public int lv9_3;
        public int lv9_4;
        public int lv9_5;
        public int lv10_1;
        public int lv10_2;
        public int lv10_3;
        public int lv10_4;
        public int lv10_5;
        public int lv11_1;
        public int lv11_2;
        public int lv11_3;
        public int lv11_4;
        public int lv11_5;
        public int lv12_1;
        public int lv12_2;
        public int lv12_3;
        public int lv12_4;
        public int lv12_5;
        public int lv13_1;
        public int lv13_2;
        public int lv13_3;
        public int lv13_4;
        public int lv13_5;
        public int lv14_1;
        public int lv14_2;
        public int lv14_3;
        public int lv14_4;
        public int lv14_5;
        public int lv15_1;
        public int lv15_2;
        public int lv15_3;
        public int lv15_4;
        public int lv15_5;
        public int lv16_1;
        public int lv16_2;
        public int lv16_3;
        public int lv16_4;
        public int lv16_5;
        public int lv17_1;
        public int lv17_2;
        public int lv17_3;
        public int lv17_4;
        public int lv17_5;
        public int lv18_1;
        public int lv18_2;
        public int lv18_3;
        public int lv18_4;
        public int lv18_5;
        public int lv19_1;
        public int lv19_2;
        public int lv19_3;
        public int lv19_4;
        public int lv19_5;
        public int lv20_1;
        public int lv20_2;
        public int lv20_3;
        public int lv20_4;
        public int lv20_5;
        public int lv21_1;
        public int lv21_2;
        public int lv21_3;
        public int lv21_4;
        public int lv21_5;
        public int lv22_1;
        public int lv22_2;
        public int lv22_3;
        public int lv22_4;
        public int lv22_5;
        public int lv23_1;
        public int lv23_2;
        public int lv23_3;
        public int lv23_4;
        public int lv23_5;
        public int lv24_1;
        public int lv24_2;
        public int lv24_3;
        public int lv24_4;
        public int lv24_5;
        public int lv25_1;
        public int lv25_2;
        public int lv25_3;
        public int lv25_4;
        public int lv25_5;
        public int lv26_1;
        public int lv26_2;
        public int lv26_3;
        public int lv26_4;
        public int lv26_5;
        public int lv27_1;
        public int lv27_2;
        public int lv27_3;
        public int lv27_4;
        public int lv27_5;
        public int lv28_1;
        public int lv28_2;
        public int lv28_3;
        public int lv28_4;
        public int lv28_5;
        public int lv29_1;
        public int lv29_2;
        public int lv29_3;
        public int lv29_4;
        public int lv29_5;
    }
}

/*
 * Describes what fills one level cell: its collision kind, its colour and the textures drawn for
 * it. The constructor picks one tile texture asset from the tutorial state, the replay mode and
 * the level index, and Texture then returns it only for impassable cells. Width, Height and Size
 * come from a static player count shared by every tile, so it must be set before cells are laid
 * out or drawn. The per-tile fields toExplode, timer and ObjectReference start at fixed values in
 * the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Duality
{
    /// <summary>
    /// Stores the tile that fills a cell in a level.
    /// Items like the player, enemies are not included in here.
    /// </summary>
    struct Tile
    {
        /// <summary>
        /// Cell sizes in pixels: 128 by 128 with one player and 64 by 64 with two, chosen through
        /// Width and Height below.
        /// </summary>
        public const int _1pWidth = 128;
        public const int _1pHeight = 128;
        public const int _2pWidth = 64;
        public const int _2pHeight = 64;
        Texture2D texture_Red;                                  //red
        Texture2D texture_Blue;                                 //blue
        Texture2D texture_Neutral;                              //neutral
        /// <summary>
        /// Returns null for any cell that is not Impassable, so only impassable cells have a
        /// picture. Otherwise it picks by BlockType, and a colour other than Blue, Red or the zero
        /// value also yields null.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                if (Collision != TileCollision.Impassable)
                {
                    return null;
                }
                if (BlockType == ColourType.Blue)
                {
                    return texture_Blue;
                }
                if (BlockType == ColourType.Red)
                {
                    return texture_Red;
                }
                // A constructor type of 0 or 3 lands here.
                if (BlockType == ColourType.Neutral)
                {
                    return texture_Neutral;
                }
                return null;
            }
        }
        /// <summary>
        /// Reads the shared player count: 1 gives 128, 2 gives 64, and any other value, including
        /// the untouched default of 0, falls back to the one-player 128.
        /// </summary>
        public static int Width
        {
            get
            {
                if (numPlayerInternal == 1)
                    return _1pWidth;
                if (numPlayerInternal == 2)
                    return _2pWidth;
                return _1pWidth;
            }
        }

        public static int Height
        {
            get
            {
                if (numPlayerInternal == 1)
                    return _1pHeight;
                if (numPlayerInternal == 2)
                    return _2pHeight;
                return _1pHeight;
            }
        }
        public TileCollision Collision;
        public int ObjectReference;
        public ColourType BlockType;
        public bool toExplode;
        public int timer;
        public bool shiftRight;

        /// <summary>
        /// Static, so one value governs every tile at once, and numPlayer is its plain accessor.
        /// </summary>
        private static int numPlayerInternal;

        public static int numPlayer
        {
            get { return numPlayerInternal; }
            set { numPlayerInternal = value; }
        }

        /// <summary>
        /// Built fresh on each read from Width and Height, for example (64, 64) when numPlayer is
        /// 2.
        /// </summary>
        public static Vector2 Size
        {
            get { return new Vector2(Width, Height); }
        }

        /// <summary>
        /// A struct constructor must assign every field before it returns, which is why each branch
        /// below sets all three textures and the trailing lines set the remaining fields.
        /// </summary>
        public Tile(Level level, TileCollision collision, int type)
        {
            shiftRight = false;

            // The tutorial state takes precedence: it always uses the cube asset, whatever the
            // level index or NGPlus says.
            if(level.mainref.gameplayerState == GamePlayerState._1p_tut)
            {
                //tutorial
                texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy");
                texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy");
                texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy");
            
            }
            else
            {
                // Assets change every five levels, by testing levelIndex against 5, 10, 15, 20, 25
                // and 30. For example, index 12 fails the first two tests and takes the ice asset,
                // and any index of 30 or more takes cube. The NGPlus branch repeats the same bands
                // with the assets whose names end in 2. Within a band the red, blue and neutral
                // fields all receive the same asset, so every colour shows the same image.
                if (level.mainref.NGPlus == false)
                {
                    //normal
                    if (level.mainref.levelIndex < 5)
                    {
                        //bricks (levels 0-4)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_bricksquare_heavy");
                        // ContentManager.Load caches by asset name, so the repeated loads here and
                        // in every other tile return the already loaded texture instead of reading
                        // it again.
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_bricksquare_heavy");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_bricksquare_heavy");
                
                    }
                    else if (level.mainref.levelIndex < 10)
                    {
                        //crates (levels 5-9)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cratesquare_heavy");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cratesquare_heavy");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cratesquare_heavy");
                
                    }
                    else if (level.mainref.levelIndex < 15)
                    {
                        //ice (levels 10-14)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_icesquare_heavy");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_icesquare_heavy");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_icesquare_heavy");
                
                    }
                    else if (level.mainref.levelIndex < 20)
                    {
                        //blocks (levels 15-19)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_blocksquare_heavy");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_blocksquare_heavy");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_blocksquare_heavy");
                
                    }
                    else if (level.mainref.levelIndex < 25)
                    {
                        //woods (levels 20-24)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_woodsquare_heavy");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_woodsquare_heavy");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_woodsquare_heavy");
                
                    }
                    else if (level.mainref.levelIndex < 30)
                    {
                        //neon (levels 25-29)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_neonsquare_heavy");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_neonsquare_heavy");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_neonsquare_heavy");
                
                    }
                    else
                    {
                        //cube (levels 30 and up)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy");
                
                    }
                }
                else
                {
                    //new game plus
                    if (level.mainref.levelIndex < 5)
                    {
                        //bricks (levels 0-4)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_bricksquare_heavy2");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_bricksquare_heavy2");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_bricksquare_heavy2");
                
                    }
                    else if (level.mainref.levelIndex < 10)
                    {
                        //crates (levels 5-9)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cratesquare_heavy2");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cratesquare_heavy2");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cratesquare_heavy2");
                
                    }
                    else if (level.mainref.levelIndex < 15)
                    {
                        //ice (levels 10-14)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_icesquare_heavy2");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_icesquare_heavy2");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_icesquare_heavy2");
                
                    }
                    else if (level.mainref.levelIndex < 20)
                    {
                        //blocks (levels 15-19)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_blocksquare_heavy2");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_blocksquare_heavy2");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_blocksquare_heavy2");
                
                    }
                    else if (level.mainref.levelIndex < 25)
                    {
                        //woods (levels 20-24)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_woodsquare_heavy2");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_woodsquare_heavy2");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_woodsquare_heavy2");
                
                    }
                    else if (level.mainref.levelIndex < 30)
                    {
                        //neon (levels 25-29)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_neonsquare_heavy2");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_neonsquare_heavy2");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_neonsquare_heavy2");
                
                    }
                    else
                    {
                        //cube (levels 30 and up)
                        texture_Red = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy2");
                        texture_Blue = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy2");
                        texture_Neutral = level.Content.Load<Texture2D>("2p\\Tiles\\tile_cubesquare_heavy2");
                
                    }
                }
            }
            Collision = collision;
            ObjectReference = -1;

            // Type 3 is not a colour of its own. It becomes colour 0 with shiftRight set, so a
            // cell built with type 3 draws like a type 0 cell and differs only by that flag.
            if (type == 3)
            {
                type = 0;
                shiftRight = true;
            }

            // The int is cast straight to ColourType with no range check, so a value with no named
            // member passes through and Texture then returns null for it.
            BlockType = (ColourType)type;
            toExplode = false;
            timer = 0;
        }
    }
}

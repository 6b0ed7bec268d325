/*
 * Holds the state of one level: the tile grid, all gems and the indices of the active ones,
 * enemies, the player, screen metrics and two content managers. Its collision queries combine the
 * grid with gems. Cells off the left or right edge count as solid and cells off the top or bottom
 * as passable, and an active gem in a cell overrides the tile there. Update, Draw and the setters
 * are virtual with empty bodies, and the constructor sets nothing. So tiles, player and content
 * stay null until assigned, and Width, Height and every query need tiles first.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Duality
{
    /// <summary>
    /// A uniform grid of tiles with collections of gems and enemies.
    /// The level owns the player and controls the game's win and lose
    /// conditions as well as scoring.
    /// </summary>
    class Level : IDisposable
    {
        public string status = "";

        public bool isFreeze; //At the start of level, freezes player movement until player presses button
        public Gem gem;
        public List<Gem> gems = new List<Gem>();
        public Vector2 FontOrigin;

        public virtual Player Player
        {
            get { return player; }
        }

        virtual public SpriteManager SpriteManager
        {
            get { return spriteManager; }
        }

        //Allows outside control and checking of gem status
        virtual public List<Gem> Gems
        {
            get { return gems; }
        }

        /// <summary>
        /// Indices into gems, not gem IDs, of the gems that take part in collision; each is looked
        /// up with gems[gid].
        /// </summary>
        public List<int> activeGems = new List<int>();
        
        virtual public List<int> ActiveGems
        {
            get { return activeGems; }
        }

        /// <summary>
        /// Indexed [column, row]; Width and Height read dimensions 0 and 1.
        /// </summary>
        public Tile[,] tiles;
        public Player player;
        public Player armour_player;
        public int[] ExplosionID;
        public int[] HitSparkID;
        public int[] ColourOrbID;
        public Gem[] _gems; //Gems available for spawning in each level
        public int[] _activeGems; //Gems active at the start of the level
        public Enemy[] _enemies;
        virtual public Gem[] _Gems
        {
            get { return _gems; }
        }

        virtual public int[] _ActiveGems
        {
            get { return _activeGems; }
        }

        //Level resources
        private List<Enemy> enemies = new List<Enemy>();
        virtual public List<Enemy> Enemies
        {
            get { return enemies; }
        }

        public int unlockLevel;

        public ControlState controlState;

        public Animation[] BGAnim;
        public Texture2D[] BGStatic;
        public int[,] bgtiles;

        #region players and Spikes

        public PlayerIndex Player1Index = PlayerIndex.One;
        public PlayerIndex Player2Index = PlayerIndex.Two;

        public Gem Entrance;
        public Gem Exit;
        private Point exit = InvalidPosition;


        public List<Gem> spikes = new List<Gem>();
        virtual public List<Gem> Spikes
        {
            get { return spikes; }
        }

        public SpriteManager spriteManager;

        public Vector2 start;

        private int score;

        public int Score
        {
            get { return score; }
        }

        public bool reachedExit;
        public bool ReachedExit
        {
            get { return reachedExit; }
        }

        public TimeSpan timeRemaining;

        /// <summary>
        /// En_Wolf shows its idle animation when this equals TimeSpan.Zero.
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get { return timeRemaining; }
        }

        private const int PointsPerSecond = 5;

        public ContentManager content;
        //Separate content manager, used to load persistent assets that are used by multiple instances of level
        //e.g. hitSplat, playerDeath.
        public ContentManager content2; 
        public ContentManager Content
        {
            get { return content; }
        }

        /// <summary>
        /// Kept apart from content so Dispose can unload one level's assets without dropping these.
        /// </summary>
        public ContentManager Content2
        {
            get { return content2; }
        }

        private SoundEffect exitReachedSound;
        #endregion

        public PlatformerGame mainref;

        public int screenWidth;
        public int screenHeight;
        public int screenX;
        public int screenY;

        public int maxHP;

        #region Loading

        /// <summary>
        /// A constant seed makes the random sequence the same on every run.
        /// </summary>
        Random random = new Random(354668); // Arbitrary, but constant seed

        /// <summary>
        /// Added to world positions when drawing; En_Wolf adds it before both its visibility test
        /// and its draw call.
        /// </summary>
        public Vector2 drawTranslate;

        /// <summary>
        /// Constructs a new level.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service provider that will be used to construct a ContentManager.
        /// </param>
        /// <param name="path">
        /// The absolute path to the level file to be loaded.
        /// </param>
        public Level(PlatformerGame p_main, IServiceProvider serviceProvider, string path)
        {
            
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A column outside the grid reads as Impassable, so nothing leaves sideways; a row outside
        /// reads as Passable, so bodies can fall below the bottom or rise above the top. An active
        /// gem on the cell wins over the tile and is reported as ActiveObject. Each call walks
        /// ActiveGems in order, so its cost grows with the number of active gems.
        /// </summary>
        public virtual TileCollision GetCollision(int x, int y, int width, int height)
        {
            if (x < 0 || x >= Width)
                return TileCollision.Impassable;
            if (y < 0 || y >= Height)
                return TileCollision.Passable;

            

            //Basically moved from Gem.Collision. Not sure if the original works, but this works.
            foreach (int gid in this.ActiveGems)
            {
                if (x == gems[gid].gridPos.X && y == gems[gid].gridPos.Y)
                {
                    return TileCollision.ActiveObject;
                }
            }

            return tiles[x, y].Collision;
        }

        /// <summary>
        /// Single-cell shorthand for the overload above.
        /// </summary>
        public virtual TileCollision GetCollision(int x, int y)
        {
            return GetCollision(x, y, 1, 1);
        }

        /// <summary>
        /// Unlike GetCollision, this checks every gem in gems, active or not, and the first gem
        /// found on the cell supplies its ColourBlock. Off-grid cells give ColourType.Null on all
        /// four sides.
        /// </summary>
        public virtual ColourType GetColourType(int x, int y, int width, int height)
        {
            if (x < 0 || x >= Width)
                return ColourType.Null; //Impassable
            if (y < 0 || y >= Height)
                return ColourType.Null; //Passable

            for (int i = 0; i < gems.Count; i++)
            { 
                if (x == gems[i].gridPos.X && y == gems[i].gridPos.Y)
                {
                    return gems[i].ColourBlock;
                }
            }
            return tiles[x, y].BlockType;
        }

        public virtual ColourType GetColourType(int x, int y)
        {
            return GetColourType(x, y, 1, 1);
        }

        /// <summary>
        /// Same rules as GetCollision, except that the active gem at index pID is ignored, so a gem
        /// querying with its own index doesn't collide with itself. A pID of -1 matches no index
        /// and behaves like GetCollision.
        /// </summary>
        public virtual TileCollision GetCollisionWithoutID(int pID, int x, int y, int width, int height)
        {
            if (x < 0 || x >= Width)
                return TileCollision.Impassable;
            if (y < 0 || y >= Height)
                return TileCollision.Passable;

            foreach (int gid in this.ActiveGems)
            {
                if (x == gems[gid].gridPos.X && y == gems[gid].gridPos.Y && gid != pID)
                {
                    return TileCollision.ActiveObject;
                }
            }

            return tiles[x, y].Collision;
        }

        public virtual TileCollision GetCollisionWithoutID(int pID, int x, int y)
        {
            return GetCollisionWithoutID(pID, x, y, 1, 1);
        }

        /// <summary>
        /// Colour-filtered collision. An active gem other than pID blocks only when its colour
        /// differs from status, and a gem of the same colour is passable. With no gem on the cell,
        /// a tile whose BlockType equals status is passable, and any other tile returns its own
        /// Collision.
        /// </summary>
        public virtual TileCollision GetCollisionColour(int pID, int x, int y, ColourType status, int width, int height)
        {
            if (x < 0 || x >= Width)
                return TileCollision.Impassable;
            if (y < 0 || y >= Height)
                return TileCollision.Passable;

            // Reads the activeGems field directly rather than the virtual ActiveGems property, so
            // an override of that property has no effect here.
            foreach (int gid in this.activeGems)
            {
                if (x == gems[gid].gridPos.X && y == gems[gid].gridPos.Y && gid != pID)
                {
                    if (gems[gid].ColourBlock != status)
                    {
                        return TileCollision.ActiveObject;
                    }
                    else
                    {
                        return TileCollision.Passable;
                    }
                }
            }

                if (tiles[x, y].BlockType != status)
                {
                    return tiles[x, y].Collision;
                }
                return TileCollision.Passable;
        }

        public virtual TileCollision GetCollisionColour(int pID, int x, int y, ColourType status)
        {
            return GetCollisionColour(pID, x, y, status, 1, 1);
        }

        /// <summary>
        /// Empty here, like SetColourType and callPlayerAction; any effect has to come from an
        /// override.
        /// </summary>
        public virtual void SetCollision(int x, int y, TileCollision status)
        { 
        }

        public virtual void callPlayerAction(PlayerAction value, Vector2 posInfo, int X, int Y, bool direction)
        {
        
        }

        public virtual void SetColourType(int x, int y, ColourType status)
        {
            
        }

        /// <summary>
        /// (-1, -1) lies outside every grid; exit starts there.
        /// </summary>
        private static readonly Point InvalidPosition = new Point(-1, -1);

        public virtual Rectangle GetBounds(int x, int y)
        {
            // Pixel rectangle of a cell: column 3 starts at x = 3 * Tile.Width.
            return new Rectangle(x * Tile.Width, y * Tile.Height, Tile.Width, Tile.Height);
        }

        public virtual int Width
        {
            // Throws NullReferenceException while tiles is unassigned, and so does every query
            // that checks bounds through Width or Height.
            get { return tiles.GetLength(0); }
        }

        public virtual int Height
        {
            get { return tiles.GetLength(1); }
        }

        #endregion

        /// <summary>
        /// Animates each of the layers and updates the enemies.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool isActive)
        {

        }

        public virtual void StartNewLife()
        {
            
        }

        /// <summary>
        /// Draw everything in the level from background to foreground.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            
        }

        public int targetGem = -1;
        /// <summary>
        /// Set stores a raw value, while get treats it as a gemID and returns the index of the
        /// first gem with that ID. Example: with gemIDs 7 and 3 in that order and targetGem 3, get
        /// returns 1. With no match, including the initial -1, the raw value comes back unchanged.
        /// </summary>
        virtual public int TargetGem
        {
            get
            {
                for(int i = 0; i< gems.Count; i++)
                {
                    if (gems[i].gemID == targetGem)
                    {
                        return i;
                    }
                }
                return targetGem;
            }
            set
            {
                targetGem = value;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Unloads only content; assets in content2 stay loaded until Dispose2 runs, so they can
        /// outlive one Level instance.
        /// </summary>
        public void Dispose()
        { 
            Content.Unload();
        }
        public void Dispose2()
        {
            Content2.Unload(); 
        }
        #endregion
    }
}

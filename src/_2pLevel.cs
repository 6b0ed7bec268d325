/*
 * Runs a two-player split-screen round on one level file by keeping two parallel copies of the
 * world: separate tile grids, 200-slot gem pools, enemy lists, sprite managers and cameras. The
 * currPlayer field chooses which copy every overridden Level property and collision query answers
 * for, so code that works for one player must set it first. The constructor preloads content,
 * builds the gem pools and parses the level text through LoadTiles and LoadTile. Update then
 * simulates player 1 and player 2 in turn, and Draw renders player 1 in the top half and player 2
 * in the bottom half, followed by minimaps, a divider row and the intro countdown. The countdown
 * field ties the two together: Draw advances it, and Update only simulates once it has fallen to
 * 500 or below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

namespace Duality
{
    /// <summary>
    /// All grid coordinates in this class are half-tile cells: GetBounds, DrawTiles1/DrawTiles2 and
    /// gem placement divide Tile.Width and Tile.Height by 2, and LoadTiles makes each level-file
    /// character cover a 2×2 block of these cells.
    /// </summary>
    class _2pLevel : Level
    {
        // Physical structure of the level.
        public bool isLoaded = false;
        /// <summary>
        /// Player 1's grid of collision and colour state, twice the level file's size in each
        /// dimension; Width and Height read this array and are also used to bound loops over
        /// tiles2, so both grids must keep the same size.
        /// </summary>
        public Tile[,] tiles1;
        /// <summary>
        /// Player 2's grid, filled in LoadTiles from the same level characters as tiles1; the
        /// per-player paths (SetCollision with currPlayer 2, UpdateExplode2, the second half of
        /// Update) write to it.
        /// </summary>
        public Tile[,] tiles2;
        /// <summary>
        /// Background textures per player; the constructor fills only index 0, and Draw tiles that
        /// one texture across the whole level.
        /// </summary>
        private Texture2D[] layers1;
        private Texture2D[] layers2;
        private const int EntityLayer = 2;

        // Minimap texture slots.
        private const int mmRed = 0;
        private const int mmBlue = 1;
        private const int mmYellow = 2;
        private const int mmGrey = 3;
        private const int mmRed_ = 4;
        private const int mmBlue_ = 5;
        private const int mmBlack = 6;
        private const int mmPurple = 7;
        private const int mmBlacker = 8;

        private const int PointsPerSecond = 5;

        /// <summary>
        /// Indexed by the mm* constants above; the constructor fills all nine slots, and
        /// DrawMinimap picks one per cell from the cell's colour and collision.
        /// </summary>
        private Texture2D[] minimapBits;
        /// <summary>
        /// Screen pixel of the minimap's top-left cell, set by Draw before each DrawMinimap call;
        /// player 2's value sits 16 pixels below the middle of the screen.
        /// </summary>
        private Vector2 mmTranslate;
        /// <summary>
        /// Minimap span in grid cells, set by Draw to three 32nds of the viewport width;
        /// DrawMinimap offsets by a quarter of it to place the player inside the map.
        /// </summary>
        private int mmBorderX;
        private int mmBorderY;
        /// <summary>
        /// Returns tiles1 when currPlayer is 1 and tiles2 for any other value; DrawMinimap reads
        /// cells through it, which is why Draw sets currPlayer before each minimap.
        /// </summary>
        public Tile[,] Tiles
        {
            get
            {
                if (currPlayer == 1)
                    return tiles1;

                return tiles2;
            }
        }

        // Gems that can be collected in the level.
        private int gemCounter = 0;
        /// <summary>
        /// Number of collect gems assigned to player 1 that are still on the field in the gem-race
        /// mode: the '$' case in LoadTile raises it, UpdateCollision lowers it on pickup, and the
        /// exit test in Update needs it at zero or below.
        /// </summary>
        private int gemCounter1 = 0;
        private int gemCounter2 = 0;
        public Gem[] collectGems1;
        /// <summary>
        /// An entry is true while the matching collectGems1 gem is placed and not yet touched by
        /// player 1; LoadTile sets it on placement and UpdateCollision sets it false on pickup.
        /// </summary>
        public bool[] isGemCollected1;
        /// <summary>
        /// Scratch text reused by Draw for the win counts and every countdown label.
        /// </summary>
        private string scoreString;
        /// <summary>
        /// Player 2's collect gems, handed out alternately with collectGems1 by the '$' case in
        /// LoadTile.
        /// </summary>
        public Gem[] collectGems2;
        public bool[] isGemCollected2;

        /// <summary>
        /// Same selection rule as Tiles: player1 for currPlayer 1, otherwise player2.
        /// UpdateCollision and DrawMinimap reach the player through this property, so they follow
        /// whichever half is being processed.
        /// </summary>
        public override Player Player
        {
            get
            {
                if (currPlayer == 1)
                    return player1;

                return player2;
            }
        }

        /// <summary>
        /// Chooses between the two sprite managers so that effects added through this property
        /// while currPlayer is 2 go to spriteManager2, which Draw renders in the bottom half.
        /// </summary>
        public override SpriteManager SpriteManager
        {
            get
            {
                if (currPlayer == 1)
                    return spriteManager;
                
                return spriteManager2;
            }
        }

        // Entities in the level.
        private SpriteManager spriteManager2;
        /// <summary>
        /// Both players are PlayerTwo instances created in LoadStartTile from the same start point.
        /// </summary>
        private PlayerTwo player1;
        private PlayerTwo player2;
        /// <summary>
        /// Same currPlayer rule as Player, but typed as PlayerTwo so callers get the two-player
        /// class without a cast.
        /// </summary>
        public PlayerTwo _2pPlayer
        {
            get
            {
                if (currPlayer == 1)
                    return player1;
                return player2;
            }
        }
        /// <summary>
        /// Player1 and Player2 ignore currPlayer; Update and Draw use them for the steps that must
        /// name one specific player.
        /// </summary>
        public PlayerTwo Player1
        {
            get {
                return player1;
            }
        }
        public PlayerTwo Player2 { get { return player2; } }

        /// <summary>
        /// Fixed pool of 200 gem slots for player 1; a slot is live while its isUsed flag is true,
        /// and the loaders and the enemy-kill path take the first slot whose flag is false.
        /// </summary>
        public Gem[] _gems1;
        /// <summary>
        /// Holds gem IDs of gems grabbed by player 1, with -1 marking a free entry; the collision
        /// queries treat every gem listed here as a solid object.
        /// </summary>
        public int[] _activeGems1;
        /// <summary>
        /// Reads and writes targetGem1 or targetGem2 by currPlayer; the setter writes targetGem2
        /// for any value other than 1.
        /// </summary>
        public override int TargetGem
        {
            get
            {
                if (currPlayer == 1)
                    return targetGem1;
                return targetGem2;
            }
            set
            {
                if (currPlayer == 1)
                    targetGem1 = value;
                else
                    targetGem2 = value;
            }
        }

        /// <summary>
        /// List form of player 1's gems returned by the Gems override; the per-frame logic in this
        /// class works on the _gems1 array instead.
        /// </summary>
        public List<Gem> gems1 = new List<Gem>();

        public List<int> activeGems1 = new List<int>();
        public override List<int> ActiveGems
        {
            get
            {
                if (currPlayer == 1)
                    return activeGems1;

                return activeGems2;
            }
        }

        public override List<Gem> Gems
        {
            get
            {
                if (currPlayer == 1)
                    return gems1;

                return gems2;
            }
        }

        /// <summary>
        /// LoadEnemyTile adds a separate instance to each player's list, so an enemy killed in one
        /// half stays alive in the other; UpdateCollision removes entries while iterating.
        /// </summary>
        private List<Enemy> enemies1 = new List<Enemy>();

        public Gem[] _gems2;
        public int[] _activeGems2;

        public List<Gem> gems2 = new List<Gem>();

        public List<int> activeGems2 = new List<int>();

        private List<Enemy> enemies2 = new List<Enemy>();

        /// <summary>
        /// -1 means no target; UpdateGems stores the grabbed gem's ID here, while the grab in
        /// UpdateCollision stores the pool slot index.
        /// </summary>
        public int targetGem1 = -1;
        public int targetGem2 = -1;

        /// <summary>
        /// _ActiveGems and _Gems expose the fixed arrays rather than the lists, with the same
        /// currPlayer selection.
        /// </summary>
        public override int[] _ActiveGems
        {
            get
            {
                if (currPlayer == 1)
                    return _activeGems1;

                return _activeGems2;
            }
        }

        public override Gem[] _Gems
        {
            get
            {
                if (currPlayer == 1)
                    return _gems1;

                return _gems2;
            }
        }

        public override List<Enemy> Enemies
        {
            get
            {
                if (currPlayer == 1)
                    return enemies1;

                return enemies2;
            }
        }

        // Overlays and fonts.
        private Texture2D winOverlay;
        private Texture2D loseOverlay;
        private Texture2D pressA;
        private SpriteFont scorefont;
        private SpriteFont centerfont;

        // Cameras of both players.
        private Vector2 CamPos;
        /// <summary>
        /// Last frame's focus, compared in Draw to zero the velocity on any axis that did not move.
        /// </summary>
        private Vector2 PrevCamPos;
        /// <summary>
        /// Per-frame step of the camera, recomputed in Draw from the distance to the target.
        /// </summary>
        private Vector2 CamPosVel;
        private Vector2 CamPosAcc;
        private Vector2 CamPos2;
        private Vector2 PrevCamPos2;
        private Vector2 CamPosVel2;
        private Vector2 CamPosAcc2;

        // Key locations in the level.        
        private Point exit = InvalidPosition;
        /// <summary>
        /// Static, so it is initialised before the instance field exit above copies it; (-1, -1)
        /// marks that no exit character has been parsed yet.
        /// </summary>
        private static readonly Point InvalidPosition = new Point(-1, -1);


        // Level game state.
        private Random random = new Random(354668); // Arbitrary, but constant seed
        public string status = "";

        public int Score
        {
            get { return score; }
        }
        /// <summary>
        /// Raised only by OnGemCollected; the per-player win counts shown on screen are
        /// mainref.p1Score and mainref.p2Score, not this value.
        /// </summary>
        int score;

        public bool ReachedExit1
        {
            get { return reachedExit1; }
        }
        /// <summary>
        /// Set only by OnExitReached; Draw uses reachedExit1 and reachedExit2 to pick the win or
        /// lose overlay on each half and to show the continue prompt.
        /// </summary>
        bool reachedExit1;
        public bool ReachedExit2
        {
            get { return reachedExit2; }
        }
        bool reachedExit2;

        SoundEffect exitReachedSound;
        SoundEffect explodeSound;

        /// <summary>
        /// Intro timer in milliseconds, advanced only by Draw: it starts at 5500, drops to 4000
        /// while player 1's camera rests on the player, holds while the camera pans to the exit,
        /// drops from 4000 to 3000 while the camera rests there, and is forced to 2500 once the
        /// camera is back on the player. From 2500 it falls in real time through the level label,
        /// '3', '2', '1' and 'GO!', and Update and the minimaps start at 500 or below.
        /// </summary>
        long countdown = 5500;

        /// <summary>
        /// Step index of the preload sequence in loadAll; it is static, so it keeps its value
        /// across instances, and once it reaches 44 a later runLoad returns at once.
        /// </summary>
        private static int threadJob;
        private static object locker = new object();
        /// <summary>
        /// Mode chosen in the constructor from mainref.gameplayerState; LoadTile reads it for '$',
        /// '^' and '@', so it must be set before LoadTiles runs, and Update reads it for the
        /// gem-race exit rule.
        /// </summary>
        private GameState gamestate;
        /// <summary>
        /// Texture for the divider row drawn across the middle of the screen at the end of Draw.
        /// </summary>
        private Texture2D blocky;
        /// <summary>
        /// Selects which player's copy the accessors and queries use: 1 for player 1, 2 for player
        /// 2. Update and Draw set it before each half, and LoadStartTile leaves it at 2 after
        /// loading.
        /// </summary>
        private int currPlayer;
             
        /// <summary>
        /// Performs one preload step per call: it loads the texture for the current threadJob value
        /// and moves the index on, so runLoad calls it repeatedly until the index reaches 44. The
        /// returned textures are discarded; the effect is that ContentManager caches each asset by
        /// name, so later loads of the same name through this manager return the cached asset.
        /// </summary>
        public void loadAll()
        {
            if (threadJob == 0)
            {
                threadJob = 1;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_hitblock");
            }
            else if (threadJob == 1)
            {
                threadJob = 2;
                Content.Load<Texture2D>("2p/Sprites/Player/intoblock");
            }
            else if (threadJob == 2)
            {
                threadJob = 3;
                Content.Load<Texture2D>("2p/Tiles/mon_round01_block");
            }
            else if (threadJob == 3)
            {
                threadJob = 4;
                Content.Load<Texture2D>("2p/Tiles/armourblock");
            }
            else if (threadJob == 4)
            {
                threadJob = 5;
                Content.Load<Texture2D>("2p/Tiles/tile_bricksquare_light");
            }
            else if (threadJob == 5)
            {
                threadJob = 6;
                Content.Load<Texture2D>("2p/Tiles/tile_bricksquare_heavy");
            }
            else if (threadJob == 6)
            {
                threadJob = 7;
                Content.Load<Texture2D>("2p/Sprites/Player/idle_empty");
            }
            else if (threadJob == 7)
            {
                threadJob = 8;
                Content.Load<Texture2D>("2p/Sprites/Player/run_empty");
            }
            else if (threadJob == 8)
            {
                threadJob = 9;
                Content.Load<Texture2D>("2p/Sprites/Player/jump_empty");
            }
            else if (threadJob == 9)
            {
                threadJob = 10;
                Content.Load<Texture2D>("2p/Sprites/Player/idle_full");
            }
            else if (threadJob == 10)
            {
                threadJob = 11;
                Content.Load<Texture2D>("2p/Sprites/Player/run_full");
            }
            else if (threadJob == 11)
            {
                threadJob = 12;
                Content.Load<Texture2D>("2p/Sprites/Player/jump_full");
            }
            else if (threadJob == 12)
            {
                threadJob = 13;
                Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart");
            }
            else if (threadJob == 13)
            {
                threadJob = 14;
                Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend");
            }
            else if (threadJob == 14)
            {
                threadJob = 15;
                Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty");
            }
            else if (threadJob == 15)
            {
                threadJob = 16;
                Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty");
            }
            else if (threadJob == 16)
            {
                threadJob = 17;
                Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty");
            }
            else if (threadJob == 17)
            {
                threadJob = 18;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupground");
            }
            else if (threadJob == 18)
            {
                threadJob = 19;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupair");
            }
            else if (threadJob == 19)
            {
                threadJob = 20;
                Content.Load<Texture2D>("2p/Sprites/Player/throwground");
            }
            else if (threadJob == 20)
            {
                // At this step the game's Draw is called before the load, so the screen is redrawn
                // partway through the sequence.
                mainref.Draw();
                threadJob = 21;
                Content.Load<Texture2D>("2p/Sprites/Player/throwair");
            }
            else if (threadJob == 21)
            {
                threadJob = 22;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupground");
            }
            else if (threadJob == 22)
            {
                threadJob = 23;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupair");
            }
            else if (threadJob == 23)
            {
                // The index jumps from 23 to 25, so no branch handles 24; the loop in runLoad
                // still ends because every branch moves the index forward.
                threadJob = 25;
                Content.Load<Texture2D>("2p/Sprites/Player/throwground");
            }
            else if (threadJob == 25)
            {
                threadJob = 26;
                Content.Load<Texture2D>("2p/Sprites/Player/walldown");
            }
            else if (threadJob == 26)
            {
                threadJob = 27;
                Content.Load<Texture2D>("2p/Sprites/Player/wallup");
            }
            else if (threadJob == 27)
            {
                threadJob = 28;
                Content.Load<Texture2D>("2p/Sprites/Player/walljump");
            }
            else if (threadJob == 28)
            {
                threadJob = 29;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_walk");
            }
            else if (threadJob == 29)
            {
                threadJob = 30;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_run");
            }
            else if (threadJob == 30)
            {
                threadJob = 31;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_hitstart");
            }
            else if (threadJob == 31)
            {
                threadJob = 32;
                Content.Load<Texture2D>("2p/Overlays/Effects/changeorb");
            }
            else if (threadJob == 32)
            {
                threadJob = 33;
                Content.Load<Texture2D>("2p/Overlays/Effects/controlorb");
            }
            else if (threadJob == 33)
            {
                threadJob = 34;
                Content.Load<Texture2D>("2p/Overlays/Effects/groundjumpdust_15");
            }
            else if (threadJob == 34)
            {
                threadJob = 35;
                Content.Load<Texture2D>("2p/Overlays/Effects/groundrundust_11");
            }
            else if (threadJob == 35)
            {
                threadJob = 36;
                Content.Load<Texture2D>("2p/Overlays/Effects/walljumpdust_15");
            }
            else if (threadJob == 36)
            {
                threadJob = 37;
                Content.Load<Texture2D>("2p/Overlays/Effects/wallrundust_8");
            }
            else if (threadJob == 37)
            {
                threadJob = 38;
                Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front");
            }
            else if (threadJob == 38)
            {
                threadJob = 39;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle");
            }
            else if (threadJob == 39)
            {
                threadJob = 40;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end");
            }
            else if (threadJob == 40)
            {
                threadJob = 41;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack01");
            }
            else if (threadJob == 41)
            {
                threadJob = 42;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack02");
            }
            else if (threadJob == 42)
            {
                threadJob = 43;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack03");
            }
            else if (threadJob == 43)
            {
                // Final step loads nothing and only sets the index to 44, the value that ends
                // runLoad's loop.
                threadJob = 44;
            }
        }

        /// <summary>
        /// Runs loadAll synchronously on the calling thread until threadJob reaches 44; with
        /// threadJob already at 44 the loop body never runs.
        /// </summary>
        public void runLoad()
        {
            while (threadJob < 44)
            {
                loadAll();
            }
        }
        
        /// <summary>
        /// Builds the whole level before the first Update. The order matters: LoadTiles needs
        /// gamestate, the gem pools and the collect arrays to exist already, and the camera setup
        /// needs the players LoadTiles creates. isLoaded is set last, so Update and Draw do nothing
        /// until construction has finished.
        /// </summary>
        public _2pLevel(PlatformerGame p_main, IServiceProvider serviceProvider, string path)
            :base(p_main, serviceProvider, path)
        {
            mainref = p_main;
            Player1Index = mainref.Player1Index;
            Player2Index = mainref.Player2Index;
            // These are static members, so setting them here affects every Tile, Gem, Enemy and
            // AnimationPlayer in the process, not only the ones this level creates.
            Tile.numPlayer = 2;
            Gem.numPlayer = 2;
            Enemy.numPlayer = 2;
            AnimationPlayer.scale = 1f;
            content = new ContentManager(serviceProvider, "Content");
            // Nothing in this class counts this down; Update only clamps it at zero.
            timeRemaining = TimeSpan.FromMinutes(20);
            
            spriteManager = new SpriteManager(this, 20, 100);
            spriteManager2 = new SpriteManager(this, 20, 100);
            scorefont = Content.Load<SpriteFont>("1p/Fonts/Titlefont");
            centerfont = Content.Load<SpriteFont>("1p/Fonts/LARGEFont");
            // Nine slots, matching the mm* constants from mmRed (0) to mmBlacker (8); each slot is
            // filled by name below.
            minimapBits = new Texture2D[9];
            minimapBits[mmRed] = Content.Load<Texture2D>("2p/Overlays/Minimap/red");
            minimapBits[mmBlue] = Content.Load<Texture2D>("2p/Overlays/Minimap/blue");
            minimapBits[mmYellow] = Content.Load<Texture2D>("2p/Overlays/Minimap/yellow");
            minimapBits[mmGrey] = Content.Load<Texture2D>("2p/Overlays/Minimap/grey");
            minimapBits[mmRed_] = Content.Load<Texture2D>("2p/Overlays/Minimap/red_");
            minimapBits[mmBlue_] = Content.Load<Texture2D>("2p/Overlays/Minimap/blue_");
            minimapBits[mmBlack] = Content.Load<Texture2D>("2p/Overlays/Minimap/black");
            minimapBits[mmBlacker] = Content.Load<Texture2D>("2p/Overlays/Minimap/blacker");
            minimapBits[mmPurple] = Content.Load<Texture2D>("2p/Overlays/Minimap/purple");

            // mainref.Draw() is called between loading stages here and below, so the game renders
            // frames while this constructor is still running.
            mainref.Draw();

            // Maps the chosen two-player mode to a GameState; any other gameplayerState leaves
            // gamestate at its default, so none of the mode-specific rules in LoadTile apply.
            if (mainref.gameplayerState == GamePlayerState._2p_srv) { gamestate = GameState.Menu2pSpdVs;}
            else if (mainref.gameplayerState == GamePlayerState._2p_chv) { gamestate = GameState.Menu2pGemVs; }
            else if (mainref.gameplayerState == GamePlayerState._2p_cbv) { gamestate = GameState.Menu2pGemBrk; }

            runLoad();
            
            mainref.Draw();

            // Both pools get 200 placeholder gems with isUsed false and 200 active-ID entries of
            // -1; the loaders and the enemy-kill code find free slots by that flag, and the
            // collision queries skip -1 entries.
            _gems1 = new Gem[200];
            _activeGems1 = new int[200];

            _gems2 = new Gem[200];
            _activeGems2 = new int[200];

            for (int i = 0; i < 200; i++)
            {
                _gems1[i] = new Gem();
                _gems1[i].isUsed = false;
                _activeGems1[i] = -1;
                
                _gems2[i] = new Gem();
                _gems2[i].isUsed = false;
                _activeGems2[i] = -1;
            }
            // Five collect-gem slots per player; the '$' case in LoadTile hands them out
            // alternately between the two arrays, so at most ten '$' characters place gems.
            collectGems1 = new Gem[5];
            isGemCollected1 = new bool[5];
            collectGems2 = new Gem[5];
            isGemCollected2 = new bool[5];
            LoadTiles(path);
            mainref.Draw();

            // Repeats the camera start that LoadTiles already set, so the first Draw frame begins
            // on the players instead of panning in from the origin.
            CamPos = Player1.Position;
            CamPosVel = new Vector2(0f, 0f);
            CamPosAcc = new Vector2(0f, 0f);

            CamPos2 = Player2.Position;
            CamPosVel2 = new Vector2(0f, 0f);
            CamPosAcc2 = new Vector2(0f, 0f);

            // Three entries per player, but only index 0 is loaded, and Draw reads only index 0.
            layers1 = new Texture2D[3];
            layers2 = new Texture2D[3];
            layers1[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge");
            layers2[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge");

            winOverlay = Content.Load<Texture2D>("Overlays/msg_youwin");
            loseOverlay = Content.Load<Texture2D>("Overlays/msg_youlose");

            blocky = Content.Load<Texture2D>("2p/Tiles/N");

            mainref.Draw();
            ExplosionID = new int[3];
            // UpdateExplode1 and UpdateExplode2 index ExplosionID with the numeric value of the
            // blast colour; only slots 1 and 2 receive IDs here.
            ExplosionID[2] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/explode"), 0.04f, false,74, 74,12,0));
            ExplosionID[1] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/explode"), 0.04f, false, 74, 74, 12,1));
            ExplosionID[2] = spriteManager2.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/explode"), 0.04f, false,74, 74,12,0));
            ExplosionID[1] = spriteManager2.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/explode"), 0.04f, false, 74, 74, 12, 1));

            HitSparkID = new int[3];
            HitSparkID[2] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/atackhit"), 0.04f, false, 50, 50, 5,0));
            HitSparkID[1] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/atackhit"), 0.04f, false, 50, 50, 5, 1));
            HitSparkID[2] = spriteManager2.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/atackhit"), 0.04f, false, 50, 50, 5, 0));
            HitSparkID[1] = spriteManager2.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/atackhit"), 0.04f, false, 50, 50, 5, 1));

            ColourOrbID = new int[3];
            // Colour-orb sprites are added at (-100, -100).
            ColourOrbID[2] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5,0),new Vector2(-100,-100));
            ColourOrbID[1] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5,1),new Vector2(-100,-100));
            ColourOrbID[2] = spriteManager2.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5,0),new Vector2(-100,-100));
            ColourOrbID[1] = spriteManager2.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), 0.02f, false, 200, 200, 5,1),new Vector2(-100,-100));

            mainref.Draw();
            exitReachedSound = Content.Load<SoundEffect>("Sounds/scifi033");
            explodeSound = Content.Load<SoundEffect>("Sounds/superjump");
            pressA = Content.Load<Texture2D>("Overlays/pressa2continue");

            mainref.Draw();
            
            // Last step of construction; Update and Draw return immediately until this is true.
            isLoaded = true;
        }

        /// Loads a tile map from a text file.  The file is assumed to be stored
        /// as a patchwork of elemental tile types, described by characters.
        private void LoadTiles(string path)
        {
            // Load the level and ensure all of the lines are the same length.
            int width;
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(path))
            {
                // Width comes from the first line; an empty file yields a null first line, so
                // reading its Length throws before any tile is built.
                string line = reader.ReadLine();
                width = line.Length;
                while (line != null)
                {
                    lines.Add(line);
                    // Each line is added before its length is checked, so lines.Count in the
                    // message is the 1-based number of the offending line.
                    if (line.Length != width)
                        throw new Exception(String.Format("The length of line {0} is different from all preceeding lines.", lines.Count));
                    line = reader.ReadLine();
                }
            }

            // Allocate the tile grid.
            tiles1 = new Tile[width*2, lines.Count*2];
            tiles2 = new Tile[width*2, lines.Count*2];
            // First pass fills every half-tile cell with a blank passable tile of type -1; cells
            // that no character maps to keep this value.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    tiles1[x, y] = new Tile(this, TileCollision.Passable, -1);
                    tiles2[x, y] = tiles1[x, y];
                }
            }

            // Loop over every tile position,
            for (int y = 0; y < Height; y+=2)
            {
                // Second pass visits only even coordinates: character (col, row) of the file lands
                // in cell (2·col, 2·row), so the fourth character of the third line goes to cell
                // (6, 4), and the odd cells around it stay blank from the first pass.
                for (int x = 0; x < Width; x+=2)
                {
                    // to load each tile.
                    char tileType = lines[y/2][x/2];
                    tiles1[x, y] = LoadTile(tileType, x, y);
                    tiles2[x, y] = tiles1[x, y];
                }
            }

            // Verify that the level has a beginning and an end.
            if (Player1 == null)
                throw new NotSupportedException("A level must have a starting point.");
            // exit still equals InvalidPosition only when no 'X' was parsed, because LoadExitTile
            // is its one writer; likewise player1 is assigned only in LoadStartTile, so the check
            // above requires an 'I'.
            if (exit == InvalidPosition)
                throw new NotSupportedException("A level must have an exit.");

            // Current and previous camera positions both start on the players, so Draw's stop test
            // sees no movement on the first frame.
            CamPos = Player1.Position;
            PrevCamPos = Player1.Position;
            CamPos2 = Player2.Position;
            PrevCamPos2 = Player2.Position;
        }

        /// Loads an individual tile's appearance and behavior.
        private Tile LoadTile(char tileType, int x, int y)
        {
            // Maps one level character to a tile and creates any objects it implies; x and y are
            // half-tile cell coordinates, always even when called from LoadTiles, and any
            // character not listed becomes a blank passable tile.
            switch (tileType)
            {
                // Blank space
                case '.':
                    return new Tile(this, TileCollision.Passable, -1);

                // Gems
                case '$':
                    // '$' only places a collect gem in the gem-race mode (Menu2pGemVs); in every
                    // other mode it is plain empty space.
                    if (gamestate == GameState.Menu2pGemVs)
                    {
                        // Alternates between players: the first '$' takes player 1's slot 0, the
                        // second finds that taken and takes player 2's slot 0, the third moves on
                        // to player 1's slot 1, and so on. Once all ten slots are taken a '$'
                        // places nothing.
                        for (int i = 0; i < 5; i++)
                        {
                            if (isGemCollected1[i] == false)
                            {
                                isGemCollected1[i] = true;
                                gemCounter1++;
                                // Pixel position at the bottom centre of the character's 2×2 cell
                                // block: x+1 is the block's middle column edge and y+2 its bottom
                                // edge. With a 64-pixel Tile.Width, x = 4 gives 5·64/2 = 160.
                                Vector2 position1 = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                                collectGems1[i] = new Gem(gemCounter++, this, position1, x, y, 13);
                                break;
                            }
                            else if (isGemCollected2[i] == false)
                            {
                                isGemCollected2[i] = true;
                                gemCounter2++;
                                Vector2 position2 = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                                collectGems2[i] = new Gem(gemCounter++, this, position2, x, y, 13);
                                break;
                            }
                        }
                    }
                    return new Tile(this, TileCollision.Passable, -1);

                // Floating platform
                case '-':
                    // Uses the name-taking LoadTile overload, which builds a plain Tile with
                    // Platform collision and type 0.
                    return LoadTile("Platform", TileCollision.Platform, 0);

                // Various enemies
                case 'A':
                    return new Tile(this, TileCollision.Passable, -1);
                case 'C':
                    return new Tile(this, TileCollision.Passable, -1);
                case 'D':
                    return new Tile(this, TileCollision.Passable, -1);

                // Platform block going up and down
                case ':':
                    return LoadVarietyTile("BlockB", 2, TileCollision.Passable, 0);

                // Player 1 start point
                case 'I':
                    return LoadStartTile(x, y);

                // Solid block (neutral)
                case '#':
                    // Solid blocks differ only in the last argument: 0 for '#', 1 for 'R', 2 for
                    // 'B'; the name and variation count passed to LoadVarietyTile do not change
                    // the tile.
                    return LoadVarietyTile("tile_bricksquare_dark_neutral", 7, TileCollision.Impassable, 0);

                // Solid block (red)
                case 'R':
                    return LoadVarietyTile("tile_bricksquare_dark_red", 7, TileCollision.Impassable, 1);

                // Solid block (blue)
                case 'B':
                    return LoadVarietyTile("tile_bricksquare_dark_blue", 7, TileCollision.Impassable, 2);

                // Spikes
                case '*':
                    return LoadSpikeTile(x, y, 0);

                // Level Exit
                case 'X':
                    return LoadExitTile(x, y);

                // Red Gem
                case 'r':
                    // Red and blue gems pass types 1 and 2, the same type values that 'R' and 'B'
                    // blocks use.
                    return LoadGemTile(x, y, 1);

                // Blue Gem
                case 'b':
                    return LoadGemTile(x, y, 2);

                // Platfrom block
                case '~':
                    return LoadVarietyTile("BlockB", 2, TileCollision.Platform, 0);

                // Deathspike blocks
                case '^':
                    // '^' becomes a death spike only in the Menu2pGemBrk mode and empty space in
                    // every other mode.
                    if (gamestate == GameState.Menu2pGemBrk)
                    {
                        return LoadSpikeTile(x, y, 0);
                    }
                    else
                    {
                        return new Tile(this, TileCollision.Passable, -1);
                    }

                case '@':
                    // '@' becomes a death spike in the Menu2pGemBrk mode and a neutral solid block
                    // in every other mode.
                    if (gamestate == GameState.Menu2pGemBrk)
                    {
                        return LoadSpikeTile(x, y, 0);
                    }
                    else
                    {
                        return LoadVarietyTile("tile_bricksquare_dark_neutral", 7, TileCollision.Impassable, 0);
                    }

                // Unknown tile type character
                default:
                    return new Tile(this, TileCollision.Passable, -1);
            }
        }

        /// Creates a new tile having the specified collision and graphics.
        private Tile LoadTile(string name, TileCollision collision, int type)
        {
            // The name argument does not affect the result; the tile is built from collision and
            // type alone.
            return new Tile(this, collision, type);
        }


        /// Creates a new tile. The other tile is chosen at random from the available varieties.
        private Tile LoadVarietyTile(string baseName, int variationCount, TileCollision collision, int type)
        {
            // Forwards to LoadTile; baseName and variationCount play no part in the result.
            return LoadTile(baseName, collision, type);
        }

        /// Instantiates a player, puts him in the level, and remembers where to put him when he is resurrected.
        private Tile LoadStartTile(int x, int y)
        {
            // tilePosition uses the same bottom-centre-of-block formula as the gem loaders, while
            // start is the bottom centre of the single half-tile cell at (x, y).
            Vector2 tilePosition = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            start = GetBounds(x, y).GetBottomCenter();
            // currPlayer is set to each player's number before that player is constructed, so any
            // currPlayer-dependent member read during construction resolves to the matching copy;
            // it stays at 2 afterwards.
            currPlayer = 1;
            // Both players start at the same point; a second 'I' in the file would replace both
            // players and the entrance.
            player1 = new PlayerTwo(this, start, 1);
            currPlayer = 2;
            player2 = new PlayerTwo(this, start, 2);
            gemCounter++;
            // The entrance marker takes the freshly incremented gemCounter as its ID and is drawn
            // in both halves by Draw.
            Entrance = new Gem(gemCounter, this, tilePosition, x, y, 9);
            return new Tile(this, TileCollision.Passable, -1);
        }

        /// Remembers the location of the level's exit.
        private Tile LoadExitTile(int x, int y)
        {
            Vector2 tilePosition = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            gemCounter++;
            // exit is the centre of the half-tile cell at (x, y) in pixels; Update ends the round
            // when a grounded player's bounding box contains this point, and Draw pans the intro
            // camera to it.
            exit = GetBounds(x, y).Center;
            Exit = new Gem(gemCounter, this, tilePosition, x, y, 10);
            return LoadTile("Exit", TileCollision.Passable, -1);
        }

        /// Instantiates an enemy and puts him in the level.
        private Tile LoadEnemyTile(int x, int y, int type, string spriteSet, ColourType colour)
        {
            // Each player's list gets its own enemy instance at the same spot so the two halves
            // can diverge; only type 1 creates enemies, and any other type just returns a blank
            // tile.
            Vector2 position = GetBounds(x, y).GetBottomCenter();
            switch (type)
            {
                case 1:
                    enemies1.Add(new En_PatrollSmall(this, position, spriteSet, colour));
                    enemies2.Add(new En_PatrollSmall(this, position, spriteSet, colour));
                    break;
                default:
                    break;
            }
            return new Tile(this, TileCollision.Passable, -1);
        }

        /// Instantiates gem and puts him in the level.
        private Tile LoadGemTile(int x, int y, int type)
        {
            // IDs advance three times per gem: once here, then once per pool entry, so with
            // gemCounter at k the two copies get IDs k+1 and k+2 and the counter ends at k+3.
            // Distinct IDs keep the copies apart in the _activeGems arrays.
            gemCounter++;
            Point position = new Point((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            // The free slot is found by checking _gems1 only, and the same index is used in
            // _gems2, keeping the two pools aligned slot by slot. With all 200 slots busy no gem
            // is made, but the tile is still returned.
            for (int i = 0; i < 200; i++)
            {
                if (_gems1[i].isUsed == false)
                {
                    _gems1[i] = new Gem(gemCounter++, this, new Vector2(position.X, position.Y), x, y, type);
                    _gems2[i] = new Gem(gemCounter++, this, new Vector2(position.X, position.Y), x, y, type);
                    break;
                }
            }
            // The cell under the gem gets Object collision and the gem's type, so GetCollision
            // reports it as non-passable until a grab clears it.
            return new Tile(this, TileCollision.Object, type);
        }

        ///This adds a deathspike
        private Tile LoadSpikeTile(int x, int y, int type)
        {
            // Same slot and ID scheme as LoadGemTile, but the pool entries are built by
            // Gem.DeathSpike and the cell gets DeathSpike collision.
            gemCounter++;
            Point position = new Point((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            for (int i = 0; i < 200; i++)
            {
                if (_gems1[i].isUsed == false)
                {
                    _gems1[i] = Gem.DeathSpike(gemCounter++, this, new Vector2(position.X, position.Y), x, y, 3);
                    _gems2[i] = Gem.DeathSpike(gemCounter++, this, new Vector2(position.X, position.Y), x, y, 3);
                    break;
                }
            }
            return new Tile(this, TileCollision.DeathSpike, type);
        }

        
        /// Gets the collision mode of the tile at a particular location.  This method handles tiles outside of the levels boundries by making it
        /// impossible to escape past the left or right edges, but allowing things to jump beyond the top of the level and fall off the bottom.
        public override TileCollision GetCollision(int x, int y, int width, int height)
        {
            // x must be at least 1 because the tile scan below starts at column x-1; x = 0 or past
            // the right edge counts as a wall, while rows outside the grid count as open so things
            // can rise above the top or fall out of the bottom.
            if (x < 1 || x >= Width)
                return TileCollision.Impassable;
            if (y < 1 || y >= Height) 
                return TileCollision.Passable;

            // Active gems are checked first and take priority over the grid. For each listed ID
            // the whole pool is searched for the gem with that ID, so one call can cost up to
            // 200×200 comparisons.
            if (currPlayer == 1)
            {
                for (int i = 0; i < 200; i++)
                {
                    if (_activeGems1[i] != -1)
                    {
                        for (int j = 0; j < 200; j++)
                        {
                            if (_gems1[j].isUsed == true)
                            {
                                gem = _gems1[j];
                                if (gem.gemID == _activeGems1[i])
                                {
                                    // A grabbed gem blocks a 3×2 area here: columns gridPos.X-1 to
                                    // gridPos.X+1 and rows gridPos.Y and gridPos.Y+1.
                                    if (x >= gem.gridPos.X - 1 && x <= gem.gridPos.X + 1) // added to make gems have width
                                    {
                                        if (y == gem.gridPos.Y || y == gem.gridPos.Y + 1) // added to make gems have width
                                        {
                                            return TileCollision.ActiveObject;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                // Scans a (width+1)×(height+1) box whose top-left cell is (x-1, y-1) and returns
                // the first non-passable collision found, column by column. For x = 5, y = 3,
                // width = 1, height = 1 it checks columns 4–5 and rows 2–3.
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        if (tiles1[gridX, gridY].Collision != TileCollision.Passable)
                        {
                            return tiles1[gridX, gridY].Collision;
                        }
                    }
                }
                return TileCollision.Passable;
            }

            // Player 2's branch is identical but reads _activeGems2, _gems2 and tiles2.
            if (currPlayer == 2)
            {
                for (int i = 0; i < 200; i++)
                {
                    if (_activeGems2[i] != -1)
                    {
                        for (int j = 0; j < 200; j++)
                        {
                            if (_gems2[j].isUsed == true)
                            {
                                gem = _gems2[j];
                                if (gem.gemID == _activeGems2[i])
                                {
                                    if (x >= gem.gridPos.X - 1 && x <= gem.gridPos.X + 1) // added to make gems have width
                                    {
                                        if (y == gem.gridPos.Y || y == gem.gridPos.Y + 1) // added to make gems have width
                                        {
                                            return TileCollision.ActiveObject;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        if (tiles2[gridX, gridY].Collision != TileCollision.Passable)
                        {
                            return tiles2[gridX, gridY].Collision;
                        }
                    }
                }
                return TileCollision.Passable;

            }
            // Reached only when currPlayer is neither 1 nor 2.
            return TileCollision.Impassable;
        }

        /// Gets the colour type of the tile at a particular location.  This method handles tiles outside of the levels boundries by making it
        /// impossible to escape past the left or right edges, but allowing things to jump beyond the top of the level and fall off the bottom.
        public override ColourType GetColourType(int x, int y, int width, int height)
        {
            // Unlike GetCollision, rows outside the grid also give Null, and gems match whether or
            // not they are in the active list: any live gem covering column x or x+1 and row y or
            // y+1 returns its ColourBlock before the grid is consulted.
            if (x < 1 || x >= Width)
                return ColourType.Null;
            if (y < 1 || y >= Height)
                return ColourType.Null;

            if (currPlayer == 1)
            {
               
                for (int i = 0; i < 200; i++)
                {
                    if (_gems1[i].isUsed == true)
                    {
                        if (x == _gems1[i].gridPos.X || x == _gems1[i].gridPos.X + 1) // added to make gems have width
                        {
                            if (y == _gems1[i].gridPos.Y || y == _gems1[i].gridPos.Y + 1) // added to make gems have width
                            {
                                return _gems1[i].ColourBlock;
                            }
                        }
                    }
                }
                // Grid scan covers the same (width+1)×(height+1) box as GetCollision and returns
                // the first non-Null BlockType found.
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        //if selected block is not null and maches the colour
                        if (tiles1[gridX, gridY].BlockType != ColourType.Null)
                        {
                            {
                                return tiles1[gridX, gridY].BlockType;
                            }
                        }
                    }
                }
                return ColourType.Null;
            }
            
            if (currPlayer == 2)
            {
                
                for (int i = 0; i < 200; i++)
                {
                    if (_gems2[i].isUsed == true)
                    {
                        if (x == _gems2[i].gridPos.X || x == _gems2[i].gridPos.X + 1) // added to make gems have width
                        {
                            if (y == _gems2[i].gridPos.Y || y == _gems2[i].gridPos.Y + 1) // added to make gems have width
                            {
                                return _gems2[i].ColourBlock;
                            }
                        }
                    }
                }
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        //if selected block is not null and maches the colour
                        if (tiles2[gridX, gridY].BlockType != ColourType.Null)
                        {
                            {
                                return tiles2[gridX, gridY].BlockType;
                            }
                        }
                    }
                }
                return ColourType.Null;
            }
            return ColourType.Null;
        }

        /// Gets the collision mode of the tile at a particular location.  This method handles tiles outside of the levels boundries by making it
        /// impossible to escape past the left or right edges, but allowing things to jump beyond the top of the level and fall off the bottom.
        public override TileCollision GetCollisionWithoutID(int pID, int x, int y, int width, int height)
        {
            // Same as GetCollision except that an active gem whose ID equals pID is skipped, so
            // the space around that gem can be tested without hitting the gem itself, and active
            // gems block only a 2×2 area (columns gridPos.X and gridPos.X+1) instead of 3×2.
            if (x < 1 || x >= Width)
                return TileCollision.Impassable;
            if (y < 1 || y >= Height)
                return TileCollision.Passable;

            if (currPlayer == 1)
            {
               
                for (int i = 0; i < 200; i++)
                {
                    if (_activeGems1[i] != -1 && _activeGems1[i] != pID)
                    {
                        for (int j = 0; j < 200; j++)
                        {
                            if (_gems1[j].isUsed == true)
                            {
                                gem = _gems1[j];
                                if (gem.gemID == _activeGems1[i])
                                {
                                    if (x == gem.gridPos.X || x == gem.gridPos.X + 1) // added to make gems have width
                                    {
                                        if (y == gem.gridPos.Y || y == gem.gridPos.Y + 1) // added to make gems have width
                                        {
                                            return TileCollision.ActiveObject;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        if (tiles1[gridX, gridY].Collision != TileCollision.Passable)
                        {
                            return tiles1[gridX, gridY].Collision;
                        }
                    }
                }
                return TileCollision.Passable;
            }
            
            if (currPlayer == 2)
            {

                for (int i = 0; i < 200; i++)
                {
                    if (_activeGems2[i] != -1 && _activeGems2[i] != pID)
                    {
                        for (int j = 0; j < 200; j++)
                        {
                            if (_gems2[j].isUsed == true)
                            {
                                gem = _gems2[j];
                                if (gem.gemID == _activeGems2[i])
                                {
                                    if (x == gem.gridPos.X || x == gem.gridPos.X + 1) // added to make gems have width
                                    {
                                        if (y == gem.gridPos.Y || y == gem.gridPos.Y + 1) // added to make gems have width
                                        {
                                            return TileCollision.ActiveObject;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        if (tiles2[gridX, gridY].Collision != TileCollision.Passable)
                        {
                            return tiles2[gridX, gridY].Collision;
                        }
                    }
                }
                return TileCollision.Passable;
            }
            return TileCollision.Impassable;
        }

        /// Gets the collision mode of the tile at a particular location.  This method handles tiles outside of the levels boundries by making it
        /// impossible to escape past the left or right edges, but allowing things to jump beyond the top of the level and fall off the bottom.
        public override TileCollision GetCollisionColour(int pID, int x, int y, ColourType status, int width, int height)
        {
            // Colour-aware collision where status is the caller's colour. An active gem in range
            // with an ID other than pID blocks only when its colour differs from status and
            // otherwise returns Passable at once; a gem whose ID equals pID is passed over and the
            // search continues.
            if (x < 1 || x >= Width)
                return TileCollision.Impassable;
            if (y < 1 || y >= Height)
                return TileCollision.Passable;

            if (currPlayer == 1)
            {

                for (int i = 0; i < 200; i++)
                {
                    if (_activeGems1[i] != -1)
                    {
                        for (int j = 0; j < 200; j++)
                        {
                            if (_gems1[j].isUsed == true && _gems1[j].gemID == _activeGems1[i])
                            {
                                if (x == _gems1[j].gridPos.X || x == _gems1[j].gridPos.X + 1) // added to make gems have width
                                {
                                    if (y == _gems1[j].gridPos.Y || y == _gems1[j].gridPos.Y + 1) // added to make gems have width
                                    {
                                        if (_gems1[j].gemID != pID)
                                        {
                                            if (_gems1[j].ColourBlock != status)
                                            {
                                                return TileCollision.ActiveObject;
                                            }
                                            return TileCollision.Passable;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // In the grid, Null cells and cells whose BlockType equals status are ignored, and
                // the first cell of any other colour returns its stored collision. With status
                // Red, a red block lets the caller through while a blue or neutral block returns
                // its Impassable collision.
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        //if selected block is not null and maches the colour
                        if (tiles1[gridX, gridY].BlockType != ColourType.Null && tiles1[gridX, gridY].BlockType != status)
                        {
                            {
                                return tiles1[gridX, gridY].Collision;
                            }
                        }
                    }
                }
                return TileCollision.Passable;
            }
            
            if(currPlayer == 2)
            {
                for (int i = 0; i < 200; i++)
                {
                    if (_activeGems2[i] != -1)
                    {
                        for (int j = 0; j < 200; j++)
                        {
                            if (_gems2[j].isUsed == true && _gems2[j].gemID == _activeGems2[i])
                            {
                                if (x == _gems2[j].gridPos.X || x == _gems2[j].gridPos.X + 1) // added to make gems have width
                                {
                                    if (y == _gems2[j].gridPos.Y || y == _gems2[j].gridPos.Y + 1) // added to make gems have width
                                    {
                                        if (_gems2[j].gemID != pID)
                                        {
                                            if (_gems2[j].ColourBlock != status)
                                            {
                                                return TileCollision.ActiveObject;
                                            }
                                            return TileCollision.Passable;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                for (int gridX = x - 1; gridX <= (x - 1) + width; gridX++)
                {
                    for (int gridY = y - 1; gridY <= (y - 1) + height; gridY++)
                    {
                        //if selected block is not null and maches the colour
                        if (tiles2[gridX, gridY].BlockType != ColourType.Null && tiles2[gridX, gridY].BlockType != status)
                        {
                            {
                                return tiles2[gridX, gridY].Collision;
                            }
                        }
                    }
                }
                return TileCollision.Passable;
            }
            return TileCollision.Passable;
        }

        /// Sets the tile at a particular location.
        public override void SetCollision(int x, int y, TileCollision status)
        {
            // Writes only the current player's grid, and does nothing for a currPlayer outside 1
            // and 2; the grab code relies on this to clear the cell under a gem for the grabbing
            // player alone.
            if (currPlayer == 1)
                tiles1[x, y].Collision = status;
            else if (currPlayer == 2)
                tiles2[x, y].Collision = status;
        }

        /// Sets the tile at a particular location.
        public override void SetColourType(int x, int y, ColourType status)
        {
            // Same routing as SetCollision, for the colour type of a cell.
            if (currPlayer == 1)
                tiles1[x, y].BlockType = status;
            else if (currPlayer == 2)
                tiles2[x, y].BlockType = status;
        }

        /// Gets the bounding rectangle of a particular tile.
        public override Rectangle GetBounds(int x, int y)
        {
            // Cells are half a tile wide and high: with a 64×64 Tile, cell (3, 2) spans pixels x
            // 96–127 and y 64–95.
            return new Rectangle(x * Tile.Width / 2, y * Tile.Height / 2, Tile.Width / 2, Tile.Height / 2);
        }

        /// Width of level measured in tiles (the same for both grids).
        public override int Width
        {
            // Counted in half-tile cells, so it is twice the level file's line length.
            get { return tiles1.GetLength(0); }
        }

        /// Height of the level measured in tiles (the same for both grids).
        public override int Height
        {
            // Twice the number of lines in the level file.
            get { return tiles1.GetLength(1); }
        }




        /// Updates all objects in the world, performs collision between them, and handle the time limit with scoring.
        public override void Update(GameTime gameTime, bool isActive)
        {
            // Nothing runs until the constructor has set isLoaded and the game reports itself
            // active.
            if (!isLoaded)
                return;
            
            if (!isActive)
                return;

            // Once any player reaches the exit (OnExitReached sets reachedExit) the simulation
            // freezes for both; it also waits until both players are alive and the intro countdown
            // is at 500 ms or less.
            if (!ReachedExit)
            {
                if (Player1.IsAlive && Player2.IsAlive && countdown <= 500)
                {
                    // Player 1's half runs first with currPlayer 1, so every shared helper below
                    // (UpdateGems, UpdateEnemies, UpdateCollision, OnPlayerKilled, SetCollision)
                    // acts on player 1's copies.
                    currPlayer = 1;

                    //Update all explosions
                    for (int x = 0; x < Width; x++)
                    {
                        for (int y = 0; y < Height; y++)
                        {
                            // A queued tile counts its timer down by the frame's milliseconds, and
                            // at zero or below it detonates through UpdateExplode1 with its own
                            // colour.
                            if (tiles1[x, y].toExplode)
                            {
                                tiles1[x, y].timer -= gameTime.ElapsedGameTime.Milliseconds;
                                if (tiles1[x, y].timer <= 0)
                                {
                                    // UpdateExplode1 runs while toExplode is still true, which
                                    // keeps the detonating tile from queuing itself again inside
                                    // its own blast window.
                                    UpdateExplode1(x, y, tiles1[x, y].BlockType);
                                    // The 1000 ms timer works as a cooldown: UpdateExplode1 only
                                    // queues tiles with timer <= 0 and UpdateCollision only arms
                                    // tiles with timer == 0, so the same block cannot be set off
                                    // again for one second.
                                    tiles1[x, y].timer = 1000;
                                    tiles1[x, y].toExplode = false;
                                }
                            }
                            else
                            {
                                // Idle tiles run their cooldown down and are clamped at exactly 0,
                                // because the arming test in UpdateCollision compares for equality
                                // with 0.
                                if (tiles1[x, y].timer > 0)
                                {
                                    tiles1[x, y].timer -= gameTime.ElapsedGameTime.Milliseconds;
                                    if (tiles1[x, y].timer < 0)
                                    {
                                        tiles1[x, y].timer = 0;
                                    }
                                }
                            }
                        }
                    }


                    //Update all explosions on active gems
                    for (int i = 0; i < 200; i++)
                    {
                        // Queued gems detonate the same way, but on detonation the cell under the
                        // gem is cleared to passable with Null colour and the slot is freed by
                        // setting isUsed false, so the gem leaves collision, drawing and later
                        // slot searches.
                        if (_gems1[i].isUsed == true)
                        {
                            gem = _gems1[i];
                            if (gem.toExplode)
                            {
                                gem.timer -= gameTime.ElapsedGameTime.Milliseconds;
                                
                                if (gem.timer <= 0)
                                {
                                    gem.timer = 0;
                                    // Writes tiles1 directly rather than through SetCollision;
                                    // currPlayer is 1 at this point, so the effect on the grid is
                                    // the same.
                                    tiles1[gem.gridPosX, gem.gridPosY].Collision = TileCollision.Passable;
                                    tiles1[gem.gridPosX, gem.gridPosY].BlockType = ColourType.Null;
                                    UpdateExplode1(gem.gridPosX, gem.gridPosY, gem.ColourBlock);
                                    targetGem = -1;
                                    _gems1[i].isUsed = false;
                                }
                                    
                            }
                            else
                            {
                                if (gem.timer > 0)
                                {
                                    gem.timer -= gameTime.ElapsedGameTime.Milliseconds;
                                    if (gem.timer < 0)
                                    {
                                        gem.timer = 0;
                                    }
                                }
                                
                            }
                        }
                    }
                    

                    // Player 1 moves before gems, enemies and collisions are processed, so those
                    // steps see this frame's player position.
                    Player1.Update(gameTime);
                    UpdateGems(gameTime);

                    // A bounding-box top at or past the grid's pixel height means the player has
                    // dropped fully below the level.
                    if (Player1.BoundingRectangle.Top >= Height * Tile.Height / 2)
                    {
                        // Killed the player if he falls off of the level.
                        OnPlayerKilled(null);
                    }

                    UpdateEnemies(gameTime);
                    UpdateCollision();

                    // Second pass repeats every step for player 2 against tiles2, _gems2 and
                    // enemies2, with currPlayer 2 routing the shared helpers there.
                    currPlayer = 2;
                    for (int x = 0; x < Width; x++)
                    {
                        for (int y = 0; y < Height; y++)
                        {
                            if (tiles2[x, y].toExplode)
                            {
                                tiles2[x, y].timer -= gameTime.ElapsedGameTime.Milliseconds;
                                if (tiles2[x, y].timer <= 0)
                                {
                                    UpdateExplode2(x, y, tiles2[x, y].BlockType);
                                    tiles2[x, y].timer = 1000;
                                    tiles2[x, y].toExplode = false;
                                }
                            }
                            else
                            {
                                if (tiles2[x, y].timer > 0)
                                {
                                    tiles2[x, y].timer -= gameTime.ElapsedGameTime.Milliseconds;
                                    if (tiles2[x, y].timer < 0)
                                    {
                                        tiles2[x, y].timer = 0;
                                    }
                                }
                            }
                        }
                    }

                    //Update all explosions on active gems
                    for (int i = 0; i < 200; i++)
                    {
                        if (_gems2[i].isUsed == true)
                        {
                            gem = _gems2[i];
                            if (gem.toExplode)
                            {
                                gem.timer -= gameTime.ElapsedGameTime.Milliseconds;
                                
                                if (gem.timer <= 0)
                                {
                                    gem.timer = 0;
                                    tiles2[gem.gridPosX, gem.gridPosY].Collision = TileCollision.Passable;
                                    tiles2[gem.gridPosX, gem.gridPosY].BlockType = ColourType.Null;
                                    UpdateExplode2(gem.gridPosX, gem.gridPosY, gem.ColourBlock);
                                    targetGem = -1;
                                    _gems2[i].isUsed = false;
                                }
                                    
                            }
                            else
                            {
                                if (gem.timer > 0)
                                {
                                    gem.timer -= gameTime.ElapsedGameTime.Milliseconds;
                                    if (gem.timer < 0)
                                    {
                                        gem.timer = 0;
                                    }
                                }
                                
                            }
                        }
                    }


                    Player2.Update(gameTime);
                    UpdateGems(gameTime);

                    if (Player2.BoundingRectangle.Top >= Height * Tile.Height / 2)
                    {
                        // Killed the player if he falls off of the level.
                        OnPlayerKilled(null);
                    }

                    UpdateEnemies(gameTime);
                    UpdateCollision();

                    // The player has reached the exit if they are standing on the ground and his
                    // bounding rectangle contains the center of the exit Don't end the level if today is a selected game mode and you havent collected all gems
                    if (Player1.IsAlive && Player1.IsOnGround && Player1.BoundingRectangle.Contains(exit) && (gamestate != GameState.Menu2pGemVs || gemCounter1 <= 0) || !Player2.IsAlive)
                    {
                        // Since && binds tighter than ||, this fires when player 1 stands on the
                        // ground over the exit point with the gem-race rule met (no collect gems
                        // left in Menu2pGemVs), or whenever player 2 is no longer alive at this
                        // point. Both tests run, so both players can be credited in the same
                        // frame.
                        OnExitReached(1);
                    }

                    if (Player2.IsAlive && Player2.IsOnGround && Player2.BoundingRectangle.Contains(exit) && (gamestate != GameState.Menu2pGemVs || gemCounter2 <= 0) || !Player1.IsAlive)
                    {
                        // Mirror of the test above for player 2, which also fires if player 1 has
                        // died during this frame.
                        OnExitReached(2);
                    }
                } 
            }
            // Clamp the time remaining at zero.
                    if (timeRemaining < TimeSpan.Zero)
                        timeRemaining = TimeSpan.Zero;
        }

        /// <summary>
        /// For each live gem of the current player, a grab happens when the gem overlaps the
        /// player's grab hitbox and hitBlock() is true; otherwise the gem gets its normal Update,
        /// so a gem is not updated on the frame it is grabbed.
        /// </summary>
        private void UpdateGems(GameTime gameTime)
        {
            if (currPlayer == 1)
            {
                for (int i = 0; i < 200; i++)
                {
                    if (_gems1[i].isUsed == true)
                    {
                        gem = _gems1[i];
                        Rectangle hitbox = Player1.BoundingRectangle;
                        hitbox.X--;
                        hitbox.Width += 2;
                        if (gem.BoundingRectangle.Intersects(Player1.GrabHitBoundingRectangle) && Player1.hitBlock())
                        {
                            targetGem1 = gem.gemID;
                            // The gem's ID goes into the first free (-1) entry of the active list,
                            // which makes the collision queries treat it as a solid object; with
                            // no free entry it is not recorded.
                            for (int e = 0; e < 200; e++)
                            {
                                if (_activeGems1[e] == -1)
                                {
                                    _activeGems1[e] = gem.gemID;
                                    break;
                                }
                            }
                            Player1.grabID = gem.gemID;
                            gem.isFixed = true;
                            gem.isLock = false;
                            gem.toLock = false;
                            // Clearing the cell under the gem through SetCollision and
                            // SetColourType changes only the current player's grid, because both
                            // setters route on currPlayer.
                            SetCollision(gem.gridPosX, gem.gridPosY, TileCollision.Passable);
                            SetColourType(gem.gridPosX, gem.gridPosY, ColourType.Null);
                        }
                        else if (gem.BoundingRectangle.Intersects(Player1.BoundingRectangle))
                        {
                            gem.Update(gameTime);
                        }
                        else
                        {
                            gem.Update(gameTime);
                        }
                    }

                }
            }

            else if(currPlayer == 2)
            {
                for (int i = 0; i < 200; i++)
                {
                    if (_gems2[i].isUsed == true)
                    {
                        gem = _gems2[i];
                        Rectangle hitbox = Player2.BoundingRectangle;
                        hitbox.X--;
                        hitbox.Width += 2;
                        if (gem.BoundingRectangle.Intersects(Player2.GrabHitBoundingRectangle) && Player2.hitBlock())
                        {
                            targetGem2 = gem.gemID;
                            for (int e = 0; e < 200; e++)
                            {
                                if (_activeGems2[e] == -1)
                                {
                                    _activeGems2[e] = gem.gemID;
                                    break;
                                }
                            }
                            Player2.grabID = gem.gemID;
                            gem.isFixed = true;
                            gem.isLock = false;
                            gem.toLock = false;
                            SetCollision(gem.gridPosX, gem.gridPosY, TileCollision.Passable);
                            SetColourType(gem.gridPosX, gem.gridPosY, ColourType.Null);
                        }
                        else if (gem.BoundingRectangle.Intersects(Player2.BoundingRectangle))
                        {
                            gem.Update(gameTime);
                        }
                        else
                        {
                            gem.Update(gameTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates each of the current player's enemies and kills that player on any overlap;
        /// OnPlayerKilled picks the victim from currPlayer, so the kill lands in the half being
        /// processed.
        /// </summary>
        private void UpdateEnemies(GameTime gameTime)
        {
            
            if (currPlayer == 1)
            {
                foreach (Enemy enemy in enemies1)
                {
                    enemy.Update(gameTime);
                    if (enemy.BoundingRectangle.Intersects(Player1.BoundingRectangle))
                    {
                        OnPlayerKilled(enemy);
                    }
                }
            }

            else if (currPlayer == 2)
            {
                foreach (Enemy enemy in enemies2)
                {
                    enemy.Update(gameTime);
                    if (enemy.BoundingRectangle.Intersects(Player2.BoundingRectangle))
                    {
                        OnPlayerKilled(enemy);
                    }
                }
            }
        }

        /// Handles collision techniques between the attacker (in this case the player) and the gems or enemies
        private void UpdateCollision()
        {
            // Handles the current player's interactions in four passes: picking up collect gems,
            // arming opposite-coloured blocks, grabbing or recolouring loose gems, and hitting
            // enemies.
            if (currPlayer == 1)
            {
                if (gamestate == GameState.Menu2pGemVs)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (isGemCollected1[i])
                        {
                            // Touching a still-placed collect gem marks it taken and lowers
                            // gemCounter1, which the exit test in Update needs at zero or below in
                            // the gem-race mode.
                            if (Player.BoundingRectangle.Intersects(collectGems1[i].BoundingRectangle))
                            {
                                isGemCollected1[i] = false;
                                gemCounter1--;
                            }
                        }
                    }
                }



                // Only impassable blocks of the opposite colour to the player can be armed: a red
                // player arms blue blocks and a blue player arms red ones, and neutral or Null
                // blocks never are.
                for (int x = 0; x < Width; x++)
                {
                    for (int y = 0; y < Height; y++)
                    {
                        if (tiles1[x, y].Collision == TileCollision.Impassable)
                        {
                            if ((tiles1[x, y].BlockType == ColourType.Blue && Player1.ColourSelf == ColourType.Red)
                                || (tiles1[x, y].BlockType == ColourType.Red && Player1.ColourSelf == ColourType.Blue))
                            {
                                // Timer 0 means the block is off cooldown. Arming leaves the timer
                                // at 0, so the next Update subtracts the frame time, sees a value
                                // at or below 0 and detonates the block on that frame.
                                if (tiles1[x, y].timer == 0)
                                {
                                    Rectangle bounds = GetBounds(x, y);
                                    // Only a hitAttack() result of 4 arms blocks; any non-zero
                                    // result counts against enemies in the last pass.
                                    if (bounds.Intersects(Player1.AttackBoundingRectangle) && Player1.hitAttack() == 4)
                                    {
                                        tiles1[x, y].toExplode = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Only gems that are not already fixed can be grabbed or recoloured in this pass.
                for (int i = 0; i < 200; i++)
                {
                    if (_gems1[i].isUsed == true)
                    {
                        gem = _gems1[i];
                        if (!gem.isFixed)
                        {
                            if (gem.BoundingRectangle.Intersects(Player1.GrabHitBoundingRectangle) && Player1.hitBlock())
                            {
                                // Here the stored target is the pool slot index i, whereas
                                // UpdateGems stores the gem's ID.
                                targetGem1 = i;
                                SetCollision(gem.gridPosX, gem.gridPosY, TileCollision.Passable);
                                SetColourType(gem.gridPosX, gem.gridPosY, ColourType.Null);
                                gem.isFixed = true;
                            }
                            // A hitAttack() result of 4 passes the player's colour to the gem's
                            // onChargeHit, and the grid cell under it is then set to the gem's
                            // resulting ColourBlock so colour queries on the grid agree with the
                            // gem.
                            if (gem.BoundingRectangle.Intersects(Player1.AttackBoundingRectangle) && Player1.hitAttack() == 4)
                            {
                                gem.onChargeHit(Player1.ColourSelf);
                                SetColourType(gem.gridPosX, gem.gridPosY, gem.ColourBlock);
                                
                            }
                        }

                    }

                }

                // Index loop rather than foreach because enemies are removed from the list while
                // iterating.
                for (int i = 0; i < enemies1.Count; i++)
                {
                    Enemy enemy = enemies1[i];
                    if (enemy.BoundingRectangle.Intersects(Player1.AttackBoundingRectangle) && Player1.hitAttack() != 0)
                    {
                        int attackDirection;
                        // Direction code 6 when the enemy is to the right of the player and 4
                        // otherwise, the same codes UpdateExplode1 uses for enemies right and left
                        // of a blast centre.
                        if (Player1.Position.X < enemy.Position.X)
                        { attackDirection = 6; }
                        else
                        { attackDirection = 4; }

                        // When onHit reports a kill, the enemy is replaced by a gem: sprID starts
                        // at 3, adds 1 for a blue enemy and 2 when the direction value is
                        // negative, giving 3 to 6; a blue enemy with a negative direction gives 6.
                        if (enemy.onHit(Player1.hitAttack(), Player1.ColourSelf, attackDirection))
                        {
                            int sprID = 3;
                            if (enemy.colour == ColourType.Blue) { sprID += 1; }
                            if ((int)enemy.direction < 0) { sprID += 2; }
                            for (int e = 0; e < 200; e++)
                            {
                                if (_gems1[e].isUsed == false)
                                {
                                    // The new gem sits one cell right and two cells below the
                                    // enemy's grid position, with its pixel position derived as in
                                    // LoadGemTile, and takes the next gemCounter ID.
                                    _gems1[e] = new Gem(gemCounter++, this, new Vector2((int)(enemy.gridPos.X + 1) * Tile.Width / 2, (int)(enemy.gridPos.Y + 2) * Tile.Height / 2), (int)(enemy.gridPos.X + 1), (int)(enemy.gridPos.Y + 2), sprID, enemy.direction == FaceDirection.Right);
                                    break;
                                }
                            }
                            // RemoveAt(i--) followed by continue leaves i pointing at the element
                            // that slid into the removed slot, so no enemy is skipped.
                            enemies1.RemoveAt(i--);
                            continue;
                        }

                    }
                    else
                    {
                        // An enemy not hit this frame is removed if any live, unfixed gem overlaps
                        // it; break leaves the gem scan, and the i-- again keeps the index on the
                        // next enemy.
                        for (int e = 0; e < 200; e++)
                        {
                            if (_gems1[e].isUsed == true)
                            {
                                gem = _gems1[e];
                                if (!gem.isFixed)
                                {
                                    if (gem.BoundingRectangle.Intersects(enemy.BoundingRectangle))
                                    {
                                        int sprID = 3;
                                        if (enemy.colour == ColourType.Red) { sprID += 1; }
                                        if ((int)enemy.direction < 0) { sprID += 2; }
                                        enemies1.RemoveAt(i--);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            else if (currPlayer == 2)
            {
                // Player 2's branch repeats the four passes against collectGems2, tiles2, _gems2
                // and enemies2.
                if (gamestate == GameState.Menu2pGemVs)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (isGemCollected2[i])
                        {
                            if (Player.BoundingRectangle.Intersects(collectGems2[i].BoundingRectangle))
                            {
                                isGemCollected2[i] = false;
                                gemCounter2--;
                            }
                        }
                    }
                }

                for (int x = 0; x < Width; x++)
                {
                    for (int y = 0; y < Height; y++)
                    {
                        if (tiles2[x, y].Collision == TileCollision.Impassable)
                        {
                            if ((tiles2[x, y].BlockType == ColourType.Blue && Player2.ColourSelf == ColourType.Red)
                                || (tiles2[x, y].BlockType == ColourType.Red && Player2.ColourSelf == ColourType.Blue))
                            {
                                if (tiles2[x, y].timer == 0)
                                {
                                    Rectangle bounds = GetBounds(x, y);
                                    if (bounds.Intersects(Player2.AttackBoundingRectangle) && Player2.hitAttack() == 4)
                                    {
                                        tiles2[x, y].toExplode = true;
                                    }
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < 200; i++)
                {
                    if (_gems2[i].isUsed == true)
                    {
                        gem = _gems2[i];
                        if (!gem.isFixed)
                        {
                            if (gem.BoundingRectangle.Intersects(Player2.GrabHitBoundingRectangle) && Player2.hitBlock())
                            {
                                targetGem2 = i;
                                SetCollision(gem.gridPosX, gem.gridPosY, TileCollision.Passable);
                                SetColourType(gem.gridPosX, gem.gridPosY, ColourType.Null);
                                gem.isFixed = true;
                            }
                            if (gem.BoundingRectangle.Intersects(Player2.AttackBoundingRectangle) && Player2.hitAttack() == 4)
                            {
                                gem.onChargeHit(Player2.ColourSelf);
                                SetColourType(gem.gridPosX, gem.gridPosY, gem.ColourBlock);
                            }
                        }

                    }

                }

                for (int i = 0; i < enemies2.Count; i++)
                {
                    Enemy enemy = enemies2[i];
                    if (enemy.BoundingRectangle.Intersects(Player2.AttackBoundingRectangle) && Player2.hitAttack() != 0)
                    {
                        int attackDirection;
                        if (Player2.Position.X < enemy.Position.X)
                        { attackDirection = 6; }
                        else
                        { attackDirection = 4; }

                        if (enemy.onHit(Player2.hitAttack(), Player2.ColourSelf, attackDirection))
                        {
                            int sprID = 3;
                            if (enemy.colour == ColourType.Blue) { sprID += 1; }
                            if ((int)enemy.direction < 0) { sprID += 2; }
                            for (int e = 0; e < 200; e++)
                            {
                                if (_gems2[e].isUsed == false)
                                {
                                    _gems2[e] = new Gem(gemCounter++, this, new Vector2((int)(enemy.gridPos.X + 1) * Tile.Width / 2, (int)(enemy.gridPos.Y + 2) * Tile.Height / 2), (int)(enemy.gridPos.X + 1), (int)(enemy.gridPos.Y + 2), sprID, enemy.direction == FaceDirection.Right);
                                    break;
                                }
                            }
                            enemies2.RemoveAt(i--);
                            continue;
                        }

                    }
                    else
                    {
                        for (int e = 0; e < 200; e++)
                        {
                            gem = _gems2[e];
                            if (gem.isUsed && !gem.isFixed)
                            {
                                if (gem.BoundingRectangle.Intersects(enemy.BoundingRectangle))
                                {
                                    int sprID = 3;
                                    if (enemy.colour == ColourType.Red) { sprID += 1; }
                                    if ((int)enemy.direction < 0) { sprID += 2; }
                                    enemies2.RemoveAt(i--);
                                    break;
                                }
                            }
                        }

                    }
                }
            }

        }

        /* Sets off delayed explosions of adjacent tiles, gems and enemies of the same colour in a radius
         */
        public void UpdateExplode1(int x, int y, ColourType colour)
        {
            // The blast window is a 5×5 block of cells centred on (x, y), clipped so it never
            // reaches row or column 0 and stays within Width-1 and Height-1; for a blast at (1, 1)
            // it becomes columns and rows 1 to 3.
            int left, top, right, bottom;
            left = x - 2;
            top = y - 2;
            right = x + 2;
            bottom = y + 2;
            
            if (left <= 0)
                left = 1;

            if (top <= 0)
                top = 1;

            if (right >= Width)
                right = Width - 1;

            if (bottom >= Height)
                bottom = Height - 1;

            // The effect is placed at the top-left pixel of the blast cell in player 1's sprite
            // manager, with ExplosionID indexed by the colour's numeric value, and the explosion
            // sound plays once per call.
            spriteManager.addSpriteParticle(ExplosionID[(int)colour], new Vector2(x * Tile.Width / 2, y * Tile.Height / 2));
            explodeSound.Play();

            // Matching blocks in the window are queued with a 100 ms fuse, so a connected group of
            // same-coloured blocks goes off as a chain that spreads one step every tenth of a
            // second; blocks already queued or still cooling down are skipped.
            for (int xx = left; xx <= right; xx++)
            {
                for (int yy = top; yy <= bottom; yy++)
                {
                    //only destroy if not a corner
                    if (tiles1[xx, yy].Collision == TileCollision.Impassable && tiles1[xx, yy].BlockType == colour && tiles1[xx, yy].toExplode == false && tiles1[xx,yy].timer <= 0)
                    {
                        // True unless xx lies on the left or right edge and yy on the top or
                        // bottom edge at the same time, so only the four corners of the window are
                        // spared. With a window of 8–12, cell (8, 8) is spared but (8, 10) and
                        // (10, 8) are queued.
                        if (xx != left && xx != right || yy != top && yy != bottom)
                        {
                            tiles1[xx, yy].timer = 100;
                            tiles1[xx, yy].toExplode = true;
                        }
                    }
                }
            }

            // Gems of the blast colour whose grid position lies in the window, corners excepted,
            // are queued the same way; a gem already queued, including one whose detonation caused
            // this call, is left alone.
            for (int i = 0; i < 200; i++)
            {
                if (_gems1[i].isUsed == true)
                {
                    gem = _gems1[i];
                    if (gem.ColourBlock == colour)
                    {
                        for (int xx = left; xx <= right; xx++)
                        {
                            for (int yy = top; yy <= bottom; yy++)
                            {
                                if (gem.gridPosX == xx && gem.gridPosY == yy && gem.toExplode == false)
                                {
                                    if (xx != left && xx != right || yy != top && yy != bottom)
                                    {
                                        gem.toExplode = true;
                                        gem.timer = 100;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Enemies of the blast colour standing in any window cell, corners included, get onHit
            // with 3 and the blast colour, with direction code 4 left of the centre, 6 right of it
            // and 0 in the same column.
            for (int i = 0; i < enemies1.Count; i++)
            {
                Enemy enemy = enemies1[i];
                if (enemy.colour == colour)
                {
                    for (int xx = left; xx <= right; xx++)
                    {
                        for (int yy = top; yy <= bottom; yy++)
                        {
                            if (enemy.gridPos == new Vector2(xx, yy))
                            {
                                if (xx < x)
                                    enemy.onHit(3, colour, 4);
                                else if (xx > x)
                                    enemy.onHit(3, colour, 6);
                                else
                                    enemy.onHit(3, colour, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Player 2's copy of UpdateExplode1, acting on tiles2, _gems2, enemies2 and spriteManager2
        /// with the same window, corner and fuse rules.
        /// </summary>
        public void UpdateExplode2(int x, int y, ColourType colour)
        {
            int left, top, right, bottom;
            left = x - 2;
            top = y - 2;
            right = x + 2;
            bottom = y + 2;

            if (left <= 0)
                left = 1;

            if (top <= 0)
                top = 1;

            if (right >= Width)
                right = Width - 1;

            if (bottom >= Height)
                bottom = Height - 1;

            spriteManager2.addSpriteParticle(ExplosionID[(int)colour], new Vector2(x * Tile.Width / 2, y * Tile.Height / 2));
            explodeSound.Play();

            for (int xx = left; xx <= right; xx++)
            {
                for (int yy = top; yy <= bottom; yy++)
                {
                    //only destroy if not a corner
                    if (tiles2[xx, yy].Collision == TileCollision.Impassable && tiles2[xx, yy].BlockType == colour && tiles2[xx, yy].toExplode == false && tiles2[xx, yy].timer <= 0)
                    {
                        if (xx != left && xx != right || yy != top && yy != bottom)
                        {
                            tiles2[xx, yy].timer = 100;
                            tiles2[xx, yy].toExplode = true;
                        }
                    }
                }
            }

            for (int i = 0; i < 200; i++)
            {
                if (_gems2[i].isUsed == true)
                {
                    gem = _gems2[i];
                    if (gem.ColourBlock == colour)
                    {
                        for (int xx = left; xx <= right; xx++)
                        {
                            for (int yy = top; yy <= bottom; yy++)
                            {
                                if (gem.gridPosX == xx && gem.gridPosY == yy && gem.toExplode == false)
                                {
                                    if (xx != left && xx != right || yy != top && yy != bottom)
                                    {
                                        gem.toExplode = true;
                                        gem.timer = 100;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            for (int i = 0; i < enemies2.Count; i++)
            {
                Enemy enemy = enemies2[i];
                if (enemy.colour == colour)
                {
                    for (int xx = left; xx <= right; xx++)
                    {
                        for (int yy = top; yy <= bottom; yy++)
                        {
                            if (enemy.gridPos == new Vector2(xx, yy))
                            {
                                if (xx < x)
                                    enemy.onHit(3, colour, 4);
                                else if (xx > x)
                                    enemy.onHit(3, colour, 6);
                                else
                                    enemy.onHit(3, colour, 0);
                            }
                        }
                    }
                }
            }
        }

        /// Called when a gem is collected by the Player
        private void OnGemCollected(Gem gem, Player collectedBy)
        {
            // Adds PointsPerSecond × 6 = 30 to score, then lets the gem react to being collected.
            score += PointsPerSecond * 6;
            gem.OnCollected(collectedBy);
            
        }

        /// Called when the player is killed.
        private void OnPlayerKilled(Enemy killedBy)
        {
            // currPlayer decides who dies; killedBy is null for falls out of the level.
            if (currPlayer == 1)
                Player1.OnKilled(killedBy);

            if(currPlayer == 2)
                Player2.OnKilled(killedBy);
        }

        /// Called when the player reaches the level's exit.
        private void OnExitReached(int playerNum)
        {
            // Records the win on mainref's p1Score or p2Score and in this level's flags; calls for
            // both players in one frame credit both.
            if (playerNum == 1)
            {
                Player1.OnReachedExit();
                mainref.p1Score++;
                reachedExit1 = true;
            }
            if (playerNum == 2)
            {
                Player2.OnReachedExit();
                mainref.p2Score++;
                reachedExit2 = true;
            }
            exitReachedSound.Play();
            // Setting reachedExit stops the gameplay block in Update for both players.
            reachedExit = true;
        }

        /// Restores the player to the starting point to try the level again.
        public override void StartNewLife()
        {
            // Both players are reset to the same start point.
            Player1.Reset(start);
            Player2.Reset(start);
        }

        /// Draw everything in the level from background to font end.
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!isLoaded)
                return;

            Gem.UpdateStatic(gameTime);

            #region Player 1 Draw


            // scr is the title-safe area; the top half's centerOfScreen sits a quarter of the way
            // down it, the middle of the upper half.
            Rectangle scr = mainref.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 centerOfScreen = new Vector2(scr.X + scr.Width / 2f, scr.Y + scr.Height / 4f);
            #region p1
            // screenHeight, screenWidth, screenX and screenY describe the half being drawn: the
            // top half starts at y 0 and is half the viewport tall.
            screenHeight = mainref.GraphicsDevice.Viewport.Height / 2;
            screenWidth = mainref.GraphicsDevice.Viewport.Width;
            screenX = 0;
            screenY = 0;

            currPlayer = 1;


            #region Trigger thing
            Vector2 triggerDestination;
            // While countdown is above 3000 and at most 4000 the camera target is the exit; at
            // every other time it follows player 1.
            if (countdown <= 3000 || countdown > 4000)
            {
                triggerDestination = Player1.Position;
            }
            else
            {
                triggerDestination = new Vector2(exit.X, exit.Y);
            }
            // Calculate the horizontal camera position that centers the player onscreen.
            var dX = (long)Math.Abs(CamPos.X - triggerDestination.X);
            var dY = (long)Math.Abs(CamPos.Y - triggerDestination.Y);

            Vector2 newCam = CamPos;

            // Within 5 pixels (sum of the absolute x and y gaps) the camera snaps onto the target
            // and stops.
            if (dX + dY < 5) 
            {
                CamPosVel.X = 0;
                CamPosVel.Y = 0;
                CamPos = triggerDestination;
                // Only player 1's camera drives the intro: while resting on its target with
                // countdown above 3000, it burns frame time, floored at 3000. Arriving back on the
                // player with countdown at 3000 sets it to 2500, which starts the real-time
                // countdown at the end of Draw.
                if (countdown > 3000)
                {
                    countdown -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (countdown < 3000)
                        countdown = 3000;
                }
                else if (countdown > 2500)
                    countdown = 2500;
            }
            else
            {
                // Velocity points at the target, scaled so |vx| + |vy| equals 3 pixels per elapsed
                // millisecond: a 16 ms frame moves the camera 48 pixels, split between the axes in
                // proportion to the gaps.
                CamPosVel.X = (triggerDestination.X - CamPos.X) / (dX + dY) * gameTime.ElapsedGameTime.Milliseconds * 3;
                CamPosVel.Y = (triggerDestination.Y - CamPos.Y) / (dX + dY) * gameTime.ElapsedGameTime.Milliseconds * 3;
                newCam = CamPos + CamPosVel;
                // The step is taken when the new position is still on the same side of the target
                // along at least one axis; otherwise the camera snaps onto the target and stops.
                if (((newCam.X > triggerDestination.X && CamPos.X > triggerDestination.X) || (newCam.X < triggerDestination.X && CamPos.X < triggerDestination.X)) ||
                    ((newCam.Y > triggerDestination.Y && CamPos.Y > triggerDestination.Y) || (newCam.Y < triggerDestination.Y && CamPos.Y < triggerDestination.Y)))
                {
                    CamPos += CamPosVel;
                }
                else
                {
                    CamPosVel.X = 0;
                    CamPosVel.Y = 0;
                    CamPos = triggerDestination;
                }

                
            }
            
            // The focus point is raised by one player bounding-box height before it becomes a draw
            // offset.
            drawTranslate.X = CamPos.X;
            drawTranslate.Y = CamPos.Y - Player1.BoundingRectangle.Height;
            #endregion

            // Zeroes each velocity component whose axis did not move since the last frame.
            if (CamPos.X == PrevCamPos.X)
                CamPosVel.X = 0;

            if (CamPos.Y == PrevCamPos.Y)
                CamPosVel.Y = 0;

            PrevCamPos = CamPos;

            // Turns the focus into a top-left scroll offset: subtract half the viewport width to
            // centre the focus, then clamp between 0 and the level's pixel width minus the
            // viewport width. With a 1280-wide viewport, a focus at x 500 gives 0 and at x 2000
            // gives 1360.
            if (drawTranslate.X > mainref.GraphicsDevice.Viewport.Width / 2f)
            {
                drawTranslate.X -= mainref.GraphicsDevice.Viewport.Width / 2f;
                if (drawTranslate.X > (Tile.Width / 2 * tiles1.GetLength(0)) - (mainref.GraphicsDevice.Viewport.Width))
                {
                    drawTranslate.X = (Tile.Width / 2 * tiles1.GetLength(0)) - (mainref.GraphicsDevice.Viewport.Width);
                }
            }
            else
            {
                drawTranslate.X = 0;
            }
            // Vertically the view is half the viewport tall, so the focus is placed a quarter of
            // the viewport down and the clamp uses the level's pixel height minus half the
            // viewport height.
            if (drawTranslate.Y > mainref.GraphicsDevice.Viewport.Height / 4f)
            {
                drawTranslate.Y -= mainref.GraphicsDevice.Viewport.Height / 4f;
                if (drawTranslate.Y > (Tile.Height / 2 * tiles1.GetLength(1)) - (mainref.GraphicsDevice.Viewport.Height / 2f))
                {
                    drawTranslate.Y = (Tile.Height / 2 * tiles1.GetLength(1)) - (mainref.GraphicsDevice.Viewport.Height / 2f);
                }
            }
            else
            {
                drawTranslate.Y = 0;
            }
            // Negated so it can be added to world positions to give screen positions.
            drawTranslate = -drawTranslate;

            spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, mainref.GraphicsDevice.Viewport.Width, mainref.GraphicsDevice.Viewport.Height / 2);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // The background is tiled at 4× scale until it covers the level's pixel size, mirrored
            // in a checkerboard so adjacent copies meet along mirrored edges.
            Vector2 tileOffset = new Vector2(layers1[0].Width, layers1[0].Height);
            for (int i = 0; (i * layers1[0].Width * 4) < (Tile.Width / 2) * tiles1.GetLength(0); i++)
            {
                for (int j = 0; (j * layers1[0].Height * 4) < (Tile.Height / 2) * tiles1.GetLength(1); j++)
                {
                    tileOffset.X = i * layers1[0].Width * 4;
                    tileOffset.Y = j * layers1[0].Height * 4;
                    // Even or odd column and row pick the mirroring. The odd-odd case rotates by π
                    // about the top-left origin, which flips both axes but swings the image up and
                    // left, so its position is pushed by one scaled texture size to land back in
                    // its cell.
                    if (i % 2 == 0 && j % 2 == 0)
                        spriteBatch.Draw(layers1[0], tileOffset + drawTranslate, null, Color.White, 0.0f, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.None, 0.0f);
                    else if (i % 2 == 1 && j % 2 == 0)
                        spriteBatch.Draw(layers1[0], tileOffset + drawTranslate, null, Color.White, 0.0f, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.FlipHorizontally, 0.0f);
                    else if (i % 2 == 0 && j % 2 == 1)
                        spriteBatch.Draw(layers1[0], tileOffset + drawTranslate, null, Color.White, 0.0f, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.FlipVertically, 0.0f);
                    else
                        spriteBatch.Draw(layers1[0], tileOffset + drawTranslate + new Vector2(layers1[0].Width * 4, layers1[0].Height * 4), null, Color.White, MathHelper.Pi, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.None, 0.0f);
                }
            }
            
            // Drawn back to front: background, tiles, gems, entrance and exit markers, player,
            // enemies, then the effects in spriteManager.
            DrawTiles1(spriteBatch);

            for (int i = 0; i < 200; i++)
            {
                if (_gems1[i].isUsed == true)
                {
                    _gems1[i].Draw(gameTime, spriteBatch);
                }
            }
            Entrance.Draw(gameTime, spriteBatch);
            Exit.Draw(gameTime, spriteBatch);
            Player1.Draw(gameTime, spriteBatch);
            foreach (Enemy enemy in enemies1)
            {
                enemy.Draw(gameTime, spriteBatch);
            }
            spriteManager.Draw(gameTime,spriteBatch,1f);

            // Score
            scoreString = mainref.p1Score.ToString()+" Wins";
            FontOrigin = scorefont.MeasureString(scoreString) / 2f;

            // The top half shows the win overlay if player 1 reached the exit, otherwise the lose
            // overlay if player 2 did; when both flags are set, player 1 sees the win.
            if (reachedExit1)
            {
                // Fade out background
                spriteBatch.Draw(mainref.blackGrid, new Rectangle(0, 0, (mainref.GraphicsDevice.Viewport.Width),mainref.GraphicsDevice.Viewport.Height), new Color(Color.Black, 0.2f));
                spriteBatch.Draw(winOverlay, new Vector2(centerOfScreen.X - winOverlay.Width / 2, centerOfScreen.Y - winOverlay.Height / 2), Color.White);
                DrawShadowedString(spriteBatch, scorefont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, (centerOfScreen.Y - 5) + winOverlay.Height / 2), Color.Yellow);
            }
            else if (reachedExit2)
            {
                // Fade out background
                spriteBatch.Draw(mainref.blackGrid, new Rectangle(0, 0, mainref.GraphicsDevice.Viewport.Width, mainref.GraphicsDevice.Viewport.Height), new Color(Color.Black, 0.2f));
                spriteBatch.Draw(loseOverlay, new Vector2(centerOfScreen.X - winOverlay.Width / 2, centerOfScreen.Y - winOverlay.Height / 2), Color.White);
                DrawShadowedString(spriteBatch, scorefont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, (centerOfScreen.Y - 5) + winOverlay.Height / 2), Color.Yellow);
            }
            spriteBatch.End();
            #endregion
            #endregion
            #region Player 2 Draw
            // Player 2's half follows the same steps with CamPos2 and tiles2, but this camera
            // never changes countdown, and the finished offset is shifted down by half the
            // viewport height.
            currPlayer = 2;

            spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(0, mainref.GraphicsDevice.Viewport.Height / 2, mainref.GraphicsDevice.Viewport.Width, mainref.GraphicsDevice.Viewport.Height / 2);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            screenHeight = mainref.GraphicsDevice.Viewport.Height / 2;
            screenWidth = mainref.GraphicsDevice.Viewport.Width;
            screenX = 0;
            screenY = (mainref.GraphicsDevice.Viewport.Height / 2);
            // Centre for the bottom half, three quarters of the way down the title-safe area.
            centerOfScreen = new Vector2(scr.X + scr.Width / 2f, scr.Y + scr.Height / 4f * 3);
            #region p2
            
            
            #region Trigger thing
            if (countdown <= 3000 || countdown > 4000)
            {
                triggerDestination = Player2.Position;
            }
            else
            {
                triggerDestination = new Vector2(exit.X, exit.Y);
            }
            // Calculate the horizontal camera position that centers the player onscreen.
            dX = (long)Math.Abs(CamPos2.X - triggerDestination.X);
            dY = (long)Math.Abs(CamPos2.Y - triggerDestination.Y);

            newCam = CamPos2;

            if (dX + dY < 5)
            {
                CamPosVel2.X = 0;
                CamPosVel2.Y = 0;
                CamPos2 = triggerDestination;
            }
            else
            {
                CamPosVel2.X = (triggerDestination.X - CamPos2.X) / (dX + dY) * gameTime.ElapsedGameTime.Milliseconds * 3;
                CamPosVel2.Y = (triggerDestination.Y - CamPos2.Y) / (dX + dY) * gameTime.ElapsedGameTime.Milliseconds * 3;
                newCam = CamPos2 + CamPosVel2;
                if (((newCam.X > triggerDestination.X && CamPos2.X > triggerDestination.X) || (newCam.X < triggerDestination.X && CamPos2.X < triggerDestination.X)) ||
                    ((newCam.Y > triggerDestination.Y && CamPos2.Y > triggerDestination.Y) || (newCam.Y < triggerDestination.Y && CamPos2.Y < triggerDestination.Y)))
                {
                    CamPos2 += CamPosVel2;
                }
                else
                {
                    CamPosVel2.X = 0;
                    CamPosVel2.Y = 0;
                    CamPos2 = triggerDestination;
                }

                
            }
            
            drawTranslate.X = CamPos2.X;
            drawTranslate.Y = CamPos2.Y - Player2.BoundingRectangle.Height;
            #endregion
            if (CamPos2.X == PrevCamPos2.X)
                CamPosVel2.X = 0;

            if (CamPos2.Y == PrevCamPos2.Y)
                CamPosVel2.Y = 0;

            PrevCamPos2 = CamPos2;

            if (drawTranslate.X > mainref.GraphicsDevice.Viewport.Width / 2f)
            {
                drawTranslate.X -= mainref.GraphicsDevice.Viewport.Width / 2f;
                if (drawTranslate.X > (Tile.Width / 2 * tiles2.GetLength(0)) - (mainref.GraphicsDevice.Viewport.Width))
                {
                    drawTranslate.X = (Tile.Width / 2 * tiles2.GetLength(0)) - (mainref.GraphicsDevice.Viewport.Width);
                }
            }
            else
            {
                drawTranslate.X = 0;
            }
            if (drawTranslate.Y > mainref.GraphicsDevice.Viewport.Height / 4f)
            {
                drawTranslate.Y -= mainref.GraphicsDevice.Viewport.Height / 4f;
                if (drawTranslate.Y > (Tile.Height / 2 * tiles2.GetLength(1)) - (mainref.GraphicsDevice.Viewport.Height / 2f))
                {
                    drawTranslate.Y = (Tile.Height / 2 * tiles2.GetLength(1)) - (mainref.GraphicsDevice.Viewport.Height / 2f);
                }
            }
            else
            {
                drawTranslate.Y = 0;
            }

            drawTranslate = -drawTranslate;
            // Adds the half-screen shift so world positions land in the lower half.
            drawTranslate.Y += mainref.GraphicsDevice.Viewport.Height / 2f;

            tileOffset = new Vector2(layers1[0].Width, layers1[0].Height);
            for (int i = 0; (i * layers2[0].Width * 4) < (Tile.Width / 2) * tiles2.GetLength(0); i++)
            {
                for (int j = 0; (j * layers2[0].Height * 4) < (Tile.Height / 2) * tiles2.GetLength(1); j++)
                {
                    tileOffset.X = i * layers2[0].Width * 4;
                    tileOffset.Y = j * layers2[0].Height * 4;
                    if (i % 2 == 0 && j % 2 == 0)
                        spriteBatch.Draw(layers2[0], tileOffset + drawTranslate, null, Color.White, 0.0f, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.None, 0.0f);
                    else if (i % 2 == 1 && j % 2 == 0)
                        spriteBatch.Draw(layers2[0], tileOffset + drawTranslate, null, Color.White, 0.0f, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.FlipHorizontally, 0.0f);
                    else if (i % 2 == 0 && j % 2 == 1)
                        spriteBatch.Draw(layers2[0], tileOffset + drawTranslate, null, Color.White, 0.0f, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.FlipVertically, 0.0f);
                    else
                        spriteBatch.Draw(layers2[0], tileOffset + drawTranslate + new Vector2(layers2[0].Width * 4, layers2[0].Height * 4), null, Color.White, MathHelper.Pi, new Vector2(0.0f, 0.0f), 4.0f, SpriteEffects.None, 0.0f);
                }
            }

            // Here Entrance and Exit are drawn before the tiles, unlike the top half, so tiles
            // cover them where they overlap.
            Entrance.Draw(gameTime, spriteBatch);
            Exit.Draw(gameTime, spriteBatch);
            currPlayer = 2;
            DrawTiles2(spriteBatch);

            for (int i = 0; i < 200; i++)
            {
                if (_gems2[i].isUsed == true)
                {
                    _gems2[i].Draw(gameTime, spriteBatch);
                }
            }
            Player2.Draw(gameTime, spriteBatch);
            foreach (Enemy enemy in enemies2)
            {
                enemy.Draw(gameTime, spriteBatch);
            }
            spriteManager2.Draw(gameTime,spriteBatch,1f);

            // Score
            scoreString = mainref.p2Score.ToString()+" Wins";
            FontOrigin = scorefont.MeasureString(scoreString) / 2f;

            // Mirror of the top-half choice: player 2 sees the win if reachedExit2 is set,
            // otherwise the lose overlay if player 1 reached the exit.
            if (reachedExit2)
            {
                // Fade out background
                spriteBatch.Draw(mainref.blackGrid, new Rectangle(0, 0, (mainref.GraphicsDevice.Viewport.Width), mainref.GraphicsDevice.Viewport.Height), new Color(Color.Black, 0.2f));
                spriteBatch.Draw(winOverlay, new Vector2(centerOfScreen.X - winOverlay.Width / 2, centerOfScreen.Y - winOverlay.Height / 2), Color.White);
                DrawShadowedString(spriteBatch, scorefont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, (centerOfScreen.Y + winOverlay.Height / 2)), Color.Yellow);
            }
            else if (reachedExit1)
            {
                // Fade out background
                spriteBatch.Draw(mainref.blackGrid, new Rectangle((0), (0), (mainref.GraphicsDevice.Viewport.Width),mainref.GraphicsDevice.Viewport.Height), new Color(Color.Black, 0.2f));
                spriteBatch.Draw(loseOverlay, new Vector2(centerOfScreen.X - winOverlay.Width / 2, centerOfScreen.Y - winOverlay.Height / 2), Color.White);
                DrawShadowedString(spriteBatch, scorefont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, (centerOfScreen.Y - 5) + winOverlay.Height / 2), Color.Yellow);
            }
            spriteBatch.End();

			#endregion

            #region Minimap
            // Minimaps appear only once gameplay has started (countdown 500 or below); currPlayer
            // is set before each because DrawMinimap reads the Player and Tiles properties.
            if (countdown <= 500)
            {
                currPlayer = 1;
                // With a 1280×720 viewport, integer division gives mmBorderX = 40·3 = 120 and
                // mmBorderY = 22·3 = 66 cells, and the scissor box is 240×135 pixels placed 16
                // pixels in from the top-right corner.
                mmBorderX = mainref.GraphicsDevice.Viewport.Width / 32 * 3;
                mmBorderY = mainref.GraphicsDevice.Viewport.Height / 32 * 3;
                mmTranslate = new Vector2(mainref.GraphicsDevice.Viewport.Width - mainref.GraphicsDevice.Viewport.Width / 16 * 3 - 16, 16);
                spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(mainref.GraphicsDevice.Viewport.Width - mainref.GraphicsDevice.Viewport.Width / 16 * 3 - 16, 16, mainref.GraphicsDevice.Viewport.Width / 16 * 3, mainref.GraphicsDevice.Viewport.Height / 16 * 3);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

                DrawMinimap(spriteBatch);
                spriteBatch.End();

                currPlayer = 2;
                mmBorderX = mainref.GraphicsDevice.Viewport.Width / 32 * 3;
                mmBorderY = mainref.GraphicsDevice.Viewport.Height / 32 * 3;
                // Player 2's minimap has the same size, placed 16 pixels below the middle of the
                // screen.
                mmTranslate = new Vector2(mainref.GraphicsDevice.Viewport.Width - mainref.GraphicsDevice.Viewport.Width / 16 * 3 - 16, mainref.GraphicsDevice.Viewport.Height / 2 + 16);
                spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(mainref.GraphicsDevice.Viewport.Width - mainref.GraphicsDevice.Viewport.Width / 16 * 3 - 16, mainref.GraphicsDevice.Viewport.Height / 2 + 16, mainref.GraphicsDevice.Viewport.Width / 16 * 3, mainref.GraphicsDevice.Viewport.Height / 16 * 3);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

                DrawMinimap(spriteBatch);
                spriteBatch.End();
            }
            #endregion
            #endregion
            
            
            // A final full-viewport batch draws what both halves share: the divider row, the
            // countdown text and the continue prompt.
            spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, mainref.GraphicsDevice.Viewport.Width, mainref.GraphicsDevice.Viewport.Height);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            centerOfScreen = new Vector2(mainref.GraphicsDevice.Viewport.Width / 2, mainref.GraphicsDevice.Viewport.Height / 2 );
            // Display a row of blocks across the middle of the screen
            float rowY = mainref.GraphicsDevice.Viewport.Height / Tile.Size.Y / 2f;
            // rowY is half the viewport height in tile units, so multiplying by Tile.Size puts the
            // divider blocks at the screen's vertical middle, one per tile width across.
            for (int x = 0; x < mainref.GraphicsDevice.Viewport.Width / Tile.Size.X; x++)
            {
                Vector2 tempPos = (new Vector2(x, rowY) * Tile.Size);
                spriteBatch.Draw(blocky, tempPos, Color.White);
            }
            // Once the camera intro has set countdown to 2500, this block takes over and counts it
            // down by frame time until it reaches 0 or slightly below.
            if (countdown <= 2500 && countdown > 0)
            {
                countdown -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            // Above 2000 the level label is shown; after that each 500 ms slice shows '3', '2',
            // '1' and 'GO!', each fading out as alpha falls from 1 to 0.
            if (countdown > 2000)
            {
                // The label is group-key with five levels per group: levelIndex 7 gives key 7 % 5
                // + 1 = 3 and group (7 - 2) / 5 + 1 = 2, so the text is '2-3'.
                int levelKey = (mainref.levelIndex%5+1);
                int levelGroup = (mainref.levelIndex - (mainref.levelIndex % 5))/5 + 1;
                scoreString = levelGroup.ToString()+"-"+levelKey.ToString();
                FontOrigin = centerfont.MeasureString(scoreString) / 2f;
                DrawShadowedString(spriteBatch, centerfont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, centerOfScreen.Y - FontOrigin.Y), Color.Yellow);
            }
            else if (countdown > 1500)
            {
                // At countdown 1750 alpha is (1750 - 1500) / 500 = 0.5.
                float alpha = (countdown - 1500) / 500f;
                scoreString = "3";
                FontOrigin = centerfont.MeasureString(scoreString) / 2f;
                DrawShadowedString(spriteBatch, centerfont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, centerOfScreen.Y - FontOrigin.Y), Color.Yellow, alpha);
            }
            else if (countdown > 1000)
            {
                float alpha = (countdown - 1000) / 500f;
                scoreString = "2";
                FontOrigin = centerfont.MeasureString(scoreString) / 2f;
                DrawShadowedString(spriteBatch, centerfont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, centerOfScreen.Y - FontOrigin.Y), Color.Yellow, alpha);
            }
            else if (countdown > 500)
            {
                float alpha = (countdown - 500) / 500f;
                scoreString = "1";
                FontOrigin = centerfont.MeasureString(scoreString) / 2f;
                DrawShadowedString(spriteBatch, centerfont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, centerOfScreen.Y - FontOrigin.Y), Color.Yellow, alpha);
            }
            else if (countdown > 0)
            {
                // 'GO!' is shown while gameplay is already running, since Update starts at 500.
                float alpha = countdown / 500f;
                scoreString = "GO!";
                FontOrigin = centerfont.MeasureString(scoreString) / 2f;
                DrawShadowedString(spriteBatch, centerfont, scoreString, new Vector2(centerOfScreen.X - FontOrigin.X, centerOfScreen.Y - FontOrigin.Y), Color.Yellow, alpha);
            }

            // Display press A to continue
            if (reachedExit1 || reachedExit2)
            {
                // The prompt is centred on the screen once either player has reached the exit.
                spriteBatch.Draw(pressA, new Vector2((mainref.GraphicsDevice.Viewport.Width - pressA.Width) / 2, (mainref.GraphicsDevice.Viewport.Height - pressA.Height) / 2), Color.White);
            }

            spriteBatch.End();

        }

        /// <summary>
        /// Draws a black copy offset 2 pixels right and down first, then the text in its colour on
        /// top.
        /// </summary>
        void DrawShadowedString(SpriteBatch spriteBatch, SpriteFont font, string value, Vector2 position, Color color)
        {
            spriteBatch.DrawString(font, value, position + new Vector2(2f, 2f), Color.Black);
            spriteBatch.DrawString(font, value, position, color);
        }

        /// <summary>
        /// Same as the other overload, but both the shadow and the text take the given alpha, which
        /// the fading countdown uses.
        /// </summary>
        void DrawShadowedString(SpriteBatch spriteBatch, SpriteFont font, string value, Vector2 position, Color color, float alpha)
        {
            spriteBatch.DrawString(font, value, position + new Vector2(2f, 2f), new Color(Color.Black, alpha));
            spriteBatch.DrawString(font, value, position, new Color(color, alpha));
        }

        /// <summary>
        /// Draws the current player's surroundings at 4 pixels per cell, using mmTranslate,
        /// mmBorderX and mmBorderY from Draw and the Player and Tiles properties chosen by
        /// currPlayer.
        /// </summary>
        private void DrawMinimap(SpriteBatch spriteBatch)
        {
            int gridX, gridY;
            Vector2 pos = new Vector2(0, 0);
            Color sc = new Color(1f, 1f, 1f, 0.5f);
            // First a grey backdrop: one grey bit every 2 cells (8 pixels) across the mmBorderX ×
            // mmBorderY span, at half opacity like the rest of the map.
            for (int y = 0; y <= mmBorderY; y+=2)
            {
                for (int x = 0; x <= mmBorderX; x+=2)
                {
                    gridX = this.Player.GridPosX - mmBorderX / 2 + 1 + x;
                    gridY = this.Player.GridPosY - mmBorderY / 2 + 1 + y;
                    pos.X = mmTranslate.X + x * 4;
                    pos.Y = mmTranslate.Y + y * 4;
                    spriteBatch.Draw(minimapBits[mmGrey], pos, sc);
                }
            }
            for (int y = -1; y <= mmBorderY; y++)
            {
                for (int x = -1; x <= mmBorderX; x++)
                {
                    // Cells are offset so the player falls at loop index mmBorderX/4 - 1: with
                    // mmBorderX 120 that is index 29, 116 pixels from the left edge, near the
                    // middle of the 240-pixel scissor box.
                    gridX = this.Player.GridPosX - mmBorderX / 4 + 1 + x;
                    gridY = this.Player.GridPosY - mmBorderY / 4 + 1 + y;
                    pos.X = mmTranslate.X + x * 4;
                    pos.Y = mmTranslate.Y + y * 4;
                    // Cells outside the grid are skipped, leaving only the grey backdrop there.
                    if (gridY >= 0 && gridY < this.Height && gridX >= 0 && gridX < this.Width)
                    {
                        // The player marker, drawn at the cell above the player's grid position
                        // and 2 pixels higher, takes precedence over any tile there; after it the
                        // first matching colour-and-collision rule decides the bit.
                        if (gridX == this.Player.GridPosX && gridY == this.Player.GridPosY - 1)
                        {
                            spriteBatch.Draw(minimapBits[mmPurple], pos + new Vector2(0, -2), sc);
                        }
                        else if (Tiles[gridX,gridY].BlockType == ColourType.Red && Tiles[gridX, gridY].Collision == TileCollision.Impassable)
                        {
                            spriteBatch.Draw(minimapBits[mmRed], pos, sc);
                        }
                        else if (Tiles[gridX, gridY].BlockType == ColourType.Blue && Tiles[gridX, gridY].Collision == TileCollision.Impassable)
                        {
                            spriteBatch.Draw(minimapBits[mmBlue], pos, sc);
                        }
                        else if (Tiles[gridX, gridY].BlockType == ColourType.Red && Tiles[gridX, gridY].Collision == TileCollision.Object)
                        {
                            spriteBatch.Draw(minimapBits[mmRed_], pos, sc);
                        }
                        else if (Tiles[gridX, gridY].BlockType == ColourType.Blue && Tiles[gridX, gridY].Collision == TileCollision.Object)
                        {
                            spriteBatch.Draw(minimapBits[mmBlue_], pos, sc);
                        }
                        else if (Tiles[gridX, gridY].BlockType == ColourType.Neutral && Tiles[gridX, gridY].Collision == TileCollision.DeathSpike)
                        {
                            // Neutral death-spike cells get the mmBlacker bit and any other
                            // neutral cell the mmBlack one; Null cells and cells matching no rule
                            // draw nothing over the backdrop.
                            spriteBatch.Draw(minimapBits[mmBlacker], pos, sc);
                        }
                        else if (Tiles[gridX, gridY].BlockType == ColourType.Neutral)
                        {
                            spriteBatch.Draw(minimapBits[mmBlack], pos, sc);
                        }
                    }
                }
            }
        }
        /// Draws each tile in the grid
        private void DrawTiles1(SpriteBatch spriteBatch)
        {
            // For each tile position, Draw the tile if they are not part of sprite and also not out of screen.
            for (int y = 0; y < Height; ++y)
            {
                // Each cell with a texture is placed at its half-tile position plus drawTranslate
                // and drawn only if it lies within one tile of the top half of the viewport.
                for (int x = 0; x < Width; ++x)
                {
                    Texture2D texture = tiles1[x, y].Texture;
                    if (texture != null)
                    {
                        Vector2 position = new Vector2(x, y) * Tile.Size / 2;
                        position = position + drawTranslate;
                        if (position.X > -Tile.Width)
                        {
                            if (position.X < mainref.GraphicsDevice.Viewport.Width + Tile.Width && position.Y > -Tile.Height)
                            {
                                if (position.Y < mainref.GraphicsDevice.Viewport.Height / 2f + Tile.Height)
                                {
                                    // The 64×64 source cell comes from the block's colour: blue at
                                    // (0, 0), red at (0, 64), neutral at (64, 64); cells with Null
                                    // colour are not drawn even when they have a texture.
                                    if (tiles1[x, y].BlockType == ColourType.Blue)
                                        spriteBatch.Draw(texture, position, new Rectangle(0, 0, 64, 64), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                                    if (tiles1[x, y].BlockType == ColourType.Red)
                                        spriteBatch.Draw(texture, position, new Rectangle(0, 64, 64, 64), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                                    if (tiles1[x, y].BlockType == ColourType.Neutral)
                                        spriteBatch.Draw(texture, position, new Rectangle(64, 64, 64, 64), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                                }
                                
                            }
                        }
                    }
                }
            }
        }
        /// Draws each tile in the grid
        private void DrawTiles2(SpriteBatch spriteBatch)
        {
            // For each tile position, Draw the tile if they are not part of sprite and also not out of screen.
            for (int y = 0; y < Height; ++y)
            {
                // Same as DrawTiles1 for tiles2, but the visible band is the lower half of the
                // viewport, since drawTranslate already includes the half-screen shift.
                for (int x = 0; x < Width; ++x)
                {
                    Texture2D texture = tiles2[x, y].Texture;
                    if (texture != null)
                    {
                        Vector2 position = new Vector2(x, y) * Tile.Size / 2;
                        position = position + drawTranslate;
                        if (position.X > -Tile.Width)
                        {
                            if (position.X < mainref.GraphicsDevice.Viewport.Width + Tile.Width && position.Y > mainref.GraphicsDevice.Viewport.Height / 2f - Tile.Height)
                            {
                                if (position.Y < mainref.GraphicsDevice.Viewport.Height + Tile.Height)
                                {
                                    if (tiles2[x, y].BlockType == ColourType.Blue)
                                        spriteBatch.Draw(texture, position, new Rectangle(0, 0, 64, 64), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                                    if (tiles2[x, y].BlockType == ColourType.Red)
                                        spriteBatch.Draw(texture, position, new Rectangle(0, 64, 64, 64), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                                    if (tiles2[x, y].BlockType == ColourType.Neutral)
                                        spriteBatch.Draw(texture, position, new Rectangle(64, 64, 64, 64), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                                }

                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Runs one single-player level: the constructor preloads textures, turns a character map into a
 * grid of half-size tiles plus pools of gems and enemies, and picks backgrounds by level index.
 * Update handles pause input, counts down block and gem explosions, moves both player bodies, gems
 * and enemies, runs collision checks, and stops early while a sign or title card pauses play. The
 * collision queries read the tile grid and the pooled gems; a gem's grid cell decides what it
 * blocks, and its ID decides whether it counts as active through _activeGems. Draw moves the
 * camera and renders the world at 0.75 scale, then the HUD, sign pictures, timer, record table and
 * minimap. Draw also recounts collected crystals every frame into gemCounter2, which OnExitReached
 * reads when it saves results.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Duality {
    /// <summary>
    /// Level for one player. The grid holds two cells per map character in each direction, so most
    /// pixel maths here divides Tile.Width and Tile.Height by two.
    /// </summary>
    internal class _1pLevel : Level {
        private const int EntityLayer = 2;
        private const int PointsPerSecond = 5;
        /// <summary>
        /// Indices into minimapBits. The constructor loads one texture per index, and DrawMinimap
        /// picks among them by a cell's colour and collision.
        /// </summary>
        private const int mmRed = 0;
        private const int mmBlue = 1;
        private const int mmYellow = 2;
        private const int mmGrey = 3;
        private const int mmRed_ = 4;
        private const int mmBlue_ = 5;
        private const int mmBlack = 6;
        private const int mmPurple = 7;
        private const int mmBlacker = 8;

        /// <summary>
        /// Set as the last step of the constructor. Update and Draw return at once until it is
        /// true.
        /// </summary>
        public bool isLoaded;
        public string status = "";
        /// <summary>
        /// Indexed [x, y] in half-tile cells. LoadTiles sizes it to twice the map file's columns
        /// and rows.
        /// </summary>
        public Tile[,] tiles;
        /// <summary>
        /// Makes the first gameplay frame of Update set timeTaken to zero instead of adding to it.
        /// Draw shows the timer only once it is false.
        /// </summary>
        bool firstRun = true;
        /// <summary>
        /// Only slot 0 is filled, with a tiling background texture chosen by level index.
        /// </summary>
        Texture2D[] layers;
        /// <summary>
        /// Value that exit holds before any 'X' is read. LoadExitTile compares exit against it to
        /// reject a second exit, and LoadTiles uses it to require at least one.
        /// </summary>
        static readonly Point InvalidPosition = new Point(-1, -1);
        static object locker = new object();
        /// <summary>
        /// Source of gem IDs. Every gem created in this class takes the current value and then
        /// increments it, so IDs stay distinct within a level even when a pool slot is reused.
        /// </summary>
        int gemCounter;
        /// <summary>
        /// Count of crystals taken. Draw sets it to five minus the crystals still on the map, and
        /// DrawHP and OnExitReached read it.
        /// </summary>
        int gemCounter2;
        /// <summary>
        /// Drives the opening camera pan in Draw. It starts at 0 and counts milliseconds while the
        /// camera rests on its goal. At 1500 the goal switches to the exit, and at 2500 the pan
        /// ends with -1. Update also sets -1 when a pause is dismissed.
        /// </summary>
        int startCamState;
        /// <summary>
        /// Camera point in world pixels. PrevCamPos holds last frame's value, and Draw uses it to
        /// zero the velocity on an axis that did not move.
        /// </summary>
        Vector2 CamPos, PrevCamPos;
        /// <summary>
        /// CamPosVel is recomputed in each Draw from the distance to the camera goal.
        /// </summary>
        Vector2 CamPosVel, CamPosAcc;
        /// <summary>
        /// Grid cell of each of up to nine signs, filled from the map digits 1 to 8. (-1, -1) means
        /// no sign, or a sign already read, so that sign cannot pause play again.
        /// </summary>
        Point[] text1;
        /// <summary>
        /// Sign shown during the current pause. -1 means the level title card.
        /// </summary>
        int thisText1;
        /// <summary>
        /// One sign gem per text1 entry. Draw shows it while that entry is still set.
        /// </summary>
        public Gem[] signtile;
        public Texture2D signImage;
        /// <summary>
        /// Up to five crystals placed by '$' tiles. isGemCollected[k] is true while crystal k is
        /// still on the map, and it turns false when the player touches it.
        /// </summary>
        public Gem[] collectGems;
        public bool[] isGemCollected;
        /// <summary>
        /// While true, Update waits for the A button and Draw freezes animation time and shows a
        /// sign or title. It starts true, so every level opens on its title card.
        /// </summary>
        public bool isTextPause;
        // Map
        private Point exit = InvalidPosition;
        private Random random = new Random(354668);

        /// <summary>
        /// Scratch fields shared by several methods. callPlayerAction and UpdateGems, among others,
        /// loop with i and j, so their values do not survive a call to another method of this
        /// class.
        /// </summary>
        int i, j;
        int xPos, yPos;
        int ID1, ID2;
        Gem gem1, gem2;
        /// <summary>
        /// Elapsed play time for the timer and the record table. Update stops adding to it once it
        /// reaches 600 seconds.
        /// </summary>
        public TimeSpan timeTaken;
        /// <summary>
        /// Edge detector for the A button. It is set when a press has been used and cleared once A
        /// is seen released, so holding A down dismisses at most one pause.
        /// </summary>
        public bool isTogglePress;
        Rectangle hitRect;
        /// <summary>
        /// Current enemy in the UpdateCollision and UpdateExplode loops.
        /// </summary>
        Enemy enemy;
        /// <summary>
        /// Plays the animated background piece that LoadBG marks with the value 1.
        /// </summary>
        public AnimationPlayer BGPlayer;
        
        /// <summary>
        /// The body under control. This is the armour body while controlState is Split_Armour, and
        /// the main player in every other state, including during loading.
        /// </summary>
        public override Player Player {
            get {
                if (controlState == ControlState.Solo || controlState == ControlState.Split_Player) return player;
                else if (controlState == ControlState.Split_Armour) return armour_player; else return player;
            }
        }

        /// <summary>
        /// Only OnGemCollected adds to it, 30 per call.
        /// </summary>
        int score;
        public int Score { get { return score; } }

        /// <summary>
        /// Reads the flag set in OnExitReached. Once it is true, Update skips gameplay and Draw may
        /// show the record table.
        /// </summary>
        public bool ReachedExit { get { return reachedExit; } }

        //Sound Effects
        SoundEffect exitReachedSound;
        SoundEffect explodeSound;

        //Minimap
        Texture2D[] minimapBits;
        /// <summary>
        /// Top-left screen pixel of the minimap, recomputed in Draw each frame.
        /// </summary>
        Vector2 mmTranslate;
        /// <summary>
        /// Minimap span in cells, set to three thirty-seconds of the viewport size with integer
        /// division. With a 1280-pixel-wide viewport: 1280 / 32 * 3 = 120.
        /// </summary>
        int mmBorderX;
        int mmBorderY;
        
        /// <summary>
        /// Static step counter for loadAll, shared by every instance. The constructor resets it to
        /// 0 before calling runLoad.
        /// </summary>
        static int threadJob;

        /// <summary>
        /// Loads one texture per call, chosen by threadJob, then advances the counter. The loaded
        /// objects are not stored here. Step 23 moves straight to 25, the value the next branch
        /// checks. Step 43 sets 44 without loading anything, which ends runLoad's loop.
        /// </summary>
        public void loadAll() {
            if (threadJob == 0) {
                threadJob = 1;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_hitblock");
            } else if (threadJob == 1) {
                threadJob = 2;
                Content.Load<Texture2D>("2p/Sprites/Player/intoblock");
            } else if (threadJob == 2) {
                threadJob = 3;
                Content.Load<Texture2D>("2p/Tiles/mon_round01_block");
            } else if (threadJob == 3) {
                threadJob = 4;
                Content.Load<Texture2D>("2p/Tiles/armourblock");
            } else if (threadJob == 4) {
                threadJob = 5;
                Content.Load<Texture2D>("2p/Tiles/tile_bricksquare_light");
            } else if (threadJob == 5) {
                threadJob = 6;
                Content.Load<Texture2D>("2p/Tiles/tile_bricksquare_heavy");
            } else if (threadJob == 6) {
                threadJob = 7;
                Content.Load<Texture2D>("2p/Sprites/Player/idle_empty");
            } else if (threadJob == 7) {
                threadJob = 8;
                Content.Load<Texture2D>("2p/Sprites/Player/run_empty");
            } else if (threadJob == 8) {
                threadJob = 9;
                Content.Load<Texture2D>("2p/Sprites/Player/jump_empty");
            } else if (threadJob == 9) {
                threadJob = 10;
                Content.Load<Texture2D>("2p/Sprites/Player/idle_full");
            } else if (threadJob == 10) {
                threadJob = 11;
                Content.Load<Texture2D>("2p/Sprites/Player/run_full");
            } else if (threadJob == 11) {
                threadJob = 12;
                Content.Load<Texture2D>("2p/Sprites/Player/jump_full");
            } else if (threadJob == 12) {
                threadJob = 13;
                Content.Load<Texture2D>("2p/Sprites/Player/hitheavystart");
            } else if (threadJob == 13) {
                threadJob = 14;
                Content.Load<Texture2D>("2p/Sprites/Player/hitheavyend");
            } else if (threadJob == 14) {
                threadJob = 15;
                Content.Load<Texture2D>("2p/Sprites/Player/attackstring_empty");
            } else if (threadJob == 15) {
                threadJob = 16;
                Content.Load<Texture2D>("2p/Sprites/Player/attackchargestart_empty");
            } else if (threadJob == 16) {
                threadJob = 17;
                Content.Load<Texture2D>("2p/Sprites/Player/attackchargeend_empty");
            } else if (threadJob == 17) {
                threadJob = 18;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupground");
            } else if (threadJob == 18) {
                threadJob = 19;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupair");
            } else if (threadJob == 19) {
                threadJob = 20;
                Content.Load<Texture2D>("2p/Sprites/Player/throwground");
            } else if (threadJob == 20) {
                // At step 20 it also asks the game to draw a frame partway through the preload.
                mainref.Draw();
                threadJob = 21;
                Content.Load<Texture2D>("2p/Sprites/Player/throwair");
            } else if (threadJob == 21) {
                threadJob = 22;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupground");
            } else if (threadJob == 22) {
                threadJob = 23;
                Content.Load<Texture2D>("2p/Sprites/Player/pickupair");
            } else if (threadJob == 23) {
                threadJob = 25;
                Content.Load<Texture2D>("2p/Sprites/Player/throwground");
            } else if (threadJob == 25) {
                threadJob = 26;
                Content.Load<Texture2D>("2p/Sprites/Player/walldown");
            } else if (threadJob == 26) {
                threadJob = 27;
                Content.Load<Texture2D>("2p/Sprites/Player/wallup");
            } else if (threadJob == 27) {
                threadJob = 28;
                Content.Load<Texture2D>("2p/Sprites/Player/walljump");
            } else if (threadJob == 28) {
                threadJob = 29;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_walk");
            } else if (threadJob == 29) {
                threadJob = 30;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_run");
            } else if (threadJob == 30) {
                threadJob = 31;
                Content.Load<Texture2D>("2p/Sprites/MonsterA/mon_round01_hitstart");
            } else if (threadJob == 31) {
                threadJob = 32;
                Content.Load<Texture2D>("2p/Overlays/Effects/changeorb");
            } else if (threadJob == 32) {
                threadJob = 33;
                Content.Load<Texture2D>("2p/Overlays/Effects/controlorb");
            } else if (threadJob == 33) {
                threadJob = 34;
                Content.Load<Texture2D>("2p/Overlays/Effects/groundjumpdust_15");
            } else if (threadJob == 34) {
                threadJob = 35;
                Content.Load<Texture2D>("2p/Overlays/Effects/groundrundust_11");
            } else if (threadJob == 35) {
                threadJob = 36;
                Content.Load<Texture2D>("2p/Overlays/Effects/walljumpdust_15");
            } else if (threadJob == 36) {
                threadJob = 37;
                Content.Load<Texture2D>("2p/Overlays/Effects/wallrundust_8");
            } else if (threadJob == 37) {
                threadJob = 38;
                Content.Load<Texture2D>("2p/Overlays/Effects/sfx_orb_front");
            } else if (threadJob == 38) {
                threadJob = 39;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_middle");
            } else if (threadJob == 39) {
                threadJob = 40;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack_charge_end");
            } else if (threadJob == 40) {
                threadJob = 41;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack01");
            } else if (threadJob == 41) {
                threadJob = 42;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack02");
            } else if (threadJob == 42) {
                threadJob = 43;
                Content.Load<Texture2D>("2p/Overlays/Effects/attack03");
            } else if (threadJob == 43) {
                threadJob = 44;
            }
        }

        /// <summary>
        /// Calls loadAll until threadJob reaches 44. Starting from 0, that is 43 calls: steps 0 to
        /// 23, then 25 to 43.
        /// </summary>
        public void runLoad() {
            while (threadJob < 44) {
                loadAll();
            }
        }

        /// <summary>
        /// Defaults only. The constructor replaces them from the saved settings before any sign
        /// shows their icons.
        /// </summary>
        public Buttons JumpButton = Buttons.A;
        public Buttons ArmourButton = Buttons.Y;
        public Buttons AttackButton = Buttons.X;
        public Buttons GhostButton = Buttons.X;
        public Buttons ColourButton = Buttons.X;

        /// <summary>
        /// Builds everything before the first Update, in this order: static settings for one
        /// player, pools, health, preload, fonts, button mapping, map, backgrounds, minimap
        /// textures, effects and sounds. mainref.Draw() runs between stages. isLoaded becomes true
        /// only at the end, so an exception thrown from LoadTiles or LoadBG leaves it false.
        /// </summary>
        public _1pLevel(PlatformerGame p_main, IServiceProvider serviceProvider, string path, string path2) : base(p_main, serviceProvider, path) {
            isLoaded = false;
            mainref = p_main;
            Player1Index = mainref.Player1Index;
            Player2Index = mainref.Player2Index;
            // These are static, so they apply to every tile, gem, enemy and animation player until
            // other code sets them again.
            Tile.numPlayer = 1;
            Gem.numPlayer = 1;
            Enemy.numPlayer = 1;
            AnimationPlayer.scale = 2;

            // Restarts loadAll from its first step. The counter is static, and a previous run of
            // runLoad leaves it at 44.
            threadJob = 0;

            // Nine sign slots, while the map digits only reach 8, so text1[8] stays at (-1, -1) in
            // this class.
            text1 = new Point[9];
            signtile = new Gem[9];
            collectGems = new Gem[5];
            // Fixed pools: 200 gem slots tracked by isUsed, and 200 _activeGems entries where -1
            // marks an empty entry. Map items and gameplay spawns take the first free slot; when
            // none is free, the item is not created.
            _gems = new Gem[200];
            _activeGems = new int[200];
            for (int i = 0; i < 200; i++) {
                _gems[i] = new Gem();
                _gems[i].isUsed = false;
                _activeGems[i] = -1;
            }

            // Twenty enemy slots. A map with more enemy tiles than free slots gets no enemy for
            // the extra tiles.
            _enemies = new Enemy[20];
            for (int i = 0; i < 20; i++) {
                _enemies[i] = new Enemy();
                _enemies[i].isUsed = false;
            }
            isGemCollected = new bool[5];
            thisText1 = -1;

            for (int i = 0; i < 9; i++) {
                text1[i].X = -1;
                text1[i].Y = -1;
            }
            for (int i = 0; i < 5; i++) {
                isGemCollected[i] = false;
            }

            // The tutorial uses levelIndex - 1. Level select or NG+ uses maxStage / 5 rounded
            // down. Otherwise it is the current level's group, so levelIndex 12 gives 2.
            if (mainref.gameplayerState == GamePlayerState._1p_tut) {
                unlockLevel = mainref.levelIndex - 1;
            } else if (mainref.gameplayerState == GamePlayerState._1p_sel || mainref.NGPlus) {
                unlockLevel = (int)Math.Floor((float)mainref.maxStage / 5f);
            } else {
                unlockLevel = (int)Math.Floor((float)mainref.levelIndex / 5f);
            }

            // 999 in the tutorial, or when maxLife is not 3. Otherwise 3, 4 or 5 hearts by
            // unlockLevel: below 3, below 5, or higher. Values of 100 or more hide the hearts in
            // DrawHP and skip saving in OnExitReached.
            if (mainref.gameplayerState == GamePlayerState._1p_tut) {
                maxHP = 999;
            } else if (mainref.maxLife == 3) {
                if (unlockLevel < 3) {
                    maxHP = 3;
                } else if (unlockLevel < 5) {
                    maxHP = 4;
                } else {
                    maxHP = 5;
                }
            } else {
                maxHP = 999;
            }
            // Opens on the title card. With isTogglePress true, an A button already held at load
            // must be released before it can dismiss the card.
            isTextPause = true;
            isTogglePress = true;
            // Counts all five crystals as taken until Draw's first recount.
            gemCounter2 = 5;
            content = new ContentManager(serviceProvider, "Content");
            // Twenty minutes. Update clamps a negative value to zero, and a value of zero stops
            // gameplay.
            timeRemaining = TimeSpan.FromMinutes(20.0);
            // Must be Solo before LoadTiles, because its checks read Player, which returns player
            // in this state.
            controlState = ControlState.Solo;
            spriteManager = new SpriteManager(this, 20, 100);
            mainref.Draw();
            // Runs the whole preload on this thread before the constructor goes on.
            runLoad();
            mainref.Draw();
            signFont = Content.Load<SpriteFont>("1p/Fonts/Signfont");
            titleFont = Content.Load<SpriteFont>("1p/Fonts/Titlefont");
            timerFont = Content.Load<SpriteFont>("1p/Fonts/Timerfont");
            buttonBar = Content.Load<Texture2D>("1p/Overlays/optionicons1-5");
            pressA = Content.Load<Texture2D>("Overlays/pressa2continue");

            // Load Settings
            mainref.Draw();

            // Bindings from the save. Draw shows their icons on tutorial and sign pictures.
            AttackButton = SaveClass.GlobalSaveState.Btn_1pAttack;
            JumpButton = SaveClass.GlobalSaveState.Btn_1pJump;

            ArmourButton = SaveClass.GlobalSaveState.Btn_1pArmour;
            GhostButton = SaveClass.GlobalSaveState.Btn_1pGhost;
            ColourButton = SaveClass.GlobalSaveState.Btn_1pColour;

            layers = new Texture2D[3];

            // Tiling background by block of five levels: indices 0-4, 5-9, 10-14, 15-19, 20-24,
            // then 25 and up.
            if (mainref.levelIndex < 5) {
                layers[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge");
            } else if (mainref.levelIndex < 10) {
                layers[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge_2");
            } else if (mainref.levelIndex < 15) {
                layers[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge_3");
            } else if (mainref.levelIndex < 20) {
                layers[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge_4");
            } else if (mainref.levelIndex < 25) {
                layers[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge_5");
            } else {
                layers[0] = Content.Load<Texture2D>("2p/Backgrounds/cave02_posteredge_6");
            }
            mainref.Draw();

            // Order matters. LoadTiles creates player and exit, which the camera setup, the armour
            // body and LoadBG's checks all need.
            LoadTiles(path);
            mainref.Draw();
            LoadBG(path2);
            mainref.Draw();

            CamPos = Player.Position;
            CamPosVel = new Vector2(0, 0);
            CamPosAcc = new Vector2(0, 0);

            //Minimap
            minimapBits = new Texture2D[9];
            // Each slot matches one mm constant. DrawMinimap draws one of these per cell, at
            // 4-pixel steps.
            minimapBits[mmRed] = Content.Load<Texture2D>("2p/Overlays/Minimap/red");
            minimapBits[mmBlue] = Content.Load<Texture2D>("2p/Overlays/Minimap/blue");
            minimapBits[mmYellow] = Content.Load<Texture2D>("2p/Overlays/Minimap/yellow");
            minimapBits[mmGrey] = Content.Load<Texture2D>("2p/Overlays/Minimap/grey");
            minimapBits[mmRed_] = Content.Load<Texture2D>("2p/Overlays/Minimap/red_");
            minimapBits[mmBlue_] = Content.Load<Texture2D>("2p/Overlays/Minimap/blue_");
            minimapBits[mmBlack] = Content.Load<Texture2D>("2p/Overlays/Minimap/black");
            minimapBits[mmBlacker] = Content.Load<Texture2D>("2p/Overlays/Minimap/blacker");
            minimapBits[mmPurple] = Content.Load<Texture2D>("2p/Overlays/Minimap/purple");

            // Background pieces by mode and level block. The tutorial always uses the castle set.
            // Normal play uses one of six sets by levelIndex in blocks of five. NG+ uses the
            // matching '2' variants. BGStatic slot 0 is drawn for map value 2 and slot 1 for value
            // 3.
            BGAnim = new Animation[1];
            BGStatic = new Texture2D[2];
            if (mainref.gameplayerState == GamePlayerState._1p_tut) {
                BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1castle"), .04f, true, 64, 128, 7, 0);
                BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2castle");
                BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2castle");
            } else if (!mainref.NGPlus) {
                if (mainref.levelIndex < 5) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1lab"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2lab");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2lab");
                } else if (mainref.levelIndex < 10) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1yard"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2yard");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2yard");
                } else if (mainref.levelIndex < 15) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1cave"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2cave");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2cave");
                } else if (mainref.levelIndex < 20) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1library"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2library");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2library");
                } else if (mainref.levelIndex < 25) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1forest"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2forest");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2forest");
                } else {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1castle"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2castle");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2castle");
                }
            } else {
                if (mainref.levelIndex < 5) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1lab2"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2lab2");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2lab2");
                } else if (mainref.levelIndex < 10) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1yard2"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2yard2");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2yard2");
                } else if (mainref.levelIndex < 15) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1cave2"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2cave2");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2cave2");
                } else if (mainref.levelIndex < 20) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1library2"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2library2");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2library2");
                } else if (mainref.levelIndex < 25) {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1forest2"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2forest2");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2forest2");
                } else {
                    BGAnim[0] = new Animation(Content.Load<Texture2D>("2p/Backgrounds/2x1castle2"), .04f, true, 64, 128, 7, 0);
                    BGStatic[0] = Content.Load<Texture2D>("2p/Backgrounds/2x2castle2");
                    BGStatic[1] = Content.Load<Texture2D>("2p/Backgrounds/3x2castle2");
                }
            }
            mainref.Draw();

            // Starts the animation that Draw shows for every background cell with value 1.
            BGPlayer.PlayAnimation(BGAnim[0]);
            
            // Overlays, Sounds, Stuff
            completeOverlay = Content.Load<Texture2D>("Overlays/msg_levelcomplete");
            completeOverlay2 = Content.Load<Texture2D>("Overlays/msg_crystalcomplete0");
            highOverlay = Content.Load<Texture2D>("Overlays/msg_newrecord");
            
            //Sprite Setup
            ExplosionID = new int[3];
            // Effect IDs are indexed by the integer value of a ColourType. Only slots 1 and 2 are
            // filled, each with a different last Animation argument.
            ExplosionID[2] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/explode"), .04f, false, 74, 74, 12, 0));
            ExplosionID[1] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/explode"), .04f, false, 74, 74, 12, 1));

            HitSparkID = new int[3];
            HitSparkID[2] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/atackhit"), .04f, false, 50, 50, 5, 0));
            HitSparkID[1] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/atackhit"), .04f, false, 50, 50, 5, 1));

            ColourOrbID = new int[3];
            // The colour orb effects start off-screen at (-100, -100).
            ColourOrbID[2] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), .02f, false, 200, 200, 5, 0),new Vector2(-100,-100));
            ColourOrbID[1] = spriteManager.addSprite(new Animation(Content.Load<Texture2D>("2p/Overlays/Effects/changeorb"), .02f, false, 200, 200, 5, 1),new Vector2(-100,-100));

            mainref.Draw();

            hpBar = Content.Load<Texture2D>("2p/Overlays/hearts");
            gemBar = Content.Load<Texture2D>("2p/Overlays/crystalsmall");

            // Second body for the split mechanic, created at the main player's position once the
            // map has placed it.
            armour_player = new Armour_Player(this, player.position, 1);

            exitReachedSound = Content.Load<SoundEffect>("Sounds/scifi033");
            explodeSound = Content.Load<SoundEffect>("Sounds/superjump");
            mainref.Draw();
            // Final step. Until here, Update and Draw do nothing.
            isLoaded = true;
        }

        
        /// <summary>
        /// Reads the map file, where each character covers a 2x2 block of cells. Every line must
        /// match the first line's length, or an exception names the line that differs. An empty
        /// file makes the first ReadLine return null, so reading its Length throws. Every cell
        /// first gets a passable tile with type -1, so cells between map characters are never null.
        /// Each character is then placed at even coordinates. At the end, a start and an exit must
        /// exist.
        /// </summary>
        private void LoadTiles(string path) {
            int width;
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(path)) {
                string line = reader.ReadLine();
                width = line.Length;
                while (line != null) {
                    lines.Add(line);
                    if (line.Length != width)
                        throw new Exception(String.Format("The length of line {0} is different from all preceeding lines.", lines.Count));
                    line = reader.ReadLine();
                }
            }
            // Example: lines of 40 characters in a 22-line file give an 80 by 44 grid.
            tiles = new Tile[width * 2, lines.Count * 2];
            for (int y = 0; y < Height; ++y)
                for (int x = 0; x < Width; ++x)
                    tiles[x, y] = new Tile(this, TileCollision.Passable, -1);
            for (int y = 0; y < Height; y += 2) {
                for (int x = 0; x < Width; x += 2) {
                    char tileType = lines[y / 2][x / 2];
                    Tile tileb = LoadTile(tileType, x, y);
                    // A tile flagged shiftRight goes into the right-hand cell of its block instead
                    // of the left.
                    if (tileb.shiftRight) {
                        tiles[x + 1, y] = tileb;
                    } else {
                        tiles[x, y] = tileb;
                    }
                }
            }
            // Player returns player here, because controlState is Solo during loading.
            if (Player == null)
                throw new NotSupportedException("A level must have a starting point.");
            if (exit == InvalidPosition)
                throw new NotSupportedException("A level must have an exit.");

            CamPos = Player.Position;
            PrevCamPos = Player.Position;
        }

        /// <summary>
        /// Reads an optional background map with one character per 128-pixel background cell, not
        /// doubled like the tile map. A missing file gives an empty array, so Draw draws no pieces.
        /// The characters '1' to '3' keep their digit and every other character becomes 0. The
        /// line-length rule and the empty-file behaviour are the same as in LoadTiles.
        /// </summary>
        private void LoadBG(string path) {
            if (!File.Exists(path)) {
                bgtiles = new int[0, 0];
                return;
            }
            int width;
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(path)) {
                string line = reader.ReadLine();
                width = line.Length;
                while (line != null) {
                    lines.Add(line);
                    if (line.Length != width)
                        throw new Exception(String.Format("The length of line {0} is different from all preceeding lines.", lines.Count));
                    line = reader.ReadLine();
                }
            }
            bgtiles = new int[width, lines.Count];

            for (int y = 0; y < bgtiles.GetLength(1); ++y)
                for (int x = 0; x < bgtiles.GetLength(0); ++x)
                    bgtiles[x, y] = 0;

            for (int y = 0; y < bgtiles.GetLength(1); ++y) {
                for (int x = 0; x < bgtiles.GetLength(0); ++x) {
                    char tileType = lines[y][x];
                    switch (tileType) {
                        case '1':
                            bgtiles[x, y] = 1;
                            break;
                        case '2':
                            bgtiles[x, y] = 2;
                            break;
                        case '3':
                            bgtiles[x, y] = 3;
                            break;
                        default:
                            bgtiles[x, y] = 0;
                            break;
                    }
                }
            }

            // Reruns LoadTiles' start and exit checks and camera reset with the same results.
            if (Player == null)
                throw new NotSupportedException("A level must have a starting point.");
            if (exit == InvalidPosition)
                throw new NotSupportedException("A level must have an exit.");

            CamPos = Player.Position;
            PrevCamPos = Player.Position;
        }

        /// <summary>
        /// Maps one map character to a tile, and creates gems, enemies, the start and the exit as
        /// side effects. '.' and any character without a case give a passable tile with type -1.
        /// </summary>
        private Tile LoadTile(char tileType, int x, int y) {
            Vector2 position;
            int i;
            switch (tileType) {
                case '.':
                    return new Tile(this, TileCollision.Passable, -1);
                // Digits 1 to 8 put sign n at text1[n - 1] with a type 11 gem. This happens only
                // in the tutorial, or in normal single-player without NG+; elsewhere the cell is
                // just passable.
                case '1':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[0].X = x;
                        text1[0].Y = y;
                        // Item positions are the bottom centre of the 2x2 block: x + 1 half-tiles
                        // across and y + 2 half-tiles down. For x = 4, y = 6, that is 5
                        // half-widths and 8 half-heights.
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[0] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                case '2':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[1].X = x;
                        text1[1].Y = y;
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[1] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                case '3':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[2].X = x;
                        text1[2].Y = y;
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[2] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                case '4':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[3].X = x;
                        text1[3].Y = y;
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[3] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                case '5':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[4].X = x;
                        text1[4].Y = y;
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[4] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                case '6':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[5].X = x;
                        text1[5].Y = y;
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[5] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                case '7':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[6].X = x;
                        text1[6].Y = y;
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[6] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                case '8':
                    if (mainref.gameplayerState == GamePlayerState._1p_tut || (mainref.gameplayerState == GamePlayerState._1p && !mainref.NGPlus)) {
                        text1[7].X = x;
                        text1[7].Y = y;
                        position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                        signtile[7] = new Gem((gemCounter++), this, position, x, y, 11);
                    }
                    return new Tile(this, TileCollision.Passable, -1);
                // Outside the tutorial, each '$' fills the first free of the five crystal slots
                // with a type 13 gem and marks it present. A sixth '$' finds no free slot and adds
                // nothing.
                case '$':
                    if (mainref.gameplayerState != GamePlayerState._1p_tut) {
                        for (i = 0; i < 5; i++) {
                            if (!isGemCollected[i]) {
                                isGemCollected[i] = true;
                                position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
                                collectGems[i] = new Gem((gemCounter++), this, position, x, y, 13);
                                break;
                            }
                        }
                    } return new Tile(this, TileCollision.Passable, -1);
                // Exit
                case 'X':
                    return LoadExitTile(x, y);
                // Red Crystal
                case 'r':
                    return LoadGemTile(x, y, 1);
                // Blue Crystal
                case 'b':
                    return LoadGemTile(x, y, 2);
                // '*' and 'D' both create a death spike.
                case '*':
                    return LoadSpikeTile(x, y, 0);
                // Platform block
                case '-':
                    return LoadTile("Platform", TileCollision.Platform, 0);
                // Small Red enemy
                case 'A':
                    return LoadEnemyTile(x, y, 1, "red", ColourType.Red);
                // Small Blue enemy
                case 'C':
                    return LoadEnemyTile(x, y, 1, "blue", ColourType.Blue);
                //Deathspike
                case 'D':
                    return LoadSpikeTile(x, y, 0);
                //Block B
                case '~':
                    // '~' and ':' share type 0 and differ only in collision.
                    return LoadVarietyTile("BlockB", 2, TileCollision.Platform, 0);
                case ':':
                    return LoadVarietyTile("BlockB", 2, TileCollision.Passable, 0);
                // Player 1 start point
                case 'I':
                    return LoadStartTile(x, y);
                // Normal Wall
                case '#':
                    // Walls pass a tile type: 0 for '#', 3 for '>', 1 for 'R' and 2 for 'B'.
                    return LoadVarietyTile("tile_bricksquare_dark_neutral", 7, TileCollision.Impassable, 0);
                // Normal Wall (flip)
                case '>':
                    return LoadVarietyTile("tile_bricksquare_dark_neutral", 7, TileCollision.Impassable, 3);
                // Red Wall
                case 'R':
                    return LoadVarietyTile("tile_bricksquare_dark_red", 7, TileCollision.Impassable, 1);
                // Blue Wall
                case 'B':
                    return LoadVarietyTile("tile_bricksquare_dark_blue", 7, TileCollision.Impassable, 2);
                // Soft Wall (NG++)
                case '@':
                    // With NG+, both '@' and '^' become death spikes. Otherwise '@' is a type 0
                    // wall and '^' is empty.
                    if (mainref.NGPlus) {
                        return LoadSpikeTile(x, y, 0);
                    } else {
                        return LoadVarietyTile("tile_bricksquare_dark_neutral", 7, TileCollision.Impassable, 0);
                    }
                // Soft Wall (NG++)
                case '^':
                    if (mainref.NGPlus) {
                        return LoadSpikeTile(x, y, 0);
                    } else {
                        return new Tile(this, TileCollision.Passable, -1);
                    }
                // Unknown tile type character
                default:
                    return new Tile(this, TileCollision.Passable, -1);
            }
        }

        /// <summary>
        /// Creates the tile from collision and type alone.
        /// </summary>
        private Tile LoadTile(string name, TileCollision collision, int type) {
            return new Tile(this, collision, type);
        }

        /// <summary>
        /// Forwards to LoadTile with the same collision and type. baseName and variationCount do
        /// not change the result.
        /// </summary>
        private Tile LoadVarietyTile(string baseName, int variationCount, TileCollision collision, int type) {
            return LoadTile(baseName, collision, type);
        }

        /// <summary>
        /// Handles 'I'. Creates the player at the block's bottom centre, with the entrance gem
        /// (type 9) at the same point. A second 'I' throws, because Player is already set.
        /// </summary>
        private Tile LoadStartTile(int x, int y) {
            if (Player != null)
                throw new NotSupportedException("A level may only have one starting point.");
            start = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            player = new Player(this, start, 1);

            Entrance = new Gem((gemCounter++), this, start, x, y, 9);
            return new Tile(this, TileCollision.Passable, -1);
        }

        /// <summary>
        /// Handles 'X'. exit becomes the centre of cell (x, y)'s half-tile bounds, which is the
        /// point Update tests against the player's rectangle. The exit gem (type 10) sits at the
        /// block's bottom centre. A second 'X' throws.
        /// </summary>
        private Tile LoadExitTile(int x, int y) {
            if (exit != InvalidPosition)
                throw new NotSupportedException("A level may only have one exit.");

            Vector2 position = new Vector2((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            exit = GetBounds(x, y).Center;
            Exit = new Gem((gemCounter++), this, position, x, y, 10);
            return LoadTile("Exit", TileCollision.Passable, -1);
        }

        /// <summary>
        /// Places an enemy at the bottom centre of cell (x, y)'s bounds. Type 1 fills the first
        /// free of the 20 enemy slots with a patrolling enemy. With no free slot, or with type 2,
        /// nothing is spawned. The returned cell is always passable.
        /// </summary>
        private Tile LoadEnemyTile(int x, int y, int type, string spriteSet, ColourType colour) {
            Vector2 position = RectangleExtensions.GetBottomCenter(GetBounds(x, y));
            int i;
            switch (type) {
                case 1:
                    for (i = 0; i < 20; i++) {
                        if (!_enemies[i].isUsed) {
                            _enemies[i] = new En_PatrollSmall(this, position, spriteSet, colour);
                            break;
                        }
                    }
                    break;
                case 2:
                    break;
            }

            return new Tile(this, TileCollision.Passable, -1);
        }

        /// <summary>
        /// Puts a gem of the given type in the first free pool slot, at the block's bottom centre.
        /// Returns an Object tile with the same type number.
        /// </summary>
        private Tile LoadGemTile(int x, int y, int type) {
            Point position = new Point((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            for (int i = 0; i < 200; i++) {
                if (!_gems[i].isUsed) {
                    _gems[i] = new Gem((gemCounter++), this, new Vector2(position.X, position.Y), x, y, type);
                    break;
                }
            }
            return new Tile(this, TileCollision.Object, type);
        }

        /// <summary>
        /// Puts a death-spike gem in the first free pool slot and returns a DeathSpike tile with
        /// the given type. Every caller here passes type 0.
        /// </summary>
        private Tile LoadSpikeTile(int x, int y, int type) {
            Point position = new Point((x + 1) * Tile.Width / 2, (y + 2) * Tile.Height / 2);
            for (int i = 0; i < 200; i++) {
                if (!_gems[i].isUsed) {
                    _gems[i] = Gem.DeathSpike((gemCounter++), this, new Vector2(position.X, position.Y), x, y, 3);
                    break;
                }
            }
            return new Tile(this, TileCollision.DeathSpike, type);
        }

        /// <summary>
        /// Reports what blocks an area starting at cell (x, y). Left or right of the grid counts as
        /// Impassable; above or below counts as Passable, so a body can fall out of the map. Active
        /// gems block a 3-wide, 2-tall area around their cell as ActiveObject. Otherwise the method
        /// scans columns x - 1 to x - 1 + width and rows y - 1 to y - 1 + height and returns the
        /// first collision that is not passable. Example: x = 5, y = 8, width = 2, height = 2 scans
        /// columns 4 to 6 and rows 7 to 9.
        /// </summary>
        public override TileCollision GetCollision(int x, int y, int width, int height) {
            if (x <= 0 || x >= Width) return TileCollision.Impassable;
            if (y <= 0 || y >= Height) return TileCollision.Passable;

            for (int g = 0; g < 200; g++) {
                if (_activeGems[g] != -1) {
                    // For each active ID, the pool is searched for the used gem that carries it.
                    for (j = 0; j < 200; j++) {
                        if (_gems[j].isUsed) {
                            gem = _gems[j];
                            if (gem.gemID == _activeGems[g] && x >= gem.gridPos.X - 1 && x <= gem.gridPos.X + 1) {
                                if (y == gem.gridPos.Y || y == gem.gridPos.Y + 1)
                                    return TileCollision.ActiveObject;
                            }
                        }
                    }
                }
            }

            for (int i = x - 1; i <= x - 1 + width; i++) {
                for (int j = y - 1; j <= y - 1 + height; j++) {
                    if (tiles[i, j].Collision != TileCollision.Passable) {
                        return tiles[i, j].Collision;
                    }
                }
            }

            return TileCollision.Passable;
        }
        /// <summary>
        /// Returns the colour in an area. First it checks every used gem, active or not, whose 2x2
        /// block contains (x, y); otherwise it returns the first coloured tile in the same range
        /// that GetCollision scans. Outside the grid, or with nothing coloured, the answer is
        /// ColourType.Null.
        /// </summary>
        public override ColourType GetColourType(int x, int y, int width, int height) {
            if (x <= 0 || x >= Width) return ColourType.Null;
            if (y <= 0 || y >= Height) return ColourType.Null;

            for (int g = 0; g < 200; g++) {
                if (_gems[g].isUsed) {
                    if (x == _gems[g].gridPos.X || x == _gems[g].gridPos.X + 1) {
                        if (y == _gems[g].gridPos.Y || y == _gems[g].gridPos.Y + 1) {
                            return _gems[g].ColourBlock;
                        }
                    }
                }
            }
            for (xPos = x - 1; xPos <= x - 1 + width; xPos++) {
                for (yPos = y - 1; yPos <= y - 1 + height; yPos++) {
                    if (tiles[xPos, yPos].BlockType != ColourType.Null) {
                        return tiles[xPos, yPos].BlockType;
                    }
                }
            }
            return ColourType.Null;
        }
        /// <summary>
        /// Same as GetCollision, except that the active gem with ID pID is ignored, and an active
        /// gem blocks only its own two columns and three rows from its cell down. callPlayerAction
        /// passes an armour gem's ID with y = gridPosY - 2 and height 2, which scans rows gridPosY
        /// - 3 to gridPosY - 1.
        /// </summary>
        public override TileCollision GetCollisionWithoutID(int pID, int x, int y, int width, int height) {
            if (x <= 0 || x >= Width) return TileCollision.Impassable;
            if (y <= 0 || y >= Height) return TileCollision.Passable;

            for (int g = 0; g < 200; g++) {
                if (_activeGems[g] != -1 && _activeGems[g] != pID) {
                    for (j = 0; j < 200; j++) {
                        if (_gems[j].isUsed) {
                            gem = _gems[j];
                            if (gem.gemID == _activeGems[g]) {
                                if (x == gem.gridPos.X || x == gem.gridPos.X + 1) {
                                    if (y >= gem.gridPos.Y && y <= gem.gridPos.Y + 2)
                                        return TileCollision.ActiveObject;
                                }
                            }
                        }
                    }
                }
            }
            for (int i = x - 1; i <= x - 1 + width; i++) {
                for (int j = y - 1; j <= y - 1 + height; j++) {
                    if (tiles[i, j].Collision != TileCollision.Passable) {
                        return tiles[i, j].Collision;
                    }
                }
            }

            return TileCollision.Passable;
        }

        /// <summary>
        /// Collision for a body of colour status. An active gem other than pID whose 2x2 block
        /// contains (x, y) returns Passable if its colour matches status, and ActiveObject if not;
        /// the first such gem decides. A tile blocks only when its colour is not Null and differs
        /// from status. With status Red, a blue wall returns its collision, a red wall is ignored,
        /// and an uncoloured cell never blocks here.
        /// </summary>
        public override TileCollision GetCollisionColour(int pID, int x, int y, ColourType status, int width, int height) {
            if (x <= 0 || x >= Width) return TileCollision.Impassable;
            if (y <= 0 || y >= Height) return TileCollision.Passable;

            for (int g = 0; g < 200; g++) {
                if (_activeGems[g] != -1) {
                    for (j = 0; j < 200; j++) {
                        if (_gems[j].isUsed && _gems[j].gemID == _activeGems[g]) {
                            if (x == _gems[j].gridPos.X || x == _gems[j].gridPos.X + 1) {
                                if (y == _gems[j].gridPos.Y || y == _gems[j].gridPos.Y + 1) {
                                    if (_gems[j].gemID != pID) {
                                        if (_gems[j].ColourBlock != status) {
                                            return TileCollision.ActiveObject;
                                        } else {
                                            return TileCollision.Passable;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (int i = x - 1; i <= x - 1 + width; i++) {
                for (int j = y - 1; j <= y - 1 + height; j++) {
                    if (tiles[i, j].BlockType != ColourType.Null && tiles[i, j].BlockType != status) {
                        return tiles[i, j].Collision;
                    }
                }
            }

            return TileCollision.Passable;
        }
        /// <summary>
        /// Writes one cell only. Callers clear the cell under a gem, with Passable and
        /// ColourType.Null, when the gem is grabbed, swapped or removed.
        /// </summary>
        public override void SetCollision(int x, int y, TileCollision status) {
            tiles[x, y].Collision = status;
        }
        public override void SetColourType(int x, int y, ColourType status) {
            tiles[x, y].BlockType = status;
        }

        /// <summary>
        /// Pixel rectangle of one half-tile cell. Cell (3, 2) starts 3 half-widths right and 2
        /// half-heights down.
        /// </summary>
        public override Rectangle GetBounds(int x, int y) {
            return new Rectangle(x * Tile.Width / 2, y * Tile.Height / 2, Tile.Width / 2, Tile.Height / 2);
        }

        /// <summary>
        /// Width and Height count half-tile cells, twice the size of the map file.
        /// </summary>
        public override int Width {
            get { return tiles.GetLength(0); }
        }

        public override int Height {
            get { return tiles.GetLength(1); }
        }
        
        public TimeSpan TimeTaken {
            get { return timeTaken; }
        }
        /// <summary>
        /// One gameplay step, in this order: pause handling, explosion timers for tiles and then
        /// gems, both bodies, gems, the fall check, enemies, collisions, the exit test and the run
        /// timer. Nothing runs before loading finishes or while the game is inactive.
        /// </summary>
        public override void Update(GameTime gameTime, bool isActive) {
            if (!isLoaded) return;
            if (!isActive) return;
            if (timeRemaining < TimeSpan.Zero) {
                timeRemaining = TimeSpan.Zero;
            }
            // Pause input reads the A button on Player1Index directly, not JumpButton.
            GamePadState _state = GamePad.GetState(Player1Index);
            // While paused, a fresh A press (A down with isTogglePress false) ends the pause. It
            // retires the sign just read by moving it to (-1, -1), snaps the camera to the body
            // and cancels the opening pan. Every other paused frame returns before gameplay;
            // releasing A clears isTogglePress so the next press counts.
            if (isTextPause) {
                if (_state.IsButtonDown(Buttons.A)) {
                    if (!isTogglePress) {
                        isTextPause = false;
                        if (thisText1 != -1) {
                            text1[thisText1].X = -1;
                            text1[thisText1].Y = -1;
                        }
                        CamPos = Player.Position;
                        startCamState = -1;
                        isTogglePress = true;
                    } else return;
                } else {
                    isTogglePress = false;
                    return;
                }
            } else {
                // Outside a pause, the flag is cleared as soon as A is released.
                if (!_state.IsButtonDown(Buttons.A)) {
                    isTogglePress = false;
                }

            }
            // With the player dead or the time at zero, only physics runs, so the body keeps
            // falling. After the exit is reached, nothing updates.
            if (!Player.IsAlive || TimeRemaining == TimeSpan.Zero) {
                Player.ApplyPhysics(gameTime);
            } else if (ReachedExit) {

            } else {
                // Tiles marked toExplode count down, then blast with their own colour. Their timer
                // is then set to 1000 ms as a cooldown, during which UpdateExplode skips them and
                // UpdateCollision will not let an attack mark them. Unmarked timers count down to
                // 0 and stay there.
                for (int i = 0; i < Width; i++) {
                    for (int j = 0; j < Height; j++) {
                        if (tiles[i, j].toExplode) {
                            tiles[i, j].timer -= gameTime.ElapsedGameTime.Milliseconds;
                            if (tiles[i, j].timer <= 0) {
                                UpdateExplode(i, j, tiles[i, j].BlockType);
                                tiles[i, j].timer = 1000;
                                tiles[i, j].toExplode = false;
                            }
                        } else if (tiles[i, j].timer > 0) {
                            tiles[i, j].timer -= gameTime.ElapsedGameTime.Milliseconds;
                            if (tiles[i, j].timer < 0) tiles[i, j].timer = 0;
                        }
                    }
                }
                // Marked gems count down the same way. At zero, the gem's cell is cleared, it
                // blasts with its colour, targetGem is reset and its slot is freed.
                for (int i = 0; i < 200; i++) {
                    if (_gems[i].isUsed) {
                        gem = _gems[i];
                        if (gem.toExplode) {
                            gem.timer -= gameTime.ElapsedGameTime.Milliseconds;
                            if (gem.timer <= 0) {
                                gem.timer = 0;
                                tiles[gem.gridPosX, gem.gridPosY].Collision = TileCollision.Passable;
                                tiles[gem.gridPosX, gem.gridPosY].BlockType = ColourType.Null;
                                UpdateExplode(gem.gridPosX, gem.gridPosY, gem.ColourBlock);
                                targetGem = -1;
                                _gems[i].isUsed = false;
                            }
                        } else if (gem.timer > 0) {
                            gem.timer -= gameTime.ElapsedGameTime.Milliseconds;
                            if (gem.timer < 0) gem.timer = 0;
                        }
                    }
                }
                player.Update(gameTime, controlState);
                armour_player.Update(gameTime, controlState);
                UpdateGems(gameTime);
                Rectangle bounds = Player.BoundingRectangle;
                // The map's pixel height is Height half-tiles. A player whose top edge passes it
                // has fallen out and is killed.
                if (bounds.Top >= Height * Tile.Height / 2) {
                    OnPlayerKilled(null);
                }

                UpdateEnemies(gameTime);

                // Perform further collisions if no early outs.
                if (!UpdateCollision()) {
                    // UpdateCollision returns false when a sign starts a pause, so the exit test
                    // and the timer wait until the pause ends.
                    return;
                }
                // The exit counts only while the player is alive and standing on ground, with the
                // exit point inside the player's rectangle.
                if (Player.IsAlive && Player.IsOnGround) {
                    if (Player.BoundingRectangle.Contains(exit)) {
                        OnExitReached();
                        return;
                    }
                }

                // The first frame that reaches here sets timeTaken to zero. Later frames add
                // elapsed time only while it is under 600 seconds, so it stops just past ten
                // minutes.
                if (firstRun) {
                    firstRun = false;
                    timeTaken = new TimeSpan(0);
                } else {
                    if (timeTaken.TotalSeconds < 600) timeTaken += gameTime.ElapsedGameTime;
                }
            }
        }

        /// <summary>
        /// Applies a split-body action reported by a player object; x and y are the caller's grid
        /// cell and direction is its facing. Armour gems are created and removed in the 200-slot
        /// pool. controlState records which body is live: Solo, Split_Player (the main body moves
        /// and the armour is left as a gem) or Split_Armour (the armour moves and the main body is
        /// left as a gem).
        /// </summary>
        public override void callPlayerAction(PlayerAction value, Vector2 posInfo, int x, int y, bool direction) {
            // ArmourRise leaves a gem at the caller's cell, of kind 5 for a blue player or 6 for a
            // red one, and parks the armour body on it. The park point is gridPosX half-widths
            // plus a quarter tile across, and gridPosY + 2 half-heights down. For any other player
            // colour, only the control state changes.
            if (value == PlayerAction.ArmourRise) {
                controlState = ControlState.Split_Player;
                int i;
                if (player.ColourSelf == ColourType.Blue) {
                    for (i = 0; i < 200; i++) {
                        if (!_gems[i].isUsed) {
                            _gems[i] = new Gem((gemCounter++), this, new Vector2(x * Tile.Width / 2, (y + 1) * Tile.Height / 2), x, y, 5, direction);
                            break;
                        }
                    }
                    armour_player.position = new Vector2((_gems[i].gridPosX) * Tile.Width / 2 + Tile.Width / 4,(_gems[i].gridPosY + 2) * Tile.Height / 2);
                    armour_player.setChangeOrb(player.Position);
                } else if (player.ColourSelf == ColourType.Red) {
                    for (i = 0; i < 200; i++) {
                        if (!_gems[i].isUsed) {
                            _gems[i] = new Gem((gemCounter++), this, new Vector2(x * Tile.Width / 2, (y + 1) * Tile.Height / 2), x, y, 6, direction);
                            break;
                        }
                    }
                    armour_player.position = new Vector2((_gems[i].gridPosX) * Tile.Width / 2 + Tile.Width / 4, (_gems[i].gridPosY + 2) * Tile.Height / 2);
                    armour_player.setChangeOrb(player.Position);
                }
            }
            // ArmourSwapOut switches which body is live. The first armour gem whose two rows above
            // are free becomes the live body, at the gem's spot and with the gem's colour and
            // facing. The same pool slot then takes a new gem for the body just left, one column
            // right of the caller. That gem is of kind 7 or 8 when the main body is left, and 5 or
            // 6 when the armour is left, chosen by colour.
            if (value == PlayerAction.ArmourSwapOut) {
                if (controlState == ControlState.Split_Player) {
                    for (i = 0; i < 200; i++) {
                        if (_gems[i].isUsed && _gems[i].isArmour) {
                            if (GetCollisionWithoutID(_gems[i].gemID, _gems[i].gridPosX, _gems[i].gridPosY - 2, 2, 2) == TileCollision.Passable) {
                                controlState = ControlState.Split_Armour;
                                armour_player.SetActive(new Vector2((_gems[i].gridPosX) * Tile.Width / 2 + Tile.Width / 4, (_gems[i].gridPosY + 2) * Tile.Height / 2));
                                armour_player.ColourSelf = _gems[i].ColourBlock;
                                armour_player.setChangeOrb(player.Position);
                                armour_player.Flip = _gems[i].lastDirection;
                                if (!_gems[i].isFixed) {
                                    SetCollision(_gems[i].gridPosX, _gems[i].gridPosY, TileCollision.Passable);
                                    SetColourType(_gems[i].gridPosX, _gems[i].gridPosY, ColourType.Null);
                                } else {
                                    // Grabbing clears a gem's cell at the same time as it sets
                                    // isFixed, so for a fixed gem only targetGem is reset.
                                    targetGem = -1;
                                }
                                _gems[i].isUsed = false;

                                player.setState(PlayerAction.ArmourSwapOut);
                                if (armour_player.ColourSelf == ColourType.Blue) {
                                    _gems[i] = new Gem((gemCounter++), this, new Vector2((x + 1) * Tile.Width / 2, y * Tile.Height / 2), x + 1, y, 7, direction);
                                } else if (armour_player.ColourSelf == ColourType.Red) {
                                    _gems[i] = new Gem((gemCounter++), this, new Vector2((x + 1) * Tile.Width / 2, y * Tile.Height / 2), x + 1, y, 8, direction);
                                }
                                break;
                            }
                        }
                    }
                } else if (controlState == ControlState.Split_Armour) {
                    for (i = 0; i < 200; i++) {
                        if (_gems[i].isUsed && _gems[i].isArmour) {
                            if (GetCollisionWithoutID(_gems[i].gemID, _gems[i].gridPosX, _gems[i].gridPosY - 2, 2, 2) == TileCollision.Passable) {
                                controlState = ControlState.Split_Player;
                                player.SetActive(new Vector2((_gems[i].gridPosX) * Tile.Width / 2 + Tile.Width / 4, (_gems[i].gridPosY + 2) * Tile.Height / 2));
                                player.ColourSelf = _gems[i].ColourBlock;
                                player.setChangeOrb(armour_player.Position);
                                player.Flip = _gems[i].lastDirection;
                                if (!_gems[i].isFixed) {
                                    SetCollision(_gems[i].gridPosX, _gems[i].gridPosY, TileCollision.Passable);
                                    SetColourType(_gems[i].gridPosX, _gems[i].gridPosY, ColourType.Null);
                                } else {
                                    targetGem = -1;
                                }

                                armour_player.setState(PlayerAction.ArmourSwapOut);
                                if (player.ColourSelf == ColourType.Blue) {
                                    _gems[i] = new Gem((gemCounter++), this, new Vector2((x + 1) * Tile.Width / 2, y * Tile.Height / 2), x + 1, y, 5, direction);
                                } else if (player.ColourSelf == ColourType.Red) {
                                    _gems[i] = new Gem((gemCounter++), this, new Vector2((x + 1) * Tile.Width / 2, y * Tile.Height / 2), x + 1, y, 6, direction);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // ArmourReturn rejoins the bodies. From Split_Armour, the main body jumps to the
            // armour's position and takes its colour and facing. Then the first armour gem is
            // removed and its cell cleared, and control returns to Solo in every case.
            if (value == PlayerAction.ArmourReturn) {
                if (controlState == ControlState.Split_Armour) {
                    player.setChangeOrb(player.Position);
                    player.Position = armour_player.Position;
                    player.setState(PlayerAction.ArmourReturn);
                    player.ColourSelf = armour_player.ColourSelf;
                    player.Flip = armour_player.Flip;
                }
                for (i = 0; i < 200; i++) {
                    if (_gems[i].isUsed && _gems[i].isArmour) {
                        if (controlState == ControlState.Split_Player) player.setChangeOrb(_gems[i].Position);
                        SetCollision(_gems[i].gridPosX, _gems[i].gridPosY, TileCollision.Passable);
                        SetColourType(_gems[i].gridPosX, _gems[i].gridPosY, ColourType.Null);
                        _gems[i].isUsed = false;
                        break;
                    }
                }
                controlState = ControlState.Solo;
                armour_player.setState(PlayerAction.Null);
            }
            // WallDown also ends the split. It moves the main body onto the first armour gem's
            // position and gives it that gem's colour before removing the gem.
            if (value == PlayerAction.WallDown) {
                player.setChangeOrb(armour_player.Position);
                for (i = 0; i < 200; i++) {
                    if (_gems[i].isUsed && _gems[i].isArmour) {
                        player.setChangeOrb(armour_player.Position);
                        player.Position = _gems[i].Position;
                        player.setState(PlayerAction.ArmourReturn);
                        player.ColourSelf = _gems[i].ColourBlock;
                        SetCollision(_gems[i].gridPosX, _gems[i].gridPosY, TileCollision.Passable);
                        SetColourType(_gems[i].gridPosX, _gems[i].gridPosY, ColourType.Null);
                        _gems[i].isUsed = false;
                        break;
                    }
                }

                controlState = ControlState.Solo;
                armour_player.setState(PlayerAction.Null);
            }
        }

        /// <summary>
        /// Checks every used gem. If the player's grab box overlaps it and hitBlock() reports a
        /// grab, the gem becomes the target and its ID goes into the first free _activeGems entry,
        /// so the collision queries treat it as active. The player records the ID, the gem is
        /// marked fixed and unlocked, and its cell is cleared. Every other gem runs its own Update;
        /// a gem grabbed this frame does not. hitBlock() is asked only when the boxes overlap.
        /// </summary>
        private void UpdateGems(GameTime gameTime) {
            for (int i = 0; i < 200; i++) {
                if (_gems[i].isUsed) {
                    gem = _gems[i];
                    hitRect = Player.BoundingRectangle;
                    hitRect.X -= 1;
                    hitRect.Width += 2;
                    
                    if (gem.BoundingRectangle.Intersects(Player.GrabHitBoundingRectangle) && Player.hitBlock()) {
                        targetGem = gem.gemID;

                        for (j = 0; j < 200; j++) {
                            if (_activeGems[j] == -1) {
                                _activeGems[j] = gem.gemID;
                                break;
                            }
                        }
                        Player.grabID = gem.gemID;
                        gem.isFixed = true;
                        gem.isLock = false;
                        gem.toLock = false;
                        SetCollision(gem.gridPosX, gem.gridPosY, TileCollision.Passable);
                        SetColourType(gem.gridPosX, gem.gridPosY, ColourType.Null);
                    } else if (gem.BoundingRectangle.Intersects(Player.BoundingRectangle)) {
                        gem.Update(gameTime);
                    } else {
                        gem.Update(gameTime);
                    }
                }
            }
        }

        /// <summary>
        /// Updates every used enemy, then kills the player if they overlap and onHitBy accepts the
        /// hit. onHitBy is asked only when the rectangles overlap.
        /// </summary>
        private void UpdateEnemies(GameTime gameTime) {
            for (int i = 0; i < 20; i++) {
                if (_enemies[i].isUsed) {
                    _enemies[i].Update(gameTime);

                    if (_enemies[i].BoundingRectangle.Intersects(Player.BoundingRectangle) && player.onHitBy(_enemies[i])) {
                        OnPlayerKilled(_enemies[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Player-driven checks in a fixed order: sign triggers, crystal pickup, charged attacks on
        /// walls, grabs and charged hits on loose gems, then enemies struck or crushed. Returns
        /// false only when a sign starts a pause, which skips the remaining checks for that frame;
        /// otherwise returns true.
        /// </summary>
        private bool UpdateCollision() {
            int i, j, k, h;
            int l, m, attackDirection, sprID, crushSprID;
            Rectangle bounds;
            //Text Signs
            for (h = 0; h < 9; h++) {
                // A sign covers its full 2x2 block. Signs already read sit at cell (-1, -1), which
                // is a rectangle at negative coordinates.
                bounds = new Rectangle(text1[h].X * Tile.Width / 2, text1[h].Y * Tile.Height / 2, Tile.Width, Tile.Height);
                Rectangle playerBounds = Player.BoundingRectangle;
                if (playerBounds.Intersects(bounds)) {
                    thisText1 = h;
                    isTextPause = true;
                    isTogglePress = true;
                    return false;
                }
            }
            // Touching a crystal still on the map clears its flag, and Draw's next recount adds it
            // to gemCounter2.
            for (k = 0; k < 5; k++) {
                if (isGemCollected[k]) {
                    Rectangle playerBounds = Player.BoundingRectangle;
                    if (playerBounds.Intersects(collectGems[k].BoundingRectangle)) {
                        isGemCollected[k] = false;
                    }
                }
            }

            // A charged attack (hitAttack() == 4) marks an impassable wall of the colour opposite
            // the player's for explosion, if its cooldown timer is 0. Since the timer is already
            // 0, Update blasts the wall on the next frame.
            for (i = 0; i < Width; i++) {
                for (j = 0; j < Height; j++) {
                    if (tiles[i, j].Collision == TileCollision.Impassable) {
                        if ((tiles[i, j].BlockType == ColourType.Blue && Player.ColourSelf == ColourType.Red) ||
                            (tiles[i, j].BlockType == ColourType.Red && Player.ColourSelf == ColourType.Blue)) {
                            if (tiles[i, j].timer == 0) {
                                Rectangle blockBounds = GetBounds(i, j);
                                if (blockBounds.Intersects(Player.AttackBoundingRectangle) && Player.hitAttack() == 4) {
                                    tiles[i, j].toExplode = true;
                                    continue;
                                }
                            }
                        }
                    }
                }
            }

            // Loose (unfixed) gems. A grab sets targetGem to the slot index, clears the gem's cell
            // and marks it fixed. A charged hit recolours the gem through onChargeHit with the
            // player's colour and copies the result into its cell. For an armour gem, the player
            // then takes the colour opposite the gem's new colour.
            for (l = 0; l < 200; l++) {
                if (_gems[l].isUsed) {
                    gem = _gems[l];
                    if (!gem.isFixed) {
                        if (gem.BoundingRectangle.Intersects(Player.GrabHitBoundingRectangle)) {
                            if (Player.hitBlock()) {
                                targetGem = l;

                                SetCollision(gem.gridPosX, gem.gridPosY, TileCollision.Passable);
                                SetColourType(gem.gridPosX, gem.gridPosY, ColourType.Null);
                                gem.isFixed = true;
                            }
                        }
                        if (gem.BoundingRectangle.Intersects(Player.AttackBoundingRectangle)) {
                            if (Player.hitAttack() == 4) {
                                gem.onChargeHit(Player.ColourSelf);
                                SetColourType(gem.gridPosX, gem.gridPosY, gem.ColourBlock);
                                if (gem.isArmour) {
                                    if (gem.ColourBlock == ColourType.Blue) {
                                        Player.ColourSelf = ColourType.Red;
                                    } else if (gem.ColourBlock == ColourType.Red) {
                                        Player.ColourSelf = ColourType.Blue;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (m = 0; m < 20; m++) {
                if (_enemies[m].isUsed) {
                    enemy = _enemies[m];

                    //Striking an active enemy
                    if (enemy.BoundingRectangle.Intersects(Player.AttackBoundingRectangle) && Player.hitAttack() != 0) {
                        // Any attack counts here (hitAttack() != 0). attackDirection is 6 when the
                        // player is left of the enemy and 4 otherwise, and the hit spark is
                        // flipped to match.
                        if (Player.Position.X < enemy.Position.X) {
                            attackDirection = 6;
                            spriteManager.addSpriteParticle(HitSparkID[(int)Player.ColourSelf], enemy.Position + new Vector2(0, -Tile.Height), 0);
                        } else {
                            attackDirection = 4;
                            spriteManager.addSpriteParticle(HitSparkID[(int)Player.ColourSelf], enemy.Position + new Vector2(0, -Tile.Height), 1);
                        }
                        // When onHit reports the enemy beaten, a gem of kind 3 (or 4 for a blue
                        // enemy) drops one column right and two rows below the enemy's cell. The
                        // enemy explodes and its slot is freed. A struck enemy skips the crush
                        // test below either way.
                        if (enemy.onHit(Player.hitAttack(), Player.ColourSelf, attackDirection)) {
                            sprID = 3;
                            if (enemy.colour == ColourType.Blue) sprID += 1;
                            for (i = 0; i < 200; i++) {
                                if (!_gems[i].isUsed) {
                                    _gems[i] = new Gem((gemCounter++), this, new Vector2((int)(enemy.gridPos.X + 1) * Tile.Width / 2, (int)(enemy.gridPos.Y + 2) * Tile.Height / 2), (int)(enemy.gridPos.X + 1), (int)(enemy.gridPos.Y + 2), sprID, (enemy.direction == FaceDirection.Right));
                                    break;
                                }
                            }
                            spriteManager.addSpriteParticle(ExplosionID[(int)enemy.colour], new Vector2((enemy.gridPos.X + 0.5f) * Tile.Width / 2, (enemy.gridPos.Y + 1.5f) * Tile.Height / 2));
                            _enemies[m].isUsed = false;
                            explodeSound.Play();
                            continue;
                        }
                        continue;
                    }

                    

                    //Collided into by Gem
                    for (i = 0; i < 200; i++) {
                        if (_gems[i].isUsed) {
                            gem = _gems[i];
                            if (!gem.isFixed) {
                                // Any loose gem overlapping a live enemy crushes it: an explosion,
                                // a sound and a freed slot, with no gem dropped.
                                if (gem.BoundingRectangle.Intersects(enemy.BoundingRectangle)) {
                                    crushSprID = 3;
                                    if (enemy.colour == ColourType.Red) crushSprID++;
                                    if (enemy.direction < 0)
                                        crushSprID += 2;
                                    spriteManager.addSpriteParticle(ExplosionID[(int)enemy.colour], new Vector2((enemy.gridPos.X + 0.5f) * Tile.Width / 2, (enemy.gridPos.Y + 1.5f) * Tile.Height / 2));
                                    _enemies[m].isUsed = false;
                                    explodeSound.Play();
                                    break;
                                }
                            }
                        }
                    }

                }
            }

            return true;
        }

        /// <summary>
        /// Blasts a 5x5 square of cells around (x, y), clipped to columns 1 to Width - 1 and rows 1
        /// to Height - 1, with an explosion effect and a sound. Same-colour impassable tiles and
        /// same-colour gems inside the square are marked to explode 100 ms later, so chains spread
        /// one step per 100 ms; already marked ones are skipped, and so are tiles still on
        /// cooldown. Same-colour enemies standing exactly on a cell of the square take a strength-3
        /// hit.
        /// </summary>
        public void UpdateExplode(int x, int y, ColourType colour) {
            int i, j;
            //Xmin, Ymin, Xmax, Ymax
            int xmin = x - 2;
            int ymin = y - 2;
            int xmax = x + 2;
            int ymax = y + 2;
            // Clipping happens before the corner test, so the corners move with it. For x = 1, the
            // square becomes columns 1 to 3, and its corners then lie in column 1.
            if (xmin <= 0) xmin = 1;
            if (ymin <= 0) ymin = 1;
            if (xmax >= Width) xmax = Width - 1;
            if (ymax >= Height) ymax = Height - 1;

            spriteManager.addSpriteParticle(ExplosionID[(int)colour], new Vector2(x * Tile.Width / 2, y * Tile.Height / 2));
            explodeSound.Play();
            for (i = xmin; i <= xmax; i++) {
                for (j = ymin; j <= ymax; j++) {
                    if (tiles[i, j].Collision == TileCollision.Impassable && tiles[i, j].BlockType == colour && !tiles[i, j].toExplode && tiles[i, j].timer <= 0) {
                        // Skips only cells that lie on both a horizontal and a vertical edge,
                        // which are the four corners. With x = y = 10, the square runs from 8 to
                        // 12; (8, 8) is skipped while (8, 10) is marked.
                        if (i != xmin && i != xmax || j != ymin && j != ymax) {
                            tiles[i, j].timer = 100;
                            tiles[i, j].toExplode = true;
                        }
                    }
                }
            }
            for (int k = 0; k < 200; k++) {
                if (_gems[k].isUsed) {
                    gem = _gems[k];
                    if (gem.ColourBlock == colour) {
                        for (i = xmin; i <= xmax; i++) {
                            for (j = ymin; j <= ymax; j++) {
                                if (gem.gridPosX == i && gem.gridPosY == j && !gem.toExplode) {
                                    if (i != xmin && i != xmax || j != ymin && j != ymax) {
                                        gem.toExplode = true;
                                        gem.timer = 100;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (int k = 0; k < 20; k++) {
                if (_enemies[k].isUsed) {
                    enemy = _enemies[k];
                    if (enemy.colour == colour) {
                        for (i = xmin; i <= xmax; i++) {
                            for (j = ymin; j <= ymax; j++) {
                                if (enemy.gridPos == new Vector2(i, j)) {
                                    // Direction passed to onHit: 4 for an enemy left of the blast
                                    // column, 6 for one right of it, and 0 for one in the same
                                    // column.
                                    if(i<x){
                                        enemy.onHit(3, colour, 4);
                                    } else if(i>x){
                                        enemy.onHit(3, colour, 6);
                                    } else {
                                        enemy.onHit(3, colour, 0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds 30 to score and lets the gem react to being taken.
        /// </summary>
        private void OnGemCollected(Gem gem, Player collectedBy) {
            score += 30;
            gem.OnCollected(collectedBy);
        }

        private void OnPlayerKilled(Enemy killedBy) {
            Player.OnKilled(killedBy);
        }

        /// <summary>
        /// Marks the level done, then saves results, but only outside the tutorial and with maxHP
        /// under 100. Times are stored in hundredths of a second, so 83.47 seconds becomes 8347.
        /// When a save call returns false, the storage device selector is shown with the matching
        /// callback. Full health sets one completion factor (2 with NG+, 0 without) and all five
        /// crystals set another (3 or 1), each with its own overlay. Either condition saves the
        /// completion score and refreshes mainref.completion.
        /// </summary>
        private void OnExitReached() {
            Player.OnReachedExit();
            exitReachedSound.Play();
            reachedExit = true;

            // The tutorial and the 999-health modes save nothing.
            if (mainref.gameplayerState == GamePlayerState._1p_tut || maxHP >= 100) { } else {
                // Save a High score
                if (maxHP < 100 && mainref.gameplayerState != GamePlayerState._1p_tut) {
                    // Saving requires the save system to report a successful start.
                    if (SaveClass.saveState == initState.Success) {
                        if (!SaveClass.GlobalSaveState.SaveLoadHighScore(mainref.levelIndex, (int)(timeTaken.TotalMilliseconds / 10.0))) {
                            Guide.BeginShowStorageDeviceSelector(SaveClass.GlobalSaveState.StorageCompletedCallbackSaveLoadHighScore, SaveClass.GlobalSaveState);
                        }
                        // gemCounter2 was set by the last Draw, so this uses the crystal count
                        // from the previous frame.
                        if (gemCounter2 == 5) { //Crystal Condition
                            if (!SaveClass.GlobalSaveState.SaveLoadGemScore(mainref.levelIndex, (int)(timeTaken.TotalMilliseconds / 10.0))) {
                                Guide.BeginShowStorageDeviceSelector(SaveClass.GlobalSaveState.StorageCompletedCallbackSaveLoadGemScore, SaveClass.GlobalSaveState);
                            }
                        }
                    }
                }
                //"Complete Level" Condition
                if (player.currentHP >= maxHP) {
                    if (mainref.NGPlus) {
                        SaveClass.SetCompletionFactorPositive(mainref.levelIndex, 2);
                        completeOverlay = Content.Load<Texture2D>("Overlays/msg_levelcompletep1");
                    } else {
                        SaveClass.SetCompletionFactorPositive(mainref.levelIndex, 0);
                        completeOverlay = Content.Load<Texture2D>("Overlays/msg_levelcompletep0");
                    }
                } else {
                    completeOverlay = Content.Load<Texture2D>("Overlays/msg_levelcomplete");
                }

                if (gemCounter2 == 5) { //Crystal Condition
                    if (mainref.NGPlus) {
                        SaveClass.SetCompletionFactorPositive(mainref.levelIndex, 3);
                        completeOverlay2 = Content.Load<Texture2D>("Overlays/msg_crystalcomplete1");
                    } else {
                        SaveClass.SetCompletionFactorPositive(mainref.levelIndex, 1);
                        completeOverlay2 = Content.Load<Texture2D>("Overlays/msg_crystalcomplete0");
                    }
                }

                if (player.currentHP >= maxHP || gemCounter2 == 5) {
                    if (SaveClass.saveState == initState.Success) {
                        if (!SaveClass.GlobalSaveState.SaveCompletionScore()) {
                            Guide.BeginShowStorageDeviceSelector(SaveClass.GlobalSaveState.StorageCompletedCallbackSaveCompletition, SaveClass.GlobalSaveState);
                        }
                    }
                    mainref.completion = SaveClass.GetCompletionPercentage();
                }
            }

        }

        //Restart level
        public override void StartNewLife() {
            // Respawn puts both camera points and the current body at the start point set by
            // LoadStartTile.
            CamPos = start;
            PrevCamPos = start;
            Player.Reset(start);
        }

        /// <summary>
        /// Moves the camera, then draws in three batches: the world at 0.75 scale with the camera
        /// offset, the HUD and overlays in screen pixels, and the minimap. It also recounts
        /// crystals into gemCounter2 and advances the opening pan, so it updates state that the
        /// game logic reads.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            if (!isLoaded) return;
            // screenWidth and screenHeight are set to 1.5 times the viewport size.
            screenHeight = (int)(mainref.GraphicsDevice.Viewport.Height * 1.5f);
            screenWidth = (int)(mainref.GraphicsDevice.Viewport.Width * 1.5f);
            screenX = 0;
            screenY = 0;
            Rectangle titleSafeArea = mainref.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 upper = new Vector2(titleSafeArea.X, titleSafeArea.Y);
            Vector2 center = new Vector2(titleSafeArea.X + titleSafeArea.Width / 2.0f, titleSafeArea.Y + titleSafeArea.Height / 2.0f);
            Vector2 upperCenter = new Vector2(titleSafeArea.X + titleSafeArea.Width / 2.0f, titleSafeArea.Y);

            Vector2 goalPos;

            // Camera goal: the exit once startCamState reaches 1500, otherwise the body under
            // control.
            if (startCamState >= 1500) {
                goalPos = new Vector2(exit.X, exit.Y);
            } else {
                goalPos = Player.Position;
            }

            // Both distances are truncated to whole pixels. Their sum, the Manhattan distance,
            // drives both the snap test and the speed.
            long xdist = (long)Math.Abs(CamPos.X - goalPos.X);
            long ydist = (long)Math.Abs(CamPos.Y - goalPos.Y);

            
            Vector2 finPos = CamPos;
            // Within 5 pixels, the camera snaps to the goal, and during the pan the timer
            // advances. The timer ends the pan at 2500 by setting -1.
            if (xdist + ydist < 5) {
                CamPosVel.X = 0;
                CamPosVel.Y = 0;
                CamPos = goalPos;
                if (startCamState >= 0) {
                    startCamState += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (startCamState >= 2500) startCamState = -1;
                }
            } else {
                // The camera moves 3 pixels of Manhattan distance per millisecond, split by
                // direction. With 300 pixels across, 100 down and a 16 ms frame, the step is 36
                // across and 12 down.
                CamPosVel.X = (goalPos.X - CamPos.X) / (xdist + ydist) * gameTime.ElapsedGameTime.Milliseconds * 3;
                CamPosVel.Y = (goalPos.Y - CamPos.Y) / (xdist + ydist) * gameTime.ElapsedGameTime.Milliseconds * 3;

                finPos = CamPos + CamPosVel;
                // The step is taken while at least one axis would stay on the same side of the
                // goal as now. Otherwise the step would reach or pass the goal on both axes, so
                // the camera snaps instead.
                if ((finPos.X > goalPos.X && CamPos.X > goalPos.X) || (finPos.X < goalPos.X && CamPos.X < goalPos.X) ||
                (finPos.Y > goalPos.Y && CamPos.Y > goalPos.Y) || (finPos.Y < goalPos.Y && CamPos.Y < goalPos.Y)) {
                    CamPos += CamPosVel;
                } else {
                    CamPosVel.X = 0;
                    CamPosVel.Y = 0;
                    CamPos = goalPos;
                    if (startCamState >= 0) {
                        startCamState += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (startCamState >= 2500) startCamState = -1;
                    }
                }
            }


            // The view aims at the camera point, raised by the height of the body's rectangle.
            drawTranslate.X = CamPos.X;
            drawTranslate.Y = CamPos.Y - Player.BoundingRectangle.Height;


            if (CamPos.X == PrevCamPos.X)
                CamPosVel.X = 0;
            if (CamPos.Y == PrevCamPos.Y)
                CamPosVel.Y = 0;
            PrevCamPos = CamPos;

            // At 0.75 scale the visible world is the viewport size divided by 0.75, so subtracting
            // viewport / 1.5, which is half of that, centres the point. With a 1280-pixel
            // viewport, a camera X of 2000 gives about 1146.7. Near the left or top edge the value
            // is 0. On the right it stops at the level's pixel width plus three half-tiles, minus
            // 1.5 viewports; at the bottom, plus two half-tiles.
            if (drawTranslate.X > mainref.GraphicsDevice.Viewport.Width / 1.5f) {
                drawTranslate.X -= mainref.GraphicsDevice.Viewport.Width / 1.5f;
                if (drawTranslate.X > Tile.Width / 2.0f * (tiles.GetLength(0) + 3) - mainref.GraphicsDevice.Viewport.Width * 1.5f) {
                    drawTranslate.X = Tile.Width / 2.0f * (tiles.GetLength(0) + 3) - mainref.GraphicsDevice.Viewport.Width * 1.5f;
                }
            } else {
                drawTranslate.X = 0;
            }
            if (drawTranslate.Y > mainref.GraphicsDevice.Viewport.Height / 1.5f) {
                drawTranslate.Y -= mainref.GraphicsDevice.Viewport.Height / 1.5f;
                if (drawTranslate.Y > Tile.Height / 2.0f * (tiles.GetLength(1) + 2) - mainref.GraphicsDevice.Viewport.Height * 1.5f) {
                    drawTranslate.Y = Tile.Height / 2.0f * (tiles.GetLength(1) + 2) - mainref.GraphicsDevice.Viewport.Height * 1.5f;
                }
            } else {
                drawTranslate.Y = 0;
            }
            // Negated so that it can be added to world positions when drawing.
            drawTranslate = -drawTranslate;


            // Scales the whole world pass by 0.75.
            Matrix translateMatrix = Matrix.CreateScale(0.75f, 0.75f, 0.75f);

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, translateMatrix);

            // Outside the tutorial, the tiling background is drawn at 4x scale in a grid that
            // covers the level; the outer counter y steps across and x steps down. Neighbouring
            // copies are mirrored by parity so their edges meet. Odd columns are flipped
            // horizontally and odd rows vertically. Where both are odd, the copy is turned half a
            // circle and its position moved by one full copy.
            Vector2 layerPos = new Vector2(layers[0].Width, layers[0].Height);
            if (mainref.gameplayerState != GamePlayerState._1p_tut) {
                for (int y = 0; layers[0].Width * y * 4 < Tile.Width / 2 * tiles.GetLength(0); ++y) {
                    for (int x = 0; layers[0].Height * x * 4 < Tile.Height / 2 * tiles.GetLength(1); ++x) {
                        layerPos.X = y * layers[0].Width * 4;
                        layerPos.Y = x * layers[0].Height * 4;

                        if (y % 2 == 0 && x % 2 == 0) {
                            //None
                            spriteBatch.Draw(layers[0], layerPos + drawTranslate, null, Color.White, 0.0f, new Vector2(0f, 0f), 4f, SpriteEffects.None, 0.0f);
                        } else if (y % 2 == 1 && x % 2 == 0) {
                            //Vertical
                            spriteBatch.Draw(layers[0], layerPos + drawTranslate, null, Color.White, 0.0f, new Vector2(0f, 0f), 4f, SpriteEffects.FlipHorizontally, 0.0f);
                        } else if (y % 2 == 0 && x % 2 == 1) {
                            //Horizontal
                            spriteBatch.Draw(layers[0], layerPos + drawTranslate, null, Color.White, 0.0f, new Vector2(0f, 0f), 4f, SpriteEffects.FlipVertically, 0.0f);
                        } else {
                            //Rotated
                            spriteBatch.Draw(layers[0], layerPos + drawTranslate + new Vector2(layers[0].Width * 4, layers[0].Height * 4), null, Color.White, MathHelper.Pi, new Vector2(0f, 0f), 4f, SpriteEffects.None, 0.0f);
                        }
                    }
                }
            }

            //Draw BG's
            BGPlayer.Run(gameTime);
            // Background map cells are 128 pixels. Value 1 draws the shared animation, 2 and 3
            // draw the two static pieces at 2x scale, and 0 draws nothing.
            for (int y = 0; y < bgtiles.GetLength(1); ++y) {
                for (int x = 0; x < bgtiles.GetLength(0); ++x) {
                    if (bgtiles[x, y] == 1) {
                        BGPlayer.DrawInstance(spriteBatch, new Vector2(x * 128, y * 128) + drawTranslate);
                    } else if (bgtiles[x, y] == 2) {
                        spriteBatch.Draw(BGStatic[0], new Vector2(x * 128, y * 128) + drawTranslate, null, Color.White, 0.0f, new Vector2(0f, 0f), 2f, SpriteEffects.None, 0.0f);
                    } else if (bgtiles[x, y] == 3) {
                        spriteBatch.Draw(BGStatic[1], new Vector2(x * 128, y * 128) + drawTranslate, null, Color.White, 0.0f, new Vector2(0f, 0f), 2f, SpriteEffects.None, 0.0f);
                    }
                }
            }

            //Draw Level
            if (isTextPause) gameTime = new GameTime(new TimeSpan(), new TimeSpan());
            // During a pause, gameTime is now a zero GameTime, so these draws do not advance
            // animations.
            Entrance.Draw(gameTime, spriteBatch);
            Exit.Draw(gameTime, spriteBatch);
            DrawTiles(spriteBatch);
            // Static step for the Gem class, run once per frame with the possibly frozen time.
            Gem.UpdateStatic(gameTime);
            for (int h = 0; h < 200; h++) {
                if (_gems[h].isUsed) _gems[h].Draw(gameTime, spriteBatch);
            }
            player.Draw(gameTime, spriteBatch);
            armour_player.Draw(gameTime, spriteBatch);
            for (int h = 0; h < 20; h++) {
                if (_enemies[h].isUsed) _enemies[h].Draw(gameTime, spriteBatch);
            }

            spriteManager.Draw(gameTime, spriteBatch, 2);

            //Text Sign
            for (int h = 0; h < 9; h++) {
                // A sign is drawn while its cell is still set; signs already read sit at X = -1.
                if (text1[h].X != -1 && text1[h].X != -1) {
                    signtile[h].Draw(gameTime, spriteBatch);
                }
            }
            // Recount: start from five and subtract each crystal still on the map, so slots never
            // filled by a '$' count as taken. A level with three crystals, one of them picked up,
            // gives 5 - 2 = 3.
            gemCounter2 = 5;
            for (int h = 0; h < 5; h++) {
                if (isGemCollected[h]) {
                    collectGems[h].Draw(gameTime, spriteBatch);
                    gemCounter2--;
                }
            }
            spriteBatch.End();

            // Second batch, without the scale matrix, in screen pixels.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawHP(spriteBatch);

            int signMode = 0;

            // Pause card. Tutorial levels 0 to 5 and normal levels 0, 1, 5, 6, 10, 15 and 20 have
            // sign pictures. signMode 1 shows the picture, 2 adds one button icon from buttonBar,
            // and 3 adds a second. Icons follow the player's bindings, except for the fixed Back
            // and D-pad buttons.
            if (isTextPause) {
                string signText = "";
                if (mainref.gameplayerState == GamePlayerState._1p_tut) {
                    //LEVEL 1 
                    if (mainref.levelIndex == 0) {
                        if (thisText1 == -1) {
                            signText = "HALL OF BEGINNINGS";
                        } else if (thisText1 == 0) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t0-1");

                        } else if (thisText1 == 1) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(Buttons.Back);

                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t0-2");
                        } else if (thisText1 == 2) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(JumpButton);

                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t0-3");
                        } else if (thisText1 == 3) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(AttackButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t0-4");

                        } else if (thisText1 == 4) {
                            signMode = 3;
                            buttonIcon1 = setButtonIcon(Buttons.DPadRight);
                            buttonIcon2 = setButtonIcon(AttackButton);

                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t0-5");
                        } else if (thisText1 == 5) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t0-6");
                        }
                    }
                    //LEVEL 2 
                    if (mainref.levelIndex == 1) {
                        if (thisText1 == -1) {
                            signText = "PASSAGE OF BEGINNINGS";
                        } else if (thisText1 == 0) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t1-1");
                        } else if (thisText1 == 1) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t1-2");
                        } else if (thisText1 == 2) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t1-3");
                        } 
                    }
                    //LEVEL 3 
                    if (mainref.levelIndex == 2) {
                        if (thisText1 == -1) {
                            signText = "HALL OF MOVEMENT";
                        } else if (thisText1 == 0) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(ColourButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t2-1");
                        } else if (thisText1 == 1) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t2-2");
                        } else if (thisText1 == 2) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t2-3");
                        } else if (thisText1 == 3) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(JumpButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t2-4");
                        } else if (thisText1 == 4) {
                            signMode = 3;
                            buttonIcon1 = setButtonIcon(ColourButton);
                            buttonIcon2 = setButtonIcon(JumpButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t2-5");
                        }
                    }
                    //LEVEL 4 
                    if (mainref.levelIndex == 3) {
                        if (thisText1 == -1) {
                            signText = "HALL OF GAUNTLETS";
                        } else if (thisText1 == 0) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(AttackButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t3-1");
                        } else if (thisText1 == 1) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t3-2");
                        } else if (thisText1 == 2) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t3-3");
                        } else if (thisText1 == 3) {
                            signMode = 3;
                            buttonIcon1 = setButtonIcon(Buttons.DPadDown);
                            buttonIcon2 = setButtonIcon(AttackButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t3-4");
                        } else if (thisText1 == 4) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t3-5");
                        } else if (thisText1 == 5) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t3-6");
                        }
                    }
                    //Level 5
                    if (mainref.levelIndex == 4) {
                        if (thisText1 == -1) {
                            signText = "LOCKED ROOM";
                        } else if (thisText1 == 0) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(GhostButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t4-1");
                        } else if (thisText1 == 1) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t4-2");
                        } else if (thisText1 == 2) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t4-3");
                        } else if (thisText1 == 3) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t4-4");
                        }
                    }
                    //LEVEL 6 
                    if (mainref.levelIndex == 5) {
                        if (thisText1 == -1) {
                            signText = "ROOM OF DUALITY";
                        } else if (thisText1 == 0) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(ArmourButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t5-1");
                        } else if (thisText1 == 1) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(ColourButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t5-2");
                        } else if (thisText1 == 2) {
                            signMode = 2;
                            buttonIcon1 = setButtonIcon(ArmourButton);
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t5-3");
                        } else if (thisText1 == 3) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t5-4");
                        } else if (thisText1 == 4) {
                            signMode = 1;
                            signImage = Content.Load<Texture2D>("1p/Overlays/Tutorial/t5-5");
                        }
                    }
                    if (mainref.levelIndex == 6) {
                        if (thisText1 == -1) {
                            signText = "Level 1";
                        } 
                    }
                    if (mainref.levelIndex == 7) {
                        if (thisText1 == -1) {
                            signText = "Level 2";
                        } 
                    }
                    if (mainref.levelIndex == 8) {
                        if (thisText1 == -1) {
                            signText = "Level 3";
                        } 
                    }
                }
                else if (mainref.gameplayerState == GamePlayerState._1p) {
                    if (mainref.levelIndex == 0) {
                        if (thisText1 != -1) {
                            if (thisText1 == 0) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s0-1");
                            } else if (thisText1 == 1) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(Buttons.Back);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s0-2");
                            } else if (thisText1 == 2) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(JumpButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s0-3");
                            } else if (thisText1 == 3) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(AttackButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s0-4");

                            } else if (thisText1 == 4) {
                                signMode = 3;
                                buttonIcon1 = setButtonIcon(Buttons.DPadRight);
                                buttonIcon2 = setButtonIcon(AttackButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s0-5");
                            }
                        }
                    }
                    else if (mainref.levelIndex == 1) {
                        if (thisText1 != -1) {
                            if (thisText1 == 0) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s1-1");
                            } else if (thisText1 == 1) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s1-2");
                            }
                        }
                    }
                    else if (mainref.levelIndex == 5) {
                        if (thisText1 != -1) {
                            if (thisText1 == 0) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(ColourButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s5-1");
                            } else if (thisText1 == 1) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s5-2");
                            } else if (thisText1 == 2) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s5-3");
                            }
                        }
                    }

                    else if (mainref.levelIndex == 6) {
                        if (thisText1 != -1) {
                            if (thisText1 == 0) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s6-1");
                            } else if (thisText1 == 1) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(JumpButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s6-2");
                            } else if (thisText1 == 2) {
                                signMode = 3;
                                buttonIcon1 = setButtonIcon(ColourButton);
                                buttonIcon2 = setButtonIcon(JumpButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s6-3");
                            } else if (thisText1 == 3) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s6-4");
                            }
                        }
                    }
                    else if (mainref.levelIndex == 10) {
                        if (thisText1 != -1) {
                            if (thisText1 == 0) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(AttackButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-1");
                            } else if (thisText1 == 1) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-2");
                            } else if (thisText1 == 2) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-3");
                            } else if (thisText1 == 3) {
                                signMode = 3;
                                buttonIcon1 = setButtonIcon(Buttons.DPadDown);
                                buttonIcon2 = setButtonIcon(AttackButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-4");
                            } else if (thisText1 == 4) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-5");
                            } else if (thisText1 == 5) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-6");
                            } else if (thisText1 == 6) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-7");
                            } else if (thisText1 == 7) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s10-8");
                            }
                        }
                    }
                    else if (mainref.levelIndex == 15) {
                        if (thisText1 != -1) {
                            if (thisText1 == 0) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(GhostButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s15-1");
                            } else if (thisText1 == 1) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s15-2");
                            } else if (thisText1 == 2) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s15-3");
                            } else if (thisText1 == 3) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s15-4");
                            }
                        }
                    }
                    else if (mainref.levelIndex == 20) {
                        if (thisText1 != -1) {
                            if (thisText1 == 0) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(ArmourButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s20-1");
                            } else if (thisText1 == 1) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(ColourButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s20-2");
                            } else if (thisText1 == 2) {
                                signMode = 2;
                                buttonIcon1 = setButtonIcon(ArmourButton);
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s20-3");
                            } else if (thisText1 == 3) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s20-4");
                            } else if (thisText1 == 4) {
                                signMode = 1;
                                signImage = Content.Load<Texture2D>("1p/Overlays/1p/s20-5");
                            }
                        }
                    }
                }

                // Index -1 is the title card. Outside the tutorial it shows the level's group and
                // key, so levelIndex 12 gives "3-3".
                if (thisText1 == -1) {
                    if (mainref.gameplayerState != GamePlayerState._1p_tut) {
                        int levelKey = mainref.levelIndex % 5 + 1;
                        int levelGroup = ((mainref.levelIndex - (mainref.levelIndex % 5)) / 5) + 1;
                        signText = levelGroup + "-" + levelKey;
                    }

                    // Centred horizontally and drawn 200 pixels above the centre of the safe area.
                    FontOrigin = titleFont.MeasureString(signText) / 2;
                    DrawShadowedString(spriteBatch, titleFont, signText, (center - new Vector2(FontOrigin.X, 200)), Color.Yellow);
                } else {
                    // The picture is centred. The first icon sits 120 pixels right and 11 down
                    // from the picture's corner, and the second 92 pixels further right.
                    if (signMode >= 1) {
                        signPos.X = center.X - signImage.Width / 2;
                        signPos.Y = center.Y - signImage.Height / 2;

                        spriteBatch.Draw(signImage, signPos, Color.White);
                        if (signMode >= 2) {
                            signPos.X += 120;
                            signPos.Y += 11;
                            spriteBatch.Draw(buttonBar, signPos, buttonIcon1, Color.White);
                        }
                        if (signMode >= 3) {
                            signPos.X += 92;
                            spriteBatch.Draw(buttonBar, signPos, buttonIcon2, Color.White);
                        }
                    }
                }
            }

            
            if (!firstRun) {
                // Shown as minutes:seconds:hundredths, once the first gameplay frame has started
                // the timer.
                string timeString = timeTaken.Minutes.ToString("00") + ":" + timeTaken.Seconds.ToString("00") + ":" + (timeTaken.Milliseconds / 10).ToString("00");
                Vector2 timeOrigin = timerFont.MeasureString(timeString);

                timeOrigin = new Vector2(-timeOrigin.X / 2.0f, 50);
                DrawShadowedString(spriteBatch, timerFont, timeString, (upperCenter + timeOrigin), Color.Yellow);
            }

            // Record table after the exit, shown when SaveClass reports a high score in a mode
            // that saves.
            if (reachedExit && SaveClass.isHighScore && maxHP < 100 && mainref.gameplayerState != GamePlayerState._1p_tut) {
                spriteBatch.Draw(mainref.blackGrid, new Rectangle(0, 0, mainref.GraphicsDevice.Viewport.Width, mainref.GraphicsDevice.Viewport.Height), new Color(Color.Black, 0.2f));
                spriteBatch.Draw(completeOverlay, new Vector2(center.X - completeOverlay.Width / 2, center.Y - 160), Color.White);
                if (gemCounter2 == 5) {
                    spriteBatch.Draw(completeOverlay2, new Vector2(center.X - completeOverlay2.Width / 2, center.Y - 80), Color.White);
                }
                string prevString = "";
                string postString = "";

                // Loads this level's stored times into SaveClass.tempHighScore before they are
                // read below.
                SaveClass.GlobalSaveState.refreshHighScore(mainref.levelIndex);
                // Stored times are in hundredths of a second; multiplying by 10 gives milliseconds
                // for the TimeSpan.
                TimeSpan recTime1 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[0] * 10);
                TimeSpan recTime2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[1] * 10);
                TimeSpan recTime3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[2] * 10);
                TimeSpan recTime4 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[3] * 10);
                TimeSpan recTime5 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[4] * 10);

                if (gemCounter2 >= 5) {
                    prevString += "Gem Hunt Timings: ";
                } else {
                    prevString += "Speed Run Timings: ";
                }
                FontOrigin = timerFont.MeasureString(prevString) /2;
                postString += " ";
                // The new-record banner shows when this run is no slower than the third stored
                // time.
                if (recTime3 >= timeTaken) {
                    spriteBatch.Draw(highOverlay, new Vector2(center.X - highOverlay.Width / 2, titleSafeArea.Top + titleSafeArea.Y - highOverlay.Height), Color.White);
                }
                // An entry of 60000 is shown as a gray 00:00:00 instead of its time; 60000
                // hundredths is 600 seconds, the same limit Update puts on timeTaken. Real times
                // go in the yellow string. Placeholders go in a second string drawn at the same
                // spot, whose blank lines keep the rows apart.
                if (SaveClass.tempHighScore[0] != 60000) {
                    prevString += "\n" + recTime1.Minutes.ToString("00") + ":" + recTime1.Seconds.ToString("00") + ":" + (recTime1.Milliseconds / 10).ToString("00");
                    postString += "\n ";
                } else {
                    postString += "\n00:00:00";
                }
                if (SaveClass.tempHighScore[1] != 60000) {
                    prevString += "\n" + recTime2.Minutes.ToString("00") + ":" + recTime2.Seconds.ToString("00") + ":" + (recTime2.Milliseconds / 10).ToString("00");
                    postString += "\n ";
                } else {
                    postString += "\n00:00:00";
                }
                if (SaveClass.tempHighScore[2] != 60000) {
                    prevString += "\n" + recTime3.Minutes.ToString("00") + ":" + recTime3.Seconds.ToString("00") + ":" + (recTime3.Milliseconds / 10).ToString("00");
                    postString += "\n ";
                } else {
                    postString += "\n00:00:00";
                }
                DrawShadowedString(spriteBatch, timerFont, prevString, (center - new Vector2(FontOrigin.X, 0)), Color.Yellow);
                DrawShadowedString(spriteBatch, timerFont, postString, (center - new Vector2(FontOrigin.X, 0)), Color.Gray);
            }

            // "Press A" appears during a pause once the pan has ended, or after the exit, but only
            // while the camera is within 5 pixels of the main player.
            if ((isTextPause && startCamState < 0) || reachedExit) {
                xdist = (long)Math.Abs(CamPos.X - player.Position.X);
                ydist = (long)Math.Abs(CamPos.Y - player.Position.Y);
                if (xdist + ydist < 5) {
                    signPos.X = mainref.GraphicsDevice.Viewport.TitleSafeArea.Width - pressA.Width;
                    signPos.Y = mainref.GraphicsDevice.Viewport.TitleSafeArea.Height - pressA.Height;
                    spriteBatch.Draw(pressA, signPos, Color.White);
                }
            }



            spriteBatch.End();

            //MINIMAP
            mmBorderX = mainref.GraphicsDevice.Viewport.Width / 32 * 3;
            mmBorderY = mainref.GraphicsDevice.Viewport.Height / 32 * 3;
            // The minimap box is three sixteenths of the viewport in each direction, with its
            // right edge 16 pixels from the screen's right and its top 16 pixels down. The same
            // box is set as the scissor rectangle, and the minimap is drawn only while play is not
            // paused.
            mmTranslate = new Vector2(mainref.GraphicsDevice.Viewport.Width - mainref.GraphicsDevice.Viewport.Width / 16 * 3 - 16, 16);
            spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(mainref.GraphicsDevice.Viewport.Width - mainref.GraphicsDevice.Viewport.Width / 16 * 3 - 16, 16, mainref.GraphicsDevice.Viewport.Width / 16 * 3, mainref.GraphicsDevice.Viewport.Height / 16 * 3);
            if (!isTextPause) {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                DrawMinimap(spriteBatch);
                spriteBatch.End();   
            }
        }

        /// <summary>
        /// Draws the text in black 2 pixels down and right, then in colour on top.
        /// </summary>
        void DrawShadowedString(SpriteBatch spriteBatch, SpriteFont font, string value, Vector2 position, Color color) {
            spriteBatch.DrawString(font, value, position + new Vector2(2, 2), Color.Black);
            spriteBatch.DrawString(font, value, position, color);
        }

        /// <summary>
        /// Draws every cell that has a texture, skipping cells more than a tile outside the area of
        /// 1.5 viewports. A 64x64 source region is picked by colour (blue at the top left, red
        /// below it, neutral at the bottom right) and drawn at double size; cells with any other
        /// BlockType are not drawn.
        /// </summary>
        void DrawTiles(SpriteBatch spriteBatch) {
            for (int y = 0; y < Height; ++y) {
                for (int x = 0; x < Width; ++x) {
                    Texture2D texture = tiles[x, y].Texture;
                    if (texture != null) {
                        Vector2 position = new Vector2(x, y) * Tile.Size / 2.0f;
                        position += drawTranslate;
                        if (position.X <= -Tile.Width || position.X >= mainref.GraphicsDevice.Viewport.Width * 1.5f + Tile.Width || position.Y <= -Tile.Height || position.Y >= mainref.GraphicsDevice.Viewport.Height * 1.5f + Tile.Height) {
                            continue;
                        }
                        if (tiles[x, y].BlockType == ColourType.Blue) {
                            spriteBatch.Draw(texture, position, new Rectangle(0, 0, 64, 64), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0);
                        }
                        if (tiles[x, y].BlockType == ColourType.Red) {
                            spriteBatch.Draw(texture, position, new Rectangle(0, 64, 64, 64), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0);
                        }
                        if (tiles[x, y].BlockType == ColourType.Neutral) {
                            spriteBatch.Draw(texture, position, new Rectangle(64, 64, 64, 64), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First lays a half-transparent grey backdrop at every second cell position, then draws
        /// one 4-pixel mark per grid cell around the body. The cells start mmBorderX / 4 - 1 to the
        /// left of and mmBorderY / 4 - 1 above the body. With mmBorderX = 120, the body's column
        /// lands 116 pixels in, near the middle of a 240-pixel box.
        /// </summary>
        void DrawMinimap(SpriteBatch spriteBatch) {
            int x, y;
            Vector2 pos = new Vector2(0, 0);
            Color color = new Color(1f, 1f, 1f, 0.5f);
            for (int i = 0; i <= mmBorderY; i += 2) {
                for (int j = 0; j <= mmBorderX; j += 2) {
                    x = Player.GridPosX - mmBorderX / 2 + 1 + j;
                    y = Player.GridPosY - mmBorderY / 2 + 1 + i;
                    pos.X = mmTranslate.X + j * 4;
                    pos.Y = mmTranslate.Y + i * 4;
                    spriteBatch.Draw(minimapBits[mmGrey], pos, color);
                }
            }
            for (int i = -1; i <= mmBorderY; i++) {
                for (int j = -1; j <= mmBorderX; j++) {
                    x = Player.GridPosX - mmBorderX / 4 + 1 + j;
                    y = Player.GridPosY - mmBorderY / 4 + 1 + i;
                    pos.X = mmTranslate.X + j * 4;
                    pos.Y = mmTranslate.Y + i * 4;
                    if (y >= 0 && y < Height && x >= 0 && x < Width) {
                        // Precedence per cell: first the body marker (the cell above the body's
                        // grid position, raised 2 pixels). Then red and blue walls, red and blue
                        // Object cells, neutral spikes, and other neutral cells. Anything else
                        // stays blank.
                        if (x == Player.GridPosX && y == Player.GridPosY - 1) {
                            spriteBatch.Draw(minimapBits[mmPurple], pos + new Vector2(0, -2), color);
                        } else if (tiles[x, y].BlockType == ColourType.Red && tiles[x, y].Collision == TileCollision.Impassable) {
                            spriteBatch.Draw(minimapBits[mmRed], pos, color);
                        } else if (tiles[x, y].BlockType == ColourType.Blue && tiles[x, y].Collision == TileCollision.Impassable) {
                            spriteBatch.Draw(minimapBits[mmBlue], pos, color);
                        } else if (tiles[x, y].BlockType == ColourType.Red && tiles[x, y].Collision == TileCollision.Object) {
                            spriteBatch.Draw(minimapBits[mmRed_], pos, color);
                        } else if (tiles[x, y].BlockType == ColourType.Blue && tiles[x, y].Collision == TileCollision.Object) {
                            spriteBatch.Draw(minimapBits[mmBlue_], pos, color);
                        } else if (tiles[x, y].BlockType == ColourType.Neutral && tiles[x, y].Collision == TileCollision.DeathSpike) {
                            spriteBatch.Draw(minimapBits[mmBlacker], pos, color);
                        } else if (tiles[x, y].BlockType == ColourType.Neutral) {
                            spriteBatch.Draw(minimapBits[mmBlack], pos, color);
                        }
                    }
                }
            }

        }

        //HP
        Texture2D hpBar;
        //Gem
        Texture2D gemBar;
        /// <summary>
        /// Strip of button icons, cut up by setButtonIcon.
        /// </summary>
        Texture2D buttonBar;
        Rectangle buttonIcon1 = new Rectangle();
        Rectangle buttonIcon2 = new Rectangle();
        Texture2D pressA;

        Vector2 signPos;

        Texture2D completeOverlay, completeOverlay2, highOverlay, unlockOverlay;

        SpriteFont signFont;
        SpriteFont titleFont;
        SpriteFont timerFont;

        /// <summary>
        /// Outside the tutorial, draws gemCounter2 crystal icons 30 pixels apart and 60 pixels
        /// down, each cut from its own 25-pixel column of the strip. When maxHP is over 100, the
        /// hearts are skipped. Otherwise it draws currentHP hearts in the row for the player's
        /// colour, then empty hearts up to maxHP, 45 pixels apart.
        /// </summary>
        private void DrawHP(SpriteBatch spriteBatch) {
            Rectangle titleSafeArea = mainref.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 basePos = new Vector2(titleSafeArea.X + 10, titleSafeArea.Y + 10);

            Color uncolored = new Color(1f, 1f, 1f, 0.4f);
            Color colored = new Color(1f, 1f, 1f, 1f);

            if (mainref.gameplayerState == GamePlayerState._1p_tut) return;
            basePos.Y = titleSafeArea.Y + 60;
            for (int i = 0; i < gemCounter2; i++) {
                basePos.X = titleSafeArea.X + 10 + i * 30;
                spriteBatch.Draw(gemBar, basePos, new Rectangle(i * 25, 0, 25, 25), Color.White, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
            }
            if (maxHP > 100) return;
            basePos.Y = titleSafeArea.Y;
            for (int i = 0; i < player.currentHP; i++) {
                basePos.X = titleSafeArea.X + 10 + i * 45;
                if (player.ColourSelf == ColourType.Blue) {
                    spriteBatch.Draw(hpBar, basePos, new Rectangle(0, 0, 40, 40), Color.White, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
                } else if (player.ColourSelf == ColourType.Red) {
                    spriteBatch.Draw(hpBar, basePos, new Rectangle(0, 40, 40, 40), Color.White, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
                }
            }
            for (int i = player.currentHP; i < maxHP; i++) {
                basePos.X = titleSafeArea.X + 10 + i * 45;
                spriteBatch.Draw(hpBar, basePos, new Rectangle(40, 0, 40, 40), Color.White, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Returns the source rectangle in buttonBar for a button. Slot n starts at 64.5 * n,
        /// truncated, so n = 3 (B) starts at 193 and n = 11 (D-pad right) at 709. Back uses a fixed
        /// 1110, and any other button gets an empty rectangle.
        /// </summary>
        Rectangle setButtonIcon(Buttons button) {
            int n = 0;
            if (button == Buttons.X) {
                n = 0;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.Y) {
                n = 1;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.A) {
                n = 2;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.B) {
                n = 3;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.LeftShoulder) {
                n = 4;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.LeftTrigger) {
                n = 5;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.RightShoulder) {
                n = 6;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.RightTrigger) {
                n = 7;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.DPadUp) {
                n = 8;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.DPadDown) {
                n = 9;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.DPadLeft) {
                n = 10;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);
            } else if (button == Buttons.DPadRight) {
                n = 11;
                return new Rectangle((int)(64.5f * n), 0, 64, 29);

            } else if (button == Buttons.Back) {
                return new Rectangle(1110, 0, 64, 29);
            } 
            
            return new Rectangle(0, 0, 0, 0);
        }
    }
}

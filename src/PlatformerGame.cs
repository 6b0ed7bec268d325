/*
 * Runs the game's top-level loop on top of the XNA Game class. A single gameState value decides
 * which screen is active: HandleInput, called first from Update, moves between title, credits,
 * one- and two-player menus, stage-select grids, options, pause and the splash screens between
 * levels, and Update then advances the current level unless a menu is showing. Every level change
 * goes through LoadNext1pLevel or LoadNext2pLevel, which draw a loading frame, find the level file
 * by levelIndex, swap the background music by index band, build the new level and save progress
 * through SaveClass. Draw renders the level when one is visible, and DrawHud then layers the
 * current screen on top. Menus share menuItem and the toggleButton latch so each press acts once,
 * and start-up waits for a pad to join and for the save load to settle before leaving
 * Initialization.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Duality
{
    /// <summary>
    /// Owns every screen, the shared save objects and the single current level. Level objects are
    /// constructed with this instance as their first argument, and fields such as blackGrid,
    /// maxLife and NGPlus are public.
    /// </summary>
    public class PlatformerGame : Game
    {
        // constants
        const int TargetFrameRate = 60;
        /// <summary>
        /// The back buffer is requested at 1280x720. All menu and HUD art is placed as pixel
        /// offsets from the centre of the title-safe area, so the offsets in DrawHud assume this
        /// size.
        /// </summary>
        const int BackBufferWidth = 1280;
        const int BackBufferHeight = 720;
        /// <summary>
        /// Besides Space and Back, this is the button HandleInput treats as "continue" during play.
        /// It is also the only button that advances the Play_After, Play_Before and Play_Before2
        /// splash screens.
        /// </summary>
        const Buttons ContinueButton = Buttons.A;
        const Buttons MenuButton = Buttons.Start;

        /// <summary>
        /// Set by the second-row options of the story submenu and cleared by every other start
        /// option. While true, LoadNext1pLevel saves the story stage offset by 100, so stage 3 is
        /// saved as 103.
        /// </summary>
        public Boolean NGPlus = false;
        // Resources for drawing.
        private GraphicsDeviceManager graphics;
        /// <summary>
        /// One batch is shared by the loading frame in Draw and by DrawHud. Each Begin there is
        /// matched by an End before the method returns, because SpriteBatch rejects a second Begin.
        /// </summary>
        private SpriteBatch spriteBatch;

        // Global content.
        private SpriteFont hudFont;

        /// <summary>
        /// These overlays are loaded once in LoadContent from the main Content manager and kept for
        /// the whole run. Only the splash textures further down use SplashContent.
        /// </summary>
        private Texture2D winOverlay;
        private Texture2D loseOverlay;
        private Texture2D title;
		private Texture2D titletrial;
        /// <summary>
        /// This is the cursor crystal. DrawHud only ever draws its top-left 25x25 cell, through a
        /// source rectangle.
        /// </summary>
        private Texture2D select;
        /// <summary>
        /// Drawn over the second and third rows of the two-player menu while maxStage is below 30,
        /// matching the input code that locks those rows.
        /// </summary>
        private Texture2D selectLock;
        private Texture2D select2;
        /// <summary>
        /// select31 to select34 are highlight boxes for the story submenu cells. select31 is also
        /// reused as the highlight in the next/replay/exit menu.
        /// </summary>
        private Texture2D select31;
        private Texture2D select32;
        private Texture2D select33;
        private Texture2D select34;
        /// <summary>
        /// selectStage frames the highlighted cell of a stage grid, and noStage fills every cell
        /// above maxStage.
        /// </summary>
        private Texture2D selectStage;
        private Texture2D noStage;
        private Texture2D gemStage;
        /// <summary>
        /// These are the pause-menu images, one per highlighted item. DrawHud picks one by menuItem
        /// and draws it last.
        /// </summary>
        private Texture2D menuOverlay0;
        private Texture2D menuOverlay1;
        private Texture2D menuOverlay2;
 
        private Texture2D titleOverlay;

        /// <summary>
        /// Screen backgrounds: 0 is the one-player menu, 1 the two-player menu, 2 the stage grid
        /// (shared by every grid screen, including high scores), and 4 and 5 the story submenu
        /// without and with its second row.
        /// </summary>
        private Texture2D startmenuOverlay0;
        private Texture2D startmenuOverlay1;
        private Texture2D startmenuOverlay2;
        private Texture2D startmenuOverlay3;
        private Texture2D startmenuOverlay4;
        private Texture2D startmenuOverlay5;
        
        /// <summary>
        /// nextreplayexitOverlay is shown when a further stage exists (levelIndex below maxStage).
        /// Otherwise replayexitOverlay is shown.
        /// </summary>
        private Texture2D nextreplayexitOverlay;
        private Texture2D replayexitOverlay;

        /// <summary>
        /// DrawHud stretches this over the whole viewport and tints it black, using alpha to fade
        /// splash screens in and out over the level.
        /// </summary>
        public Texture2D blackGrid;

        /// <summary>
        /// splash1 to splash3 are the three credit screens. splashbefore, splashafter and splashpop
        /// are reloaded per chapter from SplashContent and released when that manager is unloaded
        /// on entering play.
        /// </summary>
        private Texture2D splash1;
        private Texture2D splash2;
        private Texture2D splash3;
        private Texture2D splashbefore;
        private Texture2D splashafter;
        private Texture2D splashpop;

        /// <summary>
        /// Join prompts. The first shows while no pad has joined; the second shows on two-player
        /// screens while only one has.
        /// </summary>
        private Texture2D input1Overlay;
        private Texture2D input2Overlay;
        /// <summary>
        /// A horizontal strip of ten equal frames. Draw shows one frame per loading draw and steps
        /// loadstep through them.
        /// </summary>
        private Texture2D loadOverlay;

        /// <summary>
        /// The profile looked up for Player1Index just before a save or purchase check. It is null
        /// when that pad has no signed-in profile.
        /// </summary>
        private SignedInGamer gamer;
        /// <summary>
        /// Four completion badges. Each unlocked grid cell shows one for every true
        /// GetCompletionFactor flag from 0 to 3, at fixed corners of the cell.
        /// </summary>
        private Texture2D mini_P;
        private Texture2D mini_G;
        private Texture2D mini_P_N;
        private Texture2D mini_G_N;
        /// <summary>
        /// config is the two-player options layout and config2 the one-player one; the choice
        /// depends on PlayerConnected.
        /// </summary>
        private Texture2D config;
        private Texture2D config2;
        private Texture2D configSelect;
        /// <summary>
        /// A horizontal strip of 43x19 button icons. It also holds the fixed action icons and the
        /// two life-setting labels, which DrawHud cuts out with source rectangles.
        /// </summary>
        private Texture2D configButtons;
        /// <summary>
        /// Both are reset to 0 whenever a two-player match starts from one of the two-player grids.
        /// </summary>
        public int p1Score, p2Score;
        /// <summary>
        /// Text from SaveClass.GetCompletionPercentage. It is refreshed after the start-up load and
        /// after every one-player level load, and drawn on the grid screens.
        /// </summary>
        public String completion;

        // Meta-level game state.
        public int levelIndex = -1;
        /// <summary>
        /// The index whose music band is playing. -1 means no band, so the next level load always
        /// starts a song; quitting to the title resets it to -1.
        /// </summary>
        public int lastIndex = -1;
        /// <summary>
        /// The highest stage reached, raised by the level loaders. Grids allow cursor positions up
        /// to the smaller of maxStage and 29. A value of 30 or more unlocks the extra two-player
        /// modes, the alternative life setting and the story submenu's second row.
        /// </summary>
        public int maxStage;
        /// <summary>
        /// The stage last picked or finished. NextAgainMenu uses it to decide whether a next stage
        /// is offered, and its exit option uses it to put the grid cursor back on that stage.
        /// </summary>
        public int selStage;
        /// <summary>
        /// The current story stage. LoadNext1pLevel updates and saves it in the _1p mode, and the
        /// second story option resumes from it.
        /// </summary>
        public int nomStage;
        /// <summary>
        /// The one live level. Every loader disposes the previous one before building its
        /// replacement, and Update and Draw reach it only in states that follow a load.
        /// </summary>
        private Level level;
        /// <summary>
        /// Seeded from the saved hp value and replaced when options are saved or reset.
        /// </summary>
        public int maxLife = 3;
        public int maxLife2 = 3;

        /// <summary>
        /// A millisecond counter whose meaning depends on the state. In credits and the title it is
        /// a countdown or fade-in. In the splash states a positive value is a fade-out and a
        /// negative one a fade-in, with 0 meaning idle.
        /// </summary>
        public int fadeTimer;
        /// <summary>
        /// The countdown in milliseconds before and during the unlock popup on Play_After. -1 means
        /// no popup for this chapter end.
        /// </summary>
        public int poptimer;
        /// <summary>
        /// Holds last frame's continue input so that a level ends or restarts only on the frame the
        /// button goes down.
        /// </summary>
        private Boolean wasContinuePressed;
        /// <summary>
        /// The screen currently shown. Update, HandleInput, Draw and DrawHud all branch on it.
        /// </summary>
        public GameState gameState;
        /// <summary>
        /// The play mode in use (tutorial, story, stage select, or one of the three two-player
        /// modes). It decides which loader runs and where exit menus return.
        /// </summary>
        public GamePlayerState gameplayerState;
        /// <summary>
        /// Chosen by the first connected pad to press A. Every menu reads only this pad.
        /// </summary>
        public PlayerIndex Player1Index;
        /// <summary>
        /// Chosen by the second pad to press A on an options or two-player screen. If Escape is
        /// pressed there instead, it is set equal to Player1Index.
        /// </summary>
        public PlayerIndex Player2Index = PlayerIndex.Two;
        /// <summary>
        /// Counts joined players (0, 1 or 2). Nothing beyond the join step runs while it is 0.
        /// </summary>
        public int PlayerConnected;

        /// <summary>
        /// The cursor for the current screen. On stage grids it is a stage index from 0 to 29, laid
        /// out five per row.
        /// </summary>
        private int menuItem;
        /// <summary>
        /// Player two's cursor on the options screen. It starts at 1 and stays between 1 and 9.
        /// </summary>
        private int menuItem2;
        /// <summary>
        /// An edge latch: a branch acts only while this is false and then sets it. The branch
        /// clears it again only when none of its buttons is held, so holding a button fires once.
        /// </summary>
        private Boolean toggleButton;
        /// <summary>
        /// The same latch for player two's pad on the options screen.
        /// </summary>
        private Boolean toggleButton2;
        /// <summary>
        /// The latch for the Start button, which toggles between play and the pause menu.
        /// </summary>
        private Boolean toggleMenu;
        /// <summary>
        /// True while the options screen waits for player one to press the new button for the
        /// highlighted action; toggleChoose2 does the same for player two.
        /// </summary>
        private Boolean toggleChoose;
        private Boolean toggleChoose2;

        /// <summary>
        /// Set by the level loaders around a load. While true, Draw shows only the loading
        /// animation.
        /// </summary>
        public bool isLoading;

        /// <summary>
        /// Starts as a placeholder and is replaced by SaveClass.GlobalSaveState once the start-up
        /// load settles. It is the object whose save methods and storage callbacks are used
        /// afterwards.
        /// </summary>
        private SaveClass newSaveState;
        /// <summary>
        /// The working copy of options edited on the options screen. It reaches GlobalSaveState
        /// only through getSave on the save item; cancelling rebuilds it from GlobalSaveState.
        /// </summary>
        public SaveFileClass newConfig;

        /// <summary>
        /// Songs load through their own manager, so Unload frees only music and leaves the overlays
        /// in Content loaded.
        /// </summary>
        public ContentManager MusicContent;
        /// <summary>
        /// Splash art gets its own manager for the same reason. It is unloaded and replaced when
        /// play begins after a splash.
        /// </summary>
        public ContentManager SplashContent;

        /// <summary>
        /// Makes the start-up prompts and save-load request run once, on the first frame after a
        /// pad joins with the guide closed.
        /// </summary>
        private Boolean m_firstTime = true;
        /// <summary>
        /// Stays true until start-up finishes, which keeps the save-failure warning in Update from
        /// showing during start-up.
        /// </summary>
        private Boolean savefailcheck = true;
        private IAsyncResult result;
        private object stateobj;
        bool GameSaveRequested;

        /// <summary>
        /// Sets the fixed update step to TicksPerSecond / 60 = 166,666 ticks, about 16.67 ms. The
        /// integer division drops the remainder.
        /// </summary>
        public PlatformerGame()
        {
            // Gamer services must be registered before Guide message boxes, storage selectors and
            // SignedInGamers, all used later, can work.
            Components.Add(new GamerServicesComponent(this));

            graphics = new GraphicsDeviceManager(this);
            // The main manager holds the fonts, overlays and credit art for the whole run.
            Content.RootDirectory = "Content";

            // Set device to 720p.
            graphics.PreferredBackBufferWidth = BackBufferWidth;
            graphics.PreferredBackBufferHeight = BackBufferHeight;
            // Both states start in Initialization. Update stays in its start-up branch until a pad
            // has joined and the save state has settled.
            gameState = GameState.Initialization;
            gameplayerState = GamePlayerState.Initialization;
            // saveState is static on SaveClass, so storage callbacks can change it at any time;
            // Update polls it every frame.
            SaveClass.saveState = initState.Initialization;
            toggleButton = false;
            m_firstTime = true;
            // Both save objects exist before any storage is chosen, so code running before the
            // load settles always has an instance to call.
            newSaveState = new SaveClass("");

            // -1 means no unlock popup is pending.
            poptimer = -1;
            SaveClass.GlobalSaveState = new SaveClass("");
            // Keeps the save-failure warning quiet until start-up completes.
            savefailcheck = true;

            // Both extra managers share the Content root but have their own lifetimes, so
            // unloading one does not touch textures held by the main manager.
            MusicContent = new ContentManager(Services, "Content");
            SplashContent = new ContentManager(Services, "Content");

            // target 60FPS
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / TargetFrameRate);
        }

        /// <summary>
        /// Loads every texture that stays resident, then starts the title music.
        /// </summary>
        protected override void LoadContent()
        {
            // The scissor test is switched on once here. From then on every draw is clipped to
            // GraphicsDevice.ScissorRectangle, which Draw and DrawHud reset to the full viewport
            // before drawing.
            graphics.GraphicsDevice.RasterizerState = new RasterizerState { ScissorTestEnable = true };
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // hudFont is used for the best times and completion text on the grid screens.
            hudFont = Content.Load<SpriteFont>("Fonts/Hud");
            winOverlay = Content.Load<Texture2D>("Overlays/msg_youwin");
            loseOverlay = Content.Load<Texture2D>("Overlays/msg_youlose");
            menuOverlay0 = Content.Load<Texture2D>("Overlays/menu_continue");
            menuOverlay1 = Content.Load<Texture2D>("Overlays/menu_restart");
            menuOverlay2 = Content.Load<Texture2D>("Overlays/menu_exit");
            titleOverlay = Content.Load<Texture2D>("Overlays/titlepic");
            title = Content.Load<Texture2D>("Overlays/titlescreen");
            titletrial = Content.Load<Texture2D>("Overlays/titlescreentrial");
            select = Content.Load<Texture2D>("2p/Overlays/crystalsmall");
            selectLock = Content.Load<Texture2D>("Overlays/modelocked");
            select2 = Content.Load<Texture2D>("Overlays/oneplayermainselect");
            select31 = Content.Load<Texture2D>("Overlays/oneplayerstorysubmenuselect");
            select32 = Content.Load<Texture2D>("Overlays/oneplayerstorysubmenuselect2");
            select33 = Content.Load<Texture2D>("Overlays/oneplayerstorysubmenuselect3");
            select34 = Content.Load<Texture2D>("Overlays/oneplayerstorysubmenuselect4");
            selectStage = Content.Load<Texture2D>("Overlays/oneplayerlevelselectbox");
            noStage = Content.Load<Texture2D>("Overlays/oneplayerlevelselectlocked");

            startmenuOverlay0 = Content.Load<Texture2D>("Overlays/oneplayermainscreen");
            startmenuOverlay1 = Content.Load<Texture2D>("Overlays/twoplayerselectscreen");
            startmenuOverlay2 = Content.Load<Texture2D>("Overlays/oneplayerlevelselect");
            startmenuOverlay3 = Content.Load<Texture2D>("Overlays/highscoremenu");
            startmenuOverlay4 = Content.Load<Texture2D>("Overlays/oneplayerstorysubmenu");
            startmenuOverlay5 = Content.Load<Texture2D>("Overlays/oneplayerstorysubmenuplus");

            config = Content.Load<Texture2D>("Overlays/optionscreen");
            config2 = Content.Load<Texture2D>("Overlays/optionscreen2");
            configSelect = Content.Load<Texture2D>("Overlays/optionselectbox");
            configButtons = Content.Load<Texture2D>("Overlays/optionicons");

            nextreplayexitOverlay = Content.Load<Texture2D>("Overlays/nextlevelmainmenuta");
            replayexitOverlay = Content.Load<Texture2D>("Overlays/mainmenuta");

            blackGrid = Content.Load<Texture2D>("2p/Overlays/Minimap/black");

            splash1 = Content.Load<Texture2D>("Overlays/titlesplash01");
            splash2 = Content.Load<Texture2D>("Overlays/titlesplash02");
            splash3 = Content.Load<Texture2D>("Overlays/Credits");

            input1Overlay = Content.Load<Texture2D>("Overlays/findplayer1");
            input2Overlay = Content.Load<Texture2D>("Overlays/findplayer2");

            loadOverlay = Content.Load<Texture2D>("Overlays/loadingtext");

            mini_P = Content.Load<Texture2D>("Overlays/cperfect0");
            mini_P_N = Content.Load<Texture2D>("Overlays/cperfect1");
            mini_G = Content.Load<Texture2D>("Overlays/cgem0");
            mini_G_N = Content.Load<Texture2D>("Overlays/cgem1");

            // Init looping background music.
            MediaPlayer.IsRepeating = true;
            // Sets music volume to 40% of full.
            MediaPlayer.Volume = 0.4f;
            // The title song comes from MusicContent, so the first MusicContent.Unload at a level
            // change releases it. Later returns to the title load the same song through Content
            // instead.
            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Get_Out_Of_My_Way_alt_mix"));
        }

        /// <summary>
        /// Input is handled before the level update, so a state change made this frame (pause,
        /// quit, a finished level) already decides whether and how the level is updated in the same
        /// frame.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Handle polling for our input and handling high-level input
            HandleInput();
            // After start-up, a save state of Failure triggers one warning box once the guide is
            // free. Setting FailureKnown below stops it from repeating.
            if (gameState != GameState.Initialization && 
                SaveClass.saveState==initState.Failure &&
                !savefailcheck &&
                SaveClass.saveState == initState.Failure &&
                !Guide.IsVisible)
            {
                string message = "No Device Selected/Memory Unit Full";
                string detail = "Settings and progress will not be saved.";
                string[] buttons = new string[] { "Ok" };
                // The box is asynchronous. When it closes, confirmnotice swaps in a fresh
                // SaveClass, reseeds the stage counters and jumps to the credits.
                Guide.BeginShowMessageBox(message, detail, buttons, 0, MessageBoxIcon.Warning, new AsyncCallback(confirmnotice), null);
                SaveClass.saveState = initState.FailureKnown;
            }
            // Start-up runs only after HandleInput has let a pad join (PlayerConnected 1); before
            // that, Update just keeps calling HandleInput.
            if (gameState == GameState.Initialization && PlayerConnected==1) {
                if (m_firstTime == true){
                    // Another guide window cannot open while one is showing, so m_firstTime stays
                    // true and the attempt repeats on a later frame.
                    if (!Guide.IsVisible)
                    {
                        // In trial mode no load is attempted. The notice marks saving as failed,
                        // and dismissing it sends play to the credits through confirmnotice.
                        if (Guide.IsTrialMode){
                            string message = "Save disabled";
                            string detail = "Purchase required for saving.";
                            string[] buttons = new string[] { "Ok" };
                            Guide.BeginShowMessageBox(message, detail, buttons, 0, MessageBoxIcon.Warning, new AsyncCallback(confirmnotice), null);
                            SaveClass.saveState = initState.FailureKnown;
                        }else{
                            // SignedInGamers is indexed by pad, so this looks up the profile on
                            // the pad that joined as player one.
                            gamer = Gamer.SignedInGamers[Player1Index];
                            if (gamer == null){
                                string message = "Save disabled";
                                string detail = "Signed-in account required for saving.\nSettings and progress will not be saved.";
                                string[] buttons = new string[] { "Ok" };
                                Guide.BeginShowMessageBox(message, detail, buttons, 0, MessageBoxIcon.Warning, new AsyncCallback(confirmnotice), null);
                                SaveClass.saveState = initState.FailureKnown;
                            }else{
                                // If LoadSaveState returns false, the storage device selector
                                // opens with newSaveState's load callback. Either way the branch
                                // below then waits for saveState to become Success, Failure or
                                // FailureKnown.
                                if (!newSaveState.LoadSaveState("CrimsonBluesData.sav"))
                                {
                                    Guide.BeginShowStorageDeviceSelector(Player1Index,
                                       newSaveState.StorageCompletedCallbackLoadSave, newSaveState);
                                }
                            }
                        }

                        // Cleared only once the guide was free, so the checks above run exactly
                        // once.
                        m_firstTime = false;
                    }
                    // This return also skips base.Update, so registered components such as the
                    // gamer services component are not updated on this frame.
                    return;
                }
                else{
                    // While saveState is still Initialization, neither branch runs and start-up
                    // keeps waiting on each frame.
                    if (SaveClass.saveState == initState.Success)
                    {
                        // The score and completion calls run before GetCompletionPercentage is
                        // read. After this block, newSaveState is the shared GlobalSaveState.
                        newSaveState.SaveLoadHighScore(0, 0);
                        newSaveState.SaveLoadGemScore(0,0);
                        newSaveState.LoadCompletionScore();
                        completion = SaveClass.GetCompletionPercentage();
                        newSaveState=SaveClass.GlobalSaveState;

                        // The counters are seeded from the saved fields as they are named: Level1p
                        // feeds nomStage, and Level2p feeds both selStage and maxStage.
                        nomStage = SaveClass.GlobalSaveState.Level1p;
                        selStage = SaveClass.GlobalSaveState.Level2p;
                        maxStage = SaveClass.GlobalSaveState.Level2p;
                        maxLife = SaveClass.GlobalSaveState.hp;
                        // newConfig becomes a separate working copy built from the saved state, so
                        // edits on the options screen stay uncommitted until saved.
                        newConfig = SaveClass.SaveFileClass(SaveClass.GlobalSaveState);

                        // 5000 ms is one full credit screen in DrawHud: it fades in over the first
                        // second, holds, and fades out over the last second.
                        fadeTimer = 5000;
                        gameplayerState = GamePlayerState._0p;
                        gameState = GameState.Credits;
                        // Clearing savefailcheck arms the one-time save-failure warning at the top
                        // of Update.
                        savefailcheck = false;
                        SaveClass.saveState = initState.Success;
                    }else if(SaveClass.saveState==initState.Failure || SaveClass.saveState == initState.FailureKnown)
                    {
                        SaveClass.GlobalSaveState = new SaveClass("");
                        newSaveState.SaveLoadHighScore(0, 0);
                        newSaveState.SaveLoadGemScore(0, 0);
                        newSaveState.LoadCompletionScore();
                        completion = SaveClass.GetCompletionPercentage();
                        newSaveState = SaveClass.GlobalSaveState;

                        nomStage = SaveClass.GlobalSaveState.Level1p;
                        selStage = SaveClass.GlobalSaveState.Level2p;
                        maxStage = SaveClass.GlobalSaveState.Level2p;
                        maxLife = SaveClass.GlobalSaveState.hp;
                        newConfig = SaveClass.SaveFileClass(SaveClass.GlobalSaveState);

                        fadeTimer = 5000;
                        gameplayerState = GamePlayerState._0p;
                        gameState = GameState.Credits;
                        savefailcheck = false;
                    }
                }
            }
            else if(gameState!=GameState.StartMenu && gameState != GameState.HighScore 
                && gameState != GameState.Initialization && gameState != GameState.Config
                && gameState != GameState.Credits && gameState != GameState.Credits_2
                && gameState != GameState.Credits_3 && gameState != GameState.Menu1p
                && gameState != GameState.Menu1pNom && gameState != GameState.Menu1pNomSelect
                && gameState != GameState.Menu1pSelect && gameState != GameState.Menu2p
                && gameState != GameState.Menu2pSpdVs && gameState != GameState.Menu1pNomSelect
                && gameState != GameState.Menu2pGemVs && gameState != GameState.Menu2pGemBrk)
            {
                // The pause menu, the next/replay menu and the splash screens sit over a frozen
                // level. They pass false where plain play passes true.
                if (gameState == GameState.Menu || gameState == GameState.NextAgainMenu || gameState == GameState.Play_Before
                    || gameState == GameState.Play_Before2 || gameState == GameState.Play_After) {
                    level.Update(gameTime, false);
                } else {
                    level.Update(gameTime, true);
                }
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// The frame of the ten-frame loading strip to draw next, cycling from 0 to 9.
        /// </summary>
        Int32 loadstep=0;
        /// <summary>
        /// The completion callback shared by every notice box. It discards saved data for a fresh
        /// SaveClass, reseeds the stage counters and options copy from it, moves to the credits and
        /// closes the box.
        /// </summary>
        void confirmnotice(IAsyncResult result)
        {
            SaveClass.GlobalSaveState = new SaveClass("");
            newSaveState = SaveClass.GlobalSaveState;
            nomStage = SaveClass.GlobalSaveState.Level1p;
            selStage = SaveClass.GlobalSaveState.Level2p;
            maxStage = SaveClass.GlobalSaveState.Level2p;
            newConfig = SaveClass.SaveFileClass(SaveClass.GlobalSaveState);

            fadeTimer = 5000;
            gameplayerState = GamePlayerState._0p;
            gameState = GameState.Credits;

            // EndShowMessageBox finishes the asynchronous box that started this callback.
            Guide.EndShowMessageBox(result);
        }
        

        /// <summary>
        /// Public class to store values that we we want to access across multiple AsyncCallback method calls.
        /// </summary>
        public class MyGameState
        {
            public StorageDevice Device;
        }

        GamePadState currentState;
        /// <summary>
        /// Polls the keyboard and pads once per Update and carries out every screen transition.
        /// Each screen branch acts only while toggleButton is clear, sets it when it acts, and
        /// clears it when none of its buttons is held.
        /// </summary>
        private void HandleInput()
        {
            // While system UI is up, the method returns before any latch or wasContinuePressed
            // changes, so every flag keeps the value it had when the guide opened.
            if (Guide.IsVisible){
                return;
            }


            KeyboardState keyboardState = Keyboard.GetState();
            // Before anyone joins, Player1Index still holds its default value. Both pad states are
            // read again after the join checks below.
            GamePadState gamePadState = GamePad.GetState(Player1Index);
            GamePadState p2gamePadState = GamePad.GetState(Player2Index);

            // Back quits only from the title screen, and only while the latch is clear.
            if (gameState == GameState.StartMenu && !toggleButton){
                // With nobody joined yet, Back on any of the four pads quits.
                if (PlayerConnected == 0)
                {
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed ||
                        GamePad.GetState(PlayerIndex.Two).Buttons.Back == ButtonState.Pressed ||
                        GamePad.GetState(PlayerIndex.Three).Buttons.Back == ButtonState.Pressed ||
                        GamePad.GetState(PlayerIndex.Four).Buttons.Back == ButtonState.Pressed)
                    {
                        Exit();
                    }
                }
                else
                {
                    // Once a player has joined, only that pad's Back quits, unless the pad is
                    // disconnected; then any pad's Back does.
                    if (gamePadState.IsConnected)
                    {
                        if (gamePadState.Buttons.Back == ButtonState.Pressed)
                        {
                            Exit();
                        }
                    }
                    else
                    {
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed ||
                            GamePad.GetState(PlayerIndex.Two).Buttons.Back == ButtonState.Pressed ||
                            GamePad.GetState(PlayerIndex.Three).Buttons.Back == ButtonState.Pressed ||
                            GamePad.GetState(PlayerIndex.Four).Buttons.Back == ButtonState.Pressed)
                        {
                            Exit();
                        }
                    }
                }
            }
            // Check current player number
            if (PlayerConnected == 0)
            {
                // Pads are tried in order One to Four. The first connected pad with A down becomes
                // player one. The latch is set so that the same press does not also select a title
                // item.
                if (GamePad.GetState(PlayerIndex.One).IsConnected &&
                    GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed)
                {
                    PlayerConnected = 1;
                    Player1Index = PlayerIndex.One;
                    toggleButton = true;
                }
                else if (GamePad.GetState(PlayerIndex.Two).IsConnected &&
                    GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed)
                {
                    PlayerConnected = 1;
                    Player1Index = PlayerIndex.Two;
                    toggleButton = true;
                }
                else if (GamePad.GetState(PlayerIndex.Three).IsConnected &&
                    GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed)
                {
                    PlayerConnected = 1;
                    Player1Index = PlayerIndex.Three;
                    toggleButton = true;
                }
                else if (GamePad.GetState(PlayerIndex.Four).IsConnected &&
                    GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed)
                {
                    PlayerConnected = 1;
                    Player1Index = PlayerIndex.Four;
                    toggleButton = true;
                }
                else
                {
                    // Until a pad joins, nothing below runs, so no menu input is taken.
                    return;
                }
            }
            // A second player can join only on the options screen and the two-player screens, by
            // pressing A on any connected pad other than player one's.
            if (PlayerConnected == 1 && (gameState == GameState.Config || gameState == GameState.Menu2p ||
                gameState == GameState.Menu2pGemBrk || gameState == GameState.Menu2pSpdCoop ||
                gameState == GameState.Menu2pSpdVs || gameState == GameState.Menu2pGemVs ))
            {
                if (Player1Index != PlayerIndex.One && GamePad.GetState(PlayerIndex.One).IsConnected 
                    && GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed){
                        PlayerConnected = 2;
                        Player2Index = PlayerIndex.One;
                        toggleButton2 = true;
                }else 
                if (Player1Index != PlayerIndex.Two && GamePad.GetState(PlayerIndex.Two).IsConnected
                    && GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed){
                        PlayerConnected = 2;
                        Player2Index = PlayerIndex.Two;
                        toggleButton2 = true;
                } else
                if (Player1Index != PlayerIndex.Three && GamePad.GetState(PlayerIndex.Three).IsConnected
                    && GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed){
                        PlayerConnected = 2;
                        Player2Index = PlayerIndex.Three;
                        toggleButton2 = true;
                } else
                if (Player1Index != PlayerIndex.Four && GamePad.GetState(PlayerIndex.Four).IsConnected
                    && GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed){
                        PlayerConnected = 2;
                        Player2Index = PlayerIndex.Four;
                        toggleButton2 = true;
               }else if (keyboardState.IsKeyDown(Keys.Escape)){
                        PlayerConnected = 2;
                        Player2Index = Player1Index;
                        toggleButton2 = true;
               }
            }

            // The states are read again so that a join made on this frame is reflected in the
            // input handled below.
            if(PlayerConnected>=1){
                gamePadState = GamePad.GetState(Player1Index);
            }
            if(PlayerConnected>=2){
                p2gamePadState = GamePad.GetState(Player2Index);
            }

            //
            // Check for input to trigger the next level (A or Back on the
            // gamepad or the space key on the keyboard)
            //
            Boolean continuePressed =
                keyboardState.IsKeyDown(Keys.Space) ||
                gamePadState.IsButtonDown(ContinueButton) || gamePadState.IsButtonDown(Buttons.Back);


            //
            // Perform the appropriate action to advance the game and
            // to get the player back to playing.
            //
            if (!wasContinuePressed) {
                // Continue acts only on the frame it goes down, and only during Play.
                if (continuePressed && gameState == GameState.Play)
                {
                    // A dead player, or a deliberate Back press, restarts the same level: the
                    // loaders are called with isNext false, so levelIndex does not move.
                    if (!level.Player.IsAlive || gamePadState.IsButtonDown(Buttons.Back))
                    {
                        if (gameplayerState==GamePlayerState._1p_tut || gameplayerState == GamePlayerState._1p || gameplayerState == GamePlayerState._1p_sel)
                        {
                            LoadNext1pLevel(false);
                        } else if (gameplayerState == GamePlayerState._2p_srv || gameplayerState == GamePlayerState._2p_cbv || gameplayerState == GamePlayerState._2p_chv)
                        {
                            LoadNext2pLevel(false);
                        }
                    }
                    else if (level.ReachedExit)
                    {
                        // Tutorial levels advance while levelIndex is below 5. Finishing index 5
                        // returns to the one-player menu and restarts the title song.
                        if (gameplayerState == GamePlayerState._1p_tut)
                        {
                            if (levelIndex < 5)
                            {
                                LoadNext1pLevel();
                                gameState = GameState.Play;
                            } else
                            {
                                // The level music is stopped and MusicContent unloaded before the
                                // title song is loaded from the main manager.
                                MediaPlayer.Stop();
                                MusicContent.Unload();
                                MediaPlayer.Play(Content.Load<Song>("Sounds/Get_Out_Of_My_Way_alt_mix"));
                                gameState = GameState.Menu1p;
                            }
                        }
                        else if (gameplayerState == GamePlayerState._1p)
                        {
                            // levelIndex % 5 == 4 picks the last stage of each block of five (4,
                            // 9, 14 and so on). Those stages end a chapter with the Play_After
                            // splash instead of loading the next level at once.
                            if (levelIndex % 5 == 4) {
                                // The end-of-chapter splash is chosen by block: index 4 picks the
                                // first image, 9 the second, and anything from 25 up the sixth.
                                if (levelIndex < 5){
                                    splashbefore = SplashContent.Load<Texture2D>("Overlays/splash0102");
                                } else if (levelIndex < 10){
                                    splashbefore = SplashContent.Load<Texture2D>("Overlays/splash0202");
                                } else if (levelIndex < 15){
                                    splashbefore = SplashContent.Load<Texture2D>("Overlays/splash0302");
                                } else if (levelIndex < 20){
                                    splashbefore = SplashContent.Load<Texture2D>("Overlays/splash0402");
                                } else if (levelIndex < 25){
                                    splashbefore = SplashContent.Load<Texture2D>("Overlays/splash0502");
                                } else{
                                    splashbefore = SplashContent.Load<Texture2D>("Overlays/splash0602");
                                }
                                // Play_After fades its splash in over 1000 ms. poptimer 2500 holds
                                // the unlock popup back until DrawHud's alpha for it turns
                                // positive, about 1.5 s later.
                                gameState = GameState.Play_After;
                                fadeTimer = 1000;
                                poptimer = 2500;

                                // An unlock popup exists for each chapter end. The last one shows
                                // only while maxStage is still 29, so replaying the final stage
                                // after it was cleared (maxStage 30) shows no popup.
                                if (levelIndex == 4){
                                    splashpop = SplashContent.Load<Texture2D>("Overlays/unlock01");
                                } else if (levelIndex == 9){
                                    splashpop = SplashContent.Load<Texture2D>("Overlays/unlock02");
                                } else if (levelIndex == 14){
                                    splashpop = SplashContent.Load<Texture2D>("Overlays/unlock03");
                                } else if (levelIndex == 19){
                                    splashpop = SplashContent.Load<Texture2D>("Overlays/unlock04");
                                } else if (levelIndex == 24){
                                    splashpop = SplashContent.Load<Texture2D>("Overlays/unlock05");
                                } else if (levelIndex == 29 && maxStage == 29){
                                    splashpop = SplashContent.Load<Texture2D>("Overlays/unlock06");
                                } else{
                                    poptimer = -1;
                                }
                            } else {
                               // Any other story stage loads the next one directly.
                               LoadNext1pLevel();
                            }
                        }
                        else if (gameplayerState == GamePlayerState._1p_sel)
                        {
                            // Stage-select and two-player runs stop at the next/replay/exit menu
                            // instead. selStage records the finished stage, and menuItem 1 starts
                            // the cursor on replay.
                            selStage = levelIndex;
                            menuItem = 1;
                            gameState = GameState.NextAgainMenu;
                        }
                        else if (gameplayerState == GamePlayerState._2p_srv || gameplayerState == GamePlayerState._2p_cbv)
                        {
                            selStage = levelIndex;
                            menuItem = 1;
                            gameState = GameState.NextAgainMenu;
                        }
                        else if (gameplayerState == GamePlayerState._2p_chv)
                        {
                            selStage = levelIndex;
                            menuItem = 1;
                            gameState = GameState.NextAgainMenu;
                        }
                    }
                    // The latch is set so that the same press is not read again by the screen just
                    // entered further down this method.
                    toggleButton = true;
                }
            }

            // next screen pressed
            if (gameState == GameState.Play_After){
                // On Play_After, pressing the continue button moves past the chapter splash.
                if (gamePadState.IsButtonDown(ContinueButton))
                {
                    if (!toggleButton) {
                        toggleButton = true;
                        // levelIndex is advanced here, so the loads below pass isNext false. For
                        // example, finishing stage 9 loads stage 10 with the third chapter's
                        // opening splash.
                        levelIndex++;
                        // The tutorial reaches this branch only through the shared Play_After
                        // state. It just loads the advanced index with no opening splash.
                        if (gameplayerState==GamePlayerState._1p_tut){
                            LoadNext1pLevel(false);
                        } else if (levelIndex < 30){
                            if (levelIndex < 5){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0101");
                            } else if (levelIndex < 10){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0201");
                            } else if (levelIndex < 15){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0301");
                            } else if (levelIndex < 20){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0401");
                            } else if (levelIndex < 25){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0501");
                            } else{
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0601");
                            }
                            // The level is loaded now, behind the splash, so play can start as
                            // soon as the splashes are dismissed.
                            LoadNext1pLevel(false);
                            // -1000 makes DrawHud fade splashafter in over one second.
                            fadeTimer = -1000;
                            gameState = GameState.Play_Before;
                        } else {
                            // Past the last stage, maxStage becomes 30, which unlocks the extras
                            // gated on 30. Progress is saved and the credits roll.
                            maxStage = 30;
                            // If the save returns false, the storage selector opens with the save
                            // callback so the player can pick a device.
                            if (SaveClass.saveState == initState.Success && !newSaveState.SaveLevel1p(29, 30)) {
                                Guide.BeginShowStorageDeviceSelector(
                                   newSaveState.StorageCompletedCallbackSave1p, newSaveState);
                            }
                            fadeTimer = 5000;
                            gameState = GameState.Credits;
                        }
                    }
                }else
                    toggleButton = false;
            }
            // Pressing continue on Play_Before turns the chapter splash into the background and
            // brings in the gameplay hint.
            if (gameState == GameState.Play_Before){
                if (gamePadState.IsButtonDown(ContinueButton))
                {
                    if (!toggleButton) {
                        toggleButton = true;
                        if (levelIndex < 30){
                            // The chapter splash moves to splashbefore, where DrawHud keeps
                            // drawing it behind the hint.
                            splashbefore = splashafter;
                            // Hints use inclusive bounds: indices 0 to 5 pick the first hint, 6 to
                            // 10 the second, and anything above 25 the last.
                            if (levelIndex <= 5){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/hint01");
                            } else if (levelIndex <= 10){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/hint02");
                            } else if (levelIndex <= 15){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/hint03");
                            } else if (levelIndex <= 20){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/hint04");
                            } else if (levelIndex <= 25){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/hint05");
                            } else{
                                splashafter = SplashContent.Load<Texture2D>("Overlays/hint06");
                            }
                            // The hint fades in over one second, and any unlock popup is
                            // cancelled.
                            fadeTimer = -1000;
                            poptimer = -1;
                            gameState = GameState.Play_Before2;
                        }
                    }
                }else
                    toggleButton = false;
            } else if (gameState == GameState.Play_Before2) {
                // Only once the hint has finished fading in (fadeTimer back at 0) does a press
                // start the 1000 ms fade-out. DrawHud switches to Play when that fade-out reaches
                // 0.
                if (gamePadState.IsButtonDown(ContinueButton)){
                    toggleButton = true;
                    if (fadeTimer == 0) {
                        fadeTimer = 1000;
                    }
                }else
                    toggleButton = false;
            }
            else if (gameState == GameState.StartMenu){
                // The title menu has five items, 0 to 4, moved by the D-pad within those bounds.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > 4) {
                            menuItem = 4;
                        }
                        toggleButton = true;
                    }
                }else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                            // Each choice resets menuItem so that the next screen opens on its
                            // first item.
                            switch(menuItem) {
                                case 0:
                                    gameState = GameState.Menu1p;
                                    menuItem = 0;
                                break;

                                case 1:
                                    gameState = GameState.Menu2p;
                                    menuItem = 0;
                                break;

                                case 2:
                                    // The options screen opens with player one on item 0 and
                                    // player two on item 1, with both rebind modes off.
                                    gameState = GameState.Config;
                                    menuItem = 0;
                                    menuItem2 = 1;
                                    toggleChoose = false;
                                    toggleChoose2 = false;
                                break;

                                case 3:
                                    // Item 3 needs the guide free. In trial mode it opens the
                                    // marketplace for a profile that IsSignedInToLive accepts;
                                    // otherwise it asks storage to be chosen again.
                                    if (!Guide.IsVisible)
                                    {
                                        if (Guide.IsTrialMode)
                                        {
                                            gamer = Gamer.SignedInGamers[Player1Index];
                                            // A missing profile or one with IsSignedInToLive false
                                            // gets a notice box instead of the marketplace.
                                            // Closing that box runs confirmnotice.
                                            if (gamer == null || !gamer.IsSignedInToLive)
                                            {
                                                string message2 = "Purchase Error";
                                                string detail2 = "Signed-in Live account required for purchase.";
                                                string[] buttons2 = new string[] { "Ok" };
                                                Guide.BeginShowMessageBox(message2, detail2, buttons2, 0, MessageBoxIcon.Warning, new AsyncCallback(confirmnotice), null);
                                            }
                                            else
                                            {
                                                Guide.ShowMarketplace(Player1Index);
                                            }
                                        }
                                        else
                                        {
                                            gamer = Gamer.SignedInGamers[Player1Index];
                                            if (gamer == null)
                                            {
                                                string message2 = "Save disabled";
                                                string detail2 = "Signed-in account required for saving.\nSettings and progress will not be saved.";
                                                string[] buttons2 = new string[] { "Ok" };
                                                Guide.BeginShowMessageBox(message2, detail2, buttons2, 0, MessageBoxIcon.Warning, new AsyncCallback(confirmnotice), null);
                                            }
                                            else
                                            {
                                                // Resets the shared save state to Initialization,
                                                // points it at the save file and opens the storage
                                                // selector with the load callback.
                                                SaveClass.saveState = initState.Initialization;
                                                SaveClass.GlobalSaveState.FileLocation = "CrimsonBluesData.sav";
                                                Guide.BeginShowStorageDeviceSelector(Player1Index,
                                                newSaveState.StorageCompletedCallbackLoadSave, newSaveState);
                                            }
                                        }
                                    }    
                                    // The title stays on screen while the guide UI is up.
                                    gameState = GameState.StartMenu;
                                break;
                                case 4:
                                    // Item 4 plays the credits from the first screen, for a fresh
                                    // 5000 ms.
                                    fadeTimer = 5000;
                                    gameState = GameState.Credits;
                                    menuItem = 0;
                                    break;
                            }
                        toggleButton = true;
                    } 
                }else if (!gamePadState.IsButtonDown(Buttons.Back))
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Menu1p)
            {
                // The one-player menu has three items: tutorial, story submenu and stage select.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > 2) {
                            menuItem = 2;
                        }
                        toggleButton = true;
                    }
                }else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                            switch(menuItem) {
                                case 0: //tut
                                    // The tutorial always starts at index 0 and reloads that index
                                    // without advancing.
                                    gameplayerState = GamePlayerState._1p_tut;
                                    levelIndex = 0;
                                    LoadNext1pLevel(false);
                                    gameState = GameState.Play;
                                    menuItem = 0;
                                    NGPlus = false;
                                break;

                                case 1: //story
                                    gameState = GameState.Menu1pNom;
                                    menuItem = 0;
                                    NGPlus = false;
                                break;

                                case 2: //select
                                    // The stage grid opens with selStage set to the highest
                                    // unlocked stage. The cursor itself is reset to 0 here.
                                    selStage = maxStage;
                                    gameState = GameState.Menu1pSelect;
                                    menuItem = 0;
                                    NGPlus = false;
                                    break;
                            }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    // B or Back returns to the title with the latch set, so the title's Back quit
                    // does not fire from the same press.
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.StartMenu;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Menu1pNom)
            {
                // The story submenu is a small grid: 0, 1 and 2 on the top row, with 3 and 4
                // below, shown once maxStage reaches 30. Left steps back one cell, so 4 goes to 3
                // and 3 goes up to 2.
                if (gamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    if (!toggleButton) {
                        switch(menuItem) 
                        {
                            case 0:
                                menuItem = 0;
                                break;
                            case 1:
                                menuItem = 0;
                                break;
                            case 2:
                                menuItem = 1;
                                break;
                            case 3:
                                menuItem = 2;
                                break;
                            case 4:
                                menuItem = 3;
                                break;
                            default:
                                menuItem = 0;
                                break;
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    // Up sends every cell on the top row, and cell 3, to 0; cell 4 goes to 2.
                    if (!toggleButton) {
                        switch(menuItem) { 
                            case 0:
                                menuItem = 0;
                                break;
                            case 1:
                                menuItem = 0;
                                break;
                            case 2:
                                menuItem = 0;
                                break;
                            case 3:
                                menuItem = 0;
                                break;
                            case 4:
                                menuItem = 2;
                                break;
                            default:
                                menuItem = 0;
                                break;
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (!toggleButton) {
                        // With fewer than 30 stages cleared, only cells 0 to 2 exist: Right goes
                        // 0→1→2 and anything else lands on 2. Otherwise Right walks 0→1→2→3→4.
                        if (maxStage < 30){
                            switch(menuItem) { 
                                case 0:
                                    menuItem = 1;
                                    break;
                                case 1:
                                    menuItem = 2;
                                    break;
                                case 2:
                                    menuItem = 2;
                                    break;
                                case 3:
                                    menuItem = 2;
                                    break;
                                case 4:
                                    menuItem = 2;
                                    break;
                                default:
                                    menuItem = 2;
                                    break;
                            }
                        } else {
                            switch(menuItem) { 
                                case 0:
                                    menuItem = 1;
                                    break;
                                case 1:
                                    menuItem = 2;
                                    break;
                                case 2:
                                    menuItem = 3;
                                    break;
                                case 3:
                                    menuItem = 4;
                                    break;
                                case 4:
                                    menuItem = 4;
                                    break;
                                default:
                                    menuItem = 4;
                                    break;
                            }
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        // Down lands on 2 while the second row is hidden. Once it is shown, 0 and
                        // 1 drop to 3, and 2 or beyond to 4.
                        if (maxStage < 30){
                            switch(menuItem) { 
                                case 0:
                                    menuItem = 2;
                                    break;
                                case 1:
                                    menuItem = 2;
                                    break;
                                case 2:
                                    menuItem = 2;
                                    break;
                                case 3:
                                    menuItem = 2;
                                    break;
                                case 4:
                                    menuItem = 2;
                                    break;
                                default:
                                    menuItem = 2;
                                    break;
                            }
                        } else {
                            switch(menuItem) { 
                                case 0:
                                    menuItem = 3;
                                    break;
                                case 1:
                                    menuItem = 3;
                                    break;
                                case 2:
                                    menuItem = 4;
                                    break;
                                case 3:
                                    menuItem = 4;
                                    break;
                                case 4:
                                    menuItem = 4;
                                    break;
                                default:
                                    menuItem = 4;
                                    break;
                            }
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                            switch(menuItem) {
                                // This option restarts the story from stage 0 with NGPlus off. A
                                // maxStage of 31 is lowered to 30.
                                case 0: //story
                                    gameplayerState = GamePlayerState._1p;
                                    NGPlus = false;
                                    nomStage = 0;
                                    if (maxStage == 31) {
                                        maxStage = 30;
                                    }
                                
                                    // The opening splash is picked by the stage about to load.
                                    // Since this option starts at 0, it is always the first
                                    // chapter's.
                                    levelIndex = nomStage;
                                    if (levelIndex < 5){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0101");
                                    } else if (levelIndex < 10){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0201");
                                    } else if (levelIndex < 15){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0301");
                                    } else if (levelIndex < 20){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0401");
                                    } else if (levelIndex < 25){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0501");
                                    } else{
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0601");
                                    }
                                    // fadeTimer 0 shows the splash at full alpha at once, with no
                                    // fade-in, while the level loads behind it.
                                    LoadNext1pLevel(false);
                                    fadeTimer = 0;
                                    poptimer = -1;
                                    gameState = GameState.Play_Before;
                                    menuItem = 0;
                                    break;

                                // This option resumes the story at the saved nomStage. For
                                // example, nomStage 12 loads stage 12 behind the third chapter's
                                // opening splash.
                                case 1: //mission
                                    gameplayerState = GamePlayerState._1p;
                                    NGPlus = false;
                                    levelIndex = nomStage;
                                    if (levelIndex < 5){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0101");
                                    } else if (levelIndex < 10){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0201");
                                    } else if (levelIndex < 15){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0301");
                                    } else if (levelIndex < 20){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0401");
                                    } else if (levelIndex < 25){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0501");
                                    } else{
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0601");
                                    }
                                    LoadNext1pLevel(false);
                                    fadeTimer = 0;
                                    poptimer = -1;
                                    gameState = GameState.Play_Before;
                                    menuItem = 0;
                                    break;

                                // The second-row story start runs from stage 0 with NGPlus on, so
                                // its saves use the offset stage numbers.
                                case 3: //story
                                    gameplayerState = GamePlayerState._1p;
                                    NGPlus = true;
                                    nomStage = 0;
                                    levelIndex = nomStage;
                                    if (levelIndex < 5){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0101");
                                    } else if (levelIndex < 10){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0201");
                                    } else if (levelIndex < 15){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0301");
                                    } else if (levelIndex < 20){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0401");
                                    } else if (levelIndex < 25){
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0501");
                                    } else{
                                        splashafter = SplashContent.Load<Texture2D>("Overlays/splash0601");
                                    }
                                    LoadNext1pLevel(false);
                                    fadeTimer = 0;
                                    poptimer = -1;
                                    gameState = GameState.Play_Before;
                                    menuItem = 0;
                                    break;

                                // Both select options reuse the stage grid in its story flavour
                                // (Menu1pNomSelect); they differ only in NGPlus.
                                case 2:
                                    nomStage = 0;
                                    levelIndex = nomStage;
                                    selStage = maxStage;
                                    gameState = GameState.Menu1pNomSelect;
                                    NGPlus = false;
                                    break;

                                case 4:
                                    nomStage = 0;
                                    levelIndex = nomStage;
                                    selStage = maxStage;
                                    gameState = GameState.Menu1pNomSelect;
                                    menuItem = 0;
                                    NGPlus = true;
                                    break;
                            }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    // B or Back goes up one level, to the one-player menu.
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.Menu1p;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Menu1pSelect || gameState == GameState.Menu1pNomSelect)
            {
                // Grid navigation is shared by both one-player grids. With five cells per row, Up
                // subtracts 5 and stops at 0.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem -= 5;
                        if (menuItem < 0)
                        {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem += 5;
                        // Down adds 5 and is capped first at maxStage, then at 29. For example,
                        // with maxStage 12, cell 9 moves to 14 and is capped to 12.
                        if (menuItem > maxStage)
                        {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0)
                        {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (!toggleButton) {
                        menuItem++;
                        // Right is capped the same way, so the cursor never goes past the highest
                        // unlocked stage or past cell 29.
                        if (menuItem > maxStage - 1)
                        {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                        // The highlighted cell becomes both selStage and the level to load. The
                        // cursor is reset for whatever screen comes next.
                        selStage = menuItem;
                        levelIndex = selStage;
                        menuItem = 0;
                        // The plain select grid plays at once in the _1p_sel mode, whose loads
                        // save no story stage.
                        if (gameState == GameState.Menu1pSelect){
                            gameplayerState = GamePlayerState._1p_sel;
                            LoadNext1pLevel(false);
                            gameState = GameState.Play;
                        } else {
                            // The story grid shows the matching chapter's opening splash, fades it
                            // in over one second, and switches to the _1p mode, so the story
                            // continues and saves from the chosen stage.
                            if (levelIndex < 5){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0101");
                            } else if (levelIndex < 10){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0201");
                            } else if (levelIndex < 15){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0301");
                            } else if (levelIndex < 20){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0401");
                            } else if (levelIndex < 25){
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0501");
                            } else{
                                splashafter = SplashContent.Load<Texture2D>("Overlays/splash0601");
                            }
                            fadeTimer = -1000;
                            gameplayerState = GamePlayerState._1p;
                            LoadNext1pLevel(false);
                            gameState = GameState.Play_Before;
                        }
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.Menu1p;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }



            }else if (gameState == GameState.Menu2p)
            {
                // Up and Down work only once maxStage reaches 30. Before that the cursor stays on
                // item 0, the only unlocked two-player mode.
                if (gamePadState.IsButtonDown(Buttons.DPadUp) && maxStage >= 30)
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown) && maxStage >= 30)
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > 2) {
                            menuItem = 2;
                        }
                        toggleButton = true;
                    }
                }else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                        switch(menuItem) {
                            // Each mode opens its own stage grid with the cursor at 0.
                            case 0: //srv
                                selStage = 0;
                                gameState = GameState.Menu2pSpdVs;
                                menuItem = 0;
                            break;

                            case 1: //chv
                                // The lock is checked again on A, so a stale cursor cannot open a
                                // locked mode.
                                if (maxStage >= 30) {
                                    selStage = 0;
                                    gameState = GameState.Menu2pGemVs;
                                    menuItem = 0;
                                }
                            break;

                            case 2: //cbv
                                if (maxStage >= 30) {
                                    selStage = 0;
                                    gameState = GameState.Menu2pGemBrk;
                                    menuItem = 0;
                                }
                            break;
                        }
                        toggleButton = true;
                    }
                }
                else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.StartMenu;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Menu2pSpdVs)
            {
                // This grid uses the same five-per-row layout and the same caps of maxStage and 29
                // as the one-player grids.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem -= 5;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem += 5;
                        if (menuItem > maxStage)
                        {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > maxStage) {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.A) && PlayerConnected>=2)
                {
                    if (!toggleButton) {
                        // Scores are reset, and LoadNext2pLevel without an argument loads the
                        // chosen stage without advancing.
                        gameplayerState = GamePlayerState._2p_srv;
                        selStage = menuItem;
                        levelIndex = selStage;
                        p1Score = 0;
                        p2Score = 0;
                        LoadNext2pLevel();
                        gameState = GameState.Play;
                        menuItem = 0;
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.Menu2p;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Menu2pGemVs)
            {
                // This grid handles input the same way for the _2p_chv mode.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem -= 5;
                        if (menuItem < 0)
                        {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem += 5;
                        if (menuItem > maxStage)
                        {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > maxStage) {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.A) && PlayerConnected>=2)
                {
                    // This mode also needs two joined players before A starts the match.
                    if (!toggleButton) {
                        gameplayerState = GamePlayerState._2p_chv;
                        selStage = menuItem;
                        levelIndex = selStage;
                        p1Score = 0;
                        p2Score = 0;
                        LoadNext2pLevel();
                        gameState = GameState.Play;
                        menuItem = 0;
                        toggleButton = true;
                    }
                }else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.Menu2p;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Menu2pGemBrk)
            {
                // This grid handles input the same way for the _2p_cbv mode.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem -= 5;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem += 5;
                        if (menuItem > maxStage)
                        {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > maxStage) {
                            menuItem = maxStage;
                        }
                        if (menuItem > 29){
                            menuItem = 29;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.A) && PlayerConnected>=2)
                {
                    if (!toggleButton) {
                        gameplayerState = GamePlayerState._2p_cbv;
                        selStage = menuItem;
                        levelIndex = selStage;
                        p1Score = 0;
                        p2Score = 0;
                        LoadNext2pLevel();
                        gameState = GameState.Play;
                        menuItem = 0;
                        toggleButton = true;
                    } 
                }else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.Menu2p;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.HighScore)
            {
                // The high-score grid moves five per row like the others, but its Down and Right
                // moves are capped only at maxStage.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem -= 5;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem += 5;
                        if (menuItem > maxStage)
                        {
                            menuItem = maxStage;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > maxStage) {
                            menuItem = maxStage;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.A) || gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    // A, B and Back all leave the high-score grid for the title.
                    if (!toggleButton) {
                        menuItem = 0;
                        gameState = GameState.StartMenu;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Credits)
            {
                // A skips to the next credit screen with a fresh 5000 ms. DrawHud's timer also
                // advances on its own when it runs out.
                if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        fadeTimer = 5000;
                        gameState = GameState.Credits_2;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Credits_2)
            {
                if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        fadeTimer = 5000;
                        gameState = GameState.Credits_3;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Credits_3)
            {
                // The last credit screen returns to the title with fadeTimer 1000, which DrawHud
                // uses to fade the title in over one second.
                if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                        menuItem = 0;
                        fadeTimer = 1000;
                        gameState = GameState.StartMenu;
                        toggleButton = true;
                    }
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Menu)
            {
                // The pause menu has three items: resume, restart and quit.
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0) {
                            menuItem = 0;
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!toggleButton) {
                        menuItem++;
                        if (menuItem > 2) {
                            menuItem = 2;
                        }
                        toggleButton = true;
                    }
                }else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                            switch(menuItem) {
                                case 0:
                                    gameState = GameState.Play;
                                break;

                                case 1:
                                    // Restart reloads the current stage without advancing, through
                                    // whichever loader matches the mode.
                                    if (gameplayerState == GamePlayerState._1p_tut || gameplayerState == GamePlayerState._1p_sel || gameplayerState == GamePlayerState._1p)
                                    {
                                        LoadNext1pLevel(false);
                                        gameState = GameState.Play;
                                        menuItem = 0;
                                    }
                                    else if (gameplayerState == GamePlayerState._2p_srv || gameplayerState == GamePlayerState._2p_cbv || gameplayerState == GamePlayerState._2p_chv)
                                    {
                                        LoadNext2pLevel();
                                        gameState = GameState.Play;
                                        menuItem = 0;
                                    }
                                break;
                            
                                case 2:
                                    // Quitting restores the title song. lastIndex -1 makes the
                                    // next level load start its band's song.
                                    gameState = GameState.StartMenu;
                                    MediaPlayer.Stop();
                                    MusicContent.Unload();
                                    MediaPlayer.Play(Content.Load<Song>("Sounds/Get_Out_Of_My_Way_alt_mix"));
                                    menuItem = 0;
                                    lastIndex = -1;
                                break;
                            }

                        toggleButton = true;
                    } 
                }else
                {
                    toggleButton = false;
                }

            } else if (gameState == GameState.NextAgainMenu)
            {
                // The next option (0) exists only while maxStage is above selStage and selStage is
                // below 29. Without it, stepping back stops at replay (1); with it, stepping back
                // from 2 skips straight to 0.
                if (gamePadState.IsButtonDown(Buttons.DPadUp) || 
                    gamePadState.IsButtonDown(Buttons.DPadLeft))
                {
                    if (!toggleButton) {
                        menuItem--;
                        if (menuItem < 0 || (menuItem == 1 && (maxStage > selStage && selStage < 29))) {
                            menuItem = 0;
                        } else if (menuItem < 1) {
                            if (!(maxStage > selStage && selStage < 29)){
                                menuItem = 1;
                            }
                        }
                        toggleButton = true;
                    }
                } else if (gamePadState.IsButtonDown(Buttons.DPadDown) ||
                    gamePadState.IsButtonDown(Buttons.DPadRight))
                {
                    if (!toggleButton) {
                        // Down or Right step forward and stop at the exit option (2).
                        menuItem++;
                        if (menuItem > 2) {
                            menuItem = 2;
                        }
                        toggleButton = true;
                    }
                }else if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (!toggleButton) {
                            switch(menuItem) {
                                case 0:
                                    // Next advances the index: the one-player loader's
                                    // parameterless form passes true, and the two-player form is
                                    // called with true.
                                    if (gameplayerState == GamePlayerState._1p_tut || gameplayerState == GamePlayerState._1p_sel || gameplayerState == GamePlayerState._1p)
                                    {
                                        LoadNext1pLevel();
                                        gameState = GameState.Play;
                                        menuItem = 0;
                                    }
                                    else if (gameplayerState == GamePlayerState._2p_srv || gameplayerState == GamePlayerState._2p_cbv || gameplayerState == GamePlayerState._2p_chv)
                                    {
                                        LoadNext2pLevel(true);
                                        gameState = GameState.Play;
                                        menuItem = 0;
                                    }
                                    break;

                                case 1:
                                    // Replay reloads the same index for either mode.
                                    if (gameplayerState == GamePlayerState._1p_tut || gameplayerState == GamePlayerState._1p_sel || gameplayerState == GamePlayerState._1p)
                                    {
                                        LoadNext1pLevel(false);
                                        gameState = GameState.Play;
                                        menuItem = 0;
                                    }
                                    else if (gameplayerState == GamePlayerState._2p_srv || gameplayerState == GamePlayerState._2p_cbv || gameplayerState == GamePlayerState._2p_chv)
                                    {
                                        LoadNext2pLevel(false);
                                        gameState = GameState.Play;
                                        menuItem = 0;
                                    }
                                break;
                            
                                case 2:
                                    // Exit restores the title music and lastIndex as the pause
                                    // menu does. It then returns to the grid the run came from,
                                    // with the cursor on the stage just played.
                                    gameState = GameState.StartMenu;
                                    MediaPlayer.Stop();
                                    MusicContent.Unload();
                                    MediaPlayer.Play(Content.Load<Song>("Sounds/Get_Out_Of_My_Way_alt_mix"));
                                    menuItem = 0;
                                    lastIndex = -1;
                                    // Story and tutorial runs also return to the plain stage grid.
                                    if (gameplayerState == GamePlayerState._1p_sel){
                                        menuItem = selStage;
                                        gameState = GameState.Menu1pSelect;
                                    } else if (gameplayerState == GamePlayerState._1p || gameplayerState == GamePlayerState._1p_tut){
                                        menuItem = selStage;
                                        gameState = GameState.Menu1pSelect;
                                    } else if (gameplayerState == GamePlayerState._2p_srv){
                                        menuItem = selStage;
                                        gameState = GameState.Menu2pSpdVs;
                                    } else if (gameplayerState == GamePlayerState._2p_chv){
                                        menuItem = selStage;
                                        gameState = GameState.Menu2pGemVs;
                                    } else if (gameplayerState == GamePlayerState._2p_cbv){
                                        menuItem = selStage;
                                        gameState = GameState.Menu2pGemBrk;
                                    }
                                break;
                            }

                        toggleButton = true;
                    } 
                }else
                {
                    toggleButton = false;
                }
            }else if (gameState == GameState.Config)
            {
                // While not rebinding, player one's cursor moves over items 0 to 11. Items 1 to 4
                // have no action on A.
                if (!toggleChoose){
                    if (gamePadState.IsButtonDown(Buttons.DPadUp))
                    {
                        if (!toggleButton) {
                            menuItem--;
                            if (menuItem < 0) {
                                menuItem = 0;
                            }
                            toggleButton = true;
                        }
                    } else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                    {
                        if (!toggleButton) {
                            menuItem++;
                            if (menuItem > 11) {
                                menuItem = 11;
                            }
                            toggleButton = true;
                        }
                    }else if (gamePadState.IsButtonDown(Buttons.A))
                    {
                        if (!toggleButton) {
                             switch(menuItem) {
                                case 0:
                                    // Item 0 toggles the life setting. 999 is offered only once
                                    // maxStage reaches 30, and any value other than 3 goes back to
                                    // 3.
                                    if (newConfig.hp == 3 && maxStage >= 30)
                                    {
                                        newConfig.hp = 999;
                                    } else
                                    {
                                        newConfig.hp = 3;
                                    }
                                    break;
                                // Items 5 to 9 put player one into rebind mode for the highlighted
                                // action. The next button pressed is captured in the else branch
                                // below.
                                case 5: 
                                    toggleChoose = true;
                                    //p1 col
                                    break;
                                case 6: 
                                    toggleChoose = true;
                                    //p1 jmp
                                    break;
                                case 7: 
                                    toggleChoose = true;
                                    //p1 atk
                                    break;
                                case 8: 
                                    toggleChoose = true;
                                    //p1 ghk
                                    break;
                                case 9: 
                                    toggleChoose = true;
                                    //p1 amr
                                    break;
                                case 10:
                                    // Saving is refused while any action of either player is bound
                                    // to Back. Rebinding clears clashing actions to Back, so every
                                    // action must be rebound before the options can be saved.
                                    Boolean check = false;
                                    if (newConfig.Btn_1pJump == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_1pAttack == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_1pGhost == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_1pArmour == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_1pColour == Buttons.Back){
                                        check = true;
                                    }

                                    if (newConfig.Btn_2pJump == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_2pAttack == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_2pGhost == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_2pArmour == Buttons.Back){
                                        check = true;
                                    }
                                    if (newConfig.Btn_2pColour == Buttons.Back){
                                        check = true;
                                    }

                                    if (!check){
                                        // getSave merges the edited options into GlobalSaveState,
                                        // which is then written through SaveLevel1p with the
                                        // current levelIndex. On failure the storage selector
                                        // opens.
                                        SaveClass.GlobalSaveState = SaveClass.getSave(SaveClass.GlobalSaveState,newConfig);

                                        if (SaveClass.saveState==initState.Success && !newSaveState.SaveLevel1p(levelIndex)) {
                                            Guide.BeginShowStorageDeviceSelector(
                                               newSaveState.StorageCompletedCallbackSave1p, newSaveState);
                                        }
                                        // The new life setting takes effect at once, and the
                                        // screen returns to the title.
                                        maxLife = newConfig.hp;
                        
                                        menuItem = 0;
                                        gameState = GameState.StartMenu;
                                    }
                                    break;
                                case 11:
                                    // Item 11 replaces the working copy with defaults and resets
                                    // maxLife to 3. Nothing is saved until item 10 is chosen.
                                    menuItem = 0;
                                    maxLife = 3;
                                    newConfig = new SaveFileClass(0);
                                    break;
                            }

                            toggleButton = true;
                        } 
                    }else if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
                    {
                        // Cancelling throws away unsaved edits by rebuilding the working copy from
                        // the saved state.
                        if (!toggleButton) {
                            menuItem = 0;
                            newConfig = SaveClass.SaveFileClass(SaveClass.GlobalSaveState);
                            gameState = GameState.StartMenu;
                        }
                        toggleButton = true;
                    }else
                    {
                        toggleButton = false;
                    }
                }else
                {
                    // Buttons.Back stands for "no button". The first held button in the order A,
                    // B, X, Y, LB, RB, LT, RT is captured.
                    Buttons buttonCheck = Buttons.Back;
                    Boolean checkPushed = false;
                    if (gamePadState.IsButtonDown(Buttons.A)){
                        checkPushed = true;
                        buttonCheck = Buttons.A;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.B)){
                        checkPushed = true;
                        buttonCheck = Buttons.B;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.X)){
                        checkPushed = true;
                        buttonCheck = Buttons.X;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.Y)){
                        checkPushed = true;
                        buttonCheck = Buttons.Y;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.LeftShoulder)){
                        checkPushed = true;
                        buttonCheck = Buttons.LeftShoulder;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.RightShoulder)){
                        checkPushed = true;
                        buttonCheck = Buttons.RightShoulder;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.LeftTrigger)){
                        checkPushed = true;
                        buttonCheck = Buttons.LeftTrigger;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.RightTrigger)){
                        checkPushed = true;
                        buttonCheck = Buttons.RightTrigger;
                    }

                    // The captured button goes to the highlighted action, and any other player-one
                    // action that held it is cleared to Back. For example, with Jump on A, binding
                    // Attack to A sets Jump to Back.
                    if (checkPushed){
                        if (!toggleButton) {
                             switch(menuItem) {
                                case 5: 
                                    newConfig.Btn_1pColour = buttonCheck;
                                    if (newConfig.Btn_1pJump == buttonCheck){
                                        newConfig.Btn_1pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pAttack == buttonCheck){
                                        newConfig.Btn_1pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pGhost == buttonCheck){
                                        newConfig.Btn_1pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pArmour == buttonCheck){
                                        newConfig.Btn_1pArmour = Buttons.Back;
                                    }
                                    break;
                                case 6: 
                                    newConfig.Btn_1pJump = buttonCheck;
                                    if (newConfig.Btn_1pAttack == buttonCheck){
                                        newConfig.Btn_1pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pGhost == buttonCheck){
                                        newConfig.Btn_1pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pArmour == buttonCheck){
                                        newConfig.Btn_1pArmour = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pColour == buttonCheck){
                                        newConfig.Btn_1pColour = Buttons.Back;
                                    }
                                    break;
                                case 7: 
                                    newConfig.Btn_1pAttack = buttonCheck;
                                    if (newConfig.Btn_1pJump == buttonCheck){
                                        newConfig.Btn_1pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pGhost == buttonCheck){
                                        newConfig.Btn_1pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pArmour == buttonCheck){
                                        newConfig.Btn_1pArmour = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pColour == buttonCheck){
                                        newConfig.Btn_1pColour = Buttons.Back;
                                    }
                                    break;
                                case 8: 
                                    newConfig.Btn_1pGhost = buttonCheck;
                                    if (newConfig.Btn_1pJump == buttonCheck){
                                        newConfig.Btn_1pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pAttack == buttonCheck){
                                        newConfig.Btn_1pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pArmour == buttonCheck){
                                        newConfig.Btn_1pArmour = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pColour == buttonCheck){
                                        newConfig.Btn_1pColour = Buttons.Back;
                                    }
                                    break;
                                case 9: 
                                    newConfig.Btn_1pArmour = buttonCheck;
                                    if (newConfig.Btn_1pJump == buttonCheck){
                                        newConfig.Btn_1pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pAttack == buttonCheck){
                                        newConfig.Btn_1pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pGhost == buttonCheck){
                                        newConfig.Btn_1pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_1pColour == buttonCheck){
                                        newConfig.Btn_1pColour = Buttons.Back;
                                    }
                                    break;
                            }

                            // One capture ends rebind mode. The latch is set so that the captured
                            // press is not also read as a menu A press on the next frame.
                            toggleButton = true;
                            toggleChoose = false;
                        } 
                    }else
                    {
                        toggleButton=false;
                    }
                }
                // Player two's cursor moves only while two players are joined and player two is
                // not rebinding. It stays between 1 and 9, because item 0 (the life setting)
                // belongs to player one.
                if (!toggleChoose2 && PlayerConnected>=2){
                    if (p2gamePadState.IsButtonDown(Buttons.DPadUp))
                    {
                        if (!toggleButton2) {
                            menuItem2--;
                            if (menuItem2 < 1) {
                                menuItem2 = 1;
                            }
                            toggleButton2 = true;
                        }
                    } else if (p2gamePadState.IsButtonDown(Buttons.DPadDown))
                    {
                        if (!toggleButton2) {
                            menuItem2++;
                            if (menuItem2 > 9) {
                                menuItem2 = 9;
                            }
                            toggleButton2 = true;
                        }
                    }else if (p2gamePadState.IsButtonDown(Buttons.A))
                    {
                        if (!toggleButton2) {
                             // Items 5 to 9 put player two into rebind mode. The next press on
                             // player two's pad is captured in the else branch.
                             switch(menuItem2) {
                                case 0:
                                case 5: 
                                    toggleChoose2 = true;
                                    break;
                                case 6: 
                                    toggleChoose2 = true;
                                    break;
                                case 7: 
                                    toggleChoose2 = true;
                                    break;
                                case 8: 
                                    toggleChoose2 = true;
                                    break;
                                case 9: 
                                    toggleChoose2 = true;
                                    break;
                            }

                            toggleButton2 = true;
                        } 
                    }
                    else
                    {
                        toggleButton2 = false;
                    }
                }else
                {
                    // Player two's capture checks buttons in the same order, on that player's own
                    // pad state.
                    Buttons buttonCheck = Buttons.Back;
                    Boolean checkPushed = false;
                    if (p2gamePadState.IsButtonDown(Buttons.A)){
                        checkPushed = true;
                        buttonCheck = Buttons.A;
                    }
                    else if (p2gamePadState.IsButtonDown(Buttons.B)){
                        checkPushed = true;
                        buttonCheck = Buttons.B;
                    }
                    else if (p2gamePadState.IsButtonDown(Buttons.X)){
                        checkPushed = true;
                        buttonCheck = Buttons.X;
                    }
                    else if (p2gamePadState.IsButtonDown(Buttons.Y)){
                        checkPushed = true;
                        buttonCheck = Buttons.Y;
                    }
                   else if (p2gamePadState.IsButtonDown(Buttons.LeftShoulder)){
                        checkPushed = true;
                        buttonCheck = Buttons.LeftShoulder;
                    }
                    else if (p2gamePadState.IsButtonDown(Buttons.RightShoulder)){
                        checkPushed = true;
                        buttonCheck = Buttons.RightShoulder;
                    }
                    else if (p2gamePadState.IsButtonDown(Buttons.LeftTrigger)){
                        checkPushed = true;
                        buttonCheck = Buttons.LeftTrigger;
                    }
                    else if (p2gamePadState.IsButtonDown(Buttons.RightTrigger)){
                        checkPushed = true;
                        buttonCheck = Buttons.RightTrigger;
                    }
                    if (checkPushed){
                        if (!toggleButton2) {
                             // The captured button goes to player two's highlighted action, and
                             // any other player-two action that held it is cleared to Back.
                             switch(menuItem2) {
                                case 5: 
                                    newConfig.Btn_2pColour = buttonCheck;
                                    if (newConfig.Btn_2pJump == buttonCheck){
                                        newConfig.Btn_2pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pAttack == buttonCheck){
                                        newConfig.Btn_2pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pGhost == buttonCheck){
                                        newConfig.Btn_2pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pArmour == buttonCheck){
                                        newConfig.Btn_2pArmour = Buttons.Back;
                                    }
                                    break;
                                case 6: 
                                    newConfig.Btn_2pJump = buttonCheck;
                                    if (newConfig.Btn_2pAttack == buttonCheck){
                                        newConfig.Btn_2pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pGhost == buttonCheck){
                                        newConfig.Btn_2pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pArmour == buttonCheck){
                                        newConfig.Btn_2pArmour = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pColour == buttonCheck){
                                        newConfig.Btn_2pColour = Buttons.Back;
                                    }
                                    break;
                                case 7: 
                                    newConfig.Btn_2pAttack = buttonCheck;
                                    if (newConfig.Btn_2pJump == buttonCheck){
                                        newConfig.Btn_2pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pGhost == buttonCheck){
                                        newConfig.Btn_2pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pArmour == buttonCheck){
                                        newConfig.Btn_2pArmour = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pColour == buttonCheck){
                                        newConfig.Btn_2pColour = Buttons.Back;
                                    }
                                    break;
                                case 8: 
                                    newConfig.Btn_2pGhost = buttonCheck;
                                    if (newConfig.Btn_2pJump == buttonCheck){
                                        newConfig.Btn_2pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pAttack == buttonCheck){
                                        newConfig.Btn_2pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pArmour == buttonCheck){
                                        newConfig.Btn_2pArmour = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pColour == buttonCheck){
                                        newConfig.Btn_2pColour = Buttons.Back;
                                    }
                                    break;
                                case 9: 
                                    newConfig.Btn_2pArmour = buttonCheck;
                                    if (newConfig.Btn_2pJump == buttonCheck){
                                        newConfig.Btn_2pJump = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pAttack == buttonCheck){
                                        newConfig.Btn_2pAttack = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pGhost == buttonCheck){
                                        newConfig.Btn_2pGhost = Buttons.Back;
                                    }
                                    if (newConfig.Btn_2pColour == buttonCheck){
                                        newConfig.Btn_2pColour = Buttons.Back;
                                    }
                                    break;
                            }

                            // Ends player two's rebind mode, with its own latch set so the same
                            // press does not act again.
                            toggleButton2 = true;
                            toggleChoose2 = false;
                        } 
                    }else
                    {
                        toggleButton2=false;
                    }
                }
            }
            //
            // Check for pauses. If the player hits the menu button,
            // go back to the menu, and if the player is there, come back to game.
            //
            if (gamePadState.IsButtonDown(Buttons.Start)){
                // Start toggles between play and the pause menu once per press. Opening the pause
                // menu puts its cursor on resume.
                if (!toggleMenu) {
                    if (gameState == GameState.Play)
                    {
                        gameState = GameState.Menu;
                        menuItem = 0;
                    }else if (gameState == GameState.Menu) 
                    {
                        gameState = GameState.Play;
                    }
                    toggleMenu = true;
                }
            }else
            {
                toggleMenu = false;
            }

            // Saved for the next frame's edge check. The continue input was read from player one's
            // pad and the keyboard only.
            wasContinuePressed = continuePressed;
        }

        /// <summary>
        /// Loads the next level, looping back to the first when there is none.
        /// </summary>
        private void LoadNextLevel()
        {
            // find path to next level
            string levelPath;
            // Steps forward until a level file exists under the title's content folder.
            while (true)
            {
                // The index is pre-incremented, so the first file tried is the one after the
                // current level.
                levelPath = string.Format("1p/Levels/{0}.txt", ++levelIndex);
                levelPath = Path.Combine(
                    StorageContainer.TitleLocation, "Content/" + levelPath);

                if (File.Exists(levelPath))
                    break;

                // if there isn't a next level, loop back around
                if (levelIndex == 0)
                    throw new Exception("No levels found.");

                // When a file is missing, the index is set to -1 so the next pass tries 0. For
                // example, with files 0 to 29, index 29 tries 30, fails, and wraps to 0. If 0 is
                // also missing, the exception above stops the loop.
                levelIndex = -1;
            }

            // dispose old level
            if (level != null)
                level.Dispose();

            // load new level
            level = new _1pLevel(this, Services, levelPath, "");
        }

        /// <summary>
        /// Calling with no argument means advance: it passes true. The two-player version does the
        /// opposite.
        /// </summary>
        private void LoadNext1pLevel()
        {
            LoadNext1pLevel(true);
        }

        /// <summary>
        /// Builds a zero-length GameTime so a loader can push one frame (the loading animation)
        /// before it blocks on the load.
        /// </summary>
        public void Draw()
        {
            TimeSpan t = new TimeSpan(0);
            GameTime dummy=new GameTime(t,t);
            Draw(dummy);
        }

        /// <summary>
        /// Loads a one-player level. isNext true advances levelIndex first, and false reloads the
        /// current index.
        /// </summary>
        private void LoadNext1pLevel(Boolean isNext)
        {
            // isLoading is set before the draw so that Draw takes its loading branch and presents
            // the frame itself.
            isLoading = true;
            Draw();
            // find path to next level
            string levelPath;
            string backgroundPath = "";
            
            if (isNext) {
                levelIndex++;
            }
            // Tutorial runs never raise maxStage, so the tutorial unlocks no stages.
            if (maxStage < levelIndex && gameplayerState != GamePlayerState._1p_tut) {
                maxStage = levelIndex;
            }
            // In the _1p mode, nomStage follows the loaded index so the save below records it.
            if (gameplayerState == GamePlayerState._1p) {
                nomStage = levelIndex;
            }
            // Tutorial levels come from their own folder with no background path. Other levels
            // also get a background path with the same index.
            while (true)
            {
                if(gameplayerState==GamePlayerState._1p_tut){
                    levelPath = string.Format("1p/Levels/tut/{0}.txt", levelIndex);
                    levelPath = Path.Combine(
                        StorageContainer.TitleLocation, "Content/" + levelPath);
                } else {
                    levelPath = string.Format("1p/Levels/{0}.txt", levelIndex);
                    levelPath = Path.Combine(
                        StorageContainer.TitleLocation, "Content/" + levelPath);

                    backgroundPath = string.Format("1p/Backgrounds/Levels/{0}.txt", levelIndex);
                    backgroundPath = Path.Combine(
                        StorageContainer.TitleLocation, "Content/" + backgroundPath);
                }

                if (File.Exists(levelPath))
                    break;

                // if there isn't a next level, loop back around
                if (levelIndex == 0){
                    throw new Exception("No levels found.");
                }
                // A missing file wraps to index 0. For example, index 30 with no file loads stage
                // 0, and a missing stage 0 throws.
                levelIndex = 0;
            }

            // dispose old level
            if (level != null)
                level.Dispose();

            if (gameplayerState==GamePlayerState._1p_tut){
                // The tutorial has two music bands, 0 to 2 and 3 to 4. Index 5 keeps whichever
                // song is playing.
                if (levelIndex <= 2 && (lastIndex < 0 || lastIndex > 2)) {
                                MediaPlayer.Stop();
                                MusicContent.Unload(); 
                                MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Confused_060_sec"));
                } else if (levelIndex > 2 && levelIndex <= 4 &&
                            (lastIndex <= 2 || lastIndex > 4)) {
                                MediaPlayer.Stop();
                                MusicContent.Unload();
                                MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Adventures_in_Explosions_060_sec"));
                }
            } else {
                // The other modes switch songs at bands of indices 0–2, 3–4, 5–7, 8–9 and so on up
                // to 28–29. A song changes only when lastIndex lies outside the new band. For
                // example, going from 4 to 5 starts a new song, and going from 5 to 6 keeps it.
                if (levelIndex <= 2 && (lastIndex < 0 || lastIndex > 2)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Tense_Time_060_sec"));
                } else if (levelIndex > 2 && levelIndex <= 4 &&
                            (lastIndex <= 2 || lastIndex > 4)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Devouring_Time_060_sec"));
                } else if (levelIndex > 4 && levelIndex <= 7 &&
                            (lastIndex <= 4 || lastIndex > 7)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Building_Speed_060_sec"));
                } else if (levelIndex > 7 && levelIndex <= 9 &&
                            (lastIndex <= 7 || lastIndex > 9)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Destructive_Forces_060_sec"));
                } else if (levelIndex > 9 && levelIndex <= 12 &&
                            (lastIndex <= 9 || lastIndex > 12)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Big_On_Action_060_sec"));
                } else if (levelIndex > 12 && levelIndex <= 14 &&
                            (lastIndex <= 12 || lastIndex > 14)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/World_Spinning_full_mix"));
                } else if (levelIndex > 14 && levelIndex <= 17 &&
                            (lastIndex <= 14 || lastIndex > 17)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Edgy_Crowd_060_sec"));
                } else if (levelIndex > 17 && levelIndex <= 19 &&
                            (lastIndex <= 17 || lastIndex > 19)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Life_On_The_Line_060_sec"));
                } else if (levelIndex > 19 && levelIndex <= 22 &&
                            (lastIndex <= 19 || lastIndex > 22)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Down_The_Tube_060_sec"));
                } else if (levelIndex > 22 && levelIndex <= 24 &&
                            (lastIndex <= 22 || lastIndex > 24)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Crash_Test_060_sec"));
                } else if (levelIndex > 24 && levelIndex <= 27 &&
                            (lastIndex <= 24 || lastIndex > 27)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Real_Attitude_060_sec"));
                } else if (levelIndex > 27 && levelIndex <= 29 &&
                            (lastIndex <= 27 || lastIndex > 29)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Weird_Electro_060_sec"));
                }
            }
            // The level is built after the old one is disposed and the music is settled.
            level = new _1pLevel(this, Services, levelPath, backgroundPath);
            if (gameplayerState == GamePlayerState._1p){
                if (NGPlus){
                    // Story progress is saved as the stage plus 100 while NGPlus is on. In both
                    // cases the highest stage reached is also saved.
                    if (SaveClass.saveState == initState.Success && !newSaveState.SaveLevel1p(100+nomStage, maxStage)) {
                        Guide.BeginShowStorageDeviceSelector(
                           newSaveState.StorageCompletedCallbackSave1p, newSaveState);
                    }
                }else if (SaveClass.saveState == initState.Success && !newSaveState.SaveLevel1p(nomStage, maxStage)) {
                    Guide.BeginShowStorageDeviceSelector(
                       newSaveState.StorageCompletedCallbackSave1p, newSaveState);
                }
            }else if (gameplayerState == GamePlayerState._1p_sel){
                // Stage-select runs save -1 as the story stage alongside maxStage.
                if (SaveClass.saveState == initState.Success && !newSaveState.SaveLevel1p(-1, maxStage)) {
                    Guide.BeginShowStorageDeviceSelector(
                       newSaveState.StorageCompletedCallbackSave1p, newSaveState);
                }
            }
            // The completion text, the music band marker and the loading flag are updated last, so
            // the next regular Draw shows the new level.
            completion = SaveClass.GetCompletionPercentage();
            lastIndex = levelIndex;
            isLoading = false;
        }

        /// <summary>
        /// Calling with no argument reloads without advancing: it passes false, unlike the
        /// one-player version.
        /// </summary>
        private void LoadNext2pLevel()
        {
            LoadNext2pLevel(false);
        }

        /// <summary>
        /// Loads a two-player level with the same wrap-to-zero lookup and music bands as the
        /// one-player story, but without saving.
        /// </summary>
        private void LoadNext2pLevel(Boolean isNext)
        {
            isLoading = true;
            Draw();
            // find path to next level

            if (isNext) {
                levelIndex++;
            }
            // Two-player loads raise maxStage in every mode.
            if (maxStage < levelIndex) {
                maxStage = levelIndex;
            }
            string levelPath;
            // Missing files wrap to index 0, and a missing index 0 throws.
            while (true)
            {
                levelPath = string.Format("2p/Levels/{0}.txt", levelIndex);
                levelPath = Path.Combine(
                    StorageContainer.TitleLocation, "Content/" + levelPath);

                if (File.Exists(levelPath))
                    break;

                // if there isn't a next level, loop back around
                if (levelIndex == 0){
                    throw new Exception("No levels found.");
                }
                levelIndex = 0;
            }

            // dispose old level
            if (level != null)
                level.Dispose();

            // The music uses the same bands as the one-player story levels. A song changes only
            // when lastIndex falls outside the new band.
            if (levelIndex <= 2 && (lastIndex < 0 || lastIndex > 2)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Tense_Time_060_sec"));
            } else if (levelIndex > 2 && levelIndex <= 4 &&
                        (lastIndex <= 2 || lastIndex > 4)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Devouring_Time_060_sec"));
            } else if (levelIndex > 4 && levelIndex <= 7 &&
                        (lastIndex <= 4 || lastIndex > 7)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Building_Speed_060_sec"));
            } else if (levelIndex > 7 && levelIndex <= 9 &&
                        (lastIndex <= 7 || lastIndex > 9)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Destructive_Forces_060_sec"));
            } else if (levelIndex > 9 && levelIndex <= 12 &&
                        (lastIndex <= 9 || lastIndex > 12)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Big_On_Action_060_sec"));
            } else if (levelIndex > 12 && levelIndex <= 14 &&
                        (lastIndex <= 12 || lastIndex > 14)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/World_Spinning_full_mix"));
            } else if (levelIndex > 14 && levelIndex <= 17 &&
                        (lastIndex <= 14 || lastIndex > 17)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Edgy_Crowd_060_sec"));
            } else if (levelIndex > 17 && levelIndex <= 19 &&
                        (lastIndex <= 17 || lastIndex > 19)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Life_On_The_Line_060_sec"));
            } else if (levelIndex > 19 && levelIndex <= 22 &&
                        (lastIndex <= 19 || lastIndex > 22)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Down_The_Tube_060_sec"));
            } else if (levelIndex > 22 && levelIndex <= 24 &&
                        (lastIndex <= 22 || lastIndex > 24)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Crash_Test_060_sec"));
            } else if (levelIndex > 24 && levelIndex <= 27 &&
                        (lastIndex <= 24 || lastIndex > 27)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Real_Attitude_060_sec"));
            } else if (levelIndex > 27 && levelIndex <= 29 &&
                        (lastIndex <= 27 || lastIndex > 29)) {
                            MediaPlayer.Stop();
                            MusicContent.Unload();
                            MediaPlayer.Play(MusicContent.Load<Song>("Sounds/Weird_Electro_060_sec"));
            }
            // Here lastIndex is updated before the level is built.
            lastIndex = levelIndex;
            // load new level
            level = new _2pLevel(this, Services, levelPath);
            isLoading = false;
        }
        
        /// <summary>
        /// Decrementing first makes LoadNextLevel's pre-increment land on the same index again. The
        /// reload goes through that loader, which sets no background, music or save.
        /// </summary>
        private void ReloadCurrentLevel()
        {
            --levelIndex;
            LoadNextLevel();
        }

        /// <summary>
        /// The remaining-time threshold used when DrawHud picks a colour for the level timer.
        /// </summary>
        static readonly TimeSpan WarningTime = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Draws one frame. The loading animation takes over entirely while a load is in progress;
        /// otherwise timers tick, the level is drawn for states that show it, and DrawHud adds the
        /// screen on top.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Each frame starts from black. Screens that draw no level show the HUD art over plain
            // black.
            graphics.GraphicsDevice.Clear(Color.Black);
            Rectangle titleSafeArea;
            Vector2 hudLocation;
            Vector2 center;
            // Reached through the parameterless Draw from a loader, which has already set
            // isLoading.
            if (isLoading)
            {
                titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;
                hudLocation = new Vector2(titleSafeArea.X, titleSafeArea.Y);
                center = new Vector2(titleSafeArea.X + titleSafeArea.Width / 2.0f,
                                     titleSafeArea.Y + titleSafeArea.Height / 2.0f);
                // The scissor is reset to the whole viewport so that the loading frame is not
                // clipped.
                spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                // Centres one frame of the strip: a tenth of the strip's width, halved, and half
                // its height. For example, a 1000-pixel-wide strip gives 100-pixel frames offset
                // by 50.
                Vector2 position = center - new Vector2(loadOverlay.Width / 20, loadOverlay.Height / 2);
                // Selects frame loadstep. With 100-pixel frames, step 3 reads pixels 300 to 399.
                var source = new Rectangle((loadOverlay.Width / 10) * loadstep, 0, loadOverlay.Width / 10, loadOverlay.Height);
                spriteBatch.Draw(loadOverlay, position, source, Color.White);

                spriteBatch.End();
                
                // Each loading draw advances one frame and wraps after the tenth.
                loadstep++;
                if (loadstep >= 10){
                    loadstep = 0;
                }
                // Present is called directly so that the frame appears while the loader is still
                // blocking.
                graphics.GraphicsDevice.Present();
                return;
            }
            else if (gameState == GameState.StartMenu){
                // On the title, fadeTimer counts down to 0 and is clamped there. DrawHud turns it
                // into the title's fade-in alpha.
                if (fadeTimer > 0) {
                    fadeTimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (fadeTimer < 0) {
                        fadeTimer = 0;
                    }
                }
            }else if (gameState == GameState.Menu || gameState == GameState.NextAgainMenu || gameState == GameState.Play_Before
                    || gameState == GameState.Play_Before2 || gameState == GameState.Play_After) 
            {
                //dummy render while we draw the menu
                TimeSpan time = new TimeSpan(0);
                // The level is drawn with a zero-length GameTime, so it appears frozen under the
                // menu or splash.
                GameTime dummyTime = new GameTime(time, time);
                level.Draw(dummyTime,spriteBatch);
            }else if (gameState == GameState.Config) {
                //dummy render while we draw the menu
                TimeSpan time = new TimeSpan(0);
                GameTime dummyTime = new GameTime(time, time);
                fadeTimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds;
            }else if (gameState == GameState.Credits) {
                //dummy render while we draw the menu
                TimeSpan time = new TimeSpan(0);
                GameTime dummyTime = new GameTime(time, time);
                // Each credit screen counts down its 5000 ms. At 0 it moves on by itself, just as
                // pressing A does.
                fadeTimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (fadeTimer <= 0) {
                    fadeTimer = 5000;
                    gameState = GameState.Credits_2;
                }
            }else if (gameState == GameState.Credits_2) {
                //dummy render while we draw the menu
                TimeSpan time = new TimeSpan(0);
                GameTime dummyTime = new GameTime(time, time);
                fadeTimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (fadeTimer <= 0)
                {
                    fadeTimer = 5000;
                    gameState = GameState.Credits_3;
                }
            }else if (gameState == GameState.Credits_3) {
                //dummy render while we draw the menu
                TimeSpan time = new TimeSpan(0);
                GameTime dummyTime = new GameTime(time, time);
                fadeTimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (fadeTimer <= 0)
                {
                    // After the last credit screen, the title gets 1000 ms to fade in.
                    fadeTimer = 1000;
                    gameState = GameState.StartMenu;
                }
            }else if (gameState == GameState.Start || gameState == GameState.Play ||
                    gameState == GameState.Script || gameState == GameState.GameOver){
                // Play and its related states draw the level with the real frame time.
                level.Draw(gameTime,spriteBatch);
            }
            // DrawHud runs for every state except loading, which returned early above.
            DrawHud(gameTime);

            // base.Draw lets registered drawable components draw after the HUD.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the screen for the current state over whatever Draw rendered, using offsets from
        /// the centre of the title-safe area. It ends with the pause overlay and the join prompts.
        /// </summary>
        private void DrawHud(GameTime gameTime)
        {
            Rectangle titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 hudLocation = new Vector2(titleSafeArea.X, titleSafeArea.Y);
            Vector2 center = new Vector2(titleSafeArea.X + titleSafeArea.Width / 2.0f,
                                         titleSafeArea.Y + titleSafeArea.Height / 2.0f);
            // The scissor is reset to the full viewport, so the HUD is not clipped by whatever
            // rectangle was last set.
            spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            // Immediate mode draws each sprite in call order, so later draws land on top of
            // earlier ones.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // Only the pause branch sets this. It is drawn near the end, so the pause menu sits
            // above everything except the join prompts.
            Texture2D menuOverlay = null;

            if (gameState==GameState.Play)
            {
                string timeString = "TIME: " + level.TimeRemaining.Minutes.ToString("00") + ":" + level.TimeRemaining.Seconds.ToString("00");
                Color timeColor;
                if (level.TimeRemaining > WarningTime ||
                    level.ReachedExit ||
                    (int)level.TimeRemaining.TotalSeconds % 2 == 0)
                {
                    timeColor = Color.Yellow;
                }
                else
                {
                    timeColor = Color.Red;
                }
                float timeHeight = hudFont.MeasureString(timeString).Y;
            }
            if (gameState == GameState.NextAgainMenu)
            {
                string timeString = "TIME: " + level.TimeRemaining.Minutes.ToString("00") + ":" + level.TimeRemaining.Seconds.ToString("00");
                Color timeColor;
                if (level.TimeRemaining > WarningTime  ||
                    level.ReachedExit ||
                    (int)level.TimeRemaining.TotalSeconds % 2 == 0)
                {
                    timeColor = Color.Yellow;
                }
                else
                {
                    timeColor = Color.Red;
                }
                float timeHeight = hudFont.MeasureString(timeString).Y;

                // When a further stage exists, the three-option overlay is shown; otherwise the
                // two-option overlay is shown.
                if (levelIndex<maxStage)
                {
                    Vector2 position = new Vector2(nextreplayexitOverlay.Width, nextreplayexitOverlay.Height);
                    spriteBatch.Draw(nextreplayexitOverlay, center - position / 2,  Color.White);
                } else {
                    Vector2 position = new Vector2(replayexitOverlay.Width, replayexitOverlay.Height);
                    spriteBatch.Draw(replayexitOverlay, center - position / 2,  Color.White);
                }
                // The highlight moves across three horizontal slots at x offsets of -272, -71 and
                // 120.
                Vector2 menuPos = new Vector2(-270, 50);
                switch (menuItem)
                {
                    case 0:
                        menuPos = new Vector2(-272, -18);
                        spriteBatch.Draw(select31, menuPos + center, Color.White);
                        break;
                    case 1:
                        menuPos = new Vector2(-71f, -18);
                        spriteBatch.Draw(select31, menuPos + center, Color.White);
                        break;
                    case 2:
                        menuPos = new Vector2(120f, -18);
                        spriteBatch.Draw(select31, menuPos + center, Color.White);
                        break;
                    default:
                        menuPos = new Vector2(178, -18);
                        break;
                }
            }

            // Nothing screen-specific is drawn during Initialization, so only the join prompts at
            // the end can appear then.
            if (gameState != GameState.Initialization){
                if (gameState == GameState.StartMenu) 
                {
                    Vector2 position = new Vector2(title.Width, title.Height);
                    if (Guide.IsTrialMode){
                        // The alpha is (1000 - fadeTimer) / 1000. For example, fadeTimer 250 draws
                        // the title at 0.75 alpha, and 0 draws it fully opaque.
                        spriteBatch.Draw(titletrial, center - position / 2, new Color(Color.White,(1000-fadeTimer)/1000f));
                    } else{
                        spriteBatch.Draw(title, center - position / 2, new Color(Color.White, (1000 - fadeTimer) / 1000f));
                    }

                    // The crystal sits 48 pixels lower for each item: 60 + 48 × menuItem, so item
                    // 2 is at y 156.
                    Vector2 menuPos = new Vector2(-130, 50);
                    switch (menuItem)
                    {
                        case 0:
                            menuPos = new Vector2(-172f, 60);
                            break;
                        case 1:
                            menuPos = new Vector2(-172f, 108);
                            break;
                        case 2:
                            menuPos = new Vector2(-172f, 156);
                            break;
                        case 3:
                            menuPos = new Vector2(-172f, 204);
                            break;
                        case 4:
                            menuPos = new Vector2(-172f, 252);
                            break;
                        default:
                            menuPos = new Vector2(-172, 210);
                            break;
                    }
                    var sourceRectangle = new Rectangle(0, 0, 25, 25);
                    // The crystal fades in together with the title, using the same alpha.
                    spriteBatch.Draw(select, menuPos + center, sourceRectangle, new Color(Color.White,(1000 - fadeTimer) / 1000f));
                }else if (gameState == GameState.Menu1p)
                {
                    // The one-player menu cursor has three vertical slots, each about 105 pixels
                    // apart.
                    Vector2 position= new Vector2(startmenuOverlay0.Width, startmenuOverlay0.Height);
                    spriteBatch.Draw(startmenuOverlay0, center - position / 2,  Color.White);

                    Vector2 menuPos = new Vector2(-130, 50);
                    switch (menuItem)
                    {
                        case 0:
                            menuPos = new Vector2(-362f, -116f);
                            break;
                        case 1:
                            menuPos = new Vector2(-362f, -10f);
                            break;
                        case 2:
                            menuPos = new Vector2(-362f, 94f);
                            break;
                        case 3:
                            menuPos = new Vector2(-130f, 176f);
                            break;
                        case 4:
                            menuPos = new Vector2(-130f, 219f);
                            break;
                        default:
                            menuPos = new Vector2(-130, 50);
                            break;
                    }
                    var sourceRectangle = new Rectangle(0, 0, 25, 25);
                    spriteBatch.Draw(select, menuPos + center, sourceRectangle, Color.White);
                }else if (gameState == GameState.Menu1pNom)
                {
                    Vector2 position = new Vector2(startmenuOverlay0.Width, startmenuOverlay0.Height);
                    spriteBatch.Draw(startmenuOverlay0, center - position / 2,  Color.White);
                    // Below 30 stages, the three-cell submenu is shown. From 30 on, the five-cell
                    // version with the second row appears.
                    if (maxStage<30)
                    {
                        position = new Vector2(startmenuOverlay4.Width, startmenuOverlay4.Height);
                        spriteBatch.Draw(startmenuOverlay4, center - position / 2,  Color.White);

                        Vector2 menuPos = new Vector2(-130, 50);
                        switch (menuItem)
                        {
                            case 0:
                                menuPos = new Vector2(-278, -19);
                                spriteBatch.Draw(select31, menuPos + center, Color.White);
                                break;
                            case 1:
                                menuPos = new Vector2(-91, -19);
                                spriteBatch.Draw(select31, menuPos + center, Color.White);
                                break;
                            case 2:
                                menuPos = new Vector2(92, -18);
                                spriteBatch.Draw(select32, menuPos + center, Color.White);
                                break;
                            default:
                                menuPos = new Vector2(178, -18);
                                break;
                        }
                    }else
                    {
                        position = new Vector2(startmenuOverlay4.Width, startmenuOverlay4.Height);
                        spriteBatch.Draw(startmenuOverlay5, center - position / 2,  Color.White);

                        Vector2 menuPos = new Vector2(-130, 50);
                        switch (menuItem)
                        {
                            case 0:
                                menuPos = new Vector2(-278, -19);
                                spriteBatch.Draw(select31, menuPos + center, Color.White);
                                break;
                            case 1:
                                menuPos = new Vector2(-91, -19);
                                spriteBatch.Draw(select31, menuPos + center, Color.White);
                                break;
                            case 2:
                                menuPos = new Vector2(92, -19);
                                spriteBatch.Draw(select32, menuPos + center, Color.White);
                                break;
                            case 3:
                                menuPos = new Vector2(-278, 42);
                                spriteBatch.Draw(select33, menuPos + center, Color.White);
                                break;
                            case 4:
                                menuPos = new Vector2(28, 42);
                                spriteBatch.Draw(select34, menuPos + center, Color.White);
                                break;
                            default:
                                menuPos = new Vector2(178, -18);
                                break;
                        }
                    }
                }else if (gameState == GameState.Menu1pSelect || gameState == GameState.Menu1pNomSelect)
                {
                    // The stage grid is five cells per row. The cell for index i sits at (-118 +
                    // 72 × (i % 5), -171 + 43 × (i / 5)), so index 12 is at (26, -85).
                    Vector2 position = new Vector2(startmenuOverlay2.Width, startmenuOverlay2.Height);
                    spriteBatch.Draw(startmenuOverlay2, center - position / 2,  Color.White);

                    Int32 xInc = (menuItem % 5);
                    Int32 yInc = (menuItem-xInc) / 5;
                    Vector2 pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    // Every cell above maxStage is covered with the locked image, up to cell 29.
                    for (Int32 inc = maxStage + 1; inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        spriteBatch.Draw(noStage, pagePos + center,  Color.White);
                    }
                    // Each unlocked cell gets up to four badges, one at each corner offset, for
                    // the completion flags 0 to 3 that are true for it.
                    for (Int32 inc = 0; inc <= maxStage && inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        if (SaveClass.GetCompletionFactor(inc, 0))
                        {
                            var pagePos2 = new Vector2(10, -1);
                            spriteBatch.Draw(mini_P, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 1))
                        {
                            var pagePos2 = new Vector2(37, -1);
                            spriteBatch.Draw(mini_G, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 2))
                        {
                            var pagePos2 = new Vector2(10, 17);
                            spriteBatch.Draw(mini_P_N, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 3))
                        {
                            var pagePos2 = new Vector2(37, 17);
                            spriteBatch.Draw(mini_G_N, pagePos + pagePos2 + center,  Color.White);
                        }
                    }


                    // The selection box is drawn last on the grid, over the badges of the
                    // highlighted cell.
                    xInc = (menuItem % 5);
                    yInc = (menuItem - xInc) / 5;
                    pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    spriteBatch.Draw(selectStage, pagePos + center,  Color.White);

                    //times
                    newSaveState.refreshHighScore(menuItem);

                    // The refreshHighScore call above fills tempHighScore and tempGemHighScore for
                    // the highlighted stage. Each of their three slots is drawn as one line of a
                    // column.
                    pagePos = new Vector2(-272, 120);
                    String highScore_P = "";
                    String highScore_G = "";
                    // Stored values are multiplied by 10 to get milliseconds, so they count
                    // hundredths of a second. For example, 12345 gives 123,450 ms, shown as
                    // 02:03:45.
                    TimeSpan time = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[0] * 10);
                    TimeSpan time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[1] * 10);
                    TimeSpan time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[2] * 10);
                    // A slot holding 60000 is shown as a gray 00:00:00 placeholder instead of a
                    // formatted time.
                    if (SaveClass.tempHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempHighScore[1] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    // The yellow and gray strings are drawn at the same spot. Each line has text
                    // in one and a space in the other, so recorded times show in yellow and empty
                    // slots in gray.
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    // The second column shows the tempGemHighScore slots, using the same format
                    // and placeholder rule.
                    pagePos = new Vector2(-43, 120);
                    highScore_P = "";
                    highScore_G = "";
                    time = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[0] * 10);
                    time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[1] * 10);
                    time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[2] * 10);
                    if (SaveClass.tempGemHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempGemHighScore[1] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempGemHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    // The completion text from SaveClass goes in the third column.
                    pagePos = new Vector2(200, 120);

                    spriteBatch.DrawString(hudFont, completion, pagePos + center, Color.Yellow);
                }else if (gameState == GameState.Menu2p)
                {
                    // The two-player menu cursor uses the same vertical slots as the one-player
                    // menu.
                    Vector2 position= new Vector2(startmenuOverlay1.Width, startmenuOverlay1.Height);
                    spriteBatch.Draw(startmenuOverlay1, center - position / 2, Color.White);

                    Vector2 menuPos = new Vector2(-130, 50);
                    switch (menuItem)
                    {
                        case 0:
                            menuPos = new Vector2(-362, -116);
                            break;
                        case 1:
                            menuPos = new Vector2(-362, -10);
                            break;
                        case 2:
                            menuPos = new Vector2(-362, 98);
                            break;
                        case 3:
                            menuPos = new Vector2(-130, 184);
                            break;
                        case 4:
                            menuPos = new Vector2(-130, 219);
                            break;
                        default:
                            menuPos = new Vector2(-130, 50);
                            break;
                    }
                    var sourceRectangle = new Rectangle(0, 0, 25, 25);
                    spriteBatch.Draw(select, menuPos + center, sourceRectangle, Color.White);
                    // The lock image covers the second and third modes until maxStage reaches 30,
                    // matching the input lock.
                    if (maxStage < 30)
                    {
                        menuPos = new Vector2(-332, -38);
                        spriteBatch.Draw(selectLock, menuPos + center, Color.White);
                        menuPos = new Vector2(-332, 70);
                        spriteBatch.Draw(selectLock, menuPos + center, Color.White);
                    }
                }else if (gameState == GameState.Menu2pSpdVs)
                {
                    // The speed-versus grid shows the same stage grid, badges and best-time
                    // columns as the one-player select screen.
                    Vector2 position = new Vector2(startmenuOverlay2.Width, startmenuOverlay2.Height);
                    spriteBatch.Draw(startmenuOverlay2, center - position / 2,  Color.White);

                    Int32 xInc = (menuItem % 5);
                    Int32 yInc = (menuItem-xInc) / 5;
                    Vector2 pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    for (Int32 inc = maxStage + 1; inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        spriteBatch.Draw(noStage, pagePos + center,  Color.White);
                    }
                    for (Int32 inc = 0; inc <= maxStage && inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        if (SaveClass.GetCompletionFactor(inc, 0))
                        {
                            var pagePos2 = new Vector2(10, -1);
                            spriteBatch.Draw(mini_P, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 1))
                        {
                            var pagePos2 = new Vector2(37, -1);
                            spriteBatch.Draw(mini_G, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 2))
                        {
                            var pagePos2 = new Vector2(10, 17);
                            spriteBatch.Draw(mini_P_N, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 3))
                        {
                            var pagePos2 = new Vector2(37, 17);
                            spriteBatch.Draw(mini_G_N, pagePos + pagePos2 + center,  Color.White);
                        }
                    }


                    xInc = (menuItem % 5);
                    yInc = (menuItem - xInc) / 5;
                    pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    spriteBatch.Draw(selectStage, pagePos + center,  Color.White);

                    //times
                    newSaveState.refreshHighScore(menuItem);

                    pagePos = new Vector2(-272, 120);
                    String highScore_P = "";
                    String highScore_G = "";
                    TimeSpan time = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[0] * 10);
                    TimeSpan time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[1] * 10);
                    TimeSpan time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[2] * 10);
                    if (SaveClass.tempHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempHighScore[1] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    pagePos = new Vector2(-43, 120);
                    highScore_P = "";
                    highScore_G = "";
                    time = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[0] * 10);
                    time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[1] * 10);
                    time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[2] * 10);
                    if (SaveClass.tempGemHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempGemHighScore[1] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempGemHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    pagePos = new Vector2(200, 120);

                    spriteBatch.DrawString(hudFont, completion, pagePos + center, Color.Yellow);
                }else if (gameState == GameState.Menu2pGemBrk)
                {
                    // The _2p_cbv grid shows the same grid, badges and best-time columns.
                    Vector2 position = new Vector2(startmenuOverlay2.Width, startmenuOverlay2.Height);
                    spriteBatch.Draw(startmenuOverlay2, center - position / 2, Color.White);

                    Int32 xInc = (menuItem % 5);
                    Int32 yInc = (menuItem-xInc) / 5;
                    Vector2 pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    for (Int32 inc = maxStage + 1; inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        spriteBatch.Draw(noStage, pagePos + center,  Color.White);
                    }
                    for (Int32 inc = 0; inc <= maxStage && inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        if (SaveClass.GetCompletionFactor(inc, 0))
                        {
                            var pagePos2 = new Vector2(10, -1);
                            spriteBatch.Draw(mini_P, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 1))
                        {
                            var pagePos2 = new Vector2(37, -1);
                            spriteBatch.Draw(mini_G, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 2))
                        {
                            var pagePos2 = new Vector2(10, 17);
                            spriteBatch.Draw(mini_P_N, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 3))
                        {
                            var pagePos2 = new Vector2(37, 17);
                            spriteBatch.Draw(mini_G_N, pagePos + pagePos2 + center,  Color.White);
                        }
                    }


                    xInc = (menuItem % 5);
                    yInc = (menuItem - xInc) / 5;
                    pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    spriteBatch.Draw(selectStage, pagePos + center, Color.White);

                    //times
                    newSaveState.refreshHighScore(menuItem);

                    pagePos = new Vector2(-272, 120);
                    String highScore_P = "";
                    String highScore_G = "";
                    TimeSpan time = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[0] * 10);
                    TimeSpan time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[1] * 10);
                    TimeSpan time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[2] * 10);
                    if (SaveClass.tempHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempHighScore[1] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    pagePos = new Vector2(-43, 120);
                    highScore_P = "";
                    highScore_G = "";
                    time = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[0] * 10);
                    time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[1] * 10);
                    time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[2] * 10);
                    if (SaveClass.tempGemHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempGemHighScore[1] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempGemHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    pagePos = new Vector2(200, 120);

                    spriteBatch.DrawString(hudFont, completion, pagePos + center, Color.Yellow);
                }else if (gameState == GameState.HighScore)
                {
                    // The high-score screen reuses the grid and best-time columns for browsing
                    // stages.
                    Vector2 position= new Vector2(startmenuOverlay2.Width, startmenuOverlay2.Height);
                    spriteBatch.Draw(startmenuOverlay2, center - position / 2, Color.White);

                    Int32 xInc = (menuItem % 5);
                    Int32 yInc = (menuItem-xInc) / 5;
                    Vector2 pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    for (Int32 inc = maxStage + 1; inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        spriteBatch.Draw(noStage, pagePos + center,  Color.White);
                    }
                    for (Int32 inc = 0; inc <= maxStage && inc < 30; inc++)
                    {
                        xInc = (inc % 5);
                        yInc = (inc - xInc) / 5;
                        pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                        if (SaveClass.GetCompletionFactor(inc, 0))
                        {
                            var pagePos2 = new Vector2(10, -1);
                            spriteBatch.Draw(mini_P, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 1))
                        {
                            var pagePos2 = new Vector2(37, -1);
                            spriteBatch.Draw(mini_G, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 2))
                        {
                            var pagePos2 = new Vector2(10, 17);
                            spriteBatch.Draw(mini_P_N, pagePos + pagePos2 + center,  Color.White);
                        }
                        if (SaveClass.GetCompletionFactor(inc, 3))
                        {
                            var pagePos2 = new Vector2(37, 17);
                            spriteBatch.Draw(mini_G_N, pagePos + pagePos2 + center, Color.White);
                        }
                    }


                    xInc = (menuItem % 5);
                    yInc = (menuItem - xInc) / 5;
                    pagePos = new Vector2(-118 + (xInc * 72), -171 + (yInc * 43));
                    spriteBatch.Draw(selectStage, pagePos + center,  Color.White);

                    //times
                    newSaveState.refreshHighScore(menuItem);

                    pagePos = new Vector2(-272, 120);
                    String highScore_P = "";
                    String highScore_G = "";
                    TimeSpan time = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[0] * 10);
                    TimeSpan time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[1] * 10);
                    TimeSpan time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempHighScore[2] * 10);
                    if (SaveClass.tempHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempHighScore[3] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    pagePos = new Vector2(-43, 120);
                    highScore_P = "";
                    highScore_G = "";
                    time = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[0] * 10);
                    time2 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[1] * 10);
                    time3 = new TimeSpan(0, 0, 0, 0, SaveClass.tempGemHighScore[2] * 10);
                    if (SaveClass.tempGemHighScore[0] == 60000) {
                        highScore_P = " ";
                        highScore_G = "00:00:00";
                    } else {
                        highScore_P = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ":" + (time.Milliseconds / 10).ToString("00");
                        highScore_G = " ";
                    }
                    if (SaveClass.tempGemHighScore[2] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + "\n" + time2.Minutes.ToString("00") + ":" + time2.Seconds.ToString("00") + ":" + (time2.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    if (SaveClass.tempGemHighScore[3] == 60000) {
                        highScore_P = highScore_P + "\n ";
                        highScore_G = highScore_G + "\n00:00:00";
                    } else {
                        highScore_P = highScore_P + " \n" + time3.Minutes.ToString("00") + ":" + time3.Seconds.ToString("00") + ":" + (time3.Milliseconds / 10).ToString("00");
                        highScore_G = highScore_G + "\n ";
                    }
                    
                    spriteBatch.DrawString(hudFont, highScore_P, pagePos + center, Color.Yellow);
                    spriteBatch.DrawString(hudFont, highScore_G, pagePos + center, Color.Gray);

                    pagePos = new Vector2(200, 120);

                    spriteBatch.DrawString(hudFont, completion, pagePos + center, Color.Yellow);
                }else if (gameState == GameState.Credits)
                {
                    // A credit screen fades in while fadeTimer is above 4000, holds at full, and
                    // fades out below 1000. For example, 4500 gives 0.5 alpha on the way in, and
                    // 300 gives 0.3 on the way out.
                    Vector2 position= new Vector2(splash1.Width, splash1.Height);
                    Color sc;
                    if (fadeTimer > 4000) {
                        sc = new Color(Color.White, (5000 - fadeTimer) / 1000f);
                    } else if (fadeTimer < 1000) {
                        sc = new Color(Color.White, fadeTimer / 1000f);
                    } else {
                        sc = Color.White;
                    }
                    spriteBatch.Draw(splash1, center - position / 2, sc);
                }else if (gameState == GameState.Credits_2)
                {
                    // The second credit screen uses the same fade curve.
                    Vector2 position= new Vector2(splash2.Width, splash2.Height);
                    Color sc;
                    if (fadeTimer > 4000) {
                        sc = new Color(Color.White, (5000 - fadeTimer) / 1000f);
                    } else if (fadeTimer < 1000) {
                        sc = new Color(Color.White, fadeTimer / 1000f);
                    } else {
                        sc = Color.White;
                    }
                    spriteBatch.Draw(splash2, center - position / 2, sc);
                }else if (gameState == GameState.Credits_3)
                {
                    // The third credit screen uses the same fade curve.
                    Vector2 position= new Vector2(splash3.Width, splash3.Height);
                    Color sc;
                    if (fadeTimer > 4000) {
                        sc = new Color(Color.White, (5000 - fadeTimer) / 1000f);
                    } else if (fadeTimer < 1000) {
                        sc = new Color(Color.White, fadeTimer / 1000f);
                    } else {
                        sc = Color.White;
                    }
                    spriteBatch.Draw(splash3, center - position / 2, sc);
                }else if (gameState == GameState.Play_Before || gameState == GameState.Play_Before2)
                {
                    // Splashes are centred using splashafter's size.
                    Vector2 position = new Vector2(splashafter.Width, splashafter.Height);
                    Single Alpha=1f;
                    // A positive timer is a fade-out: alpha is fadeTimer / 1000, so 400 ms left
                    // gives 0.4. At 0 the hint screen hands over to Play.
                    if (fadeTimer > 0) {
                        if ((fadeTimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds) > 0) {
                            Alpha = fadeTimer / 1000f;
                        } else {
                            fadeTimer = 0;
                            Alpha = 0f;
                            if (gameState == GameState.Play_Before2) {
                                gameState = GameState.Play;
                            }
                        }
                    } else if (fadeTimer < 0) {
                        if ((fadeTimer += (Int32)gameTime.ElapsedGameTime.TotalMilliseconds) < 0) {
                            Alpha = (1000 + fadeTimer) / 1000f;
                        } else {
                            Alpha = 1f;
                            fadeTimer = 0;
                        }
                    }
                    // An opaque black layer hides the level on Play_Before, and on Play_Before2
                    // once any fade-out has finished. During the fade-out the level shows through.
                    if (gameState==GameState.Play_Before || fadeTimer <= 0) {
                        spriteBatch.Draw(blackGrid, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.Black);
                    }
                    // The chapter splash stays underneath while the hint is up, except in the
                    // tutorial or when no chapter splash was kept.
                    if (gameState != GameState.Play && gameplayerState != GamePlayerState._1p_tut && splashbefore!=null && fadeTimer<=0)
                    {
                        spriteBatch.Draw(splashbefore, center - position / 2, Color.White);
                    }

                    // The black layer at the current alpha fades the splash above it in or out.
                    spriteBatch.Draw(blackGrid, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), new Color(Color.Black,Alpha));

                    // Once play begins, the splash manager is unloaded and replaced, since its
                    // textures are no longer valid. splashbefore is cleared so that it is not
                    // drawn again.
                    if (gameState == GameState.Play)
                    {
                        SplashContent.Unload();
                        splashbefore = null;
                        SplashContent = new ContentManager(Services, "Content");
                    }else
                    {
                        // splashafter is the chapter opening splash on Play_Before and the hint on
                        // Play_Before2. It is drawn at the fading alpha.
                        spriteBatch.Draw(splashafter, center - position / 2, new Color(Color.White,Alpha));
                    }
                }else if (gameState == GameState.Play_After)
                {
                    // The end-of-chapter splash and the black layer share one alpha, (1000 -
                    // fadeTimer) / 1000, which rises to full over the first second. The timer then
                    // stays at 0.
                    Vector2 position = new Vector2(splashbefore.Width, splashbefore.Height);
                    Single Alpha = 1f;
                    if (fadeTimer > 0) {
                        Alpha = (1000 - fadeTimer) / 1000f;
                        fadeTimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds;
                    } else {
                        fadeTimer = 0;
                    }
                    spriteBatch.Draw(blackGrid, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), new Color(Color.Black, Alpha));

                    spriteBatch.Draw(splashbefore, center - position / 2, new Color(Color.White, Alpha));
                    // The popup's alpha uses the same formula, starting from poptimer. It stays
                    // below zero, and so undrawn, until poptimer drops under 1000. From 2500 that
                    // takes about 1.5 s, and it reaches full alpha at 0.
                    if (poptimer > 0) {
                        Alpha = (1000 - poptimer) / 1000f;
                        poptimer -= (Int32)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (poptimer < 0) {
                            poptimer = 0;
                        }
                        if (Alpha > 0) {
                            spriteBatch.Draw(splashpop, center - position / 2, new Color(Color.White, Alpha));
                        }
                    } else if (poptimer == 0) {
                        // At 0 the popup stays fully visible until continue is pressed. poptimer
                        // -1 skips both branches, so no popup shows.
                        spriteBatch.Draw(splashpop, center - position / 2, Color.White);
                    }
                }else if (gameState == GameState.Menu){
                    // The pause branch only picks the overlay; it is drawn near the end of this
                    // method.
                    switch(menuItem) {
                        case 0:
                            menuOverlay = menuOverlay0;
                        break;

                        case 1:
                            menuOverlay = menuOverlay1;
                        break;

                        case 2:
                            menuOverlay = menuOverlay2;
                        break;
                    }
                }else if (gameState == GameState.Config){
                    Vector2 position = new Vector2(config.Width, config.Height);
                    // The one-player layout is shown until a second player joins.
                    if (PlayerConnected <= 1) {
                        spriteBatch.Draw(config2, center - position / 2, Color.White);
                    } else {
                        spriteBatch.Draw(config, center - position / 2, Color.White);
                    }

                    Vector2 menuPos = new Vector2(-130, 50);
                    menuPos = new Vector2(0, 0);



                    var item = -1;

                    // The life-setting label is cut from the icon strip: one 91-pixel label for 3
                    // and another for any other value.
                    if (newConfig.hp == 3) {
                        spriteBatch.Draw(configButtons, new Vector2(34, -153) + center, new Rectangle(650, 0, 91, 19), Color.White);
                    }else {
                        spriteBatch.Draw(configButtons, new Vector2(34, -153) + center, new Rectangle(559, 0, 91, 19), Color.White);
                    }

                    // Each column starts with four fixed icons taken from frames 8 to 11 of the
                    // 43-pixel strip (x 344 to 473).
                    spriteBatch.Draw(configButtons, new Vector2(58, -117) + center, new Rectangle(344, 0, 43, 19), Color.White);
                    spriteBatch.Draw(configButtons, new Vector2(58, -81) + center, new Rectangle(387, 0, 43, 19), Color.White);
                    spriteBatch.Draw(configButtons, new Vector2(58, -45) + center, new Rectangle(430, 0, 43, 19), Color.White);
                    spriteBatch.Draw(configButtons, new Vector2(58, -9) + center, new Rectangle(473, 0, 43, 19), Color.White);

                    // Each binding maps to a strip frame: X 0, Y 1, A 2, B 3, LB 4, LT 5, RB 6, RT
                    // 7. For example, RT reads x 301. While that action waits for a press, frame
                    // 12 (x 516) is shown, and Back, meaning unbound, draws nothing.
                    if (toggleChoose && menuItem == 5) {
                        item = 12;
                    }else if (newConfig.Btn_1pColour == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_1pColour == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_1pColour == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_1pColour == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_1pColour == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_1pColour == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_1pColour == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_1pColour == Buttons.RightTrigger) {
                        item = 7;
                    }else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(58, 27) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }

                    // The jump binding uses the same frame mapping, one row lower.
                    if (toggleChoose && menuItem == 6) {
                        item = 12;
                    }else if (newConfig.Btn_1pJump == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_1pJump == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_1pJump == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_1pJump == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_1pJump == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_1pJump == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_1pJump == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_1pJump == Buttons.RightTrigger) {
                        item = 7;
                    }else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(58, 63) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }

                    // The attack binding uses the same frame mapping.
                    if (toggleChoose && menuItem == 7) {
                        item = 12;
                    }else if (newConfig.Btn_1pAttack == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_1pAttack == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_1pAttack == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_1pAttack == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_1pAttack == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_1pAttack == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_1pAttack == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_1pAttack == Buttons.RightTrigger) {
                        item = 7;
                    }else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(58, 99) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }

                    // The ghost binding uses the same frame mapping.
                    if (toggleChoose && menuItem == 8) {
                        item = 12;
                    }else if (newConfig.Btn_1pGhost == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_1pGhost == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_1pGhost == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_1pGhost == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_1pGhost == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_1pGhost == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_1pGhost == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_1pGhost == Buttons.RightTrigger) {
                        item = 7;
                    }else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(58, 135) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }

                    // The armour binding uses the same frame mapping, in the last row.
                    if (toggleChoose && menuItem == 9) {
                        item = 12;
                    }else if (newConfig.Btn_1pArmour == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_1pArmour == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_1pArmour == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_1pArmour == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_1pArmour == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_1pArmour == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_1pArmour == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_1pArmour == Buttons.RightTrigger) {
                        item = 7;
                    }else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(58, 171) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }

                    // Player two's column repeats the fixed icons and frame mapping at x 178. It
                    // reads toggleChoose2 and menuItem2 instead of player one's flags.
                    spriteBatch.Draw(configButtons, new Vector2(178, -117) + center, new Rectangle(344, 0, 43, 19), Color.White);
                    spriteBatch.Draw(configButtons, new Vector2(178, -81) + center, new Rectangle(387, 0, 43, 19), Color.White);
                    spriteBatch.Draw(configButtons, new Vector2(178, -45) + center, new Rectangle(430, 0, 43, 19), Color.White);
                    spriteBatch.Draw(configButtons, new Vector2(178, -9) + center, new Rectangle(473, 0, 43, 19), Color.White);

                    if (toggleChoose2 && menuItem2 == 5) {
                        item = 12;
                    }else if (newConfig.Btn_2pColour == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_2pColour == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_2pColour == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_2pColour == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_2pColour == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_2pColour == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_2pColour == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_2pColour == Buttons.RightTrigger) {
                        item = 7;
                    } else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(178, 27) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }
                    if (toggleChoose2 && menuItem2 == 6) {
                        item = 12;
                    }else if (newConfig.Btn_2pJump == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_2pJump == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_2pJump == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_2pJump == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_2pJump == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_2pJump == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_2pJump == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_2pJump == Buttons.RightTrigger) {
                        item = 7;
                    } else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(178, 63) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }
                    if (toggleChoose2 && menuItem2 == 7) {
                        item = 12;
                    }else if (newConfig.Btn_2pAttack == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_2pAttack == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_2pAttack == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_2pAttack == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_2pAttack == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_2pAttack == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_2pAttack == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_2pAttack == Buttons.RightTrigger) {
                        item = 7;
                    } else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(178, 99) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }
                    if (toggleChoose2 && menuItem2 == 8) {
                        item = 12;
                    }else if (newConfig.Btn_2pGhost == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_2pGhost == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_2pGhost == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_2pGhost == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_2pGhost == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_2pGhost == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_2pGhost == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_2pGhost == Buttons.RightTrigger) {
                        item = 7;
                    } else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(178, 135) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }
                    if (toggleChoose2 && menuItem2 == 9) {
                        item = 12;
                    }else if (newConfig.Btn_2pArmour == Buttons.X) {
                        item = 0;
                    } else if (newConfig.Btn_2pArmour == Buttons.Y) {
                        item = 1;
                    } else if (newConfig.Btn_2pArmour == Buttons.A) {
                        item = 2;
                    } else if (newConfig.Btn_2pArmour == Buttons.B) {
                        item = 3;
                    } else if (newConfig.Btn_2pArmour == Buttons.LeftShoulder) {
                        item = 4;
                    } else if (newConfig.Btn_2pArmour == Buttons.LeftTrigger) {
                        item = 5;
                    } else if (newConfig.Btn_2pArmour == Buttons.RightShoulder) {
                        item = 6;
                    } else if (newConfig.Btn_2pArmour == Buttons.RightTrigger) {
                        item = 7;
                    } else {
                        item = -1;
                    }
                    
                    if (item != -1) {
                        spriteBatch.Draw(configButtons, new Vector2(178, 171) + center, new Rectangle(43 * item, 0, 43, 19), Color.White);
                    }

                    // Player one's highlight sits at x 22, about 36 pixels lower per item for
                    // items 0 to 9. Items 10 and 11 are the save and reset buttons along the
                    // bottom.
                    switch(menuItem) {
                        case 0:
                            menuPos = new Vector2(22, -157);
                        break;
                        case 1:
                            menuPos = new Vector2(22, -121);
                            break;
                        case 2:
                            menuPos = new Vector2(22, -85);
                            break;
                        case 3:
                            menuPos = new Vector2(22, -49);
                            break;
                        case 4:
                            menuPos = new Vector2(22, -13);
                            break;
                        case 5:
                            menuPos = new Vector2(22, 22);
                            break;
                        case 6:
                            menuPos = new Vector2(22, 58);
                            break;
                        case 7:
                            menuPos = new Vector2(22, 93);
                            break;
                        case 8:
                            menuPos = new Vector2(22, 129);
                            break;
                        case 9:
                            menuPos = new Vector2(22, 165);
                            break;
                        case 10:
                            menuPos = new Vector2(-256, 248);
                            break;
                        case 11:
                            menuPos = new Vector2(97, 248);
                            break;
                        default:
                            menuPos = new Vector2(97, 50);
                            break;
                    }

                    spriteBatch.Draw(configSelect, menuPos + center,  Color.White);
                    // Player two's highlight uses the same rows at x 140.
                    switch(menuItem2) {
                        case 0:
                            menuPos = new Vector2(142, -157);
                            break;
                        case 1:
                            menuPos = new Vector2(140, -121);
                            break;
                        case 2:
                            menuPos = new Vector2(140, -85);
                            break;
                        case 3:
                            menuPos = new Vector2(140, -49);
                            break;
                        case 4:
                            menuPos = new Vector2(140, -13);
                            break;
                        case 5:
                            menuPos = new Vector2(140, 22);
                            break;
                        case 6:
                            menuPos = new Vector2(140, 58);
                            break;
                        case 7:
                            menuPos = new Vector2(140, 93);
                            break;
                        case 8:
                            menuPos = new Vector2(140, 129);
                            break;
                        case 9:
                            menuPos = new Vector2(140, 165);
                            break;
                        case 10:
                            menuPos = new Vector2(140, 171);
                            break;
                        default:
                            menuPos = new Vector2(-130, 50);
                            break;
                    }
                    spriteBatch.Draw(configSelect, menuPos + center,  Color.White);
                }else if (gameState == GameState.Start || gameState == GameState.Play ||
                        gameState == GameState.Script || gameState == GameState.GameOver)
                {
                    if(level.TimeRemaining == TimeSpan.Zero)
                    {
                        if (level.ReachedExit)
                        {
                        }
                    }else if(gameplayerState==GamePlayerState._1p)
                    {
                        if (!level.Player.IsAlive)
                        {
                        }
                    }else 
                    {
                        if(gameplayerState==GamePlayerState._2p_srv)
                        {
                        }
                    }
                }
            }


            // The pause overlay is drawn after everything else so that it covers the frozen level
            // and the other layers.
            if (menuOverlay!=null)
            {
                Vector2 position= new Vector2(menuOverlay.Width, menuOverlay.Height);
                spriteBatch.Draw(menuOverlay, center - position / 2,  Color.White);
            }

            // The player-one join prompt shows whenever nobody has joined. The player-two prompt
            // shows only on two-player screens while one player has joined.
            if (PlayerConnected <= 0){
                Vector2 position= new Vector2(input1Overlay.Width, -300);
                spriteBatch.Draw(input1Overlay, center - position / 2,  Color.White);
            }else if (PlayerConnected <= 1){
                if (gameState == GameState.Menu2p ||
                    gameState == GameState.Menu2pGemBrk || gameState == GameState.Menu2pGemVs ||
                    gameState == GameState.Menu2pSpdCoop || gameState == GameState.Menu2pSpdVs )
                { 
                    Vector2 position = new Vector2(input2Overlay.Width, -340);
                    spriteBatch.Draw(input2Overlay, center - position / 2, Color.White);
                }
            }
            // The End call ends the batch that opened at the top of DrawHud.
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the text twice: a black copy offset one pixel right and down, then the coloured
        /// text on top, which gives it a drop shadow.
        /// </summary>
        private void DrawShadowedString(SpriteFont font, string value, Vector2 position, Color color)
        {
            spriteBatch.DrawString(font, value, position + new Vector2(1.0f, 1.0f), Color.Black);
            spriteBatch.DrawString(font, value, position, color);
        }

    }
}

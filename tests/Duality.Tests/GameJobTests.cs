/*
 * Plays the real game through GameRunner, pressing pad One's buttons frame by frame, and checks
 * which GameState, mode, stage and settings each path through the menus lands on: start-up, story,
 * tutorial, stage select, pause, options, credits, the trial's purchase box, leaving, and the
 * three versus modes. Every game starts with its own fresh save folder, and Press holds a button
 * two frames and releases it two, so each press moves a menu one step. Several tests set fields
 * such as maxStage directly to unlock choices without playing for them.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duality.Tests
{
    public class GameJobTests
    {
        [Fact]
        public void StartOpensTheFindPlayerScreen()
        {
            using (PlatformerGame game = GameRunner.Start())
            {
                // Three frames without input leave the game waiting for a player, with the HUD
                // font already loaded.
                game.Frames(3);
                Assert.NotNull(game.Get<SpriteFont>("hudFont"));
                Assert.Equal(GameState.Initialization, game.gameState);
                Assert.Equal(0, game.PlayerConnected);
            }
        }

        [Fact]
        public void ConnectingWithAReachesTheTitleMenuThroughTheSplashesAndCredits()
        {
            using (PlatformerGame game = GameRunner.Start())
            {
                // The first A connects pad One as player one and opens the credits screens; each
                // further A steps one screen, and the fourth reaches the title.
                game.Press(Buttons.A);
                Assert.Equal(1, game.PlayerConnected);
                // Guide.IsTrialMode has no setter, so the game stays a trial unless PaidGame flips
                // the field behind it.
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(GameState.Credits, game.gameState);
                game.Press(Buttons.A);
                Assert.Equal(GameState.Credits_2, game.gameState);
                game.Press(Buttons.A);
                Assert.Equal(GameState.Credits_3, game.gameState);
                game.Press(Buttons.A);
                Assert.Equal(GameState.StartMenu, game.gameState);
                Assert.Equal(initState.FailureKnown, SaveClass.saveState);
            }
        }

        [Fact]
        public void StoryNewWalksStageOneToItsExit()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                // A opens the one-player menu, Down and A pick the story, and A starts a new one
                // at stage 0 on its chapter screens.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.A);
                Assert.Equal(GameState.Play_Before, game.gameState);
                Assert.Equal(GamePlayerState._1p, game.gameplayerState);
                Assert.Equal(0, game.levelIndex);
                game.EnterStage();
                Assert.False(game.Level().ReachedExit);
                game.WalkToExit();
                // A after the exit goes straight into Play at stage 1; only chapter openings pass
                // through Play_Before.
                game.Press(Buttons.A);
                Assert.Equal(1, game.levelIndex);
                Assert.Equal(GameState.Play, game.gameState);
            }
        }

        [Fact]
        public void EveryLevelTheGameAsksForLoads()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                // Sets mode and stage directly and calls the private loader with false, which Call
                // matches to the overload taking one bool; the tutorial has 6 rooms and the other
                // two modes 30 stages, and each load must keep the index and leave a level in
                // place.
                foreach (GamePlayerState mode in new[] { GamePlayerState._1p_tut, GamePlayerState._1p, GamePlayerState._2p_srv })
                {
                    game.gameplayerState = mode;
                    for (int index = 0; index < (mode == GamePlayerState._1p_tut ? 6 : 30); index++)
                    {
                        game.levelIndex = index;
                        game.Call(mode == GamePlayerState._2p_srv ? "LoadNext2pLevel" : "LoadNext1pLevel", false);
                        Assert.Equal(index, game.levelIndex);
                        Assert.NotNull(game.Level());
                    }
                }
            }
        }

        [Fact]
        public void StoryRunsThroughEveryChapterToTheCreditsAndOpensNewGamePlus()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.A);
                // Stages 0, 5, 10 and so on open a chapter and need EnterStage; the rest only need
                // A to dismiss the title card.
                for (int stage = 0; stage < 30; stage++)
                {
                    Assert.Equal(stage, game.levelIndex);
                    if (stage % 5 == 0)
                        game.EnterStage();
                    else
                        game.Select(Buttons.A);
                    game.WalkToExit();
                    game.Press(Buttons.A);
                    // Stages 4, 9, ..., 29 close a chapter with a Play_After screen that one more
                    // A passes.
                    if (stage % 5 == 4)
                    {
                        Assert.Equal(GameState.Play_After, game.gameState);
                        game.Press(Buttons.A);
                    }
                }
                // After stage 29 the credits roll with maxStage at 30, and three A presses return
                // to the title.
                Assert.Equal(GameState.Credits, game.gameState);
                Assert.Equal(30, game.maxStage);
                game.Select(Buttons.A, Buttons.A, Buttons.A);
                Assert.Equal(GameState.StartMenu, game.gameState);

                // With 30 stages cleared, Down and A in the story choices start New Game Plus from
                // stage 0.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Play_Before, game.gameState);
                Assert.True(game.NGPlus);
                Assert.Equal(0, game.levelIndex);
            }
        }

        [Fact]
        public void StoryContinuesAtItsContinuePointAndStartsAtAChosenStage()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.A);
                game.EnterStage();
                game.WalkToExit();
                // A leaves stage 0's exit, A dismisses stage 1's title card, then Start and the
                // third pause item return to the title.
                game.Select(Buttons.A, Buttons.A, Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.StartMenu, game.gameState);

                // DPadRight and A in the story choices continue from stage 1, the one after the
                // stage just finished.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.DPadRight, Buttons.A);
                Assert.Equal(GameState.Play_Before, game.gameState);
                Assert.Equal(GamePlayerState._1p, game.gameplayerState);
                Assert.False(game.NGPlus);
                Assert.Equal(1, game.levelIndex);

                game.EnterStage();
                game.Select(Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                // Two Rights reach the stage choice, where nomStage starts at 0; one Right moves
                // it to 1, which starts the story at stage 1.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.DPadRight, Buttons.DPadRight, Buttons.A);
                Assert.Equal(GameState.Menu1pNomSelect, game.gameState);
                Assert.Equal(0, game.nomStage);
                game.Select(Buttons.DPadRight, Buttons.A);
                Assert.Equal(GameState.Play_Before, game.gameState);
                Assert.Equal(1, game.levelIndex);
                Assert.Equal(1, game.nomStage);

                // With maxStage at 30, Down and Right in the story choices reach New Game Plus.
                game.maxStage = 30;
                game.EnterStage();
                game.Select(Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.DPadRight, Buttons.A, Buttons.A);
                Assert.Equal(GameState.Play_Before, game.gameState);
                Assert.True(game.NGPlus);
                Assert.Equal(0, game.levelIndex);
            }
        }

        [Fact]
        public void TutorialPlaysItsSixRoomsThenReturnsToTheOnePlayerMenu()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.Select(Buttons.A, Buttons.A);
                Assert.Equal(GamePlayerState._1p_tut, game.gameplayerState);
                // Each tutorial room starts straight in Play; A dismisses its card, and after the
                // sixth the game returns to the one-player menu.
                for (int room = 0; room < 6; room++)
                {
                    Assert.Equal(room, game.levelIndex);
                    Assert.Equal(GameState.Play, game.gameState);
                    game.Select(Buttons.A);
                    game.WalkToExit();
                    game.Press(Buttons.A);
                }
                Assert.Equal(GameState.Menu1p, game.gameState);
            }
        }

        [Fact]
        public void StageSelectOffersNextReplayAndExitAtTheExit()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                // maxStage 3 opens later stages in the stage grid; Right and A there start stage 1
                // in stage-select mode.
                game.maxStage = 3;
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Menu1pSelect, game.gameState);
                game.Select(Buttons.DPadRight, Buttons.A);
                Assert.Equal(GamePlayerState._1p_sel, game.gameplayerState);
                Assert.Equal(1, game.levelIndex);

                game.Select(Buttons.A);
                game.WalkToExit();
                game.Press(Buttons.A);
                Assert.Equal(GameState.NextAgainMenu, game.gameState);
                // In NextAgainMenu the cursor starts on replay: Up and A play the next stage, A
                // alone replays, Down and A exit.
                game.Select(Buttons.DPadUp, Buttons.A);
                Assert.Equal(2, game.levelIndex);
                Assert.Equal(GameState.Play, game.gameState);

                game.Select(Buttons.A);
                game.WalkToExit();
                // Replaying keeps stage 2 but loads it afresh, so the player is no longer at the
                // exit.
                game.Select(Buttons.A, Buttons.A);
                Assert.Equal(2, game.levelIndex);
                Assert.False(game.Level().ReachedExit);

                game.Select(Buttons.A);
                game.WalkToExit();
                // Exiting returns to the grid with menuItem on the stage just played, 2.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Menu1pSelect, game.gameState);
                Assert.Equal(2, game.Get<int>("menuItem"));
            }
        }

        [Fact]
        public void PauseContinuesRestartsAndExitsAndBackOrDeathReloads()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                // After the stage grid opens, A starts its first stage and A dismisses the card.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.A, Buttons.A);
                Level first = game.Level();
                game.Select(Buttons.Start);
                Assert.Equal(GameState.Menu, game.gameState);
                // The first pause item continues with the same Level object; Down and A restart
                // with a new one.
                game.Select(Buttons.A);
                Assert.Equal(GameState.Play, game.gameState);
                Assert.Same(first, game.Level());

                game.Select(Buttons.Start, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Play, game.gameState);
                Assert.NotSame(first, game.Level());

                Level restarted = game.Level();
                // Back also loads a new Level.
                game.Select(Buttons.Back);
                Assert.NotSame(restarted, game.Level());

                Level beforeDeath = game.Level();
                // A dismisses the reloaded stage's card; after OnKilled, A loads the stage again.
                game.Select(Buttons.A);
                beforeDeath.Player.OnKilled(null);
                game.Select(Buttons.A);
                Assert.NotSame(beforeDeath, game.Level());

                // The third pause item leaves to the title.
                game.Select(Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.StartMenu, game.gameState);
            }
        }

        [Fact]
        public void OptionsSetHealthAndBindingsAndRefuseAnUnboundAction()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                // The third title item opens the options; A on the first row sets health to 3, and
                // once maxStage is 30 a further A reaches 999.
                game.Select(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Config, game.gameState);
                game.Select(Buttons.A);
                Assert.Equal(3, game.newConfig.hp);
                game.maxStage = 30;
                game.Select(Buttons.A);
                Assert.Equal(999, game.newConfig.hp);

                for (int i = 0; i < 5; i++)
                    game.Press(Buttons.DPadDown);
                // Binding X to the colour action on the sixth row takes X from attack, which is
                // left on Back; A on the row ten down is then refused and the game stays in
                // Config.
                game.Select(Buttons.A, Buttons.X);
                Assert.Equal(Buttons.X, game.newConfig.Btn_1pColour);
                Assert.Equal(Buttons.Back, game.newConfig.Btn_1pAttack);
                for (int i = 0; i < 5; i++)
                    game.Press(Buttons.DPadDown);
                game.Select(Buttons.A);
                Assert.Equal(GameState.Config, game.gameState);

                // The row after that restores colour to LeftShoulder and health to 3; then A, ten
                // Downs and A save and leave, with 999 kept as maxLife.
                game.Select(Buttons.DPadDown, Buttons.A);
                Assert.Equal(Buttons.LeftShoulder, game.newConfig.Btn_1pColour);
                Assert.Equal(3, game.newConfig.hp);
                game.Select(Buttons.A);
                for (int i = 0; i < 10; i++)
                    game.Press(Buttons.DPadDown);
                game.Select(Buttons.A);
                Assert.Equal(GameState.StartMenu, game.gameState);
                Assert.Equal(999, game.maxLife);

                // Reopening and pressing A changes health to 3, but B leaves without saving and
                // newConfig returns to the saved 999.
                game.Select(Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.A);
                Assert.Equal(3, game.newConfig.hp);
                game.Select(Buttons.B);
                Assert.Equal(GameState.StartMenu, game.gameState);
                Assert.Equal(999, game.newConfig.hp);
            }
        }

        [Fact]
        public void CreditsRollFromTheTitleAndReturnToIt()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                // The fifth title item rolls the credits, which return to the title by themselves
                // within 1200 frames.
                game.Select(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Credits, game.gameState);
                game.WaitFor(() => game.gameState == GameState.StartMenu, 1200);
            }
        }

        [Fact]
        public void PurchaseInTheTrialAnswersWithThePurchaseErrorBox()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                System.IO.TextWriter output = System.Console.Out;
                System.IO.StringWriter console = new System.IO.StringWriter();
                System.Console.SetOut(console);
                game.Select(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                System.Console.SetOut(output);
                // The one profile is never signed in to Live, so buying from the trial ends in
                // this box; a later frame's update completed it, so the guide is no longer
                // visible.
                Assert.Contains("Purchase Error: Signed-in Live account required for purchase.", console.ToString());
                Assert.True(Guide.IsTrialMode);
                Assert.False(Guide.IsVisible);
            }
        }

        [Fact]
        public void BackOnTheTitleEndsTheGame()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                bool exiting = false;
                game.Exiting += (sender, e) => exiting = true;
                game.Press(Buttons.Back);
                Assert.True(exiting);
            }
        }

        [Fact]
        public void SpeedVersusCountsBothWinsAndNextPlaysTheFollowingStageThenExitReturnsToItsGrid()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 3;
                // Player two shares pad One, so WalkToExit moves both players and both reach the
                // exit, each scoring once.
                game.StartVersus(0);
                Assert.Equal(GamePlayerState._2p_srv, game.gameplayerState);
                game.WalkToExit();
                Assert.Equal(1, game.p1Score);
                Assert.Equal(1, game.p2Score);
                game.Press(Buttons.A);
                Assert.Equal(GameState.NextAgainMenu, game.gameState);
                game.Select(Buttons.DPadUp, Buttons.A);
                Assert.Equal(GameState.Play, game.gameState);
                Assert.Equal(1, game.levelIndex);

                game.WalkToExit();
                // Exit returns to the speed-versus grid with menuItem 1, the stage just played.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Menu2pSpdVs, game.gameState);
                Assert.Equal(1, game.Get<int>("menuItem"));
            }
        }

        [Fact]
        public void GemVersusEndsOnlyWhenThePlayerAtTheExitHasItsGemsThenReplaysAndExitsToItsGrid()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 30;
                game.StartVersus(1);
                Assert.Equal(GamePlayerState._2p_chv, game.gameplayerState);
                // A two-player room with two gems left of the start and the exit to the right, put
                // in place as the game's level with its countdown field set to 0.
                _2pLevel level = LevelText.Load2p(game, "############", "#..........#", "#$$...I..X.#", "############");
                game.Set("level", level);
                level.Set("countdown", 0L);
                Microsoft.Xna.Framework.Point exit = level.Get<Microsoft.Xna.Framework.Point>("exit");
                // Standing in the exit without the gems does not end the round, even ten steps
                // later.
                Assert.True(level.StepUntil(Buttons.DPadRight, () => level.Player1.IsOnGround && level.Player1.BoundingRectangle.Contains(exit), 60));
                level.Step(0, 10);
                Assert.False(level.ReachedExit);

                // Walks left over both gems until the first entry of each player's gem array is
                // false, then back right, where the exit ends the round with a point for player
                // one.
                Assert.True(level.StepUntil(Buttons.DPadLeft, () => !level.isGemCollected1[0] && !level.isGemCollected2[0], 120));
                Assert.True(level.StepUntil(Buttons.DPadRight, () => level.ReachedExit, 120));
                Assert.Equal(1, game.p1Score);
                // A and A replay: back in Play with a freshly loaded Level.
                game.Select(Buttons.A, Buttons.A);
                Assert.Equal(GameState.Play, game.gameState);
                Assert.NotSame(level, game.Level());

                game.WalkToExit();
                // Exit returns to the gem-versus grid.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Menu2pGemVs, game.gameState);
            }
        }

        [Fact]
        public void GemBreakRoundEndsInTheNextAgainMenuAndReplayReloads()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 30;
                // The third versus mode also ends in NextAgainMenu, and A alone replays its stage
                // 0 with a new Level.
                game.StartVersus(2);
                Assert.Equal(GamePlayerState._2p_cbv, game.gameplayerState);
                Level round = game.Level();
                game.WalkToExit();
                game.Press(Buttons.A);
                Assert.Equal(GameState.NextAgainMenu, game.gameState);
                game.Press(Buttons.A);
                Assert.Equal(GameState.Play, game.gameState);
                Assert.NotSame(round, game.Level());
                Assert.Equal(0, game.levelIndex);
            }
        }
    }
}

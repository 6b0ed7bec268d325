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
                game.Press(Buttons.A);
                Assert.Equal(1, game.PlayerConnected);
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
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.A);
                Assert.Equal(GameState.Play_Before, game.gameState);
                Assert.Equal(GamePlayerState._1p, game.gameplayerState);
                Assert.Equal(0, game.levelIndex);
                game.EnterStage();
                Assert.False(game.Level().ReachedExit);
                game.WalkToExit();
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
                for (int stage = 0; stage < 30; stage++)
                {
                    Assert.Equal(stage, game.levelIndex);
                    if (stage % 5 == 0)
                        game.EnterStage();
                    else
                        game.Select(Buttons.A);
                    game.WalkToExit();
                    game.Press(Buttons.A);
                    if (stage % 5 == 4)
                    {
                        Assert.Equal(GameState.Play_After, game.gameState);
                        game.Press(Buttons.A);
                    }
                }
                Assert.Equal(GameState.Credits, game.gameState);
                Assert.Equal(30, game.maxStage);
                game.Select(Buttons.A, Buttons.A, Buttons.A);
                Assert.Equal(GameState.StartMenu, game.gameState);

                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Play_Before, game.gameState);
                Assert.True(game.NGPlus);
                Assert.Equal(0, game.levelIndex);
            }
        }
    }
}

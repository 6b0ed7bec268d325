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
    }
}

using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duality.Tests
{
    public class LevelRulesTests
    {
        [Fact]
        public void AnExplosionInPlayerTwosGridSpreadsByPlayerTwosTileColour()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.StartVersus(0);
                _2pLevel level = (_2pLevel)game.Level();
                game.WaitFor(() => level.Get<long>("countdown") <= 500);
                Tile[,] tiles1 = level.Get<Tile[,]>("tiles1");
                Tile[,] tiles2 = level.Get<Tile[,]>("tiles2");
                tiles1[10, 2].Collision = TileCollision.Impassable;
                tiles1[10, 2].BlockType = ColourType.Red;
                for (int x = 10; x <= 11; x++)
                {
                    tiles2[x, 2].Collision = TileCollision.Impassable;
                    tiles2[x, 2].BlockType = ColourType.Blue;
                }
                tiles2[10, 2].toExplode = true;
                tiles2[10, 2].timer = 1;
                game.Frames(1);
                Assert.True(tiles2[11, 2].toExplode);
                Assert.False(tiles1[11, 2].toExplode);
            }
        }
    }
}

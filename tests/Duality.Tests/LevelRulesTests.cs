/*
 * Feeds level text through LevelText into the game's own loaders. It checks the rules the text
 * must keep, the tiles each character produces, and how an explosion spreads in a versus level.
 * Each test starts a game at the title and disposes of it at the end.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duality.Tests
{
    public class LevelRulesTests
    {
        [Fact]
        public void OnePlayerLevelTextMustBeEvenWithOneStartAndOneExit()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.gameplayerState = GamePlayerState._1p_sel;
                Exception uneven = Assert.ThrowsAny<Exception>(() => LevelText.Load1p(game, "#####", "#I.X", "#####"));
                Assert.Contains("line 2", uneven.Message);
                Assert.Contains("starting point", Assert.Throws<NotSupportedException>(() => LevelText.Load1p(game, "#####", "#..X#", "#####")).Message);
                Assert.Contains("exit", Assert.Throws<NotSupportedException>(() => LevelText.Load1p(game, "#####", "#I..#", "#####")).Message);
                // Two 'I' characters are rejected just as none are, and the same holds for two 'X'
                // characters below.
                Assert.Contains("one starting point", Assert.Throws<NotSupportedException>(() => LevelText.Load1p(game, "######", "#IIX.#", "######")).Message);
                Assert.Contains("one exit", Assert.Throws<NotSupportedException>(() => LevelText.Load1p(game, "######", "#IXX.#", "######")).Message);
            }
        }

        [Fact]
        public void EachTileCharacterLeavesItsCellInTheGrid()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.gameplayerState = GamePlayerState._1p;
                game.NGPlus = false;
                _1pLevel level = LevelText.Load1p(game,
                    "############",
                    "#RB-~:>@^1$#",
                    "#I.rb*A.C.X#",
                    "############");
                Tile[,] tiles = level.tiles;
                Assert.Equal(24, level.Width);
                Assert.Equal(8, level.Height);
                Assert.Equal((TileCollision.Impassable, ColourType.Neutral), (tiles[0, 0].Collision, tiles[0, 0].BlockType));
                Assert.Equal((TileCollision.Impassable, ColourType.Red), (tiles[2, 2].Collision, tiles[2, 2].BlockType));
                Assert.Equal((TileCollision.Impassable, ColourType.Blue), (tiles[4, 2].Collision, tiles[4, 2].BlockType));
                Assert.Equal(TileCollision.Platform, tiles[6, 2].Collision);
                Assert.Equal(TileCollision.Platform, tiles[8, 2].Collision);
                Assert.Equal(TileCollision.Passable, tiles[10, 2].Collision);
                Assert.Equal(TileCollision.Passable, tiles[12, 2].Collision);
                // Only the first column of the '>' cell is passable; its second column, 13, is a
                // neutral wall.
                Assert.Equal((TileCollision.Impassable, ColourType.Neutral), (tiles[13, 2].Collision, tiles[13, 2].BlockType));
                Assert.Equal(TileCollision.Impassable, tiles[14, 2].Collision);
                Assert.Equal((TileCollision.Passable, ColourType.Null), (tiles[16, 2].Collision, tiles[16, 2].BlockType));
                // The '1' at column 9 records its tile, (18, 2), as the first of the level's text1
                // points.
                Assert.Equal(new Point(18, 2), level.Get<Point[]>("text1")[0]);
                Assert.True(level.collectGems[0].isUsed);
                Assert.Equal((TileCollision.Object, ColourType.Red), (tiles[6, 4].Collision, tiles[6, 4].BlockType));
                Assert.Equal((TileCollision.Object, ColourType.Blue), (tiles[8, 4].Collision, tiles[8, 4].BlockType));
                Assert.Equal(TileCollision.DeathSpike, tiles[10, 4].Collision);
                // The used entries of _gems and _enemies come out in this colour order.
                Assert.Equal(new[] { ColourType.Red, ColourType.Blue, ColourType.Neutral },
                    level._gems.Where(gem => gem.isUsed).Select(gem => gem.ColourBlock).ToArray());
                Assert.Equal(new[] { ColourType.Red, ColourType.Blue },
                    level._enemies.Where(enemy => enemy.isUsed).Select(enemy => enemy.colour).ToArray());

                // Loaded again with NGPlus on, '@' and '^' both become spikes and the text1 point
                // becomes (-1, -1).
                game.NGPlus = true;
                level = LevelText.Load1p(game,
                    "############",
                    "#RB-~:>@^1$#",
                    "#I.rb*A.C.X#",
                    "############");
                Assert.Equal(TileCollision.DeathSpike, level.tiles[14, 2].Collision);
                Assert.Equal(TileCollision.DeathSpike, level.tiles[16, 2].Collision);
                Assert.Equal(new Point(-1, -1), level.Get<Point[]>("text1")[0]);
            }
        }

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
                // The exploding cell gets a different colour in each grid, red in tiles1 and blue
                // in tiles2, so the spread shows which grid's colour is used.
                tiles1[10, 2].Collision = TileCollision.Impassable;
                tiles1[10, 2].BlockType = ColourType.Red;
                for (int x = 10; x <= 11; x++)
                {
                    tiles2[x, 2].Collision = TileCollision.Impassable;
                    tiles2[x, 2].BlockType = ColourType.Blue;
                }
                // With a timer of 1, the cell is expected to go off in the single frame below. Its
                // blue neighbour in tiles2 must then be marked, while the matching cell in tiles1
                // stays unmarked.
                tiles2[10, 2].toExplode = true;
                tiles2[10, 2].timer = 1;
                game.Frames(1);
                Assert.True(tiles2[11, 2].toExplode);
                Assert.False(tiles1[11, 2].toExplode);
            }
        }
    }
}

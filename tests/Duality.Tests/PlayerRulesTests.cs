using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duality.Tests
{
    public class PlayerRulesTests
    {
        static void Hold(PlatformerGame game, Buttons buttons, int frames)
        {
            GamePad.Held = buttons;
            game.Frames(frames);
            GamePad.Held = 0;
        }

        [Fact]
        public void PlayerLandsJumpsAndDiesFallingOutOfTheLevel()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                _1pLevel level = LevelText.Play(game,
                    "############",
                    "#.I........#",
                    "#.........X#",
                    "#####..#####",
                    "#####..#####");
                Player player = level.Player;
                float ground = player.Position.Y;
                Assert.True(player.IsOnGround);
                Assert.True(ground > level.Get<Vector2>("start").Y);

                Hold(game, Buttons.A, 1);
                Assert.True(player.Position.Y < ground);
                Assert.False(player.IsOnGround);
                game.WaitFor(() => player.IsOnGround, 60);
                Assert.Equal(ground, player.Position.Y);

                Hold(game, Buttons.DPadRight, 30);
                Assert.False(player.IsAlive);
                Assert.True(player.BoundingRectangle.Top >= level.Height * Tile.Height);
                Assert.False(level.ReachedExit);
            }
        }

        [Fact]
        public void SpikesTakeOneHealthAHitUntilThePlayerDies()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 29;
                _1pLevel level = LevelText.Play(game,
                    "##############",
                    "#I..*.......X#",
                    "##############");
                Player player = level.Player;
                Assert.Equal(5, level.maxHP);
                Assert.Equal(5, player.currentHP);
                GamePad.Held = Buttons.DPadRight;
                game.WaitFor(() => player.currentHP == 4);
                game.Frames(5);
                Assert.Equal(4, player.currentHP);
                Assert.True(player.IsAlive);
                game.WaitFor(() => !player.IsAlive);
                GamePad.Held = 0;
                Assert.Equal(0, player.currentHP);
            }
        }

        [Fact]
        public void GhostPassesOnlyWallsOfItsOwnColourOnceUnlocked()
        {
            string[] text = { "##############", "#I..R...B..X.#", "##############" };
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                _1pLevel level = LevelText.Play(game, text);
                Player player = level.Player;
                Hold(game, Buttons.LeftShoulder, 3);
                Assert.Equal(ColourType.Red, player.ColourSelf);
                Hold(game, Buttons.DPadRight | Buttons.RightShoulder, 20);
                Assert.True(player.BoundingRectangle.Right <= 512);

                game.maxStage = 29;
                level = LevelText.Play(game, text);
                player = level.Player;
                Hold(game, Buttons.DPadRight, 20);
                Assert.True(player.BoundingRectangle.Right <= 512);
                Hold(game, Buttons.DPadRight | Buttons.RightShoulder, 20);
                Assert.True(player.BoundingRectangle.Left > 576);
                Assert.True(player.BoundingRectangle.Right <= 1024);
                Hold(game, Buttons.LeftShoulder, 3);
                Assert.Equal(ColourType.Blue, player.ColourSelf);
                Hold(game, Buttons.DPadRight | Buttons.RightShoulder, 20);
                Assert.True(level.ReachedExit);
            }
        }

        [Fact]
        public void BlockIsGrabbedLiftedAndThrownAhead()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                _1pLevel level = LevelText.Play(game,
                    "##############",
                    "#..I.r......X#",
                    "##############");
                Player player = level.Player;
                Hold(game, Buttons.DPadRight, 10);
                Assert.True(player.BoundingRectangle.Right <= 640);
                Assert.False(level._gems[0].isFixed);

                Hold(game, Buttons.X, 10);
                Assert.True(level._gems[0].isFixed);
                Assert.True(level._gems[0].Position.Y < 256);
                game.Frames(3);
                Hold(game, Buttons.X | Buttons.DPadRight, 5);
                game.Frames(10);
                Assert.False(level._gems[0].isFixed);
                Assert.Equal(11, level._gems[0].gridPosX);
                Assert.Equal(256, level._gems[0].Position.Y);
            }
        }
    }
}

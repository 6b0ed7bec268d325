/*
 * Plays small levels through LevelText.Play and checks movement, damage, colour walls, wall jumps,
 * block carrying and a versus charge sound. Step and StepUntil run the level's own updates with
 * pad buttons held, so positions and flags are read between updates. Several tests set maxStage to
 * 29 first. The assertions tie that to five health and to moves a fresh game lacks, such as
 * passing a wall of the player's own colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duality.Tests
{
    public class PlayerRulesTests
    {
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
                // By the time Play returns, the player stands on the floor, lower than the 'I'
                // start point.
                float ground = player.Position.Y;
                Assert.True(player.IsOnGround);
                Assert.True(ground > level.Get<Vector2>("start").Y);

                level.Step(Buttons.A, 1);
                Assert.True(player.Position.Y < ground);
                Assert.False(player.IsOnGround);
                // After one jumping update, the player must land within 120 updates at exactly the
                // height it left from.
                Assert.True(level.StepUntil(0, () => player.IsOnGround, 120));
                Assert.Equal(ground, player.Position.Y);

                // Walking right drops the player down the two open columns. Death is expected
                // while its top is still in the lower half of the level's height in pixels.
                Assert.True(level.StepUntil(Buttons.DPadRight, () => !player.IsAlive, 300));
                Assert.InRange(player.BoundingRectangle.Top, level.Height * Tile.Height / 2, level.Height * Tile.Height - 1);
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
                // With maxStage 29, the level gives five health.
                Assert.Equal(5, level.maxHP);
                Assert.Equal(5, player.currentHP);
                Assert.True(level.StepUntil(Buttons.DPadRight, () => player.currentHP == 4, 300));
                // Sixty more updates of walking right cost no further health, yet the player goes
                // on to lose all five within 3000 updates.
                level.Step(Buttons.DPadRight, 60);
                Assert.Equal(4, player.currentHP);
                Assert.True(player.IsAlive);
                Assert.True(level.StepUntil(Buttons.DPadRight, () => !player.IsAlive, 3000));
                Assert.Equal(0, player.currentHP);
            }
        }

        [Fact]
        public void GhostPassesOnlyWallsOfItsOwnColourOnceUnlocked()
        {
            // As the assertions take it, a text character spans 128 pixels. That puts the red
            // wall's left face at x 512 and the blue wall's at x 1024.
            string[] text = { "##############", "#I..R...B..X.#", "##############" };
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                _1pLevel level = LevelText.Play(game, text);
                Player player = level.Player;
                // In a fresh game, the left shoulder turns the player red, but holding the right
                // shoulder still leaves it stopped at the red wall.
                level.Step(Buttons.LeftShoulder, 3);
                Assert.Equal(ColourType.Red, player.ColourSelf);
                level.Step(Buttons.DPadRight | Buttons.RightShoulder, 180);
                Assert.True(player.BoundingRectangle.Right <= 512);

                game.maxStage = 29;
                level = LevelText.Play(game, text);
                player = level.Player;
                // After maxStage 29, walking alone stops at the red wall. With the right shoulder
                // held, the player passes it and stops at the blue one.
                level.Step(Buttons.DPadRight, 180);
                Assert.True(player.BoundingRectangle.Right <= 512);
                level.Step(Buttons.DPadRight | Buttons.RightShoulder, 180);
                Assert.True(player.BoundingRectangle.Left > 576);
                Assert.True(player.BoundingRectangle.Right <= 1024);
                // All buttons are released for ten updates so the next shoulder press starts from
                // an unpressed pad. That press turns the player blue, and the blue wall then lets
                // it through to the exit.
                level.Step(0, 10);
                level.Step(Buttons.LeftShoulder, 3);
                Assert.Equal(ColourType.Blue, player.ColourSelf);
                Assert.True(level.StepUntil(Buttons.DPadRight | Buttons.RightShoulder, () => level.ReachedExit, 300));
            }
        }

        [Fact]
        public void WallJumpKicksOffOnlyAWallOfTheOtherColour()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 29;
                foreach (char wall in "BR")
                {
                    // The same level is built once with a blue wall and once with a red one, a
                    // column four lines high beside the exit.
                    string column = "#......" + wall + ".#";
                    _1pLevel level = LevelText.Play(game, "##########", column, column, column, "#I....." + wall + "X#", "##########");
                    Player player = level.Player;
                    level.Step(Buttons.DPadRight, 120);
                    float against = player.Position.X;
                    // The player jumps from against the wall and keeps pushing into it, so it is
                    // airborne with isOnWall set before A is pressed again.
                    Assert.True(level.StepUntil(Buttons.DPadRight | Buttons.A, () => !player.IsOnGround, 10));
                    level.Step(Buttons.DPadRight, 2);
                    Assert.False(player.IsOnGround);
                    Assert.NotEqual(0, player.Get<int>("isOnWall"));
                    level.Step(Buttons.DPadRight | Buttons.A, 1);
                    // Only the blue wall gives a wall jump, and only then does the player move
                    // back left of where it stood against the wall.
                    Assert.Equal(wall == 'B', player.Get<bool>("isWallJump"));
                    level.Step(Buttons.DPadRight | Buttons.A, 3);
                    Assert.Equal(wall == 'B', player.Position.X < against);
                }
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
                level.Step(Buttons.DPadRight, 120);
                // The 'r' block stops the player at its left face, x 640, and the block lies
                // loose.
                Assert.True(player.BoundingRectangle.Right <= 640);
                Assert.False(level._gems[0].isFixed);

                // Holding X for a second grabs the block and lifts it above y 256, the top of the
                // floor under the first line.
                level.Step(Buttons.X, 60);
                Assert.True(level._gems[0].isFixed);
                Assert.True(level._gems[0].Position.Y < 256);
                level.Step(0, 10);
                // Pressing X again while moving right throws the block. Once settled, it is loose
                // again at gridPosX 11, resting on that floor.
                level.Step(Buttons.X | Buttons.DPadRight, 20);
                level.Step(0, 60);
                Assert.False(level._gems[0].isFixed);
                Assert.Equal(11, level._gems[0].gridPosX);
                Assert.Equal(256, level._gems[0].Position.Y);
            }
        }

        [Fact]
        public void BlockPickedUpInTheAirLeavesThePlayerSteeringBeforeLanding()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 29;
                _1pLevel level = LevelText.Play(game, "##########", "#I.......#", "######.b.#", "#......B.#", "#......BX#", "##########");
                Player player = level.Player;
                // X is tapped once, then held with right until player.isEmpty reaches 1, which is
                // expected to happen before the player lands.
                level.Step(Buttons.X, 2);
                Assert.True(level.StepUntil(Buttons.DPadRight | Buttons.X, () => player.isEmpty == 1, 120));
                Assert.False(player.IsOnGround);
                float x = player.Position.X;
                // Pushing left must move the player left of where it took the block before it
                // lands, showing it can still steer in the air.
                Assert.True(level.StepUntil(Buttons.DPadLeft, () => player.IsOnGround || player.Position.X < x, 60));
                Assert.False(player.IsOnGround);
            }
        }

        [Fact]
        public void VersusChargeLetGoBeforeItIsReadyStopsItsLoopingSound()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 3;
                game.StartVersus(0);
                _2pLevel level = (_2pLevel)game.Level();
                PlayerTwo player = level.Player1;
                // The looping charge sound is read from the player's field so its state can be
                // checked after each frame.
                SoundEffectInstance loop = player.Get<SoundEffectInstance>("charge02SoundLoop");
                GameTime frame = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromTicks(166666));
                // Only Draw is called until the countdown is at most 500. The loop below then
                // pairs each update with a Draw.
                while (level.Get<long>("countdown") > 500)
                    game.Call("Draw", frame);
                for (int i = 0; i < 120 && loop.State != SoundState.Playing; i++)
                {
                    level.Step(Buttons.DPadDown | Buttons.X, 1);
                    game.Call("Draw", frame);
                }
                Assert.Equal(SoundState.Playing, loop.State);
                // The loop sound starts while attackTiming is still below 800. Releasing every
                // button for one update and one Draw must then stop it.
                Assert.True(player.Get<int>("attackTiming") < 800);
                level.Step(0, 1);
                game.Call("Draw", frame);
                Assert.Equal(SoundState.Stopped, loop.State);
            }
        }
    }
}

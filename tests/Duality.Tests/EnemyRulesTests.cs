/*
 * Checks an enemy's patrol turns and its reactions to coloured hits. Room builds a walled level
 * from text, with the player and an exit on an upper row and the given enemy and floor rows below,
 * and each test then steps it with no buttons held.
 */
using System;
using Xunit;

namespace Duality.Tests
{
    public class EnemyRulesTests
    {
        /// <summary>A room with the player on a ledge above and the enemies' row over the given floor.</summary>
        static _1pLevel Room(PlatformerGame game, string enemies, string floor)
        {
            return LevelText.Play(game, "##############", "#I.........X.#", "####.......###", "#............#",
                enemies, floor, "##############");
        }

        [Fact]
        public void PatrolTurnsAtTheWallAndAtTheLedge()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                _1pLevel level = Room(game, "#.....A......#", "#########....#");
                Enemy enemy = level._enemies[0];
                float y = enemy.Position.Y, left = float.MaxValue, right = float.MinValue;
                int turns = 0;
                FaceDirection facing = enemy.direction;
                // Steps until the enemy has changed direction twice, tracking how far its bounds
                // reach, with 3000 updates as the limit.
                for (int update = 0; update < 3000 && turns < 2; update++)
                {
                    level.Step(0, 1);
                    left = Math.Min(left, enemy.BoundingRectangle.Left);
                    right = Math.Max(right, enemy.BoundingRectangle.Right);
                    if (enemy.direction != facing)
                        turns++;
                    facing = enemy.direction;
                }
                Assert.Equal(2, turns);
                // Its left edge must stay at or past 128 and its right at or before 1152 yet come
                // within 128 of each, and its height must hold within a pixel, so it turned rather
                // than fell into the floor's gap.
                Assert.True(left >= 128 && left < 256);
                Assert.True(right <= 1152 && right > 1024);
                Assert.InRange(enemy.Position.Y, y - 1, y + 1);
            }
        }

        [Fact]
        public void HitsStunByColourRepaintAndKill()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                _1pLevel level = Room(game, "#.....A...C..#", "##############");
                En_PatrollSmall red = (En_PatrollSmall)level._enemies[0];
                En_PatrollSmall blue = (En_PatrollSmall)level._enemies[1];

                // A Red hit on the first enemy returns false and makes it Dizzy for a stunduration
                // of 1000, which must wear off back to Passive within 120 updates.
                Assert.False(red.onHit(1, ColourType.Red, 0));
                Assert.Equal(AIState.Dizzy, red.myAIState);
                Assert.Equal(1000, red.Get<int>("stunduration"));
                Assert.True(level.StepUntil(0, () => red.myAIState == AIState.Passive, 120));

                level.Step(0, 1);
                // A Blue hit repaints it Blue and dizzies it again, while a Red hit on the second
                // enemy returns true, stuns it and turns it Red.
                Assert.False(red.onHit(3, ColourType.Blue, 0));
                Assert.Equal(ColourType.Blue, red.colour);
                Assert.Equal(AIState.Dizzy, red.myAIState);

                Assert.True(blue.onHit(4, ColourType.Red, 0));
                Assert.Equal(AIState.Stunned, blue.myAIState);
                Assert.Equal(ColourType.Red, blue.colour);
            }
        }
    }
}

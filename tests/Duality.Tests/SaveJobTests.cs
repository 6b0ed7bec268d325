/*
 * Drives whole save and load runs through the menus with GameRunner, then checks the files and the
 * drawn best-times grid. FinishStoryStageOne plays story stage 1 to its exit and moves on to stage
 * 2. YellowTimesPerLine counts yellow pixels in the first three lines of the times grid in a
 * captured picture. Tests that inspect files use a fresh data home, and paid behaviour comes from
 * a PaidGame scope.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duality.Tests
{
    public class SaveJobTests
    {
        /// <summary>Finishes story stage 1 from the title and loads stage 2.</summary>
        static void FinishStoryStageOne(PlatformerGame game)
        {
            game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.A);
            game.EnterStage();
            game.WalkToExit();
            game.Press(Buttons.A);
            Assert.Equal(1, game.levelIndex);
        }

        /// <summary>Yellow pixels on each of the first three lines of the stage grid's best times.</summary>
        static int[] YellowTimesPerLine(PlatformerGame game)
        {
            Color[] pixels = game.Picture();
            int width = game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            Rectangle safe = game.GraphicsDevice.Viewport.TitleSafeArea;
            // The grid's times start 272 pixels left of and 120 below the title-safe centre. Each
            // line is one hudFont line tall, and 200 pixels are scanned across it.
            int left = safe.Center.X - 272, top = safe.Center.Y + 120;
            int lineSpacing = game.Get<SpriteFont>("hudFont").LineSpacing;
            int[] counts = new int[3];
            for (int line = 0; line < 3; line++)
                for (int y = top + line * lineSpacing; y < top + (line + 1) * lineSpacing; y++)
                    for (int x = left; x < left + 200; x++)
                    {
                        // The picture is row-major, so pixel (x, y) sits at y times the
                        // back-buffer width plus x.
                        Color c = pixels[y * width + x];
                        // Strong red and green with little blue count as yellow.
                        if (c.R > 150 && c.G > 150 && c.B < 80)
                            counts[line]++;
                    }
            return counts;
        }

        [Fact]
        public void PaidGameSavesProgressAndTheNextStartLoadsIt()
        {
            string home = GameRunner.NewDataHome();
            using (new PaidGame())
            {
                using (PlatformerGame game = GameRunner.StartAtTitle(home))
                {
                    Assert.Equal(initState.Success, SaveClass.saveState);
                    FinishStoryStageOne(game);
                }
                // The files are checked after the game is disposed, in this data home's save
                // folder.
                string folder = GameRunner.SaveFolder(home);
                Assert.True(File.Exists(Path.Combine(folder, "CrimsonBluesData.sav")));
                Assert.True(File.Exists(Path.Combine(folder, "CrimsonBluesHighScore.sav")));

                using (PlatformerGame game = GameRunner.StartAtTitle(home))
                {
                    // A second start from the same home begins with stage 1 reached.
                    Assert.Equal(1, game.nomStage);
                    Assert.Equal(1, game.maxStage);
                    game.Select(Buttons.A, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                    Assert.Equal(GameState.Menu1pSelect, game.gameState);
                    int[] yellow = YellowTimesPerLine(game);
                    // 60000 is what an empty best time holds, so the stage has a recorded time and
                    // only the first grid line is yellow.
                    Assert.NotEqual(60000, SaveClass.tempHighScore[0]);
                    Assert.True(yellow[0] > 0);
                    Assert.Equal(0, yellow[1]);
                }
            }
        }

        [Fact]
        public void TwoFinishedRunsOfAStageShowBothTimesOnTheGrid()
        {
            using (new PaidGame())
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                // Each pass of the loop replays the chosen stage to its exit. After the first run,
                // A on the NextAgainMenu plays it again.
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.A);
                for (int run = 0; run < 2; run++)
                {
                    game.Select(Buttons.A);
                    game.WalkToExit();
                    game.Press(Buttons.A);
                    Assert.Equal(GameState.NextAgainMenu, game.gameState);
                    if (run == 0)
                        game.Press(Buttons.A);
                }
                game.Select(Buttons.DPadDown, Buttons.A);
                Assert.Equal(GameState.Menu1pSelect, game.gameState);
                int[] yellow = YellowTimesPerLine(game);
                Assert.True(yellow[0] > 0);
                Assert.True(yellow[1] > 0);
                // Two finished runs fill two lines, and the third has no yellow.
                Assert.Equal(0, yellow[2]);
            }
        }

        [Fact]
        public void TheTrialWritesNoSave()
        {
            string home = GameRunner.NewDataHome();
            using (PlatformerGame game = GameRunner.StartAtTitle(home))
                FinishStoryStageOne(game);
            // Without a PaidGame scope, no file at all appears under the data home.
            Assert.False(Directory.Exists(home) && Directory.EnumerateFiles(home, "*", SearchOption.AllDirectories).Any());
        }

        [Fact]
        public void AStageFinishedWithNoDeviceAsksForOneAndSavesItsCompletionFlags()
        {
            string home = GameRunner.NewDataHome();
            using (new PaidGame())
            using (PlatformerGame game = GameRunner.StartAtTitle(home))
            {
                game.Select(Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.A);
                game.EnterStage();
                // Clearing the device mid-stage makes finishing the stage go through device
                // selection. Two frames let that complete before the completion file and flag (0,
                // 0) are checked.
                SaveClass.GlobalSaveState.Set("Device", null);
                game.WalkToExit();
                game.Frames(2);
                Assert.Equal(initState.Success, SaveClass.saveState);
                Assert.True(File.Exists(Path.Combine(GameRunner.SaveFolder(home), "CrimsonBluesCompletionScore.sav")));
                SaveClass.GlobalSaveState.LoadCompletionScore();
                Assert.True(SaveClass.GetCompletionFactor(0, 0));
            }
        }
    }
}

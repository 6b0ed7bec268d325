/*
 * Checks SaveClass's best-time and gem tables, completion flags and percentage, stage unlocking
 * with health, the slot file round trip, and missing or damaged files. Times reads a level's times
 * through refreshHighScore, which fills the shared tempHighScore array, and returns a copy. Load
 * builds a 1p level the way the game does for a given mode and index. An empty table entry holds
 * 60000.
 */
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duality.Tests
{
    public class ScoreRulesTests
    {
        const string SlotFile = "CrimsonBluesData.sav";

        static int[] Times(int level)
        {
            SaveClass.GlobalSaveState.refreshHighScore(level);
            // The copy is needed because the next refreshHighScore overwrites the same static
            // array.
            return (int[])SaveClass.tempHighScore.Clone();
        }

        static _1pLevel Load(PlatformerGame game, GamePlayerState mode, int levelIndex)
        {
            game.gameplayerState = mode;
            game.levelIndex = levelIndex;
            // LoadNext1pLevel is reached through Call, with false as its only argument.
            game.Call("LoadNext1pLevel", false);
            return (_1pLevel)game.Level();
        }

        [Fact]
        public void ARunsTimeEntersTheFiveBestInOrderAndAZeroTimeOnlyLoads()
        {
            using (new PaidGame())
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                SaveClass slot = SaveClass.GlobalSaveState;
                // Each of the five times enters a table of five, which comes out sorted ascending.
                foreach (int time in new[] { 300, 100, 500, 200, 400 })
                    Assert.True(slot.SaveLoadHighScore(12, time));
                Assert.Equal(new[] { 100, 200, 300, 400, 500 }, Times(12));

                // 250 and a second 200 push out 400 and 500. 700 is slower than all five kept,
                // leaving 100, 200, 200, 250, 300.
                slot.SaveLoadHighScore(12, 250);
                slot.SaveLoadHighScore(12, 200);
                slot.SaveLoadHighScore(12, 700);
                Assert.Equal(new[] { 100, 200, 200, 250, 300 }, Times(12));
                // The neighbouring levels keep all five empty entries.
                Assert.Equal(new[] { 60000, 60000, 60000, 60000, 60000 }, Times(11));
                Assert.Equal(new[] { 60000, 60000, 60000, 60000, 60000 }, Times(13));

                // Gem scores go to a table of their own and leave the times untouched.
                slot.SaveLoadGemScore(12, 900);
                slot.SaveLoadGemScore(12, 800);
                SaveClass.GlobalSaveState.refreshHighScore(12);
                Assert.Equal(new[] { 800, 900, 60000, 60000, 60000 }, SaveClass.tempGemHighScore);
                Assert.Equal(100, SaveClass.tempHighScore[0]);

                // A fresh empty table replaces the global one. A time of 0 then enters nothing but
                // reads the saved tables back, restoring level 12's times and setting isHighScore.
                SaveClass.GlobalHighScore = SaveClass.newHighScore();
                SaveClass.isHighScore = false;
                Assert.True(slot.SaveLoadHighScore(12, 0));
                Assert.True(SaveClass.isHighScore);
                Assert.Equal(initState.Success, SaveClass.saveState);
                Assert.Equal(new[] { 100, 200, 200, 250, 300 }, Times(12));
            }
        }

        [Fact]
        public void CompletionFlagsAreSetOnceEachAndCountTowardThePercentage()
        {
            // Runs without a game, on a new slot with empty flags; each of the 30 levels has four
            // flags.
            SaveClass.GlobalSaveState = new SaveClass("");
            SaveClass.GlobalCompletion = SaveClass.newCompletionScore();
            Assert.Equal("0.0%", SaveClass.GetCompletionPercentage());

            for (int level = 0; level < 30; level++)
            {
                // Level n gets flag n mod 4, set twice to show that a repeat changes nothing.
                // Level 30 and type 4 lie outside the grid and set nothing.
                SaveClass.SetCompletionFactorPositive(level, level % 4);
                SaveClass.SetCompletionFactorPositive(level, level % 4);
            }
            SaveClass.SetCompletionFactorPositive(30, 0);
            SaveClass.SetCompletionFactorPositive(0, 4);
            for (int level = 0; level < 30; level++)
                for (int type = 0; type < 4; type++)
                    Assert.Equal(type == level % 4, SaveClass.GetCompletionFactor(level, type));
            Assert.False(SaveClass.GetCompletionFactor(30, 0));
            // The expected figures fit 150 equal shares, 120 flags plus two-player progress, cut
            // to one decimal. For example, 30 flags give 20.0%, one 2p level gives 31/150 = 20.67
            // shown as 20.6%, and two give 21.3%.
            Assert.Equal("20.0%", SaveClass.GetCompletionPercentage());

            SaveClass.GlobalSaveState.Level2p = 1;
            Assert.Equal("20.6%", SaveClass.GetCompletionPercentage());
            SaveClass.GlobalSaveState.Level2p = 2;
            Assert.Equal("21.3%", SaveClass.GetCompletionPercentage());

            for (int level = 0; level < 30; level++)
                for (int type = 0; type < 4; type++)
                    SaveClass.SetCompletionFactorPositive(level, type);
            // With every flag set, Level2p 45 brings the total to 100.0%.
            SaveClass.GlobalSaveState.Level2p = 45;
            Assert.Equal("100.0%", SaveClass.GetCompletionPercentage());
        }

        [Fact]
        public void StagesUnlockInFivesFromTheStageOrTheFurthestStageAndSetTheHealth()
        {
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                game.maxStage = 3;
                // Loading stage 14 in 1p mode raises maxStage and nomStage to 14. unlockLevel is
                // the stage over five, 14 / 5 = 2, with 3 health; stage 15 then gives 3 and 4
                // health.
                _1pLevel level = Load(game, GamePlayerState._1p, 14);
                Assert.Equal(14, game.maxStage);
                Assert.Equal(14, game.nomStage);
                Assert.Equal(2, level.unlockLevel);
                Assert.Equal(3, level.maxHP);

                level = Load(game, GamePlayerState._1p, 15);
                Assert.Equal(3, level.unlockLevel);
                Assert.Equal(4, level.maxHP);

                game.maxStage = 24;
                // In stage select the furthest stage counts instead, 24 / 5 = 4, while nomStage
                // keeps the 15 from the load before.
                level = Load(game, GamePlayerState._1p_sel, 2);
                Assert.Equal(24, game.maxStage);
                Assert.Equal(15, game.nomStage);
                Assert.Equal(4, level.unlockLevel);
                Assert.Equal(4, level.maxHP);

                game.maxStage = 30;
                game.NGPlus = true;
                // In NGPlus with maxStage 30, even stage 0 gets 30 / 5 = 6 and five health.
                level = Load(game, GamePlayerState._1p, 0);
                Assert.Equal(6, level.unlockLevel);
                Assert.Equal(5, level.maxHP);

                game.NGPlus = false;
                // A maxLife of 999 replaces the health the stage would give.
                game.maxLife = 999;
                Assert.Equal(999, Load(game, GamePlayerState._1p, 15).maxHP);

                game.maxLife = 3;
                // The tutorial expects unlockLevel 2 and 999 health while maxLife is 3.
                level = Load(game, GamePlayerState._1p_tut, 3);
                Assert.Equal(2, level.unlockLevel);
                Assert.Equal(999, level.maxHP);
            }
        }

        [Fact]
        public void ASlotRoundTripsThroughItsFileWithNewGamePlusSplitOff()
        {
            using (new PaidGame())
            using (PlatformerGame game = GameRunner.StartAtTitle())
            {
                SaveClass slot = SaveClass.GlobalSaveState;
                object device = slot.Get<object>("Device");
                slot.hp = 999;
                slot.Btn_1pJump = Buttons.B;
                // 112 is kept as given in memory, but the loaded copy splits it into stage 12 with
                // NGPlus on.
                Assert.True(slot.SaveLevel1p(112, 7));
                Assert.Equal(112, slot.Level1p);

                Assert.True(slot.LoadSaveState(SlotFile));
                SaveClass loaded = SaveClass.GlobalSaveState;
                // Loading replaces GlobalSaveState with a new object that keeps the file name and
                // the same device.
                Assert.NotSame(slot, loaded);
                Assert.Equal(12, loaded.Level1p);
                Assert.True(loaded.NGPlus);
                Assert.Equal(7, loaded.Level2p);
                Assert.Equal(999, loaded.hp);
                Assert.Equal(Buttons.B, loaded.Btn_1pJump);
                Assert.Equal(SlotFile, loaded.FileLocation);
                Assert.Same(device, loaded.Get<object>("Device"));

                // A single argument lower than the current stage leaves 12 in place. With two
                // arguments, 3 is saved and reloads, while Level2p stays 7 rather than falling to
                // 4.
                loaded.SaveLevel1p(5);
                Assert.Equal(12, loaded.Level1p);
                loaded.SaveLevel1p(3, 4);
                loaded.LoadSaveState(SlotFile);
                Assert.Equal(3, SaveClass.GlobalSaveState.Level1p);
                Assert.Equal(7, SaveClass.GlobalSaveState.Level2p);

                // -1 leaves Level1p at 3, while Level2p rises to 9.
                SaveClass.GlobalSaveState.SaveLevel1p(-1, 9);
                SaveClass.GlobalSaveState.LoadSaveState(SlotFile);
                Assert.Equal(3, SaveClass.GlobalSaveState.Level1p);
                Assert.Equal(9, SaveClass.GlobalSaveState.Level2p);

                // Completion flags have their own file. Flag (4, 1) survives a reset of the global
                // flags and a reload, and (4, 0) stays unset.
                SaveClass.SetCompletionFactorPositive(4, 1);
                Assert.True(SaveClass.GlobalSaveState.SaveCompletionScore());
                SaveClass.GlobalCompletion = SaveClass.newCompletionScore();
                Assert.True(SaveClass.GlobalSaveState.LoadCompletionScore());
                Assert.True(SaveClass.GetCompletionFactor(4, 1));
                Assert.False(SaveClass.GetCompletionFactor(4, 0));
            }
        }

        [Fact]
        public void MissingOrDamagedFilesLoadDefaultsButADamagedTimesFileStopsSaving()
        {
            string home = GameRunner.NewDataHome();
            using (new PaidGame())
            using (PlatformerGame game = GameRunner.StartAtTitle(home))
            {
                string folder = GameRunner.SaveFolder(home);
                string slotPath = Path.Combine(folder, SlotFile);
                string completionPath = Path.Combine(folder, "CrimsonBluesCompletionScore.sav");
                string timesPath = Path.Combine(folder, "CrimsonBluesHighScore.sav");

                // With no files yet, the loads succeed with defaults and wipe the values set in
                // memory: stage 0, 3 health, no flags and empty times. A zero-time load creates no
                // times file.
                SaveClass.GlobalSaveState.Level1p = 4;
                SaveClass.SetCompletionFactorPositive(2, 1);
                Assert.True(SaveClass.GlobalSaveState.LoadSaveState(SlotFile));
                Assert.True(SaveClass.GlobalSaveState.LoadCompletionScore());
                Assert.True(SaveClass.GlobalSaveState.SaveLoadHighScore(2, 0));
                Assert.Equal(0, SaveClass.GlobalSaveState.Level1p);
                Assert.Equal(3, SaveClass.GlobalSaveState.hp);
                Assert.False(SaveClass.GetCompletionFactor(2, 1));
                Assert.Equal(new[] { 60000, 60000, 60000, 60000, 60000 }, Times(2));
                Assert.False(File.Exists(timesPath));
                Assert.Equal(initState.Success, SaveClass.saveState);

                SaveClass.GlobalSaveState.SaveLevel1p(4);
                // Changing the stored vers from 5 to 4 makes the load fall back to defaults.
                File.WriteAllText(slotPath, File.ReadAllText(slotPath).Replace("<vers>5</vers>", "<vers>4</vers>"));
                SaveClass.GlobalSaveState.LoadSaveState(SlotFile);
                Assert.Equal(0, SaveClass.GlobalSaveState.Level1p);

                // Damaged slot and completion files also load as defaults, keep FileLocation, and
                // leave saveState at Success.
                File.WriteAllText(slotPath, "damaged");
                File.WriteAllText(completionPath, "damaged");
                File.WriteAllText(timesPath, "damaged");
                SaveClass.GlobalSaveState.Level1p = 4;
                SaveClass.SetCompletionFactorPositive(2, 1);
                Assert.True(SaveClass.GlobalSaveState.LoadSaveState(SlotFile));
                Assert.True(SaveClass.GlobalSaveState.LoadCompletionScore());
                Assert.Equal(0, SaveClass.GlobalSaveState.Level1p);
                Assert.Equal(SlotFile, SaveClass.GlobalSaveState.FileLocation);
                Assert.False(SaveClass.GetCompletionFactor(2, 1));
                Assert.Equal(initState.Success, SaveClass.saveState);

                // A damaged times file makes entering a time fail, sets Failure and leaves the
                // file as it was. After that, SaveCompletionScore still returns true but does not
                // rewrite its file.
                Assert.False(SaveClass.GlobalSaveState.SaveLoadHighScore(2, 100));
                Assert.Equal(initState.Failure, SaveClass.saveState);
                Assert.Equal(new[] { 60000, 60000, 60000, 60000, 60000 }, Times(2));
                Assert.Equal("damaged", File.ReadAllText(timesPath));
                Assert.True(SaveClass.GlobalSaveState.SaveCompletionScore());
                Assert.Equal("damaged", File.ReadAllText(completionPath));
            }
        }
    }
}

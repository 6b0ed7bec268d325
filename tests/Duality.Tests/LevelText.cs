using System;
using System.IO;

namespace Duality.Tests
{
    /// <summary>Builds levels from level text through the game's own loading code.</summary>
    static class LevelText
    {
        static string Write(string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "duality-level-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, string.Join("\n", lines));
            return path;
        }

        public static _1pLevel Load1p(PlatformerGame game, params string[] lines)
        {
            return new _1pLevel(game, game.Services, Write(lines), "");
        }

        public static _2pLevel Load2p(PlatformerGame game, params string[] lines)
        {
            return new _2pLevel(game, game.Services, Write(lines));
        }

        /// <summary>Makes the level the one the game plays, in stage select, its title card dismissed.</summary>
        public static _1pLevel Play(PlatformerGame game, params string[] lines)
        {
            game.gameplayerState = GamePlayerState._1p_sel;
            _1pLevel level = Load1p(game, lines);
            game.Set("level", level);
            game.gameState = GameState.Play;
            game.Frames(1);
            game.Press(Microsoft.Xna.Framework.Input.Buttons.A);
            return level;
        }

        /// <summary>Runs the level's own updates of one 60th of a second each, pad One holding the buttons.</summary>
        public static void Step(this Level level, Microsoft.Xna.Framework.Input.Buttons buttons, int updates)
        {
            level.StepUntil(buttons, () => false, updates);
        }

        /// <summary>Steps the level until the condition holds, at most the given number of updates.</summary>
        public static bool StepUntil(this Level level, Microsoft.Xna.Framework.Input.Buttons buttons, Func<bool> done, int updates)
        {
            GamePad.Held = buttons;
            for (int i = 0; i < updates && !done(); i++)
                level.Update(new Microsoft.Xna.Framework.GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166666)), true);
            GamePad.Held = 0;
            return done();
        }
    }
}

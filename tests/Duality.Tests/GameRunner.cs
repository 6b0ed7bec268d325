using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Duality.Tests
{
    /// <summary>
    /// Runs the real PlatformerGame frame by frame, as Program starts it, with pad One held through GamePad.Held.
    /// </summary>
    static class GameRunner
    {
        public static PlatformerGame Start()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME",
                Path.Combine(Path.GetTempPath(), "duality-tests-" + Guid.NewGuid().ToString("N")));
            GamePad.Held = 0;
            PlatformerGame game = new PlatformerGame();
            game.RunOneFrame();
            return game;
        }

        public static void Frames(this PlatformerGame game, int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        public static void Press(this PlatformerGame game, Buttons buttons)
        {
            GamePad.Held = buttons;
            game.Frames(2);
            GamePad.Held = 0;
            game.Frames(2);
        }

        public static T Get<T>(this object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }
    }
}

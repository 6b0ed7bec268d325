using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Duality.Tests
{
    /// <summary>
    /// Runs the real PlatformerGame frame by frame, as Program starts it, with pad One held through GamePad.Held.
    /// </summary>
    static class GameRunner
    {
        /// <summary>A new folder for the saves (XDG_DATA_HOME).</summary>
        public static string NewDataHome()
        {
            return Path.Combine(Path.GetTempPath(), "duality-tests-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>The folder of the game's save container under a data home.</summary>
        public static string SaveFolder(string dataHome)
        {
            return Path.Combine(dataHome, "Duality", "CrimsonBlues");
        }

        public static PlatformerGame Start(string dataHome = null)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome ?? NewDataHome());
            GamePad.Held = 0;
            PlatformerGame game = new PlatformerGame();
            game.RunOneFrame();
            return game;
        }

        /// <summary>Connects player one and skips the splashes and credits to the title menu.</summary>
        public static PlatformerGame StartAtTitle(string dataHome = null)
        {
            PlatformerGame game = Start(dataHome);
            for (int i = 0; i < 4; i++)
                game.Press(Buttons.A);
            return game;
        }

        /// <summary>Presses each button in turn, released in between.</summary>
        public static void Select(this PlatformerGame game, params Buttons[] presses)
        {
            foreach (Buttons buttons in presses)
                game.Press(buttons);
        }

        /// <summary>From a story stage's chapter screens (Play_Before) to play, its title card dismissed.</summary>
        public static void EnterStage(this PlatformerGame game)
        {
            game.Press(Buttons.A);
            game.WaitFor(() => game.fadeTimer == 0);
            game.Press(Buttons.A);
            game.WaitFor(() => game.gameState == GameState.Play);
            game.Frames(1);
            game.Press(Buttons.A);
        }

        /// <summary>
        /// From the title, 2 Player, player two sharing pad One (as Escape does), the versus mode
        /// at <paramref name="mode"/> in the 2-player menu and its first stage.
        /// </summary>
        public static void StartVersus(this PlatformerGame game, int mode)
        {
            game.Select(Buttons.DPadDown, Buttons.A);
            game.PlayerConnected = 2;
            game.Player2Index = Microsoft.Xna.Framework.PlayerIndex.One;
            for (int i = 0; i < mode; i++)
                game.Press(Buttons.DPadDown);
            game.Select(Buttons.A, Buttons.A);
            game.WaitFor(() => game.gameState == GameState.Play);
        }

        /// <summary>Holds DPadRight until the player stands on the exit.</summary>
        public static void WalkToExit(this PlatformerGame game)
        {
            GamePad.Held = Buttons.DPadRight;
            game.WaitFor(() => game.Level().ReachedExit);
            GamePad.Held = 0;
            game.Frames(2);
        }

        public static void WaitFor(this PlatformerGame game, Func<bool> done, int maxFrames = 900)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                game.RunOneFrame();
            Xunit.Assert.True(done(), "still in " + game.gameState);
        }

        /// <summary>Draws one frame of the game into a picture and returns its pixels.</summary>
        public static Color[] Picture(this PlatformerGame game)
        {
            GraphicsDevice device = game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight))
            {
                device.SetRenderTarget(target);
                game.Draw();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[target.Width * target.Height];
                target.GetData(pixels);
                return pixels;
            }
        }

        public static Level Level(this PlatformerGame game)
        {
            return game.Get<Level>("level");
        }

        public static void Call(this object owner, string method, params object[] arguments)
        {
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                null, Array.ConvertAll(arguments, a => a.GetType()), null).Invoke(owner, arguments);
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

        public static void Set(this object owner, string field, object value)
        {
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
        }

        public static T Get<T>(this object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }
    }

    /// <summary>The paid game: flips the trial flag of the guide stand-in while it lives.</summary>
    sealed class PaidGame : IDisposable
    {
        static readonly FieldInfo trial = typeof(Guide).GetField("isTrialMode", BindingFlags.NonPublic | BindingFlags.Static);

        public PaidGame()
        {
            trial.SetValue(null, false);
        }

        public void Dispose()
        {
            trial.SetValue(null, true);
        }
    }
}

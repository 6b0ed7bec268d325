/*
 * Stand-in for the Xbox 360 controller, a device. The game's own GamePad.GetState calls bind to this class.
 * A real pad that MonoGame reports as connected is returned as it is. Otherwise pad One is built from the
 * keyboard (and from Held, which tests set), and the other pads report not connected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Duality
{
    static class GamePad
    {
        /// <summary>Buttons held on pad One besides the keyboard's.</summary>
        public static Buttons Held;

        static readonly Keys[] keys = { Keys.Enter, Keys.Back, Keys.J, Keys.I, Keys.Tab, Keys.Delete,
            Keys.U, Keys.O, Keys.Y, Keys.P, Keys.Up, Keys.Down, Keys.Left, Keys.Right };
        static readonly Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back,
            Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.LeftTrigger, Buttons.RightTrigger,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState pad = Microsoft.Xna.Framework.Input.GamePad.GetState(playerIndex);
            if (pad.IsConnected || playerIndex != PlayerIndex.One)
                return pad;

            KeyboardState keyboard = Keyboard.GetState();
            Buttons held = Held;
            for (int i = 0; i < keys.Length; i++)
                if (keyboard.IsKeyDown(keys[i]))
                    held |= buttons[i];
            return new GamePadState(Vector2.Zero, Vector2.Zero,
                (held & Buttons.LeftTrigger) != 0 ? 1f : 0f, (held & Buttons.RightTrigger) != 0 ? 1f : 0f, held);
        }
    }
}

// Stands in for the Xbox 360 controllers (Microsoft.Xna.Framework.Input.GamePad): a really connected controller passes
// through MonoGame's GamePad unchanged; otherwise PlayerIndex.One and Two are virtual pads read from the keyboard and
// Three and Four are disconnected. Tests may put a state in TestStates in place of a pad.
extern alias MonoGameFramework;
using System.Collections.Generic;
using RealGamePad = MonoGameFramework::Microsoft.Xna.Framework.Input.GamePad;

namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        /// <summary>A state set here is returned for that pad instead of the controller or keyboard.</summary>
        public static readonly GamePadState?[] TestStates = new GamePadState?[4];

        static readonly Buttons[] buttons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back,
            Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.LeftTrigger, Buttons.RightTrigger,
            Buttons.LeftStick, Buttons.RightStick, Buttons.DPadUp, Buttons.DPadLeft, Buttons.DPadDown, Buttons.DPadRight
        };

        // Per virtual pad: a key for each of the buttons above, then left stick and right stick up, left, down, right.
        // None is a key the game reads from the keyboard itself.
        static readonly Keys[][] keys =
        {
            new[]
            {
                Keys.A, Keys.N, Keys.C, Keys.Y, Keys.Tab, Keys.Q,
                Keys.E, Keys.R, Keys.Z, Keys.V,
                Keys.U, Keys.O, Keys.Home, Keys.Delete, Keys.End, Keys.PageDown,
                Keys.T, Keys.F, Keys.G, Keys.H, Keys.P, Keys.L, Keys.OemSemicolon, Keys.OemQuotes
            },
            new[]
            {
                Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6,
                Keys.D7, Keys.D8, Keys.D9, Keys.D0,
                Keys.Insert, Keys.PageUp, Keys.F1, Keys.F2, Keys.F3, Keys.F4,
                Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F9, Keys.F10, Keys.F11, Keys.F12
            }
        };

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (TestStates[(int)playerIndex] is GamePadState test)
                return test;
            GamePadState real = RealGamePad.GetState(playerIndex);
            if (real.IsConnected || (int)playerIndex >= keys.Length)
                return real;

            Keys[] pad = keys[(int)playerIndex];
            KeyboardState keyboard = Keyboard.GetState();
            List<Buttons> pressed = new List<Buttons>();
            for (int i = 0; i < buttons.Length; i++)
            {
                if (keyboard.IsKeyDown(pad[i]))
                    pressed.Add(buttons[i]);
            }
            // MonoGame's constructor adds the thumbstick "buttons" (LeftThumbstickDown...) from the stick positions.
            return new GamePadState(Stick(keyboard, pad, 16), Stick(keyboard, pad, 20),
                pressed.Contains(Buttons.LeftTrigger) ? 1 : 0, pressed.Contains(Buttons.RightTrigger) ? 1 : 0, pressed.ToArray());
        }

        static Vector2 Stick(KeyboardState keyboard, Keys[] pad, int up)
        {
            float Down(int key) => keyboard.IsKeyDown(pad[key]) ? 1 : 0;
            return new Vector2(Down(up + 3) - Down(up + 1), Down(up) - Down(up + 2));
        }

        public static GamePadCapabilities GetCapabilities(PlayerIndex playerIndex)
        {
            GamePadCapabilities real = RealGamePad.GetCapabilities(playerIndex);
            if (real.IsConnected || !GetState(playerIndex).IsConnected)
                return real;
            object virtualPad = real;
            typeof(GamePadCapabilities).GetProperty("IsConnected").SetValue(virtualPad, true);
            return (GamePadCapabilities)virtualPad;
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return RealGamePad.SetVibration(playerIndex, leftMotor, rightMotor);
        }
    }
}

/*
 * Keeps shared game options and per-frame input snapshots. Update moves the current gamepad,
 * keyboard and mouse states into the previous fields and reads fresh ones, and CheckInput reports
 * a press only on the frame it goes from up to down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Avatar_Jetpack
{
    public class Singleton
    {
        public PlayerIndex FirstPlayerIndex;
        public KeyboardState KS, KLS;
        public GamePadState GS, GLS;
        public MouseState MS, MLS;
        public bool Practice = false;
        public int PracticeCount = 0;

        public bool Inverted = false,
         SoundEffectsOn = true,
         RumbleEnabled = true,
         RadioOn = true;
        public void ResetOptions()
        {
            Inverted = false;
            SoundEffectsOn = true;
            RumbleEnabled = true;
            // Restoring defaults also unmutes the static media player, which is not held in this
            // class.
            MediaPlayer.IsMuted = false;
            RadioOn = true;
        }

        public void Update()
        {
            GLS = GS;
            // Only the pad at FirstPlayerIndex is read, so CheckInput(Buttons) ignores every other
            // controller.
            GS = GamePad.GetState( FirstPlayerIndex );
            KLS = KS;
            KS = Keyboard.GetState();
            MLS = MS;
            MS = Mouse.GetState();
        }

        public bool CheckInput( Buttons Button )
        {
            return GS.IsButtonDown( Button ) && GLS.IsButtonUp( Button );
        }

        public bool CheckInput( Keys Key )
        {
            return KS.IsKeyDown( Key ) && KLS.IsKeyUp( Key );
        }
    }
}

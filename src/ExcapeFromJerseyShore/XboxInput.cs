/*
 * Tracks one player's gamepad across frames so that a button counts as pressed only on the frame
 * it changes from up to down.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Avatar_Jetpack
{
    public class XboxInput
    {
        public PlayerIndex localPlayerIndex;
        GamePadState CurrentGPState;
        GamePadState LastGPState;
        public XboxInput( PlayerIndex Index )
        {
            localPlayerIndex = Index;
        }

        public void Update()
        {
            // Update must run once per frame before CheckInput. The previous state is copied
            // first, so the two snapshots are exactly one poll apart.
            LastGPState = CurrentGPState;
            CurrentGPState = GamePad.GetState( localPlayerIndex );
        }

        public bool CheckInput( Buttons buttonToCheck )
        {
            return CurrentGPState.IsButtonDown( buttonToCheck ) && LastGPState.IsButtonUp( buttonToCheck );
        }
    }
}

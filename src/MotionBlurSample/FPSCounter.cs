using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Avatar_Jetpack;

namespace MotionBlurSample
{
    /// <summary>
    /// A frame rate averaged over the last 30 real-time frame gaps, measured each time Draw is
    /// called.
    /// </summary>
    public class FPSCounter
    {
        /// <summary>
        /// Array of float values, containing the last 30 frame times.
        /// </summary>
        private float[] fpsBuffer = new float[30];
        /// <summary>
        /// The index into fpsBuffer array. Controls where the next FPS value in
        /// the Update method goes
        /// </summary>
        private int fpsIndex = 0;
        /// <summary>
        /// My calculated FPS variable
        /// </summary>
        public int fps;

        /// <summary>
        /// We are displaying the results in a string, so
        /// we need a sprite batch
        /// </summary>
        /// <param name="Sprite"></param>
        /// <param name="gameTime"></param>
        public void Draw(SpriteBatch Sprite, GameTime gameTime)
        {
            //Get the elapsed time from gameTime in seconds, and put it into the
            //frame times array.
            fpsBuffer[fpsIndex] = (float)gameTime.ElapsedRealTime.TotalSeconds;
            //Increment the index
            fpsIndex++;
            //If the index is greater than the size of the array, reset to 0
            if (fpsIndex >= fpsBuffer.Length) fpsIndex = 0;
            //Keep a total of all the values stored in FPS buffer
            float total = 0;
            // Until 30 frames have been drawn, the unused zero slots drag the average down. After
            // a first frame of 1/60 s, the average is 1/1800 s, so it shows 1800.
            for (int i = 0; i < fpsBuffer.Length; i++) total += fpsBuffer[i];
            //and calculate 'fps'
            fps = (int)(1 / (total / fpsBuffer.Length));
            //Display the string
            Sprite.DrawString(GlobalResourceLibrary.Font, "FPS: "+fps, new Vector2(50, 50), Color.Yellow);
        }
    }
}

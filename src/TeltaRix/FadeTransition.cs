/*
 * Covers screen changes with a full-screen fade. Activate or ActivateBack starts it from anywhere
 * through static state. The instance Update then raises alpha by 7 per call, swaps the screen at
 * full opacity, and lowers alpha by 7 until transparent. Draw shows the texture only while the
 * fade runs.
 */
namespace TeltaRix
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.GamerServices;
    using ExcapeFromJerseyShore;
    using Avatar_Jetpack;

    /// <summary>
    /// the dark fades transitions between screens
    /// </summary>
    public class FadeTransition
    {
        Texture2D TransitionTexture;
        static Color color;
        static bool TransitionUp;
        static bool TransitionActive;
        static GameScreen next;
       

        public FadeTransition(ContentManager Content)
        {
            TransitionTexture = Content.Load<Texture2D>("Transition/Transition");          
            color = Color.White;
        }

        static void ResetTransition()
        {
            TransitionActive = true;
            TransitionUp = true;
            color.A=0;
        }
        
        /// <summary>
        /// Calling this mid-fade restarts from transparent with the new target.
        /// </summary>
        public static void Activate(GameScreen nextScreen)
        {
            next = nextScreen;
            back = false;
            ResetTransition();          
        }

        public static void ActivateBack()
        {
            // next is left as it was; at full opacity Game1.LastScreen is called instead of
            // ChangeScreen.
            back = true;
            ResetTransition();  
        }

        static bool back = false;

        public void Update()
        {
            if (TransitionActive)
            {
                if(TransitionUp)
                {
                    color.A += 7;
                    // Keeps the byte from wrapping: 35 steps reach 245, the 36th gives 252, which
                    // is set to 255, and the screen switches while fully covered.
                    if (color.A > 245)
                    {
                        color.A = 255;
                        TransitionUp = false;
                        if (!back)
                        {
                            Game1.ChangeScreen(next);
                        }
                        else
                        {
                            Game1.LastScreen();
                        }
                    }
                }
                else
                {
                    color.A -= 7;
                    // From 255, 36 steps of 7 leave 3, which is set to 0; the check also keeps the
                    // byte from wrapping below zero.
                    if(color.A<7)
                    {
                        color.A = 0;
                        TransitionActive = false;
                    }
                }
            }
        }

        public void Draw(SpriteBatch sprite)
        {
            if (TransitionActive)
            {
                sprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                sprite.Draw(TransitionTexture, Vector2.Zero, color);
                sprite.End();
            }
        }

        
    }
}

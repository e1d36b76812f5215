/*
 * Shows the title image and, while Game1.EverythingLoaded is false, a loading phrase beneath it.
 * Once loading finishes it overlays a press-start image and waits for input. Update advances a
 * frame counter that steps through the phrases, and after loading it polls gamepads One to Four
 * for Start and the keyboard for Enter. Either input resets the menu stack, fades to the main
 * menu, initialises the high-score component and records which pad became the first player. Draw
 * reads the same loaded flag and phrase index that Update maintains.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TeltaRix;
using ExcapeFromJerseyShore;

namespace Avatar_Jetpack
{
    public class IntroScreen : GameScreen
    {
        private Texture2D IntroScreenImage;
        private Texture2D PressStart;
        private SpriteFont Font;
        /// <summary>
        /// Phrases are shown one at a time while loading: TextDrawIndex picks the current phrase,
        /// and TextDrawCount counts Update calls since the last step.
        /// </summary>
        private List<string> TextsToDraw = new List<string>();
        private int TextDrawCount = 0;
        private int TextDrawIndex = 0;

        public override void LoadContent( ContentManager Content )
        {
            IntroScreenImage = Content.Load<Texture2D>( @"Intro/IntroScreen" );
            PressStart = Content.Load<Texture2D>( @"Intro/IntroScreenStart" );
            LoadTextsToDraw();
            Font = Content.Load<SpriteFont>( "Font");
        }

        private void LoadTextsToDraw()
        {
            TextsToDraw = new List<string>();
            TextsToDraw.Add(" Loading...");
            TextsToDraw.Add("Building Worlds");
            TextsToDraw.Add("Constructing Jet Pack");
            TextsToDraw.Add(" Admiring Jet Pack");
            TextsToDraw.Add("Holding Jet Pack aloft to the heavens");
            TextsToDraw.Add("Queuing evil Laugh");
            TextsToDraw.Add("Muhahahaa....!" );
            TextsToDraw.Add("Equipping Jet Pack");
            TextsToDraw.Add("Looking at self in mirror with Jet Pack");
            TextsToDraw.Add("Raising one eyebrow and nodding at self");
            TextsToDraw.Add("Flying into sky with JetPack");
            TextsToDraw.Add("Getting take-out with my JetPack");
            TextsToDraw.Add("And eating in the sky");
            // The index stops at this last entry, so after the final phrase the loading line goes
            // blank rather than wrapping back to the start.
            TextsToDraw.Add("");                    //Intentionally left blank
        }

        private void UpdateTextsToDraw()
        {
            TextDrawCount++;
            // The count must pass 161, so each phrase stays for 162 Update calls before the index
            // moves on; the index never passes the last entry.
            if ( TextDrawCount > 161 )
            {
                TextDrawCount = 0;
                if ( TextDrawIndex < TextsToDraw.Count - 1 )
                    TextDrawIndex++;
            }
        }

        public override void Update( GameTime gameTime )
        {
            UpdateTextsToDraw();

            if ( Game1.EverythingLoaded )
            {
                // Pads are checked in order One to Four, and the loop ends at the first one
                // holding Start. This reads the raw current state, so unlike the Enter check it is
                // not limited to the frame the button goes down.
                for ( PlayerIndex x = PlayerIndex.One; x <= PlayerIndex.Four; x++ )
                {

                    if ( GamePad.GetState( x ).Buttons.Start == ButtonState.Pressed )
                    {
                        bool DidIGetaGamer = false;

                        for ( int n = 0; n < Gamer.SignedInGamers.Count; n++ )
                        {
                            // If the pressing pad belongs to a signed-in profile, that profile's
                            // invert-Y-axis default is copied into the game settings. Otherwise
                            // the same transition runs without changing Inverted.
                            if ( Gamer.SignedInGamers[ n ].PlayerIndex == x )
                            {
                                Game1.GameHelper.FirstPlayerIndex = x;
                                MenuScreen.MenuScreenStack = new Stack<GameScreen>();
                                MenuScreen.ChangeScreen( MenuScreen.MMScreen );
                                FadeTransition.Activate( Game1.MainMenuScreen );
                                DidIGetaGamer = true;
                                Game1.HSManager.InitilizeHSCompotent( Game1.game );
                                Game1.GameHelper.Inverted = Gamer.SignedInGamers[x].GameDefaults.InvertYAxis;
                                break;
                            }
                        }
                        if( !DidIGetaGamer )
                        {
                            Game1.GameHelper.FirstPlayerIndex = x;
                            MenuScreen.MenuScreenStack = new Stack<GameScreen>();
                            MenuScreen.ChangeScreen( MenuScreen.MMScreen );
                            FadeTransition.Activate( Game1.MainMenuScreen );
                            Game1.HSManager.InitilizeHSCompotent( Game1.game );
                        }
                        break;
                    }
                }
                // Enter goes through GameHelper's edge check, so it fires once per press and
                // always makes pad One the first player.
                if ( Game1.GameHelper.CheckInput( Keys.Enter ) )
                {   
                    Game1.GameHelper.FirstPlayerIndex = PlayerIndex.One;
                    MenuScreen.MenuScreenStack = new Stack<GameScreen>();
                    MenuScreen.ChangeScreen( MenuScreen.MMScreen );
                    FadeTransition.Activate( Game1.MainMenuScreen );
                    Game1.HSManager.InitilizeHSCompotent( Game1.game );
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous Guide message box by passing its result to EndShowMessageBox.
        /// </summary>
        private void ShowSignIn( IAsyncResult Result )
        {
            Guide.EndShowMessageBox( Result );
        }

        public override void Draw( GameTime gameTime, SpriteBatch Sprite )
        {
            Sprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            Sprite.Draw( IntroScreenImage, Vector2.Zero, Color.White );
            if ( Game1.EverythingLoaded )
                Sprite.Draw( PressStart, Vector2.Zero, Color.White );
            else//Draw 'Loading'
                Sprite.DrawString( Font, TextsToDraw[TextDrawIndex], new Vector2( 640 - TextsToDraw[TextDrawIndex].Length * 10, 590 ), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0 );
            Sprite.End();
        }
    }
}

/*
 * Drives a carousel of box-art covers. BoxArtManager loads ten entries, each with a cover and four
 * screenshots. On each frame SetBoxes gives every box a target position, tint and scale relative
 * to selectedIndex, then calls BoxArtObject.Update so each box eases 10% toward its target. Draw
 * paints the side boxes farthest-first and the selected box last, with its current screenshot
 * fading in on top. The Next and Previous methods only change indexes; the visible motion comes
 * from the next SetBoxes call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class BoxArtManager
    {
        List<BoxArtObject> Boxes;
        ContentManager content;
        /// <summary>
        /// Starts at 5, the sixth of the ten boxes loaded in the constructor; NextBox and
        /// PreviousBox keep it within 0..Boxes.Count-1.
        /// </summary>
        int selectedIndex = 5;
        Vector2 CenterPos = new Vector2(580, 500);

        string filePath = "Marketing/";
        /// <summary>
        /// For each step away from the selection, a box moves 10 pixels down (the negative offset
        /// is subtracted), 100 pixels sideways, and loses 30 alpha.
        /// </summary>
        int BoxOffset = -10;
        int BoxXOffset = 100;
        byte CenterAlpha = 255;
        int AlphaOffset = 30;
        float SelectedScale = 0.66f;

        public BoxArtManager(ContentManager Content)
        {
            content = Content;

            Boxes = new List<BoxArtObject>();
            LoadBox("TAHR");
            LoadBox("CITG");
            LoadBox("HSZM");
            LoadBox("AB");
            LoadBox("OE");
            LoadBox("JPW");
            LoadBox("SA");
            LoadBox("AM1");
            LoadBox("AM2");
            LoadBox("AM4");

        }

        public void LoadBox(string Path)
        {
            // Each name needs five content assets: the cover itself, plus the name with the
            // suffixes SS1, SS2, SS3 and D, which become the box's four screenshots in that order.
            Boxes.Add(new BoxArtObject(content.Load<Texture2D>(filePath + Path),
                                    content.Load<Texture2D>(filePath + Path + "SS1"),
                                    content.Load<Texture2D>(filePath + Path + "SS2"), 
                                    content.Load<Texture2D>(filePath + Path + "SS3"),
                                    content.Load<Texture2D>(filePath + Path + "D")));
        }

        public void SetBoxes()
        {
            Color c = Color.White;
            Vector2 pos = Vector2.Zero;

            // Boxes after the selection go left of centre and boxes before it go right, at scale
            // 0.44. Alpha is clamped at 0 before the byte cast. With the selection at 5, box 7 is
            // two steps away and lands at (380, 520) with alpha 195.
            for (int i = Boxes.Count - 1; i > selectedIndex; i--)
            {
                pos.Y = CenterPos.Y - ((i - selectedIndex) * BoxOffset);
                pos.X = CenterPos.X - ((i - selectedIndex) * BoxXOffset);
                c.A = (byte)MathHelper.Max(0, CenterAlpha - ((i - selectedIndex) * AlphaOffset));
                Boxes[i].SetDesired(pos, c, .44f);
            }

            for (int i = 0; i < selectedIndex; i++)
            {
                pos.Y = CenterPos.Y - ((selectedIndex - i) * BoxOffset);
                pos.X = CenterPos.X + ((selectedIndex - i) * BoxXOffset);
                c.A = (byte)MathHelper.Max(0, CenterAlpha - ((selectedIndex - i) * AlphaOffset));
                Boxes[i].SetDesired(pos, c, .44f);
            }

            // The selected box sits 40 pixels left of the centre point, in full white at scale
            // 0.66; Update then runs on every box, so all screenshot timers advance, not just the
            // selected one's.
            pos.Y = (int)CenterPos.Y;
            pos.X = (int)CenterPos.X-40;
            Boxes[selectedIndex].SetDesired(pos, Color.White, SelectedScale);
            for (int i = 0; i < Boxes.Count; i++)
            {
                Boxes[i].Update();
            }
        }

        public void Draw(SpriteBatch sprite)
        {
            // Both loops start at the far ends and move inward, so nearer boxes overlap farther
            // ones, and the selected box, drawn last, sits on top.
            for (int i = Boxes.Count - 1; i > selectedIndex; i--)
            {
                Boxes[i].Draw(sprite);
            }

            for (int i = 0; i < selectedIndex; i++)
            {
                Boxes[i].Draw(sprite);
            }

            Boxes[selectedIndex].DrawSelected(sprite);
        }

        public void NextScreenShot()
        {
            Boxes[selectedIndex].NextScreenShot();
        }

        public void PrevScreenShot()
        {
            Boxes[selectedIndex].PreviousScreenShot();
        }

        public void NextBox()
        {
            if (selectedIndex < Boxes.Count - 1)
            {
                selectedIndex++;
                // Setting the index to the last screenshot and then advancing wraps it to 0, so a
                // newly selected box restarts at its first screenshot with a fresh fade and timer.
                Boxes[selectedIndex].screenShotIndex = 3;
                Boxes[selectedIndex].NextScreenShot();
            }
        }

        public void PreviousBox()
        {
            if (selectedIndex > 0)
            {
                selectedIndex--;
                Boxes[selectedIndex].screenShotIndex = 3;
                Boxes[selectedIndex].NextScreenShot();
            }
        }

    }

    public class BoxArtObject
    {
        public Rectangle DestRec;
        public Vector2 Position, ScreenShotPos;
        public Color color;
        public float Scale;

        public float DesiredScale;
        public Texture2D texture;
        public List<Texture2D> screenShots;
        public Vector2 DesiredPosition;
        public Color DesiredColor;
        public int screenShotIndex = 0;
        private float lerpSpeed = .1f;
        public int ChangeScreenCount = 0;
        public byte ScreenAlpha = 0;
        public BoxArtObject(Texture2D Texture, Texture2D Screen1, Texture2D Screen2, Texture2D Screen3, Texture2D Screen4)
        {
            ScreenShotPos = new Vector2(352, 185);
            texture = Texture;
            screenShots = new List<Texture2D>();
            screenShots.Add(Screen1);
            screenShots.Add(Screen2);
            screenShots.Add(Screen3);
            screenShots.Add(Screen4);

            screenShotIndex = 0;
            color = Color.White;
            DestRec = new Rectangle(0, 0, 0, 0);
        }

        public void SetDesired(Vector2 Pos, Color color, float Scale)
        {
            DesiredPosition = Pos;
            DesiredColor = color;
            DesiredScale = Scale;
        }

        public void Update()
        {
            Position = Vector2.Lerp(Position, DesiredPosition, lerpSpeed);
            color = Color.Lerp(color, DesiredColor, lerpSpeed);
            Scale = MathHelper.Lerp(Scale, DesiredScale, lerpSpeed);

            // Covers are sized from a 225 by 271 base: scale 0.44 gives 99 by 119, and 0.66 gives
            // 148 by 178. Position and Scale start at zero, so on the first frames the boxes grow
            // out from the top-left corner.
            DestRec = new Rectangle((int)Position.X, (int)Position.Y, (int)(225 * Scale), (int)(271 * Scale));
            
            // After a reset to 0, the fade rises in steps of 5 and reaches exactly 255 after 51
            // updates, so the byte does not wrap.
            if(ScreenAlpha < 255)
            {
                ScreenAlpha += 5;
            }

            // The screenshot advances on its own once the counter passes 140, which is every 141
            // updates after a reset to 0.
            ChangeScreenCount++;
            if(ChangeScreenCount > 140)
            {
                ChangeScreenCount = 0;
                NextScreenShot();
            }
        }

        public void NextScreenShot()
        {
            if (screenShotIndex < screenShots.Count - 1)
            {
                screenShotIndex++;
            }
            else
            {
                screenShotIndex = 0;
            }
            ScreenAlpha = 0;
            // Landing on the fourth screenshot sets the counter to -300, so that screenshot stays
            // up for 441 updates instead of 141.
            if (screenShotIndex == 3)
            {
                ChangeScreenCount = -300;
            }
            else
            {
                ChangeScreenCount = 0;
            }
        }

        public void PreviousScreenShot()
        {
            // Wraps from the first screenshot to the last; the fade and timer reset the same way
            // as in NextScreenShot.
            if (screenShotIndex > 0)
            {
                screenShotIndex--;
            }
            else
            {
                screenShotIndex = screenShots.Count - 1;
            }
            ScreenAlpha = 0;
            if (screenShotIndex == 3)
            {
                ChangeScreenCount = -300;
            }
            else
            {
                ChangeScreenCount = 0;
            }
        }
        
        public void Draw(SpriteBatch sprite)
        {
            sprite.Draw(texture, DestRec, color);
        }

        public void DrawSelected(SpriteBatch sprite)
        {
            Draw(sprite);

            // draw screenshot with fade on top of box
            sprite.Draw(screenShots[screenShotIndex], ScreenShotPos, new Color(Color.White, ScreenAlpha));
        }
    }
}

/*
 * Tracks which entry of a vertical menu is selected and moves that selection with up and down
 * input from gamepad or keyboard, wrapping at both ends. It eases each entry's scale and color
 * toward selected or unselected targets, and draws each entry's rectangle from one of two
 * textures. One constructor takes ready-made rectangles with blank labels; the other takes label
 * strings and lays out 48-pixel rows. Update advances the selection and the easing, Draw renders
 * the current state, and OptionSelected reports the chosen entry.
 */
using System.Collections.Generic;
using static ExcapeFromJerseyShore.Game1;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class MenuScreenOptionManger
    {
        /// <summary>
        /// OptionSelected casts the raw index into this enum, so entry 0 is FirstOption and entry 7
        /// is EighthOption.
        /// </summary>
        public enum GenericOptions
        {
            FirstOption,
            SecondOption,
            ThirdOption,
            ForthOption,
            FifthOption,
            SixthOption,
            SeventhOption,
            EighthOption


        }
        #region Variables
        public Vector2 InitialPosition;
        public Vector2 YSpace;
        public float YSpacing;
        public float InitalScale;
        public float SelectedScale;
        public SpriteFont Font;
        private int SelectedIndex = 0;
        private List<string> MenuItems = new List<string>();
        public List<string> MenuOptionParameters = new List<string>();
        private List<float> Scales = new List<float>();
        private List<Color> Colors = new List<Color>();
        public List<Rectangle> ItemRectangles;
        private Texture2D Selected;
        private Texture2D UnSelected;
        private Rectangle OptionRectangle;
        private Color SelectedColor = new Color(55, 183, 211);
        private Color UnselectedColor = new Color(250, 247, 200);
        private bool Options = false;
        private float ScaleSpeed = 0.05f;


        #endregion
        public MenuScreenOptionManger(Texture2D UnSelectedTexture, 
                                      Texture2D SelectedTexture, 
                                      List<Rectangle> Rectangles, 
                                      SpriteFont Font)
        {
            this.Selected = SelectedTexture;
            this.UnSelected = UnSelectedTexture;
            // One empty label per rectangle keeps MenuItems.Count equal to Rectangles.Count, so
            // navigation and Draw cover exactly the supplied rectangles.
            List<string> Items = new List<string>();
            for (int i = 0; i < Rectangles.Count; i++)
            {
                Items.Add("");
            }
            Initilize(new Vector2(120, 270), 60, Items, Font);
            // The caller's list is stored by reference and assigned after Initilize, which does
            // not touch ItemRectangles.
            ItemRectangles = Rectangles;

            this.Options = false;


        }


        public MenuScreenOptionManger(Vector2 Position, 
                                      float YSpacing, 
                                      List<string> Options, 
                                      List<string> OptionsParameters,
                                      SpriteFont Font)
        {
            MenuOptionParameters = OptionsParameters;
            Initilize(Position, YSpacing, Options, Font);
            this.Options = true;

            // Rows are 48 pixels apart starting at y = 265, so row 2 has its top at 265 + 2 * 48 =
            // 361.
            OptionRectangle = new Rectangle(234, 200, 109, 63);

            ItemRectangles = new List<Rectangle>();
            for (int i = 0; i < Options.Count; i++)
            {
                ItemRectangles.Add(new Rectangle(120, 265 + (i * 48), 358, 48));
            }
        }


        /// <summary>
        /// Shared setup for both constructors. MenuItems takes the passed list itself, and each
        /// entry gets one scale and one color, starting at the unselected values.
        /// </summary>
        private void Initilize(Vector2 Position, 
                               float YSpacing, 
                               List<string> Options, 
                               SpriteFont Font)
        {
            InitialPosition = Position;
            this.YSpacing = YSpacing;
            YSpace.X = 0;
            YSpace.Y = YSpacing;
            SelectedScale = 0.8f;
            InitalScale = 0.5f;
            MenuItems = Options;
            Scales = new List<float>();
            for (int i = 0; i < Options.Count; i++)
            {
                Scales.Add(InitalScale);
                Colors.Add(UnselectedColor);
            }
            this.Font = Font;
        }

        public void Update()
        {
            // Down and up are checked one after the other in the same frame, so if both report
            // input, the two moves cancel out.
            if (GameHelper.CheckInput(Buttons.DPadDown) ||
                GameHelper.CheckInput(Buttons.LeftThumbstickDown) || GameHelper.CheckInput(Keys.Down))
            {
                NextOption();
            }
            if (GameHelper.CheckInput(Buttons.DPadUp) ||
               GameHelper.CheckInput(Buttons.LeftThumbstickUp) || GameHelper.CheckInput(Keys.Up))
            {
                PreviousOption();
            }
            UpdateScales();

        }

        public void Draw(SpriteBatch sprite)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (i != SelectedIndex)
                {
                    // The same rectangle serves as destination and source, so each entry shows the
                    // part of the texture that lies at its own screen position.
                    sprite.Draw(this.UnSelected, ItemRectangles[i], ItemRectangles[i], Color.White);

                }
            }
            // The selected entry is drawn after the loop, so it sits on top of any overlapping
            // unselected entries.
            sprite.Draw(this.Selected, ItemRectangles[SelectedIndex], ItemRectangles[SelectedIndex], Color.White);
        }

        public GenericOptions OptionSelected()
        {
            return (GenericOptions)SelectedIndex;
        }

        ///////////////////helper functions
        public void UpdateScales()
        {
            for (int i = 0; i < Scales.Count; i++)
            {
                if (i == SelectedIndex)
                {
                    // Each call closes 5% of the remaining gap. For example, a scale of 0.5 easing
                    // toward 0.8 becomes 0.5 + 0.05 * 0.3 = 0.515.
                    Scales[i] = MathHelper.Lerp(Scales[i], SelectedScale, ScaleSpeed);
                    Colors[i] = Color.Lerp(Colors[i], SelectedColor, ScaleSpeed);

                }
                else
                {

                    Scales[i] = MathHelper.Lerp(Scales[i], InitalScale, ScaleSpeed);
                    Colors[i] = Color.Lerp(Colors[i], UnselectedColor, ScaleSpeed);

                }
            }
        }
        public void NextOption()
        {
            // With three entries, moving down from index 2 wraps back to index 0.
            if (SelectedIndex < MenuItems.Count - 1)
            {
                SelectedIndex += 1;
            }
            else
                SelectedIndex = 0;
        }

        public void PreviousOption()
        {
            // Moving up from index 0 wraps to the last entry, which is MenuItems.Count - 1.
            if (SelectedIndex > 0)
            {
                SelectedIndex -= 1;
            }
            else
                SelectedIndex = MenuItems.Count - 1;
        }


    }
}

/*
 * Loads the game's font, textures and models through an XNA ContentManager into static fields, so
 * any code can read them once Load has run. Load stores the manager, then fills the fields group
 * by group through the sub-loaders. Because the fields are static, they are shared by every
 * instance, and a later Load overwrites them.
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
    public class GlobalResourceLibrary
    {
        //Common Models
        public static SpriteFont Font;
        /// <summary>
        /// These stay null until the matching loader runs. GameOver holds the champion banner
        /// asset.
        /// </summary>
        public static Texture2D MainMenuUnselected,MainMenuSelected,MainMenuGameTypeUnselected,MainMenuGameTypeSelected,DifficultySelected,DifficultyUnselected,OutOfArrows,GameOver,ArrowControl,Pause,ClassicOverlay,NormOverlay,MainOverlay;
        public static Model Arrow, Bow,OldBow, BowUnloaded, Quiver;
        public static Model[] RingModels;
        public static Model FlagModel;

        public ContentManager Content;
        public void Load(ContentManager Content)
        {
            // This must happen before the sub-loaders run, because LoadModel, LoadTexture and
            // LoadMenu read this field. With it unset, they would throw a NullReferenceException.
            this.Content = Content;
            Font = Content.Load<SpriteFont>("General/Font");
            LoadArchery();
            LoadMenu();
            LoadRings();
            LoadGameStateScreens();
        }
        public void LoadGameStateScreens()
        {
            OutOfArrows = LoadTexture("Menu/OutOfArrows");
            GameOver = LoadTexture("Menu/ChampionBanner");
            Pause = LoadTexture("Menu/Pause");
            ArrowControl = LoadTexture("Menu/ArrowControl");
            ClassicOverlay = LoadTexture("Menu/ClassicOverlay");
            NormOverlay = LoadTexture("Menu/NormOverlay");
            MainOverlay = LoadTexture("Menu/MainOverlay");
            
        }

        public void LoadArchery()
        {
            Arrow = LoadModel("Archery/Arrow");
            Bow = LoadModel("Archery/CrossBowLoaded");
            BowUnloaded = LoadModel("Archery/CrossBow");
            Quiver = LoadModel("Archery/QuiverModel");
            OldBow = LoadModel("Archery/BowModel");
        }
        public void LoadRings()
        {
            // Despite the method name, this only fills FlagModel with the sign model.
            FlagModel = LoadModel("Archery/WorldModels/Sign/Sign");
        }
        /// <summary>
        /// ContentManager caches assets by path, so loading the same path again returns the
        /// already-loaded instance.
        /// </summary>
        public Model LoadModel(string FilePath)
        {
            return Content.Load<Model>(FilePath);
        }
        public Texture2D LoadTexture(string FilePath)
        {
            return Content.Load<Texture2D>(FilePath);
        }

        public void LoadMenu()
        {
           
            // These lines call Content.Load directly rather than LoadTexture, which gives the same
            // result.
            MainMenuGameTypeUnselected = Content.Load<Texture2D>("Menu/MenuGameUnSelectedText");
            MainMenuGameTypeSelected = Content.Load<Texture2D>("Menu/MenuGameSelectedText");
            MainMenuUnselected = Content.Load<Texture2D>("Menu/MenuMainUnSelectedText");
            MainMenuSelected = Content.Load<Texture2D>("Menu/MenuMainSelectedText");
            DifficultySelected = LoadTexture("Menu/DifficultySelectedText");
            DifficultyUnselected = LoadTexture("Menu/DifficultyUnselectedText");
        }
    }
    
}

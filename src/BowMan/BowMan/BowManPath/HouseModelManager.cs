/*
 * Loads the world's building models at fixed positions, rotations and scales, queues most of them
 * for drawing, and builds a static list of axis-aligned boxes for point collision tests.
 * LoadContent creates both lists, so it must run before Draw or CheckCollision. Draw spins the
 * windmill propeller, draws each queued model in list order, and while Space is held passes
 * keyboard input to the model at selectedMoveIndex. The box list is static, so every instance and
 * every CheckCollision caller share it, and each LoadContent call replaces it.
 */
using System;
using System.Collections.Generic;
using AvatarHotDog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace ExcapeFromJerseyShore
{
    public class HouseModelManager
    {
        DrawModel WindMill, WindMillProp,Church,Wall,Castle,Railing,Railing2,TriangleHouse,TownCenter;
        List<DrawModel> DrawModels;
        public static float windmillspeed = 0.005f;
        /// <summary>
        /// Shared by all instances; CheckCollision reads it, and each LoadContent call rebuilds it
        /// from scratch.
        /// </summary>
        static List<BoundingBox> BoundBoxList;
        public void LoadContent(ContentManager Content)
        {
            DrawModels = new List<DrawModel>();
            BoundBoxList = new List<BoundingBox>();
            
            Castle = new DrawModel(Content.Load<Model>("Archery/WorldModels/Castle/Castle"), new Vector3(380, 253, 100), new Vector3(0,5.761f,0), 0.764f,false,true);
            Vector3 BBScale = new Vector3(120, 300, 120);
            // Each box is centred on the model's position with half-extents of BBScale times the
            // model's scale, so the box grows and shrinks with the model.
            BoundBoxList.Add(new BoundingBox(Castle.Position-BBScale*Castle.Scale, Castle.Position+BBScale*Castle.Scale));
            
            Wall = new DrawModel(Content.Load<Model>("Archery/WorldModels/Wall/BigWall"), new Vector3(256, -13.7f, 256), new Vector3(0, 0, 0), 3.145f,false,true);
            Railing = new DrawModel(Content.Load<Model>("Archery/WorldModels/Railing/Railing"), new Vector3(256, 35, 256), new Vector3(0, -0.81f, 0), 0.75f,false,true);
            Railing2 = new DrawModel(Content.Load<Model>("Archery/WorldModels/Railing/Railing"), new Vector3(264, 35, 248), new Vector3(0, -0.81f, 0), 0.44f, false, true);

            Church = new DrawModel(Content.Load<Model>("Archery/WorldModels/Church/Chapel"), new Vector3(94, 95, 97), new Vector3(0, 0.86f, 0), 0.635f, false, true);
            BBScale = new Vector3(75, 80, 75);
            BoundBoxList.Add(new BoundingBox(Church.Position - BBScale * Church.Scale, Church.Position + BBScale * Church.Scale));

            TownCenter = new DrawModel(Content.Load<Model>("Archery/WorldModels/ClassyHouse/ClassyHouse"), new Vector3(100, 70, 402), new Vector3(0,3.13f,0), 0.665f,false,true);
            BBScale = new Vector3(110, 50, 110);
            Vector3 BBPos = TownCenter.Position;
            // The town centre's main box is centred 65 units below the model's position, so for a
            // model at Y 70 the box centre sits at Y 5.
            BBPos.Y -= 65;
            BoundBoxList.Add(new BoundingBox(BBPos - BBScale * TownCenter.Scale, BBPos + BBScale * TownCenter.Scale));
             // A second tall, narrow box for the same building, shifted 65 units along -X and 10
             // along +Z from the model's position.
             BBScale = new Vector3(15, 100, 15);
             BBPos = TownCenter.Position;
             BBPos.X -= 65;
             BBPos.Z += 10;
             BoundBoxList.Add(new BoundingBox(BBPos - BBScale * TownCenter.Scale, BBPos + BBScale * TownCenter.Scale));

            WindMill = new DrawModel(Content.Load<Model>("Archery/WorldModels/WindMill/WindMill"), new Vector3(441, 96, 448), new Vector3(0, 3.98f, 0), 0.9199f,false,true);
            // The propeller is placed at an offset from the windmill and copies its rotation and
            // scale, so the two models line up.
            WindMillProp = new DrawModel(Content.Load<Model>("Archery/WorldModels/WindMill/WindMillProp"), WindMill.Position+new Vector3(-30,49,-28), WindMill.Rotation, WindMill.Scale,false,true);
            BBScale = new Vector3(35, 90, 35);
            BBPos = WindMill.Position;
            BoundBoxList.Add(new BoundingBox(BBPos - BBScale * WindMill.Scale, BBPos + BBScale * WindMill.Scale));
           
            // Only models added here are drawn, in this order.
            AddModel(Railing);
          AddModel(Wall);
           AddModel(Castle);
            AddModel(Church);
          AddModel(WindMill);
           AddModel(WindMillProp);
           AddModel(TownCenter);
        }

        public void AddModel(DrawModel Model)
        {
            DrawModels.Add(Model); 
        }
        /// <summary>
        /// Returns true as soon as the point lies inside or touches any box, and false for an empty
        /// list; ref only avoids copying the vector, which is not changed.
        /// </summary>
        public static bool CheckCollision(ref Vector3 Pos)
        {
            for (int x = 0; x < BoundBoxList.Count; x++)
            {
                if (BoundBoxList[x].Contains(Pos) != ContainmentType.Disjoint)
                {
                    return true;
                }
            }
            return false;
        }
        int selectedMoveIndex = 0;
        public void Draw(Avatar_Jetpack.AvatarCamera cam)
        {
            
           
            // The propeller turns by windmillspeed on every Draw call, so its spin rate follows
            // the frame rate.
            WindMillProp.UpdateRotation(windmillspeed);
           
            for (int x = 0; x < DrawModels.Count; x++)
            {
                DrawModels[x].Draw(cam);
            }
            // MainGame stops moving the camera while Space is held, so the keys can move the
            // selected model instead.
            if (Game1.GameHelper.KS.IsKeyDown(Keys.Space))
            {
                DrawModels[selectedMoveIndex].KeyBoardUpdatePosition();
            }
        }
         
    }
}

/*
 * Collects the world matrices of arrows for a single instanced draw. AddArrow and Reset both
 * rebuild WorldArray from the list, so Draw always passes the current set to DrawInstances. The
 * constructor loads the model and initialises it against Game1's graphics device.
 */
using Avatar_Jetpack;
using InstancedModelSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace ExcapeFromJerseyShore
{
    public class GroundArrowI
    {
        List<Matrix> Worlds;
        Matrix[] WorldArray;
        InstancedModel ArrowModel;

        /// <summary>
        /// Held in a field so it can be passed by ref.
        /// </summary>
        Matrix Identity = Matrix.Identity;
        
        public GroundArrowI(ContentManager Content)
        {
            ArrowModel = Content.Load<InstancedModel>("Archery/ArrowInstance");
            ArrowModel.Initialize(Game1.graphics.GraphicsDevice);
            Worlds = new List<Matrix>();
            WorldArray = Worlds.ToArray();
        }

        public void AddArrow(Arrow arrow)
        {
            Worlds.Add(arrow.World);
            WorldArray = Worlds.ToArray();
        }

        public void Reset()
        {
            Worlds.Clear();
            WorldArray = Worlds.ToArray();
        }
        public void Draw(AvatarCamera Cam)
        {
            ArrowModel.DrawInstances(WorldArray, ref Cam.View, ref Cam.Projection,ref Identity, ref Cam.Position);
        }
    }
}

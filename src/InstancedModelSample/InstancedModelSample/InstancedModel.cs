/*
 * Draws one model many times per frame. InstancedModelReader wraps the Model read from the content
 * file. Initialize must then run once before any drawing: it caches the absolute bone transforms
 * and turns on default lighting. DrawInstances sets the camera on each mesh and draws that mesh
 * once for each instance transform.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace InstancedModelSample
{
    /// <summary>
    /// A model drawn once for each of many world transforms, with its own BasicEffects.
    /// </summary>
    public class InstancedModel
    {
        Model model;
        Matrix[] boneTransforms;

        public InstancedModel(Model model)
        {
            this.model = model;
        }

        public void Initialize(GraphicsDevice device)
        {
            // DrawInstances looks these up by each mesh's parent bone, so this array must be
            // filled before the first draw.
            boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
            foreach (ModelMesh mesh in model.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                    effect.EnableDefaultLighting();
        }

        public void DrawInstances(Matrix[] instanceTransforms, ref Matrix view, ref Matrix projection, ref Matrix world, ref Vector3 cameraPosition)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                }
                foreach (Matrix instance in instanceTransforms)
                {
                    // The order is bone, then instance, then the shared world. For example, a mesh
                    // one unit up in its bone, with an instance that translates by (5,0,0) and an
                    // identity world, lands at (5,1,0).
                    Matrix meshWorld = boneTransforms[mesh.ParentBone.Index] * instance * world;
                    foreach (BasicEffect effect in mesh.Effects)
                        effect.World = meshWorld;
                    // Each instance is a separate draw call with the same effects, so their World
                    // is overwritten before every call.
                    mesh.Draw();
                }
            }
        }
    }

    /// <summary>
    /// Reads an InstancedModel .xnb: a nested ordinary Model.
    /// </summary>
    public class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            return new InstancedModel(input.ReadObject<Model>());
        }
    }
}

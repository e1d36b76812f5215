using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Avatar_Jetpack
{
    /// <summary>
    /// This is a game Skybox class. It allows us to draw a skybox that doesn't effect the z buffer.
    /// We can then draw that background using the SkyBoxCam projection matrix. This allows us to see
    /// the whole map at a substantially lower draw distance.
    /// </summary>
    public class SkyBox
    {
        Model skyboxMesh;
        public Vector3 myPosition;
        public Quaternion myRotation;
        public Vector3 myScale;
        public AvatarCamera Cam;
        public TextureCube environ;
        Effect shader;

        public SkyBox()
        {
            // Offset from the camera rather than a world position: Draw adds Cam.Position, so the
            // box stays centred 20 units below the eye wherever the camera goes.
            myPosition = new Vector3( 0, -20, 0 );
            myRotation = new Quaternion( 0, 0, 0, 1 );
            myScale = new Vector3( 150, 150, 150 );
        }

        /// <summary>
        /// This loads the textures, shaders and model data and sets the effect bindings.
        /// </summary>
        /// <param name="Content"></param>
        public void LoadContent(ContentManager Content, int MapType)
        {
            skyboxMesh = Content.Load<Model>( @"SkyBox/skyboxModel" );
            shader = Content.Load<Effect>( @"SkyBox/skybox" );
            environ = Content.Load<TextureCube>( @"SkyBox/sky" );

            shader.Parameters[ "surfaceTexture" ].SetValue( environ );
            // Fog starts off with a white colour. UpdateShader later replaces both with the
            // GlobalShaderFog settings.
            shader.Parameters[ "fog" ].SetValue( false );
            shader.Parameters[ "fogColor" ].SetValue( Color.White.ToVector4() );
            shader.Parameters[ "fogNear" ].SetValue( GlobalShaderFog.FogNear );
            shader.Parameters[ "fogFar" ].SetValue( GlobalShaderFog.FogFar );
            shader.Parameters[ "fogAltitudeScale" ].SetValue( GlobalShaderFog.FogAltitudeScale );
            shader.Parameters[ "fogThinning" ].SetValue( GlobalShaderFog.FogThining );
        }

        /// <summary>
        /// This lets us update the shaders fog values when we change them in the game.
        /// </summary>
        public void UpdateShader()
        {
            // All parameters are set again here, so this can be called whenever the fog settings
            // change, as long as LoadContent has run first.
            shader.Parameters[ "surfaceTexture" ].SetValue( environ );
            shader.Parameters[ "fog" ].SetValue( GlobalShaderFog.FogOn );
            shader.Parameters[ "fogColor" ].SetValue( GlobalShaderFog.FogColor.ToVector4() );
            shader.Parameters[ "fogNear" ].SetValue( GlobalShaderFog.FogNear );
            shader.Parameters[ "fogFar" ].SetValue( GlobalShaderFog.FogFar );
            shader.Parameters[ "fogAltitudeScale" ].SetValue( GlobalShaderFog.FogAltitudeScale );
            shader.Parameters[ "fogThinning" ].SetValue( GlobalShaderFog.FogThining );
        }

        /// <summary>
        /// This updates the world matrix so the skybox is always centered on the current camera position, sets
        /// the shader matrix's, and draws the mesh on screen.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="Cam">the camera whose view and projection will be used</param>
        public void Draw(GameTime gameTime, AvatarCamera Cam)
        { 
            // The skybox is scaled, then rotated, then moved to the camera, so the rotation turns
            // the box about its own centre. Because it follows the camera, the viewer can never
            // reach its walls.
            Matrix world = Matrix.CreateScale(this.myScale) * Matrix.CreateFromQuaternion( this.myRotation ) *
                Matrix.CreateTranslation( Cam.Position + this.myPosition );
            shader.Parameters[ "World" ].SetValue( world );
            shader.Parameters[ "View" ].SetValue(Cam.View );
            // This uses the camera's SkyProjection, not its scene projection, as the class summary
            // describes.
            shader.Parameters[ "Projection" ].SetValue( Cam.SkyProjection ); 
            shader.Parameters[ "EyePosition" ].SetValue( Cam.Position );

            // The mesh is drawn once for each pass of the shader's current technique.
            for ( int passes = 0; passes < shader.CurrentTechnique.Passes.Count; passes++ )
            {
                foreach ( ModelMesh mesh in skyboxMesh.Meshes )
                {
                    // Each part is given the skybox shader before every draw, so the model's own
                    // effects are never used.
                    foreach ( ModelMeshPart part in mesh.MeshParts )
                        part.Effect = shader;
                    mesh.Draw();
                }
            }
        }
    }
}

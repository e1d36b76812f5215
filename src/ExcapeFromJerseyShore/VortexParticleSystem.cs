/*
 * Configures a particle system for short-lived smoke puffs that drift outward a little, rise under
 * upward gravity and grow as they age.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Avatar_Jetpack;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom subclass of ParticleSystem, implementing a vortex effect.
    /// </summary>
    class VortexParticleSystem : ParticleSystem
    {
        #region Initialization


        /// <summary>
        /// Constructs a new vortex particle system.
        /// </summary>
        public VortexParticleSystem(ContentManager content)
            : base(content)
        {
            // The constructor runs its own setup and content loading, so an instance is ready to
            // use as soon as it is created.
            Initialize();
            LoadContent();
        }
        
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "ParticleEffects/VortexSmoke";
            // MaxParticles caps how many particles can be alive at once, and each particle lives
            // for half a second.
            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(.50);
           
            // Move them out from the centre of the screen
            settings.MinHorizontalVelocity = 0.05f;
            settings.MaxHorizontalVelocity = 0.15f;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = .025f;
            // Positive Y gravity pushes the particles upward rather than down.
            settings.Gravity = new Vector3(0, 25f, 0);
            settings.EndVelocity = .45f;
            settings.MinRotateSpeed = -1.0f;
            settings.MaxRotateSpeed = 1.0f;
            // Equal minimum and maximum sizes give every particle a fixed start size of 2 and end
            // size of 8, so each one grows fourfold.
            settings.MinStartSize = 2;
            settings.MaxStartSize = 2;
            settings.MinEndSize = 8;
            settings.MaxEndSize = 8;

        }

        #endregion
    }
}

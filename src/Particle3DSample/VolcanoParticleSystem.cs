/*
 * Sets up a particle system of large, slow, long-lived smoke puffs. The constructor runs
 * Initialize and LoadContent at once, so the system is ready as soon as it is built.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Thick smoke rising from the volcano.
    /// </summary>
    class VolcanoParticleSystem : ParticleSystem
    {
        public VolcanoParticleSystem(ContentManager content)
            : base(content)
        {
            Initialize();
            LoadContent();
        }


        /// <summary>
        /// Sets the particle settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "ParticleEffects/VortexSmoke";

            settings.MaxParticles = 500;

            settings.Duration = TimeSpan.FromSeconds(8);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 5;

            settings.MinVerticalVelocity = -2;
            settings.MaxVerticalVelocity = 2;

            // the upward push fades and the smoke hangs in the air
            settings.Gravity = new Vector3(0, -2, 0);

            // Particles keep a quarter of their starting speed at the end of their life.
            settings.EndVelocity = .25f;

            settings.MinRotateSpeed = -.5f;
            settings.MaxRotateSpeed = .5f;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 20;

            // Each puff grows from 10–20 to 40–80 units, about four times its starting size.
            settings.MinEndSize = 40;
            settings.MaxEndSize = 80;
        }
    }
}

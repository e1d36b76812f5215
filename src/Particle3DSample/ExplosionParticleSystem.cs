/*
 * Configures a short dust burst. The constructor runs the base Initialize and LoadContent at once,
 * so the system is ready as soon as it is built. Particles live 1.5 seconds, spread outward and
 * have gravity pulling down.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// A quick burst of dust where something is hit.
    /// </summary>
    class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(ContentManager content)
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

            // With 1.5-second lives, 100 slots allow about 66 new particles per second before
            // further ones are dropped.
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            // burst out in every direction
            settings.MinHorizontalVelocity = 1;
            settings.MaxHorizontalVelocity = 3;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 2;

            settings.Gravity = new Vector3(0, -2, 0);

            // With EndVelocity 0, a particle has lost all of its velocity by the end of its 1.5
            // seconds.
            settings.EndVelocity = 0;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = .5f;
            settings.MaxStartSize = 1;

            settings.MinEndSize = 2;
            settings.MaxEndSize = 4;
        }
    }
}

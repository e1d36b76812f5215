/*
 * Configures a particle system whose particles stay where they are emitted: no horizontal or
 * vertical velocity, no gravity, no end velocity and no rotation, so each one only grows in place.
 * The constructor calls Initialize and then LoadContent itself, so an instance is ready as soon as
 * it is built.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating the missile smoke plume effect.
    /// </summary>
    class MissileSmokePlumeParticleSystem : ParticleSystem
    {
        public MissileSmokePlumeParticleSystem(ContentManager content)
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
            settings.TextureName = "ParticleEffects/ArrowTrail";

            settings.MaxParticles = 600;

            // With 600 particles that each live 100 seconds, an average of 6 new particles per
            // second fills every slot.
            settings.Duration = TimeSpan.FromSeconds(100);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.Gravity = Vector3.Zero;

            settings.EndVelocity = 0;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            settings.MinStartSize = .25f;
            settings.MaxStartSize = .25f;

            // Because each minimum equals its maximum there is no random spread: every particle
            // starts at 0.25 and ends at 0.5, doubling in size.
            settings.MinEndSize = .5f;
            settings.MaxEndSize = .5f;
        }

    }
}

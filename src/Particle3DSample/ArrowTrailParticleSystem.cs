#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// The smoke left behind a flying arrow; one per fired arrow slot.
    /// </summary>
    public class ArrowTrailParticleSystem : ParticleSystem
    {
        public ArrowTrailParticleSystem(ContentManager content)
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

            // one particle a frame for the whole flight, kept until the slot is reused
            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(60);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0.05f;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0.05f;

            settings.Gravity = Vector3.Zero;

            settings.EndVelocity = 0;

            settings.MinRotateSpeed = -0.5f;
            settings.MaxRotateSpeed = 0.5f;

            settings.MinStartSize = .2f;
            settings.MaxStartSize = .25f;

            settings.MinEndSize = .5f;
            settings.MaxEndSize = .75f;
        }
    }
}

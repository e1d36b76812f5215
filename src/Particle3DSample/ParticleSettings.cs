using System;
using Microsoft.Xna.Framework;

namespace Particle3DSample
{
    /// <summary>
    /// The look and motion of one particle system, filled in by its InitializeSettings.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName;

        public int MaxParticles;

        public TimeSpan Duration;

        // Random horizontal (any direction) and vertical speed added to each particle.
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;

        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        public Vector3 Gravity;

        // How much of its velocity a particle still has at the end of its life.
        public float EndVelocity;

        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        public float MinStartSize;
        public float MaxStartSize;

        public float MinEndSize;
        public float MaxEndSize;
    }
}

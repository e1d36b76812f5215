#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Helper class for objects that need to spew out continuous streams
    /// of particles. Tracks how many particles are needed each frame, taking
    /// care of any fractional left over time so no particles get dropped.
    /// Feed this helper with the total number of particles you want to
    /// add per second, and it will let you know how many are needed this frame.
    /// </summary>
    public class ParticleEmitter
    {
        #region Fields


        // Store settings and state shared between all particles in the emitter.

        ParticleSystem particleSystem = null;

        float timeBetweenParticles;


        // Store settings and state that varies for each emitting entity.

        Vector3 previousPosition;

        float timeLeftOver;


        #endregion



        #region Constructor


        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        /// <param name="particleSystem">The ParticleSystem instance to emit particles from.</param>
        /// <param name="particlesPerSecond">The number of particles to emit per second.</param>
        /// <param name="initialPosition">The initial position of the particle emitter.</param>
        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;

            // For example, 30 particles per second gives 0.0333 s. A rate of 0 gives infinity, so
            // nothing is ever emitted.
            timeBetweenParticles = 1.0f / particlesPerSecond;

            previousPosition = initialPosition;
        }


        #endregion


        #region Methods


        /// <summary>
        /// Updates the emitter, creating the appropriate number
        /// of particles at the given position.
        /// </summary>
        /// <param name="gameTime">The game time values for this update.</param>
        /// <param name="newPosition">The position of the emitter this frame.</param>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame is skipped so the velocity never divides by zero. The position
            // is still stored below.
            if (elapsedTime > 0)
            {
                // Work out the emitter velocity, based on the change in position
                // since the last frame. Velocity = distance / time.

                Vector3 velocity = (newPosition - previousPosition) / elapsedTime;

                // Keep track of how much time has passed since the last particle
                // was emitted, so we can continue to space out newly emitted
                // particles evenly even if the emitter position was not completely
                // smoothly interpolated through all of the fractional intervals.

                float timeToSpend = timeLeftOver + elapsedTime;
                // Starting at minus the leftover time places the first particle one interval after
                // the last one. For example, with a 0.1 s interval, 0.09 s left over and a 0.05 s
                // frame, it lands at 0.01 s, so mu is 0.2.
                float currentTime = -timeLeftOver;

                // The strict comparison means an exact interval carries over to the next frame.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    // Work out the fractional position, how far into the frame our
                    // current particle wants to be created, so we can interpolate
                    // smoothed values for the emitter position, which will make
                    // things look spookily accurate even at very low frame rates!

                    float mu = currentTime / elapsedTime;

                    // mu falls in (0, 1], so the spot lies between last frame's position and this
                    // one.
                    Vector3 pos = Vector3.Lerp(previousPosition, newPosition, mu);

                    // All particles emitted in one frame share the same velocity.
                    particleSystem.AddParticle(pos, velocity);
                }

                // Store any time we didn't use, so it can be part of the next frame.

                timeLeftOver = timeToSpend;
            }

            // This updates even on zero-time frames, so the next velocity is measured from here.
            previousPosition = newPosition;
        }


        #endregion
    }
}

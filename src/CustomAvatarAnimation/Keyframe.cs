using System;
using Microsoft.Xna.Framework;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// The transform one avatar bone takes at a time of a custom animation.
    /// </summary>
    public class Keyframe
    {
        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }

        /// <summary>
        /// Immutable once built. Bone indexes the player's per-bone array, so it must be below
        /// AvatarRenderer.BoneCount.
        /// </summary>
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Plays a custom avatar animation forward or backward by applying its keyframes in time order.
    /// </summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        /// <summary>
        /// Sorted by time once, in the constructor; Update depends on that order.
        /// </summary>
        List<Keyframe> keyframes;
        TimeSpan length;
        TimeSpan position;
        /// <summary>
        /// One matrix per avatar bone. A bone with no keyframe applied stays at identity, so every
        /// Keyframe.Bone must be a valid index here.
        /// </summary>
        Matrix[] boneTransforms = new Matrix[AvatarRenderer.BoneCount];
        ReadOnlyCollection<Matrix> boneTransformsView;

        // index of the next keyframe to apply; callers skip keyframes with it
        public int currentKeyframe;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes)
        {
            this.length = length;
            // OrderBy is stable, so keyframes at the same time keep their file order, and the
            // later one wins when applied.
            this.keyframes = keyframes.OrderBy(k => k.Time).ToList();
            for (int i = 0; i < boneTransforms.Length; i++)
                boneTransforms[i] = Matrix.Identity;
            boneTransformsView = new ReadOnlyCollection<Matrix>(boneTransforms);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransformsView; }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        public TimeSpan Length
        {
            get { return length; }
        }

        // setting the position starts the keyframes over from the bind pose; the next Update applies them up to it
        public TimeSpan CurrentPosition
        {
            get { return position; }
            set
            {
                position = value;
                currentKeyframe = 0;
                Array.Fill(boneTransforms, Matrix.Identity);
            }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            // Callers may push the index out of range, e.g. by adding 10; clamping keeps both
            // loops below inside the list.
            currentKeyframe = Math.Clamp(currentKeyframe, 0, keyframes.Count);
            // going backward starts from every keyframe passed, also those a caller moved currentKeyframe back over
            if (elapsedAnimationTime < TimeSpan.Zero)
                currentKeyframe = keyframes.Count(k => k.Time <= position);
            position += elapsedAnimationTime;
            if (position > length || position < TimeSpan.Zero)
            {
                // Wrapping also works for negative positions: with a length of 100 ticks, 130
                // becomes 30 and -30 becomes 70. A zero length cannot be wrapped without dividing
                // by zero, so it is clamped like a non-looping run, which stops exactly at 0 or at
                // Length.
                if (loop && length > TimeSpan.Zero)
                {
                    position = new TimeSpan((position.Ticks % length.Ticks + length.Ticks) % length.Ticks);
                    currentKeyframe = 0;
                    Array.Fill(boneTransforms, Matrix.Identity);
                }
                else
                    position = position < TimeSpan.Zero ? TimeSpan.Zero : length;
            }
            // going backward: undo keyframes now after the position, back to the bone's earlier keyframe
            while (currentKeyframe > 0 && keyframes[currentKeyframe - 1].Time > position)
            {
                currentKeyframe--;
                int bone = keyframes[currentKeyframe].Bone;
                boneTransforms[bone] = Matrix.Identity;
                // Searches back for the same bone's previous keyframe; if there is none, the bone
                // stays at identity.
                for (int i = currentKeyframe - 1; i >= 0; i--)
                {
                    if (keyframes[i].Bone == bone)
                    {
                        boneTransforms[bone] = keyframes[i].Transform;
                        break;
                    }
                }
            }
            // going forward: apply keyframes up to the position
            while (currentKeyframe < keyframes.Count && keyframes[currentKeyframe].Time <= position)
            {
                boneTransforms[keyframes[currentKeyframe].Bone] = keyframes[currentKeyframe].Transform;
                currentKeyframe++;
            }
        }
    }
}

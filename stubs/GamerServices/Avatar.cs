// Stands in for the Xbox avatar system (Microsoft.Xna.Framework.GamerServices): avatar descriptions, a renderer that
// draws nothing over an invented 71-bone skeleton, and preset animations that only keep time (every bone at rest).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        public AvatarDescription(byte[] data)
        {
            Description = data;
        }

        /// <summary>1021 bytes, as NetworkManager sends them.</summary>
        public byte[] Description { get; }

        public bool IsValid => Description != null && Description.Length == 1021;

        public static AvatarDescription CreateRandom()
        {
            byte[] data = new byte[1021];
            Random.Shared.NextBytes(data);
            return new AvatarDescription(data);
        }
    }

    /// <summary>Bones of the invented skeleton that the game names (see AvatarRenderer.ParentBones).</summary>
    public enum AvatarBone
    {
        HipLeft = 2,
        HipRight = 3,
        LegLeftUpper = 6,
        LegRightUpper = 7
    }

    public enum AvatarMouth
    {
        Neutral,
        Smile
    }

    public struct AvatarExpression
    {
        public AvatarMouth Mouth { get; set; }
    }

    public class AvatarRenderer
    {
        public const int BoneCount = 71;

        // Parent of each bone; every parent comes before its child. 0 root, 1 lower back, 2/3 hips, 4 upper back,
        // 5 chest, 6/7 upper legs, 8 neck, 9/10 lower legs, 11 upper neck, 12 left collar, 13/14 ankles, 15 left toe,
        // 16 right collar, 17 right toe, 18 back, 19 head, 20 left shoulder, 21 jaw, 22 right shoulder, 23/24 eyes,
        // 25 left elbow, 26/27 brows, 28 right elbow, 29/30 lips, 31/32 ears, 33 right wrist, 34/35 cheeks, 36 left wrist,
        // 37-47 and 50-53 right fingers, 48/49 right/left hand, 54-68 left fingers, 69/70 on the head.
        static readonly ReadOnlyCollection<int> parentBones = Array.AsReadOnly(new int[]
        {
            -1, 0, 0, 0, 1, 4, 2, 3, 5, 6,
            7, 8, 5, 9, 10, 13, 5, 14, 5, 11,
            12, 19, 16, 19, 19, 20, 19, 19, 22, 19,
            21, 19, 19, 28, 19, 19, 25, 33, 33, 33,
            33, 33, 37, 38, 39, 40, 41, 42, 33, 36,
            43, 44, 45, 46, 36, 36, 36, 36, 36, 54,
            55, 56, 57, 58, 59, 60, 61, 62, 63, 19,
            19
        });

        // A standing pose: each bone is lifted above its parent, so the chest, head and hands sit at their heights.
        static readonly ReadOnlyCollection<Matrix> bindPose = Array.AsReadOnly(Enumerable.Range(0, BoneCount)
            .Select(bone => Matrix.CreateTranslation(0, bone switch
            {
                0 => 0.85f,
                1 => 0.15f,
                5 => 0.3f,
                12 or 16 => 0.1f,
                19 => 0.25f,
                9 or 10 or 13 or 14 => -0.4f,
                _ => 0f
            }, 0)).ToArray());

        public AvatarRenderer(AvatarDescription avatarDescription) { }

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect) { }

        public bool IsLoaded => true;
        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public ReadOnlyCollection<Matrix> BindPose => bindPose;
        public ReadOnlyCollection<int> ParentBones => parentBones;

        public void Draw(IList<Matrix> bones, AvatarExpression expression) { }
    }

    public enum AvatarAnimationPreset
    {
        Clap,
        Celebrate,
        MaleLaugh,
        FemaleCry
    }

    public interface IAvatarAnimation
    {
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        AvatarExpression Expression { get; }
        TimeSpan Length { get; }
        TimeSpan CurrentPosition { get; set; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    public class AvatarAnimation : IAvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> restPose = Array.AsReadOnly(Enumerable.Repeat(Matrix.Identity, AvatarRenderer.BoneCount).ToArray());

        public AvatarAnimation(AvatarAnimationPreset animationPreset) { }

        public ReadOnlyCollection<Matrix> BoneTransforms => restPose;
        public AvatarExpression Expression => new AvatarExpression();
        public TimeSpan Length { get; } = TimeSpan.FromSeconds(3);
        public TimeSpan CurrentPosition { get; set; }

        /// <summary>Moves by elapsedAnimationTime (also backwards): wraps when looping, else holds at 0 or Length.</summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            long position = CurrentPosition.Ticks + elapsedAnimationTime.Ticks, length = Length.Ticks;
            CurrentPosition = new TimeSpan(loop ? (position % length + length) % length : Math.Clamp(position, 0, length));
        }
    }
}

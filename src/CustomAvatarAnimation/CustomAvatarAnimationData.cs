/*
 * Holds a custom avatar animation's name, length and keyframes. A content reader fills it from a
 * binary stream whose layout must match the writer field by field. Keyframes stay in stream order
 * and are not sorted here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// A custom avatar animation as loaded from content.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name { get; private set; }
        public TimeSpan Length { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }

        public CustomAvatarAnimationData(string name, TimeSpan length, List<Keyframe> keyframes)
        {
            Name = name;
            Length = length;
            Keyframes = keyframes;
        }
    }

    /// <summary>
    /// Reads name, length ticks, keyframe count, then bone, time ticks and transform of each keyframe.
    /// </summary>
    public class CustomAvatarAnimationReader : ContentTypeReader<CustomAvatarAnimationData>
    {
        protected override CustomAvatarAnimationData Read(ContentReader input, CustomAvatarAnimationData existingInstance)
        {
            string name = input.ReadString();
            // The stored value is TimeSpan ticks of 100 nanoseconds each.
            TimeSpan length = new TimeSpan(input.ReadInt64());
            int count = input.ReadInt32();
            // The count sets the list's capacity; a count of zero gives an empty list.
            List<Keyframe> keyframes = new List<Keyframe>(count);
            for (int i = 0; i < count; i++)
            {
                int bone = input.ReadInt32();
                TimeSpan time = new TimeSpan(input.ReadInt64());
                // The matrix comes after the bone and time, so the writer must put them in that
                // same order.
                keyframes.Add(new Keyframe(bone, time, input.ReadMatrix()));
            }
            return new CustomAvatarAnimationData(name, length, keyframes);
        }
    }
}

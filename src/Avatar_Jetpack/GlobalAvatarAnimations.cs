/*
 * Builds the shared avatar animations once and steps them from one place, so every avatar that
 * copies their bone transforms shows the same frame. Load must run before Update or ResetFaint
 * because both read the static fields it fills. Update steps Celebrate and Laugh with looping, and
 * Faint without looping, by a fixed frame time.
 */
namespace Avatar_Jetpack
{
    using System;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using CustomAvatarAnimation;
    using Microsoft.Xna.Framework.GamerServices;

    public class GlobalAvatarAnimations
    {
        public static AvatarAnimation Celebrate;
        public static AvatarAnimation Laugh;
        public static CustomAvatarAnimationPlayer Faint;
        public static AvatarAnimation Cry;
        public static AvatarAnimation Stand;
        TimeSpan HalfTime = new TimeSpan(83333L);
        /// <summary>
        /// 166666 ticks of 100 ns is about 16.7 ms, one step at 60 updates a second, and HalfTime
        /// is half of that.
        /// </summary>
        TimeSpan Time = new TimeSpan(166666L);

        public void Load(ContentManager Content)
        {
                Cry = new AvatarAnimation(AvatarAnimationPreset.Clap);
                // Starts the clip a third of the way in, so a 3 s clip would begin at 1 s.
                Cry.CurrentPosition = new TimeSpan( Cry.Length.Ticks / 3 );

                Celebrate = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
                Laugh = new AvatarAnimation(AvatarAnimationPreset.MaleLaugh);
                Stand = new AvatarAnimation(AvatarAnimationPreset.FemaleCry);
                CustomAvatarAnimationData FaintTemp = Content.Load<CustomAvatarAnimationData>("AvatarAnimations/Faint");
                Faint = new CustomAvatarAnimationPlayer(FaintTemp.Name, FaintTemp.Length, FaintTemp.Keyframes);
        }

        public void Update()
        {
            Celebrate.Update(Time, true);
            Laugh.Update(Time, true);
            // Passes false for the loop flag, unlike the other two, so ResetFaint is what rewinds
            // it to play again.
            Faint.Update(Time, false);
        }

        public static void ResetFaint()
        {
            Faint.CurrentPosition = TimeSpan.Zero;
        }

    }

}

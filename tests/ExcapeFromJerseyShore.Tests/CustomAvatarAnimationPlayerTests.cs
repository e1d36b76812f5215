/*
 * Drives CustomAvatarAnimationPlayer directly, without the game. BoneTransforms should hold, for
 * each bone, the transform of its latest keyframe at or before CurrentPosition, or Identity when
 * none has been passed. Negative elapsed times should play backward and clamp at zero, non-looping
 * play should stop at Length, and looping should wrap. The tests also cover the currentKeyframe
 * jumps described in the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    /// <summary>
    /// The player of the classic match's faint: forward, backward (Menu.cs plays it reversed) and after the skips of
    /// currentKeyframe Menu.cs makes (+= 10 when a hit starts it, -= 10 when it turns back).
    /// </summary>
    public class CustomAvatarAnimationPlayerTests
    {
        static readonly TimeSpan Second = TimeSpan.FromSeconds(1);

        [Fact]
        public void KeyframesShowOncePassedAndAreUndoneGoingBack()
        {
            Matrix first = Matrix.CreateTranslation(1, 0, 0), second = Matrix.CreateTranslation(2, 0, 0), other = Matrix.CreateRotationX(1);
            // The keyframes are given out of time order (2 s, 2 s, 1 s), and the asserts expect
            // them applied by time.
            CustomAvatarAnimationPlayer player = new CustomAvatarAnimationPlayer("Test", 3 * Second, new List<Keyframe>
            {
                new Keyframe(3, 2 * Second, second), new Keyframe(5, 2 * Second, other), new Keyframe(3, Second, first)
            });

            // At 0.5 s the first keyframe, at 1 s, hasn't been reached, so bone 3 stays Identity.
            player.Update(Second / 2, false);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[3]);
            player.Update(Second * 0.6, false);
            Assert.Equal(first, player.BoneTransforms[3]);
            // At 2.1 s both 2 s keyframes have passed: bone 3 takes second and bone 5 takes other.
            player.Update(Second, false);
            Assert.Equal(new[] { second, other }, new[] { player.BoneTransforms[3], player.BoneTransforms[5] });
            // At 7.1 s without looping, the position clamps at the 3 s Length.
            player.Update(5 * Second, false);
            Assert.Equal(player.Length, player.CurrentPosition);

            // From 3 s back to 1.5 s, the 2 s keyframes are undone: bone 3 returns to first and
            // bone 5 to Identity.
            player.Update(-1.5 * Second, false);
            Assert.Equal(new[] { first, Matrix.Identity }, new[] { player.BoneTransforms[3], player.BoneTransforms[5] });
            player.Update(-5 * Second, false);
            Assert.Equal(TimeSpan.Zero, player.CurrentPosition);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[3]);
        }

        [Fact]
        public void AfterTheFaintsSkipsKeyframesStillShowAndGoingBackUndoesThem()
        {
            // bone b at (b + 1) sixths of a second: the last one at the end, as a faint ends on its pose
            List<Keyframe> keyframes = Enumerable.Range(0, 12).Select(b => new Keyframe(b, Second * (b + 1) / 6, Matrix.CreateTranslation(b + 1, 0, 0))).ToList();
            // The 2 s length puts bone 11's keyframe, at 12/6 s, exactly at the end.
            CustomAvatarAnimationPlayer player = new CustomAvatarAnimationPlayer("Faint", 2 * Second, keyframes);

            player.CurrentPosition = TimeSpan.Zero;
            // This mimics a hit starting the faint: the position is reset and ten keyframes are
            // skipped, yet all twelve poses are still expected by the end.
            player.currentKeyframe += 10;
            for (int frame = 0; frame < 200 && player.CurrentPosition != player.Length; frame++)
                player.Update(Second / 60, false);
            Assert.Equal(player.Length, player.CurrentPosition);
            Assert.Equal(keyframes.Select(k => k.Transform), player.BoneTransforms.Take(12));

            player.currentKeyframe -= 10;
            for (int frame = 0; frame < 60; frame++)
                player.Update(-Second / 60, false);
            // The expectation is computed from CurrentPosition itself, so it holds wherever the 60
            // backward steps land, about 1 s back from the end.
            Assert.Equal(keyframes.Select(k => k.Time <= player.CurrentPosition ? k.Transform : Matrix.Identity), player.BoneTransforms.Take(12));

            // a skip past the end of a shorter list
            CustomAvatarAnimationPlayer shorter = new CustomAvatarAnimationPlayer("Short", Second, keyframes.Take(3).ToList());
            // The skip of 10 goes past the end of three keyframes; one step should still advance
            // the position by exactly that step.
            shorter.currentKeyframe += 10;
            shorter.Update(Second / 60, false);
            Assert.Equal(Second / 60, shorter.CurrentPosition);
        }

        [Fact]
        public void WrappingOrSeekingBeforeABonesFirstKeyframeTakesItBackToIdentity()
        {
            Matrix late = Matrix.CreateTranslation(2, 0, 0);
            // One keyframe at 2 s on a 3 s loop.
            CustomAvatarAnimationPlayer player = new CustomAvatarAnimationPlayer("Loop", 3 * Second, new List<Keyframe> { new Keyframe(3, 2 * Second, late) });

            player.Update(2.5 * Second, true);
            Assert.Equal(late, player.BoneTransforms[3]);
            // 2.5 s plus 1 s wraps to 0.5 s, before the keyframe, so bone 3 is expected back at
            // Identity.
            player.Update(Second, true);
            Assert.Equal(Second / 2, player.CurrentPosition);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[3]);

            player.Update(2 * Second, true);
            Assert.Equal(late, player.BoneTransforms[3]);
            // Setting CurrentPosition back to 1 s and updating by zero should also re-evaluate the
            // bone to Identity.
            player.CurrentPosition = Second;
            player.Update(TimeSpan.Zero, false);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[3]);
        }
    }
}

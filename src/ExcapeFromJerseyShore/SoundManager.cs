/*
 * Loads three sound effects into static fields and lets any code play them through static calls,
 * each gated by the game's sound-effects setting. LoadContent must run before any of the effect
 * methods, since they play the fields it fills.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ExcapeFromJerseyShore
{
    /// <summary>
    /// Sound effects of the 3D match (the classic game's sounds).
    /// </summary>
    public class SoundManager
    {
        /// <summary>
        /// Static, so one loaded set is shared by every instance and by the static methods.
        /// </summary>
        static SoundEffect FireBow, HitGround, HitPerson;

        public void LoadContent(ContentManager Content)
        {
            FireBow = Content.Load<SoundEffect>("Sound/FireBow");
            HitGround = Content.Load<SoundEffect>("Sound/Ground");
            HitPerson = Content.Load<SoundEffect>("Sound/HitPerson");
        }

        public static void FireArrowFX()
        {
            Play(FireBow);
        }

        public static void ArrowHitPersonFX()
        {
            Play(HitPerson);
        }

        public static void ArrowHitGroundFX()
        {
            Play(HitGround);
        }

        static void Play(SoundEffect sound)
        {
            // The setting is read on every call, so turning it off silences the next sound without
            // reloading anything.
            if (Game1.GameHelper.SoundEffectsOn)
                sound.Play();
        }
    }
}

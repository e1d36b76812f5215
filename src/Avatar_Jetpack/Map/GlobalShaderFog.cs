/*
 * Keeps one global set of fog settings: an on/off switch, near and far distances, an altitude
 * scale, a thinning factor and a colour. The constructor is private and all state is static, so
 * every caller reads and writes the same values through these properties. Each setter stores its
 * value exactly as given, with no range check and no check that near is less than far, so a change
 * is seen by every later reader at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Avatar_Jetpack
{
    class GlobalShaderFog
    {


        private GlobalShaderFog() { }

        /// <summary>
        /// fog on off
        /// </summary>
        static bool fogOn;
        /// <summary>
        /// The flag is stored independently of the distances and colour, so turning fog off leaves
        /// the other settings in place for when it is turned back on.
        /// </summary>
        public static bool FogOn
        {
            get { return GlobalShaderFog.fogOn; }
            set { GlobalShaderFog.fogOn = value; }
        }

        /// <summary>
        /// fog near
        /// </summary>
        static float fogNear;
        public static float FogNear
        {
            get { return GlobalShaderFog.fogNear; }
            set { GlobalShaderFog.fogNear = value; }
        }

        /// <summary>
        /// fog far
        /// </summary>
        static float fogFar;
        public static float FogFar
        {
            get { return GlobalShaderFog.fogFar; }
            set { GlobalShaderFog.fogFar = value; }
        }

        /// <summary>
        /// fog altitude scale
        /// </summary>
        static float fogAltitudeScale;
        public static float FogAltitudeScale
        {
            get { return GlobalShaderFog.fogAltitudeScale; }
            set { GlobalShaderFog.fogAltitudeScale = value; }
        }

        /// <summary>
        /// fog thinning factor
        /// </summary>
        static float fogThining;
        public static float FogThining
        {
            get { return GlobalShaderFog.fogThining; }
            set { GlobalShaderFog.fogThining = value; }
        }

        /// <summary>
        /// fog color
        /// </summary>
        static Color fogColor;
        public static Color FogColor
        {
            get { return GlobalShaderFog.fogColor; }
            set { GlobalShaderFog.fogColor = value; }
        }
    }
}

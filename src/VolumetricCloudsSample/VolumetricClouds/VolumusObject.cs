using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VolumetricCloudsSample.VolumetricClouds
{
    public class VolumusObject
    {
        #region Protected Vars

        /// <summary>
        ///  our effect
        /// </summary>
        BasicEffect shader;

        ///  our points we will use for drawing a box
        protected VertexPositionColor[] points;

        /// <summary>
        ///  our index for drawing the lines
        /// </summary>
        protected short[] index;
        #endregion

        #region Public Vars
        /// <summary>
        /// Our position
        /// </summary>
        public Vector3 myPosition;
        
        /// <summary>
        /// Our Scale
        /// </summary>
        public Vector3 myScale;

        /// <summary>
        /// How our cloud is rotated
        /// </summary>
        public Quaternion myRotation;

        /// <summary>
        /// Our bounding box that determines our volume
        /// </summary>
        public BoundingBox volume;

        /// <summary>
        /// The bounds that we will use for drawing the box.
        /// </summary>
        protected BoundingBox myDrawBounds;

        /// <summary>
        ///  our box color
        /// </summary>
        public Color boxColor = Color.Red;

        #endregion
        #region Ctor
        /// <summary>
        /// Only the volume is kept. myDrawBounds stays an empty box at the origin until it is set,
        /// and BuildBoxCorners reads it.
        /// </summary>
        public VolumusObject(BoundingBox volume)
        {
            this.volume = volume;
           
        }
        #endregion
        #region Debug drawing methods

        public void DrawBounds(Vector3 offestPos)
        {
           
        }

        protected void BuildBoxCorners()
        {
            points = new VertexPositionColor[8];

            Vector3[] Corners = myDrawBounds.GetCorners();

            // Corners 0 and 1, and 4 and 5, are swapped from GetCorners' order. Point index bit 0
            // then picks X, bit 1 picks Y and bit 2 picks Z. For example, points 0 to 3 are the
            // max-Z face, laid out as a 2x2 grid.
            points[0] = new VertexPositionColor(Corners[1], Color.Green );
            points[1] = new VertexPositionColor(Corners[0], Color.Green );
            points[2] = new VertexPositionColor(Corners[2], Color.Green );
            points[3] = new VertexPositionColor(Corners[3], Color.Green );
            points[4] = new VertexPositionColor(Corners[5], Color.Green );
            points[5] = new VertexPositionColor(Corners[4], Color.Green );
            points[6] = new VertexPositionColor(Corners[6], Color.Green );
            points[7] = new VertexPositionColor(Corners[7], Color.Green );

            // Twelve pairs for a line list, one per box edge. Each pair differs in exactly one bit
            // of the point index, so no pair is a diagonal.
            index = new short[]{ 0, 1, 0, 2, 1, 3, 2, 3, 
								     4, 5, 4, 6, 5, 7, 6, 7, 
								     0, 4, 1, 5, 2, 6, 3, 7 };
        }

        #endregion
    }
}

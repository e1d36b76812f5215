/*
 * Pairs a sphere and a box for overlap tests: Check returns true only when the given sphere is not
 * disjoint from both, and it tests the box only after the sphere test passes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Avatar_Jetpack
{
    public class BoundingBS
    {
        public BoundingSphere Sphere;
        public BoundingBox Box;
        public BoundingBS(BoundingBox box, BoundingSphere sphere) 
        {
            Sphere = sphere; Box = box;
        }

        public bool Check(ref BoundingSphere inBounds)
        {
            if (Sphere.Contains(inBounds) != ContainmentType.Disjoint)
            {
                if (Box.Contains(inBounds) != ContainmentType.Disjoint)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

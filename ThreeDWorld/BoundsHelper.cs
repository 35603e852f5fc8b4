/*
 * Computes axis-aligned bounding boxes in three ways: it transforms a box by a full matrix or by a
 * scale and translation, it grows a box on every side, and it tests two boxes for overlap while
 * reporting the smallest push that separates them. The methods share no state. Each one takes its
 * boxes by value and either returns a new box or fills its out values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// Generates the specified BoundingBox volumes around different objects
    /// </summary>
    public static class BoundsHelper
    {
        /// <summary>
        /// Transforms a bounding box by a matrix
        /// </summary>
        /// <param name="b"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static BoundingBox Transform(BoundingBox b, Matrix matrix)
        {
            // Source: Jim Arvo, Graphics Gems pg 548-550
            BoundingBox result = new BoundingBox(matrix.Translation, matrix.Translation);
            // Each axis of the result starts at the matrix translation. For every source axis it
            // then adds the smaller product to Min and the larger to Max. A negative coefficient
            // swaps which source extreme gives the smaller product, so the sign test picks the
            // corner. Example: with M11 = -2 and a box X range of [1,3], Min.X gets -2*3 = -6 and
            // Max.X gets -2*1 = -2.
            result.Min.X += matrix.M11 < 0 ? matrix.M11 * b.Max.X : matrix.M11 * b.Min.X;
            result.Min.X += matrix.M21 < 0 ? matrix.M21 * b.Max.Y : matrix.M21 * b.Min.Y;
            result.Min.X += matrix.M31 < 0 ? matrix.M31 * b.Max.Z : matrix.M31 * b.Min.Z;
            result.Max.X += matrix.M11 > 0 ? matrix.M11 * b.Max.X : matrix.M11 * b.Min.X;
            result.Max.X += matrix.M21 > 0 ? matrix.M21 * b.Max.Y : matrix.M21 * b.Min.Y;
            result.Max.X += matrix.M31 > 0 ? matrix.M31 * b.Max.Z : matrix.M31 * b.Min.Z;
            // The Y and Z blocks repeat the pattern with the second and third matrix columns,
            // because XNA transforms a point's new Y as x*M12 + y*M22 + z*M32 plus the
            // translation.
            result.Min.Y += matrix.M12 < 0 ? matrix.M12 * b.Max.X : matrix.M12 * b.Min.X;
            result.Min.Y += matrix.M22 < 0 ? matrix.M22 * b.Max.Y : matrix.M22 * b.Min.Y;
            result.Min.Y += matrix.M32 < 0 ? matrix.M32 * b.Max.Z : matrix.M32 * b.Min.Z;
            result.Max.Y += matrix.M12 > 0 ? matrix.M12 * b.Max.X : matrix.M12 * b.Min.X;
            result.Max.Y += matrix.M22 > 0 ? matrix.M22 * b.Max.Y : matrix.M22 * b.Min.Y;
            result.Max.Y += matrix.M32 > 0 ? matrix.M32 * b.Max.Z : matrix.M32 * b.Min.Z;
            result.Min.Z += matrix.M13 < 0 ? matrix.M13 * b.Max.X : matrix.M13 * b.Min.X;
            result.Min.Z += matrix.M23 < 0 ? matrix.M23 * b.Max.Y : matrix.M23 * b.Min.Y;
            result.Min.Z += matrix.M33 < 0 ? matrix.M33 * b.Max.Z : matrix.M33 * b.Min.Z;
            result.Max.Z += matrix.M13 > 0 ? matrix.M13 * b.Max.X : matrix.M13 * b.Min.X;
            result.Max.Z += matrix.M23 > 0 ? matrix.M23 * b.Max.Y : matrix.M23 * b.Min.Y;
            result.Max.Z += matrix.M33 > 0 ? matrix.M33 * b.Max.Z : matrix.M33 * b.Min.Z;
            // The result encloses every transformed corner; under rotation it is usually larger
            // than the tight bounds of the rotated shape.
            return result;
        }
        /// <summary>
        /// Scales each corner component-wise and then translates it. Example: Min (1,1,1), scale
        /// (2,2,2) and translation (0,5,0) give (2,7,2).
        /// </summary>
        public static BoundingBox Transform(BoundingBox b, Vector3 scale, Vector3 translation)
        {
            // Corners are not reordered, so Min stays below Max only when every scale component is
            // zero or positive.
            return new BoundingBox(b.Min * scale + translation, b.Max * scale + translation);
        }
        /// <summary>
        /// Makes a bounding box larger by a certain amount
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static BoundingBox Buffer(BoundingBox bounds, float b)
        {
            Vector3 bufferV = new Vector3(b, b, b);
            // Each dimension grows by 2*b. For example, a box from 0 to 10 with b = 1 becomes -1
            // to 11, while a negative b shrinks it instead.
            return new BoundingBox(bounds.Min - bufferV, bounds.Max + bufferV);
        }
        /// <summary>
        /// Determines if two bounding boxes are colliding and outputs the shortest seperation translation
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="axis"></param>
        /// <param name="direction"></param>
        /// <param name="translation"></param>
        /// <returns></returns>
        public static bool Collide(BoundingBox a, BoundingBox b, out int axis, out float direction, out float translation)
        {
            // These defaults describe "no overlap", but an early false return leaves whatever
            // earlier checks wrote, so read the outputs only when the method returns true.
            axis = -1;
            direction = 0;
            translation = 0;
            // The overlap is how far a's max side reaches past b's min side. A negative value
            // means a gap on this axis, and touching (0) still counts as a collision.
            float lap = a.Max.X - b.Min.X;
            if (lap < 0) return false;
            translation = lap;
            // Direction -1 means moving a by -translation along the axis puts a.Max exactly on
            // b.Min, while +1 puts a.Min on b.Max.
            direction = -1;
            axis = 0;
            lap = b.Max.X - a.Min.X;
            if (lap < 0) return false;
            // The strict comparison keeps the earlier candidate on ties, so X wins over Y, Y over
            // Z, and -1 over +1.
            if (lap < translation)
            {
                translation = lap;
                direction = +1;
                axis = 0;
            }
            // Check y-overlap
            lap = a.Max.Y - b.Min.Y;
            if (lap < 0) return false;
            if (lap < translation)
            {
                translation = lap;
                direction = -1;
                axis = 1;
            }
            lap = b.Max.Y - a.Min.Y;
            if (lap < 0) return false;
            if (lap < translation)
            {
                translation = lap;
                direction = +1;
                axis = 1;
            }
            // Check z-overlap
            lap = a.Max.Z - b.Min.Z;
            if (lap < 0) return false;
            if (lap < translation)
            {
                translation = lap;
                direction = -1;
                axis = 2;
            }
            lap = b.Max.Z - a.Min.Z;
            if (lap < 0) return false;
            if (lap < translation)
            {
                translation = lap;
                direction = +1;
                axis = 2;
            }
            // Example: with a X[0,2] and b X[1,5], the first overlap is 1 and the second is 5. If
            // Y and Z overlap by more than 1, the result is axis 0, direction -1 and translation
            // 1.
            return true;
        }
    }
}

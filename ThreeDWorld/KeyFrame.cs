/*
 * Holds the vertex positions of one animation frame, with smooth per-vertex normals built from a
 * triangle index list, and blends two frames into a flat, per-index vertex array. The bounding box
 * of each frame can also be interpolated so culling follows the animation.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// This class is a key frame.
    /// </summary>
    public class KeyFrame
    {
        #region Fields

        private Vector3[] _Positions;
        private Vector3[] _Normals;

        #endregion

        #region Parameter(s)

        public BoundingBox Bounds { get; private set; }

        #endregion

        #region Constructor(s)

        public KeyFrame(ContentReader reader, short[] indices)
        {
            // We need to average all the normals that use a given vertex position.
            _Positions = new Vector3[reader.ReadInt32()];
            _Normals = new Vector3[_Positions.Length];

            for (var i = 0; i != _Positions.Length; i++)
            {
                _Positions[i] = reader.ReadVector3();
                _Normals[i] = Vector3.Zero;
            }

            // Assumes the index count is a multiple of three. Each pass handles one triangle, and
            // the inner loop advances i by three.
            for (var i = 0; i != indices.Length; )
            {
                var p1 = _Positions[indices[i]];
                var p2 = _Positions[indices[i + 1]];
                var p3 = _Positions[indices[i + 2]];
                // The face normal is the normalized cross product of two edges. Every vertex the
                // triangle uses gets this normal added to it, so a vertex shared by several faces
                // ends up with their sum.
                var normal = Vector3.Normalize(Vector3.Cross(p3 - p2, p2 - p1));

                for (var j = 0; j != 3; j++, i++)
                    _Normals[indices[i]] += normal; // Accumulate normals for averaging.
            }

            // Normalizing the sum turns it into the average direction.
            for (var i = 0; i != _Normals.Length; i++)
                _Normals[i].Normalize(); // And finish the average.

            // Computed from this frame's positions alone, so each frame has its own box.
            Bounds = BoundingBox.CreateFromPoints(_Positions);
        }
        #endregion

        #region Method(s)

        /// <summary>
        /// An amount of 0 returns this frame's box, and 1 returns the box of f.
        /// </summary>
        public BoundingBox LerpBounds(KeyFrame f, float amount)
        {
            return new BoundingBox(
                Vector3.Lerp(Bounds.Min, f.Bounds.Min, amount),
                Vector3.Lerp(Bounds.Max, f.Bounds.Max, amount));
        }

        /// <summary>
        /// Lerp: Vector3.Lerp old value, new value. (giá trị trước và giá trị sau)
        /// </summary>
        public void Lerp(KeyFrame f, VertexPositionNormalTexture[] vertices, short[] indices, float amount)
        {
            // vertices is indexed by position in the index list, not by vertex number: entry i
            // takes the data of position indices[i]. Both frames have to share the same indices.
            for (var i = 0; i != indices.Length; i++)
            {
                var v = vertices[i];
                var index = indices[i];

                v.Position = Vector3.Lerp(_Positions[index], f._Positions[index], amount);
                v.Normal = Vector3.Lerp(_Normals[index], f._Normals[index], amount);

                vertices[i] = v;
            }
        }
        #endregion
    }
}

/*
 * Loads a map from content as a set of draw batches and an array of Primitive objects. Each batch
 * has one or two textures and its own vertex and index buffers. DrawBatch binds one batch and
 * draws it, and Dispose releases the GPU buffers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// This class is a map read from content.
    /// </summary>
    public class Map : IDisposable
    {
        #region Fields

        private Texture2D[] _Textures1, _Textures2;
        private VertexBuffer[] _VertexBuffers;
        private IndexBuffer[] _IndexBuffers;

        #endregion

        #region Parameter(s)

        public Game Game { get; private set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public int BatchCount { get; private set; }

        public Primitive[] Primitives { get; private set; }

        #endregion

        #region Constructor(s)

        public Map(ContentReader reader)
        {
            this.Game = reader.Content.Game;

            // For each batch the stream holds: texture reference, dual-texture flag, optional
            // second reference, vertex buffer, index buffer. All batches come before the Primitive
            // count.
            BatchCount = reader.ReadInt32();
            _Textures1 = new Texture2D[BatchCount];
            _Textures2 = new Texture2D[BatchCount];
            _VertexBuffers = new VertexBuffer[BatchCount];
            _IndexBuffers = new IndexBuffer[BatchCount];

            for (var i = 0; i != BatchCount; i++)
            {
                _Textures1[i] = reader.ReadExternalReference<Texture2D>();
                // When the flag is false, no second reference is present in the stream.
                if (reader.ReadBoolean())
                    _Textures2[i] = reader.ReadExternalReference<Texture2D>();
                else
                    _Textures2[i] = null;
                _VertexBuffers[i] = reader.ReadVertexBuffer();
                _IndexBuffers[i] = reader.ReadIndexBuffer();
            }

            Primitives = new Primitive[reader.ReadInt32()];

            for (var i = 0; i != Primitives.Length; i++)
                 Primitives[i] = new Primitive(reader);
        }

        #endregion

        #region Method(s)

        /// <summary>
        /// True only when the batch has a second texture.
        /// </summary>
        public bool BatchIsDualTextured(int index) { return _Textures2[index] != null; }

        public void DrawBatch(int index)
        {
            var vertexBuffer = _VertexBuffers[index];
            var indexBuffer = _IndexBuffers[index];

            // Slot 1 is always written, so a single-textured batch clears any texture left there
            // by an earlier draw.
            GraphicsDevice.Textures[0] = _Textures1[index];
            GraphicsDevice.Textures[1] = _Textures2[index];
            try
            {
                GraphicsDevice.SetVertexBuffer(vertexBuffer);
                GraphicsDevice.Indices = indexBuffer;
                // The indices form a triangle list, so 300 indices draw 100 triangles.
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexBuffer.VertexCount, 0, indexBuffer.IndexCount / 3);
            }
            finally
            {
                // Unbinding in finally leaves the device with no buffers bound even when the draw
                // throws.
                GraphicsDevice.SetVertexBuffer(null);
                GraphicsDevice.Indices = null;
            }
        }

        /// <summary>
        /// The IsDisposed checks make repeated Dispose calls harmless.
        /// </summary>
        public void Dispose()
        {
            for (var i = 0; i != BatchCount; i++)
            {
                var vertexBuffer = _VertexBuffers[i];
                var indexBuffer = _IndexBuffers[i];

                if (!vertexBuffer.IsDisposed)
                    vertexBuffer.Dispose();
                if (!indexBuffer.IsDisposed)
                    indexBuffer.Dispose();
            }
        }

        #endregion
    }
}

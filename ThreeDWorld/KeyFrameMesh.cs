/*
 * Loads a key-frame mesh in the order its writer wrote it: indices, one texture coordinate per
 * index, a key-frame count, then the key frames. Draw blends two key frames into the vertex array,
 * uploads it to a dynamic buffer and draws it as an unindexed triangle list. The buffer is
 * released by Dispose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// This is a key frame mesh
    /// </summary>
    public class KeyFrameMesh : IDisposable
    {
        #region Fields

        private VertexPositionNormalTexture[] _Vertices;
        private short[] _Indices;

        private DynamicVertexBuffer _VertexBuffer;

        #endregion

        #region Parameter(s)

        public Game Game { get; private set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public KeyFrame[] KeyFrames { get; private set; }

        #endregion

        #region Constructor(s)

        public KeyFrameMesh(ContentReader reader)
        {
            this.Game = reader.Content.Game;

            // Read indices
            _Indices = reader.ReadInt16Array();           
            // Vertices are expanded to one per index and drawn without an index buffer. For
            // example, 36 indices give 36 vertices and 12 triangles.
            _Vertices = new VertexPositionNormalTexture[_Indices.Length];

            // Read texture coordinates
            for (var i = 0; i != _Indices.Length; i++)
                _Vertices[i].TextureCoordinate = reader.ReadVector2();
            
            // Read key frames
            KeyFrames = new KeyFrame[reader.ReadInt32()];
            for (var i = 0; i != KeyFrames.Length; i++)
                KeyFrames[i] = new KeyFrame(reader, _Indices);
            
            // The buffer is sized once from the index count, and Draw refills it on every call.
            _VertexBuffer = new DynamicVertexBuffer(GraphicsDevice, typeof(VertexPositionNormalTexture), _Vertices.Length, BufferUsage.WriteOnly);
        }

        #endregion

        #region Method(s)

        public void Draw(int index1, int index2, float amount)
        {
            // The blend is written into _Vertices before the upload, so both key-frame indices
            // must be in range.
            KeyFrames[index1].Lerp(KeyFrames[index2], _Vertices, _Indices, amount);
            _VertexBuffer.SetData(_Vertices);
            try
            {
                GraphicsDevice.SetVertexBuffer(_VertexBuffer);
                // Integer division drops any indices beyond a multiple of three.
                GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, _Indices.Length / 3);
            }
            finally { GraphicsDevice.SetVertexBuffer(null); }
        }

        public void Dispose()
        {
            // The check makes a second Dispose call skip the buffer.
            if (!_VertexBuffer.IsDisposed)
            {
                _VertexBuffer.Dispose();
            }
        }
        #endregion
    }
}

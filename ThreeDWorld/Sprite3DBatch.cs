/*
 * Draws camera-facing textured quads at 3D positions using an alpha-test effect, one reusable
 * four-vertex buffer and a fixed six-index buffer. Begin saves the device's depth, blend and
 * rasterizer states, switches to read-only depth with counter-clockwise culling, and loads the
 * camera's current view and projection into the effect. Draw may then be called repeatedly, each
 * time building and drawing one quad, and End restores the saved states. Draw depends on Begin
 * having set the matrices and cleared the remembered texture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Matrix = Microsoft.Xna.Framework.Matrix;
using System;

namespace ThreeDWorld
{
    public class Sprite3DBatch : IDisposable
    {
        public Game Game { get; private set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public Camera Camera { get { return Game.Camera; } }
        AlphaTestEffect _Effect;
        VertexPositionTexture[] _Vertices;
        DynamicVertexBuffer _VertexBuffer;
        IndexBuffer _IndexBuffer;
        DepthStencilState _SavedDepthStencilState;
        BlendState _SavedBlendState;
        RasterizerState _SavedRasterizerState;
        /// <summary>
        /// Remembers the texture last given to the effect so repeated draws with one texture skip
        /// reassigning it.
        /// </summary>
        Texture2D _LastTexture;
        public Sprite3DBatch(Game game)
        {
            this.Game = game;
            _Effect = new AlphaTestEffect(GraphicsDevice);
            _Effect.VertexColorEnabled = false;
            _Effect.FogEnabled = false;
            _Vertices = new VertexPositionTexture[4];
            _Vertices[0].TextureCoordinate = new Vector2(0, 1);
            _Vertices[1].TextureCoordinate = new Vector2(0, 0);
            _Vertices[2].TextureCoordinate = new Vector2(1, 0);
            // These texture coordinates are overwritten on every Draw from the source rectangle.
            _Vertices[3].TextureCoordinate = new Vector2(1, 1);
            _VertexBuffer = new DynamicVertexBuffer(GraphicsDevice, typeof(VertexPositionTexture), 4, BufferUsage.WriteOnly);
            _IndexBuffer = new IndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);
            // The indices split the quad into triangles 0-1-2 and 2-3-0 along the diagonal from
            // vertex 0 to vertex 2. With vertices laid out bottom-left, top-left, top-right,
            // bottom-right, both triangles wind clockwise as seen from the camera, so
            // CullCounterClockwise keeps them.
            _IndexBuffer.SetData<short>(new short[] { 0, 1, 2, 2, 3, 0 });
        }
        public void Begin()
        {
            _SavedDepthStencilState = GraphicsDevice.DepthStencilState;
            _SavedBlendState = GraphicsDevice.BlendState;
            _SavedRasterizerState = GraphicsDevice.RasterizerState;
            // Sprites are depth-tested against the scene but write no depth, so they do not block
            // one another through the depth buffer.
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            _Effect.World = Matrix.Identity;
            _Effect.View = Camera.View;
            _Effect.Projection = Camera.Projection;
            // Clearing the remembered texture forces the first Draw after Begin to set the effect
            // texture.
            _LastTexture = null;
        }
        public void End()
        {
            GraphicsDevice.DepthStencilState = _SavedDepthStencilState;
            GraphicsDevice.BlendState = _SavedBlendState;
            GraphicsDevice.RasterizerState = _SavedRasterizerState;
        }
        public void Draw(Texture2D texture, Vector3 position, Vector2 size, Rectangle srcRect, Vector3 color, float alpha, BlendState blendState)
        {
            // The billboard axes come from the camera's current fields on every call, not from the
            // matrices captured in Begin.
            Vector3 cameraLook = Vector3.Normalize(Camera.Target - Camera.Position);
            // camera's normalized up vector
            Vector3 cameraUp = Vector3.Normalize(Camera.Up);
            // camera's normalized right vector
            Vector3 cameraRight = Vector3.Normalize(Vector3.Cross(cameraLook, cameraUp));
            // used to generate a centered sprite
            Vector2 halfSize = size * .5f;
            // texture size as a vector for calulating the texture coordinates
            Vector2 textureSize = new Vector2(texture.Width, texture.Height);
            // The vectors for the sprite's vertices
            cameraRight *= halfSize.X;
            // The scaled axes are half extents, so the corners at position ± right ± up center the
            // quad on position. Example: size (4,2) gives a quad 4 units wide and 2 tall.
            cameraUp *= halfSize.Y;
            // Update texture
            if (_LastTexture != texture)
            {
                _Effect.Texture = texture;
                _LastTexture = texture;
            }
            // Update effect
            _Effect.DiffuseColor = color;
            _Effect.Alpha = alpha;
            // The blend state is set per sprite and stays set until End restores the saved one.
            GraphicsDevice.BlendState = blendState;
            // Draw
            _Vertices[0].Position = position - cameraRight - cameraUp;
            _Vertices[1].Position = position - cameraRight + cameraUp;
            _Vertices[2].Position = position + cameraRight + cameraUp;
            _Vertices[3].Position = position + cameraRight - cameraUp;
            // Pixel coordinates divided by the texture size give 0..1 coordinates, with the bottom
            // vertices using Y + Height. Example: a 256x128 texture with srcRect (64,0,32,32)
            // gives vertex 0 the coordinate (0.25,0.25) and vertex 2 the coordinate (0.375,0).
            _Vertices[0].TextureCoordinate = new Vector2(srcRect.X, srcRect.Y + srcRect.Height) / textureSize;
            _Vertices[1].TextureCoordinate = new Vector2(srcRect.X, srcRect.Y) / textureSize;
            _Vertices[2].TextureCoordinate = new Vector2(srcRect.X + srcRect.Width, srcRect.Y) / textureSize;
            _Vertices[3].TextureCoordinate = new Vector2(srcRect.X + srcRect.Width, srcRect.Y + srcRect.Height) / textureSize;
            // The whole four-vertex array replaces the buffer contents on each call.
            _VertexBuffer.SetData<VertexPositionTexture>(_Vertices);
            try
            {
                GraphicsDevice.SetVertexBuffer(_VertexBuffer);
                GraphicsDevice.Indices = _IndexBuffer;
                foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // Draws two triangles from the four vertices using all six indices.
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _Vertices.Length, 0, 2);
                }
            }
            catch (ObjectDisposedException)
            {
                // If a resource was disposed mid-draw, the saved states are restored and the
                // exception is not rethrown.
                End();
            }
            finally
            {
                // Unbinding the buffers keeps later drawing code from inheriting this batch's
                // vertex and index buffers.
                GraphicsDevice.SetVertexBuffer(null);
                GraphicsDevice.Indices = null;
            }
            
        }
        public void Dispose()
        {
            // The IsDisposed checks make a repeated Dispose call harmless.
            if (!_VertexBuffer.IsDisposed) _VertexBuffer.Dispose();
            if (!_IndexBuffer.IsDisposed) _IndexBuffer.Dispose();
            if (!_Effect.IsDisposed) _Effect.Dispose();
        }
    }
}

/*
 * Draws textured rectangles in screen pixels through an AlphaTestEffect. Begin saves the device's
 * depth, blend, sampler 0 and rasterizer states, then switches to no depth, alpha blending,
 * point-clamp sampling and counterclockwise culling and sets a pixel-space projection. End puts
 * the saved states back, so draws belong between the two. Each draw writes four corners into a
 * reused array, uploads them to a four-vertex dynamic buffer and renders two triangles through a
 * fixed six-index buffer. The effect's texture is set only when it differs from the previous one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    public class SpriteBatch : IDisposable
    {
        #region Fields

        AlphaTestEffect _Effect;

        /// <summary>
        /// Scratch corners rewritten on every draw, in the order top-left, top-right, bottom-right,
        /// bottom-left.
        /// </summary>
        VertexPositionTexture[] _Vertices;

        DynamicVertexBuffer _VertexBuffer;
        IndexBuffer _IndexBuffer;

        DepthStencilState _SavedDepthStencilState;
        BlendState _SavedBlendState;
        RasterizerState _SavedRasterizerState;
        SamplerState _SavedSamplerState;

        /// <summary>
        /// Last texture handed to the effect. Begin clears it, so the first draw after Begin always
        /// assigns its texture.
        /// </summary>
        Texture2D _LastTexture;

        #endregion

        #region Properties

        public Game Game { get; private set; }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        
        #endregion

        #region Constructor(s)

        public SpriteBatch(Game game)
        {
            Game = game;

            _Effect = new AlphaTestEffect(GraphicsDevice);

            _Effect.VertexColorEnabled = false;
            _Effect.FogEnabled = false;

            _Vertices = new VertexPositionTexture[4];

            _VertexBuffer = new DynamicVertexBuffer(GraphicsDevice, typeof(VertexPositionTexture), 4, BufferUsage.WriteOnly);

            _IndexBuffer = new IndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);

            // Triangles 0-1-2 and 2-3-0 cover the quad spanned by the four corners.
            _IndexBuffer.SetData(new short[] { 0, 1, 2, 2, 3, 0 });
        }

        #endregion

        #region Begin / End Methods

        public void Begin()
        {
            _SavedDepthStencilState = GraphicsDevice.DepthStencilState;
            _SavedBlendState = GraphicsDevice.BlendState;
            _SavedSamplerState = GraphicsDevice.SamplerStates[0];
            _SavedRasterizerState = GraphicsDevice.RasterizerState;

            GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            // With y pointing down, corners ordered top-left, top-right, bottom-right wind
            // clockwise on screen, so the quads survive counterclockwise culling.
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            _Effect.World = Matrix.Identity;
            _Effect.View = Matrix.Identity;
            // Maps x 0..Width and y 0..Height to the screen with (0,0) at the top-left. In an 800
            // by 600 viewport, pixel (400,300) lands at the center.
            _Effect.Projection = Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0, 1, -1);

            _LastTexture = null;
        }

        public void End()
        {
            GraphicsDevice.DepthStencilState = _SavedDepthStencilState;
            GraphicsDevice.BlendState = _SavedBlendState;
            GraphicsDevice.SamplerStates[0] = _SavedSamplerState;
            GraphicsDevice.RasterizerState = _SavedRasterizerState;
        }

        #endregion

        #region DrawText / Draw Methods

        public void DrawText(SpriteFont font, string text, Vector2 position, Vector3 color, float alpha)
        {
            font.DrawText(this, text, position, color, alpha);
        }

        public void Draw(Texture2D texture, Vector2 position, Vector3 color, float alpha)
        {
            // A scale of 1 draws the texture at its own pixel size.
            Draw(texture, position, new Vector2(1.0f, 1.0f), color, alpha);
        }

        public void Draw(Texture2D texture, Vector2 position, Vector2 scale, Vector3 color, float alpha)
        {
            // The scale multiplies the texture's size. A 64 by 32 texture at scale (2,1) fills 128
            // by 32 pixels and samples the whole texture from 0 to 1.
            Draw(texture, position, scale * new Vector2(texture.Width, texture.Height), Vector2.Zero, new Vector2(1.0f, 1.0f), color, alpha);
        }

        /// <summary>
        /// Here scale is the quad's size in pixels, and texturePosition and textureScale pick a
        /// sub-rectangle of the texture in 0 to 1 coordinates.
        /// </summary>
        internal void Draw(Texture2D texture, Vector2 position, Vector2 scale, Vector2 texturePosition, Vector2 textureScale, Vector3 color, float alpha)
        {
            if (!ReferenceEquals(_LastTexture, texture))
            {
                _Effect.Texture = texture;
                _LastTexture = texture;
            }
            _Effect.DiffuseColor = color;
            _Effect.Alpha = alpha;

            _Vertices[0].Position = new Vector3(position.X, position.Y, 0);
            _Vertices[1].Position = new Vector3(position.X + scale.X, position.Y, 0);
            _Vertices[2].Position = new Vector3(position.X + scale.X, position.Y + scale.Y, 0);
            _Vertices[3].Position = new Vector3(position.X, position.Y + scale.Y, 0);

            _Vertices[0].TextureCoordinate = new Vector2(texturePosition.X, texturePosition.Y);
            _Vertices[1].TextureCoordinate = new Vector2(texturePosition.X + textureScale.X, texturePosition.Y);
            _Vertices[2].TextureCoordinate = new Vector2(texturePosition.X + textureScale.X, texturePosition.Y + textureScale.Y);
            _Vertices[3].TextureCoordinate = new Vector2(texturePosition.X, texturePosition.Y + textureScale.Y);

            // The whole four-vertex buffer is overwritten on each call.
            _VertexBuffer.SetData(_Vertices);

            try
            {
                GraphicsDevice.SetVertexBuffer(_VertexBuffer);
                GraphicsDevice.Indices = _IndexBuffer;

                foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                }
            }
            catch (ObjectDisposedException)
            {
                // A disposed object during setup or drawing puts the saved states back and the
                // exception is swallowed, so this rectangle is skipped.
                End();
            }
            finally
            {
                // Unbinding after each rectangle leaves the device with no buffers set, even after
                // a failure.
                GraphicsDevice.SetVertexBuffer(null);
                GraphicsDevice.Indices = null;
            }
        }

        #endregion
        #region IDisposable Methods

        public void Dispose()
        {
            // The IsDisposed checks make a second Dispose call harmless.
            if (!_VertexBuffer.IsDisposed)
            {
                _VertexBuffer.Dispose();
            }
            if (!_IndexBuffer.IsDisposed)
            {
                _IndexBuffer.Dispose();
            }
            if (!_Effect.IsDisposed)
            {
                _Effect.Dispose();
            }
        }

        #endregion
    }
}

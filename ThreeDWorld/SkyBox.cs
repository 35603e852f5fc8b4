/*
 * Draws a cube-mapped sky as a unit cube that is scaled up and kept centered on the camera, using
 * a vertex shader and a pixel shader loaded through the game's content manager. The constructor
 * builds the cube's 8 corner vertices and 36 indices once. Draw sets the shaders, matrices and
 * texture, turns off depth and culling, draws the 12 triangles, and restores the saved device
 * states in a finally block. Depth is neither tested nor written, so anything drawn after the sky
 * covers it, and the sky has to be drawn before the rest of the scene.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    public class SkyBox : IDisposable
    {
        #region Fields

        VertexBuffer _VertexBuffer;
        IndexBuffer _IndexBuffer;

        VertexShader _VertexShader;
        PixelShader _PixelShader;

        #endregion

        #region Properties

        public Game Game { get; private set; }

        public TextureCube Texture { get; set; }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public Camera Camera { get { return Game.Camera; } }

        #endregion

        #region Constructor(s)

        public SkyBox(Game game)
        {
            Game = game;

            // Each vertex holds only a position. The eight corners run from -0.5 to +0.5, giving
            // an edge length of 1.
            _VertexBuffer = new VertexBuffer(GraphicsDevice, new VertexDeclaration(new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0)), 8, BufferUsage.WriteOnly);
            _VertexBuffer.SetData(new float[]
                                  {
                                      -0.5f, -0.5f, -0.5f,
                                      +0.5f, -0.5f, -0.5f,
                                      +0.5f, +0.5f, -0.5f,
                                      -0.5f, +0.5f, -0.5f,
                                      -0.5f, -0.5f, +0.5f,
                                      +0.5f, -0.5f, +0.5f,
                                      +0.5f, +0.5f, +0.5f,
                                      -0.5f, +0.5f, +0.5f,
                                  });

            // Six 16-bit indices per face, two triangles each, for 36 in total.
            _IndexBuffer = new IndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, 36, BufferUsage.WriteOnly);
            _IndexBuffer.SetData(new short[]
                                  {
                                      0, 1, 2, 2, 3, 0, // NegZ face
                                      4, 5, 6, 6, 7, 4, // PosZ face
                                      0, 4, 7, 7, 3, 0, // NegX face
                                      1, 5, 6, 6, 2, 1, // PosX face
                                      0, 1, 5, 5, 4, 0, // NegY face
                                      3, 7, 6, 6, 2, 3, // PosY face
                                  });

            _VertexShader = Game.Content.Load<VertexShader>("SkyVertex");
            _PixelShader = Game.Content.Load<PixelShader>("SkyPixel");
        }

        #endregion

        #region Draw Method

        public void Draw()
        {
            // Scaling by 128 makes the cube span -64 to +64 around the camera. Following
            // Camera.Position keeps the viewer at its center, so moving never brings the walls
            // closer.
            Matrix World = Matrix.CreateScale(128f, 128f, 128f) * Matrix.CreateTranslation(Camera.Position);
            Matrix View = Camera.View;
            Matrix Projection = Camera.Projection;

            DepthStencilState savedDepthStencilState = GraphicsDevice.DepthStencilState;
            BlendState savedBlendState = GraphicsDevice.BlendState;
            RasterizerState savedRasterizerState = GraphicsDevice.RasterizerState;

            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.Opaque;
            // Culling is off so every face is drawn from inside the cube, whatever its winding.
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            GraphicsDevice.SetVertexShader(_VertexShader);
            GraphicsDevice.SetPixelShader(_PixelShader);

            // Each matrix fills four float4 registers, so World occupies 0-3, View 4-7 and
            // Projection 8-11. The shader has to read them at those registers.
            GraphicsDevice.SetVertexShaderConstantFloat4(0, ref World);
            GraphicsDevice.SetVertexShaderConstantFloat4(4, ref View);
            GraphicsDevice.SetVertexShaderConstantFloat4(8, ref Projection);

            GraphicsDevice.Textures[0] = Texture;

            try
            {
                GraphicsDevice.SetVertexBuffer(_VertexBuffer);
                GraphicsDevice.Indices = _IndexBuffer;

                // Draws 12 triangles starting at index 0 over vertices 0 to 7.
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 8, 0, 12);
            }
            finally
            {
                GraphicsDevice.SetVertexBuffer(null);
                GraphicsDevice.Indices = null;

                GraphicsDevice.DepthStencilState = savedDepthStencilState;
                GraphicsDevice.BlendState = savedBlendState;
                GraphicsDevice.RasterizerState = savedRasterizerState;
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

            if (!_VertexShader.IsDisposed)
            {
                _VertexShader.Dispose();
            }
            if (!_PixelShader.IsDisposed)
            {
                _PixelShader.Dispose();
            }
        }

        #endregion
    }
}

/*
 * Stand-in for Silverlight 5's 3D renderer (Microsoft.Xna.Framework.Graphics, System.Windows.Graphics),
 * which can't run here: only the members that the project calls. It draws nothing. The device keeps what
 * is set on it (textures, shaders, buffers, states, shader constant registers) and records each draw
 * call of the current frame, so that a host can tell what the game drew and where.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Graphics;

namespace System.Windows.Graphics
{
    public class GraphicsDeviceManager
    {
        public static readonly GraphicsDeviceManager Current = new GraphicsDeviceManager();

        public readonly GraphicsDevice GraphicsDevice = new GraphicsDevice();
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Only the flag is set here, while Silverlight's Dispose also releases the resource's
        /// device memory.
        /// </summary>
        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>
    /// One draw call: indexed or not, its primitives, a copy of the vertex shader constants (four floats a
    /// register) and the vertex buffer's data as they were at that moment.
    /// </summary>
    public class DrawCall
    {
        public bool Indexed;
        public int PrimitiveCount;
        public float[] VertexShaderConstants;
        public Array Vertices;
    }

    public class GraphicsDevice
    {
        public readonly Texture[] Textures = new Texture[16];
        public readonly SamplerState[] SamplerStates = new SamplerState[16];
        public DepthStencilState DepthStencilState;
        public BlendState BlendState;
        public RasterizerState RasterizerState;
        public Viewport Viewport = new Viewport { Width = 800, Height = 600 };
        public IndexBuffer Indices;

        public VertexBuffer VertexBuffer { get; private set; }
        public VertexShader VertexShader { get; private set; }
        public PixelShader PixelShader { get; private set; }
        public readonly float[] VertexShaderConstants = new float[4 * 256];
        public readonly float[] PixelShaderConstants = new float[4 * 256];
        public readonly List<DrawCall> DrawCalls = new List<DrawCall>();

        public void SetVertexBuffer(VertexBuffer vertexBuffer) { VertexBuffer = vertexBuffer; }
        public void SetVertexShader(VertexShader shader) { VertexShader = shader; }
        public void SetPixelShader(PixelShader shader) { PixelShader = shader; }

        public void SetVertexShaderConstantFloat4<T>(int startRegister, ref T value) where T : struct
        {
            SetConstants(VertexShaderConstants, startRegister, ref value);
        }

        public void SetPixelShaderConstantFloat4<T>(int startRegister, ref T value) where T : struct
        {
            SetConstants(PixelShaderConstants, startRegister, ref value);
        }

        static void SetConstants<T>(float[] registers, int startRegister, ref T value) where T : struct
        {
            ReadOnlySpan<float> floats = MemoryMarshal.Cast<T, float>(MemoryMarshal.CreateReadOnlySpan(ref value, 1));
            floats.CopyTo(new Span<float>(registers, startRegister * 4, floats.Length));
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            Record(false, primitiveCount);
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            Record(true, primitiveCount);
        }

        void Record(bool indexed, int primitiveCount)
        {
            DrawCalls.Add(new DrawCall
            {
                Indexed = indexed,
                PrimitiveCount = primitiveCount,
                VertexShaderConstants = (float[])VertexShaderConstants.Clone(),
                Vertices = VertexBuffer.Data
            });
        }
    }

    public struct Viewport
    {
        public int Width, Height;
    }

    public class VertexBuffer : GraphicsResource
    {
        internal Array Data;

        public int VertexCount { get; private set; }

        public VertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage usage)
        {
            VertexCount = vertexCount;
        }

        protected VertexBuffer(int vertexCount) { VertexCount = vertexCount; }

        /// <summary>
        /// This keeps a copy of the array for DrawCall records, where Silverlight uploads the data
        /// to the device buffer.
        /// </summary>
        public void SetData<T>(T[] data) { Data = (T[])data.Clone(); }
    }

    public class DynamicVertexBuffer : VertexBuffer
    {
        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int vertexCount, BufferUsage usage)
            : base(vertexCount)
        {
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        public int IndexCount { get; private set; }

        public IndexBuffer(GraphicsDevice graphicsDevice, IndexElementSize indexElementSize, int indexCount, BufferUsage usage)
        {
            IndexCount = indexCount;
        }

        /// <summary>
        /// The data is dropped here, whereas Silverlight's SetData fills the index buffer with it.
        /// </summary>
        public void SetData<T>(T[] data)
        {
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(params VertexElement[] elements)
        {
        }
    }

    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat format, VertexElementUsage usage, int usageIndex)
        {
        }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
    }

    public abstract class Texture : GraphicsResource
    {
    }

    public class Texture2D : Texture
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            Width = width;
            Height = height;
        }
    }

    public class TextureCube : Texture
    {
        public int Size { get; private set; }

        public TextureCube(GraphicsDevice graphicsDevice, int size, bool mipMap, SurfaceFormat format) { Size = size; }
    }

    /// <summary>
    /// Copying a decoded image into a texture or a face of a cube texture: the renderer draws nothing, so
    /// it keeps no pixels.
    /// </summary>
    public static class BitmapImageExtensions
    {
        public static void CopyTo(this BitmapImage source, Texture2D texture)
        {
        }

        public static void CopyTo(this BitmapImage source, TextureCube texture, CubeMapFace face)
        {
        }
    }

    public class VertexShader : GraphicsResource
    {
        /// <summary>
        /// The stream is never read, unlike Silverlight, which builds the shader from the compiled
        /// bytecode in it.
        /// </summary>
        public static VertexShader FromStream(GraphicsDevice graphicsDevice, Stream stream)
        {
            return new VertexShader();
        }
    }

    public class PixelShader : GraphicsResource
    {
        public static PixelShader FromStream(GraphicsDevice graphicsDevice, Stream stream)
        {
            // This stub does the same for pixel shaders: the stream is ignored, while Silverlight
            // loads the shader from it.
            return new PixelShader();
        }
    }

    public class AlphaTestEffect : GraphicsResource
    {
        public bool VertexColorEnabled, FogEnabled;
        public Matrix World, View, Projection;
        public Texture2D Texture;
        public Vector3 DiffuseColor;
        public float Alpha;
        public readonly EffectTechnique CurrentTechnique = new EffectTechnique();

        public AlphaTestEffect(GraphicsDevice device)
        {
        }
    }

    public class EffectTechnique
    {
        public readonly EffectPass[] Passes = { new EffectPass() };
    }

    public class EffectPass
    {
        public void Apply()
        {
        }
    }

    public class DepthStencilState
    {
        public static readonly DepthStencilState None = new DepthStencilState(), DepthRead = new DepthStencilState();
    }

    public class BlendState
    {
        public static readonly BlendState Opaque = new BlendState(), AlphaBlend = new BlendState(), Additive = new BlendState();
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState(), CullCounterClockwise = new RasterizerState();
    }

    public class SamplerState
    {
        public static readonly SamplerState PointClamp = new SamplerState();
    }

    public enum SurfaceFormat { Color }
    public enum CubeMapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }
    public enum PrimitiveType { TriangleList }
    public enum IndexElementSize { SixteenBits }
    public enum BufferUsage { None, WriteOnly }
    public enum VertexElementFormat { Single, Vector2, Vector3 }
    public enum VertexElementUsage { Position, Color, TextureCoordinate }

    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }
}

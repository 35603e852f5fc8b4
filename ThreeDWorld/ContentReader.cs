/*
 * Extends BinaryReader to decode a sequential binary content format: fixed-size values such as XNA
 * vectors, matrices, rectangles and vertex elements, Int32-count-prefixed arrays, GPU vertex and
 * index buffers, and nested objects. Every value has to be read in exactly the order it was
 * written, since nothing in the stream marks where a field begins. The ContentManager passed in
 * supplies the graphics device for the buffers and shaders, and it loads external references by
 * name. ReadObject handles shaders itself and hands every other type to an IContentTypeReader
 * created from a type name stored in the stream.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// This class a binary reader
    /// </summary>
    public class ContentReader : BinaryReader
    {
        #region Constructor(s)

        public ContentReader(ContentManager content, Stream stream)
            : base(stream)
        {
            Content = content;
        }

        #endregion

        #region Parameter(s)

        /// <summary>
        /// Used for its Game's GraphicsDevice when creating buffers and shaders, and to load assets
        /// named by external references.
        /// </summary>
        public ContentManager Content { get; private set; }

        #endregion

        #region Method(s)

        /// <summary>
        /// Read Vector2
        /// </summary>
        public Vector2 ReadVector2()
        {
            // C# evaluates arguments left to right, so the first float read becomes X and the
            // second becomes Y.
            return new Vector2(ReadSingle(), ReadSingle());
        }

        /// <summary>
        /// Read Vector3
        /// </summary>
        public Vector3 ReadVector3()
        {
            return new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        }

        /// <summary>
        /// Read Vector4
        /// </summary>
        public Vector4 ReadVector4()
        {
            return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        /// <summary>
        /// Read Matrix
        /// </summary>
        public Matrix ReadMatrix()
        {
            // Sixteen floats are taken in constructor order M11, M12 … M44, so the stream holds
            // the matrix row by row.
            return new Matrix(
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        /// <summary>
        /// Read Vertex element
        /// </summary>
        public VertexElement ReadVertexElement()
        {
            // Four Int32 values in this order: offset, format, usage and usage index.
            return new VertexElement(ReadInt32(), (VertexElementFormat)ReadInt32(), (VertexElementUsage)ReadInt32(), ReadInt32());
        }

        /// <summary>
        /// Read Bounding box
        /// </summary>
        public BoundingBox ReadBoundingBox()
        {
            // Min corner first, then Max corner, three floats each.
            return new BoundingBox(ReadVector3(), ReadVector3());
        }

        /// <summary>
        /// Read rectangle
        /// </summary>
        public Rectangle ReadRectangle()
        {
            // X, Y, Width, Height, in that order.
            return new Rectangle(ReadInt32(), ReadInt32(), ReadInt32(), ReadInt32());
        }

        /// <summary>
        /// Read Byte array
        /// </summary>
        public byte[] ReadByteArray(int length)
        {
            var data = new byte[length];
            var offset = 0;

            // Stream.Read may return fewer bytes than asked for, so the loop keeps reading into
            // the rest of the array. With length 10 and a first read of 6, the next call asks for
            // 4 at offset 6. A length of 0 exits at once with an empty array.
            while (true)
            {
                var count = BaseStream.Read(data, offset, length);
                // A zero-byte read while bytes are still owed means the stream ended early.
                if (count == 0 && length != 0) throw new Exception("End of stream");
                length -= count;
                offset += count;

                if (length == 0)
                    break;
            }

            return data;
        }

        /// <summary>
        /// Read Byte array
        /// </summary>
        public byte[] ReadByteArray()
        {
            // Reads everything from the current position to the end of the stream, with no length
            // prefix.
            return ReadByteArray((int)(BaseStream.Length - BaseStream.Position));
        }

        /// <summary>
        /// Read Int16 array
        /// </summary>
        public short[] ReadInt16Array()
        {
            // The Int32 count prefix sets the array size. A count of 0 gives an empty array, and a
            // negative count makes the array allocation throw.
            var data = new short[ReadInt32()];

            for (var i = 0; i != data.Length; i++)
                data[i] = ReadInt16();

            return data;
        }
        
        /// <summary>
        /// Read Int32 array
        /// </summary>
        public int[] ReadInt32Array()
        {
            var data = new int[ReadInt32()];

            for (var i = 0; i != data.Length; i++)
                data[i] = ReadInt32();

            return data;
        }

        /// <summary>
        /// Read Single array
        /// </summary>
        public float[] ReadSingleArray()
        {
            var data = new float[ReadInt32()];

            for (var i = 0; i != data.Length; i++)
                data[i] = ReadSingle();

            return data;
        }

        /// <summary>
        /// Read Vertex element array
        /// </summary>
        public VertexElement[] ReadVertexElementArray()
        {
            var data = new VertexElement[ReadInt32()];

            for (var i = 0; i != data.Length; i++)
                data[i] = ReadVertexElement();

            return data;
        }

        /// <summary>
        /// Read rectangle array
        /// </summary>
        public Rectangle[] ReadRectangleArray()
        {
            var data = new Rectangle[ReadInt32()];

            for (var i = 0; i != data.Length; i++)
                data[i] = ReadRectangle();

            return data;
        }

        /// <summary>
        /// Read an array of object in specifated type from content
        /// </summary>
        public T[] ReadArray<T>()
        {
            // Each element goes through ReadObject, so each non-shader element carries its own
            // type-name prefix.
            var data = new T[ReadInt32()];

            for (var i = 0; i != data.Length; i++)
                data[i] = this.ReadObject<T>();

            return data;
        }

        /// <summary>
        /// Read vertex buffer
        /// </summary>
        public VertexBuffer ReadVertexBuffer()
        {
            // The stream holds the vertex element array first, then the vertex count as an Int32,
            // then the vertex data as a count-prefixed float array.
            var vertexBuffer = new VertexBuffer(Content.Game.GraphicsDevice, new
            VertexDeclaration(ReadVertexElementArray()), ReadInt32(), BufferUsage.WriteOnly);
            vertexBuffer.SetData(ReadSingleArray());

            return vertexBuffer;
        }

        /// <summary>
        /// Read index buffer
        /// </summary>
        public IndexBuffer ReadIndexBuffer()
        {
            // Indices are 16-bit: an Int32 index count, then a count-prefixed Int16 array.
            var indexBuffer = new IndexBuffer(Content.Game.GraphicsDevice, IndexElementSize.SixteenBits, ReadInt32(), BufferUsage.WriteOnly);
            indexBuffer.SetData(ReadInt16Array());

            return indexBuffer;
        }

        /// <summary>
        /// Read external reference
        /// </summary>
        public T ReadExternalReference<T>()
        {
            // The asset name is a BinaryReader length-prefixed string, and loading it goes through
            // ContentManager.Load.
            return Content.Load<T>(ReadString());
        }

        /// <summary>
        /// Read object in specified type
        /// </summary>
        public T ReadObject<T>()
        {
            // Shader bytecode is read straight from BaseStream with no type-name prefix in front
            // of it.
            if (typeof(T) == typeof(PixelShader))
                return (T)(object)PixelShader.FromStream(Content.Game.GraphicsDevice, BaseStream);
            else if (typeof(T) == typeof(VertexShader))
                return (T)(object)VertexShader.FromStream(Content.Game.GraphicsDevice, BaseStream);
            else
            {
                // The type name read from the stream gets a fixed version suffix. The type it
                // resolves to needs a parameterless constructor and has to implement
                // IContentTypeReader, and that reader then consumes the object's data from this
                // reader.
                var type = Type.GetType(ReadString() + ", Version=1.0.0.0");
                var reader = Activator.CreateInstance(type) as IContentTypeReader;
                return (T)reader.ReadObject(this);
            }
        }

        #endregion
    }
}

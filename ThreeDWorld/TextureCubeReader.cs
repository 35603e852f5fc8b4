/*
 * Builds a cube texture from content: a size, then six faces, each stored as encoded image bytes
 * and decoded through BitmapImage.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// This class is a texture cube reader.
    /// </summary>
    public class TextureCubeReader : ContentTypeReader<TextureCube>
    {
        #region Method(s)

        public override TextureCube Read(ContentReader reader)
        {
            // One Int32 gives the face size. The texture is created with no mipmaps, in Color
            // format.
            var texture = new TextureCube(reader.Content.Game.GraphicsDevice, reader.ReadInt32(), false, SurfaceFormat.Color);

            for (var i = 0; i != 6; i++)
                ReadFace(reader, texture);

            return texture;
        }
        private void ReadFace(ContentReader reader, TextureCube texture)
        {
            var source = new System.Windows.Media.Imaging.BitmapImage();

            // Each face is stored as an Int32 byte length, the image bytes, and then the
            // CubeMapFace value the image is copied into.
            using (var stream = new System.IO.MemoryStream(reader.ReadByteArray(reader.ReadInt32())))
            {
                source.SetSource(stream);
                source.CopyTo(texture, (CubeMapFace)reader.ReadInt32());
            }
        }

        #endregion
    }
}

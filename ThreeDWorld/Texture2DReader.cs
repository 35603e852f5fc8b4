/*
 * Reads a byte array from content, decodes it as an image, and copies its pixels into a new
 * Color-format Texture2D of the same size with no mipmaps.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;

namespace ThreeDWorld
{
    public class Texture2DReader : ContentTypeReader<Texture2D>
    {
        public override Texture2D Read(ContentReader reader)
        {
            BitmapImage bitmapImage = new BitmapImage();
            Texture2D texture;

            using (MemoryStream mem = new MemoryStream(reader.ReadByteArray()))
            {
                bitmapImage.SetSource(mem);
                // The graphics device is reached through the reader's content manager and its
                // game.
                texture = new Texture2D(reader.Content.Game.GraphicsDevice, bitmapImage.PixelWidth, bitmapImage.PixelHeight, false, SurfaceFormat.Color);
                bitmapImage.CopyTo(texture);
            }
            
            return texture;
        }
    }
}

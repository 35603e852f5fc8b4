/*
 * Loads a bitmap font from content as an array of glyph rectangles followed by encoded image
 * bytes, which are decoded into a Texture2D. A character maps to a rectangle by subtracting 32
 * from its code, and both measuring and drawing skip characters outside the array. MeasureText
 * sums glyph widths and keeps the tallest height, while DrawText advances by the same widths, so
 * the two agree on line length.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Media.Imaging;
using System.IO;

namespace ThreeDWorld
{
    /// <summary>
    /// A type of font that can be loaded by XNA
    /// </summary>
    public class SpriteFont : IDisposable
    {
        Rectangle[] _Rectangles;
        Texture2D _Texture;
        public SpriteFont(ContentReader reader)
        {
            BitmapImage bitmapImage = new BitmapImage();
            // The read order must match the content layout: rectangles come first, then the image
            // bytes.
            _Rectangles = reader.ReadRectangleArray();
            using (MemoryStream mem = new MemoryStream(reader.ReadByteArray()))
            {
                bitmapImage.SetSource(mem);
                // The texture takes the decoded image's size and gets its device through the
                // reader's content manager and game.
                _Texture = new Texture2D(reader.Content.Game.GraphicsDevice, bitmapImage.PixelWidth, bitmapImage.PixelHeight, false, SurfaceFormat.Color);
                bitmapImage.CopyTo(_Texture);
            }
        }
        /// <summary>
        /// Gets the length and height of a string in pixels
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public Vector2 MeasureText(string text)
        {
            Vector2 size = Vector2.Zero;
            for (int i = 0; i < text.Length; i++)
            {
                // Example: 'A' (65) maps to index 33, while a tab (9) gives -23 and is skipped.
                int index = text[i] - 32;
                if (index < 0 || index >= _Rectangles.Length) continue;
                // Get source and desination
                Rectangle r = _Rectangles[index];
                size.X += r.Width;
                if (r.Height > size.Y) size.Y = r.Height;
            }
            // An empty string or one made only of skipped characters returns (0,0).
            return size;
        }
        internal void DrawText(SpriteBatch spriteBatch, string text, Vector2 position, Vector3 color, float alpha)
        {
            Vector2 textureSize = new Vector2(_Texture.Width, _Texture.Height);
            for (int i = 0; i < text.Length; i++)
            {
                int index = text[i] - 32;
                if (index < 0 || index >= _Rectangles.Length) continue;
                Rectangle r = _Rectangles[index];
                Vector2 letterPosition = new Vector2(r.X, r.Y);
                Vector2 letterSize = new Vector2(r.Width, r.Height);
                // The glyph is drawn at its pixel size, with the source passed as a normalized
                // offset and size. Example: a glyph at (64,0) of size 8x16 in a 128x64 texture
                // gives an offset of (0.5,0) and a size of (0.0625,0.25).
                spriteBatch.Draw(_Texture, position, letterSize, letterPosition / textureSize, letterSize / textureSize, color, alpha);
                position.X += r.Width;
            }
        }
        public void Dispose()
        {
            // The IsDisposed check makes a repeated Dispose call harmless.
            if (!_Texture.IsDisposed) _Texture.Dispose();
        }
    }
}

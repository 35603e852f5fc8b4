
/*
 * Content reader that builds a SpriteFont from the ContentReader stream.
 */
namespace ThreeDWorld
{
    public class SpriteFontReader : ContentTypeReader<SpriteFont>
    {
        public override SpriteFont Read(ContentReader reader)
        {
            return new SpriteFont(reader);
        }
    }
}

/*
 * Content reader that builds a Map directly from the ContentReader stream.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    public class MapReader : ContentTypeReader<Map>
    {
        public override Map Read(ContentReader reader)
        {
            return new Map(reader);
        }
    }
}

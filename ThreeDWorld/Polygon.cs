/*
 * Holds one face's vertex indices, read as a single Int32 array from content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    public class Polygon
    {
        public int[] Indices { get; private set; }
        public Polygon(ContentReader reader)
        {
            Indices = reader.ReadInt32Array();
        }
    }
}

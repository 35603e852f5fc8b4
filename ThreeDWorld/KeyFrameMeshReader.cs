/*
 * Content reader that builds a KeyFrameMesh by passing the whole ContentReader to its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ThreeDWorld
{
    public class KeyFrameMeshReader : ContentTypeReader<KeyFrameMesh>
    {
        public override KeyFrameMesh Read(ContentReader reader)
        {
            return new KeyFrameMesh(reader);
        }
    }
}

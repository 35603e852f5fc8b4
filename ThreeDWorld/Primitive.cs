using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// A type of mesh that can be loaded by XNA
    /// </summary>
    public class Primitive
    {
        /// <summary>
        /// The name unique to this primitive compared to others in the content manager
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// A list of 3D Points that make up the mesh when connected, each value is a point
        /// </summary>
        public Vector3[] Points { get; private set; }
        /// <summary>
        /// An array that points at values in the Points array to create faces to form the mesh
        /// </summary>
        public Polygon[] Polygons { get; private set; }
        /// <summary>
        /// Defines the volume of this primitive in a 3D enviroment so collisions with the player can be determined
        /// </summary>
        public BoundingBox Bounds { get; private set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader"></param>
        public Primitive(ContentReader reader)
        {
            Name = reader.ReadString();
            Points = new Vector3[reader.ReadInt32()];
            for (int i = 0; i < Points.Length; i++) Points[i] = reader.ReadVector3();
            Polygons = new Polygon[reader.ReadInt32()];
            for (int i = 0; i < Polygons.Length; i++) Polygons[i] = new Polygon(reader);
            Bounds = BoundingBox.CreateFromPoints(Points);
        }
    }
}

using System.IO;
using ThreeDContentPipeline;

namespace PngImporter
{
    /// <summary>
    /// Example importer: a PNG file becomes a Texture2D asset.
    /// </summary>
    public class PngImporter : IContentImporter
    {
        public string Arguments { get; set; }

        public object Import(ExternalReference asset)
        {
            return new PngTexture { Data = File.ReadAllBytes(asset.Filename) };
        }
    }

    public class PngTexture
    {
        public byte[] Data;
    }

    /// <summary>
    /// Writes the PNG's bytes, which ThreeDWorld's Texture2DReader decodes.
    /// </summary>
    public class PngTextureWriter : ContentTypeWriter<PngTexture>
    {
        public override string RuntimeReader { get { return "ThreeDWorld.Texture2DReader, ThreeDWorld"; } }

        public override void Write(BinaryWriter writer, PngTexture value)
        {
            writer.Write(value.Data);
        }
    }
}

using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace ThreeDWorld
{
    /// <summary>
    /// This reader is content type reader for sound.
    /// </summary>
    public class SoundReader : ContentTypeReader<SoundEffect>
    {
        #region Method(s)

        public override SoundEffect Read(ContentReader reader)
        {
            using (var s = new MemoryStream(reader.ReadByteArray()))
                 return SoundEffect.FromStream(s);
        }

        #endregion
    }
}

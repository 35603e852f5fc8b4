using System.IO;

namespace ThreeDContentPipeline
{
    public interface IContentTypeWriter
    {
        /// <summary>
        /// Type name of the ThreeDWorld reader that reads what this writer writes
        /// </summary>
        string RuntimeReader { get; }

        void WriteObject(BinaryWriter writer, object value);
    }
}

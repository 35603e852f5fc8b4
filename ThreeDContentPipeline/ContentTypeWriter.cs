/*
 * Lets a writer work with its own content type T while the context calls it through the untyped
 * IContentTypeWriter.
 */
using System.IO;

namespace ThreeDContentPipeline
{
    /// <summary>
    /// This class is content type writer.
    /// </summary>
    public abstract class ContentTypeWriter<T> : IContentTypeWriter
    {
        #region Method(s)

        public abstract string RuntimeReader { get; }

        public void WriteObject(BinaryWriter writer, object value)
        {
            // A value that is not a T throws InvalidCastException.
            Write(writer, (T)value);
        }

        public abstract void Write(BinaryWriter writer, T value);

        #endregion
    }
}

namespace ThreeDWorld
{
    /// <summary>
    /// This class is content type reader.
    /// </summary>
    public abstract class ContentTypeReader<T> : IContentTypeReader
    {
        #region Method(s)

        public object ReadObject(ContentReader reader)
        {
            return Read(reader);
        }

        public abstract T Read(ContentReader reader);

        #endregion
    }
}

namespace ThreeDContentPipeline
{
    /// <summary>
    /// A reference to a source asset file.
    /// </summary>
    public class ExternalReference
    {
        public string Filename { get; private set; }

        public ExternalReference(string filename)
        {
            Filename = filename;
        }
    }
}

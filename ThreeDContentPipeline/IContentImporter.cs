namespace ThreeDContentPipeline
{
    /// <summary>
    /// Imports a source asset into the object that a content type writer writes.
    /// </summary>
    public interface IContentImporter
    {
        string Arguments { get; set; }

        object Import(ExternalReference asset);
    }
}

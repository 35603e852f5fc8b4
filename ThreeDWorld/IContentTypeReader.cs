/*
 * Contract for building one object from data read through a ContentReader.
 */
namespace ThreeDWorld
{
    public interface IContentTypeReader
    {
        object ReadObject(ContentReader reader);
    }
}

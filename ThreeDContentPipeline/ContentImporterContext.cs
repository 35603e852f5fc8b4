/*
 * Writers are kept per exact content type and must be registered before ImportObject needs them.
 * An import runs the importer and finds the writer for the result's runtime type. It then writes
 * the reader's type name and the writer's payload into one .asset file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ThreeDContentPipeline
{
    /// <summary>
    /// Imports assets with an importer and writes them, with the writer registered for their type, as
    /// .asset files that ThreeDWorld's ContentReader reads.
    /// </summary>
    public class ContentImporterContext
    {
        /// <summary>
        /// Lookups use content.GetType(), so a writer registered for a base class is not found for
        /// a subclass.
        /// </summary>
        private Dictionary<Type, IContentTypeWriter> _Writers = new Dictionary<Type, IContentTypeWriter>();

        public string OutputDirectory { get; private set; }

        public ContentImporterContext(string outputDirectory)
        {
            OutputDirectory = outputDirectory;
        }

        public void AddContentTypeWriter(Type type, IContentTypeWriter writer)
        {
            _Writers[type] = writer;
        }

        public void ImportObject(ExternalReference asset, IContentImporter importer)
        {
            // A null result throws NullReferenceException at the GetType call below.
            object content = importer.Import(asset);
            IContentTypeWriter writer;

            if (!_Writers.TryGetValue(content.GetType(), out writer))
            {
                throw new InvalidOperationException("No content type writer for type '" + content.GetType().FullName + "'");
            }

            // For example, "art/Hero.png" with output "out" gives "out/Hero.asset". Sources with
            // the same base name in different folders write the same file.
            string file = Path.Combine(OutputDirectory, Path.GetFileNameWithoutExtension(asset.Filename) + ".asset");
            Console.WriteLine("Writing Asset - '{0}'", file);

            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                // The reader's name comes first as a length-prefixed string, so a reader must read
                // it before the payload.
                w.Write(writer.RuntimeReader);
                writer.WriteObject(w, content);
            }
        }
    }
}

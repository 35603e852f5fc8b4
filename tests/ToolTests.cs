/*
 * Tests the command-line tools end to end by running their built assemblies through dotnet in a
 * child process, then checking exit codes, printed output and the files they leave behind. Each
 * test works in a fresh temporary folder from NewFolder, and test parallelization is turned off
 * for the assembly. The PNG test then loads the written asset through a ContentManager, and the
 * project test re-reads the rewritten csproj with LINQ to XML.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using ThreeDContentPipeline;
using ThreeDWorld;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// An importer whose output no writer takes.
    /// </summary>
    public class TextImporter : IContentImporter
    {
        /// <summary>
        /// Whatever the tool passes as the importer's arguments comes back unchanged as a string,
        /// so the tool finds no writer for the imported result.
        /// </summary>
        public string Arguments { get; set; }

        public object Import(ExternalReference asset) { return Arguments; }
    }

    public class ToolTests
    {
        static readonly string Here = AppContext.BaseDirectory;

        /// <summary>
        /// Runs a program of the test's folder as its users run it; gives its exit code and output.
        /// </summary>
        static int Run(string program, out string output, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(Here, program + ".dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using (Process process = Process.Start(start))
            {
                // Output is read to its end before WaitForExit, because waiting first could block
                // if the child fills the redirected output pipe.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        static string NewFolder()
        {
            // GetRandomFileName gives a random name, so each call yields a new empty folder.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void AssetImporterWritesAPngAsATextureAssetThatContentManagerLoads()
        {
            string output, folder = NewFolder();
            // The arguments are, in order, the importer assembly, the output folder, the input
            // file, the importer type name and empty importer arguments, and Logo.png is expected
            // to become Logo.asset.
            Assert.Equal(0, Run("AssetImporter", out output, Path.Combine(Here, "PngImporter.dll"), folder, Path.Combine(Here, "data", "Logo.png"), "PngImporter.PngImporter", ""));
            Assert.Contains("Writing Asset - '" + Path.Combine(folder, "Logo.asset") + "'", output);

            ContentManager content = new TestGame().Content;
            // The folder becomes the content root with a trailing separator, and Logo is loaded by
            // its name alone; 3 by 2 is the test PNG's size.
            content.Root = folder + "/";
            Texture2D texture = content.Load<Texture2D>("Logo");
            Assert.Equal(3, texture.Width);
            Assert.Equal(2, texture.Height);
        }

        [Theory]
        [InlineData("Tests.NoSuchImporter", "System.ArgumentNullException")]
        [InlineData("Tests.TextImporter", "No content type writer for type 'System.String'")]
        public void AssetImporterPrintsAFailureAndExitsWithOne(string importer, string message)
        {
            string output;
            // Here the importer assembly is the test assembly itself; an unknown type name and
            // TextImporter's string result should both make the tool exit with 1.
            Assert.Equal(1, Run("AssetImporter", out output, Path.Combine(Here, "Tests.dll"), NewFolder(), Path.Combine(Here, "data", "Logo.png"), importer, "text"));
            Assert.Contains(message, output);
        }

        [Fact]
        public void ContentBuildReplacesResourceItemsWithOneItemAFileRelativeToTheRoot()
        {
            string output, root = NewFolder(), project = Path.Combine(root, "Content.csproj");
            Directory.CreateDirectory(Path.Combine(root, "Content", "Meshes", "Box"));
            File.WriteAllText(Path.Combine(root, "Content", "Sky.asset"), "");
            File.WriteAllText(Path.Combine(root, "Content", "Meshes", "Box", "Box.asset"), "");
            File.WriteAllText(project, "<Project><ItemGroup><Resource Include=\"Content/Old.asset\" /></ItemGroup>"
                + "<ItemGroup><Compile Include=\"Kept.cs\" /></ItemGroup></Project>");

            // The arguments are the project file, the content folder to scan, and the root that
            // Include paths are made relative to.
            Assert.Equal(0, Run("ContentBuildTool", out output, project, Path.Combine(root, "Content"), root));

            XElement saved = XElement.Load(project);
            // Old.asset must be gone and each asset must appear with forward slashes; ordinal
            // sorting makes the check independent of scan order.
            Assert.Equal(new[] { "Content/Meshes/Box/Box.asset", "Content/Sky.asset" },
                saved.Descendants("Resource").Select(r => (string)r.Attribute("Include")).OrderBy(s => s, StringComparer.Ordinal));
            Assert.Equal("Kept.cs", (string)saved.Descendants("Compile").Single().Attribute("Include"));
            // The group count must equal the resource count plus one, the extra being the Compile
            // group, so with two assets three ItemGroups are expected.
            Assert.Equal(saved.Elements("ItemGroup").Count(), saved.Descendants("Resource").Count() + 1);
        }
    }
}

/*
 * Rewrites the project XML named by args[0] so that its Resource items list every file under
 * directory args[1]. It first removes each top-level ItemGroup that holds a Resource element. It
 * then inserts one single-Resource ItemGroup per file after the last top-level ItemGroup that
 * holds none. Each Include path is made relative to args[2], and the document is saved over
 * args[0].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace ContentBuild
{
    class Program
    {
        static void Main(string[] args)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities.
            xmlDoc.XmlResolver = null;
            List<XmlElement> resourceElements = new List<XmlElement>();
            XmlElement origin = null;
            Console.WriteLine("Loading ContentBuild project Xml");
            xmlDoc.Load(args[0]);
            // Only direct children of the root element are examined; nested ItemGroups are left
            // alone.
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement && node.Name == "ItemGroup")
                {
                    bool containsResource = false;
                    foreach (XmlNode res in node.ChildNodes)
                    {
                        if (res.Name == "Resource")
                        {
                            // The whole ItemGroup is removed, including any non-Resource children
                            // it holds.
                            resourceElements.Add(node as XmlElement);
                            containsResource = true;
                            break;
                        }
                    }
                    if (!containsResource)
                    {
                        // Ends as the last ItemGroup with no Resource. If there is none, origin
                        // stays null and AddAssets throws on the first file it finds.
                        origin = node as XmlElement;
                    }
                }
            }
            Console.WriteLine("Deleting Resources");
            // Removal waits until the scan ends, because removing nodes while enumerating
            // ChildNodes would disturb the enumeration.
            foreach (XmlElement resElement in resourceElements)
            {
                resElement.ParentNode.RemoveChild(resElement);
            }
            Console.WriteLine("Adding Resources");
            // The separator is appended so that Replace strips it along with the root. For
            // example, root "C:\Proj" and file "C:\Proj\Content\a.png" give "Content\a.png".
            AddAssets(args[1], args[2]+Path.DirectorySeparatorChar, origin);
            Console.WriteLine("Saving");
            xmlDoc.Save(args[0]);
        }

        static void AddAssets(String directory, String root, XmlElement startElement)
        {
            Console.WriteLine(directory);
            string[] assets =  Directory.GetFiles(directory);
            string[] directories = Directory.GetDirectories(directory);
            foreach (String uri in assets)
            {
                Console.WriteLine(uri);
                XmlElement xmlElement = startElement.OwnerDocument.CreateElement("ItemGroup", startElement.NamespaceURI);
                XmlElement resource = startElement.OwnerDocument.CreateElement("Resource", startElement.NamespaceURI);
                XmlAttribute attr = startElement.OwnerDocument.CreateAttribute("Include");
                // Replace removes every occurrence of root in the path, not only a leading one.
                attr.Value = uri.Replace(root, "");
                resource.Attributes.Append(attr);
                xmlElement.AppendChild(resource);
                // Each group is inserted directly after startElement, ahead of groups added
                // earlier, so files appear in the document in reverse of the order they were
                // visited.
                startElement.OwnerDocument.DocumentElement.InsertAfter(xmlElement, startElement);
            }

            foreach (String dir in directories)
            {
                // Subdirectories are visited after the parent's files, so their entries end up
                // above the parent's.
                AddAssets(dir, root, startElement);
            }
        }
    }
}

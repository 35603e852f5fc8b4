/*
 * Runs one asset import from the command line. It loads the semicolon-separated assemblies in
 * args[0] first, because the writer scan and the importer lookup both search only assemblies
 * already loaded. It then creates the context for args[1] before registering writers, since
 * AddTypeWriters adds them to it. Next it creates the importer type named by args[3], passes it
 * args[4], and imports args[2]. Any exception is printed with its inner and loader exceptions, and
 * the process exits with code 1.
 */
using System;
using System.IO;
using System.Reflection;

namespace AssetImporter
{
	class Program
	{
		private static ThreeDContentPipeline.ContentImporterContext _Context;
		
		static void Main(string[] args)
		{
			try
			{
				// Fewer than five arguments throws IndexOutOfRangeException here, which the catch
				// below prints before exiting with 1.
				string output     = args[1];  // Output directory to place asset in
				string sourceFile = args[2];  // Path of asset
				string importer   = args[3];  // Full type name of the importer
				string arguments  = args[4];  // Arguments for importer
				
				Console.WriteLine();
				Console.WriteLine("-------------------------------------------------------");
				Console.WriteLine("OutputDirectory - '{0}'", output);
				Console.WriteLine("SourceAsset - '{0}'", sourceFile);
				Console.WriteLine("Importer - '{0}'", importer);
				Console.WriteLine("Arguments - '{0}'", arguments);
				Console.WriteLine("-------------------------------------------------------");
				Console.WriteLine();

				// Empty entries are dropped, so "a.dll;;b.dll;" loads two assemblies and an empty
				// args[0] loads none.
				string[] customAssemblies = args[0].Split(new char[] {';'},StringSplitOptions.RemoveEmptyEntries);
				LoadAssemblies(customAssemblies);
				
				_Context = new ThreeDContentPipeline.ContentImporterContext(output);
				AddTypeWriters();
				
				// An unknown name makes FindType return null, so CreateInstance throws. A type
				// that is not an IContentImporter becomes null through "as", and the Arguments
				// assignment then throws.
				ThreeDContentPipeline.IContentImporter content_importer = Activator.CreateInstance(
					FindType(importer)) as ThreeDContentPipeline.IContentImporter;
				
				ThreeDContentPipeline.ExternalReference asset = new ThreeDContentPipeline.ExternalReference(sourceFile);
				
				Console.WriteLine();
				Console.WriteLine("Importing Asset - '{0}'", sourceFile);
				
				content_importer.Arguments = arguments;
				
				_Context.ImportObject(asset, content_importer);
				
				Console.WriteLine();
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.GetType().FullName + " : " + ex.Message);
				Console.WriteLine(ex.StackTrace);
				
				if(ex.InnerException != null)
				{
					Console.WriteLine(ex.InnerException.GetType().FullName + " : " + ex.InnerException.Message);
					Console.WriteLine(ex.InnerException.StackTrace);
				}
				
				// GetTypes in AddTypeWriters throws this when an assembly's types can't all load,
				// and only LoaderExceptions names the types that failed.
				if(ex is ReflectionTypeLoadException)
				{
					foreach(Exception loadex in (ex as ReflectionTypeLoadException).LoaderExceptions)
					{
						Console.WriteLine(loadex.GetType().FullName + " : " + loadex.Message);
						Console.WriteLine(loadex.StackTrace);
					}
				}
				
				System.Environment.Exit(1);
			}
		}
		
		static void LoadAssemblies(string[] assemblies)
		{
			foreach(string assembly in assemblies)
			{
				Console.WriteLine("Loading Assembly - '{0}'", assembly);
				
				// Taking the full path resolves a relative path against the current directory.
				Assembly.LoadFrom(Path.GetFullPath(assembly));
			}
		}
		
		/// <summary>
		/// Creates type writers.
		/// </summary>
		private static void AddTypeWriters()
		{
			foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach(Type type in assembly.GetTypes())
				{
					// The interface is matched by its simple name, so it matches an interface of
					// that name in any namespace. Activator needs a public parameterless
					// constructor on each match.
					if(!type.IsAbstract && type.GetInterface("IContentTypeWriter") != null)
					{
						// Each match must derive directly from ContentTypeWriter<T>, whose T
						// becomes the key. For example, PngTextureWriter has base
						// ContentTypeWriter<PngTexture> and is registered for PngTexture.
						Type contType = type.BaseType;
						
						ThreeDContentPipeline.IContentTypeWriter type_writer = Activator.CreateInstance(type) as ThreeDContentPipeline.IContentTypeWriter;
						
						// AddContentTypeWriter replaces an earlier entry, so if two writers share
						// a content type, the one scanned last wins.
						_Context.AddContentTypeWriter(contType.GetGenericArguments()[0], type_writer);
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the first match in GetAssemblies order, or null. The name must include the
		/// namespace and must not carry an assembly name.
		/// </summary>
		private static Type FindType(string name)
		{
			Type type = null;
			
			foreach(Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = asm.GetType(name);
				
				if(type != null)
				{
					break;
				}
			}
			
			return type;
		}
	}
}

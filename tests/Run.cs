using System;
using System.IO;
using Xunit;

// The programs keep their state in statics: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Suite.Tests
{
	/// <summary>Where the build laid out the run folders (out/ at the project root), and what tests of several parts share.</summary>
	public static class Run
	{
		public static readonly string Dir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Run).Assembly.Location), ".."));

		public static string Temp(string name)
		{
			string path = Path.Combine(Path.GetTempPath(), "suite-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>Parses json (Mono's reader lets trailing commas pass, so they are checked apart).</summary>
		public static System.Xml.Linq.XElement Json(string json)
		{
			Assert.DoesNotContain(",}", json);
			Assert.DoesNotContain(",]", json);
			return System.Xml.Linq.XElement.Load(System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonReader(
				System.Text.Encoding.UTF8.GetBytes(json), System.Xml.XmlDictionaryReaderQuotas.Max));
		}
	}
}

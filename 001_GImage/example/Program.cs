/*
 * Example of the GImage library: makes a PNG thumbnail of an image, the given number of pixels high.
 * Usage: GImageExample.exe <image> <height> <thumbnail.png>
 */
using System;
using System.IO;
using GImage;

namespace GImageExample
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("Usage: GImageExample.exe <image> <height> <thumbnail.png>");
				return 2;
			}
			if (!ThumbnailMaker.isCompatible(args[0]))
			{
				Console.Error.WriteLine(args[0] + " is not an image of type " + ThumbnailMaker.compatibleTypes);
				return 1;
			}
			DateTime before = File.GetLastWriteTimeUtc(args[2]);
			ThumbnailMaker.createThumbnail(args[0], args[2], int.Parse(args[1]), 0);
			if (File.GetLastWriteTimeUtc(args[2]) == before)
			{
				Console.Error.WriteLine("No thumbnail was written to " + args[2]);
				return 1;
			}
			Console.WriteLine("Thumbnail written to " + args[2]);
			return 0;
		}
	}
}

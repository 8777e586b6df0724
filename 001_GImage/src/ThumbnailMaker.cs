/*
 * Makes PNG thumbnails of image files. isCompatible checks a file's extension against the
 * space-separated compatibleTypes list. createThumbnail loads the source, derives the missing
 * dimension from the source's aspect ratio, and passes both bitmaps to scaleBitmap. scaleBitmap
 * centres the image inside the target, filling any leftover bars with the colour of the source's
 * top-left pixel. A load or save failure shows a message box instead of throwing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GImage{
	/// <summary>
	/// Summary description for NmThumbnailMaker.
	/// </summary>
	public static class ThumbnailMaker{
		#region Properties
		public static bool useCache = true;
		public static string cachePath = "";
		public static string searchPattern = "";
		public static bool isFolder = false;
		public static string compatibleTypes = "png jpg jpeg gif bmp";
		#endregion
		
		public static bool isCompatible(string path){
			// The extension is stripped of its dot and lowercased, so "Photo.JPG" gives "jpg" and
			// matches; a path with no extension gives "" and returns false.
			string extension = (Path.GetExtension(path) ?? "").TrimStart('.').ToLower();
			if(extension.Length > 0 && Array.IndexOf(compatibleTypes.Split(' '), extension) >= 0){return true;}
			else{return false;}
		}
		
		public static void returnThumbnail(string path){

		}
		
		public static void createThumbnail(string inputPath, string outputPath, int height, int width){
			Bitmap srcBitmap = null;
			//Load the image.
			try{
				srcBitmap = new Bitmap(inputPath);
			} catch{
				MessageBox.Show("Error loading bitmap : " + inputPath);
				// If loading fails, no output file is written.
				return;
			}

			Bitmap dstBitmap = null;
			int temp = srcBitmap.Width;
			// A height of zero or less means the height is derived from the width. For an 800x600
			// source at width 200, the height is 150; otherwise height 100 gives width 800*100/600
			// = 133. Math.Max keeps each side at least 1.
			if (height <= 0)
			{
				height = Math.Max(1, (srcBitmap.Height*width)/srcBitmap.Width);
				dstBitmap = new Bitmap(width, height);
			}
			else
			{
				width = Math.Max(1, (srcBitmap.Width*height)/srcBitmap.Height);
				dstBitmap = new Bitmap(width, height);
			}
			scaleBitmap(dstBitmap, srcBitmap);
			srcBitmap.Dispose();
			try{
				dstBitmap.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
			} catch {
				MessageBox.Show("Error saving bitmap : " + outputPath);
			}
			dstBitmap.Dispose();
		}
		
		private static void scaleBitmap(Bitmap dest, Bitmap src){			
			Rectangle sourceRectangle = new Rectangle();
			Rectangle destRectangle = new
				Rectangle();
					
			destRectangle.Width = dest.Width;
			destRectangle.Height = dest.Height;

			Graphics graph = Graphics.FromImage(dest);
			
			try{
				//fill background:
				int backcolor = src.GetPixel(0,0).ToArgb();
				// Filling with the corner colour makes any letterbox bars match the image's edge.
				Brush brush = new System.Drawing.SolidBrush(Color.FromArgb(backcolor));
				graph.FillRectangle(brush, destRectangle);
				brush.Dispose();

				// Copy a portion of the source picture into the destination picture
				sourceRectangle.Width = src.Width;
				sourceRectangle.Height = src.Height;
			
				//Compare the Aspect Ratios of the 2 bitmaps
				float srcRatio = ((float) src.Width / (float) src.Height);
				float destRatio = ((float) dest.Width / (float) dest.Height);
				// Example: an 800x600 source (ratio 1.33) into 200x200 (ratio 1) gives a 200x150
				// rectangle at Y=25.
				if (srcRatio > destRatio){ //src wins
					//Same width as dest
					destRectangle.Width = dest.Width;
					destRectangle.Height = (int)(dest.Width/srcRatio);
					destRectangle.X = 0;
					destRectangle.Y = (dest.Height - destRectangle.Height)/2;
				}
				else { //dest wins
					//Same height as dest
					destRectangle.Height = dest.Height;
					destRectangle.Width = (int)(dest.Height*srcRatio);
					destRectangle.X = (dest.Width - destRectangle.Width)/2;;
					destRectangle.Y = 0;
				}

				//The real scaling procedure
				graph.DrawImage(src,
					destRectangle,
					sourceRectangle,
					GraphicsUnit.Pixel);
			}
			finally{
				if(graph != null){graph.Dispose();}
			}
		}
	}
}

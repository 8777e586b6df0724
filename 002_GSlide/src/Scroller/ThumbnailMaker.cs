/*
 * Makes 100x100 JPEG thumbnails. processFiles loads an image, scaleBitmap fits it onto a white
 * square without changing its aspect ratio, and the result is saved in the output folder under the
 * source's base name. isCompatible filters paths by extension against a space-separated list. The
 * public static fields hold settings shared by all callers.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Text;
using System.ServiceProcess;

namespace Scroller
{
    public static class ThumbnailMaker
    {
        public static Boolean useCache = true;
        public static string cachePath = "";

        public static string searchPattern = "";
        public static bool isFolder = false;

        public static string compatibleTypes = "png jpg jpeg gif bmp";

        public static Boolean isCompatible(string path)
        {
            // The dot is stripped and the extension lowercased, so "Photo.JPG" gives "jpg". A path
            // with no extension gives an empty string and is rejected.
            string extension = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
            // Only whole tokens of compatibleTypes match, so "pn" does not match "png".
            if (extension.Length > 0 && Array.IndexOf(compatibleTypes.Split(' '), extension) >= 0)
            { return true; }
            else
            { return false; }
        }


        public static void returnThumbnail(string path)
        {
             

        }
        
        public static void processFiles(string FileName, string outputPath)
        {  
            Bitmap new_image = new Bitmap(100, 100);
            Bitmap old_image = new Bitmap(FileName);
             
            scaleBitmap(new_image, old_image);
            old_image.Dispose();


            string newPath = outputPath + "\\" + Path.GetFileNameWithoutExtension(FileName) + ".jpg";
            try
            {
                new_image.Save(newPath, ImageFormat.Jpeg);
            }
               
            catch
            {
                // A save failure is only shown to the user and not rethrown, so new_image is still
                // disposed below.
                MessageBox.Show("Error saving bitmap : " + newPath);
            }
            new_image.Dispose();


        }


        private static void scaleBitmap(Bitmap dest, Bitmap src)
        {
            Rectangle srcRect = new Rectangle(); //make rectangle srcRect{}
            Rectangle dstRect = new Rectangle();

            dstRect.Width = dest.Width;
            dstRect.Height = dest.Height;

            using (Graphics g = Graphics.FromImage(dest))
            {
                Brush aBrush = new SolidBrush(Color.White);

                // The white fill stays visible as bars around the scaled image.
                g.FillRectangle(aBrush, dstRect);
                aBrush.Dispose();

                srcRect.Width = src.Width;
                srcRect.Height = src.Height;

                float imageAspect = (float)src.Width / (float)src.Height;
                float destAspect = (float)dest.Width / (float)dest.Height;

                // A 400x200 source has aspect 2, which is greater than 1. It fills the width as
                // 100x50, placed at Y=25.
                if (imageAspect > destAspect)//height is smaller
                {
                    dstRect.Width = dest.Width;
                    dstRect.Height = (int)((float)dest.Width / imageAspect);
                    dstRect.X = 0;
                    dstRect.Y = (dest.Height - dstRect.Height) / 2;
                }
                else
                {
                    // A 200x400 source fills the height as 50x100, placed at X=25.
                    dstRect.Height = dest.Height;
                    dstRect.Width = (int)((float)dest.Height * imageAspect);
                    dstRect.X = (dest.Width - dstRect.Width) / 2;
                    dstRect.Y = 0;
                }

               
                // srcRect covers the whole source, so the image is scaled and not cropped.
                g.DrawImage(src, dstRect, srcRect, GraphicsUnit.Pixel);
                
            }
        }

    }


}

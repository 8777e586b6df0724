/*
 * Paints the top bar image and optional text into a cached off-screen bitmap, then copies that
 * bitmap to the target's top-left corner. The bitmap is made lazily: Graphics.FromImage throws
 * while topBarBufferBitmap is null, and the catch then creates one the size of
 * ContextHandler.topBarImage and keeps it for later calls.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections;

namespace Scroller
{
    public static class TopBar
    {
        public static string topBarImageName;
        public static Bitmap topBarBufferBitmap;

        public static Hashtable touchFaces;
        
        

        public static void drawTopBar(Graphics eg)
        {
            Graphics buffer;

            try
            {
                buffer = Graphics.FromImage(topBarBufferBitmap);
            }
            catch {
                topBarBufferBitmap = new Bitmap(ContextHandler.topBarImage.Width, ContextHandler.topBarImage.Height);
                buffer = Graphics.FromImage(topBarBufferBitmap);
            }
            // The cached bitmap still holds the last frame, so it is cleared to the panel colour
            // to stop old pixels showing through transparent parts of the bar image.
            buffer.Clear(ContextHandler.panelBackgroundColorObject);
            buffer.DrawImage(ContextHandler.topBarImage, 0, 0);

            // With empty bar text, only the image is drawn.
            if (ContextHandler.topBarText != "") {
                SolidBrush tb = new SolidBrush(ContextHandler.topBarTextColorObject);
                Font f = new Font(ContextHandler.topBarFontFamily, ContextHandler.topBarFontSize, ContextHandler.topBarFontWeightObject);
                buffer.DrawString(ContextHandler.topBarText, f, tb, ContextHandler.topBarTextMarginLeft, ContextHandler.topBarTextMarginTop);
                tb.Dispose();
                f.Dispose();
            }

            eg.DrawImage(topBarBufferBitmap, 0, 0);

            buffer.Dispose();
        }
    }
}

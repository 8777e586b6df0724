/*
 * Renders the top bar off-screen. It clears a buffer bitmap to the panel colour, draws the top-bar
 * image and optional text into it, then copies the buffer to the target graphics at the origin.
 */
using System.Collections;
using System.Drawing;

namespace GSlide
{
	public class TopBar
	{
		public string topBarImageName;
		public Bitmap topBarBufferBitmap;
		public Hashtable touchFaces;

		/// <summary>
		/// The old image is disposed first; if the new file cannot be loaded, the image named by
		/// ContextHandler.topBarImageName is reloaded instead.
		/// </summary>
		public void setTopBarImage(string imageName) {
			try {
				ContextHandler.topBarImage.Dispose();
				ContextHandler.topBarImage = new Bitmap(imageName);
			} catch {
				ContextHandler.topBarImage = new Bitmap(ContextHandler.topBarImageName);
			}
			// drawTopBar makes a new buffer at the new image's size
			if (topBarBufferBitmap != null) topBarBufferBitmap.Dispose();
			topBarBufferBitmap = null;
		}

		public void drawTopBar(Graphics eg){

			Graphics g;
		
			// Graphics.FromImage throws when no buffer exists yet, so the catch creates one sized
			// to the top-bar image.
			try {
				g = Graphics.FromImage(Program.currentGPane.topBar.topBarBufferBitmap);
			} catch {
				topBarBufferBitmap = new Bitmap(ContextHandler.topBarImage.Width, ContextHandler.topBarImage.Height);
				g = Graphics.FromImage(Program.currentGPane.topBar.topBarBufferBitmap);
			}


			g.Clear(ContextHandler.panelBackgroundColorObject);
			g.DrawImage(ContextHandler.topBarImage, 0,0);

			if (ContextHandler.topBarText != "") {
				SolidBrush backgroundBrush = new SolidBrush(ContextHandler.topBarTextColorObject);
				Font backgroundFont = new Font(ContextHandler.topBarFontFamily, ContextHandler.topBarFontSize, ContextHandler.topBarFontWeightObject);
				
				g.DrawString(ContextHandler.topBarText, backgroundFont, backgroundBrush, ContextHandler.topBarTextMarginLeft, ContextHandler.topBarTextMarginTop);
				
				backgroundBrush.Dispose();
				backgroundFont.Dispose();
			}
			eg.DrawImage(Program.currentGPane.topBar.topBarBufferBitmap, 0,0);
			g.Dispose();
		}
	}
}

/*
 * Draws a translucent message box, centred on the pane unless a position is set, and tests whether
 * a point falls on it. Text is drawn onto a copy of the shared background image, which is then
 * alpha-blended onto the target graphics at xpos, ypos.
 */
using System.Windows.Forms;
using System.Drawing;

namespace GSlide
{
	public class GMessage
	{
		public int xpos = -1;
		public int ypos = -1;
		public string message = "";
		public bool showMessage = false;
	
		public GMessage()
		{

		}

		public bool clientOnMessage(int clientX, int clientY) {
			// The hit area sits below the top bar, so the stored ypos is shifted down by its
			// height; all four edges are exclusive.
			int realTop = ypos + ContextHandler.topBarImage.Height;

			if (clientX > xpos && clientX < (xpos + ContextHandler.messageBackgroundImage.Width) && (clientY > realTop && clientY < (realTop + ContextHandler.messageBackgroundImage.Height))) {
				return true;
			} else {
				return false;
			}
		}

		public void drawMessage(Graphics eg) {
			if (message == "") {
				message = ContextHandler.messageDefaultText;
			}
			Bitmap messageImage = new Bitmap(ContextHandler.messageBackgroundImage);
			Graphics g = Graphics.FromImage(messageImage);

			// A negative position means unset; it is computed once and then kept, e.g. client
			// width 480 and image width 300 give xpos 90.
			if (xpos < 0) {
				try
				{
					xpos =  ( Program.currentGPane.ClientSize.Width - ContextHandler.messageBackgroundImage.Width ) / 2;
				
				} catch {
					xpos = 0;
				}
			}

			if (ypos < 0)
			{
				try 
				{
					ypos = (Program.currentGPane.Height - ContextHandler.messageBackgroundImage.Height) / 2;
				
				} catch {
					ypos = 0;
				}
			}

			if (message != "") {
				SolidBrush backgroundBrush = new SolidBrush(ContextHandler.messageTextColorObject);
				Font backgroundFont = new Font(ContextHandler.messageFontFamily, ContextHandler.messageFontSize, ContextHandler.messageFontWeightObject);
				
				g.DrawString(message, backgroundFont, backgroundBrush, ContextHandler.messageTextMarginLeft, ContextHandler.messageTextMarginTop);
				
                backgroundBrush.Dispose();
                backgroundFont.Dispose();
			}


				Program.DrawAlpha(eg, messageImage, ContextHandler.messageImageAlphaLevel, xpos, ypos);

			g.Dispose();
			messageImage.Dispose();

		}
	}
}

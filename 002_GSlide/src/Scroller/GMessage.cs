/*
 * Draws a message panel centred over the current scrolling pane and tests whether a click lands on
 * it. Position and text sit in static fields shared between calls: xpos and ypos start at -1, are
 * worked out on the first drawMessage and then kept, and clientOnMessage reads them, so its hit
 * test only lines up with the panel after a draw. Images, fonts, colours and the default text come
 * from ContextHandler.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Scroller
{
    public static class GMessage
    {

        public static int xpos = -1;
        public static int ypos = -1;
        public static string message = "";
        public static bool showMessage = false;


        public static bool clientOnMessage(int clientX, int clientY)
        {
            // When the top bar is shown, the click's client coordinates sit lower by the bar's
            // height, so the panel's top is moved down to match.
            int realTop = ypos + ((ContextHandler.showTopBar == "true") ? ContextHandler.topBarImage.Height : 0);

            // The comparisons are strict, so a click on the panel's exact edge pixels is not
            // counted as a hit.
            if (clientX > xpos && clientX < xpos + ContextHandler.messageBackgroundImage.Width)
            {
                if (clientY > realTop && clientY < realTop + ContextHandler.messageBackgroundImage.Height)
                {
                    return true;
                }
            }
            return false;
        }


        public static void drawMessage(Graphics eg)
        {

            // An empty message falls back to the configured text; if that is empty too, only the
            // bare background is drawn.
            if (message == "")
            {
                message = ContextHandler.messageText;
            }

            // The text goes on a copy, so the shared background image stays blank for the next draw.
            Bitmap background = new Bitmap(ContextHandler.messageBackgroundImage);
            Graphics buffer = Graphics.FromImage(background);
            

            if (xpos < 0)
            {
                try
                {
                    // For a pane 240 wide and a background 200 wide, xpos = (240 - 200) / 2 = 20;
                    // if the pane cannot be read, the panel goes to the left edge.
                    xpos = (Program.currentScrollingPane.ClientSize.Width - ContextHandler.messageBackgroundImage.Width) / 2;
                }
                catch 
                {
                    xpos = 0;
                }
            }

            if (ypos < 0) 
                try
                {
                    ypos = (Program.currentScrollingPane.Height - ContextHandler.messageBackgroundImage.Height) / 2;                
                }
            catch 
            {
                ypos = 0;
            }

            if (message != "")
            {
                SolidBrush tb = new SolidBrush(ContextHandler.messageTextColorObject);
                Font f = new Font(ContextHandler.messageFontFamily, ContextHandler.messageFontSize, ContextHandler.messageFontWeightObject);
                buffer.DrawString(message, f, tb, ContextHandler.messageTextMarginLeft, ContextHandler.messageTextMarginTop);
                tb.Dispose();
                f.Dispose();
            }

            eg.DrawImage(background, xpos, ypos);
            buffer.Dispose();
            background.Dispose();

        }

    }
}

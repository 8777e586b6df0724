/*
 * Draws an image onto a target Graphics at a constant opacity by handing device contexts from both
 * surfaces to the native AlphaBlend routine in coredll.dll. The whole image is copied unscaled to
 * (x, y), and alphaFactor becomes the blend's constant alpha, so 255 draws it opaque and 128 at
 * about half strength.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;


namespace AlphaImageFactory
{
    public static class AlphaImage
    {
        [DllImport("coredll.dll")]
        public static extern int AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest,
                                                      IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc,
                                                      BlendFunction blendFunction);

        public static void drawAlphaImage(Image bmp, Graphics buffer, int x, int y, int alphaFactor)
        {
           
            IntPtr destinationptr;
            IntPtr sourceptr;

            using (Graphics sourceGraphics = Graphics.FromImage(bmp))
            {
                destinationptr = buffer.GetHdc();
                sourceptr = sourceGraphics.GetHdc();
                BlendFunction blend = new BlendFunction();
                blend.BlendOp = (byte)BlendOperation.AC_SRC_OVER;
                blend.BlendFlags = (byte)BlendFlags.Zero;
                blend.SourceConstantAlpha = (byte)alphaFactor;
                // Zero means the source's own per-pixel alpha is not used, so only
                // SourceConstantAlpha decides the transparency.
                blend.AlphaFormat = 0x00;
                AlphaBlend(destinationptr, x, y, bmp.Width, bmp.Height, sourceptr, 0, 0, bmp.Width, bmp.Height, blend);
                // Both HDCs must be released before either Graphics object can be drawn on again.
                buffer.ReleaseHdc(destinationptr);
                sourceGraphics.ReleaseHdc(sourceptr);
            }
        }
    }
}

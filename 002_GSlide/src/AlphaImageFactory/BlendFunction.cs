namespace AlphaImageFactory
{
    public enum AlphaFormat : byte
    {
        /// <summary>
        /// Holds your standard alpha channel byte vlaue. From WinGdi.h
        /// </summary>
        AC_SRC_ALPHA = 0x01
    }
    public enum BlendFlags : byte
    {
        /// <summary>
        /// Black is 0, white is 1. (Invert this byte for standard bitmaps)
        /// </summary>
        Zero = 0x00
    }
    public struct BlendFunction
    {
        /// <summary>
        /// The source blend operation. Currently this member must be AC_SRC_OVER.
        /// </summary>
        public byte BlendOp;

        public byte BlendFlags;

        /// <summary>
        /// Specifies an alpha transparency value to be used on the entire source bitmap. (0 - 255).
        /// </summary>
        public byte SourceConstantAlpha;

        /// <summary>
        /// Holds the alpha channel byte value. From WinGdi.h 
        /// #define AC_SRC_ALPHA    0x01
        /// </summary>
        public byte AlphaFormat;
    }
    public enum BlendOperation : byte
    {
        /// <summary>
        /// The Source Over blending operation blends the source and destination bitmaps by adding
        /// the source and destination bitmaps together according to the following blend equation:
        /// Dest(R,G,B) = Source(R,G,B) + (Destination(R,G,B) x (1.0 - Source Alpha)) 
        /// <para/>
        /// The Source bitmap is described by the application. The Destination bitmap is provided by the system.
        /// <para/>
        /// The results for each color component are saturated at the device's maximum values.
        /// </summary>
        AC_SRC_OVER = 0x00
    }

    public enum SourceConstantAlpha : byte
    {
        Transparent = 0x00, // 0 
        Opaque = 0xFF // 255
    }
}

/*
 * Declares interop types for Scroller: the Windows shell's SHFILEINFO record as a struct with
 * sequential layout, and a class holding four static string-to-int dictionaries.
 */
namespace Scroller
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using System.Drawing.Text;
    using System.ServiceProcess;

    namespace ResourceUtilities
    {
        internal class KnownColorTable
        {
            internal static Dictionary<string, int> _colors;
            internal static Dictionary<string, int> _countedcolor;
            internal static Dictionary<string, int> _colorsmode;
            internal static Dictionary<string, int> _hexmode;

        }
    }

    /// <summary>
    /// The two strings are marshalled as fixed inline character buffers of 260 and 80, taking room
    /// inside the struct rather than being pointers.
    /// </summary>
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}

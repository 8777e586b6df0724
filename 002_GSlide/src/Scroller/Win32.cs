/*
 * Declares a P/Invoke binding to shell32's SHGetFileInfo and flag values for its uFlags argument;
 * callers pass an SHFILEINFO by reference to receive file icon information.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Scroller
{
	//-----------------------------------------------
	// Win32 stuff we need...
	internal class Win32
	{
		public const UInt32 SHGFI_ICON = 0x100;

		public const UInt32 SHGFI_LARGEICON = 0x0; // large icon 

		public const UInt32 SHGFI_SMALLICON = 0x1; // small icon
        
		[DllImport("shell32.dll")]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
	}
}

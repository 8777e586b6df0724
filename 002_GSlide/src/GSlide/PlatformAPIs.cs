/*
 * Declares native Windows CE entry points from coredll and aygshell for alpha blending,
 * full-screen mode, window lookup and display, sound playback and font registration, plus enums
 * for their integer flags.
 */
using System;
using System.Runtime.InteropServices;
using AlphaImageFactory;

namespace GSlide
{
	public class PlatformAPIs
	{
		/// <summary>
		/// These values are passed as nCmdShow to ShowWindow.
		/// </summary>
		public enum ShowWindowFlags : int {
			SW_HIDE = 0,
			SW_SHOW = 1,
		};

		/// <summary>
		/// Flag values are meant to be OR-ed together and passed as the int state to SHFullScreen.
		/// </summary>
		[Flags]
		public enum FullScreenFlags
		{
			SwHide              = 0x00000000,
			ShowTaskbar         = 0x00000001,
			HideTaskbar         = 0x00000002,
			ShowSipButton       = 0x00000004,
			HideSipButton       = 0x00000008,
			SwRestore           = 0x00000009,
			ShowStartIcon       = 0x00000010,
			HideStartIcon       = 0x00000020
		};

		[DllImport("coredll.dll")]
		public static extern int AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest, IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blendFunction);
		/// <summary>
		/// SetLastError lets callers read the native error code through Marshal.GetLastWin32Error
		/// after a failed call.
		/// </summary>
		[DllImport("aygshell.dll",SetLastError=true)]
		public static extern bool SHFullScreen(IntPtr hwnd, int state);
		[DllImport("coredll.dll",SetLastError=true)]
		public static extern IntPtr FindWindowW(string lpClass, string lpWindow);
		[DllImport("coredll.dll",SetLastError=true)]
		public static extern IntPtr GetForegroundWindow();
		[DllImport("coredll.dll")]
		public static extern bool EnableWindow(IntPtr hwnd, bool bEnable );
		[DllImport("coredll.dll", CharSet = CharSet.Auto)]
		public static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);
		[DllImport("coredll.dll",SetLastError=true)]
		public static extern Int32 PlaySoundW(string filePath, IntPtr hModule, uint dwFlags);
		// add TTF fonts
		[DllImport("coredll", EntryPoint="AddFontResourceW", SetLastError=true)]
		public static extern int AddFontResource(string fontPath);
		
	}
}

/*
 * Entry point to the native application object. GetInstance obtains the pointer, Logon, Logoff,
 * Version and GetFolder pass it to nativepoom.dll, and Dispose releases it. The class enforces no
 * call order itself, and each method throws PoomException on a negative status. ReleaseItem is
 * shared with OutlookItem.Dispose, so every wrapper releases its pointer the same way.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace POOM
{
	public class OutlookApplication : IDisposable
	{
		private IntPtr _itfPointer;

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookApp_GetInstance")]
		static extern int GetOutlookAppInstance(
			ref IntPtr itfPointer);

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookApp_ReleaseInstance")]
		static extern int ReleaseInstance(
			IntPtr itfPointer);

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookApp_Logon")]
		static extern int NativeLogon(
			IntPtr itfPointer);

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookApp_Logoff")]
		static extern int NativeLogoff(
			IntPtr itfPointer);

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookApp_GetVersion")]
		static extern int GetVersion(
			IntPtr itfPointer,
			StringBuilder version,
			int size);

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookApp_GetFolder")]
		static extern int NativeGetFolder(
			IntPtr appItfPointer,
			int folderID,
			ref IntPtr folderItfPointer);

		
		internal OutlookApplication(IntPtr itfPointer)
		{
			_itfPointer = itfPointer;
		}

		static public OutlookApplication GetInstance()
		{
			IntPtr itfPointer = IntPtr.Zero;
			int hr = GetOutlookAppInstance(ref itfPointer);
			ErrorHlp.TestHR(hr);
			return new OutlookApplication(itfPointer);
		}

		public void Dispose()
		{
			if (_itfPointer != IntPtr.Zero)
				ReleaseItem(ref _itfPointer);
		}

		/////////////////////////////////////////////////////////////////////////////
		//properties and methods

		public string Version
		{
			get
			{
				// The version text gets a 20-character buffer, and the same number is passed as
				// its size.
				StringBuilder buf = new StringBuilder(20);
				int hr = GetVersion(_itfPointer, buf, 20);
				ErrorHlp.TestHR(hr);
				return buf.ToString();
			}
		}

		public void Logon()
		{
			int hr = (NativeLogon(_itfPointer));
			ErrorHlp.TestHR(hr);
		}

		public void Logoff()
		{
			int hr = NativeLogoff(_itfPointer);
			ErrorHlp.TestHR(hr);
		}

		public Folder GetFolder(FolderType folderType)
		{
			IntPtr folderPtr = IntPtr.Zero;
			// The enum value is sent as the native folder ID, and the Folder keeps the same type
			// to choose its item type.
			int hr = NativeGetFolder(_itfPointer,(int)folderType,ref folderPtr);
			ErrorHlp.TestHR(hr);
			return new Folder(folderPtr,folderType);
		}

		static public void ReleaseItem(ref IntPtr itfPointer)
		{
			// If the release fails, TestHR throws before the pointer is zeroed, so it keeps its
			// value. On success the zeroing makes a later Dispose do nothing.
			int hr = ReleaseInstance(itfPointer);
			ErrorHlp.TestHR(hr);
			itfPointer = System.IntPtr.Zero;
		}
	}
}

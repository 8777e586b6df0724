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
				StringBuilder buf1 = new StringBuilder(20);
				int hr1 = GetVersion(_itfPointer, buf1, 20);
				ErrorHlp.TestHR(hr1);
				return buf1.ToString();
			}
		}

		public void Logon()
		{
			int hr1 = (NativeLogon(_itfPointer));
			ErrorHlp.TestHR(hr1);
		}

		public void Logoff()
		{
			int hr1 = NativeLogoff(_itfPointer);
			ErrorHlp.TestHR(hr1);
		}

		public Folder GetFolder(FolderType folderType)
		{
			IntPtr folderPtr = IntPtr.Zero;
			int hr1 = NativeGetFolder(_itfPointer,(int)folderType,ref folderPtr);
			ErrorHlp.TestHR(hr1);
			return new Folder(folderPtr,folderType);
		}

		static public void ReleaseItem(ref IntPtr itfPointer)
		{
			int hr = ReleaseInstance(itfPointer);
			ErrorHlp.TestHR(hr);
			itfPointer = System.IntPtr.Zero;
		}
	}
}

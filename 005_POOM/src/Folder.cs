/*
 * Wraps a native folder and hands out item collections. The folder type from
 * OutlookApplication.GetFolder is mapped once to an item type. Every collection from Items or
 * RestrictItems carries that type so it knows which wrapper to build for each element.
 */
using System;
using System.Runtime.InteropServices;

namespace POOM
{
	public class Folder : OutlookItem
	{
		protected ItemType _contentType;

		[DllImport("nativepoom.dll", EntryPoint = "IFolder_GetItems")]
		static extern int GetItems(
		 IntPtr itfPointer,
		 ref IntPtr collItfPtr);

		[DllImport("nativepoom.dll", EntryPoint = "IFolder_RestrictItems")]
		static extern int NativeRestrictItems(
		 IntPtr itfPointer,
		 string restriction,
		 ref IntPtr collItfPtr);

		internal Folder(IntPtr itfPointer,FolderType folderType) : base(itfPointer,ItemType.Folder)
		{
			_contentType = ItemTypeFromFolderType(folderType);
		}

		public OutlookItemCollection Items
		{
			get
			{
				IntPtr collItfPtr = IntPtr.Zero;
				// Each read asks the native side again and returns a new collection wrapper, which
				// the caller should dispose.
				int hr = GetItems(_itfPointer,ref collItfPtr);
				ErrorHlp.TestHR(hr);
				return new OutlookItemCollection(collItfPtr,_contentType);

			}
		}

		public OutlookItemCollection RestrictItems(string restriction)
		{
			IntPtr collItfPtr = IntPtr.Zero;
			// The restriction text goes to the native call unchanged.
			int hr = NativeRestrictItems(_itfPointer,restriction,ref collItfPtr);
			ErrorHlp.TestHR(hr);
			return new OutlookItemCollection(collItfPtr,_contentType);
		}

		protected ItemType ItemTypeFromFolderType(FolderType folderType)
		{
			// Folder types without a case, including any added enum value, fall back to NoType,
			// and their collections yield null items.
			ItemType type = ItemType.NoType;

			switch (folderType)
			{
				case FolderType.CalendarFolder:				type = ItemType.Appointment;
															break;
				case FolderType.TasksFolder:				type = ItemType.Task;
															break;
			}
			return type;
		}
	}
}

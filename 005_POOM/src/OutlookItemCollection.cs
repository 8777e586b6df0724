/*
 * Wraps a native item collection that comes from a Folder. Count and the indexer query the native
 * side on each call. CreateItem wraps each returned pointer in the class that matches the content
 * type the folder passed in, and Sort reorders the native collection by a property name.
 */
using System;
using System.Runtime.InteropServices;

namespace POOM
{
	public class OutlookItemCollection : OutlookItem
	{
		protected ItemType _contentType;

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookItemCollection_GetCount")]
		static extern int GetCount(
		 IntPtr itfPointer,
		 ref int itemCount);

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookItemCollection_GetItem")]
		static extern int GetItem(
		 IntPtr itfPointer,
		 int index,
		 ref IntPtr itemItfPtr);

		[DllImport("nativepoom.dll", EntryPoint = "IPOutlookItemCollection_Sort")]
		static extern int NativeSort(
			IntPtr itfPointer,
			string property,
			short descending);

		/// <summary>
		/// The collection itself is tagged Collection, while its elements take itemsType.
		/// </summary>
		internal OutlookItemCollection(IntPtr itfPointer,ItemType itemsType) : base(itfPointer, ItemType.Collection)
		{
			_contentType = itemsType;
		}

		public int Count
		{
			get
			{
				int count = 0;
				int hr = GetCount(_itfPointer,ref count);
				ErrorHlp.TestHR(hr);
				return count;
			}
		}

		public OutlookItem this[int index]
		{
			get
			{
				IntPtr item = IntPtr.Zero;
				// The index goes to the native call unchanged, and this code doesn't check it
				// against Count.
				int hr = GetItem(_itfPointer,index,ref item);
				ErrorHlp.TestHR(hr);
				return CreateItem(item);
			}
		}

		public void Sort(string property, bool descending)
		{
			// Descending is sent as -1 and ascending as 0, following the automation boolean
			// convention.
			int hr = NativeSort(_itfPointer, property, (short)(descending ? -1 : 0));
			ErrorHlp.TestHR(hr);
		}

		private OutlookItem CreateItem(IntPtr itfPtr)
		{
			OutlookItem item = null;
			// Content types other than Appointment and Task, such as NoType, make the indexer
			// return null.
			switch(_contentType)
			{
				case ItemType.Appointment: item = new Appointment(itfPtr);
					break;
				case ItemType.Task: item = new Task(itfPtr);
					break;
			}
			return item;
		}
	}
}

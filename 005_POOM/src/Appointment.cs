/*
 * Wraps a native appointment pointer and reads its fields on demand. Each getter calls a
 * nativepoom.dll export with the pointer held by OutlookItem, turns a negative status into a
 * PoomException through ErrorHlp.TestHR, and converts the raw result. Nothing is cached, so every
 * read goes back to the native side.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace POOM
{
	public class Appointment : OutlookItem
	{
		[DllImport("nativepoom.dll", EntryPoint = "IAppointment_GetSubject")]
		static extern int GetSubject(
		 IntPtr itfPointer,
		 StringBuilder subject,
		 int size);

		[DllImport("nativepoom.dll", EntryPoint = "IAppointment_GetLocation")]
		static extern int GetLocation(
		 IntPtr itfPointer,
		 StringBuilder location,
		 int size);

		[DllImport("nativepoom.dll", EntryPoint = "IAppointment_GetStart")]
		static extern int GetStart(
		 IntPtr itfPointer,
		 ref double date);

		[DllImport("nativepoom.dll", EntryPoint = "IAppointment_GetEnd")]
		static extern int GetEnd(
		 IntPtr itfPointer,
		 ref double date);

		[DllImport("nativepoom.dll", EntryPoint = "IAppointment_GetBody")]
		static extern int GetBody(
		 IntPtr itfPointer,
		 StringBuilder body,
		 int size);

		/// <summary>
		/// Only code in this assembly creates appointments, from pointers that
		/// OutlookItemCollection hands out.
		/// </summary>
		internal Appointment(IntPtr itfPointer) : base (itfPointer,ItemType.Appointment)
		{}

		public string Subject
		{
			get
			{
				// The same limit is both the buffer capacity and the size argument, which tells
				// the native call how much room it has.
				StringBuilder str = new StringBuilder(_subjectLimit);
				int hr = GetSubject(_itfPointer,str,_subjectLimit);
				ErrorHlp.TestHR(hr);
				return str.ToString();
			}
		}

		public string Location
		{
			get
			{
				StringBuilder str = new StringBuilder(_locationLimit);
				int hr = GetLocation(_itfPointer,str,_locationLimit);
				ErrorHlp.TestHR(hr);
				return str.ToString();
			}
		}

		public System.DateTime Start
		{
			get
			{
				// Start and End arrive as OLE Automation dates, and FromOADate throws
				// ArgumentException for values outside its accepted range.
				double d = 0;
				int hr = GetStart(_itfPointer,ref d);
				ErrorHlp.TestHR(hr);
				return FromOADate(d);
			}
		}

		public System.DateTime End
		{
			get
			{
				double d = 0;
				int hr = GetEnd(_itfPointer,ref d);
				ErrorHlp.TestHR(hr);
				return FromOADate(d);
			}
		}

		public string Body
		{
			get
			{
				StringBuilder str = new StringBuilder(_bodyLimit);
				int hr = GetBody(_itfPointer,str,_bodyLimit);
				ErrorHlp.TestHR(hr);
				return str.ToString();
			}
		}
	}
}

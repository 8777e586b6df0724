/*
 * Wraps a native task pointer in the same way Appointment does. Each getter calls a nativepoom.dll
 * export and checks the status with ErrorHlp.TestHR. It then converts the raw value: dates through
 * FromOADate, the completion flag from a short, and importance to TaskImportance. Values are read
 * fresh on every access.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace POOM
{
	public class Task : OutlookItem
	{
		[DllImport("nativepoom.dll", EntryPoint = "ITask_GetSubject")]
		static extern int GetSubject(
		 IntPtr itfPointer,
		 StringBuilder subject,
		 int size);

		[DllImport("nativepoom.dll", EntryPoint = "ITask_GetStartDate")]
		static extern int GetStartDate(
		 IntPtr itfPointer,
		 ref double date);

		[DllImport("nativepoom.dll", EntryPoint = "ITask_GetDueDate")]
		static extern int GetDueDate(
		 IntPtr itfPointer,
		 ref double date);

		[DllImport("nativepoom.dll", EntryPoint = "ITask_GetDateCompleted")]
		static extern int GetDateCompleted(
		 IntPtr itfPointer,
		 ref double date);

		[DllImport("nativepoom.dll", EntryPoint = "ITask_GetComplete")]
		static extern int GetCompleted(
		 IntPtr itfPointer,
		 ref short completed);

		[DllImport("nativepoom.dll", EntryPoint = "ITask_GetImportance")]
		static extern int GetImportance(
		 IntPtr itfPointer,
		 ref int importance);

		[DllImport("nativepoom.dll", EntryPoint = "ITask_GetBody")]
		static extern int GetBody(
		 IntPtr itfPointer,
		 StringBuilder body,
		 int size);

		/// <summary>
		/// Importance casts the native integer straight to this enum, so these numbers must match
		/// what that call returns.
		/// </summary>
		public enum TaskImportance
		{
			Low = 0,
			Normal = 1,
			High = 2,
		}

		internal Task(IntPtr itfPointer) : base (itfPointer,ItemType.Task)
		{}

		public string Subject
		{
			get
			{
				StringBuilder str = new StringBuilder(_subjectLimit);
				int hr = GetSubject(_itfPointer,str,_subjectLimit);
				ErrorHlp.TestHR(hr);
				return str.ToString();
			}
		}

		public System.DateTime Start
		{
			get
			{
				double date = 0;
				int hr = GetStartDate(_itfPointer,ref date);
				ErrorHlp.TestHR(hr);
				return FromOADate(date);
			}
		}

		public System.DateTime DueDate
		{
			get
			{
				// A task date outside the accepted OLE Automation range makes FromOADate throw
				// ArgumentException instead of returning a value.
				double d = 0;
				int hr = GetDueDate(_itfPointer,ref d);
				ErrorHlp.TestHR(hr);
				return FromOADate(d);
			}
		}

		public System.DateTime DateCompleted
		{
			get
			{
				double d = 0;
				int hr = GetDateCompleted(_itfPointer,ref d);
				ErrorHlp.TestHR(hr);
				return FromOADate(d);
			}
		}

		public bool Completed
		{
			get
			{
				short completed = 0;
				int hr = GetCompleted(_itfPointer,ref completed);
				ErrorHlp.TestHR(hr);
				// Only -1, the automation value for true, gives true, and 1 or any other nonzero
				// value reads as false.
				return (completed == -1 ? true : false);
			}
		}

		public TaskImportance Importance
		{
			get
			{
				// This starting value is overwritten when the call succeeds. The cast does not
				// validate, so a value outside 0 to 2 comes back as an unnamed TaskImportance.
				int imp = 1;
				int hr = GetImportance(_itfPointer,ref imp);
				ErrorHlp.TestHR(hr);
				return (TaskImportance)imp;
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

/*
 * Exception that carries the failing native status code.
 */
using System;

namespace POOM
{
	public class PoomException: Exception
	{
		private int _result;

		public override string ToString()
		{
			// Formats the code as hex, so -1 prints as 0xFFFFFFFF, and the base message is left
			// out.
			return String.Format("0x{0:X}",_result);
		}

		public PoomException(int result)
		{
			_result = result;
		}

		public int HResult
		{
			get { return _result; }
		}
	}
}

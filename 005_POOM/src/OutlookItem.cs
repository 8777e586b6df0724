/*
 * Base for the item wrappers: it owns the interface pointer, releases it on Dispose, holds the
 * buffer limits used by string getters, and converts OLE Automation dates to DateTime for subclass
 * date properties.
 */
using System;

namespace POOM
{
	public class OutlookItem : IDisposable
	{
		protected const int _subjectLimit  = 4096;
		protected const int _locationLimit = 1024;
		protected const int _bodyLimit     = 20480;

		/// <summary>
		/// Both limits are exclusive, so a date must lie strictly between these day counts.
		/// </summary>
		private const double OADateMaxAsDouble = 2958466.0;
		private const double OADateMinAsDouble = -657435.0;
		private const long MillisPerDay = 86400000L;
		private const long MillisBetweenOADateAndYearOne = 59926435200000L;
		private const long MaxMillisSinceYearOne = 315537897600000L;
		private const long TicksPerMillisecond = 10000L;

		protected IntPtr _itfPointer;
		protected ItemType _itemType;

		internal OutlookItem( IntPtr itfPointer, ItemType itemType)
		{ 
			_itfPointer = itfPointer;
			_itemType = itemType;
		}
						
		public void Dispose()
		{
			if (_itfPointer != IntPtr.Zero)
				OutlookApplication.ReleaseItem(ref _itfPointer);
		}

		protected DateTime FromOADate(double date)
		{
			return new DateTime(DoubleDateToTicks(date));
		}

		// Converts an OLE Automation date to DateTime ticks.
		internal static long DoubleDateToTicks(double date) 
		{
			if (date >= OADateMaxAsDouble || date <= OADateMinAsDouble)
				throw new ArgumentException("Invalid date");

			// Rounds to the nearest millisecond, away from zero. For negative dates the fraction
			// counts forward within the day: -1.25 gives -108000000 ms, its remainder -21600000 is
			// taken off twice to give -64800000, which is 0.75 days before the epoch.
			long millis = (long)(date * MillisPerDay + (date >= 0? 0.5: -0.5));
			if (millis < 0) 
			{
				millis -= (millis % MillisPerDay) * 2;
			}

			millis += MillisBetweenOADateAndYearOne;
 
			// This check keeps the tick count within what the DateTime constructor accepts.
			if (millis < 0 || millis >= MaxMillisSinceYearOne)
				throw new ArgumentException("Wrong date scale");
			return millis * TicksPerMillisecond; 
		}
	}
}

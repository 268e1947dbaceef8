/*
 * Immutable pair of a start time and an optional end time, both set only through the constructor.
 */
using System;

namespace CyroTix.DBLayer.Traditional.Serie {
	public class DateSeriesItem
    {
        public DateTime Start { get; private set; }
		public DateTime? End { get; private set; }

		public DateSeriesItem(DateTime start, DateTime? end)
        {
            Start = start;
			End = end;
        }

    }
}

using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon
{
	/// <summary>
	/// State of the progress bar shown under the ribbon: when it was last reported and how far it
	/// has got, in percent.
	/// </summary>
	[LanronoSerializable]
	public class ProgressBarStatusChange
	{
		public ProgressBarStatusChange(DateTime date, double percentage)
		{
			Date = date;
			Percentage = percentage;
		}

		/// <summary>
		/// Time of the last report; callers pass a new report on only when this moves on.
		/// </summary>
		public DateTime Date { get; }

		public double Percentage { get; }
	}
}

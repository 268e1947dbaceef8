/*
 * Pairs a trans reader with an integer position. The parameterless constructor leaves Record null
 * and Position at 0.
 */
using System;
using System.Diagnostics;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// @AppAPI
	[Serializable()]
	[DebuggerDisplay("Position: {Position} / Record: {Record}")]
	public sealed class TransRecordAndPosition
	{
		public TransRecordAndPosition()
		{
		}

		public TransRecordAndPosition(StateTableTransReader record, int position)
		{
			this.Record = record;
			this.Position = position;
		}

		/// @AppAPI
		public int Position { get; set; }

		/// @AppAPI
		public StateTableTransReader Record { get; set; }
	}
}

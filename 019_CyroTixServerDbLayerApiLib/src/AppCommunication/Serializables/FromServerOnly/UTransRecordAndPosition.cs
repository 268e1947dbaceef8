/*
 * Pairs a UTrans reader with an integer position, mirroring TransRecordAndPosition but without the
 * Serializable attribute.
 */
namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// @AppAPI
	public class UTransRecordAndPosition
	{
		/// @AppAPI
		public UTransRecordAndPosition()
		{
		}

		/// @AppAPI
		public UTransRecordAndPosition(StateTableUTransReader record, int position)
		{
			Record = record;
			Position = position;
		}

		/// @AppAPI
		public int Position { get; set; }

		/// @AppAPI
		public StateTableUTransReader Record { get; set; }
	}
}

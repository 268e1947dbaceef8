/*
 * Defines a card stack: its main record, a record lookup by an optional table number, and Update.
 */
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.DBLayer.Traditional
{
	public interface ICardStack
	{
		IRecord MainRecord { get; }
		IRecord CurrentOTrans(int? utransTblNo);
		bool IsTemplatedStack { get; }
		void Update();
		int ObjCatTblNr { get; }
	}
}

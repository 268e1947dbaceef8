/*
 * Serializable holder of a MandantId, table number and unique id, all settable.
 */
using System;
namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
	[Serializable]
	public class ParentDefinition
	{
		public int MandantId
		{
			get;
			set;
		}
		public int DefDbTableNo
		{
			get;
			set;
		}
		public Guid UniqueId
		{
			get;
			set;
		}
		public ParentDefinition()
		{
		}
	}
}

/*
 * A serializable filter comparison that renders as "!=" both from ToString and when it appends to
 * SQL text; it adds no SQL parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Compare
{
	
	[Serializable]
	public class NotIdentic : Compare
	{
		public override string ToString()
		{
			return "!=";
		}

		/// <summary>
		/// tableNo and the parameter list are unused. A null builder throws ArgumentNullException
		/// before anything is appended.
		/// </summary>
		public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
		{
			if (sqlBuilder == null)
			{
				throw new ArgumentNullException("sqlBuilder");
			}
			sqlBuilder.Append("!=");
		}
	}
}

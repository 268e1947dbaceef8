/*
 * Exception for failures while working out the week-of-year filter value in a SQL statement, and a
 * kind of MetaInformationException.
 */
using System.Runtime.Serialization;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    public class WeekOfYearFilterException : MetaInformationException
    {
        public WeekOfYearFilterException()
        {
        }

        /// <summary>
        /// A null message falls back to the fixed default text, but an empty string is passed on
        /// unchanged.
        /// </summary>
        public WeekOfYearFilterException(string customMessage) : base(customMessage ?? "Error on determing filtervalue in sql-statement in weekOfYear selectionFilter.")
        {
        }

        public WeekOfYearFilterException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

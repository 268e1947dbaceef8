/*
 * Defines the exceptions of a database-transformer layer, all derived from DbTransformerException
 * so that callers can catch them in one place. Each subclass overrides Message and builds the text
 * from the value given to its constructor. CastToDateTimeException instead returns fixed text, and
 * DbTransformerExceptions returns whatever message it receives.
 */
using System;

namespace CyroTix.DbLayer.Lib.Transformer.DBTransformer
{
    public class DbTransformerException : Exception
    {
        public DbTransformerException() { }
    }

    public class CastToDateTimeException : DbTransformerException
    {
        public override string Message => "A cast to DATETIME has been intended. " +
                                          "Please select a valid cast-argument!!!";

        public CastToDateTimeException() { }
    }

    public class DateFormatNotAvailableException : DbTransformerException
    {
        private string DateFormat { get; }


        /// <summary>
        /// String concatenation turns a null format into empty text, so reading Message does not
        /// throw.
        /// </summary>
        public override string Message => "The date-format " + DateFormat + " ist not supported!!!";

        public DateFormatNotAvailableException(string myDateFormat)
        {
            DateFormat = myDateFormat;
        }
    }

    public class FunctionNotSupportedException : DbTransformerException
    {
        private string FunctionName { get; }


        public override string Message => "The function " + FunctionName.Trim() + " is not " +
                                          "supported by the LHDBLayer!!!";

        public FunctionNotSupportedException(string functionName)
        {
            FunctionName = functionName;
        }
    }

    public class OperatorNotSupportedException : DbTransformerException
    {
        /// <summary>
        /// Public, unlike the other stored values, so handlers can read which operator was
        /// rejected.
        /// </summary>
        public string OperatorName { get; }


        public OperatorNotSupportedException(string operatorName)
        {
            OperatorName = operatorName;
        }

        /// <summary>
        /// The null-conditional Trim makes a null operator yield "The function  is not supported by
        /// the LHDBLayer!!!".
        /// </summary>
        public override string Message => "The function " + OperatorName?.Trim() + " is not " +
                                          "supported by the LHDBLayer!!!";
    }

    public class WildCardNotAvailableException : DbTransformerException
    {
        private readonly string _wildCard;


        public WildCardNotAvailableException(string wildCard)
        {
            _wildCard = wildCard;
        }

        public override string Message => "Wildcards " + _wildCard + " are not available in Oracle!!!";
    }

    public class DbTransformerExceptions : DbTransformerException
    {
        public DbTransformerExceptions(string myMessage)
        {
            Message = myMessage;
        }

        /// <summary>
        /// This get-only override is set in the constructor, so Message returns the caller's text
        /// rather than the base default.
        /// </summary>
        public override string Message { get; }
    }
}

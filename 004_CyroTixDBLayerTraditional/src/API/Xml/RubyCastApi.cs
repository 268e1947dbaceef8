/*
 * Parses decimal numbers written with grouping characters and a custom decimal separator.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    public class RubyCastApi
    {
        public decimal ToDecimal(string input, string killValues, string decimalSeperator = ",")
        {
            // Example: "1.234,56" with killValues "." becomes "1234.56", parsed as 1234.56.
            return decimal.Parse(killValues.Aggregate(input, (current, c) => current.Replace(c.ToString() ?? "", "")).Replace(decimalSeperator, "."), NumberFormatInfo.InvariantInfo);
        }

    }
}

/*
 * Converts script strings to numbers and back. Decimals are parsed with NumberStyles.Any against a
 * de-DE culture whose group and decimal separators are replaced by the ones given to the
 * constructor. Ints are parsed with int.TryParse in the current culture, and both ToString
 * overloads also use the current culture. A failed parse returns 0.
 */
using System;
using System.Globalization;

namespace CyroTix.Toolkit.Scripting
{
    public class RubyImportNumberApi
    {
        private readonly string _groupSeperator;
        private readonly string _decimalSeperator;
        private readonly CultureInfo _provider;

        public RubyImportNumberApi(string groupSeperator, string decimalSeperator)
        {
            _groupSeperator = groupSeperator;
            _decimalSeperator = decimalSeperator;

            _provider = new CultureInfo("de-DE", true) {
                NumberFormat = { CurrencyDecimalSeparator = _decimalSeperator,
                    CurrencyGroupSeparator = _groupSeperator,
                    NumberDecimalSeparator = _decimalSeperator,
                    NumberGroupSeparator = _groupSeperator
                }
            };
        }

        public int ToInt(String str)
        {
            // Only surrounding whitespace and a leading sign are allowed, so 1.000 or 1,5 returns
            // 0.
            if (int.TryParse(str, out int value))
                return value;            
            return 0;
        }

        public bool IsInt(String str)
        {
            if (int.TryParse(str, out int _))
                return true;
            return false;
        }

        public string ToString(int value)
        {
            return value.ToString();
        }        

        public decimal ToDecimal(String str)
        {
            // With group "." and decimal "," the text 1.234,5 parses to 1234.5; Any also accepts
            // signs, currency symbols, parentheses and exponents.
            if (decimal.TryParse(str, NumberStyles.Any, _provider, out decimal value))
                return value;
            return decimal.Zero;
        }

        public bool IsDecimal(String str)
        {
            if (decimal.TryParse(str, NumberStyles.Any, _provider, out decimal _))
                return true;
            return false;
        }

        public string ToString(decimal value)
        {
            return value.ToString();
        }
    }
}

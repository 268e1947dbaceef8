/*
 * Wraps one computed formula value, which may be a scalar or a sequence, and converts it for
 * filters, for display, and into date, int, decimal or day-of-week values. Value4Filter writes
 * dates in the "yyyy.MM.dd" pattern, and ValueToDate parses exactly that pattern back. Value4Ui
 * formats each element of a sequence separately and joins the results. A single static formatter
 * picks the rendering from the format function, the runtime value type, the field type and the
 * aggregate function. The ValueTo methods report success through a bool and an out parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalneVio.Common.Formula.Formula.FormatFunctions;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.Enum;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Toolkit;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Enums;
using CyroTix.Vfm.Common.StateTables;

namespace ZalneVio.Common.Formula.Formula
{
    public class FormulaCalcResult
    {
        public FormulaCalcResult(object initvalue)
        {
            Value = initvalue;
        }

        public object Value { get; set; }

        public object Value4Filter
        {
            get
            {
                // A string never matches here: it is IEnumerable<char>, and covariance does not
                // apply to value-type elements, so a List<int> does not match either. Only
                // sequences whose element type is a reference type, such as List<object> or
                // string[], are expanded. They become a List<string> in which null elements stay
                // null.
                if (Value is IEnumerable<object> asEnumerable)
                    return asEnumerable.Select(v => GetValue4Filter(v)?.ToString()).ToList();

                return GetValue4Filter(Value);
            }
        }

        /// <summary>
        /// Dates become text with a four-digit year, two-digit month and two-digit day joined by
        /// dots, with the time of day dropped; other values pass through unchanged.
        /// </summary>
        private static object GetValue4Filter(object value)
        {
            if (value is DateTime asDateTime)
                return asDateTime.ToString("yyyy.MM.dd");

            return value;
        }

        /// <summary>
        /// Null gives an empty string. Sequences are detected as in Value4Filter, and every element
        /// is formatted with the same settings. The parts are joined with comma and space, so a
        /// null element contributes an empty entry.
        /// </summary>
        public string Value4Ui(FormatFunction formatFunction, Field field = null, AggregateFunction aggregateFunction = AggregateFunction.None)
        {
            if (Value == null)
                return "";

            if (Value is IEnumerable<object> asEnumerable)
            {
                var strings = asEnumerable.Select(v => Value4Ui(v, formatFunction, field, aggregateFunction)).ToArray();
                return string.Join(", ", strings);
            }

            return Value4Ui(Value, formatFunction, field, aggregateFunction);
        }

        /// <summary>
        /// Decides by format function first, then by runtime value type and field type. Every
        /// branch that does not return falls through to plain ToString at the end. Without a field,
        /// the type is treated as String, so numbers skip the field-aware formatting. Format
        /// functions other than DayOfWeek, Month and None have no case and end in ToString.
        /// </summary>
        private static string Value4Ui(object value, FormatFunction formatFunction, Field field = null, AggregateFunction aggregateFunction = AggregateFunction.None)
        {
            // FieldType
            var fieldType = FieldType.String;
            if (field != null)
            {
                fieldType = field.FieldType;
            }

            // FormatFunctions
            switch (formatFunction)
            {
                case FormatFunction.DayOfWeek:
                    // Under Count or CountDistinct the value is a count, not a weekday, so it is
                    // never turned into a day name.
                    switch (aggregateFunction)
                    {
                        case AggregateFunction.Count: break;
                        case AggregateFunction.CountDistinct: break;
                        default:
                            if (value is double || value is decimal)
                                value = ((value is double) ? (int)Math.Round((double)value) : (int)Math.Round((decimal)value));

                            // Only 0 to 6 map to a name, following DayOfWeek where 0 is Sunday;
                            // for example, 1 gives the current culture's name for Monday.
                            if (value is DayOfWeek || (value is int iValue && iValue > -1 && iValue < 7))
                                return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)value);
                            break;
                    }
                    break;

                case FormatFunction.Month:
                    switch (aggregateFunction)
                    {
                        case AggregateFunction.Count: break;
                        case AggregateFunction.CountDistinct: break;
                        default:
                            // Only a boxed int from 1 to 12 gets a month name. A double or decimal
                            // is not rounded here, so 3.0 stays number text.
                            if (value is int && (int)value > 0 && (int)value < 13)
                                return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((int)value);
                            break;
                    }
                    break;

                case FormatFunction.None:
                    if (value is DateTime)
                    {
                        // Time fields show only the time of day and all other fields only the
                        // date, both in current-culture short form.
                        if (fieldType == FieldType.Time)
                            return ((DateTime)value).ToShortTimeString();

                        return ((DateTime)value).ToShortDateString();
                    }

                    if (value is double || value is decimal)
                    {
                        var asDouble = (value is double);

                        switch (fieldType)
                        {
                            // Zahl
                            case FieldType.Number:
                            case FieldType.SmallNumber:
                                // Number and SmallNumber use the current culture's N format.
                                // zerovalue is zero in that format without its leading digit, for
                                // example ".00". A match means the shown fraction is all zeros,
                                // and the value is redone with F0, which also drops group
                                // separators. So 1234.001 gives "1,234.00" and then "1234", while
                                // 1234.5 stays "1,234.50".
                                var formattedValue = asDouble ? ((double)value).ToString("N") : ((decimal)value).ToString("N");
                                var zerovalue = 0.ToString("N").Substring(1);
                                if (formattedValue.EndsWith(zerovalue))
                                {
                                    if (asDouble)
                                        return ((double)value).ToString("F0");

                                    return ((decimal)value).ToString("F0");
                                }

                                return formattedValue;

                            // Uhrzeit
                            case FieldType.Time:
                                // The number is read as minutes after midnight, rounded ties to
                                // even, so 90 shows as 1:30 in short time form. A count of 1440 or
                                // more wraps to the same clock time, and a negative count makes
                                // the DateTime constructor throw.
                                return new DateTime(TimeSpan.FromMinutes((asDouble) ? (int)Math.Round((double)value) : (int)Math.Round((decimal)value)).Ticks).ToShortTimeString();

                            // These types are left to the integer handling below, where the
                            // rounded number is used as a duration or as a lookup key.
                            case FieldType.Duration:
                            case FieldType.TableSelector:
                                break;

                            default:
                                // Other field types such as Decimal and Currency use the field's
                                // digit, separator and currency settings. Without a field, the
                                // value goes on to the integer handling and ends as plain text.
                                if (field == null)
                                    break;
                                if (asDouble)
                                    return GetValue4UiDouble((double)value, field, aggregateFunction);
                                return GetValue4UiDecimal((decimal)value, field, aggregateFunction);
                        }
                    }

                    // int, fieldType: Dauer, Datenbanksuche, Uhrzeit
                    var isValueInt = false;
                    var intVal = 0;
                    if (value is int)
                    {
                        isValueInt = true;
                        intVal = (int)value;
                    }
                    else if (value is string) // aus Join
                    {
                        // The text counts only if all of it parses as an int, so "12" does and
                        // "12.5" does not.
                        isValueInt = int.TryParse(value.ToString(), out intVal);
                    }
                    else if (value is double || value is decimal)
                    {
                        // Doubles and decimals are rounded into an int only for Duration and
                        // TableSelector; for any other type they stay non-integral and end as
                        // plain text.
                        if (fieldType == FieldType.Duration || fieldType == FieldType.TableSelector)
                        {
                            var asDouble = (value is double);
                            isValueInt = true;
                            if (asDouble)
                                intVal = (int)Math.Round((double)value);
                            else
                                intVal = (int)Math.Round((decimal)value);
                        }
                    }

                    if (!isValueInt)
                        break;

                    switch (fieldType)
                    {
                        case FieldType.Duration:
                            // The integer is passed to Intervall and rendered with the current
                            // culture.
                            return new Intervall(intVal).ToString(CultureInfo.CurrentCulture);

                        case FieldType.TableSelector:
                            // The integer is looked up first in Objects, then in Transes, and
                            // shown as "number (name)"; with no match in either it ends as plain
                            // number text. CreateDefDbWorld is called again for each formatted
                            // value, including each element of a sequence.
                            var defdb = DefDbWorld.CreateDefDbWorld();

                            var catalogItem = defdb.Objects.Where(o => o.Key == intVal).Select(o => o.Value).FirstOrDefault();
                            if (catalogItem != null)
                                return $"{intVal} ({catalogItem.Name})";

                            var staticItem = defdb.Transes.Where(t => t.Key == intVal).Select(t => t.Value).FirstOrDefault();
                            if (staticItem != null)
                                return $"{intVal} ({staticItem.Name})";
                            break;

                        case FieldType.Time:
                            // An integer Time value is read as minutes after midnight, like the
                            // rounded number case above.
                            return new DateTime(TimeSpan.FromMinutes(intVal).Ticks).ToShortTimeString();
                    }
                    break;
            }

            // string, int, double, decimal
            return value?.ToString() ?? "";
        }

        /// <summary>
        /// A string must match the exact "yyyy.MM.dd" pattern and always yields that day at
        /// midnight, whatever withTime says. A DateTime keeps its time only when withTime is true.
        /// Null, empty text, a mismatch or any other type return false with default(DateTime).
        /// </summary>
        public bool ValueToDate(bool withTime, out DateTime result)
        {
            if (Value is string strValue)
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    DateTime? date = null;
                    if (DateTime.TryParseExact(Value.ToString(), "yyyy.MM.dd", null, DateTimeStyles.None, out var parsed))
                        date = parsed;

                    if (date != null)
                    {
                        result = date.Value;
                        return true;
                    }
                }
            }
            else if (Value is DateTime)
            {
                result = (withTime ? (DateTime)Value : ((DateTime)Value).Date);
                return true;
            }

            result = default(DateTime);
            return false;
        }

        /// <summary>
        /// Null counts as success with 0.
        /// </summary>
        public bool ValueToInt(out int result)
        {
            if (Value == null)
            {
                result = 0;
                return true;
            }

            // Convert.ToInt32 rounds ties to even, so 2.5 gives 2 and 3.5 gives 4. It throws
            // OverflowException outside the int range rather than returning false.
            if (Value is double asDouble)
            {
                result = Convert.ToInt32(asDouble);
                return true;
            }

            // Anything else is parsed from its ToString: an int or "42" succeeds, while a decimal
            // whose text has a fraction, such as 3.0m, or the text "3.7" fails.
            return int.TryParse(Value.ToString(), out result);
        }

        /// <summary>
        /// Null counts as success with 0. Decimals and ints convert directly and strings use the
        /// manual parse below; a double or any other type returns false with 0.
        /// </summary>
        public bool ValueToDecimal(out decimal result)
        {
            if (Value == null)
            {
                result = 0;
                return true;
            }

            if (Value is decimal decimalValue)
            {
                result = decimalValue;
                return true;
            }
            if (Value is int valueInt)
            {
                result = valueInt;
                return true;
            }
            if (Value is string stringValue)
            {
                // 0.00 Format nummerischer Felder
                string[] decimalDigits = stringValue.Split('.');
                // The dot is read as the decimal point in every culture, and text with two or more
                // dots, such as "1.2.3", fails.
                if (decimalDigits.Length < 3)
                {
                    // If the integer part does not parse, the text is no number and the result
                    // is reported as failure with the value 0.
                    if (decimal.TryParse(decimalDigits[0], out var decRes))
                    {
                        // A trailing dot such as "7." leaves an empty fraction and yields 7.
                        if (decimalDigits.Length == 2 && decimalDigits[1].Length > 0)
                        {
                            if (decimal.TryParse(decimalDigits[1], out var decRes2))
                            {
                                // The scale comes from the digit count of the fraction text, so
                                // leading zeros matter: "1.05" gives 5 / 100 = 0.05 and a result
                                // of 1.05.
                                var fraction = (decRes2 / (int)Math.Pow(10, decimalDigits[1].Length));
                                // The sign is read from the text because "-0.5" parses its integer
                                // part as 0 and would lose the minus. It gives 0 - 0.5 = -0.5, and
                                // "-12.5" gives -12 - 0.5 = -12.5.
                                if (decimalDigits[0].TrimStart().StartsWith("-"))
                                    decRes -= fraction;
                                else
                                    decRes += fraction;
                            }
                        }

                        result = decRes;
                        return true;
                    }
                }
            }

            result = 0;
            return false;
        }

        /// <summary>
        /// Null fails, and every failure reports Monday as the out value alongside false.
        /// </summary>
        public bool ValueToDayOfWeek(out DayOfWeek result)
        {
            if (Value == null)
            {
                result = DayOfWeek.Monday;
                return false;
            }

            if (Value is DayOfWeek asDayOfWeek)
            {
                result = asDayOfWeek;
                return true;
            }
            // For a string, Enum.IsDefined matches member names case-sensitively, so "Friday"
            // succeeds here while "friday" or "5" go on to the integer check.
            if ((Value is string) && Enum.IsDefined(typeof(DayOfWeek), Value))
            {
                result = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), Value.ToString());
                return true;
            }
            // Any value whose text is an int from 0 to 6 is accepted, so "5" or a boxed 5 gives
            // Friday.
            if (int.TryParse(Value.ToString(), out var intValue) && Enum.IsDefined(typeof(DayOfWeek), intValue))
            {
                result = (DayOfWeek)intValue;
                return true;
            }

            result = DayOfWeek.Monday;
            return false;
        }

        // Helper for Value4UI
        private static string GetValue4UiDecimal(decimal value, Field field, AggregateFunction aggregateFunction)
        {
            // Counts show at most two decimals with no trailing zeros or grouping, so 12.50
            // becomes "12.5".
            if (aggregateFunction == AggregateFunction.Count || aggregateFunction == AggregateFunction.CountDistinct)
                return $"{value:0.##}";

            // Otherwise the value is formatted with the field's DecimalDigits in current-culture N
            // format before the field rules are applied.
            return GetValue4UiDecimalCurrency(value.ToString($"N{field.DecimalDigits}"), field);
        }

        private static string GetValue4UiDouble(double value, Field field, AggregateFunction aggregateFunction)
        {
            if (aggregateFunction == AggregateFunction.Count || aggregateFunction == AggregateFunction.CountDistinct)
                return $"{value:0.##}";

            // Doubles use the field's own pattern in the session culture from
            // SecurityToken.FromThread(), while the helper's separator checks read
            // NumberFormatInfo.CurrentInfo.
            return GetValue4UiDecimalCurrency(value.ToString(field.FieldPattern(SecurityToken.FromThread().CultureInfo), SecurityToken.FromThread().CultureInfo), field);
        }

        // Helper for Value4UI
        private static string GetValue4UiDecimalCurrency(string formattedValue, Field field)
        {
            // Dezimalstellen beachten
            if (!field.FillDecimalDigits && formattedValue.Contains(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                while (formattedValue.EndsWith("0"))
                {
                    // This runs only when FillDecimalDigits is off and the text contains the
                    // currency decimal separator, for any field type. Zeros are cut one at a time;
                    // when the separator is reached it is cut too. So "12.500" becomes "12.5" and
                    // "12.00" becomes "12".
                    formattedValue = formattedValue.Substring(0, formattedValue.Length - 1);
                    if (formattedValue.EndsWith(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator))
                    {
                        formattedValue = formattedValue.Substring(0, formattedValue.Length - 1);
                        break;
                    }
                }

            // When the field hides grouping, the currency group separator is removed for Currency
            // fields and the number group separator otherwise, so "1,234.5" becomes "1234.5".
            if (!field.ShowThousandsSeparator)
                formattedValue = formattedValue.Replace(field.FieldType == FieldType.Currency ? NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator : NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "");

            // Festlegen, daß "Zahl" (NumericEdit) nicht mit einem Währungszeichen vorangestellt wird
            if (field.FieldType == FieldType.Currency)
            {
                // Zero formatted as current-culture currency without decimals gives a template,
                // such as "$0", that places the symbol the culture's way.
                var formattedCurrencyValue = $"{0:C0}";

                // If the field's currency uses a different symbol, it replaces the culture's
                // symbol in the template.
                var currencySymbol = CurrencyHelper.GetAttribute(field.GetCurrencyFromFId()).Symbol;
                if (currencySymbol != NumberFormatInfo.CurrentInfo.CurrencySymbol)
                    formattedCurrencyValue = formattedCurrencyValue.Replace(NumberFormatInfo.CurrentInfo.CurrencySymbol, currencySymbol);

                // Each '0' in the template is replaced by the number text, so "$0" with "12.5"
                // becomes "$12.5".
                formattedValue = formattedCurrencyValue.Replace("0", formattedValue);
            }

            return formattedValue;
        }
    }
}

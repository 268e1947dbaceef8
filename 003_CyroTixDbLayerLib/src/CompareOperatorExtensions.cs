/*
 * Converts compare operators between free text, display text and their enum values.
 * GetCompareOperator parses text by matching each member's GetNameAttribute value. GetValueForUi
 * builds a localized label for the UI. GetCompareOperatorForEmptyValue swaps equality and pattern
 * tests for null tests. GetTagAttribute reads the member's NameAttribute through reflection and
 * falls back to the member name when it has none.
 */
namespace CyroTix.DbLayer.Lib
{
    using System;
    using System.Linq;
    using System.Reflection;

    using Framework.Attributes;
    using MultiLang;

    using Parser.Extensions;

    /// <summary>
    /// The compare operator extensions.
    /// </summary>
    public static class CompareOperatorExtensions
    {
        /// <summary>
        /// Gets the compare operator.
        /// </summary>
        /// <param name="compop">
        /// The compop.
        /// </param>
        /// <returns>
        /// The <see cref="CompareOperators"/>.
        /// </returns>
        public static CompareOperators GetCompareOperator(this string compop)
        {
            // Both sides are trimmed and lower-cased, so " LIKE " matches a name of "like". When
            // nothing matches, FirstOrDefault returns default(CompareOperators), the member with
            // value 0, rather than throwing. A null argument throws NullReferenceException at
            // Trim.
            return
                ((CompareOperators[])Enum.GetValues(typeof(CompareOperators))).FirstOrDefault(
                    o =>
                    (o.GetNameAttribute((int)o).Trim().ToLower() == compop.Trim().ToLower()));
        }

        /// <summary>
        /// Get value for ui.
        /// </summary>
        /// <param name="compop">
        /// The compop.
        /// </param>
        /// <param name="numberOfCharsAvailable">
        /// The number of chars available.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public static string GetValueForUi(this CompareOperators compop, bool numberOfCharsAvailable = false)
        {
            // Only these eight operators get fixed localized labels. Every other operator falls to
            // the default branch and uses its GetNameAttribute value.
            switch (compop)
            {
                case CompareOperators.Like:
                    return LangHelper.T("90#wie");
                case CompareOperators.NotLike:
                    return LangHelper.T("91#nicht wie");
                case CompareOperators.IsNull:
                    return LangHelper.T("92#leer");
                case CompareOperators.IsNotNull:
                    return LangHelper.T("93#nicht leer");
                case CompareOperators.IsContained:
                    return LangHelper.T("9046#ist enthalten in Begriff");
                case CompareOperators.IsNotContained:
                    return LangHelper.T("9047#ist nicht enthalten in Begriff");
                case CompareOperators.In:
                    return LangHelper.T("9048#ist enthalten in Filter");
                case CompareOperators.NotIn:
                    return LangHelper.T("9049#ist nicht enthalten in Filter");
                default:
                    var val = compop.GetNameAttribute((int)compop);
                    // Suffixes are added only when the caller passes true. With false, each
                    // operator in the default branch shows its plain name value.
                    if (numberOfCharsAvailable)
                    {
                        switch (compop)
                        {
                            case CompareOperators.BeginsWithNumberOfChars:
                            case CompareOperators.ContainsNumberOfChars:
                            case CompareOperators.EndsWithNumberOfChars:
                            case CompareOperators.RegexNumberOfChars:
                                {
                                    // The plain NumberOfChars operators keep their name and gain
                                    // an alphabetic label, for example "name (label)".
                                    val = val + " (" + LangHelper.T("94#Alphabetisch") + ")";
                                    break;
                                }

                            case CompareOperators.NumberOfCharsBeginsWithNumberOfChars:
                            case CompareOperators.NumberOfCharsContainsNumberOfChars:
                            case CompareOperators.NumberOfCharsEndsWithNumberOfChars:
                            case CompareOperators.NumberOfCharsRegexNumberOfChars:
                                {
                                    // Every occurrence of "NumberOfChars" is removed and the ends
                                    // are trimmed before the numeric label is appended. This tells
                                    // these operators apart from the alphabetic ones listed above.
                                    val = val.Replace("NumberOfChars", string.Empty).Trim();
                                    val = val + " (" + LangHelper.T("95#Numerisch") + ")";
                                    break;
                                }
                        }
                    }

                    return val;
            }
        }

        /// <summary>
        /// Gets the compare operator for empty value.
        /// </summary>
        /// <param name="compop">
        /// The compop.
        /// </param>
        /// <returns>
        /// The <see cref="CompareOperators"/>.
        /// </returns>
        public static CompareOperators GetCompareOperatorForEmptyValue(this CompareOperators compop)
        {
            // An empty comparison value is turned into a null test. Equal and Like become IsNull,
            // NotEqual and NotLike become IsNotNull, and every other operator is returned
            // unchanged.
            switch (compop)
            {
                case CompareOperators.Equal:
                case CompareOperators.Like:
                    return CompareOperators.IsNull;
                case CompareOperators.NotEqual:
                case CompareOperators.NotLike:
                    return CompareOperators.IsNotNull;
                default:
                    return compop;
            }
        }

        /// <summary>
        /// Gets the tag attribute.
        /// </summary>
        /// <param name="compop">
        /// The compop.
        /// </param>
        /// <returns>
        /// The tag.
        /// </returns>
        public static string GetTagAttribute(this CompareOperators compop)
        {
            var coName = compop.ToString();
            // For an enum type, the public static fields are its members. First throws
            // InvalidOperationException when no member matches, for example a value cast from an
            // undefined number such as (CompareOperators)999.
            var nameAttr =
                compop.GetType().UnderlyingSystemType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField)
                    .First(x => (CompareOperators)x.GetValue(null) == compop)
                    .GetCustomAttributes(typeof(NameAttribute), false)
                    .FirstOrDefault();

            // When the member has no NameAttribute, the result stays the enum member name from
            // ToString.
            if (nameAttr != null)
            {
                coName = ((NameAttribute)nameAttr).Name;
            }

            return coName;
        }
    }
}

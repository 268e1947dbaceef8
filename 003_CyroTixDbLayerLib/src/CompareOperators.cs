/*
 * Lists the comparison operators of filter expressions, each with a Name attribute holding its
 * text. NodeExtensions.GetCompareOperator maps an operator token to a member by comparing that
 * text, trimmed and lowercased, with the token.
 */
using CyroTix.Framework.Attributes;

namespace CyroTix.DbLayer.Lib
{
    public enum CompareOperators
    {
        /// <summary>
        /// Equal must stay first, because value 0 is also what GetCompareOperator returns when no
        /// name matches.
        /// </summary>
        [Name("=")]
        Equal,
        [Name("<>")]
        NotEqual,
        [Name("<")]
        LessThan,
        [Name("<=")]
        LessThanOrEqual,
        [Name(">")]
        GreaterThan,
        [Name(">=")]
        GreaterThanOrEqual,
        [Name("LIKE")]
        Like,
        /// <summary>
        /// Names are matched ignoring case and outer spaces only, so a token with two spaces
        /// between NOT and LIKE matches nothing and yields Equal.
        /// </summary>
        [Name("NOT LIKE")]
        NotLike,
        [Name("IS NULL")]
        IsNull,
        [Name("IS NOT NULL")]
        IsNotNull,
        /// <summary>
        /// Matching uses the full name text as written, suffix included, so the token EqualToday
        /// alone does not match this member.
        /// </summary>
        [Name("EqualToday nyi")]
        EqualToday,
        [Name("LessThanOrEqualToday nyi")]
        LessThanOrEqualToday,
        [Name("GreaterThanOrEqualToday nyi")]
        GreaterThanOrEqualToday,
        [Name("Changed nyi")]
        Changed,
        [Name("Unchanged nyi")]
        Unchanged,
        [Name("Filled nyi")]
        Filled,
        [Name("Anything nyi")]
        Anything,
        [Name("NoOtherChanged nyi")]
        NoOtherChanged,
        [Name("AnyOtherChanged nyi")]
        AnyOtherChanged,
        [Name("< NumberOfChars")]
        LessThanNumberOfChars,
        [Name("<= NumberOfChars")]
        LessThanOrEqualNumberOfChars,
        [Name("> NumberOfChars")]
        GreaterThanNumberOfChars,
        [Name(">= NumberOfChars")]
        GreaterThanOrEqualNumberOfChars,
        [Name("IN")]
        In,
        [Name("IsContained")]
        IsContained,
        [Name("IsNotContained")]
        IsNotContained,
        [Name("NOT IN")]
        NotIn,
        [Name("BeginsWith NumberOfChars")]
        BeginsWithNumberOfChars,
        [Name("Contains NumberOfChars")]
        ContainsNumberOfChars,
        [Name("EndsWith NumberOfChars")]
        EndsWithNumberOfChars,
        [Name("Regex NumberOfChars")]
        RegexNumberOfChars,
        [Name("NumberOfChars BeginsWith NumberOfChars")]
        NumberOfCharsBeginsWithNumberOfChars,
        [Name("NumberOfChars Contains NumberOfChars")]
        NumberOfCharsContainsNumberOfChars,
        [Name("NumberOfChars EndsWith NumberOfChars")]
        NumberOfCharsEndsWithNumberOfChars,
        [Name("NumberOfChars Regex NumberOfChars")]
        NumberOfCharsRegexNumberOfChars,
    }
}

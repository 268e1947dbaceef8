/*
 * Converts Formula objects to and from XML through XmlSerializerCache, and recalculates the
 * formulas inside a serialized filter for a personnel function.
 */
using ZalneVio.Common.Formula.Helpers;
using CyroTix.Framework.Serialization;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.Restriction.Impl;

namespace ZalneVio.Common.Formula.Formula
{
    public static class FormulaFactory
    {
        public static string Serialize(Formula obj)
        {
            // Null, or a formula whose UseMe is false, is written as an empty string.
            if (obj != null && obj.UseMe())
                return XmlSerializerCache.Serialize(obj);

            return "";
        }

        public static Formula Deserialize(string source)
        {
            var returnObj = new Formula();
            // Null or empty text yields a new Formula instead of a deserialization attempt.
            if (string.IsNullOrEmpty(source))
                return returnObj;

            return XmlSerializerCache.Deserialize<Formula>(source);
        }

        public static string CalcFormulasInFilter(string filterxml, PersonnelFunction personnelFunction)
        {
            var filter = UserRestriction.DeserializeFilter(filterxml);

            // If the XML does not deserialize to a filter, the input text is returned unchanged.
            return filter != null
                ? UserRestriction.SerializeFilter(filter.CalculateFormulas(personnelFunction))
                : filterxml;
        }
    }
}

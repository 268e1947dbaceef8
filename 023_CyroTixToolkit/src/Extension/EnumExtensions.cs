using System;
using System.Linq;
using System.Reflection;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Attributes;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Session;

namespace CyroTix.Toolkit.Extension
{
    public static class EnumExtensions
    {
        public static string GetValueForUi(this JoinOperators joinop)
        {
            switch (joinop)
            {
                case JoinOperators.AND:
                    // The text before '#' looks like a lookup key passed to T(); unknown operators
                    // fall back to the enum member name.
                    return "96#und".T();
                case JoinOperators.OR:
                    return "97#oder".T();
                default:
                    return joinop.ToString();
            }
        }

        public static string GetValueForUi(this AggregateFunction aggregate, bool numberOfCharsAvailable = false)
        {
            // The Alphabetisch suffix is added only for Min and Max, and only when the caller says
            // character data is available.
            var result = aggregate.GetLangAttribute().T();
            switch (aggregate)
            {
                case AggregateFunction.Min:
                case AggregateFunction.Max:
                    if (numberOfCharsAvailable)
                    {
                        result += $" ({"94#Alphabetisch".T()})";
                    }

                    break;
            }

            return result;
        }

        public static string GetLangAttribute(this Targets target)
        {
            return GetLangAttribute(target, (int) target);
        }

        public static string GetLangAttribute(this MultiFunctions multiFunction)
        {
            return GetLangAttribute(multiFunction, (int) multiFunction);
        }

        public static string GetLangAttribute(this RefreshIntervals refreshInterval)
        {
            return GetLangAttribute(refreshInterval, (int) refreshInterval);
        }

        public static string GetLangAttribute(this AggregateFunction aggregateFunction)
        {
            return GetLangAttribute(aggregateFunction, (int) aggregateFunction);
        }

        public static string GetLangAttribute(this ViewMode viewMode)
        {
            return GetLangAttribute(viewMode, (int) viewMode);
        }

        public static string GetLangAttribute(this ChartAxis chartAxis)
        {
            return GetLangAttribute(chartAxis, (int) chartAxis);
        }

        public static int GetTagAttribute(this RefreshIntervals refreshInterval)
        {
            // A missing Tag, or one that does not parse as an integer, yields 0 rather than
            // throwing.
            return int.TryParse(GetTagAttribute(refreshInterval, (int)refreshInterval), out var result) ? result : 0;
        }

        public static string GetLangAttribute(this GlobalRights globalRight)
        {
            return GetLangAttribute(globalRight, (int) globalRight);
        }

        public static string GetLangAttribute(this TableRights tableRight)
        {
            return GetLangAttribute(tableRight, (int) tableRight);
        }

        /// <summary>
        /// Looks up the enum field whose value equals the given int and returns the first
        /// LangAttribute key, or the member name when there is no attribute. First throws if no
        /// field matches, for example for a combined flags value.
        /// </summary>
        private static string GetLangAttribute(Enum e, int value)
        {
            var output = e.ToString();
            // The cast to int assumes the enum's underlying type is int; other underlying types
            // fail here.
            var attribute = e.GetType().UnderlyingSystemType.GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Static).First(x => (int) x.GetValue(null) == value)
                .GetCustomAttributes(typeof(LangAttribute), false).FirstOrDefault();
            if (attribute != null)
            {
                // Only the first key is used, so Keys must hold at least one entry.
                output = ((LangAttribute) attribute).Keys[0];
            }

            return output;
        }

        /// <summary>
        /// Works like GetLangAttribute but returns the TagAttribute text, falling back to the
        /// member name.
        /// </summary>
        private static string GetTagAttribute(Enum e, int value)
        {
            var output = e.ToString();
            var attribute = e.GetType().UnderlyingSystemType.GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Static).First(x => (int) x.GetValue(null) == value)
                .GetCustomAttributes(typeof(TagAttribute), false).FirstOrDefault();
            if (attribute != null)
            {
                output = ((TagAttribute) attribute).Tag;
            }

            return output;
        }
    }
}

/*
 * Converts lists whose elements are handled by another IConfigConverter, given as T. Each element
 * goes through that inner converter, and the results are joined with ';'. A ';' inside an element
 * is escaped as "\#\" when writing and restored when reading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class ListConverter<T> : IConfigConverter where T : IConfigConverter
    {
        /// <summary>
        /// Created on first use through Activator.CreateInstance, so T needs a public parameterless
        /// constructor.
        /// </summary>
        private IConfigConverter _innerConverter;

        /// <summary>
        /// Builds List&lt;X&gt; from the inner converter's type by its assembly-qualified name,
        /// e.g. IntConverter gives List&lt;int&gt;.
        /// </summary>
        public Type ConvertsType => Type.GetType("System.Collections.Generic.List`1[[" + InnerConverter.ConvertsType.AssemblyQualifiedName + "]]");

        private IConfigConverter InnerConverter => _innerConverter ?? (_innerConverter =(IConfigConverter)Activator.CreateInstance(typeof(T)));

        public string ValueToPersistor([NotNull] object val)
        {
            var retVal = "";

            var list = val as IEnumerable;
            if (list != null)
            {
                // Every element, the last included, is followed by ';', e.g. [1, 2] through
                // IntConverter gives "1;2;"; a value that is not enumerable gives empty text.
                retVal = list.Cast<object>().Aggregate(retVal, (current, i) => current + (InnerConverter.ValueToPersistor(i).Replace(";", @"\#\") + ";"));
            }


            return retVal;
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId)
        {
            var retVal = (IList)Activator.CreateInstance(ConvertsType);
            if (string.IsNullOrEmpty(val))
                return retVal;

            // Empty segments are skipped, so an element whose persisted text was empty is not read
            // back; each segment is unescaped and converted with the same packageId, lang and
            // installId.
            foreach (var s in val.Split(new[]{ ';'},StringSplitOptions.RemoveEmptyEntries))
            {
                retVal.Add(InnerConverter.ValueFromPersistor(s.Replace(@"\#\", ";"), packageId, lang, installId));
            }

            return retVal;
        }
    }
}

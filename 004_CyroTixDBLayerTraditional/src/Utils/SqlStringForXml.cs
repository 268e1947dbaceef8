/*
 * Holds an SQL text with its parameters as two parallel lists, key i matching value i, in a shape
 * that XmlSerializerCache can turn into XML and back.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.DBLayer.Traditional.Utils
{
    /// <summary>
    /// Komplettes Statement mit eventuellen Parametern für die Übergabe zwischen Access: und localwork:
    /// </summary>
    [Serializable]
    public class SqlStringForXml
    {
        /// <summary>
        /// SqlString-Text
        /// </summary>
        public string Sql
        {
            get;
            set;
        }
        
        /// <summary>
        /// Enthält die Schlüssel der eventuellen Parameter
        /// </summary>
        public List<string> ParameterKeys
        {
            get;
            set;
        } = new List<string>();
        
        /// <summary>
        /// Enthält die Werte der eventuellen Parameter
        /// </summary>
        public List<object> ParameterValues
        {
            get;
            set;
        } = new List<object>();
        
        /// <summary>
        /// parameters must be non-null; their order is kept, so positions in both lists stay
        /// aligned.
        /// </summary>
        public SqlStringForXml(string sql, List<KeyValuePair<string, object>> parameters)
        {
            Sql = sql;
            foreach (var parameter in parameters)
            {
                ParameterKeys.Add(parameter.Key);
                ParameterValues.Add(parameter.Value);
            }
        }
        
        /// <summary>
        /// Leaves Sql null and both lists empty, for callers that fill the properties afterwards.
        /// </summary>
        public SqlStringForXml() { }

        public static string SqlString2Xml(SqlStringForXml sqlString)
        {
            return CyroTix.Framework.Serialization.XmlSerializerCache.Serialize(sqlString);
        }
        
        public static SqlStringForXml Xml2SqlString(string xml)
        {
            try
            {
                // Returns null both when the text is not a serialized SqlStringForXml and when
                // deserializing throws, so callers cannot tell the two cases apart.
                return CyroTix.Framework.Serialization.XmlSerializerCache.CanDeserialize<SqlStringForXml>(xml)
                    ? CyroTix.Framework.Serialization.XmlSerializerCache.Deserialize<SqlStringForXml>(xml)
                    : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

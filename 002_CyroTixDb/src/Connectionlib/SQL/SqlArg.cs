/*
 * Holds the name and value of one SQL parameter in public mutable fields.
 */
using System;

namespace CyroTix.Db.Connectionlib.SQL
{
    [Serializable]
    public class SqlArg
    {
        public string Key;

        public object Value;

        public SqlArg(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}

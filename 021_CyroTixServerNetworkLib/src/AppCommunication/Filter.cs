/*
 * Serializable condition made of a key, a value and a FilterType; a sequence of these addresses
 * messages in SendByAttributes and in the attribute overload of the endpoint's Send.
 */
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    [LanronoSerializable]
    public struct Filter
    {
        public Filter(string key, object value, FilterType filterType)
        {
            Key = key;
            Value = value;
            FilterType = filterType;
        }

        public string Key { get; set; }
        public object Value { get; set; }
        public FilterType FilterType { get; set; }
    }
}

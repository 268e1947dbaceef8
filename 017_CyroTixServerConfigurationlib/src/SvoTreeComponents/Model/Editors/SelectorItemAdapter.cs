using System;
using System.Xml.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// One choice of a single value selector: the stored value, the text shown for it and whether
    /// it is the preselected one.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(IntItem)), XmlInclude(typeof(StringItem))]
    public abstract class SelectorItemAdapter<T> : ISelectorItem
    {
        private MultiLangString _displayName;

        public T Value { get; set; }

        public MultiLangString DisplayName
        {
            get { return _displayName ?? (_displayName = new MultiLangString()); }
            set { _displayName = value; }
        }

        public bool IsSelected { get; set; }

        /// <summary>
        /// True when the value equals this item's value, either as the same typed value or by
        /// its stored text form.
        /// </summary>
        public virtual bool IsValueEqual(object value)
        {
            if (value is T typed)
            {
                return Equals(typed, Value);
            }
            return value != null && value.ToString() == GetStringValue();
        }

        public abstract string GetStringValue();

        public override string ToString()
        {
            return DisplayName + "";
        }
    }
}

/*
 * Attribute metadata for an API function: internal name, display and return texts with German
 * variants, an init function type, and flags, with NeedsCps set to true by the constructor.
 * Instances sort by DisplayName, then by Description.
 */
using System;

namespace CyroTix.BrickSDK1.Attr
{
    [Serializable]
    public class ApiFunctionAttribute : Attribute, IApiFunctionCustomAttribute, IComparable<IApiFunctionCustomAttribute>
    {
        private string _internName;
        private bool _isMetaFunction;

        public ApiFunctionAttribute()
        {
            NeedsCps = true;
        }

        public string InternName
        {
            get => _internName;
            set => _internName = value;
        }

        public bool IsMetaFunction
        {
            get => _isMetaFunction;
            set => _isMetaFunction = value;
        }

        public bool IsCustomLiteral { get; set; }
        public bool NeedsCps { get; set; }
        public bool ExecutionRequiresUserInput { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string DescriptionDe { get; set; }
        public string ReturnDescription { get; set; }
        public string ReturnDescriptionDe { get; set; }
        public Type InitFunction { get; set; }
        
        public int CompareTo(IApiFunctionCustomAttribute other)
        {
            // Any other IApiFunctionCustomAttribute implementation sorts after this one, since -1
            // is returned.
            if (other is ApiFunctionAttribute)
            {
                var o = other as ApiFunctionAttribute;
                // Uses culture-sensitive string comparison; "Add" against "Sum" gives a negative
                // result, and equal names fall through to Description, with 0 only when both
                // match.
                var i = DisplayName.CompareTo(o.DisplayName);
                if (i != 0)
                {
                    return i;
                }

                i = Description.CompareTo(o.Description);
                if (i != 0)
                {
                    return i;
                }

                return 0;
            }

            return -1;
        }
    }
}

/*
 * Attribute that holds the string keys passed to it; called with no keys, Keys is an empty array.
 */
using System;

namespace CyroTix.Toolkit.Attributes
{
    public class ImageAttribute : Attribute
    {
        public ImageAttribute(params string[] keys)
        {
            Keys = keys;
        }

        public string[] Keys { get; set; }
    }
}

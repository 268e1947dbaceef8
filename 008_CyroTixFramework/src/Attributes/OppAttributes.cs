/*
 * Marker attributes: OppAttributes carries a list of string keys given to its params constructor,
 * and the other five attributes carry no data.
 */
using System;

namespace CyroTix.Framework.Attributes
{
    public class OppAttributes : Attribute
    {
        /// <summary>
        /// Called with no arguments, params gives Keys an empty array, not null.
        /// </summary>
        public OppAttributes(params string[] keys)
        {
            Keys = keys;
        }

        public string[] Keys { get; set; }
    }

    public class OppObjectAttribute : Attribute
    {
    }

    public class OppCatalogAttribute : Attribute
    {
    }

    public class OppTransAttribute : Attribute
    {
    }

    public class OppUTransAttribute : Attribute
    {
    }

    public class OppOthersAttribute : Attribute
    {
    }



}

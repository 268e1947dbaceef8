/*
 * Attribute that carries a single read-only tooltip text, given when it is constructed.
 */
using System;

namespace CyroTix.Toolkit.Attributes
{
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}

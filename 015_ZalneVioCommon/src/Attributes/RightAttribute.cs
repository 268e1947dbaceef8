/*
 * Attribute that holds a single GlobalRights value, set once by its constructor.
 */
using System;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.Attributes
{
    public class RightAttribute : Attribute
    {
        public GlobalRights Right { get; private set; }

        public RightAttribute(GlobalRights right)
        {
            Right = right;
        }
    }
}

/*
 * Holds one term as an ordered list of string values, where the first value is the default and
 * every later value is an alternative. The constructor that takes values fills all three members
 * in one pass. After that, AllValues, DefaultValue and Alternatives are kept apart and can drift
 * if they are changed separately. Enumeration and Clone both work from these same lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Server.Configuration.Lib.Editors
{
    [Serializable]
    public sealed class TermEntry : IEnumerable<string>, ICloneable
    {
        public readonly List<string> AllValues;
        public string DefaultValue;
        public readonly List<string> Alternatives;

        public TermEntry()
        {
            this.AllValues = [];
            this.Alternatives = [];
        }

        /// <summary>
        /// Splits the input by position. For example, ["a","b","c"] gives DefaultValue "a" and
        /// Alternatives ["b","c"]. Empty input leaves DefaultValue null and both lists empty.
        /// </summary>
        public TermEntry(IEnumerable<string> values)
        {
            this.AllValues = [];
            this.Alternatives = [];
            this.AllValues.AddRange(values);
            if (this.AllValues.Count > 0)
            {
                this.DefaultValue = this.AllValues[0];
            }

            int number = 0;
            foreach (var value in AllValues)
            {
                if (number != 0)
                {
                    this.Alternatives.Add(value);
                }

                number++;
            }
        }

        /// <summary>
        /// The match ignores case and uses the current culture's rules.
        /// </summary>
        public bool IsInList(string termValue)
        {
            return this.AllValues.Any(s => termValue.Equals(s, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Reads AllValues[0] rather than DefaultValue, so it still shows the first stored value
        /// after DefaultValue has been reassigned.
        /// </summary>
        public override string ToString()
        {
            return this.AllValues[0];
        }

        public IEnumerator<string> GetEnumerator()
        {
            return (this.AllValues as IEnumerable<string>).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Copies both lists into the clone's own lists, so adding to or removing from one entry
        /// does not affect the other.
        /// </summary>
        public object Clone()
        {
            TermEntry clone = new TermEntry();
            List<string> all = [..this.AllValues];
            List<string> another = [..this.Alternatives];
            clone.AllValues.AddRange(all);
            clone.Alternatives.AddRange(another);
            clone.DefaultValue = this.DefaultValue;
            return clone;
        }
    }
}

/*
 * Carries one or more parent defnos, together with a single trans defno, as a restriction option
 * that ToString describes. Parent defnos 3 and 4 with trans defno 7 read "ParentOption: 3; 4-7".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Option.Impl
{
    [Serializable]
    public sealed class ParentOption : IRestrictionOption
    {
        public ParentOption(int parentDefno, int transDefno) : this(new[] { parentDefno }, transDefno)
        {
        }

        public ParentOption(IEnumerable<int> parentDefnos, int transDefno)
        {
            TransDefno = transDefno;
            // A null sequence leaves ParentDefnos null, while TransDefno is still set.
            if (parentDefnos != null) 
                ParentDefnos = parentDefnos.ToArray();
        }

        public int[] ParentDefnos { get; }

        public int TransDefno { get; }

        public override bool Equals(object obj)
        {
            var option = obj as ParentOption;

            if (option != null && option.ParentDefnos == ParentDefnos && option.TransDefno == TransDefno)
                return true;

            return false;
        }

        public override int GetHashCode() => ParentDefnos.GetHashCode() ^ TransDefno.GetHashCode();

        public override string ToString()
        {
            string ids = string.Join("; ", ParentDefnos);
            return $"ParentOption: {ids}-{TransDefno}";
        }

        public string Description => ToString();
    }
}

/*
 * Builds one ErbRange per range in the view's base ERB definition and finds fields by range name
 * and field id. A missing base view or range list leaves Ranges empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.DefLib.Access.View
{
    public class ErbView
    {
        public ErbView(DefView defView)
        {
            DefView = defView;
            ErbViewBase = defView.DefViewBase.ErbView;
            Ranges = new List<ErbRange>();
            if (ErbViewBase != null && ErbViewBase.Ranges != null)
            {
                foreach (var erbRange in ErbViewBase.Ranges)
                {
                    // ReSharper disable once ComplexConditionExpression
                    Ranges.Add(new ErbRange(this, erbRange));
                }
            }
        }

        public DefView DefView { get; }

        public Core.View.ErbView ErbViewBase { get; }

        public List<ErbRange> Ranges { get; }

        public ErbRange RangeByName(string name)
        {
            // A null or empty name picks the first unnamed range, else the first range. Other
            // names match ordinally and ignore case, so "sales" finds "Sales". No match gives
            // null, which FieldByFid passes on.
            if (string.IsNullOrEmpty(name)) return Ranges.FirstOrDefault(r => string.IsNullOrEmpty(r.Name)) ?? Ranges.FirstOrDefault();

            return Ranges.FirstOrDefault(r => string.Compare(name, r.Name, System.StringComparison.OrdinalIgnoreCase) == 0);
        }

        public Erb.ErbField FieldByFid(string rangeName, int fid)
        {
            var rng = RangeByName(rangeName);
            return rng?.FieldByFid(fid);
        }
    }
}

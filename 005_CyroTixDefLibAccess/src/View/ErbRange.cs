/*
 * Wraps one range of an ErbView as a list of access-level ErbField objects that can be found by
 * field id. The constructor turns each base field into an ErbField that points back to this range.
 * When no base range is given, it first builds a default range from fields of the view's DefDb.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.View
{
    using Core.View;
    using Erb;
    using ErbField = Erb.ErbField;
    using ErbField_Base = Core.View.ErbField;

    public class ErbRange
    {
        private Dictionary<int, ErbField> _fieldsFid;

        public ErbRange(ErbView erbView, Core.View.Erb.ErbRange erbRangeBase)
        {
            ErbView = erbView;
            ErbRangeBase = erbRangeBase;
            Fields = new List<ErbField>();
            // The default takes the object-category id and description, then the trans id and
            // description, leaving out any the DefDb lacks. ErbRangeBase was already set to null
            // above, so Name then returns "".
            if (null == erbRangeBase)
            {
                erbRangeBase = new Core.View.Erb.ErbRange() { Fields = new List<ErbField_Base>() };
                var f = erbView.DefView.DefDb.FieldsFId(FKenns.ObjCatId);
                if (null != f)
                    erbRangeBase.Fields.Add(new ErbField_Base(f.BaseField));
                f = erbView.DefView.DefDb.FieldsFId(FKenns.ObjCatDescr);
                if (null != f)
                    erbRangeBase.Fields.Add(new ErbField_Base(f.BaseField));
                f = erbView.DefView.DefDb.FieldsFId(FKenns.TransId);
                if (null != f)
                    erbRangeBase.Fields.Add(new ErbField_Base(f.BaseField));
                f = erbView.DefView.DefDb.FieldsFId(FKenns.TransDescr);
                if (null != f)
                    erbRangeBase.Fields.Add(new ErbField_Base(f.BaseField));
            }

            if (null == erbRangeBase.Fields) return;

            foreach (var field in erbRangeBase.Fields)
            {
                Fields.Add(new ErbField(this, field));
            }
        }

        public ErbView ErbView { get; }

        public Core.View.Erb.ErbRange ErbRangeBase { get; }

        public List<ErbField> Fields { get; }

        public string Name => ErbRangeBase?.Name ?? "";

        public ErbField FieldByFid(int fid)
        {
            // Built once from Fields on the first call, so fields added later are not found. Two
            // fields with the same FId make Add throw.
            if (null == _fieldsFid)
            {
                _fieldsFid = new Dictionary<int, ErbField>();
                // ReSharper disable once ComplexConditionExpression
                foreach (var field in Fields)
                {
                    _fieldsFid.Add(field.FId, field);
                }
            }

            return _fieldsFid.TryGetValue(fid, out var ret) ? ret : null;
        }
    }
}

/*
 * Holds a list of ranges, each with its own fields, and walks them in three ways. WireUp attaches
 * database field definitions, and ForEachField calls back for every field with its position
 * indices. Copy builds a new view with each range copied.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Core.Db;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CadView
    {
        public List<CadViewRange> Ranges { get; set; }

        /// <summary>
        /// Looks each field up by FId in defDb and sets its DbField only on a hit, so a field with
        /// no match keeps whatever DbField it had. Every path shown returns true.
        /// </summary>
        internal bool WireUp(DefDb defDb, bool designerMode)
        {
            if (Ranges != null)
            {
                foreach (CadViewRange range in Ranges)
                {
                    if (range.CadFields != null)
                    {
                        foreach (CadField cadField in range.CadFields)
                        {
                            DefLib.Core.Db.Field defDbField = defDb.FieldsFId(cadField.FId);
                            if (defDbField != null)
                            {
                                cadField.DbField = defDbField;
                            }
                        }
                    }
                }
            }

            return true;
        }

        public delegate void ForEachFieldDelegate(CadField field, int tab, int range, int fKenn, int pos);

        public void ForEachField(ForEachFieldDelegate deleg)
        {
            // tab stays 0 for every callback.
            int tab = 0;
            if (Ranges != null)
            {
                // iRange advances only for ranges whose CadFields list is non-null. With ranges
                // [no fields, two fields], the second range's fields arrive as range 0 at
                // positions 0 and 1.
                int iRange = 0;
                foreach (CadViewRange rng in Ranges)
                {
                    if (rng.CadFields != null)
                    {

                        int iFld = 0;
                        foreach (CadField fld in rng.CadFields)
                        {
                            deleg.Invoke(fld, tab, iRange, fld.FId, iFld);
                            iFld++;
                        }
                        iRange++;
                    }
                }
            }
        }

        public CadView Copy()
        {
            CadView cadView = new CadView();
            // A null Ranges stays null in the copy rather than becoming an empty list.
            if (Ranges != null)
            {
                cadView.Ranges = new List<CadViewRange>();
                foreach (CadViewRange range in Ranges)
                {
                    cadView.Ranges.Add(range.Copy());
                }
            }
            return cadView;
        }
    }
}

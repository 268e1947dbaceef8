/*
 * Holds a list of field ranges for a view whose ViewType is ErbView. WireUp links each field to
 * its definition, looked up by FId in a DefDb. ForEachField visits every field with its range
 * index and position, and Copy clones the list range by range.
 */
namespace CyroTix.DefLib.Core.View
{
    using System.Collections.Generic;

    using CyroTix.DefLib.Core.Db;
    using CyroTix.DefLib.Core.Enum;
    using CyroTix.DefLib.Core.Interfaces;
    using CyroTix.DefLib.Core.View.Erb;
    using CyroTix.Framework.Serialization;

    [LanronoSerializable]
    public class ErbView : IView
    {
        public ErbView()
        {
        }

        public List<ErbRange> Ranges { get; set; }

        /// <summary>
        /// A field whose FId finds no match keeps its current DbField. A null range list, or a
        /// range with null Fields, is skipped, and the method returns true whatever it finds.
        /// </summary>
        internal bool WireUp(DefDb defDb, bool designerMode)
        {
            if (this.Ranges != null)
            {
                foreach (var range in this.Ranges)
                {
                    if (range.Fields != null)
                    {
                        foreach (var field in range.Fields)
                        {
                            var defField = defDb.FieldsFId(field.FId);
                            if (defField != null)
                            {
                                field.DbField = defField;
                            }
                        }
                    }
                }
            }

            return true;
        }

        public delegate void ForEachFieldDelegate(ErbField field, int tab, int range, int fKenn, int pos);
        public void ForEachField(ForEachFieldDelegate deleg)
        {
            var tab = 0;

            if (this.Ranges == null)
            {
                return;
            }

            // Counts only ranges that have a Fields list. With ranges A (two fields), B (null) and
            // C (one field), the calls get range 0 pos 0, range 0 pos 1, then range 1 pos 0 for C.
            // tab stays 0 and fKenn is the field's FId.
            var range = 0;
            foreach (var itemrange in this.Ranges)
            {
                if (itemrange.Fields != null)
                {
                    var pos = 0;
                    foreach (var field in itemrange.Fields)
                    {
                        deleg(
                            field,
                            tab,
                            range,
                            field.FId,
                            pos);
                        pos++;
                    }
                    range++;
                }
            }
        }

        public ErbView Copy()
        {
            var ret = new ErbView();
            // A null range list stays null in the copy.
            if (this.Ranges == null)
            {
                return ret;
            }

            ret.Ranges = new List<ErbRange>();
            foreach (var range in this.Ranges)
            {
                ret.Ranges.Add(range.Copy());
            }

            return ret;
        }

        public ViewType ViewType => ViewType.ErbView;
    }
}

/*
 * Wraps one table, by number and display name, as a selectable source item exposing Name and
 * Nummer.
 */
using cyrotix.server.configuration.lib.Sources;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core.Db;
using CyroTix.MultiLang;
using DefDb = CyroTix.DefLib.Access.Db.DefDb;

namespace CyroTix.Server.Configuration.Lib.Sources {
    public sealed class TableItem : SourceItemAdapter {
        public readonly int Nummer;
        public readonly DefDb Table;


        public TableItem(MultiLangString name, int tblno, FieldTags tags) {
            // Tags is never null after this constructor: a null tags object or a null Tags array
            // both become an empty array.
            Tags = (tags == null ? new FieldTag[0] : tags.Tags) ?? new FieldTag[0];
            // An empty name becomes "Table 5" for tblno 5; otherwise the number is appended, e.g.
            // "Orders (5)".
            Name = name.IsEmpty() ? new MultiLangString("Table " + tblno, false) : name.Concat(" (" + tblno + ")");
            Nummer = tblno;
        }

        /// <summary>
        /// Only this constructor sets Table, which the tag and field filters of the list classes
        /// read; Tags stays null here.
        /// </summary>
        public TableItem(DefDb table) {
            Name = table.Name.Concat(" (" + table.TableNo + ")");
            Nummer = table.TableNo;
            Table = table;
        }

        /// <summary>
        /// Each access creates a new item numbered 0.
        /// </summary>
        public static TableItem Empty {
            get { return new TableItem(MultiLangString.Empty, 0, null); }
        }

        public MultiLangString Name { get; set; }

        public FieldTag[] Tags { get; set; }

        #region Overrides of ObjectSourceItem

        public override object Value(string prop) {
            switch (prop) {
                case "Name":
                    return Name;
                case "Nummer":
                    return Nummer;
            }
            return null;
        }

        public override string ToString() {
            // Only a positive number is appended; the Empty item, numbered 0, shows just its name.
            if (Nummer > 0) {
                return string.Format("{0} ({1})", Name, Nummer);
            }

            return (string)Name;
        }
        #endregion
    }
}

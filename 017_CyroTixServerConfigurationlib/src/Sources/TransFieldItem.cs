/*
 * Holds one transaction field's name and numeric id for use in selection lists.
 */
using cyrotix.server.configuration.lib.Sources;
namespace CyroTix.Server.Configuration.Lib.Sources {
    public sealed class TransFieldItem : SourceItemAdapter {
        public readonly string Name;
        public readonly int FId;

        public TransFieldItem(string name, int fId) {
            Name = name;
            FId = fId;
        }

        /// <summary>
        /// A new blank item with id 0 on each access.
        /// </summary>
        public static TransFieldItem Empty {
            get { return new TransFieldItem("", 0); }
        }

        #region Overrides of ObjectSourceItem
        /// <summary>
        /// Property names match case-sensitively; any other name returns null.
        /// </summary>
        public override object Value(string prop) {
            switch (prop) {
                case "FId":
                    return FId;
                case "Name":
                    return Name;
            }
            return null;
        }
        #endregion
    }
}

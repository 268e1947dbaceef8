/*
 * Pairs a display name with a number so it can act as a source item. Value exposes the name or the
 * number by property name for generic sorting, and ToString builds the label that is shown.
 */
using cyrotix.server.configuration.lib.Sources;

namespace CyroTix.Server.Configuration.Lib.Sources
{
    public sealed class FidItem : SourceItemAdapter
    {
        public readonly string Name;
        public readonly int Nummer;

        public FidItem(string name, int fId)
        {
            this.Name = name;
            this.Nummer = fId;
        }

        public static FidItem Empty => new FidItem(string.Empty, 0);

        /// <summary>
        /// Returns null for any property name other than "Name" or "Nummer".
        /// </summary>
        public override object Value(string prop)
        {
            switch (prop)
            {
                case "Name":
                {
                    return Name;
                }
                case "Nummer":
                {
                    return Nummer;
                }
                default:
                    return null;
            }
        }

        public override string ToString()
        {
            // For example, Name "Foo" with Nummer 7 gives "Foo   (7)". A Nummer of 0 gives just
            // "Foo".
            return this.Nummer == 0 ? Name : Name + "   " + "(" + this.Nummer + ")";
        }
    }
}

/*
 * Adapts a language item to the name-keyed Value lookup, exposing its language and description.
 */
using CyroTix.MultiLang;

namespace cyrotix.server.configuration.lib.Sources
{
    public sealed class LangSource : SourceItemAdapter
    {
        private readonly LanguageSourceItem _item;

        public LangSource(LanguageSourceItem item)
        {
            _item = item;
        }

        public override object Value(string prop)
        {
            switch (prop)
            {
                case "Lang":
                    return _item.Lang;
                case "Description":
                    return _item.Description;
            }

            // Any other name, null included, returns this text rather than null or an exception.
            return "unknown property";
        }
    }
}

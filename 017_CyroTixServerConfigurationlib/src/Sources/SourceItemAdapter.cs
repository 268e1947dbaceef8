/*
 * Base for items whose properties are read by name through Value.
 */
namespace cyrotix.server.configuration.lib.Sources
{
    public abstract class SourceItemAdapter
    {
        public abstract object Value(string prop);
    }
}

/*
 * Collects echoed text in order; ToString returns everything appended so far without separators.
 */
using CyroTix.Toolkit.Util;
using System.Text;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    public class RubyXmlProcessApi
    {
        private readonly StringBuilder _sb = new StringBuilder();

        public void Echo(string content)
        {
            _sb.Append(content);
        }

        public override string ToString()
        {
            return _sb.ToString();
        }

    }
}

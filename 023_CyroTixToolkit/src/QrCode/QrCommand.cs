/*
 * Holds a command name and its arguments, which ToString writes as "name=arg1;arg2". Backslashes
 * and semicolons inside an argument are escaped, so new QrCommand("open", "a;b") gives
 * "open=a\;b", and Parse splits the text back into its parts.
 */
using System.Linq;

namespace CyroTix.Toolkit.QrCode
{
    public sealed class QrCommand
    {
        public QrCommand(string command, params string[] arguments)
        {
            Command = command;
            Arguments = arguments;
        }

        public string Command { get; set; }

        public string[] Arguments { get; set; }

        public override string ToString()
        {
            return Command + "=" + string.Join(";", Arguments.Select(x => x.Replace(@"\", @"\\").Replace(";", @"\;")));
        }

        public static QrCommand Parse(string cmd)
        {
            string cmdName = cmd.Split(new[] { '=' }, 2)[0];
            // The input must contain '='. For "abc", cmdName is the whole string, so Substring(4,
            // -1) throws ArgumentOutOfRangeException.
            string arguments = cmd.Substring(cmdName.Length + 1, cmd.Length - cmdName.Length - 1);
            string[] parts = CommonString.SplitWithEscape(arguments, ';', '\\');
            return new QrCommand(cmdName,
                parts.Select(x => x.Replace(@"\\", @"\").Replace("\\;", ";")).ToArray());
        }
    }
}

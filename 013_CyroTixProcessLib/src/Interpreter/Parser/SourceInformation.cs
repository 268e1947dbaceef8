using CyroTix.Process.Lib.Interpreter.Blocks;

namespace CyroTix.Process.Lib.Interpreter.Parser
{
    /// <summary>
    /// This class is used to store source information.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{BlockSource}")]
	public class SourceInformation : IBlockProperty
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="SourceInformation" /> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
		public SourceInformation (string source, int start, int end)
        {
            // Start and End are character offsets into Source, End exclusive; Length is End minus
            // Start, so Start 4 and End 10 give a six-character BlockSource.
            Source = source;
            Start = start;
            // Nothing checks the range here, so BlockSource throws if Start or End falls outside
            // Source or End is less than Start.
            End = end;
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public string Source { get; private set; }
        /// <summary>
        /// Gets the block source.
        /// </summary>
        /// <value>
        /// The block source.
        /// </value>
        public string BlockSource { get { return Source.Substring(Start, Length); } }
        /// <summary>
        /// Gets the start.
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public int Start { get; private set; }
        /// <summary>
        /// Gets the end.
        /// </summary>
        /// <value>
        /// The end.
        /// </value>
        public int End { get; private set; }
        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public int Length { get { return End - Start; } }
    }
}

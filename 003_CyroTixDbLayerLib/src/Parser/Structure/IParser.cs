namespace CyroTix.DbLayer.Lib.Parser.Structure
{
    /// <summary>
    /// Zusammenfassung für Parser.
    /// </summary>
    public interface IParser
    {
        /// <summary>
        /// ermittelt die Struktur
        /// </summary>
        Node Structure { get; }

        /// <summary>
        /// parst den SQL-Code
        /// </summary>
        void Parse();

        /// <summary>
        /// zu parsender SQL Text
        /// </summary>
        /// <param name="sql"></param>
        void Init(string sql);
    }
}

namespace CyroTix.DbLayer.Lib.Parser
{
    /// <summary>
    /// Enumeration, welcher Typ ein Knoten im Strukturbaum haben kann
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// ist ein Token (Endknoten)
        /// </summary>
        Token,
        /// <summary>
        /// ist ein Ausdruck (interner Knoten)
        /// </summary>
        Expression
    }
		
}

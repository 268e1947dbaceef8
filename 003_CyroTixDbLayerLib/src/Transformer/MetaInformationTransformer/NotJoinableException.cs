namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System;

    /// <summary>
    /// Thrown by the join functions when two tables cannot be joined (no join constraint between them).
    /// </summary>
    [Serializable]
    public class NotJoinableException : MetaInformationException
    {
        public NotJoinableException(int leftTblNr, int rightTblNr)
            : base("The tables " + leftTblNr + " and " + rightTblNr + " cannot be joined!!!")
        {
            LeftTableNr = leftTblNr;
            RightTableNr = rightTblNr;
        }

        /// <summary>
        /// Table number of the left join table.
        /// </summary>
        public int LeftTableNr { get; private set; }

        /// <summary>
        /// Table number of the right join table.
        /// </summary>
        public int RightTableNr { get; private set; }
    }
}

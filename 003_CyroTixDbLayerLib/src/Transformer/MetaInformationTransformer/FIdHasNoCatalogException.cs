namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The f id in no catalog exception.
    /// </summary>
    [Serializable]
    public class FIdHasNoCatalogException : MetaInformationException
    {
        /// <summary>
        /// The _def tbl.
        /// </summary>
        private readonly int _defTbl;

        /// <summary>
        /// The _f id.
        /// </summary>
        private readonly int _fId;

        /// <summary>
        /// Initializes a new instance of the <see cref="FIdHasNoCatalogException"/> class. 
        /// Constructor
        /// </summary>
        public FIdHasNoCatalogException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FIdHasNoCatalogException"/> class. 
        /// Constructor
        /// </summary>
        /// <param name="defTbl">
        /// The def tbl.
        /// </param>
        /// <param name="fId">
        /// The f id.
        /// </param>
        public FIdHasNoCatalogException(int defTbl, int fId)
            : base()
        {
            // The table number is shown in parentheses in Message.
            this._defTbl = defTbl;
            this._fId = fId;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="FIdHasNoCatalogException"/> class. 
        ///   Constructor
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        public FIdHasNoCatalogException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Uses the same "f"/"d" key pair as ColumnNotExistsException. Both keys must match
            // GetObjectData below.
            this._fId = (int)info.GetValue("f", typeof(int));
            this._defTbl = (int)info.GetValue("d", typeof(int));
        }

        /// <summary>
        /// The get object data.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Field values first, then base state. Both are needed for a round trip.
            info.AddValue("f", this._fId);
            info.AddValue("d", this._defTbl);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Gets the f id.
        /// </summary>
        public int FId
        {
            get
            {
                return this._fId;
            }
        }

        /// <summary>
        /// Gets the table no.
        /// </summary>
        public int TableNo
        {
            get
            {
                return this._defTbl;
            }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public override string Message
        {
            get
            {
                // Computed on each read. When the parameterless constructor was used, both numbers
                // are 0.
                return "The FId " + this._fId + " is not assigned to any Catalog (" + this._defTbl + ")";
            }
        }
    }
}

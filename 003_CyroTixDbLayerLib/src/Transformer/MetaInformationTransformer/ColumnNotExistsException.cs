namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The column not exists exception.
    /// </summary>
    [Serializable]
    public class ColumnNotExistsException : MetaInformationException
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
        /// Initializes a new instance of the <see cref="ColumnNotExistsException"/> class. 
        /// Constructor
        /// </summary>
        public ColumnNotExistsException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnNotExistsException"/> class. 
        /// Constructor
        /// </summary>
        /// <param name="defTblNo">
        /// The def tbl no.
        /// </param>
        /// <param name="fId">
        /// The f id.
        /// </param>
        public ColumnNotExistsException(int defTblNo, int fId)
            : base()
        {
            // Both numbers feed the Message text and survive serialization.
            this._defTbl = defTblNo;
            this._fId = fId;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="ColumnNotExistsException"/> class. 
        ///   Constructor
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        public ColumnNotExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The keys "f" and "d" must match those written in GetObjectData. Renaming either side
            // breaks deserializing earlier payloads.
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
            // The custom fields are added before the base data. The base call still has to run so
            // the standard exception state is kept.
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
                // Built on each read from the stored numbers. Any message passed to a base
                // constructor is ignored.
                return "The FId " + this._fId + " does not exist in the def-file " + this._defTbl;
            }
        }
    }
}

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The def not exists exception.
    /// </summary>
    [Serializable]
    public class DefNotExistsException : MetaInformationException, ISerializable
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="DefNotExistsException"/> class. 
        ///   Constructor
        /// </summary>
        /// <param name="tblNr">
        /// The tbl nr.
        /// </param>
        public DefNotExistsException(int tblNr)
        {
            // No message is passed to the base; Message is computed from this number instead.
            this.DefTableNr = tblNr;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DefNotExistsException"/> class. 
        ///   Constructor
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        public DefNotExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads key "d", which must stay in step with GetObjectData.
            this.DefTableNr = (int)info.GetValue("d", typeof(int));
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
            // The base call must follow so the inherited exception state is serialized too.
            info.AddValue("d", this.DefTableNr);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Gets or sets the def table nr.
        /// </summary>
        public int DefTableNr { get; set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public override string Message
        {
            get
            {
                // Overrides the base message entirely, using only the table number.
                return "The def-file " + this.DefTableNr + " does not exist!!!";
            }
        }
    }
}

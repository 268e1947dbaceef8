namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The function argument exception.
    /// </summary>
    [Serializable]
    public class FunctionArgumentException : MetaInformationException
    {
        /// <summary>
        /// The message.
        /// </summary>
        private readonly string _message;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionArgumentException"/> class. 
        /// Constructor
        /// </summary>
        public FunctionArgumentException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionArgumentException"/> class. 
        /// Constructor
        /// </summary>
        /// <param name="functionName">
        /// The function name.
        /// </param>
        /// <param name="minArgsCount">
        /// The min args count.
        /// </param>
        public FunctionArgumentException(string functionName, int minArgsCount)
            : base()
        {
            // The text is fixed at construction time. Message returns it unchanged and never falls
            // back to the base text, so with the parameterless constructor Message is null.
            this._message = "The " + functionName + "-function must have at least " + minArgsCount
                            + " arguments";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionArgumentException"/> class. 
        /// Constructor
        /// </summary>
        /// <param name="functionName">
        /// The function name.
        /// </param>
        public FunctionArgumentException(string functionName)
            : base()
        {
            // Used when the count is wrong but no single minimum applies.
            this._message = "The count of arguments for the function " + functionName
                            + " isn't correct! Please check the arguments!";
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="FunctionArgumentException"/> class. 
        ///   Constructor
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        public FunctionArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Key "m" must match GetObjectData. A null message round-trips as null.
            this._message = (string)info.GetValue("m", typeof(string));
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
            // The stored text goes in before the base exception state.
            info.AddValue("m", this._message);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public override string Message
        {
            get
            {
                return this._message;
            }
        }
    }
}

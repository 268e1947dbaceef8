using System;

namespace CyroTix.Toolkit.Exceptions
{
    public class BrickExecutionException : Exception
    {
        /// <summary>
        /// The message and inner exception are both taken from e, which may be null.
        /// </summary>
        public BrickExecutionException(Exception? e, string ident, int brickId) : base(e?.Message, e)
        {
            BrickException = e;
            FunctionIdentifier = ident;
            BrickId = brickId;
        }

        public string FunctionIdentifier { get; set; }
        public Exception? BrickException { get; set; }
        public int BrickId { get; set; }
    }
}

/*
 * Sealed serializable FunctionAdapter subclass. Its only state is LambdaParentID, a Guid that
 * stays Guid.Empty until a caller assigns it.
 */
using System;
using ZalroNor.V72.Attributes;
using ZalroNor.V72.Design.Sys;
using ZalroNor.V72.General;
using CyroTix.Process.Lib.Language.Payload;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionLambdaPlaceHolder : FunctionAdapter
    {
        /// <summary>
        /// ID of the parent lambda expression
        /// </summary>
        public Guid LambdaParentID { get; set; }
        public FunctionLambdaPlaceHolder() : base() { }
    }
}

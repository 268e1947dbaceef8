/*
 * Exposes payload-creation calls through a shared UnityPayloadFactory instance. That instance
 * forwards each call to its base class's Factory and hands the base a PayloadDummyFactory whose
 * methods do nothing.
 */
using CyroTix.Framework.Unity;
using CyroTix.Process.Lib.Language.Payload;

namespace CyroTix.Process.Lib.Language.Payload
{
    /// <summary>
    /// Every method is empty, so calls through it create nothing.
    /// </summary>
    public class PayloadDummyFactory : IPayloadFactory
    {
        public void CreateForEachComment(FunctionAdapter target, string comment)
        {

        }

        public void CreateLetPlaceHolderComment(FunctionAdapter target, int index, string comment)
        {

        }

        public void CreateLambdaPlaceHolder(FunctionAdapter target, int argumentIndex, int lambdaParameter, string comment)
        {

        }
    }

    public class UnityPayloadFactory : UnityBasedFactory<IPayloadFactory>, IPayloadFactory
    {
        /// <summary>
        /// The dummy goes to the base constructor, whose Factory property serves all three
        /// forwarding methods below.
        /// </summary>
        public UnityPayloadFactory() : base(new PayloadDummyFactory()) { }

        /// <summary>
        /// Single shared instance, created when the type is first initialized.
        /// </summary>
        public static readonly UnityPayloadFactory Instance = new UnityPayloadFactory();

        public void CreateForEachComment(FunctionAdapter target, string comment)
        {
            Factory.CreateForEachComment(target, comment);
        }

        public void CreateLetPlaceHolderComment(FunctionAdapter target, int index, string comment)
        {
            Factory.CreateLetPlaceHolderComment(target, index, comment);
        }

        public void CreateLambdaPlaceHolder(FunctionAdapter target, int argumentIndex, int lambdaParameter, string comment)
        {
            Factory.CreateLambdaPlaceHolder(target, argumentIndex, lambdaParameter, comment);
        }
    }
}

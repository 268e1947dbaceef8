/*
 * Attaches comment text to function adapters: a for-each comment, or placeholders for a let index
 * or for a lambda parameter of an argument.
 */
namespace CyroTix.Process.Lib.Language.Payload
{
    public interface IPayloadFactory
    {
        void CreateForEachComment(FunctionAdapter target, string comment);

        void CreateLetPlaceHolderComment(FunctionAdapter target, int index, string comment);

        void CreateLambdaPlaceHolder(FunctionAdapter target, int argumentIndex, int lambdaParameter, string comment);
    }
}

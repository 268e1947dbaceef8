/*
 * Turns a call source into one expression tree, given an environment parameter and the argument
 * expressions.
 */
using System.Linq.Expressions;

namespace ZalroNor.Compiler
{
    public interface IExpressionCompiler
    {
        Expression Compile(ICallSource source, ParameterExpression env, Expression[] parameter);
    }
}

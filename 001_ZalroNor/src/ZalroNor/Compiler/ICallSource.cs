namespace ZalroNor.Compiler
{
    /// <summary>
    /// The place a compiled call comes from (the calling block or script); IExpressionCompiler
    /// implementations receive it with the call they turn into an expression tree.
    /// </summary>
    public interface ICallSource
    {
    }
}

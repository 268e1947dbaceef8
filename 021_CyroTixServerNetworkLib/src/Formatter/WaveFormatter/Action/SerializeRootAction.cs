/*
 * Queued action for the top-level object of a graph: checks its type when it is created and, when
 * run, writes it through the context's WriteHead.
 */
namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Action
{
  internal sealed class SerializeRootAction : ISerializeAction
  {
    internal SerializeRootAction(object graph)
    {
      TargetObject = graph;
      FormatterUtil.CheckUnsupportedTypes(TargetObject);
    }

    public object TargetObject { get; }

    public void Execute(FormatterContext context)
    {
      context.WriteHead(TargetObject);
    }
  }
}

using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Action
{
  // when all attributes are deserialized the callback has to be called
  internal sealed class DeserializeCallbackAction : ISerializeAction
  {
    /// <summary>
    /// Queued so the callback runs after all fields are filled.
    /// </summary>
    internal DeserializeCallbackAction(IDeserializationCallback obj)
    {
      TargetObjet = obj;
    }

    private IDeserializationCallback TargetObjet { get; }

    public void Execute(FormatterContext context)
    {
      // The action instance itself is passed as the sender.
      TargetObjet.OnDeserialization(this);
    }
  }
}

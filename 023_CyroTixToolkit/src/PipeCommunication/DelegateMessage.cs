namespace CyroTix.Toolkit.PipeCommunication
{
    /// <summary>
    /// Handles a message received by the <see cref="PipeServer"/>; the handler fills the reply.
    /// </summary>
    public delegate void DelegateMessage(string message, PipeReply reply);
}

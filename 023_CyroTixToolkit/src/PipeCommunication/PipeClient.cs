using System.IO.Pipes;
using System.Text;
using CyroTix.Framework.Logging;


namespace CyroTix.Toolkit.PipeCommunication
{
    public class PipeClient
    {
        /// <summary>
        /// Returns the server's reply, or "" when no connection is made within timeOut
        /// milliseconds.
        /// </summary>
        public string Send(string pipeName, string message, int timeOut = 1000)
        {
            try
            {
                NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                pipeClient.Connect(timeOut);

                LogWrapper.Write("[PipeClient.Send] Pipe connection established", LogCategories.Debug);

                var request = Encoding.UTF8.GetBytes(message);
                pipeClient.Write(request, 0, request.Length);

                // Only one read of up to 4096 bytes is done, so a longer reply comes back cut off.
                request = new byte[4096];
                int read = pipeClient.Read(request, 0, 4096);

                string answer = Encoding.UTF8.GetString(request, 0, read);

                pipeClient.Close();
                pipeClient.Dispose();

                return (answer);
            }
            catch (System.TimeoutException ex)
            {
                LogWrapper.LogException(ex, "PipeClient.Send");
            }
            return ("");
        }
    }
}

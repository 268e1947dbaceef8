/*
 * Sends one UTF-8 message to a named pipe on the local machine and returns the server's whole
 * reply as a string. If no connection is made in time, it logs the timeout and returns an empty
 * string.
 */
using System.IO;
using System.IO.Pipes;
using System.Text;
using CyroTix.Framework.Logging;


namespace CyroTix.Toolkit.PipeCommunication
{
    public class PipeClient
    {
        public string Send(string pipeName, string message, int timeOut = 1000)
        {
            try
            {
                NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                // Throws TimeoutException when no server accepts within timeOut milliseconds
                // (default 1000); the catch below turns that into an empty result.
                pipeClient.Connect(timeOut);

                LogWrapper.Write("[PipeClient.Send] Pipe connection established", LogCategories.Debug);

                var request = Encoding.UTF8.GetBytes(message);
                pipeClient.Write(request, 0, request.Length);

                // The reply is read in chunks of up to 4096 bytes until the server ends the stream.
                request = new byte[4096];
                var reply = new MemoryStream();
                int read;
                // Read returns 0 only once the server closes its end, so the loop ends after
                // PipeServer's callback closes its stream.
                while ((read = pipeClient.Read(request, 0, 4096)) > 0)
                    reply.Write(request, 0, read);

                string answer = Encoding.UTF8.GetString(reply.ToArray());

                pipeClient.Close();
                pipeClient.Dispose();

                return (answer);
            }
            catch (System.TimeoutException ex)
            {
                LogWrapper.LogException(ex, "PipeClient.Send");
            }
            // Only TimeoutException is caught; any other exception reaches the caller instead of
            // producing this empty string.
            return ("");
        }
    }
}

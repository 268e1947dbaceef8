/*
 * Holds a client's numeric id and name as a serializable value whose equality and hash code rest
 * on the id alone, so two instances with the same id but different names compare equal and share a
 * hash bucket.
 */
namespace CyroTix.Server.VfmApi.Lib.Client
{
    using System;

    [Serializable]
    public sealed class ClientContext
    {
        /// <summary>
        /// Default constructor for javascript serialization
        /// </summary>
        public ClientContext()
        {
        }

        public ClientContext(int clientId, string clientName)
        {
            this.ClientId = clientId;
            this.ClientName = clientName;
        }

        public int ClientId { get; set; }

        public string ClientName { get; set; }

        public override bool Equals(object obj)
        {
            // Anything that is not a ClientContext, null included, is unequal; the name never
            // takes part.
            ClientContext client = obj as ClientContext;
            if (client != null)
            {
                return this.ClientId.Equals(client.ClientId);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.ClientId.GetHashCode();
        }
    }
}

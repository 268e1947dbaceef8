/*
 * Bundles a group's string id and name with the numeric ids of its clients; the array is stored by
 * reference, so later changes to the caller's array show through.
 */
namespace CyroTix.Server.VfmApi.Lib.Client
{
    public class ClientGroupContext
    {
        public ClientGroupContext(string id, string name, int[] clientIds)
        {
            this.Id = id;
            this.Name = name;
            this.ClientIds = clientIds;
        }

        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int[] ClientIds
        {
            get;
            set;
        }
    }
}

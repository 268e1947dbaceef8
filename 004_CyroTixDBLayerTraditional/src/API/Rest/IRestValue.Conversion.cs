/*
 * Makes each IRestValue implementer render itself as XML or JSON text.
 */
namespace CyroTix.DBLayer.Traditional.API.Rest
{
    public partial interface IRestValue
    {
        string ToXml();
        string ToJson();
    }
}

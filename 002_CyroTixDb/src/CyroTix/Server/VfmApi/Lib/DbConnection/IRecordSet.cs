/*
 * Record set contract letting the pool set the executed command text.
 */
namespace CyroTix.Server.VfmApi.Lib.DbConnection
{
    public interface IRecordSet
    {
        string CommandText { get; set; }
    }
}

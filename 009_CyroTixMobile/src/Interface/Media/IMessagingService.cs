/*
 * Declares handling of the log file: checking that it exists, resetting it, and sending an archive
 * by email.
 */
using System.Threading.Tasks;

namespace CyroTix.Mobile.Interface.Media
{
    public interface IMessagingService
    {
        Task<bool> SendLogArchiveToEmail();

        Task<bool> ResetLogs();

        bool CheckLogFileExistence();
    }
}

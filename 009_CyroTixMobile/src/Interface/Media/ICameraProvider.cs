/*
 * Asynchronous camera capture of a photo or a video, each returned as FileInformation.
 */
using System.Threading.Tasks;
using CyroTix.Mobile.Model.Media;

namespace CyroTix.Mobile.Interface.Media
{
    public interface ICameraProvider
    {
        Task<FileInformation> TakePictureAsync();
        Task<FileInformation> TakeVideoAsync();
    }
}

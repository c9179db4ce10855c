using System.IO;
using System.Threading.Tasks;

namespace RenleZa.Nucleo.Implementaciones
{
    /// <summary>
    /// Gets an image as a stream, either from the gallery or from the camera.
    /// </summary>
    public interface IImagePickerService
    {
        /// <summary>
        /// Picks an image from gallery
        /// </summary>
        Task<Stream> PickImageAsync();

        /// <summary>
        /// Shoot an image, with the camera
        /// </summary>
        Task<Stream> PickPhotoAsync();
    }
}

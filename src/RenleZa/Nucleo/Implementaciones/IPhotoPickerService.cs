/*
 * Contract for picking a photo, which is returned as a MAUI FileResult.
 */
using RenleZa.Nucleo.Elementos;
using System.Threading.Tasks;

namespace RenleZa.Nucleo.Implementaciones
{
    public interface IPhotoPickerService
    {
        Task<Microsoft.Maui.Storage.FileResult> PickPhotoAsync();
    }
}

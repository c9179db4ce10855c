/*
 * Each read of Instance resolves IImagePickerService anew from the running MAUI app; a missing app
 * or registration throws InvalidOperationException.
 */
using System;

namespace RenleZa.Nucleo.Implementaciones
{
    public class ImagePickerService
    {
        public static IImagePickerService Instance => Application.Current?.Handler?.MauiContext?.Services.GetService<IImagePickerService>()
            ?? throw new InvalidOperationException("IImagePickerService service is not registered or cannot be resolved.");
    }
}

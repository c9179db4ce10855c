namespace RenleZa.Nucleo.Implementaciones
{
    /// <summary>
    /// Carpetas de la aplicación para plataformas sin almacenamiento externo propio: dentro de la
    /// carpeta de datos de la aplicación.
    /// </summary>
    public class UtilidadesPlataformasComun : IUtilidadesPlataformas
    {
        public string ObtenerPathDescargas()
        {
            string path = Path.Combine(FileSystem.AppDataDirectory, "Download");
            Directory.CreateDirectory(path);
            return path;
        }

        public string ObtenerPathPublico()
        {
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            return FileSystem.AppDataDirectory;
        }
    }
}

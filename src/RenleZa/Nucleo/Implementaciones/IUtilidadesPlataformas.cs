namespace RenleZa.Nucleo.Implementaciones
{
   /// <summary>
   /// Folder paths that each platform supplies.
   /// </summary>
   public interface IUtilidadesPlataformas
       {
           /// <summary>
           /// Devuelve la carpeta de descargas
           /// </summary>
           string ObtenerPathDescargas();

            /// <summary>
            /// Devuelve la carpeta publica de descargas
            /// </summary>
            string ObtenerPathPublico();
       }
}

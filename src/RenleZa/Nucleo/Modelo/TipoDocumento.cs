namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa un tipo de documento en RENROTIX.
    /// </summary>
    public class TipoDocumento
    {
        /// <summary>
        /// Id del tipo de documento en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del tipo de documento
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Nombre recursivo del tipo de documento
        /// </summary>
        public string NombreRecursivo { get; set; }

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Propiedad que indica si se trata de un objeto que está en la base de datos de la app (por tanto es local) o si no esta.
        /// False si no está en la bbdd.
        /// </summary>
        public bool EnLocal
        {
            // Depends only on IdApp. This type has no PendienteSinc, so local here only means
            // stored in the app database.
            get
            {
                return IdApp != null;
            }
        }

    }
}

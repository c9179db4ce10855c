namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa un tipo de hora en RENROTIX.
    /// </summary>
    public class TipoHora
    {
        /// <summary>
        /// Id del tipo de hora en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del tipo de hora
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Descripción del tipo de hora
        /// </summary>
        public string Descripcion { get; set; }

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
            // Depends only on IdApp. There is no PendienteSinc here either, so local only means
            // present in the app database.
            get
            {
                return IdApp != null;
            }
        }
    }
}

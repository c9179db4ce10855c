namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa una zona en RENROTIX.
    /// </summary>
    public class Zona
    {
        /// <summary>
        /// Id de la zona en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Nombre de la zona
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Nombre identificada de la zona
        /// </summary>
        public string NombreIdentificador { get; set; }

        /// <summary>
        /// Referencia de la zona
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Id del espacio al que está asociada la zona en el servidor
        /// </summary>
        public long? IdEspacio { get; set; }

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// Al subir al servidor, este campo siempre es nulo porque siempre se crea una nueva zona.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Propiedad que indica si se trata de un objeto que está en la base de datos de la app (por tanto es local) o si no esta.
        /// False si no está en la bbdd.
        /// </summary>
        public bool EnLocal
        {
            // Depends only on IdApp. Instances built by the constructors below stay non-local
            // until IdApp is assigned.
            get
            {
                return IdApp != null;
            }
        }

        /// <summary>
        /// Leaves IdEspacio null, so the zone is linked to no space until it is set. SQLite-net
        /// needs this parameterless constructor.
        /// </summary>
        public Zona() { }

        /// <summary>
        /// Constructor por id y nombre
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nombre"></param>
        public Zona(long? id, string nombre)
        {
            // Fills only Id and Nombre. Referencia, NombreIdentificador and IdEspacio stay null.
            Id = id;
            Nombre = nombre;
        }

        /// <summary>
        /// Constructor por id, nombre y referencia
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nombre"></param>
        /// <param name="referencia"></param>
        public Zona(long? id, string nombre, string referencia)
        {
            // Same as the previous constructor, with Referencia added.
            Id = id;
            Nombre = nombre;
            Referencia = referencia;
        }
    }
}

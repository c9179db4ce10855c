namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa un espacio en RENROTIX.
    /// </summary>
    public class Espacio
    {
        /// <summary>
        /// Id del espacio en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Id del espacio padre en el servidor
        /// </summary>
        public long? IdPadre { get; set; }

        /// <summary>
        /// Nombre del espacio
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Nombre identificador del espacio
        /// </summary>
        public string NombreIdentificador { get; set; }

        /// <summary>
        /// Referencia en el espacio
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Dirección del espacio
        /// </summary>
        public string Direccion { get; set; }

        /// <summary>
        /// Coordenada X del espacio
        /// </summary>
        public double? CoordenadaX { get; set; } = null;

        /// <summary>
        /// Coordenada Y del espacio
        /// </summary>
        public double? CoordenadaY { get; set; } = null;

        /// <summary>
        /// Id imagen del espacio en el servidor
        /// </summary>
        public long? IdImagen { get; set; }

        /// <summary>
        /// Indica si el espacio tiene hijos
        /// </summary>
        public bool TieneHijos { get; set; } = false;

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// Al subir al servidor, este campo siempre es nulo porque siempre se crea un nuevo espacio.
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
        /// A parameterless constructor is kept alongside the others because SQLite-net and other
        /// reflection-based creation need it. It leaves the ids and coordinates null and TieneHijos
        /// false.
        /// </summary>
        public Espacio() { }

        /// <summary>
        /// Constructor por id y nombre
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nombre"></param>
        public Espacio(long? id, string nombre)
        {
            // Sets only Id and Nombre. Referencia, IdPadre and IdImagen stay null, and IdApp stays
            // null, so EnLocal is false.
            Id = id;
            Nombre = nombre;
        }

        /// <summary>
        /// Constructor por id, nombre y referencia
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nombre"></param>
        /// <param name="referencia"></param>
        public Espacio(long? id, string nombre, string referencia)
        {
            // Same as the previous constructor, with Referencia added.
            Id = id;
            Nombre = nombre;
            Referencia = referencia;
        }
    }
}

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa una familia en RENROTIX.
    /// </summary>
    public class Familia
    {
        /// <summary>
        /// Id de la familia en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Nombre de la familia
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Nombre recursivo de la familia
        /// </summary>
        private string _NombreRecursivo;
        public string NombreRecursivo
        {
            get
            {
                // Reads fall back to Nombre while no recursive name is set. For example, Nombre
                // "Bombas" with no recursive name returns "Bombas". Only null triggers the
                // fallback; an empty string is returned as is.
                return _NombreRecursivo != null ? _NombreRecursivo : Nombre;
            }
            set
            {
                // Setting null restores the fallback. Code that reads this property and writes it
                // back stores the fallback as an explicit value, so it stops following later
                // changes to Nombre.
                _NombreRecursivo = value;
            }
        }

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// Al subir al servidor, este campo siempre es nulo porque siempre se crea una nueva familia.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Propiedad que indica si se trata de un objeto que está en la base de datos de la app (por tanto es local) o si no esta.
        /// False si no está en la bbdd.
        /// </summary>
        public bool EnLocal
        {
            get
            {
                return IdApp != null;
            }
        }

        public Familia() { }


        /// <summary>
        /// Constructor por id, nombre y nombre recursivo
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nombre"></param>
        /// <param name="nombreRecursivo"></param>
        public Familia(long? id, string nombre, string nombreRecursivo)
        {
            Id = id;
            Nombre = nombre;
            NombreRecursivo = nombreRecursivo;
        }
    }
}

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa un documento en RENROTIX.
    /// </summary>
    public class Documento
    {
        /// <summary>
        /// Id del documento en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del documento
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Referencia del documento
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Extensión del documento
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// Descripción del documento
        /// </summary>
        public string Descripcion { get; set; }

        /// <summary>
        /// Path en el servidor de Windows del documento
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Id del tipo de documento del documento en el servidor
        /// </summary>
        public long? IdTipoDocumento { get; set; }

        /// <summary>
        /// Nombre del tipo de documento del documento
        /// </summary>
        public string NombreTipoDocumento { get; set; }

        /// <summary>
        /// Nombre recursivo del tipo de documento del documento
        /// </summary>
        public string NombreRecursivoTipoDocumento { get; set; }

        /// <summary>
        /// Indica si el documento esta o no pendiente de subir al servidor
        /// </summary>
        public bool PendienteSinc { get; set; } = false;

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// Al subir al servidor, este campo siempre es nulo porque siempre se crea un nuevo documento.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Propiedad que indica si se trata de un objeto que está en la base de datos de la app (por tanto es local) o si no esta.
        /// False si no está en la bbdd.
        /// </summary>
        public bool EnLocal
        {
            // Computed from IdApp alone and never stored. A document counts as local once it has
            // an app-side id, whatever the value of PendienteSinc.
            get
            {
                return IdApp != null;
            }
        }

    }

    /// <summary>
    /// Modelo que representa un documento en RENROTIX con el contenido del mismo.
    /// </summary>
    public class Documento<T> : Documento
    {
        /// <summary>
        /// Contenido del documento.
        /// </summary>
        public T Contenido { get; set; }

        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public Documento() { }

        /// <summary>
        /// Constructor a partir de otro Documento
        /// </summary>
        /// <param name="documento"></param>
        public Documento(Documento documento)
        {
            // Copies every base field, IdApp included, so the copy has the same EnLocal and
            // PendienteSinc as the source. A null documento throws NullReferenceException here.
            this.IdApp = documento.IdApp;
            this.Id = documento.Id;
            this.Nombre = documento.Nombre;
            this.Referencia = documento.Referencia;
            this.Extension = documento.Extension;
            this.Descripcion = documento.Descripcion;
            this.Path = documento.Path;
            this.IdTipoDocumento = documento.IdTipoDocumento;
            this.NombreTipoDocumento = documento.NombreTipoDocumento;
            this.NombreRecursivoTipoDocumento = documento.NombreRecursivoTipoDocumento;
            // A field added to Documento must also be copied here, or every copy will leave it at
            // its default. Contenido is not copied and stays at default(T).
            this.PendienteSinc = documento.PendienteSinc;
        }

        /// <summary>
        /// The base fields come from documento through the copy constructor. Only Contenido comes
        /// from the second argument.
        /// </summary>
        public Documento(Documento documento, T contenido) : this(documento)
        {
           Contenido = contenido;
        }

    }
}

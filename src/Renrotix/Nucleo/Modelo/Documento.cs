/*
 * Describes a document's metadata, plus a generic variant that also carries the document's loaded
 * content. Documento<T> copies every metadata property from an existing Documento, so a plain
 * record can be wrapped with content of any type without losing its IdApp or its PendienteSinc
 * flag.
 */
namespace Renrotix.Nucleo.Modelo
{
    public class Documento
    {
        public long? Id { get; set; }
        public string Nombre { get; set; }
        public string Referencia { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string Path { get; set; }
        public long? IdTipoDocumento { get; set; }
        public string NombreTipoDocumento { get; set; }
        public string NombreRecursivoTipoDocumento { get; set; }
        public bool PendienteSinc { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }
    }


    public class Documento<T> : Documento
    {
		public T Contenido { get; set; }

		// Dejar sin parámetros por problema en JSON
		public Documento() { }

		/// <summary>
		/// Each base property is copied one by one, so a property added to Documento must also be
		/// added here or it is lost when wrapping. EnLocal needs no copy because it is computed
		/// from IdApp.
		/// </summary>
		public Documento(Documento documento)
        {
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
            this.PendienteSinc = documento.PendienteSinc;
        }

        /// <summary>
        /// Chains to the copying constructor first, then sets Contenido.
        /// </summary>
        public Documento(Documento documento, T contenido) : this(documento)
        {
            this.Contenido = contenido;
        }
    }

}

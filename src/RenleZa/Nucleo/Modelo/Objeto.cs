using RenleZa.Nucleo.Modelo.Atributos.Enumerado;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using System.Collections.Generic;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa un objeto en RENROTIX.
    /// </summary>
    public class Objeto
    {
        /// <summary>
        /// Id del objeto en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Referencia del objeto en el servidor
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Nombre del objeto
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Nombre identificador del objeto
        /// </summary>
        public string NombreIdentificador { get; set; }

        /// <summary>
        /// Id de la familia en el servidor
        /// </summary>
        public long? IdFamilia { get; set; }

        /// <summary>
        /// Nombre de la familia
        /// </summary>
        public string NombreFamilia { get; set; }

        /// <summary>
        /// Nombre recursivo de la familia
        /// </summary>
        public string NombreRecursivoFamilia { get; set; }

        /// <summary>
        /// Id de la clasificación funcional en el servidor
        /// </summary>
        public long? IdClasificacionFuncional { get; set; }

        /// <summary>
        /// Nombre de la clasificación funcional
        /// </summary>
        public string NombreClasificacionFuncional { get; set; }

        /// <summary>
        /// Nombre recursivo de la clasificación funcional
        /// </summary>
        public string NombreRecursivoClasificacionFuncional { get; set; }

        /// <summary>
        /// Id del espacio en el servidor
        /// </summary>
        public long? IdEspacio { get; set; }

        /// <summary>
        /// Nombre identificador del espacio
        /// </summary>
        public string NombreIdentificadorEspacio { get; set; }

        /// <summary>
        /// Id de la zona en el servidor
        /// </summary>
        public long? IdZona { get; set; }

        /// <summary>
        /// Nombre identificador de la zona
        /// </summary>
        public string NombreIdentificadorZona { get; set; }

        /// <summary>
        /// Nombre del catálogo del objeto
        /// </summary>
        public string NombreCatalogo { get; set; }

        /// <summary>
        /// Indica si el objeto esta o no pendiente de subir al servidor
        /// </summary>
        public bool PendienteSinc { get; set; } = false;

        /// <summary>
        /// DEPRECIDADO. Validado o no del objeto.
        /// </summary>
        public bool? Validado { get; set; }

        /// <summary>
        /// Ruta de la imagen principal al guardarla en el serivor
        /// </summary>
        public string Imagen { get; set; }

        /// <summary>
        /// Lista de los documentos del objeto
        /// </summary>
        public List<Documento> Documentos { get; set; }

        /// <summary>
        /// Lista de atributos libres del objeto
        /// </summary>
        public List<AtributoLibre> AtributosLibres { get; set; }

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// Al subir al servidor, este campo siempre es nulo porque siempre se crea un nuevo objeto.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Propiedad que indica si se trata de un objeto que está en la base de datos de la app (por tanto es local) o si no esta.
        /// False si no está en la bbdd.
        /// </summary>
        public bool EnLocal
        {
            // Depends only on IdApp. Neither PendienteSinc nor Id affects it.
            get
            {
                return IdApp != null;
            }
        }

        /// <summary>
        /// Nullable, so it has three states: null, false and true. New instances start at false,
        /// but values filled from deserialized or stored data can be null, so code that tests it
        /// must handle null as well as false.
        /// </summary>
        public bool? EliminarDeServidor { get; set; } = false;

        /// <summary>
        /// Documentos and AtributosLibres stay null, not empty, so callers must check them before
        /// iterating. SQLite-net and other reflection-based creation need this parameterless
        /// constructor.
        /// </summary>
        public Objeto() { }

        /// <summary>
        /// Constructor por id y nombre
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nombre"></param>
        public Objeto(long? id, string nombre)
        {
            // Fills only Id and Nombre. The family, classification, space and zone fields and both
            // lists stay null. IdApp also stays null, so EnLocal is false.
            Id = id;
            Nombre = nombre;
        }

        /// <summary>
        /// Constructor por id, nombre y referencia
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nombre"></param>
        /// <param name="referencia"></param>
        public Objeto(long? id, string nombre, string referencia)
        {
            // Same as the previous constructor, with Referencia added.
            Id = id;
            Nombre = nombre;
            Referencia = referencia;
        }

        /// <summary>
        /// Estado y datos de inventario del objeto, tal como los envía el servidor
        /// </summary>
        public long? IdEstado { get; set; }
        public string NombreEstado { get; set; }

        public DateTime? FechaAlta { get; set; }
        public DateTime? FechaRecepcion { get; set; }
        public DateTime? FechaInstalacion { get; set; }

        public string CaracteristicasTecnicas { get; set; }
        public string Ubicacion { get; set; }

        public string Marca { get; set; }
        public string Modelo { get; set; }
        public string NumeroSerie { get; set; }
        public string Observaciones { get; set; }
        public long? Unidades { get; set; }
        public double? CosteUnitario { get; set; }
        public double? AmortizacionAcumulada { get; set; }
        public double? ValorNetoContable { get; set; }
        public string Moneda { get; set; }

    }
}

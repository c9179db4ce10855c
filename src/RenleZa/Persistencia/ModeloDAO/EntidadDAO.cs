/*
 * Maps an entity name and timestamp to a row of the entidad table, and maps that row back to the
 * Entidad model.
 */
using RenleZa.Nucleo.Modelo;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    [Table(NOMBRE_TABLA)]
    public class EntidadDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "entidad";

        public const String COLUMNA_ID = "id";
        public const String COLUMNA_NOMBRE = "nombre";
        public const String COLUMNA_TIMESTAMP = "timestamp";
        public const String COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        public const String INDICE_ID = "indice_entidad_id";

        /// <summary>
        /// The unique index named INDICE_ID is placed on Nombre, so the name is what keeps rows
        /// distinct; there is no Id property.
        /// </summary>
        [Column(COLUMNA_NOMBRE), Indexed(INDICE_ID, 1, Unique = true)]
        public String Nombre { get; set; }

        [Column(COLUMNA_TIMESTAMP)]
        public DateTime Timestamp { get; set; }

        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }

        public EntidadDAO() : base()
        {
        }

        /// <summary>
        /// Builds a row from a bare name and date; IdApp is left null and PendienteSinc false.
        /// </summary>
        public static EntidadDAO Parse(String entidad, DateTime fecha)
        {
            String nombre = entidad;
            DateTime timestamp = fecha;

            return new EntidadDAO() { Nombre = nombre, Timestamp = timestamp };
        }

        /// <summary>
        /// Returns the stored IdApp and PendienteSinc along with the name and timestamp.
        /// </summary>
        public Entidad ToObject()
        {
            long? idApp = IdApp;
            String nombre = Nombre;
            DateTime timestamp = Timestamp;
            bool pendienteSinc = PendienteSinc;

            return new Entidad() { IdApp = idApp, Nombre = nombre, Timestamp = timestamp, PendienteSinc = pendienteSinc };
        }
    }
}

/*
 * Converts an OT task between the OTTarea model and a row of ot_tarea. A row holds the reading
 * value and its limits, an entered value, completion state, observations and order. Four related
 * objects are stored only as ids: TipoDato, ValorTipoDato, TipoDatoSencillo and TareaRealizacion.
 * Parse takes each id from the nested object, and ToObject fetches each object back through its
 * own BaseDatos class. Writing keeps nothing of those objects but their ids, and reading can cost
 * up to four extra lookups per row.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
	[Table(NOMBRE_TABLA)]
	public class OTTareaDAO : BaseModeloIdDAO
	{
        public const string NOMBRE_TABLA = "ot_tarea";
		public const string COLUMNA_ID = "id";
		public const string COLUMNA_ID_OT = "id_ot";
		public const string COLUMNA_NOMBRE = "nombre";
		public const string COLUMNA_VALOR_LECTURA = "valor_lectura";
		public const string COLUMNA_UNIDAD_MEDIDA = "unidad_medida";
		public const string COLUMNA_VALOR_LECTURA_MAXIMO = "valor_lectura_maximo";
		public const string COLUMNA_VALOR_LECTURA_MINIMO = "valor_lectura_minimo";
		public const string COLUMNA_VALOR = "valor";
		public const string COLUMNA_ID_VALOR_ENUMERADO = "id_valor_enumerado";
		public const string COLUMNA_ID_TIPO_DATO_ENUMERADO = "id_tipo_dato_enumerado";
		public const string COLUMNA_ID_TIPO_DATO_SENCILLO = "id_tipo_dato_sencillo";
		public const string COLUMNA_REALIZADA = "realizada";
		public const string COLUMNA_ID_TAREA_REALIZACION = "id_tarea_realizacion";
		public const string COLUMNA_ELEMENTO = "elemento";
		public const string COLUMNA_REQUIERE_LECTURA = "requiere_lectura";
		public const string COLUMNA_OBSERVACIONES = "observacioens";
		public const string COLUMNA_ORDEN = "orden";
		public const string COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        public const string INDICE_ID = "indice_ot_tarea_id";

        /// <summary>
        /// Unique index on the server id. SQLite still allows several rows whose Id is NULL.
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

		[Column(COLUMNA_ID_OT)]
        public long? IdOT { get; set; }

		[Column(COLUMNA_NOMBRE)]
        public string? Nombre { get; set; }

		[Column(COLUMNA_VALOR_LECTURA)]
		public double? ValorLectura { get; set; }

		[Column(COLUMNA_UNIDAD_MEDIDA)]
        public string? UnidadMedida { get; set; }

		[Column(COLUMNA_VALOR_LECTURA_MAXIMO)]
		public double? ValorLecturaMaximo { get; set; }

		[Column(COLUMNA_VALOR_LECTURA_MINIMO)]
		public double? ValorLecturaMinimo { get; set; }

		[Column(COLUMNA_VALOR)]
        public string? Valor { get; set; }

		[Column(COLUMNA_ID_VALOR_ENUMERADO)]
		public long? IdValorEnumerado { get; set; }

		[Column(COLUMNA_ID_TIPO_DATO_ENUMERADO)]
		public long? IdTipoDatoEnumerado { get; set; }

		[Column(COLUMNA_ID_TIPO_DATO_SENCILLO)]
		public long? IdTipoDatoSencillo { get; set; }

		/// <summary>
		/// Realizada, RequiereLectura and PendienteSinc are non-nullable bools, so an unset value
		/// is stored as false rather than NULL.
		/// </summary>
		[Column(COLUMNA_REALIZADA)]
		public bool Realizada { get; set; }

		[Column(COLUMNA_ID_TAREA_REALIZACION)]
		public long? IdTareaRealizacion { get; set; }

		[Column(COLUMNA_ELEMENTO)]
        public string? Elemento { get; set; }

		[Column(COLUMNA_REQUIERE_LECTURA)]
		public bool RequiereLectura { get; set; }

		[Column(COLUMNA_OBSERVACIONES)]
        public string? Observaciones { get; set; }

		[Column(COLUMNA_ORDEN)]
		public int? Orden { get; set; }

		[Column(COLUMNA_PENDIENTE_SINC)]
		public bool PendienteSinc { get; set; }

		/// <summary>
		/// sqlite-net needs this parameterless constructor to create instances when it reads rows.
		/// </summary>
		public OTTareaDAO()
		{
		}

		public static OTTareaDAO Parse(OTTarea otTarea)
		{
            // The helper is constructed on every call, though it is used only when the task has no
            // IdApp.
            BaseDatosOTTarea baseDatos = new();

            // IdApp falls back to BaseDatosOTTarea.ObtenerIdApp for the task's Id only when
            // otTarea.IdApp is null. The four nested objects are reduced to their Id through
            // null-conditional access, so a missing object becomes a NULL column rather than an
            // exception.
            return new OTTareaDAO
            {
                IdApp = otTarea.IdApp ?? baseDatos.ObtenerIdApp(otTarea.Id),
                Id = otTarea.Id,
                IdOT = otTarea.IdOT,
                Nombre = otTarea.Nombre,
                ValorLectura = otTarea.ValorLectura,
                UnidadMedida = otTarea.UnidadMedida,
                ValorLecturaMaximo = otTarea.ValorLecturaMaximo,
                ValorLecturaMinimo = otTarea.ValorLecturaMinimo,
                Valor = otTarea.Valor,
                IdTipoDatoEnumerado = otTarea.TipoDato?.Id,
                IdValorEnumerado = otTarea.ValorTipoDato?.Id,
                IdTipoDatoSencillo = otTarea.TipoDatoSencillo?.Id,
                Realizada = otTarea.Realizada,
                IdTareaRealizacion = otTarea.TareaRealizacion?.Id,
                Elemento = otTarea.Elemento,
                RequiereLectura = otTarea.RequiereLectura,
                Observaciones = otTarea.Observaciones,
                Orden = otTarea.Orden,
                PendienteSinc = otTarea.PendienteSinc
            };
        }

        public OTTarea ToObject()
        {
            // All four helpers are created up front for every conversion, whether or not any id
            // column is set.
            BaseDatosTareaRealizacion baseDatosTareaRealizacion = new();
            BaseDatosValorTipoDato baseDatosValorTipoDato = new();
            BaseDatosTipoDato baseDatosTipoDato = new();
            BaseDatosTipoDatoSencillo baseDatosTipoDatoSencillo = new();

            // Each of ValorTipoDato, TipoDato, TipoDatoSencillo and TareaRealizacion is fetched
            // with Obtener only when its id column is non-null, and is null otherwise. For
            // example, a row with IdValorEnumerado set and the other three ids NULL makes exactly
            // one lookup. Here the ids are passed to Obtener as long?.
            return new OTTarea
            {
                IdApp = IdApp,
                Id = Id,
                IdOT = IdOT,
                Nombre = Nombre,
                ValorLectura = ValorLectura,
                UnidadMedida = UnidadMedida,
                ValorLecturaMaximo = ValorLecturaMaximo,
                ValorLecturaMinimo = ValorLecturaMinimo,
                Valor = Valor,
                ValorTipoDato = IdValorEnumerado != null ? baseDatosValorTipoDato.Obtener(IdValorEnumerado) : null,
                TipoDato = IdTipoDatoEnumerado != null ? baseDatosTipoDato.Obtener(IdTipoDatoEnumerado) : null,
                TipoDatoSencillo = IdTipoDatoSencillo != null ? baseDatosTipoDatoSencillo.Obtener(IdTipoDatoSencillo) : null,
                Realizada = Realizada,
                TareaRealizacion = IdTareaRealizacion != null ? baseDatosTareaRealizacion.Obtener(IdTareaRealizacion) : null,
                Elemento = Elemento,
                RequiereLectura = RequiereLectura,
                Observaciones = Observaciones,
                Orden = Orden,
                PendienteSinc = PendienteSinc
            };
        }
    }
}

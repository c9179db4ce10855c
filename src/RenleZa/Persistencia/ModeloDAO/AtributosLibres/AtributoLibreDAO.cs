/*
 * Maps a free attribute between the AtributoLibre model and a row of the atributo_libre SQLite
 * table. Parse copies each model field into a new row object and reuses a stored IdApp through
 * BaseDatosAtributoLibre when the model has none. ToObject copies the row back and also loads the
 * enumerated values for its IdTipoDato through BaseDatosValorEnumeradoAtributoLibre. Because of
 * this, both directions can run a database query rather than only copying values in memory.
 */
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.AtributosLibres;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using SQLite;
using System.Text.Json;

namespace RenleZa.Persistencia.ModeloDAO.AtributosLibres
{
    /// <summary>
    /// The Table attribute binds the class to the table named in NOMBRE_TABLA, and each Column
    /// attribute below binds a property to the matching COLUMNA_ constant, so changing a constant
    /// changes the stored column name.
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class AtributoLibreDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "atributo_libre";

        public const String COLUMNA_ID = "id";
        public const String COLUMNA_ORDEN_ATRIBUTO = "orden_atributo";
        public const String COLUMNA_ETIQUETA = "etiqueta";
        public const String COLUMNA_NOMBRE_SOLAPA = "nombre_solapa";
        public const String COLUMNA_ORDEN_SOLAPA = "orden_solapa";
        public const String COLUMNA_REFERENCIA_SOLAPA = "referencia_solapa";
        public const String COLUMNA_NOMBRE_AGRUPACION = "nombre_agrupacion";
        public const String COLUMNA_ORDEN_AGRUPACION = "orden_agrupacion";
        public const String COLUMNA_ID_TIPO_DATO_SENCILLO = "id_tipo_dato_sencillo";
        public const String COLUMNA_ID_TIPO_DATO = "id_tipo_dato";
        public const String COLUMNA_LONGITUD_MAXIMA = "longitud_maxima";
        public const String COLUMNA_OBLIGATORIO = "obligatorio";
        public const String COLUMNA_VALOR_DEFECTO = "valor_defecto";
        public const String COLUMNA_VALOR = "valor";
        public const String COLUMNA_ID_REGISTRO = "id_registro";
        public const String COLUMNA_NOMBRE_ENTIDAD = "nombre_entidad";
        public const String COLUMNA_ORDEN = "orden";
        public const String COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        /// <summary>
        /// Name of the unique index on the id column; SQLite rejects a second row with the same
        /// non-null Id but allows several rows whose Id is null.
        /// </summary>
        public const String INDICE_ID = "indice_atributo_libre_id";

        /// <summary>
        /// Id is separate from the inherited IdApp, which is the auto-incremented primary key; Id
        /// gets its own unique index.
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        [Column(COLUMNA_ORDEN_ATRIBUTO)]
        public long? OrdenAtributo { get; set; }

        [Column(COLUMNA_ETIQUETA)]
        public String? Etiqueta { get; set; }

        [Column(COLUMNA_NOMBRE_SOLAPA)]
        public String? NombreSolapa { get; set; }

        [Column(COLUMNA_ORDEN_SOLAPA)]
        public long? OrdenSolapa { get; set; }

        [Column(COLUMNA_REFERENCIA_SOLAPA)]
        public string? ReferenciaSolapa { get; set; }

        [Column(COLUMNA_NOMBRE_AGRUPACION)]
        public String? NombreAgrupacion { get; set; }

        [Column(COLUMNA_ORDEN_AGRUPACION)]
        public long? OrdenAgrupacion { get; set; }

        [Column(COLUMNA_ID_TIPO_DATO_SENCILLO)]
        public long? IdTipoDatoSencillo { get; set; }

        [Column(COLUMNA_ID_TIPO_DATO)]
        public long? IdTipoDato { get; set; }

        [Column(COLUMNA_LONGITUD_MAXIMA)]
        public int? LongitudMaxima { get; set; }

        /// <summary>
        /// Obligatorio and PendienteSinc are plain bools, so a row always stores true or false for
        /// them, never null.
        /// </summary>
        [Column(COLUMNA_OBLIGATORIO)]
        public bool Obligatorio { get; set; }

        [Column(COLUMNA_VALOR_DEFECTO)]
        public String? ValorDefecto { get; set; }

        [Column(COLUMNA_VALOR)]
        public string? Valor { get; set; }

        [Column(COLUMNA_ID_REGISTRO)]
        public long? IdRegistro { get; set; }

        [Column(COLUMNA_NOMBRE_ENTIDAD)]
        public String? NombreEntidad { get; set; }

        [Column(COLUMNA_ORDEN)]
        public long? Orden { get; set; }

        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }

        public AtributoLibreDAO() : base()
        {
        }

        /// <summary>
        /// Builds a row from the model field by field; IdApp is the only field that may come from
        /// somewhere other than the model.
        /// </summary>
        public static AtributoLibreDAO Parse(AtributoLibre atributoLibre)
        {
            // The database helper is created on every call, even when the lookup on the next line
            // is skipped.
            BaseDatosAtributoLibre baseDatosAtributoLibre = new();
            // Looks up the stored IdApp only when the model lacks one: a model with IdApp 7 keeps
            // 7, while one with IdApp null and Id 42 gets whatever ObtenerIdApp(42) returns.
            long? idApp = atributoLibre.IdApp ?? baseDatosAtributoLibre.ObtenerIdApp(atributoLibre.Id);
            long? id = atributoLibre.Id;
            long? ordenAtributo = atributoLibre.OrdenAtributo;
            String? etiqueta = atributoLibre.Etiqueta;
            String? nombreSolapa = atributoLibre.NombreSolapa;
            long? ordenSolapa = atributoLibre.OrdenSolapa;
            String? referenciaSolapa = atributoLibre.ReferenciaSolapa;
            String? nombreAgrupacion = atributoLibre.NombreAgrupacion;
            long? ordenAgrupacion = atributoLibre.OrdenAgrupacion;
            long? idTipoDatoSencillo = atributoLibre.IdTipoDatoSencillo;
            long? idTipoDato = atributoLibre.IdTipoDato;
            int? longitudMaxima = atributoLibre.LongitudMaxima;
            bool obligatorio = atributoLibre.Obligatorio;
            String? valorDefecto = atributoLibre.ValorDefecto;
            String? valor = atributoLibre.Valor;
            long? idRegistro = atributoLibre.IdRegistro;
            String? nombreEntidad = atributoLibre.NombreEntidad;
            long? orden = atributoLibre.Orden;
            bool pendienteSinc = atributoLibre.PendienteSinc;

            // The initializer sets IdApp together with the other columns; ListaValoresEnumerado is
            // not carried into the row, since the table has no column for it.
            return new AtributoLibreDAO() { IdApp = idApp, Id = id, OrdenAtributo = ordenAtributo, Etiqueta = etiqueta,
                NombreSolapa = nombreSolapa, OrdenSolapa = ordenSolapa, ReferenciaSolapa = referenciaSolapa,
                NombreAgrupacion = nombreAgrupacion, OrdenAgrupacion = ordenAgrupacion, IdTipoDatoSencillo = idTipoDatoSencillo,
                IdTipoDato = idTipoDato, LongitudMaxima = longitudMaxima, Obligatorio = obligatorio,  ValorDefecto = valorDefecto,
                Valor = valor, IdRegistro = idRegistro, NombreEntidad = nombreEntidad, Orden = orden, PendienteSinc = pendienteSinc };
        }

        /// <summary>
        /// Rebuilds the model from the row and adds the enumerated values, which the row does not
        /// store itself.
        /// </summary>
        public AtributoLibre ToObject()
        {
            BaseDatosValorEnumeradoAtributoLibre baseDatosValorEnumeradoAtributoLibre = new();

            long? idApp = IdApp;
            long? id = Id;
            long? ordenAtributo = OrdenAtributo;
            String? etiqueta = Etiqueta;
            String? nombreSolapa = NombreSolapa;
            long? ordenSolapa = OrdenSolapa;
            String? referenciaSolapa = ReferenciaSolapa;
            String? nombreAgrupacion = NombreAgrupacion;
            long? ordenAgrupacion = OrdenAgrupacion;
            long? idTipoDatoSencillo = IdTipoDatoSencillo;
            long? idTipoDato = IdTipoDato;
            int? longitudMaxima = LongitudMaxima;
            bool obligatorio = Obligatorio;
            String? valorDefecto = ValorDefecto;
            // The list is fetched by IdTipoDato only when that id is set; a row whose IdTipoDato
            // is null yields a null list, not an empty one, so callers must check for null.
            List<ValorEnumeradoAtributoLibre>? listaValoresEnumerado = IdTipoDato != null ? baseDatosValorEnumeradoAtributoLibre.ObtenerPorIdTipoDato(IdTipoDato.Value) : null;
            string? valor = Valor;
            long? idRegistro = IdRegistro;
            String? nombreEntidad = NombreEntidad;
            long? orden = Orden;
            bool pendienteSinc = PendienteSinc;

            return new AtributoLibre()
            {
                IdApp = idApp,
                Id = id,
                OrdenAtributo = ordenAtributo,
                Etiqueta = etiqueta,
                NombreSolapa = nombreSolapa,
                OrdenSolapa = ordenSolapa,
                ReferenciaSolapa = referenciaSolapa,
                NombreAgrupacion = nombreAgrupacion,
                OrdenAgrupacion = ordenAgrupacion,
                IdTipoDatoSencillo = idTipoDatoSencillo,
                IdTipoDato = idTipoDato,
                LongitudMaxima = longitudMaxima,
                Obligatorio = obligatorio,
                ValorDefecto = valorDefecto,
                ListaValoresEnumerado = listaValoresEnumerado,
                Valor = valor,
                IdRegistro = idRegistro,
                NombreEntidad = nombreEntidad,
                Orden = orden,
                PendienteSinc = pendienteSinc,
            };
        }
    }
}

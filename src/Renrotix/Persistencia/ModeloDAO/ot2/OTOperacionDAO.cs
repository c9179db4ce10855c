/*
 * Persists the operations of an OT as rows of the SQLite table ot_operacion, one row per OT and
 * operation pair. Each row holds a flat copy of space, zone, object, catalogue, family and
 * functional dependency data. Parse copies all 21 properties of an OTOperacion into a new row
 * object, and ToObject copies the same 21 columns back into a new OTOperacion. Property names
 * match one to one on both sides, so no field is renamed. Unlike the material and object rows,
 * this table has no PendienteSinc or EliminarDeServidor columns, and no method here reads or
 * writes the database.
 */
using RenleZa.Nucleo.Modelo.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    /// <summary>
    /// Derives from BaseModeloDAO and has no single id column; a row is identified by id_ot
    /// together with id_operacion.
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class OTOperacionDAO : BaseModeloDAO
    {
        #region Column
        public const string NOMBRE_TABLA = "ot_operacion";
        public const string COLUMNA_ID_OT = "id_ot";
        public const string COLUMNA_ID_OPERACION = "id_operacion";
        public const string COLUMNA_ID_ESPACIO = "id_espacio";
        public const string COLUMNA_NOMBRE_IDENTIFICADOR_ESPACIO = "nombre_identificador_espacio";
        public const string COLUMNA_ID_ZONA = "id_zona";
        public const string COLUMNA_NOMBRE_ZONA = "nombre_zona";
        public const string COLUMNA_NOMBRE_IDENTIFICADOR_ZONA = "nombre_identificador_zona";
        public const string COLUMNA_ID_OBJETO = "id_objeto";
        public const string COLUMNA_NOMBRE_OBJETO = "nombre_objeto";
        public const string COLUMNA_REFERENCIA_OBJETO = "referencia_objeto";
        public const string COLUMNA_NOMBRE_IDENTIFICADOR_OBJETO = "nombre_identificador_objeto";
        public const string COLUMNA_NOMBRE_CATALOGO = "nombre_catalogo";
        public const string COLUMNA_UNIDADES = "unidades";
        public const string COLUMNA_ID_FAMILIA = "id_familia";
        public const string COLUMNA_NOMBRE_FAMILIA = "nombre_familia";
        public const string COLUMNA_ID_FAMILIA_OBJETO = "id_familia_objeto";
        public const string COLUMNA_NOMBRE_FAMILIA_OBJETO = "nombre_familia_objeto";
        public const string COLUMNA_NOMBRE_RECURSIVO_FAMILIA_OBJETO = "nombre_recursivo_familia_objeto";
        public const string COLUMNA_ID_DEPENDENCIA_FUNCIONAL = "id_dependencia_funcional";
        public const string COLUMNA_NOMBRE_DEPENDENCIA_FUNCIONAL = "nombre_dependencia_funcional";
        public const string COLUMNA_NOMBRE_RECURSIVO_DEPENDENCIA_FUNCIONAL = "nombre_recursivo_dependencia_funcional";
        /// <summary>
        /// IdOt and IdOperacion both use this name, which makes them one composite unique index.
        /// </summary>
        public const string INDICE_ID_OT_ID_OPERACION = "indice_ot_operacion_id_ot_id_operacion";
        #endregion Column

        #region Propiedades
        /// <summary>
        /// Leading index column, so lookups by id_ot alone can use the index; NotNull makes an
        /// insert fail when the operation's IdOt is null.
        /// </summary>
        [Column(COLUMNA_ID_OT)]
        [NotNull]
        [Indexed(Name = INDICE_ID_OT_ID_OPERACION, Order = 1, Unique = true)]
        public long? IdOt { get; set; }
        /// <summary>
        /// Second index column, also NotNull. The same operation may appear under several OTs but
        /// only once per OT, so (3, 9) and (4, 9) coexist while a repeated (3, 9) fails on insert.
        /// </summary>
        [Column(COLUMNA_ID_OPERACION)]
        [NotNull]
        [Indexed(Name = INDICE_ID_OT_ID_OPERACION, Order = 2, Unique = true)]
        public long? IdOperacion { get; set; }
        /// <summary>
        /// The space id and its identifier name are separate columns copied as received; nothing
        /// here keeps the name in step when IdEspacio changes.
        /// </summary>
        [Column(COLUMNA_ID_ESPACIO)]
        public long? IdEspacio { get; set; }
        [Column(COLUMNA_NOMBRE_IDENTIFICADOR_ESPACIO)]
        public string NombreIdentificadorEspacio { get; set; }
        /// <summary>
        /// Zone columns are independent of the space columns, and nothing in this class checks that
        /// a zone belongs to the stored space.
        /// </summary>
        [Column(COLUMNA_ID_ZONA)]
        public long? IdZona { get; set; }
        [Column(COLUMNA_NOMBRE_ZONA)]
        public string NombreZona { get; set; }
        [Column(COLUMNA_NOMBRE_IDENTIFICADOR_ZONA)]
        public string NombreIdentificadorZona { get; set; }
        [Column(COLUMNA_ID_OBJETO)]
        public long? IdObjeto { get; set; }
        [Column(COLUMNA_NOMBRE_OBJETO)]
        public string NombreObjeto { get; set; }
        [Column(COLUMNA_REFERENCIA_OBJETO)]
        public string ReferenciaObjeto { get; set; }
        [Column(COLUMNA_NOMBRE_IDENTIFICADOR_OBJETO)]
        public string NombreIdentificadorObjeto { get; set; }
        [Column(COLUMNA_NOMBRE_CATALOGO)]
        public string NombreCatalogo { get; set; }
        /// <summary>
        /// Stored as a nullable integer, so fractional unit counts cannot be held, and a missing
        /// value stays null rather than becoming 0.
        /// </summary>
        [Column(COLUMNA_UNIDADES)]
        public long? Unidades { get; set; }
        /// <summary>
        /// This class keeps two family groups: IdFamilia/NombreFamilia and the FamiliaObjeto
        /// columns, of which only the second has a recursive-name column. Parse and ToObject keep
        /// the groups apart, so filling one never fills the other.
        /// </summary>
        [Column(COLUMNA_ID_FAMILIA)]
        public long? IdFamilia { get; set; }
        [Column(COLUMNA_NOMBRE_FAMILIA)]
        public string NombreFamilia { get; set; }
        [Column(COLUMNA_ID_FAMILIA_OBJETO)]
        public long? IdFamiliaObjeto { get; set; }
        [Column(COLUMNA_NOMBRE_FAMILIA_OBJETO)]
        public string NombreFamiliaObjeto { get; set; }
        [Column(COLUMNA_NOMBRE_RECURSIVO_FAMILIA_OBJETO)]
        public string NombreRecursivoFamiliaObjeto { get; set; }
        /// <summary>
        /// The functional dependency fields keep the same names in OTOperacion, unlike Objeto,
        /// where the equivalent properties are called ClasificacionFuncional.
        /// </summary>
        [Column(COLUMNA_ID_DEPENDENCIA_FUNCIONAL)]
        public long? IdDependenciaFuncional { get; set; }
        [Column(COLUMNA_NOMBRE_DEPENDENCIA_FUNCIONAL)]
        public string NombreDependenciaFuncional { get; set; }
        [Column(COLUMNA_NOMBRE_RECURSIVO_DEPENDENCIA_FUNCIONAL)]
        public string NombreRecursivoDependenciaFuncional { get; set; }
        #endregion Propiedades

        #region Constructores
        public OTOperacionDAO()
        {
        }

        /// <summary>
        /// The parameter has the same name as its type, and reads such as OTOperacion.IdOt bind to
        /// the argument's instance properties. A null argument throws NullReferenceException at the
        /// first read. The locals only feed the initializer, and assigning the properties directly
        /// would give the same row.
        /// </summary>
        public static OTOperacionDAO Parse(OTOperacion OTOperacion)
        {
            long? IdOt = OTOperacion.IdOt;
            long? IdOperacion = OTOperacion.IdOperacion;
            long? IdEspacio = OTOperacion.IdEspacio;
            string NombreIdentificadorEspacio = OTOperacion.NombreIdentificadorEspacio;
            long? IdZona = OTOperacion.IdZona;
            string NombreZona = OTOperacion.NombreZona;
            string NombreIdentificadorZona = OTOperacion.NombreIdentificadorZona;
            long? IdObjeto = OTOperacion.IdObjeto;
            string NombreObjeto = OTOperacion.NombreObjeto;
            string ReferenciaObjeto = OTOperacion.ReferenciaObjeto;
            string NombreIdentificadorObjeto = OTOperacion.NombreIdentificadorObjeto;
            string NombreCatalogo = OTOperacion.NombreCatalogo;
            long? Unidades = OTOperacion.Unidades;
            long? IdFamilia = OTOperacion.IdFamilia;
            string NombreFamilia = OTOperacion.NombreFamilia;
            long? IdFamiliaObjeto = OTOperacion.IdFamiliaObjeto;
            string NombreFamiliaObjeto = OTOperacion.NombreFamiliaObjeto;
            string NombreRecursivoFamiliaObjeto = OTOperacion.NombreRecursivoFamiliaObjeto;
            long? IdDependenciaFuncional = OTOperacion.IdDependenciaFuncional;
            string NombreDependenciaFuncional = OTOperacion.NombreDependenciaFuncional;
            string NombreRecursivoDependenciaFuncional = OTOperacion.NombreRecursivoDependenciaFuncional;
            return new OTOperacionDAO()
            {
                IdOt = IdOt,
                IdOperacion = IdOperacion,
                IdEspacio = IdEspacio,
                NombreIdentificadorEspacio = NombreIdentificadorEspacio,
                IdZona = IdZona,
                NombreZona = NombreZona,
                NombreIdentificadorZona = NombreIdentificadorZona,

                IdObjeto = IdObjeto,
                NombreObjeto = NombreObjeto,
                ReferenciaObjeto = ReferenciaObjeto,
                NombreIdentificadorObjeto = NombreIdentificadorObjeto,
                NombreCatalogo = NombreCatalogo,
                Unidades = Unidades,
                IdFamilia = IdFamilia,
                NombreFamilia = NombreFamilia,
                IdFamiliaObjeto = IdFamiliaObjeto,
                NombreFamiliaObjeto = NombreFamiliaObjeto,
                NombreRecursivoFamiliaObjeto = NombreRecursivoFamiliaObjeto,
                IdDependenciaFuncional = IdDependenciaFuncional,
                NombreDependenciaFuncional = NombreDependenciaFuncional,
                NombreRecursivoDependenciaFuncional = NombreRecursivoDependenciaFuncional

            };
        }

        /// <summary>
        /// Inverse of Parse. Its var locals take their types from this row's properties, so Parse
        /// followed by ToObject yields an operation equal in all 21 mapped properties.
        /// </summary>
        public OTOperacion ToObject()
        {
            var IdOt = this.IdOt;
            var IdOperacion = this.IdOperacion;
            var IdEspacio = this.IdEspacio;
            var NombreIdentificadorEspacio = this.NombreIdentificadorEspacio;
            var IdZona = this.IdZona;
            var NombreZona = this.NombreZona;
            var NombreIdentificadorZona = this.NombreIdentificadorZona;
            var IdObjeto = this.IdObjeto;
            var NombreObjeto = this.NombreObjeto;
            var ReferenciaObjeto = this.ReferenciaObjeto;
            var NombreIdentificadorObjeto = this.NombreIdentificadorObjeto;
            var NombreCatalogo = this.NombreCatalogo;
            var Unidades = this.Unidades;
            var IdFamilia = this.IdFamilia;
            var NombreFamilia = this.NombreFamilia;
            var IdFamiliaObjeto = this.IdFamiliaObjeto;
            var NombreFamiliaObjeto = this.NombreFamiliaObjeto;
            var NombreRecursivoFamiliaObjeto = this.NombreRecursivoFamiliaObjeto;
            var IdDependenciaFuncional = this.IdDependenciaFuncional;
            var NombreDependenciaFuncional = this.NombreDependenciaFuncional;
            var NombreRecursivoDependenciaFuncional = this.NombreRecursivoDependenciaFuncional;

            return new OTOperacion()
            {
                IdOt = IdOt,
                IdOperacion = IdOperacion,
                IdEspacio = IdEspacio,
                NombreIdentificadorEspacio = NombreIdentificadorEspacio,
                IdZona = IdZona,
                NombreZona = NombreZona,
                NombreIdentificadorZona = NombreIdentificadorZona,
                IdObjeto = IdObjeto,
                NombreObjeto = NombreObjeto,
                ReferenciaObjeto = ReferenciaObjeto,
                NombreIdentificadorObjeto = NombreIdentificadorObjeto,
                NombreCatalogo = NombreCatalogo,
                Unidades = Unidades,
                IdFamilia = IdFamilia,
                NombreFamilia = NombreFamilia,
                IdFamiliaObjeto = IdFamiliaObjeto,
                NombreFamiliaObjeto = NombreFamiliaObjeto,
                NombreRecursivoFamiliaObjeto = NombreRecursivoFamiliaObjeto,
                IdDependenciaFuncional = IdDependenciaFuncional,
                NombreDependenciaFuncional = NombreDependenciaFuncional,
                NombreRecursivoDependenciaFuncional = NombreRecursivoDependenciaFuncional

            };
        }

        #endregion Constructores
    }
}

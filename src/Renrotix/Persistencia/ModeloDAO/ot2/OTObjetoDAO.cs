/*
 * Stores the link between an OT and an Objeto as a row of the SQLite table ot_objeto, holding a
 * copy of the object's descriptive fields next to the two ids. Parse receives the OT and the
 * Objeto separately and takes only the id from the OT, with every other field from the Objeto.
 * ToObject rebuilds an Objeto from the row and does not carry the OT id over. Neither method reads
 * or writes the database.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using SQLite;
using System;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    /// <summary>
    /// Derives from BaseModeloDAO, not BaseModeloIdDAO, and declares no Id property of its own; a
    /// row is identified by its id_ot and id_objeto pair.
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class OTObjetoDAO : BaseModeloDAO
    {
        #region Column
        public const string NOMBRE_TABLA = "ot_objeto";
        public const string COLUMNA_ID_OT = "id_ot";
        public const string COLUMNA_ID_OBJETO = "id_objeto";
        public const string COLUMNA_NOMBRE_OBJETO = "nombre_objeto";
        public const string COLUMNA_NOMBRE_IDENTIFICADOR_OBJETO = "nombre_identificador_objeto";
        public const string COLUMNA_REFERENCIA_OBJETO = "referencia_objeto";
        public const string COLUMNA_ID_FAMILIA = "id_familia";
        public const string COLUMNA_NOMBRE_FAMILIA = "nombre_familia";
        public const string COLUMNA_NOMBRE_RECURSIVO_FAMILIA = "nombre_recursivo_familia";
        public const string COLUMNA_ID_DEPENDENCIA_FUNCIONAL = "id_dependencia_funcional";
        public const string COLUMNA_NOMBRE_DEPENDENCIA_FUNCIONAL = "nombre_dependencia_funcional";
        public const string COLUMNA_NOMBRE_RECURSIVO_DEPENDENCIA_FUNCIONAL = "nombre_recursivo_dependencia_funcional";
        public const string COLUMNA_ID_ESPACIO = "id_espacio";
        public const string COLUMNA_NOMBRE_IDENTIFICADOR_ESPACIO = "nombre_identificador_espacio";
        public const string COLUMNA_NOMBRE_CATALOGO = "nombre_catalogo";
        public const string COLUMNA_VALIDADO = "validado";
        public const string COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        public const string COLUMNA_ELIMINAR_DE_SERVIDOR = "eliminar_de_servidor";
        /// <summary>
        /// IdOt and IdObjeto share this name, which turns them into one composite unique index.
        /// </summary>
        public const string INDICE_ID_OT_ID_OBJETO = "indice_ot_objeto_id_ot_id_objeto";
        #endregion Column

        #region Propiedades
        /// <summary>
        /// First column of the composite index, filled from the OT's Id in Parse; NotNull rejects
        /// the insert when that OT has no id yet.
        /// </summary>
        [Column(COLUMNA_ID_OT)]
        [NotNull]
        [Indexed(Name = INDICE_ID_OT_ID_OBJETO, Order = 1, Unique = true)]
        public long? IdOt { get; set; }
        /// <summary>
        /// Second index column, also NotNull, so every row needs both ids and each pair may occur
        /// only once: (7, 40) and (7, 41) can both be stored, but a second (7, 40) fails on insert.
        /// </summary>
        [Column(COLUMNA_ID_OBJETO)]
        [NotNull]
        [Indexed(Name = INDICE_ID_OT_ID_OBJETO, Order = 2, Unique = true)]
        public long? IdObjeto { get; set; }
        [Column(COLUMNA_NOMBRE_OBJETO)]
        public String NombreObjeto { get; set; }
        [Column(COLUMNA_NOMBRE_IDENTIFICADOR_OBJETO)]
        public String NombreIdentificadorObjeto { get; set; }
        [Column(COLUMNA_REFERENCIA_OBJETO)]
        public String ReferenciaObjeto { get; set; }
        [Column(COLUMNA_ID_FAMILIA)]
        public long? IdFamilia { get; set; }
        [Column(COLUMNA_NOMBRE_FAMILIA)]
        public String NombreFamilia { get; set; }
        /// <summary>
        /// The recursive name is stored alongside the plain family name; both are copied exactly as
        /// received, and nothing in this class builds either one.
        /// </summary>
        [Column(COLUMNA_NOMBRE_RECURSIVO_FAMILIA)]
        public String NombreRecursivoFamilia { get; set; }
        /// <summary>
        /// Named dependencia_funcional in the table, but filled from
        /// Objeto.IdClasificacionFuncional and returned to that property. The same renaming applies
        /// to the two name columns that follow.
        /// </summary>
        [Column(COLUMNA_ID_DEPENDENCIA_FUNCIONAL)]
        public long? IdDependenciaFuncional { get; set; }
        [Column(COLUMNA_NOMBRE_DEPENDENCIA_FUNCIONAL)]
        public String NombreDependenciaFuncional { get; set; }
        [Column(COLUMNA_NOMBRE_RECURSIVO_DEPENDENCIA_FUNCIONAL)]
        public String NombreRecursivoDependenciaFuncional { get; set; }
        [Column(COLUMNA_ID_ESPACIO)]
        public long? IdEspacio{ get; set; }
        [Column(COLUMNA_NOMBRE_IDENTIFICADOR_ESPACIO)]
        public String NombreIdentificadorEspacio { get; set; }
        [Column(COLUMNA_NOMBRE_CATALOGO)]
        public String NombreCatalogo { get; set; }
        [Column(COLUMNA_VALIDADO)]
        public bool? Validado { get; set; }
        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }
        /// <summary>
        /// Starts as false on row objects built with the constructor, but Parse always overwrites
        /// it with the Objeto's value, which may be null.
        /// </summary>
        [Column(COLUMNA_ELIMINAR_DE_SERVIDOR)]
        public bool? EliminarDeServidor { get; set; } = false;
        #endregion Propiedades

        #region Constructores
        public OTObjetoDAO()
        {
        }

        /// <summary>
        /// Reads ot and objeto directly, so a null for either throws NullReferenceException. Only
        /// Id is used from ot, and a row built from an OT whose Id is null is still returned but
        /// fails the NotNull constraint on insert.
        /// </summary>
        public static OTObjetoDAO Parse(OT ot, Objeto objeto)
        {
            long? IdOt = ot.Id;
            long? IdObjeto = objeto.Id;
            String NombreObjeto = objeto.Nombre;
            String NombreIdentificadorObjeto = objeto.NombreIdentificador;
            String ReferenciaObjeto = objeto.Referencia;
            long? IdFamilia = objeto.IdFamilia;
            String NombreFamilia = objeto.NombreFamilia;
            String NombreRecursivoFamilia = objeto.NombreRecursivoFamilia;
            long? IdDependenciaFuncional = objeto.IdClasificacionFuncional;
            String NombreDependenciaFuncional = objeto.NombreClasificacionFuncional;
            String NombreRecursivoDependenciaFuncional = objeto.NombreRecursivoClasificacionFuncional;
            long? IdEspacio = objeto.IdEspacio;
            String NombreIdentificadorEspacio = objeto.NombreIdentificadorEspacio;
            String NombreCatalogo = objeto.NombreCatalogo;
            bool? Validado = objeto.Validado;
            bool PendienteSinc = objeto.PendienteSinc;
            bool? EliminarDeServidor = objeto.EliminarDeServidor;

            var objetodao= new OTObjetoDAO()
            {
                IdOt = IdOt,
                IdObjeto = IdObjeto,
                NombreObjeto = NombreObjeto,
                NombreIdentificadorObjeto = NombreIdentificadorObjeto,
                ReferenciaObjeto = ReferenciaObjeto,
                IdFamilia = IdFamilia,
                NombreFamilia = NombreFamilia,
                NombreRecursivoFamilia = NombreRecursivoFamilia,
                IdDependenciaFuncional = IdDependenciaFuncional,
                NombreDependenciaFuncional = NombreDependenciaFuncional,
                NombreRecursivoDependenciaFuncional = NombreRecursivoDependenciaFuncional,
                IdEspacio = IdEspacio,
                NombreIdentificadorEspacio = NombreIdentificadorEspacio,
                NombreCatalogo = NombreCatalogo,
                Validado = Validado,
                PendienteSinc = PendienteSinc,
                EliminarDeServidor = EliminarDeServidor,

            };
            return objetodao;
        }

        /// <summary>
        /// The returned Objeto takes its Id from IdObjeto and has no field for IdOt, so a caller
        /// that needs the owning OT must keep that value separately.
        /// </summary>
        public Objeto ToObject()
        {
            long? Id = this.IdObjeto;
            String Nombre = this.NombreObjeto;
            String NombreIdentificador = this.NombreIdentificadorObjeto;
            String Referencia = this.ReferenciaObjeto;
            long? IdFamilia = this.IdFamilia;
            String NombreFamilia = this.NombreFamilia;
            String NombreRecursivoFamilia = this.NombreRecursivoFamilia;
            long? IdClasificacionFuncional = this.IdDependenciaFuncional;
            String NombreClasificacionFuncional = this.NombreDependenciaFuncional;
            String NombreRecursivoClasificacionFuncional = this.NombreRecursivoDependenciaFuncional;
            long? IdEspacio = this.IdEspacio;
            String NombreIdentificadorEspacio = this.NombreIdentificadorEspacio;
            String NombreCatalogo = this.NombreCatalogo;
            bool? Validado = this.Validado;
            bool PendienteSinc = this.PendienteSinc;
            bool? EliminarDeServidor = this.EliminarDeServidor;

            return new Objeto()
            {
                Id = Id,
                Nombre = Nombre,
                NombreIdentificador = NombreIdentificador,
                Referencia = Referencia,
                IdFamilia = IdFamilia,
                NombreFamilia = NombreFamilia,
                NombreRecursivoFamilia = NombreRecursivoFamilia,
                IdClasificacionFuncional = IdClasificacionFuncional,
                NombreClasificacionFuncional = NombreClasificacionFuncional,
                NombreRecursivoClasificacionFuncional = NombreRecursivoClasificacionFuncional,
                IdEspacio = IdEspacio,
                NombreIdentificadorEspacio = NombreIdentificadorEspacio,
                NombreCatalogo = NombreCatalogo,
                Validado = Validado,
                PendienteSinc = PendienteSinc,
                EliminarDeServidor = EliminarDeServidor,
            };
        }

        #endregion Constructores
    }
}

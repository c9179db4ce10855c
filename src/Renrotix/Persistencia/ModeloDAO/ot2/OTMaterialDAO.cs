/*
 * Maps OTMaterial domain objects to rows of the SQLite table ot_material and back, with one
 * property per column named by the constants below. Parse copies each field of an OTMaterial into
 * a new row object for storage, and ToObject copies each column of a loaded row into a new
 * OTMaterial, so the two methods mirror each other field by field. Neither method touches the
 * database; callers persist or query the row objects themselves. A column added here must be added
 * to the constants, the properties, Parse and ToObject together, or its value is lost in one
 * direction.
 */
using RenleZa.Nucleo.Modelo.ot2;
using SQLite;
using System;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    /// <summary>
    /// sqlite-net takes the table name from NOMBRE_TABLA, so changing that constant changes which
    /// table this class reads and writes.
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class OTMaterialDAO : BaseModeloIdDAO
    {
        #region Column
        public const string NOMBRE_TABLA = "ot_material";
        public const string COLUMNA_ID_OT = "id_ot";
        public const string COLUMNA_ID = "id";
        public const string COLUMNA_ID_MATERIAL = "id_material";
        public const string COLUMNA_NOMBRE_MATERIAL = "nombre_material";
        public const string COLUMNA_REFERENCIA_MATERIAL = "referencia_material";
        public const string COLUMNA_TIPO_MATERIAL = "tipo_material";
        public const string COLUMNA_DESCRIPCION_MATERIAL = "descripcion_material";
        public const string COLUMNA_ID_ALMACEN = "id_almacen";
        public const string COLUMNA_NOMBRE_ALMACEN = "nombre_almacen";
        public const string COLUMNA_REFERENCIA = "referencia";
        public const string COLUMNA_CANTIDAD_PREVISTA = "cantidad_prevista";
        public const string COLUMNA_CANTIDAD_REAL = "cantidad_real";
        public const string COLUMNA_STOCK_DISPONIBLE = "stock_disponible";
        public const string COLUMNA_COMENTARIOS = "comentarios";
        public const string COLUMNA_PRECIO_UNITARIO = "precio_unitario";
        public const string COLUMNA_CODIGO_DIVISA = "codigo_divisa";
        public const string COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        public const string COLUMNA_ELIMINAR_DE_SERVIDOR = "eliminar_de_servidor";
        /// <summary>
        /// IdOt and Id both use this name in their Indexed attributes, so sqlite-net builds one
        /// composite unique index over (id_ot, id) instead of two separate indexes.
        /// </summary>
        public const string INDICE_ID_OT_ID = "indice_ot_material_id_ot_id";
        #endregion Column

        #region Propiedades
        /// <summary>
        /// Order = 1 makes id_ot the leading column of the composite index, so queries filtering on
        /// id_ot alone can use it; NotNull makes an insert fail when IdOt is null, even though the
        /// property type allows null.
        /// </summary>
        [Column(COLUMNA_ID_OT)]
        [NotNull]
        [Indexed(Name = INDICE_ID_OT_ID, Order = 1, Unique = true)]
        public long? IdOt { get; set; }
        /// <summary>
        /// Second column of the unique index. It has no NotNull, and SQLite treats NULLs as
        /// distinct in a unique index, so several rows with the same IdOt and a null Id are
        /// accepted, while a second row with IdOt 5 and Id 12 is rejected.
        /// </summary>
        [Column(COLUMNA_ID)]
        [Indexed(Name = INDICE_ID_OT_ID, Order = 2, Unique = true)]
        public long? Id { get; set; }
        [Column(COLUMNA_ID_MATERIAL)]
        public long? IdMaterial { get; set; }
        [Column(COLUMNA_NOMBRE_MATERIAL)]
        public String NombreMaterial { get; set; }
        [Column(COLUMNA_REFERENCIA_MATERIAL)]
        public String ReferenciaMaterial { get; set; }
        [Column(COLUMNA_TIPO_MATERIAL)]
        public String TipoMaterial { get; set; }
        [Column(COLUMNA_DESCRIPCION_MATERIAL)]
        public String DescripcionMaterial { get; set; }
        [Column(COLUMNA_ID_ALMACEN)]
        public long? IdAlmacen { get; set; }
        [Column(COLUMNA_NOMBRE_ALMACEN)]
        public String NombreAlmacen { get; set; }
        /// <summary>
        /// Stored under the column name referencia, but Parse and ToObject map it to
        /// OTMaterial.ReferenciaLote, so the property name differs on the domain side.
        /// </summary>
        [Column(COLUMNA_REFERENCIA)]
        public String Referencia { get; set; }
        /// <summary>
        /// The quantity and stock columns are nullable, so a missing value stays NULL in the table
        /// and null in the domain object rather than becoming 0.
        /// </summary>
        [Column(COLUMNA_CANTIDAD_PREVISTA)]
        public double? CantidadPrevista { get; set; }
        [Column(COLUMNA_CANTIDAD_REAL)]
        public double? CantidadReal { get; set; }
        [Column(COLUMNA_STOCK_DISPONIBLE)]
        public double? StockDisponible { get; set; }
        [Column(COLUMNA_COMENTARIOS)]
        public String Comentarios { get; set; }
        [Column(COLUMNA_PRECIO_UNITARIO)]
        public double? PrecioUnitario { get; set; }
        [Column(COLUMNA_CODIGO_DIVISA)]
        public String CodigoDivisa { get; set; }
        /// <summary>
        /// Plain bool, unlike EliminarDeServidor, so the column always holds a value and a row
        /// object built with the constructor starts at false.
        /// </summary>
        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }
        [Column(COLUMNA_ELIMINAR_DE_SERVIDOR)]
        public bool? EliminarDeServidor { get; set; }
        #endregion Propiedades

        #region Constructores
        public OTMaterialDAO()
        {
        }

        /// <summary>
        /// Builds a new row object from a domain material by reading each property into a local and
        /// then assigning the locals in the initializer. Nothing is saved, and material is read
        /// directly, so a null argument throws NullReferenceException.
        /// </summary>
        public static OTMaterialDAO Parse(OTMaterial material)
        {
            long? IdOt = material.IdOt;
            long? Id = material.Id;
            long? IdMaterial = material.IdMaterial;
            String NombreMaterial = material.NombreMaterial;
            String ReferenciaMaterial = material.ReferenciaMaterial;
            String TipoMaterial = material.TipoMaterial;
            String DescripcionMaterial = material.DescripcionMaterial;
            long? IdAlmacen = material.IdAlmacen;
            String NombreAlmacen = material.NombreAlmacen;
            // ReferenciaLote becomes the row's Referencia; this is the only property whose name
            // changes on the way in.
            String Referencia = material.ReferenciaLote;
            double? PrecioUnitario = material.PrecioUnitario;
            double? CantidadPrevista = material.CantidadPrevista;
            double? CantidadReal = material.CantidadReal;
            double? StockDisponible = material.StockDisponible;
            String Comentarios = material.Comentarios;
            String CodigoDivisa = material.CodigoDivisa;
            bool PendienteSinc = material.PendienteSinc;
            bool? EliminarDeServidor = material.EliminarDeServidor;



            return new OTMaterialDAO()
            {
                IdOt = IdOt,
                Id = Id,
                IdMaterial = IdMaterial,
                NombreMaterial = NombreMaterial,
                ReferenciaMaterial = ReferenciaMaterial,
                TipoMaterial = TipoMaterial,
                DescripcionMaterial = DescripcionMaterial,
                IdAlmacen = IdAlmacen,
                NombreAlmacen = NombreAlmacen,
                Referencia = Referencia,
                PrecioUnitario = PrecioUnitario,
                CantidadPrevista = CantidadPrevista,
                CantidadReal = CantidadReal,
                StockDisponible = StockDisponible,
                Comentarios = Comentarios,
                CodigoDivisa = CodigoDivisa,
                PendienteSinc = PendienteSinc,
                EliminarDeServidor = EliminarDeServidor,

            };
        }

        /// <summary>
        /// Inverse of Parse: builds a new OTMaterial from this row's columns and maps Referencia
        /// back to ReferenciaLote, so Parse followed by ToObject yields the same values in every
        /// mapped property.
        /// </summary>
        public OTMaterial ToObject()
        {
            long? IdOt = this.IdOt;
            long? Id = this.Id;
            long? IdMaterial = this.IdMaterial;
            String NombreMaterial = this.NombreMaterial;
            String ReferenciaMaterial = this.ReferenciaMaterial;
            String TipoMaterial = this.TipoMaterial;
            String DescripcionMaterial = this.DescripcionMaterial;
            long? IdAlmacen = this.IdAlmacen;
            String NombreAlmacen = this.NombreAlmacen;
            String Referencia = this.Referencia;
            double? PrecioUnitario = this.PrecioUnitario;
            double? CantidadPrevista = this.CantidadPrevista;
            double? CantidadReal = this.CantidadReal;
            double? StockDisponible = this.StockDisponible;
            String Comentarios = this.Comentarios;
            String CodigoDivisa = this.CodigoDivisa;
            bool PendienteSinc = this.PendienteSinc;
            bool? EliminarDeServidor = this.EliminarDeServidor;

            return new OTMaterial()
            {
                IdOt = IdOt,
                Id = Id,
                IdMaterial = IdMaterial,
                NombreMaterial = NombreMaterial,
                ReferenciaMaterial = ReferenciaMaterial,
                TipoMaterial = TipoMaterial,
                DescripcionMaterial = DescripcionMaterial,
                IdAlmacen = IdAlmacen,
                NombreAlmacen = NombreAlmacen,
                ReferenciaLote = Referencia,
                PrecioUnitario = PrecioUnitario,
                CantidadPrevista = CantidadPrevista,
                CantidadReal = CantidadReal,
                StockDisponible = StockDisponible,
                Comentarios = Comentarios,
                CodigoDivisa = CodigoDivisa,
                PendienteSinc = PendienteSinc,
                EliminarDeServidor = EliminarDeServidor,
            };
        }

        #endregion Constructores
    }
}

/*
 * Maps one row of the ot_documento table, which links an OT id to a document given by its server
 * id, its app id, or both. Only the OT column is declared NOT NULL.
 */
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
	[Table(NOMBRE_TABLA)]
	public class OTDocumentoDAO : BaseModeloDAO
	{
		public const string NOMBRE_TABLA = "ot_documento";
        public const string COLUMNA_ID_OT = "id_ot";
        public const string COLUMNA_ID_DOCUMENTO = "id_documento";
		public const string COLUMNA_ID_APP_DOCUMENTO = "id_app_documento";

		[Column(COLUMNA_ID_OT), NotNull]
		public long? IdOT { get; set; }

		[Column(COLUMNA_ID_DOCUMENTO)]
		public long? IdDocumento { get; set; }

		[Column(COLUMNA_ID_APP_DOCUMENTO)]
		public long? IdAppDocumento { get; set; }

		public OTDocumentoDAO()
		{
		}

		/// <summary>
		/// idOT is a non-nullable long here, so a row built this way always satisfies the NOT NULL
		/// rule on id_ot.
		/// </summary>
		public OTDocumentoDAO(long idOT, long? idDocumento, long? idAppDocumento)
		{
			this.IdOT = idOT;
			this.IdDocumento = idDocumento;
			this.IdAppDocumento = idAppDocumento;
		}
	}
}

/*
 * Maps a row of ot_documento_gama, which has the same three columns as ot_documento and ties an OT
 * id to a document's server id, app id, or both.
 */
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
	[Table(NOMBRE_TABLA)]
	public class OTDocumentoGamaDAO : BaseModeloDAO
	{
		public const string NOMBRE_TABLA = "ot_documento_gama";
        public const string COLUMNA_ID_OT = "id_ot";
        public const string COLUMNA_ID_DOCUMENTO = "id_documento";
		public const string COLUMNA_ID_APP_DOCUMENTO = "id_app_documento";

		[Column(COLUMNA_ID_OT), NotNull]
		public long? IdOT { get; set; }

		[Column(COLUMNA_ID_DOCUMENTO)]
		public long? IdDocumento { get; set; }

		[Column(COLUMNA_ID_APP_DOCUMENTO)]
		public long? IdAppDocumento { get; set; }

		public OTDocumentoGamaDAO()
		{
		}

		/// <summary>
		/// Because idOT is a plain long here, rows built through this constructor always meet the
		/// NOT NULL rule on id_ot.
		/// </summary>
		public OTDocumentoGamaDAO(long idOT, long? idDocumento, long? idAppDocumento)
		{
			this.IdOT = idOT;
			this.IdDocumento = idDocumento;
			this.IdAppDocumento = idAppDocumento;
		}
	}
}

/*
 * Integer result codes from the web service, where zero is success and the negative values are
 * errors.
 */
namespace RenleZa.ServicioWeb.ModeloJson
{
    public static class CodigoRespuestaWS
    {
        public const int Ok = 0;
        public const int ErrorServidor = -1;
        public const int ParametrosMalInformados = -2;
    }
}

/*
 * Converts a work-order task between OTTarea and its JSON form. Parse reduces the related data
 * type, simple data type, data-type value and completion record to their ids. ToObject resolves
 * the local IdApp through BaseDatosOTTarea. It reloads the four related objects by id from their
 * database classes only when informarAtributosDeBBDD is true. With that flag false they stay null,
 * and their incoming ids are not carried into the model.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class OTTareaJson
    {
        [JsonProperty(PropertyName = "idTarea")]
        public long? Id { set; get; }
        [JsonProperty(PropertyName = "idOt")]
        public long? IdOT { set; get; }
        [JsonProperty(PropertyName = "nombreTarea")]
        public string Nombre { set; get; }
        [JsonProperty(PropertyName = "valorLectura")]
        public double? ValorLectura { set; get; }
        [JsonProperty(PropertyName = "unidadMedida")]
        public string UnidadMedida { set; get; }
        [JsonProperty(PropertyName = "valorMaximo")]
        public double? ValorLecturaMaximo { set; get; }
        [JsonProperty(PropertyName = "valorMinimo")]
        public double? ValorLecturaMinimo { set; get; }
        [JsonProperty(PropertyName = "valor")]
        public string Valor { set; get; }
        [JsonProperty(PropertyName = "idTipoDato")]
        public long? IdTipoDatoEnumerado { set; get; }
        [JsonProperty(PropertyName = "idTipoDatoSencillo")]
        public long? IdTipoDatoSencillo { set; get; }
        [JsonProperty(PropertyName = "idValorTipoDato")]
        public long? IdValorTipoDato { set; get; }
        /// <summary>
        /// Non-nullable, so a JSON object without the realizada key reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "realizada")]
        public bool Realizada { set; get; }
        [JsonProperty(PropertyName = "idOtTareaRealizacion")]
        public long? IdTareaRealizacion { set; get; }
        [JsonProperty(PropertyName = "elemento")]
        public string Elemento { set; get; }
        /// <summary>
        /// Non-nullable like Realizada, so a missing key reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "requiereLectura")]
        public bool RequiereLectura { set; get; }
        [JsonProperty(PropertyName = "observaciones")]
        public string Observaciones { set; get; }
        [JsonProperty(PropertyName = "orden")]
        public int? Orden { set; get; }
        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool? PendienteSinc;

        public OTTareaJson()
        {
        }

        internal static OTTareaJson Parse(OTTarea otTarea)
        {
            return new OTTareaJson
            {
                Id = otTarea.Id,
                IdOT = otTarea.IdOT,
                Nombre = otTarea.Nombre,
                ValorLectura = otTarea.ValorLectura,
                UnidadMedida = otTarea.UnidadMedida,
                ValorLecturaMaximo = otTarea.ValorLecturaMaximo,
                ValorLecturaMinimo = otTarea.ValorLecturaMinimo,
                Valor = otTarea.Valor,
                IdTipoDatoEnumerado = otTarea.TipoDato?.Id,
                IdTipoDatoSencillo = otTarea.TipoDatoSencillo?.Id,
                IdValorTipoDato = otTarea.ValorTipoDato?.Id,
                Realizada = otTarea.Realizada,
                IdTareaRealizacion = otTarea.TareaRealizacion?.Id,
                Elemento = otTarea.Elemento,
                RequiereLectura = otTarea.RequiereLectura,
                Observaciones = otTarea.Observaciones,
                Orden = otTarea.Orden,
                PendienteSinc = otTarea.PendienteSinc
            };
        }

        /// <summary>
        /// All five database helpers are created on every call, even when the flag stops the four
        /// related lookups. Only the IdApp lookup depends on Id alone.
        /// </summary>
        public OTTarea ToObject(bool informarAtributosDeBBDD)
        {
            BaseDatosOTTarea bdOtTarea = new BaseDatosOTTarea();
            BaseDatosTareaRealizacion bdTareaRealizacion = new BaseDatosTareaRealizacion();
            BaseDatosValorTipoDato bdValorTipoDato = new BaseDatosValorTipoDato();
            BaseDatosTipoDato bdTipoDato = new BaseDatosTipoDato();
            BaseDatosTipoDatoSencillo bdTipoDatoSencillo = new BaseDatosTipoDatoSencillo();

            // Maps the server task Id to the local IdApp. A null Id skips the query and leaves
            // IdApp null.
            long? id = (Id == null ? null : bdOtTarea.ObtenerIdApp(Id));
            // idot holds the task's own server Id, and idSolicitud below holds the order id. They
            // are assigned to Id and IdOT in the result.
            long? idot = Id;
            long? idSolicitud = IdOT;
            string nombre = Nombre;
            double? valorLectura = ValorLectura;
            string unidad = UnidadMedida;
            double? valorMaximo = ValorLecturaMaximo;
            double? valorMinimo = ValorLecturaMinimo;
            string valor = Valor;
            // Each lookup needs both the flag and a non-null id. For example, with the flag true
            // and IdValorTipoDato null, the result is null without a query.
            ValorTipoDato valorTipoDato = (informarAtributosDeBBDD && IdValorTipoDato != null ? bdValorTipoDato.Obtener(IdValorTipoDato) : null);
            TipoDato tipoDato = (informarAtributosDeBBDD && IdTipoDatoEnumerado != null ? bdTipoDato.Obtener(IdTipoDatoEnumerado) : null);
            TipoDatoSencillo tipoDatoSencillo = (informarAtributosDeBBDD && IdTipoDatoSencillo != null ? bdTipoDatoSencillo.Obtener(IdTipoDatoSencillo) : null);
            bool realizada = Realizada;
            TareaRealizacion tareaRealizacion = (informarAtributosDeBBDD && IdTareaRealizacion != null ? bdTareaRealizacion.Obtener(IdTareaRealizacion) : null);
            string elemento = Elemento;
            bool requiereLectura = RequiereLectura;
            string observaciones = Observaciones;
            int? orden = Orden;

            // PendienteSinc is always false in the returned task, whatever the JSON carried.
            return new OTTarea
            {
                IdApp = id,
                Id = idot,
                IdOT = idSolicitud,
                Nombre = nombre,
                ValorLectura = valorLectura,
                UnidadMedida = unidad,
                ValorLecturaMaximo = valorMaximo,
                ValorLecturaMinimo = valorMinimo,
                Valor = valor,
                ValorTipoDato = valorTipoDato,
                TipoDato = tipoDato,
                TipoDatoSencillo = tipoDatoSencillo,
                Realizada = realizada,
                TareaRealizacion = tareaRealizacion,
                Elemento = elemento,
                RequiereLectura = requiereLectura,
                Observaciones = observaciones,
                Orden = orden,
                PendienteSinc = false
            };
        }
    }
}

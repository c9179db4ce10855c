/*
 * Converts a service type received as JSON, together with its tree of child types, into the core
 * TipoServicio. ToObject fills gaps as it goes: absent flags become false, a missing portal name
 * falls back to the plain name, and a missing recursive name is built by joining the parent's path
 * and this node's portal name with a slash. It then calls itself on each child with the path it
 * has just computed and sorts the converted children by Orden. The path therefore grows by one
 * segment per level.
 */
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Modelo.Atributos.Enumerado;
using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.ServicioWeb.Modelo.Atributos;
using Renrotix.ServicioWeb.ModeloJson.AtributosLibres;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Renrotix.ServicioWeb.Modelo
{
    public class TipoServicioJson
    {
        [JsonProperty(PropertyName = "idServicioPadre")]
        public long? IdServicioPadre { get; set; }

        [JsonProperty(PropertyName = "idServicio")]
        public long? Id { get; set; }

        [JsonProperty(PropertyName = "idImagen")]
        public long? IdImagen { get; set; }

        [JsonProperty(PropertyName = "nombre")]
        public string Nombre { get; set; }

        [JsonProperty(PropertyName = "nombreRecursivo")]
        public string NombreRecursivo { get; set; }

        [JsonProperty(PropertyName = "nombrePortal")]
        public string NombrePortal { get; set; }

        [JsonProperty(PropertyName = "solicitable")]
        public bool? Solicitable { get; set; }

        [JsonProperty(PropertyName = "orden")]
        public long? Orden { get; set; }

        [JsonProperty(PropertyName = "mostrarAsunto")]
        public bool? MostrarAsunto { get; set; }

        [JsonProperty(PropertyName = "mostrarDescripcionDetallada")]
        public bool? MostrarDescripcionDetallada { get; set; }

        [JsonProperty(PropertyName = "obligatorioDescripcionDetallada")]
        public bool? ObligatorioDescripcionDetallada { get; set; }

        [JsonProperty(PropertyName = "mostrarPrioridad")]
        public bool? MostrarPrioridad { get; set; }

        [JsonProperty(PropertyName = "mostrarFechaEntregaPrevista")]
        public bool? MostrarFechaEntregaPrevista { get; set; }

        [JsonProperty(PropertyName = "autorizacionQR")]
        public bool? AutorizacionQR { get; set; }

        [JsonProperty(PropertyName = "mostrarFotos")]
        public bool? MostrarFotos { get; set; }

        [JsonProperty(PropertyName = "mostrarUbicacion")]
        public bool? MostrarUbicacion { get; set; }

        [JsonProperty(PropertyName = "obligatorioUbicacion")]
        public bool? ObligatorioUbicacion { get; set; }

        [JsonProperty(PropertyName = "atributosLibres")]
        public List<AtributoLibreJson> AtributosLibres { get; set; }

        [JsonProperty(PropertyName = "listaHijos")]
        public List<TipoServicioJson> ListaHijos { get; set; }

        [JsonProperty(PropertyName = "valoresPrioridad")]
        public List<ValorEnumeradoJson> ValoresPrioridad { get; set; }


        public TipoServicioJson()
        {
        }

        /// <summary>
        /// nombreRecursivo is the path of the parent node, and the default empty string marks the
        /// root. The parameter is overwritten below, so children receive this node's path, not the
        /// parent's.
        /// </summary>
        public TipoServicio ToObject(string nombreRecursivo = "")
        {
            long? idServicioPadre = this.IdServicioPadre;
            long? id = this.Id;
            long? idImagen = this.IdImagen;
            string nombre = this.Nombre;
            // NombrePortal falls back to Nombre, and this value, not Nombre, is what goes into the
            // path.
            string nombrePortal = this.NombrePortal ?? this.Nombre;
            // A recursive name from the JSON is used as it is. Otherwise the path is the parent
            // path plus a slash plus the portal name, or just the portal name when the parent path
            // is empty or whitespace. Example: root "Limpieza" gets the path "Limpieza", its child
            // "Baños" gets "Limpieza/Baños", and a grandchild "Grifo" gets "Limpieza/Baños/Grifo".
            nombreRecursivo = (this.NombreRecursivo ?? (string.IsNullOrWhiteSpace(nombreRecursivo) ? "" : nombreRecursivo + "/") + nombrePortal);
            // Each nullable flag from here down becomes false when its key is absent or null.
            bool solicitable = this.Solicitable.GetValueOrDefault();
            long? orden = this.Orden;
            bool mostrarAsunto = this.MostrarAsunto.GetValueOrDefault();
            bool mostrarDescripcionDetallada = this.MostrarDescripcionDetallada.GetValueOrDefault();
            bool obligatorioDescripcionDetallada = this.ObligatorioDescripcionDetallada.GetValueOrDefault();
            bool mostrarPrioridad = this.MostrarPrioridad.GetValueOrDefault();
            bool mostrarFechaEntregaPrevista = this.MostrarFechaEntregaPrevista.GetValueOrDefault();
            bool autorizacionQR = this.AutorizacionQR.GetValueOrDefault();
            bool mostrarFotos = this.MostrarFotos.GetValueOrDefault();
            bool mostrarUbicacion = this.MostrarUbicacion.GetValueOrDefault();
            bool obligatorioUbicacion = this.ObligatorioUbicacion.GetValueOrDefault();
            // A null attribute list stays null rather than becoming empty.
            List<AtributoLibre> atributosLibres = this.AtributosLibres?.Select((atributosLibre) => atributosLibre.ToObject()).ToList();
            // Children are sorted after conversion by their nullable Orden. Null sorts before any
            // number, and ties keep the JSON order, so orders 3, null, 1 come out as null, 1, 3. A
            // null child list stays null.
            List<Nucleo.Modelo.TipoServicio> listaHijos = this.ListaHijos?.Select(s => s.ToObject(nombreRecursivo)).OrderBy(s => s.Orden)?.ToList();
            List<ValorEnumerado> valoresPrioridad = ValoresPrioridad?.Select(v => v.ToObject()).ToList();

            return new Nucleo.Modelo.TipoServicio()
            {
                IdServicioPadre = idServicioPadre,
                Id = id,
                IdImagen = idImagen,
                Nombre = nombre,
                NombrePortal = nombrePortal,
                NombreRecursivo = nombreRecursivo,
                Solicitable = solicitable,
                Orden = orden,
                MostrarAsunto = mostrarAsunto,
                MostrarDescripcionDetallada = mostrarDescripcionDetallada,
                ObligatorioDescripcionDetallada = obligatorioDescripcionDetallada,
                MostrarPrioridad = mostrarPrioridad,
                MostrarFechaEntregaPrevista = mostrarFechaEntregaPrevista,
                AutorizacionQR = autorizacionQR,
                MostrarFotos = mostrarFotos,
                MostrarUbicacion = mostrarUbicacion,
                ObligatorioUbicacion = obligatorioUbicacion,
                AtributosLibres = atributosLibres,
                ListaHijos = listaHijos,
                ValoresPrioridad = valoresPrioridad

            };
        }
    }
}

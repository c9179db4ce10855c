/*
 * Maps a JSON service-type node, with its whole subtree of children, into the core TipoServicio
 * model. ToObject is called on the root with no argument. Each node computes its slash-joined path
 * name and passes it down to its children, so every node's NombreRecursivo reflects its ancestors
 * unless the JSON already supplied one. Nullable flags collapse to false, free attributes and
 * priority values go through their own ToObject methods, and children are sorted by Orden after
 * conversion.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.ServicioWeb.Modelo.Atributos;
using RenleZa.ServicioWeb.ModeloJson.AtributosLibres;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using ValorEnumerado = RenleZa.Nucleo.Modelo.Atributos.Enumerado.ValorEnumerado;

namespace RenleZa.ServicioWeb.Modelo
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

        /// <summary>
        /// When present in the JSON this value wins over the path built in ToObject, and it is also
        /// what gets passed on to the children.
        /// </summary>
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

        /// <summary>
        /// Child nodes of the same type; ToObject recurses into them, so recursion depth equals the
        /// nesting depth of the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "listaHijos")]
        public List<TipoServicioJson> ListaHijos { get; set; }

        [JsonProperty(PropertyName = "valoresPrioridad")]
        public List<ValorEnumeradoJson> ValoresPrioridad { get; set; }

        /// <summary>
        /// The parameter is the parent's resolved recursive name; the empty default marks the root.
        /// </summary>
        public TipoServicio ToObject(string nombreRecursivo = "")
        {
            var idServicioPadre = this.IdServicioPadre;
            var id = this.Id;
            var idImagen = this.IdImagen;
            var nombre = this.Nombre;
            // The portal name falls back to Nombre when absent, and it, not Nombre, is the segment
            // appended to the path.
            var nombrePortal = this.NombrePortal ?? this.Nombre;
            // Example: parent path "A" and NombrePortal "B" give "A/B"; at the root, or when the
            // parent path is blank or whitespace, the result is just "B". The parameter is
            // reassigned so the value handed to the children below is this node's own path.
            nombreRecursivo = this.NombreRecursivo != null
                ? this.NombreRecursivo
                : (!string.IsNullOrWhiteSpace(nombreRecursivo)
                    ? nombreRecursivo + "/"
                    : "") + nombrePortal;
            // Missing booleans default to false here and in the lines below, so the core model
            // never receives a null flag.
            var solicitable = this.Solicitable ?? false;
            var orden = this.Orden;
            var mostrarAsunto = this.MostrarAsunto ?? false;
            var mostrarDescripcionDetallada = this.MostrarDescripcionDetallada ?? false;
            var obligatorioDescripcionDetallada = this.ObligatorioDescripcionDetallada ?? false;
            var mostrarPrioridad = this.MostrarPrioridad ?? false;
            var mostrarFechaEntregaPrevista = this.MostrarFechaEntregaPrevista ?? false;
            var autorizacionQR = this.AutorizacionQR ?? false;
            var mostrarFotos = this.MostrarFotos ?? false;
            var mostrarUbicacion = this.MostrarUbicacion ?? false;
            var obligatorioUbicacion = this.ObligatorioUbicacion ?? false;
            // A null list stays null rather than becoming empty; the same holds for children and
            // priority values.
            var atributosLibres = this.AtributosLibres?.Select(atributosLibre => atributosLibre.ToObject()).ToList();
            // Children are converted first and then ordered by their converted Orden; OrderBy is
            // stable, so children with equal Orden keep their JSON sequence.
            var listaHijos = this.ListaHijos?.Select(s => s.ToObject(nombreRecursivo)).OrderBy(s => s.Orden).ToList();

            var valoresPrioridad = ValoresPrioridad?.Select(v => v.ToObject()).ToList();
            return new TipoServicio {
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
                ValoresPrioridad = valoresPrioridad,
            };
        }
    }
}

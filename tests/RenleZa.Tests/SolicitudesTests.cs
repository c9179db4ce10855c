/*
 * Drives a signed-in copy of the app through text commands such as "pulsar" and "escribir". It
 * asserts on the screen text those commands return and on the requests kept in the shared server
 * state. The first group of tests walks whole flows: creating a request, listing it, viewing its
 * details and receiving it. The nested Reglas tests share one session through a class fixture and
 * check single rules in isolation: required fields (through a private method, found by
 * reflection), how attribute values are stored, QR lookup and photo resizing.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;
using Anfitrion;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using RenleZa.Negocio.Servicio.solicitudes2;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista;
using SkiaSharp;
using Xunit;

namespace RenleZa.Tests;

/// <summary>Create a request, my requests, a request's details, receive it.</summary>
public class SolicitudesTests
{
    [Fact]
    public void Crear_solicitud_desde_un_servicio_con_sus_campos_atributos_libres_QR_fotos_y_posicion()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        string ficha = entorno.Ordenes("pulsar Mantenimiento", "pulsar Averías eléctricas");
        Assert.Contains("== Averías eléctricas ==", ficha);
        Assert.Contains("Detalles de la avería", ficha);

        entorno.Ordenes("escribir Asunto = Enchufe roto", "escribir Descripción = Salen chispas al enchufar",
            "elegir Elija una opción = Alta", "escribir Ubicación = Sala 2");
        // Subject, description, option and location are filled but the remaining required fields
        // are still empty, so the first send is refused.
        Assert.Contains("Faltan campos por informar", entorno.Orden("pulsar ENVIAR"));

        entorno.Ordenes("escribir Planta = 2", "escribir Equipos afectados = 3", "escribir Detectada el = 10/03/2025",
            "interruptor Hay riesgo", "elegir Elija una opción = Enchufe");
        Assert.Contains("(cámara leyendo códigos", entorno.Orden("pulsar QR"));
        Assert.Contains("CE-01 - Cuadro eléctrico CE-01", entorno.Orden("qr QR-OBJ-1"));
        // Two photos with swapped sizes cover landscape and portrait, and both must reach the
        // saved request as two documents.
        entorno.Ordenes("pulsar icono_camara", "pulsar Galería", $"archivo {Foto(entorno, 40, 30)}");
        entorno.Ordenes("pulsar icono_camara", "pulsar Cámara", $"archivo {Foto(entorno, 30, 40)}");

        // The position must be set before sending so it is captured. The finally block resets it
        // to null so later tests do not inherit a location.
        Plataforma.Posicion = new Location(40.4, -3.7);
        try
        {
            Assert.Contains("¿Desea enviar esta solicitud?", entorno.Orden("pulsar ENVIAR"));
            Assert.Contains("Se ha creado correctamente la solicitud", entorno.Orden("responder si"));
        }
        finally
        {
            Plataforma.Posicion = null;
        }

        var guardada = entorno.Estado.Solicitudes.Single(s => (string)s["asunto"] == "Enchufe roto");
        // Choosing "Alta" in the priority picker is expected to arrive as idPrioridad 3.
        Assert.Equal(3, (long)guardada["idPrioridad"]);
        Assert.Equal("Sala 2", (string)guardada["ubicacion"]);
        // Reading QR-OBJ-1 fills property, zone and element, saved as ids 2, 1 and 1.
        Assert.Equal([2L, 1L, 1L], [(long)guardada["idEspacio"], (long)guardada["idZona"], (long)guardada["idElemento"]]);
        var valores = guardada["atributosLibres"].AsArray().ToDictionary(a => (long)a["idAtributo"], a => (string)a["valor"]);
        // Values travel as strings keyed by attribute id. The switch is stored as "S" and the date
        // as dd/MM/yyyy.
        Assert.Equal(["2", "3", "10/03/2025", "S", "2"], [valores[101], valores[102], valores[103], valores[104], valores[105]]);
        Assert.Equal(2, guardada["documentos"].AsArray().Count);
        // Location takes latitude first, so 40.4 becomes coordenadaY and -3.7 becomes coordenadaX.
        Assert.Equal((-3.7, 40.4), ((double)guardada["coordenadaX"], (double)guardada["coordenadaY"]));
    }

    [Fact]
    public void Una_descripcion_y_una_ubicacion_obligatorias_se_muestran_aunque_el_servicio_no_pida_mostrarlas()
    {
        using var entorno = new Entorno();
        // The seeded service is changed before signing in, so the form is built from the altered
        // flags.
        var servicio = entorno.Estado.Datos["servicios"]![0]!["listaHijos"]![0]!;
        servicio["mostrarDescripcionDetallada"] = false;
        servicio["mostrarUbicacion"] = false;
        servicio["obligatorioUbicacion"] = true;
        entorno.Entrar("ana", "ana123");
        string ficha = entorno.Ordenes("pulsar Mantenimiento", "pulsar Averías eléctricas");
        // The trailing asterisk marks the field as required, which makes it show even with its
        // "show" flag off.
        Assert.Contains("[» Descripción: *]", ficha);
        Assert.Contains("[» Ubicación: *]", ficha);
    }

    [Fact]
    public void Mis_solicitudes_por_meses_se_refrescan_y_se_filtran_las_que_requieren_recepcion()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        string lista = entorno.Ordenes("menu", "pulsar Mis solicitudes");
        Assert.Contains("# febrero 2025", lista);
        Assert.Contains("Luz fundida en recepción", lista);

        // Cloning an existing request keeps all its other fields, so only subject, id, date and
        // state need setting.
        var nueva = entorno.Estado.Solicitudes.Single(s => (long)s["idSolicitud"] == 5002).DeepClone().AsObject();
        nueva["idSolicitud"] = 6001L;
        nueva["asunto"] = "Puerta atascada";
        // A registration date of now places the request in the current month's group.
        nueva["fechaRegistro"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        global::Servidor.RutasSolicitudes.CambiarEstado(entorno.Estado, nueva, 6);
        entorno.Estado.Solicitudes.Add(nueva);
        lista = entorno.Orden("refrescar");
        // The heading uses Spanish month names, so the expected text is formatted with the es-ES
        // culture.
        string mes = "# " + DateTime.Now.ToString("MMMM yyyy", CultureInfo.GetCultureInfo("es-ES"));
        Assert.Contains(mes, lista);
        // The current month must be listed before February 2025, so newer months come first.
        Assert.True(lista.IndexOf(mes) < lista.IndexOf("# febrero 2025"));
        Assert.Contains("Puerta atascada", lista);

        // The funnel icon keeps only requests awaiting receipt. The refresh after it must keep the
        // filter, and the other icon removes it.
        string filtrada = entorno.Orden("pulsar icono_embudo_opaco");
        Assert.Contains("QUE REQUIEREN RECEPCIÓN", filtrada);
        Assert.Contains("Puerta atascada", filtrada);
        Assert.DoesNotContain("Luz fundida en recepción", filtrada);
        filtrada = entorno.Orden("refrescar");
        Assert.Contains("QUE REQUIEREN RECEPCIÓN", filtrada);
        Assert.DoesNotContain("Luz fundida en recepción", filtrada);
        Assert.Contains("Luz fundida en recepción", entorno.Orden("pulsar icono_embudo_blanco_original"));
    }

    [Fact]
    public void Detalle_de_una_solicitud_de_solo_lectura_con_su_foto()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        entorno.Ordenes("menu", "pulsar Mis solicitudes");
        // Request 5002 is in progress, so its form opens read-only with disabled inputs and no
        // action buttons.
        string ficha = entorno.Orden("pulsar 5002");
        Assert.Contains("== Luz fundida en recepción ==", ficha);
        Assert.Contains("En curso", ficha);
        Assert.Contains("(EntradaAsunto) = \"Luz fundida en recepción\" (desactivado)", ficha);
        Assert.Contains("selector «Elija una opción:» = \"Baja\"", ficha);
        Assert.Contains("- [» imagen]", ficha);
        Assert.DoesNotContain("ENVIAR", ficha);
        Assert.DoesNotContain("RECEPCIONAR", ficha);
    }

    [Fact]
    public void Recepcionar_rechazando_exige_observaciones_y_actualiza_la_solicitud()
    {
        using var entorno = new Entorno();
        entorno.Entrar("elena", "elena123");
        entorno.Ordenes("menu", "pulsar Mis solicitudes", "pulsar 5001");
        Assert.Contains("-- ventana emergente --", entorno.Orden("pulsar RECEPCIONAR"));
        // Answering "No" means a rejection, which makes observations required, so the first
        // Aceptar is refused.
        entorno.Orden("interruptor No");
        Assert.Contains("Faltan campos por informar", entorno.Orden("pulsar Aceptar"));
        entorno.Orden("escribir EditorObservaciones = Sigue goteando");
        string ficha = entorno.Orden("pulsar Aceptar");

        Assert.Contains("no es conforme", ficha);
        Assert.DoesNotContain("ventana emergente", ficha);
        Assert.Contains("En curso", ficha);
        Assert.DoesNotContain("RECEPCIONAR", ficha);
        var solicitud = entorno.Estado.Solicitudes.Single(s => (long)s["idSolicitud"] == 5001);
        // After the rejection the request returns to state 2, shown as "En curso", and keeps the
        // typed observations.
        Assert.Equal(2, (long)solicitud["idEstado"]);
        Assert.Equal("Sigue goteando", (string)solicitud["observacionesRecepcion"]);
        Assert.Contains("| En curso", entorno.Orden("atras"));
    }

    /// <summary>A PNG of the given size in the test's data folder.</summary>
    static string Foto(Entorno entorno, int ancho, int alto)
    {
        // The file name carries the size, so calls with the same size overwrite one file while
        // different sizes keep separate files.
        string ruta = Path.Combine(entorno.CarpetaDatos, $"foto_{ancho}x{alto}.png");
        using var mapa = new SKBitmap(ancho, alto);
        new SKCanvas(mapa).Clear(SKColors.Orange);
        using var datos = SKImage.FromBitmap(mapa).Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(ruta, datos.ToArray());
        return ruta;
    }

    /// <summary>One signed-in program for the rules below.</summary>
    public sealed class Sesion : IDisposable
    {
        /// <summary>
        /// One environment is created per fixture and signed in once, then disposed after every
        /// Reglas test has run.
        /// </summary>
        public Entorno Entorno { get; } = new();

        public Sesion() => Entorno.Entrar("ana", "ana123");

        public void Dispose() => Entorno.Dispose();
    }

    public class Reglas(Sesion sesion) : IClassFixture<Sesion>
    {
        readonly Entorno entorno = sesion.Entorno;

        /// <summary>
        /// Each row holds a case name, a setup applied to a fresh form, and whether a required
        /// field should be reported missing. Whitespace-only text counts as empty. Attributes on
        /// another tab, enumerations without values and forms in query mode are not counted.
        /// </summary>
        public static TheoryData<string, Action<FormularioSolicitudModeloVista>, bool> CamposObligatorios => new()
        {
            { "asunto vacío", f => f.ObligatorioAsunto = true, true },
            { "descripción en blanco", f => { f.ObligatorioDescripcion = true; f.Descripcion = "  "; }, true },
            { "ubicación informada", f => { f.ObligatorioUbicacion = true; f.Ubicacion = "Sala 2"; }, false },
            { "atributo de la solapa de la solicitud", f => f.ListaAtributosLibres = [Atributo(1, "SOLICITUD_SOLAPA1")], true },
            { "atributo de otra solapa", f => f.ListaAtributosLibres = [Atributo(1, "SOLICITUD_SOLAPA2")], false },
            { "enumerado sin valores", f => f.ListaAtributosLibres = [Atributo(5, "SOLICITUD_SOLAPA1")], false },
            { "atributo en una consulta", f => { f.Operacion = OperacionFicha.Consulta; f.ListaAtributosLibres = [Atributo(1, "SOLICITUD_SOLAPA1")]; }, false },
        };

        [Theory]
        [MemberData(nameof(CamposObligatorios))]
        public void Un_campo_obligatorio_sin_informar_impide_enviar(string caso, Action<FormularioSolicitudModeloVista> preparar, bool falta)
        {
            // The cast to TipoServicio selects the constructor overload. A null service gives a
            // bare form that each row configures.
            var formulario = new FormularioSolicitudModeloVista((TipoServicio)null);
            preparar(formulario);
            // The method is looked up by name. If it were renamed, GetMethod would return null and
            // Invoke would throw instead of the assertion failing.
            var comprobar = typeof(FormularioSolicitudModeloVista).GetMethod("CampoObligatorioNoInformado", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(falta == (bool)comprobar.Invoke(formulario, null), caso);
        }

        /// <summary>
        /// Rows give the data type, the default value, a change to the input control and the
        /// expected stored string. For example, "12a3" in a type 2 field is kept as "123", and an
        /// untouched type 4 checkbox keeps its default "N".
        /// </summary>
        public static TheoryData<long, string, Action<View>, string> ValoresAtributos => new()
        {
            { 1, null, v => ((Entry)v).Text = "B-2", "B-2" },
            { 2, null, v => ((Entry)v).Text = "12a3", "123" },
            { 3, null, v => ((DatePicker)v).Date = new DateTime(2025, 3, 10), "10/03/2025" },
            { 4, "N", v => { }, "N" },
            { 4, "N", v => ((CheckBox)v).IsChecked = true, "S" },
            { 5, null, v => ((Picker)v).SelectedIndex = 2, "2" },
        };

        [Theory]
        [MemberData(nameof(ValoresAtributos))]
        public void El_valor_de_un_atributo_libre_se_guarda_en_el_formato_del_servidor(long tipo, string defecto, Action<View> cambiar, string valor)
        {
            var atributo = Atributo(tipo, "SOLICITUD_SOLAPA1");
            atributo.Obligatorio = false;
            atributo.ValorDefecto = defecto;
            atributo.ListaValoresEnumerado = [new() { Id = 1, Valor = "Iluminación", Orden = 1 }, new() { Id = 2, Valor = "Enchufe", Orden = 2 }];
            // The controls are created and changed inside EnUI because MAUI views belong on the UI
            // thread.
            entorno.Movil.EnUI(() =>
            {
                // The builder returns a Grid whose second child is the input control that each row
                // changes.
                var vista = (Grid)new ConstructorAtributosLibres { BindingOperacion = "Operacion" }
                    .CrearVistaAtributoLibre<FormularioSolicitudModeloVista>(atributo, null);
                // The binding context is set after building so the Operacion binding resolves
                // against a real form.
                vista.BindingContext = new FormularioSolicitudModeloVista((TipoServicio)null);
                cambiar((View)vista.Children[1]);
            });
            Assert.Equal(valor, atributo.Valor);
        }

        [Theory]
        [InlineData("QR-ESP-1", "Edificio Central", null, null)]
        [InlineData("QR-ZON-2", "Planta 1", "Sala de reuniones", null)]
        [InlineData("QR-OBJ-1", "Planta 1", "Recepción", "Cuadro eléctrico CE-01")]
        public void Un_codigo_QR_da_su_inmueble_zona_y_elemento(string codigo, string inmueble, string zona, string elemento)
        {
            // The result is awaited synchronously. Levels the code does not reach come back null,
            // so a property code yields only the property name.
            var (e, z, o) = new ServicioQR().LeerQR(codigo).GetAwaiter().GetResult();
            Assert.Equal([inmueble, zona, elemento], [e?.Nombre, z?.Nombre, o?.Nombre]);
        }

        [Fact]
        public void Un_codigo_QR_desconocido_se_explica_al_usuario()
        {
            // An unknown code must fail with a message equal to the translated text for the
            // unrecognised format.
            var error = Assert.Throws<ElneTia>(() => new ServicioQR().LeerQR("QR-NADA").GetAwaiter().GetResult());
            Assert.Equal(RenleZa.Recursos.Diccionario.Traductor.Traducir("formularioSolicitud.error.formatoQRNoReconocido"), error.Message);
        }

        [Fact]
        public void Una_foto_de_la_camara_se_reduce_sobre_el_mismo_archivo()
        {
            // A 3000×1500 image limited to 2000 keeps its 2:1 ratio, giving 2000×1000. It is
            // written back over the same path.
            string ruta = Foto(entorno, 3000, 1500);
            new ControlMultimedia().ResizeImage(ruta, ruta, 2000, 40);
            byte[] bytes = File.ReadAllBytes(ruta);
            using var reducida = SKBitmap.Decode(bytes);
            Assert.Equal((2000, 1000), (reducida.Width, reducida.Height));
            // The file ends with the JPEG end-of-image marker, so the resized output is JPEG even
            // though it keeps its .png name.
            Assert.Equal([0xFF, 0xD9], bytes[^2..]);
        }

        /// <summary>
        /// Attributes start out required, with id 1, so single rules can be tested by changing only
        /// the type or the tab.
        /// </summary>
        static AtributoLibre Atributo(long tipo, string solapa) => new()
        {
            Id = 1, Etiqueta = "Dato", IdTipoDatoSencillo = tipo, Obligatorio = true, ReferenciaSolapa = solapa, NombreAgrupacion = "Grupo"
        };
    }
}

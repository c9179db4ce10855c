/*
 * Represents one sort option for an OT list: a field key, a translated display name and a
 * direction. Static properties build fresh, translated instances for each supported field, and
 * ListaOrdenacion assembles them according to Ajustes.VersionRenrotix. Toggling the direction
 * through the command raises a change notification for Ascendente, and Copia gives an independent
 * shallow copy.
 */
using System.Windows.Input;
using RenleZa.Presentacion.Interfaz;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Nucleo.Modelo.ot2;

public class OrdenListaOT : InterfazBase
{
    public const string orden_fecha_inicio_prevista = "fecha_inicio_prevista";
    public const string orden_prioridad = "prioridad";
    public const string orden_id = "id";
    public const string orden_identificador_inmueble = "identificador_inmueble";
    public const string orden_estado_ot = "estado_ot";
    public const string orden_periodicidad = "periodicidad";

    /// <summary>
    /// Each getter builds a new instance with Ascendente false and translates its name at the
    /// moment of the call.
    /// </summary>
    public static OrdenListaOT OrdenFechaInicioPrevista { get { return new OrdenListaOT(orden_fecha_inicio_prevista, Traductor.Traducir("ordenListaOT.fInicioPrevista")); } }
    public static OrdenListaOT OrdenPrioridad { get { return new OrdenListaOT(orden_prioridad, Traductor.Traducir("ordenListaOT.prioridad")); } }
    public static OrdenListaOT OrdenId { get { return new OrdenListaOT(orden_id, Traductor.Traducir("ordenListaOT.id")); } }
    public static OrdenListaOT OrdenIdentificadorInmueble { get { return new OrdenListaOT(orden_identificador_inmueble, Traductor.Traducir("ordenListaOT.inmueble")); } }
    public static OrdenListaOT OrdenEstadoOt { get { return new OrdenListaOT(orden_estado_ot, Traductor.Traducir("ordenListaOT.estadoOT")); } }
    public static OrdenListaOT OrdenPeriodicidad { get { return new OrdenListaOT(orden_periodicidad, Traductor.Traducir("ordenListaOT.periodicidad")); } }

    /// <summary>
    /// Returns a new list on each read. The periodicidad option is included only when the version
    /// is at least VERSION_RENROTIX_12_6, which gives six options instead of five.
    /// </summary>
    public static List<OrdenListaOT> ListaOrdenacion
    {
        get
        {
            OrdenListaOT[] lista;
            if (Utilidades.UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
            {
                lista = [
                    OrdenFechaInicioPrevista, OrdenPrioridad, OrdenId, OrdenIdentificadorInmueble, OrdenEstadoOt, OrdenPeriodicidad,
                ];
            }
            else
            {
                lista = [
                OrdenFechaInicioPrevista, OrdenPrioridad, OrdenId, OrdenIdentificadorInmueble, OrdenEstadoOt,
                ];
            }
            return new(lista);
        }
    }

    private string _campo;
    public string Campo { get { return _campo; } set { _campo = value; } }
    private string _nombre;
    public string Nombre { get { return _nombre; } set { _nombre = value; } }
    private bool _ascendente;
    public bool Ascendente { get { return _ascendente; } set { _ascendente = value; } }

    /// <summary>
    /// A new Command wrapping CambiarAscendente is created on each read.
    /// </summary>
    public ICommand CommandCambiarAscendente { get { return new Command(CambiarAscendente); } }

    public OrdenListaOT() { }

    public OrdenListaOT(string campo, string nombre, bool? ascendente = null)
    {
        _campo = campo;
        _nombre = nombre;
        // Null and false both leave Ascendente false; only an explicit true sets it.
        _ascendente = ascendente != null && ascendente == true;
    }


    void CambiarAscendente()
    {
        Ascendente = !Ascendente;
        // The Ascendente setter only assigns the field, so the change is raised here explicitly.
        OnPropertyChanged(nameof(Ascendente));
    }


    public OrdenListaOT Copia()
    {
        // Makes a shallow copy of the three fields, so toggling the copy's direction leaves the
        // original unchanged.
        return (OrdenListaOT)MemberwiseClone();

    }
}

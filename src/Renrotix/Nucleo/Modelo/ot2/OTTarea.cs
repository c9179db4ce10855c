/*
 * Data holder for one task on an OT. It holds a reading value with its unit and maximum and
 * minimum bounds, a typed value, whether the task was done and how, observations, order and sync
 * flags.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class OTTarea
{
    public long? Id { get; set; }
    public long? IdOT { get; set; }

    public string Nombre { get; set; }
    public double? ValorLectura { get; set; }
    public string UnidadMedida { get; set; }
    public double? ValorLecturaMaximo { get; set; }
    public double? ValorLecturaMinimo { get; set; }

    public string Valor { get; set; }
    public TipoDatoSencillo TipoDatoSencillo { get; set; }
    public TipoDato TipoDato { get; set; }
    public ValorTipoDato ValorTipoDato { get; set; }

    public bool Realizada { get; set; }
    public TareaRealizacion TareaRealizacion { get; set; }

    public string Elemento { get; set; }
    public bool RequiereLectura { get; set; }
    public string Observaciones { get; set; }

    public int? Orden { get; set; }

    public bool PendienteSinc { get; set; }

    public long? IdApp { get; set; }

    /// <summary>
    /// True exactly when IdApp holds a value; no other field affects it.
    /// </summary>
    public bool EnLocal { get { return IdApp != null; } }
}

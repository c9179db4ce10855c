namespace RenleZa.Nucleo.Modelo.ot2;

public class TipoMovimiento
{
    /// <summary>
    /// Movement types. Each subtype constant belongs to one of these.
    /// </summary>
    public const long id_tipo_entrada = 1;
    public const long id_tipo_salida = 2;
    public const long id_tipo_traspaso = 3;
    public const long id_tipo_recuento = 4;

    /// <summary>
    /// The same types as an enum; each value is the id constant above.
    /// </summary>
    public enum Tipo : long
    {
        Entrada = id_tipo_entrada,
        Salida = id_tipo_salida,
        Traspaso = id_tipo_traspaso,
        Recuento = id_tipo_recuento
    }

    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }
}

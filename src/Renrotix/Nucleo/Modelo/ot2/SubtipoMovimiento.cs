/*
 * Data holder for a stock movement subtype. The fixed subtype ids exist both as long constants and
 * as a nested long-backed enum with the same values, so an Id can be cast to Subtipo and back.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class SubtipoMovimiento
{
    /// <summary>
    /// Ids 1 to 7 and 10 to 17 are defined here; 8 and 9 have no constant.
    /// </summary>
    public const long id_subtipo_entrada_compra = 1;
    public const long id_subtipo_entrada_devolucion = 2;
    public const long id_subtipo_salida = 3;
    public const long id_subtipo_salida_ot = 4;
    public const long id_subtipo_traspaso_entrada = 5;
    public const long id_subtipo_traspaso_salida = 6;
    public const long id_subtipo_recuento = 7;
    public const long id_entrada_compra_ot = 10;
    public const long id_subtipo_recuento_ot = 11;
    public const long id_traspaso_entrada_ot = 12;
    public const long id_traspaso_salida_ot = 13;
    public const long id_recuento_ot_inc = 14;
    public const long id_recuento_ot_decr = 15;
    public const long id_recuento_inc = 16;
    public const long id_recuento_decr = 17;

    /// <summary>
    /// The same subtypes as an enum; each value is the id constant above.
    /// </summary>
    public enum Subtipo : long
    {
        /// <summary>
        /// Member names do not always match the constant names. EntradaDevolucionOT maps to
        /// id_subtipo_entrada_devolucion, and RecuentoRecuento maps to id_subtipo_recuento.
        /// </summary>
        EntradaCompra = id_subtipo_entrada_compra,
        EntradaDevolucionOT = id_subtipo_entrada_devolucion,
        Salida = id_subtipo_salida,
        SalidaOT = id_subtipo_salida_ot,
        TraspasoEntrada = id_subtipo_traspaso_entrada,
        TraspasoSalida = id_subtipo_traspaso_salida,
        RecuentoRecuento = id_subtipo_recuento,
        EntradaCompraOt = id_entrada_compra_ot,
        RecuentoOt = id_subtipo_recuento_ot,
        TraspasoEntradaOt = id_traspaso_entrada_ot,
        TraspasoSalidaOt = id_traspaso_salida_ot,
        RecuentoOtInc = id_recuento_ot_inc,
        RecuentoOtDecr = id_recuento_ot_decr,
        RecuentoInc = id_recuento_inc,
        RecuentoDecr = id_recuento_decr
    }

    /// <summary>
    /// Casting an Id that has no matching member, such as 8, still yields a Subtipo value, but it
    /// equals no named member.
    /// </summary>
    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }
}

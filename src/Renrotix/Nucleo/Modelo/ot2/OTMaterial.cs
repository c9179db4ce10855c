/*
 * Data holder for a material line on an OT. It records the material and warehouse, the lot,
 * planned and actual quantity, available stock, and unit price with a currency code.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class OTMaterial
{
    public long? Id { get; set; }
    public long? IdMaterial { get; set; }
    public long? IdOt { get; set; }
    public string NombreMaterial { get; set; }
    public string ReferenciaMaterial { get; set; }
    public string TipoMaterial { get; set; }
    public string DescripcionMaterial { get; set; }
    public long? IdAlmacen { get; set; }
    public string NombreAlmacen { get; set; }
    public string ReferenciaLote { get; set; }
    public double? CantidadPrevista { get; set; }
    public double? CantidadReal { get; set; }
    public double? StockDisponible { get; set; }
    public string Comentarios { get; set; }
    public double? PrecioUnitario { get; set; }
    public string CodigoDivisa { get; set; }
    public long? IdApp { get; set; }

    /// <summary>
    /// EnLocal comes from IdApp being non-null. PendienteSinc and EliminarDeServidor are plain
    /// flags, and EliminarDeServidor starts as false rather than null.
    /// </summary>
    public bool EnLocal { get { return IdApp != null; } }
    public bool PendienteSinc { get; set; }
    public bool? EliminarDeServidor { get; set; } = false;
}

/*
 * Wraps an OTMaterial model for binding. Each property reads from the wrapped instance and writes
 * back through InterfazBase.SetValue. The only derived value is PrecioTotalFormateado: the unit
 * price times the actual quantity, formatted with the currency code. SetOTMaterial replaces the
 * wrapped instance and refreshes all bindings at once.
 */
using RenleZa.Nucleo.Modelo.ot2;

namespace RenleZa.Presentacion.Interfaz.ot2
{
    public class InterfazMaterial : InterfazBase
    {
        private OTMaterial OTMaterial;

        public long? Id { get => OTMaterial.Id; set => SetValue(v => OTMaterial.Id = v, value); }

        public long? IdMaterial { get => OTMaterial.IdMaterial; set => SetValue(v => OTMaterial.IdMaterial = v, value); }

        public string NombreMaterial { get => OTMaterial.NombreMaterial; set => SetValue(v => OTMaterial.NombreMaterial = v, value); }

        public string ReferenciaMaterial { get => OTMaterial.ReferenciaMaterial; set => SetValue(v => OTMaterial.ReferenciaMaterial = v, value); }

        public string TipoMaterial { get => OTMaterial.TipoMaterial; set => SetValue(v => OTMaterial.TipoMaterial = v, value); }

        public string DescripcionMaterial { get => OTMaterial.DescripcionMaterial; set => SetValue(v => OTMaterial.DescripcionMaterial = v, value); }

        public string ReferenciaLote { get => OTMaterial.ReferenciaLote; set => SetValue(v => OTMaterial.ReferenciaLote = v, value); }

        public double? CantidadPrevista { get => OTMaterial.CantidadPrevista; set => SetValue(v => OTMaterial.CantidadPrevista = v, value); }

        /// <summary>
        /// Besides its own change, the setter notifies PrecioTotalFormateado, because that text is
        /// computed from CantidadReal.
        /// </summary>
        public double? CantidadReal { 
            get => OTMaterial.CantidadReal;
            set
            {
                SetValue(v => OTMaterial.CantidadReal = v, value);
                OnPropertyChanged(nameof(PrecioTotalFormateado));
            }
        }

        /// <summary>
        /// Null when either factor is null. Otherwise it is the product with two decimals followed
        /// by a space and CodigoDivisa; for example, PrecioUnitario 2.5 and CantidadReal 3 give
        /// 7.50 and then the code. Formatting uses the current culture, so the decimal separator
        /// may be a comma.
        /// </summary>
        public string? PrecioTotalFormateado
        {
            get
            {
                if (PrecioUnitario == null || CantidadReal == null)
                    return null;
                else
                    return $"{PrecioUnitario * CantidadReal:F2} {CodigoDivisa}";
            }
        }

        public double? StockDisponible { get => OTMaterial.StockDisponible; set => SetValue(v => OTMaterial.StockDisponible = v, value); }

        public double? PrecioUnitario { get => OTMaterial.PrecioUnitario; set => SetValue(v => OTMaterial.PrecioUnitario = v, value); }

        public string? Comentarios { get => OTMaterial.Comentarios; set => SetValue(v => OTMaterial.Comentarios = v, value); }

        public long? IdAlmacen { get => OTMaterial.IdAlmacen; set => SetValue(v => OTMaterial.IdAlmacen = v, value); }

        public string NombreAlmacen { get => OTMaterial.NombreAlmacen; set => SetValue(v => OTMaterial.NombreAlmacen = v, value); }

        public string CodigoDivisa { get => OTMaterial.CodigoDivisa; set => SetValue(v => OTMaterial.CodigoDivisa = v, value); }

        public long? IdApp { get => OTMaterial.IdApp; set => SetValue(v => OTMaterial.IdApp = v, value); }

        public bool PendienteSinc { get => OTMaterial.PendienteSinc; set => SetValue(v => OTMaterial.PendienteSinc = v, value); }

        public OTMaterial GetOTMaterial()
        {
            return OTMaterial;
        }

        public void SetOTMaterial(OTMaterial value)
        {
            OTMaterial = value;
            // A null property name marks every property as changed, so all bound values reread
            // from the new model.
            OnPropertyChanged(null);
        }

        public InterfazMaterial(OTMaterial otMaterial)
        {
            SetOTMaterial(otMaterial);
        }
    }
}

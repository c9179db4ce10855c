/*
 * Defines codes 1 to 4, named entry, exit, transfer and count, as static fields used for stock
 * movement types.
 */
namespace RenleZa.Nucleo.Modelo.ot2
{
	public class AlmacenMovimientoTipo
	{
		public AlmacenMovimientoTipo()
		{
		}

		public static long MOVIMIENTO_TIPO_ENTRADA = 1;
		public static long MOVIMIENTO_TIPO_SALIDA = 2;
		public static long MOVIMIENTO_TIPO_TRASPASO = 3;
		public static long MOVIMIENTO_TIPO_RECUENTO = 4;
	}
}

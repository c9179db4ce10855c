/*
 * Defines numeric codes for stock movement subtypes as static fields on an otherwise empty class.
 */
namespace RenleZa.Nucleo.Modelo.ot2
{
	public class AlmacenMovimientoSubTipo
	{
		public AlmacenMovimientoSubTipo()
		{
		}

		/// <summary>
		/// These are static fields rather than const, so they are read at run time and cannot be
		/// used as switch case labels.
		/// </summary>
		public static long MOVIMIENTO_SUBTIPO_ENTRADA_COMPRA = 1;
		public static long MOVIMIENTO_SUBTIPO_ENTRADA_DEVOLUCION_OT = 2;
		public static long MOVIMIENTO_SUBTIPO_SALIDA = 3;
		public static long MOVIMIENTO_SUBTIPO_SALIDA_OT = 4;
		public static long MOVIMIENTO_SUBTIPO_TRASPASO_ENTRADA = 5;
		public static long MOVIMIENTO_SUBTIPO_TRASPASO_SALIDA = 6;
		public static long MOVIMIENTO_SUBTIPO_RECUENTO = 7;

		/// <summary>
		/// Values 8 and 9 are not assigned. From 10 onward every code carries an OT suffix except
		/// 16 and 17, which are the plain increment and decrement counts.
		/// </summary>
		public static long MOVIMIENTO_SUBTIPO_ENTRADA_COMPRA_OT = 10;
		public static long MOVIMIENTO_SUBTIPO_RECUENTO_OT = 11;
		public static long MOVIMIENTO_SUBTIPO_TRASPASO_ENTRADA_OT = 12;
		public static long MOVIMIENTO_SUBTIPO_TRASPASO_SALIDA_OT = 13;
		public static long MOVIMIENTO_SUBTIPO_RECUENTO_OT_INC = 14;
		public static long MOVIMIENTO_SUBTIPO_RECUENTO_OT_DECR = 15;
		public static long MOVIMIENTO_SUBTIPO_RECUENTO_INC = 16;
		public static long MOVIMIENTO_SUBTIPO_RECUENTO_DECR = 17;
	}
}

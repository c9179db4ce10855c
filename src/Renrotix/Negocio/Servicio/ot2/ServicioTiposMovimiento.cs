/*
 * Supplies the fixed catalogues of stock movement types and subtypes, built in code instead of
 * read from storage or the web service. Each call returns new lists, so a caller that changes them
 * does not affect later calls. Every Id is the long value of the matching nested enum member,
 * which keeps the catalogue in step with code that compares against those enums. There are four
 * types and fifteen subtypes.
 */
using RenleZa.Nucleo.Modelo.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

internal class ServicioTiposMovimiento
{
   /// <summary>
   /// Types carry an empty Descripcion, so Id and Nombre are the only informative fields.
   /// </summary>
   public List<TipoMovimiento> ObtenerListaTiposMovimiento()
   {
       List<TipoMovimiento> listaTipos = new List<TipoMovimiento>();

       TipoMovimiento tipo = new TipoMovimiento()
       {
           Id = (long)TipoMovimiento.Tipo.Entrada,
           Nombre = "Entrada",
           Descripcion = ""
       };
       listaTipos.Add(tipo);

       tipo = new TipoMovimiento()
       {
           Id = (long)TipoMovimiento.Tipo.Salida,
           Nombre = "Salida",
           Descripcion = ""
       };
       listaTipos.Add(tipo);
       
       tipo = new TipoMovimiento()
       {
           Id = (long)TipoMovimiento.Tipo.Traspaso,
           Nombre = "Traspaso",
           Descripcion = ""
       };
       listaTipos.Add(tipo);

       tipo = new TipoMovimiento()
       {
           Id = (long)TipoMovimiento.Tipo.Recuento,
           Nombre = "Recuento",
           Descripcion = ""
       };
       listaTipos.Add(tipo);

       return listaTipos;   
   }
   
   /// <summary>
   /// Each description pairs a movement family with its effect on stock. Entrada subtypes increase
   /// stock and Salida subtypes decrease it. Recuento subtypes either update it or, in their Inc
   /// and Decr variants, increase or decrease it. Transfers increase or decrease stock depending on
   /// their side.
   /// </summary>
   public List<SubtipoMovimiento> ObtenerListaSubtiposMovimiento()
    {
        List<SubtipoMovimiento> listaSubtipos = new List<SubtipoMovimiento>();

        SubtipoMovimiento subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.EntradaCompra,
            Nombre = "Entrada-Compra",
            Descripcion = "Entrada - Compra.Incrementa stock"
        };
        listaSubtipos.Add(subtipo);
        
        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.EntradaDevolucionOT,
            Nombre = "Entrada-Devolución-OT",
            Descripcion = "Entrada - Devolución.  Incrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.Salida,
            Nombre = "Salida",
            Descripcion = "Salida - Salida.Decrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.SalidaOT,
            Nombre = "Salida-OT",
            Descripcion = "Salida - OT.Decrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.TraspasoEntrada,
            Nombre = "Traspaso-Entrada",
            Descripcion = "Traspaso - Entrada.Incrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.TraspasoSalida,
            Nombre = "Traspaso-Salida",
            Descripcion = "Traspaso - Salida.Decrementa stock"
        };
        listaSubtipos.Add(subtipo);
        
        // The plain count subtype updates stock instead of pushing it in one direction.
        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.RecuentoRecuento,
            Nombre = "Recuento",
            Descripcion = "Recuento - Recuento.Actualiza stock"
        };
        listaSubtipos.Add(subtipo);
        
        // This OT variant has the same description as the plain purchase entry; only its Id and
        // Nombre differ.
        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.EntradaCompraOt,
            Nombre = "Entrada-Compra-OT",
            Descripcion = "Entrada - Compra.Incrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.RecuentoOt,
            Nombre = "Recuento-OT",
            Descripcion = "Recuento - Recuento.Actualiza stock"
        };
        listaSubtipos.Add(subtipo);

        // Its Nombre is the same as the plain transfer-in entry above, so Id is the only field
        // that tells the two apart.
        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.TraspasoEntradaOt,
            Nombre = "Traspaso-Entrada",
            Descripcion = "Traspaso - Entrada.Incrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.TraspasoSalidaOt,
            Nombre = "Traspaso-Salida-OT",
            Descripcion = "Traspaso - Salida.Decrementa stock"
        };
        listaSubtipos.Add(subtipo);

        // The Inc and Decr variants split an OT count by the direction of the stock change.
        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.RecuentoOtInc,
            Nombre = "Recuento-OT-Inc",
            Descripcion = "Recuento - Recuento - Ot.Incrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.RecuentoOtDecr,
            Nombre = "Recuento-OT-Decr",
            Descripcion = "Recuento - Recuento - Ot.Decrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.RecuentoInc,
            Nombre = "Recuento - Inc",
            Descripcion = "Recuento - Recuento.Incrementa stock"
        };
        listaSubtipos.Add(subtipo);

        subtipo = new SubtipoMovimiento()
        {
            Id = (long)SubtipoMovimiento.Subtipo.RecuentoDecr,
            Nombre = "Recuento - Decr",
            Descripcion = "Recuento - Recuento.Decrementa stock"
        };
        listaSubtipos.Add(subtipo);
     
        // The order of the list is the order of the Add calls above, so lookups by Id do not
        // depend on position.
        return listaSubtipos;   
    }
}

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    /// <summary>
    /// The tabs of the work-order screen, numbered in the order the screen shows them; the value
    /// is the index held in FichaOTModeloVista.SolapaSeleccionada.
    /// </summary>
    public enum EnumPestanasFichaOT
    {
        Datos = 0,
        Tareas = 1,
        AplicarA = 2,
        Documentos = 3,
        DocumentosGama = 4,
        Tecnicos = 5,
        Objetos = 6,
        Materiales = 7,
        AtributosLibres = 8
    }
}

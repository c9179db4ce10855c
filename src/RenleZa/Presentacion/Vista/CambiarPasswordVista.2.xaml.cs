namespace RenleZa.Presentacion.Vista;

using RenleZa.Presentacion.ModeloVista;


public partial class CambiarPasswordVista : BaseContentPage<CambiarPasswordModeloVista>
{
}

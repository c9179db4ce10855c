/*
 * Code-behind for a popup that passes an optional id and a subject to its base popup, then keeps
 * two text editors free of emoticons while showing each one's running character count against its
 * maximum length.
 */
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopupCrearOtNoProgramadaVista : BasePopup<PopupCrearOtNoProgramadaModeloVista>
{
	public PopupCrearOtNoProgramadaVista(long? idOT, string asunto) : base(idOT, asunto)
	{
		InitializeComponent();
	}

    private void EditorAsunto_TextChanged(object sender, TextChangedEventArgs e)
    {
        EditorAsunto.Text = UtilidadesTexto.EliminarEmoticonos(EditorAsunto.Text);
        // Counts the filtered text, so null shows "0/" plus the limit; 12 characters with
        // MaxLength 100 show "12/100".
        NumeroCaracteresAsunto.Text = (EditorAsunto.Text?.Length ?? 0).ToString() +"/"+ EditorAsunto.MaxLength.ToString();
    }

    private void EditorObservaciones_TextChanged(object sender, TextChangedEventArgs e)
    {
        EditorObservaciones.Text = UtilidadesTexto.EliminarEmoticonos(EditorObservaciones.Text);
        // Same filter-then-count step as the subject editor, applied to the observations editor.
        NumeroCaracteresObservaciones.Text = (EditorObservaciones.Text?.Length ?? 0).ToString() +"/"+ EditorObservaciones.MaxLength.ToString();
    }
}

/*
 * Limits an entry's text to an optional leading minus, digits and at most one comma followed by no
 * more than six digits. Any edit that breaks this is undone by restoring the previous text.
 */
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.Controls.Xaml;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupTareaVista : BasePopup<PopupTareaModeloVista>
{
	public PopupTareaVista()
	{
		InitializeComponent();
	}

    private void ValorLectura_TextChanged(object sender, TextChangedEventArgs e)
    {
        var Entry = sender as Entry;
        if (IsValidDecimal(Entry.Text))
            return;
        // The handler is detached while the old text is restored, so that assignment does not
        // re-enter this handler.
        Entry.TextChanged -= ValorLectura_TextChanged;
        Entry.Text = e.OldTextValue;
        Entry.CursorPosition = Math.Min(Entry.Text?.Length ?? 0, e.OldTextValue?.Length ?? 0);
        Entry.TextChanged += ValorLectura_TextChanged;
    }

    private bool IsValidDecimal(string text)
    {
        if (string.IsNullOrEmpty(text))
            return true;

        // After the minus is stripped, a lone "-" becomes empty and passes.
        if (text.StartsWith("-"))
            text = text.Substring(1);

        int commaIndex = text.IndexOf(',');
        // For "1,1234567" the comma is at index 1 and 9 - 1 - 1 = 7 digits follow it, so the text
        // is rejected.
        if (commaIndex != -1 && text.Length - commaIndex - 1 > 6)
            return false;

        int commaCount = text.Count(c => c == ',');
        bool isValidChars = text.All(c => char.IsDigit(c) || c == ',');

        return commaCount <= 1 && isValidChars;
    }
}

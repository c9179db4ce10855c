/*
 * Popup form for one document that shows which fields are required and counts the characters in
 * the description. Both constructors set up the same state: they store the operation, bind
 * DescripcionObligatoria to the binding context's property of the same name, and hook the Opened
 * and Closed events. On opening, an Alta or Modificacion operation marks the document type as
 * required. The bound DescripcionObligatoria value switches the description between required and
 * optional. Each text change strips emoticons and refreshes the character counter.
 */
using RenleZa.Recursos.Diccionario;
using CommunityToolkit.Maui.Core;
using System;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion;
using Microsoft.Maui.Platform;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupDocumentoVista : BasePopup<PopupDocumentoModeloVista>
{
    /// <summary>
    /// Read when the popup opens to decide whether the document type is required.
    /// </summary>
    public readonly OperacionFicha OperacionFicha;

    public bool DescripcionObligatoria
    {
        get
        {
            return (bool)GetValue(DescripcionObligatoriaProperty);
        }
        set
        {
            SetValue(DescripcionObligatoriaProperty, value);
        }
    }

public PopupDocumentoVista(InterfazDocumento interfazDocumento, OperacionFicha operacion, Action<InterfazDocumento> agregarDocumentoAction, Action<InterfazDocumento> modificarDocumentoAction, Action<InterfazDocumento, OperacionFicha> eliminarDocumentoAction, bool descripcionObligatoria, long idTipoDocumentoDefecto) : base(interfazDocumento, operacion, agregarDocumentoAction, modificarDocumentoAction, eliminarDocumentoAction, descripcionObligatoria, idTipoDocumentoDefecto)
    {
        InitializeComponent();
        this.OperacionFicha = operacion;
        // The bound value goes through the property's setter, so a change in the view model can
        // switch the description's requirement.
        this.SetBinding(DescripcionObligatoriaProperty, "DescripcionObligatoria");
        Opened += PopupDocumentoVista_Opened;
        Closed += PopupDocumentoVista_Closed;
    }

/// <summary>
/// Unlike the longer overload, this passes no add, modify or delete actions and no
/// required-description flag to the base popup.
/// </summary>
public PopupDocumentoVista(InterfazDocumento interfazDocumento, OperacionFicha operacion) : base(interfazDocumento, operacion)
    {
        InitializeComponent();
        this.OperacionFicha = operacion;
        this.SetBinding(DescripcionObligatoriaProperty, "DescripcionObligatoria");
        Opened += PopupDocumentoVista_Opened;
        Closed += PopupDocumentoVista_Closed;
    }

    private void PopupDocumentoVista_Opened(object sender, PopupOpenedEventArgs e)
    {
        // Only adding or modifying needs the type; any other operation shows the plain title
        // without the asterisk.
        if (OperacionFicha.Equals(OperacionFicha.Alta) || OperacionFicha.Equals(OperacionFicha.Modificacion))
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupDocumentoModeloVista>(LabelTipoDocumento);
            TituloTipoDocumento.Text = Traductor.Traducir("popupDocumento.tiposDocumento") + "*";
        }
        else
        {
            TituloTipoDocumento.Text = Traductor.Traducir("popupDocumento.tiposDocumento");
        }
    }

    private void PopupDocumentoVista_Closed(object sender, PopupClosedEventArgs e)
    {
        // Runs on every close, whatever the operation was.
        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupDocumentoModeloVista>(LabelTipoDocumento);
    }

    static void OnDescripcionObligatoriaPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // The cast to bool assumes the property holds a bool.
        if (bindable is PopupDocumentoVista c)
        {
            c.CambiarObligatoriedadCampoDescripcion((bool)newValue);
        }
    }

    /// <summary>
    /// Subscribing and unsubscribing go in pairs so that the required-field notice on the editor
    /// follows the current flag.
    /// </summary>
    public void CambiarObligatoriedadCampoDescripcion(bool descripcionObligatoria)
    {
        if (descripcionObligatoria)
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupDocumentoModeloVista>(EditorDescripcion);
            Descripcion.Text = Traductor.Traducir("popupDocumento.descripcion") + "*";
        }
        else
        {

            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupDocumentoModeloVista>(EditorDescripcion);
            Descripcion.Text = Traductor.Traducir("popupDocumento.descripcion");
        }
    }

    #region Eventos
    private void EditorDescripcion_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Emoticons are stripped before the length is counted, so the counter reflects the cleaned
        // text.
        EditorDescripcion.Text = UtilidadesTexto.EliminarEmoticonos(EditorDescripcion.Text);
        // A null text counts as zero; for example, 12 characters with a MaxLength of 500 show
        // "12/500".
        NumeroCaracteresDescripcion.Text = ((EditorDescripcion.Text ?? "").Length) + "/" + EditorDescripcion.MaxLength;
    }
    #endregion
}

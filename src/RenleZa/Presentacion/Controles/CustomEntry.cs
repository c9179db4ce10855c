/*
 * A text entry control that adds no members to the base Entry.
 */
using Microsoft.Maui.Controls.Shapes;

namespace RenleZa.Presentacion.Controles;


public class CustomEntry : Entry { }

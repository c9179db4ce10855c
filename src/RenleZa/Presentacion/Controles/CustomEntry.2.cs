using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Controles;

/// <summary>
/// Empty Entry subclass, kept as its own type to target it separately.
/// </summary>
public class CustomEntry : Entry { }
